using System;

namespace Calnonor.Domain.Repositories.Authorization
{
    /// <summary>
    /// 呼び出したリソースとHTTPメソッドを指定して認証情報を作成。
    /// </summary>
    public class DocabAuthorizationItem
    {
        /// <summary>
        /// httpメソッド。
        /// </summary>
        public string HttpMethod { get; set; }

        /// <summary>
        /// httpリクエストのbody要素のmd5変換された値を取得する。
        /// </summary>
        public string ContentHeaderMd5Value { get; set; }

        /// <summary>
        /// httpヘッダーのcontent-type要素を取得する。
        /// </summary>
        public string ContentTypeValue { get; set; }

        /// <summary>
        /// httpヘッダーのAccept要素を取得する。
        /// </summary>
        public string Accept { get; set; }

        /// <summary>
        /// httpリクエストのヘッダーのdateの値。
        /// </summary>
        public DateTime HeaderDate { get; set; }

        /// <summary>
        /// 正規化したHEADERリスト。
        /// </summary>
        public string NormalizeDocabHeader { get; set; }

        /// <summary>
        /// 正規化した署名したリソース文字列。
        /// </summary>
        public string NormalizeResource { get; set; }
    }
}
