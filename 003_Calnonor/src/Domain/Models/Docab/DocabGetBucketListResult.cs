/*
 * Result of a listing call. On success it carries the parsed ListBucketResult with no error data;
 * on failure it carries the error data with a null list. Callers check IsSuccess before reading
 * ListBucketResult.
 */
namespace Calnonor.Domain.Models.Docab
{
    /// <summary>
    /// Docab通信結果
    /// </summary>
    public class DocabGetBucketListResult : DocabResult
    {
        /// <summary>
        /// 成功
        /// </summary>
        /// <param name="listBucketResult"></param>
        public DocabGetBucketListResult(ListBucketResult listBucketResult) : base(true, null)
        {
            this.ListBucketResult = listBucketResult;
        }

        /// <summary>
        /// 失敗
        /// </summary>
        /// <param name="errorData"></param>
        public DocabGetBucketListResult(DocabErrorData errorData) : base(false, errorData)
        {
            this.ListBucketResult = null;
        }

        #region Properties

        public ListBucketResult ListBucketResult { get; private set; }

        #endregion Properties
    }
}
