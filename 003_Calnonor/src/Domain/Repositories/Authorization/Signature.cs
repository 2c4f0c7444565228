/*
 * Computes request signatures as Base64 HMACs over a canonical string built from a
 * DocabAuthorizationItem. Two overloads sign with HMAC-SHA1 and two with HMAC-SHA256. In each
 * pair, one takes a ready secret access key and the other derives it from user ID and password
 * through SecretAccessKey.CreateSecretAccessKey. All four build the signed string the same way, so
 * a change to that layout must be made in all four.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Calnonor.Domain.Repositories.Authorization
{
    /// <summary>
    /// DOCAB認証用の署名情報を作成する静的クラス。
    /// </summary>
    public static class Signature
    {
        /// <summary>
        /// DOCAB認証用の署名情報を作成する。
        /// </summary>
        /// <param name="auth">ＤＯＣＡＢ認証オブジェクト元データ。</param>
        /// <param name="userId">ユーザＩＤ。</param>
        /// <param name="pswd">パスワード。</param>
        /// <returns>署名情報。</returns>
        public static string CreateSignature( DocabAuthorizationItem auth, string userId, string pswd )
        {
            // Fields are joined by newlines in a fixed order. The normalized headers and resource
            // follow the date with no separator between them, and a null field contributes an
            // empty string. The r format writes the RFC 1123 pattern without converting to UTC, so
            // HeaderDate must already be UTC for its GMT label to be right.
            string signature = auth.HttpMethod + "\n" +
                               auth.ContentHeaderMd5Value + "\n" +
                               auth.ContentTypeValue + "\n" +
                               auth.HeaderDate.ToString( "r" ) + "\n" +
                               auth.NormalizeDocabHeader +
                               auth.NormalizeResource;

            byte[] signatureString = Encoding.UTF8.GetBytes( signature );

            // The HMAC key is the UTF-8 bytes of the derived 40-character key, not raw hash bytes.
            // The SHA-1 HMAC gives 20 bytes, encoded as 28 Base64 characters.
            HMACSHA1 hmac = new HMACSHA1( Encoding.UTF8.GetBytes( SecretAccessKey.CreateSecretAccessKey( userId, pswd ) ) );

            return Convert.ToBase64String( hmac.ComputeHash( signatureString ) );
        }
        /// <summary>
        /// DOCAB認証用の署名情報を作成する。
        /// </summary>
        /// <param name="auth">ＤＯＣＡＢ認証オブジェクト元データ。</param>
        /// <param name="secretAccessKey">シークレットアクセスキー。</param>
        /// <returns>署名情報。</returns>
        public static string CreateSignature( DocabAuthorizationItem auth, string secretAccessKey )
        {
            string signature = auth.HttpMethod + "\n" +
                               auth.ContentHeaderMd5Value + "\n" +
                               auth.ContentTypeValue + "\n" +
                               auth.HeaderDate.ToString( "r" ) + "\n" +
                               auth.NormalizeDocabHeader +
                               auth.NormalizeResource;

            byte[] signatureString = Encoding.UTF8.GetBytes( signature );

            // Same as the overload above, but with a key the caller already derived, such as
            // BasicSettingItemAbstract.SecretAccessKey.
            HMACSHA1 hmac = new HMACSHA1( Encoding.UTF8.GetBytes( secretAccessKey ) );

            return Convert.ToBase64String( hmac.ComputeHash( signatureString ) );
        }
        /// <summary>
        /// DOCAB4app認証用の署名情報を作成する。
        /// </summary>
        /// <param name="auth">ＤＯＣＡＢ認証オブジェクト元データ。</param>
        /// <param name="userId">ユーザＩＤ。</param>
        /// <param name="pswd">パスワード。</param>
        /// <returns>署名情報。</returns>
        public static string CreateSignature4app( DocabAuthorizationItem auth, string userId, string pswd )
        {
            string signature = auth.HttpMethod + "\n" +
                               auth.ContentHeaderMd5Value + "\n" +
                               auth.ContentTypeValue + "\n" +
                               auth.HeaderDate.ToString( "r" ) + "\n" +
                               auth.NormalizeDocabHeader +
                               auth.NormalizeResource;

            byte[] signatureString = Encoding.UTF8.GetBytes( signature );

            // HMAC-SHA256 gives 32 bytes, so the signature is 44 Base64 characters, against 28 for
            // the SHA-1 variants.
            HMACSHA256 hmac = new HMACSHA256( Encoding.UTF8.GetBytes( SecretAccessKey.CreateSecretAccessKey( userId, pswd ) ) );

            return Convert.ToBase64String( hmac.ComputeHash( signatureString ) );
        }

        /// <summary>
        /// DOCAB4app認証用の署名情報を作成する。
        /// </summary>
        /// <param name="auth">ＤＯＣＡＢ認証オブジェクト元データ。</param>
        /// <param name="secretAccessKey">シークレットアクセスキー。</param>
        /// <returns>署名情報。</returns>
        public static string CreateSignature4app( DocabAuthorizationItem auth, string secretAccessKey )
        {
            string signature = auth.HttpMethod + "\n" +
                               auth.ContentHeaderMd5Value + "\n" +
                               auth.ContentTypeValue + "\n" +
                               auth.HeaderDate.ToString( "r" ) + "\n" +
                               auth.NormalizeDocabHeader +
                               auth.NormalizeResource;

            byte[] signatureString = Encoding.UTF8.GetBytes( signature );

            // Used by DocabAuthorization for the Device and Bizcards operator types, with the
            // stored key.
            HMACSHA256 hmac = new HMACSHA256( Encoding.UTF8.GetBytes( secretAccessKey ) );

            return Convert.ToBase64String( hmac.ComputeHash( signatureString ) );
        }
    }
}
