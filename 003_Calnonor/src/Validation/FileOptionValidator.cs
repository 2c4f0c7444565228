/*
 * Accepts a file option that is a single name, possibly with * or ? wildcards, and sets message to
 * the invalid-parameter resource on failure.
 */
using System.IO;
using System.Linq;

namespace Calnonor.Validation
{
    /// <summary>
    /// ファイルのオプションチェック機能
    /// </summary>
    public class FileOptionValidator
    {
        /// <summary>
        /// ファイルオプションが正しいかをチェックする
        /// </summary>
        /// <param name="cf">ファイルオプション</param>
        /// <returns>正しい名前 true</returns>
        public static bool Validate(string cf, ref string message)
        {
            // Any separator fails at once, so no path form is allowed here.
            if (0 <= cf.IndexOf("\\") || 0 <= cf.IndexOf("/")) // オプションのパスに「\」はいれない。
            {
                message = string.Format(Domain.Properties.Resources.ParametersFraudOfInvalidParam, cf);
                return false;
            }

            // Fileoption
            var listInvalidLetter = Path.GetInvalidFileNameChars().Where(c => c != '*' && c != '?' && c != '\\' && c != '/');
            // Only the wildcards and separators are taken out of the invalid set, so ':' still
            // fails on Windows. For example "*.txt" passes and "a:b" does not.
            if (!(cf.IndexOfAny(listInvalidLetter.ToArray<char>()) < 0))
            {
                message = string.Format(Domain.Properties.Resources.ParametersFraudOfInvalidParam, cf);
                return false;
            }

            return true;
        }
    }
}
