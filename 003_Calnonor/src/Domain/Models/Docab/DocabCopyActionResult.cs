/*
 * Records the outcome of one copy action. The bool constructor maps true to SUCCESS with INFO and
 * false to CANCEL. The DocabErrorData constructor maps to FAIL with ERROR. Callers fill paths,
 * size, id and action type afterward.
 */
using Calnonor.Domain.Service;

namespace Calnonor.Domain.Models.Docab {
    /// <summary>
    /// Docabアクション結果(1アクション分の結果格納)
    /// </summary>
    public class DocabCopyActionResult : DocabResult {
        /// <summary>
        /// Both outcomes of this constructor reach the base with true and no error data; only
        /// Result and InfoMessage distinguish success from cancel.
        /// </summary>
        public DocabCopyActionResult(bool isSuccess) : base(true,null){
            if (isSuccess) {
                this.Result = ExecutionHistoryService.DocabResultEnum.SUCCESS;
                this.InfoMessage = ExecutionHistoryService.InfoLevelEnum.INFO;
            }else{
                this.Result = ExecutionHistoryService.DocabResultEnum.CANCEL;
                this.InfoMessage = ExecutionHistoryService.InfoLevelEnum.CANCEL;
            }
        }
        public DocabCopyActionResult(DocabErrorData errorData):base(false,errorData) {
            this.Result = ExecutionHistoryService.DocabResultEnum.FAIL;
            this.InfoMessage = ExecutionHistoryService.InfoLevelEnum.ERROR;
        }
        #region properties
        public ExecutionHistoryService.InfoLevelEnum InfoMessage { get; set; }
        public string SrcPath { get; set; }
        public string DestPath { get; set; }
        public bool IsCancel { get; set; }
        public decimal Size { get; set; }
        /// <summary>
        /// Set only by the constructors, so an action's outcome is fixed at creation.
        /// </summary>
        public ExecutionHistoryService.DocabResultEnum Result { get; private set; }
        public string Id { get; set; }
        public ExecutionHistoryService.UploadActionEnum ActionType { get; set; }
        #endregion
        public void SettingSrcPath4Delete(string path,string key) {
            // Rebuilds a local path from DestPath. For path "C:\work", key "cab/a" and DestPath
            // "cab/a/b/c.txt", this gives "C:\work\b\c.txt". DestPath must be set and at least as
            // long as key, or Substring throws.
            this.SrcPath = string.Format(@"{0}{1}", path, this.DestPath.Substring(key.Length).Replace('/','\\'));
        }
    }
}
