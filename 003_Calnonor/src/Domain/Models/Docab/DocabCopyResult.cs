/*
 * Collects the per-action results of a copy run in TargetDataList. IsAllSuccess scans them, stores
 * the first failed or cancelled action and the count of such actions, and answers whether there
 * were none.
 */
using Calnonor.Domain.Service;
using System.Collections.Generic;
using System.Linq;

namespace Calnonor.Domain.Models.Docab {
    /// <summary>
    /// Docab結果
    /// </summary>
    public class DocabCopyResult : DocabResult {

        /// <summary>
        /// Both constructors leave the list empty, so callers can Add without a null check.
        /// </summary>
        public DocabCopyResult():base(true,null) {
            if (TargetDataList == null){
                this.TargetDataList = new List<DocabCopyActionResult>();
            }
        }
        #region 失敗した際インスタンスの初期化処理遅く
        public DocabCopyResult(DocabErrorData errorData) : base(false,errorData) {
            if (this.TargetDataList == null) {
                this.TargetDataList = new List<DocabCopyActionResult>();
            }
        }
        #endregion
        #region properties
        public List<DocabCopyActionResult> TargetDataList { get; private set; }
        public DocabCopyActionResult TargetErrorData { get; private set; }
        public int ErrorCount { get; private set; }
        public bool IsCancel { get; set; }
        /// <summary>
        /// Docabアクション結果(TargetDataList)が全件成功かどうかを返す(最初の失敗結果とその件数を保持する)
        /// </summary>
        public bool IsAllSuccess() {
            // Counts both FAIL and CANCEL as not successful.
            List<DocabCopyActionResult> targetAllFailList = TargetDataList.FindAll(delegate (DocabCopyActionResult x) {
                if ((x.Result == ExecutionHistoryService.DocabResultEnum.FAIL)
                    || (x.Result == ExecutionHistoryService.DocabResultEnum.CANCEL)) {
                    return true;
                } else {
                    return false;
                }
            });

            // For [SUCCESS, FAIL, CANCEL] this sets TargetErrorData to the FAIL item and
            // ErrorCount to 2, and returns false. An empty list gives null, 0 and true. Read
            // TargetErrorData and ErrorCount only after calling this.
            this.TargetErrorData = targetAllFailList.FirstOrDefault();
            this.ErrorCount = (null == this.TargetErrorData) ? 0 : targetAllFailList.Count;
            return this.TargetErrorData == null;
        }


        #endregion
    }
}
