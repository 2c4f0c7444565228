/*
 * Result of fetching one bucket. A BucketData comes with success, or a DocabErrorData comes with
 * failure. BucketData is null whenever IsSuccess is false.
 */
namespace Calnonor.Domain.Models.Docab
{
    /// <summary>
    /// バケット取得結果
    /// </summary>
    public class DocabGetBucketResult : DocabResult
    {
        /// <summary>
        /// 成功
        /// </summary>
        /// <param name="bucketData">バケット情報</param>
        public DocabGetBucketResult(BucketData bucketData) : base(true, null)
        {
            this.BucketData = bucketData;
        }

        /// <summary>
        /// 失敗
        /// </summary>
        /// <param name="errorData">エラー情報</param>
        public DocabGetBucketResult(DocabErrorData errorData) : base(false, errorData)
        {
            this.BucketData = null;
        }

        #region Properties

        public BucketData BucketData { get; private set; }

        #endregion Properties
    }
}
