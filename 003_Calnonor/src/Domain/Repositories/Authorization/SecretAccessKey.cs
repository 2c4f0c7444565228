/*
 * Derives a user's secret access key from the user ID and password. It hashes the password,
 * prefixes the user ID, hashes again and trims the Base64 result to a fixed length.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace Calnonor.Domain.Repositories.Authorization
{
    /// <summary>
    /// 秘密鍵を作成する静的クラス。
    /// </summary>
    public static class SecretAccessKey
    {
        /// <summary>
        /// 秘密鍵を生成する
        /// </summary>
        /// <param name="userId">ユーザID</param>
        /// <param name="pswd">パスワード</param>
        /// <returns></returns>
        public static string CreateSecretAccessKey( string userId, string pswd )
        {
            SHA1Managed sha1 = new SHA1Managed();
            // SHA-1 gives 20 bytes, which ToHexString turns into 40 lowercase hex characters. A
            // null password makes GetBytes throw.
            string pswdHash = ToHexString( sha1.ComputeHash( System.Text.Encoding.UTF8.GetBytes( pswd ) ) );

            string orgSecret = string.Format( "{0}{1}", userId, pswdHash );

            // SHA256に変換して再度BASE64する。
            SHA256Managed sha256 = new SHA256Managed();
            string SignatureString = Convert.ToBase64String( sha256.ComputeHash( System.Text.Encoding.UTF8.GetBytes( orgSecret ) ) );

            // SHA-256 gives 32 bytes, whose Base64 form is 44 characters ending in one '=', so the
            // first 40 are always available.
            return SignatureString.Substring( 0, 40 );
        }

        /// <summary>
        /// 引数のバイト配列を16進数文字列に変換する。
        /// </summary>
        /// <param name="bytes">バイト配列。</param>
        private static string ToHexString( byte[] bytes )
        {
            StringBuilder sb = new StringBuilder( bytes.Length * 2 );
            foreach ( byte b in bytes )
            {
                // Convert.ToString(b, 16) drops leading zeros, so values below 16 get a '0' pad;
                // 10 becomes 0a rather than a.
                if ( b < 16 )
                {
                    sb.Append( '0' );
                }
                sb.Append( Convert.ToString( b, 16 ) );
            }
            return sb.ToString();
        }
    }
}
