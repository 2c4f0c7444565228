/*
 * Wraps a common-prefix listing call. The success constructor carries the listing, and the failure
 * constructor carries error data and leaves the listing null.
 */
using Calnonor.Domain.Service;

namespace Calnonor.Domain.Models.Docab
{
    /// <summary>
    /// Docab通信結果
    /// </summary>
    public class DocabGetCommonPrefixListResult : DocabResult
    {
        /// <summary>
        /// 成功
        /// </summary>
        /// <param name="commonPrefixList"></param>
        public DocabGetCommonPrefixListResult(ListCommonPrefixResult commonPrefixList) :base(true, null)
        {
            // Stored as given; a null listing passed here is still reported as success.
            this.ListCommonPrefixResult = commonPrefixList;
        }

        /// <summary>
        /// 失敗
        /// </summary>
        /// <param name="errorData"></param>
        public DocabGetCommonPrefixListResult(DocabErrorData errorData) : base(false, errorData)
        {
            // Callers must check the outcome before reading the listing, since it is null on
            // failure.
            this.ListCommonPrefixResult = null;
        }

        #region Properties

        public ListCommonPrefixResult ListCommonPrefixResult { get; private set; }

        #endregion Properties
    }
}
