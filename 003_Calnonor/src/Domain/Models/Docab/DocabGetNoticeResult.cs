/*
 * Result of fetching notices. Success carries the list of DocabNoticeData, and failure carries
 * error data with no list.
 */
using Calnonor.Domain.Service;
using System.Collections.Generic;

namespace Calnonor.Domain.Models.Docab
{
    /// <summary>
    /// Docabお知らせ結果
    /// </summary>
    public class DocabGetNoticeResult : DocabResult
    {
        /// <summary>
        /// 成功
        /// </summary>
        public DocabGetNoticeResult(List<DocabNoticeData> noticeDatas):base(true,null)
        {
            // The list passed in is stored as the same reference, so later changes to it show
            // through NoticeDatas.
            this.NoticeDatas = noticeDatas;
        }
        /// <summary>
        /// 失敗
        /// </summary>
        /// <param name="errorData"></param>
        public DocabGetNoticeResult(DocabErrorData errorData):base(false,errorData)
        {
            // Null on failure, so read NoticeDatas only after checking for success.
            this.NoticeDatas = null;
        }
        #region Properties
        /// <summary>
        /// お知らせ一覧
        /// </summary>
        public List<DocabNoticeData> NoticeDatas { get; private set; }
        #endregion Properties
    }
}
