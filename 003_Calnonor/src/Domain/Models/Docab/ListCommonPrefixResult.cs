/*
 * Parses a delimiter listing into CommonPrefix entries keyed by Key, the folder level of a
 * listing, together with the IsTruncated flag. There is no merge method, so each instance holds a
 * single page.
 */
using System.Collections.Specialized;
using System.Xml;

namespace Calnonor.Domain.Models.Docab
{
    /// <summary>
    /// 階層一覧(delimiter指定のListBucketResult)
    /// </summary>
    public class ListCommonPrefixResult
    {
        private const string XmlListBucketResult = "ListBucketResult";
        private const string XmlIsTruncated = "IsTruncated";
        private const string XmlCommonPrefixes = "CommonPrefixes";

        /// <summary>
        /// 一覧XMLの解析
        /// </summary>
        /// <param name="responseBodyXml">レスポンスXML</param>
        public ListCommonPrefixResult(XmlDocument responseBodyXml)
        {
            // The list is created before the root check, so a failed parse still exposes an empty,
            // non-null list.
            this.CommonPrefixList = new SynchronizedOrderedDictionary();
            var root = responseBodyXml.DocumentElement;
            this.IsSuccess = root != null && root.Name.Equals(XmlListBucketResult);
            if (!this.IsSuccess)
            {
                return;
            }

            foreach (XmlNode node in root.ChildNodes)
            {
                if (node.Name.Equals(XmlIsTruncated))
                {
                    // Uses the same rule as the object listing: only true, ignoring case and
                    // surrounding spaces, sets the flag.
                    this.IsTrancate = node.InnerText.Trim().ToLower() == "true";
                }
                else if (node.Name.Equals(XmlCommonPrefixes))
                {
                    var commonPrefix = new CommonPrefix(node);
                    this.CommonPrefixList.Add(commonPrefix.Key, commonPrefix);
                }
            }
        }

        #region properties

        public bool IsSuccess { get; private set; }

        /// <summary>続きのページがある場合はtrue</summary>
        public bool IsTrancate { get; private set; }

        /// <summary>キー順のCommonPrefix一覧</summary>
        public SynchronizedOrderedDictionary CommonPrefixList { get; private set; }

        #endregion
    }
}
