/*
 * Result of a head request on one object. Success holds the HeadObjectHeadder, and failure holds
 * error data with that property null.
 */
using Calnonor.Domain.Service;

namespace Calnonor.Domain.Models.Docab
{
    /// <summary>
    /// Docab通信結果
    /// </summary>
    public class DocabHeadObjectHeadderResult : DocabResult
    {
        /// <summary>
        /// 成功
        /// </summary>
        /// <param name="contentsData"></param>
        public DocabHeadObjectHeadderResult(HeadObjectHeadder contentsData) : base(true, null)
        {
            // Kept as given; success is set by the base call, whatever value arrives here.
            this.HeadObjectHeadder = contentsData;
        }

        /// <summary>
        /// 失敗
        /// </summary>
        /// <param name="errorData"></param>
        public DocabHeadObjectHeadderResult(DocabErrorData errorData):base(false,errorData)
        {
            // Null on failure; check the outcome before dereferencing.
            this.HeadObjectHeadder= null;
        }

        #region Properties

        public HeadObjectHeadder HeadObjectHeadder { get; private set; }

        #endregion Properties
    }
}
