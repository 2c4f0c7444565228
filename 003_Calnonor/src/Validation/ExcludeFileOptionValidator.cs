/*
 * Accepts an exclude pattern that may be a relative path or a wildcard name, but not both, and
 * sets message to the formatted invalid-parameter resource on failure. For example "*.tmp" and
 * "logs\cache" pass, while "logs\*.tmp", "\" and "/logs" fail.
 */
using System.IO;
using System.Linq;

namespace Calnonor.Validation
{
  /// <summary>
  /// ファイルのオプションチェック機能
  /// </summary>
  public class ExcludeFileOptionValidator
  {
    /// <summary>
    /// ファイルオプションが正しいかをチェックする
    /// </summary>
    /// <param name="x">チェックする文字列</param>
    /// <returns>正しい名前 true</returns>
    public static bool Validate(string x, ref string message)
    {
      if (0 <= x.IndexOf("\\") || 0 <= x.IndexOf("/"))
      {
        if (0 <= x.IndexOf("*") || 0 <= x.IndexOf("?"))
        {
          message = string.Format(Domain.Properties.Resources.ParametersFraudOfInvalidParam, x);
          return false;
        }
      }

      // A lone backslash has no wildcard, so the first check lets it through and it needs this
      // separate test.
      if (x.ToLower() == "\\")
      {
        message = string.Format(Domain.Properties.Resources.ParametersFraudOfInvalidParam, x);
        return false;
      }

      // Fileoption
      char[] listInvalidLetter = Path.GetInvalidFileNameChars().Where(c => c != '*' && c != '?' && c != '\\' && c != '/' && c != ':').ToArray();
      // Wildcards and separators are handled above, and ':' is also taken out of the invalid set,
      // so a pattern such as "C:" is not rejected by this step.
      if (!(x.IndexOfAny(listInvalidLetter) < 0))
      {
        message = string.Format(Domain.Properties.Resources.ParametersFraudOfInvalidParam, x);
        return false;
      }

      if (x.Trim().StartsWith("/"))
      {
        message = string.Format(Domain.Properties.Resources.ParametersFraudOfInvalidParam, x);
        return false;
      }

      return true;
    }
  }
}
