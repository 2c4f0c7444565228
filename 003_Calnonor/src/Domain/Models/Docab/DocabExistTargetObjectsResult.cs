/*
 * Result of checking whether a target object exists. The default constructor marks success and the
 * DocabErrorData constructor marks failure; ExistsDocabFolder is filled in afterward by the
 * caller.
 */
using Calnonor.Domain.Service;

namespace Calnonor.Domain.Models.Docab
{
    /// <summary>
    /// Docab通信結果
    /// </summary>
    public class DocabExistTargetObjectsResult : DocabResult
    {
        /// <summary>
        /// 成功
        /// </summary>
        public DocabExistTargetObjectsResult():base(true,null)
        {

        }
        /// <summary>
        /// 失敗
        /// </summary>
        /// <param name="errorData"></param>
        public DocabExistTargetObjectsResult(DocabErrorData errorData):base(false,errorData)
        {

        }
        #region Properties

        /// <summary>
        /// Stays false until a caller assigns it, including on the failure path.
        /// </summary>
        public bool ExistsDocabFolder { get; set; }

        #endregion Properties
    }
}
