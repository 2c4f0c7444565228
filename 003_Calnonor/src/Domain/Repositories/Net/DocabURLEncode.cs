/*
 * Escapes a string for use in a URI in two passes. Uri.EscapeUriString escapes characters such as
 * spaces and non-ASCII text but leaves '+', '#', '?' and '&', and each of those four is then
 * replaced by its percent form from Uri.HexEscape.
 */
using System.Text;

namespace Calnonor.Domain.Repositories.Net
{
    /// <summary>
    /// DoCoGoからForMO、ForMO本体へのHTTP、HTTPSアクセスの際に特定の文字をエンコードし受け渡す必要があるためエンコード処理を実装
    /// </summary>
    public class DocabURLEncode
    {
        private static readonly string EscapeTargets = @"+#?&";
        /// <summary>
        /// 文字列をURI形式としてエスケープする
        /// </summary>
        /// <param name="stringToEscape">URI形式にエスケープする文字列</param>
        /// <returns>URI形式にエスケープされた文字列</returns>
        public static string EscapeUriString(string stringToEscape)
        {
            var ReturnUriString = new StringBuilder();
            //未エスケープ文字列をエスケープ済み文字列に変換
            System.Uri.EscapeUriString(stringToEscape);
            //Uriをエスケープした文字列を一旦返す
            var BackUpString = System.Uri.EscapeUriString(stringToEscape);

            for (var i = 0; i < BackUpString.Length; i ++)
            {
                var c = BackUpString[i];
                //指定文字列（"+#?&"）内に指定文字が存在したら、URIエスケープ文字列に置き換え
                if (0 <= EscapeTargets.IndexOf(c)) { ReturnUriString.Append(System.Uri.HexEscape(c)); }
                //存在しなければ尚一文字を追加
                else { ReturnUriString.Append(c); }
            }

            //文字列を返す
            return ReturnUriString.ToString();
        }

    }
}
