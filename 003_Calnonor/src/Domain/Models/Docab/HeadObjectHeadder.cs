/*
 * Header values from a HEAD request on one object, kept as raw strings for callers to parse.
 * IsAddObject marks a key the server does not have yet.
 */
namespace Calnonor.Domain.Models.Docab
{
    /// <summary>
    /// HEADで取得したオブジェクトのヘッダ情報
    /// </summary>
    public class HeadObjectHeadder
    {
        public string LockStatus { get; set; }
        public string LockOwnerId { get; set; }
        public string LockOwnerName { get; set; }
        /// <summary>ファイル更新日時(x-docab-content-last-modified)</summary>
        public string ContentLastModified { get; set; }
        /// <summary>Content-Length</summary>
        public string Size { get; set; }
        public string KeyName { get; set; }
        /// <summary>オブジェクトが存在しない(404)場合はtrue</summary>
        public bool IsAddObject { get; set; }
    }
}
