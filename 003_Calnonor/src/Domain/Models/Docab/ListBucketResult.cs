/*
 * Parses a listing response whose root is ListBucketResult into ContentsData entries keyed by Key,
 * and records IsTruncated so callers know more pages remain. The parameterless constructor gives
 * an empty, successful list that acts as the accumulator. Each later page is parsed separately and
 * merged in with Add, which also takes over that page's truncation flag, so paging stops once a
 * page reports false.
 */
using System.Collections.Specialized;
using System.Xml;

namespace Calnonor.Domain.Models.Docab
{
    /// <summary>
    /// オブジェクト一覧(ListBucketResult)
    /// </summary>
    public class ListBucketResult
    {
        private const string XmlListBucketResult = "ListBucketResult";
        private const string XmlIsTruncated = "IsTruncated";
        private const string XmlContents = "Contents";

        /// <summary>
        /// 空の一覧
        /// </summary>
        public ListBucketResult()
        {
            this.ContentsDataList = new SynchronizedOrderedDictionary();
            this.IsSuccess = true;
        }

        /// <summary>
        /// 一覧XMLの解析
        /// </summary>
        /// <param name="responseBodyXml">レスポンスXML</param>
        public ListBucketResult(XmlDocument responseBodyXml) : this()
        {
            var root = responseBodyXml.DocumentElement;
            // A missing or differently named root marks failure but keeps the empty list from the
            // chained constructor, so ContentsDataList is never null.
            if (root == null || !root.Name.Equals(XmlListBucketResult))
            {
                this.IsSuccess = false;
                return;
            }

            // Element names are compared exactly and case-sensitively. Children other than
            // IsTruncated and Contents are ignored.
            foreach (XmlNode node in root.ChildNodes)
            {
                if (node.Name.Equals(XmlIsTruncated))
                {
                    // Only the text true, in any case and with surrounding spaces, sets the flag.
                    // A missing element leaves it false.
                    this.IsTrancate = node.InnerText.Trim().ToLower() == "true";
                }
                else if (node.Name.Equals(XmlContents))
                {
                    var contentsData = new ContentsData(node);
                    this.ContentsDataList.Add(contentsData.Key, contentsData);
                }
            }
        }

        #region properties

        public bool IsSuccess { get; private set; }

        /// <summary>続きのページがある場合はtrue</summary>
        public bool IsTrancate { get; private set; }

        /// <summary>キー順のContentsData一覧</summary>
        public SynchronizedOrderedDictionary ContentsDataList { get; private set; }

        #endregion

        /// <summary>
        /// 次ページの内容を追加し、その続きの有無を引き継ぐ
        /// </summary>
        /// <param name="page">次ページ</param>
        public void Add(ListBucketResult page)
        {
            foreach (ContentsData contentsData in page.ContentsDataList.Values)
            {
                this.ContentsDataList.Add(contentsData.Key, contentsData);
            }
            // The last merged page decides the flag, so after the final page it reads false.
            this.IsTrancate = page.IsTrancate;
        }
    }
}
