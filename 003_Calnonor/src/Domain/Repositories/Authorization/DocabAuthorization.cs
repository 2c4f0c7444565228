/*
 * Builds the Authorization header value for a request. The operator type picks the scheme name and
 * the signing routine, and the escaped user ID and the signature are joined into one string.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Calnonor.Domain.Repositories.Authorization
{
    /// <summary>
    /// DOCABの認証データを作成する静的クラス。
    /// </summary>
    public static class DocabAuthorization
    {
        /// <summary>
        /// 認証用リクエストヘッダの認証ヘッダのキー。
        /// </summary>
        public const string AuthorizationHeadder = "Authorization";

        /// <summary>
        /// Docab signs with Signature.CreateSignature (HMAC-SHA1); Device and Bizcards both use
        /// CreateSignature4app (HMAC-SHA256). The numeric values 0 to 2 are explicit, so reordering
        /// members does not change them.
        /// </summary>
        public enum OperatorType
        {
            /// <summary>
            /// 操作タイプが通常DOCABの場合。
            /// </summary>
            [Display(Name = "DOCAB")]
            Docab = 0,
            /// <summary>
            /// 操作タイプが端末操作の場合。
            /// </summary>
            [Display(Name = "APPSTR")]
            Device = 1,
            /// <summary>
            /// 操作タイプが電子名刺管理DOCの場合。
            /// </summary>
            [Display(Name = "DOC")]
            Bizcards = 2,
        }

        /// <summary>
        /// DOCAB認証用の認証情報を作成する。
        /// </summary>
        /// <param name="auth">ＤＯＣＡＢ認証オブジェクト元データ。</param>
        /// <param name="userId">認証を行うユーザＩＤ。</param>
        /// <param name="secretAccessKey">認証を行うユーザの秘密鍵。</param>
        public static string CreateAuthorizationString( DocabAuthorizationItem auth, string userId, string secretAccessKey, OperatorType type )
        {
            // 認証スキーマ名を取得。
            string authSchema = type.GetDisplayName();
            // 署名情報
            string signatureString = type == OperatorType.Docab ? Signature.CreateSignature( auth, secretAccessKey ) : Signature.CreateSignature4app( auth, secretAccessKey );

            // Uri.EscapeUriString percent-encodes characters such as spaces in the user ID, so a
            // scheme S, a user a b and a signature x give S a%20b:x.
            return string.Format( "{0} {1}:{2}", authSchema, Uri.EscapeUriString( userId ), signatureString );
        }
    }
}
