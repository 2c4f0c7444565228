/*
 * Holds error details and outcome types for one family of results. DococardErrorData resolves its
 * code into a DocabErrorCase and stamps each instance with a fresh GUID. DococardResult keeps one
 * ActionResultType and exposes it as Is flags. The two subclasses fix the outcome to Error when
 * built from error data, or take any outcome otherwise.
 */
using Calnonor.Domain.Models.Docab;
using System;

namespace Calnonor.Domain.Models.Dococard {
    public class DococardErrorData {
        /// <summary>
        /// The optional arguments default to empty strings, so only the message is required. The
        /// code is resolved at construction, and ErrorCase does not change afterward.
        /// </summary>
        public DococardErrorData(string errorMessage, string requestId = "", string errorCode = "", string debugMessage = ""){
            this.ErrorCase = DocabErrorCase.Of(errorCode);
            this.ErrorMessage = errorMessage;
            this.RequestId= requestId;
            this.DebugMessage=debugMessage;
            // A new GUID per instance lets two errors with identical text still be told apart.
            this.GUID = Guid.NewGuid().ToString();
        }

        #region properties

        public string ErrorMessage { get; private set; }
        public string RequestId { get; private set; }
        public string DebugMessage { get; private set; }
        public DocabErrorCase ErrorCase { get; private set; }
        public bool IsInternalError { get; private set; }
        public bool IsInvalidArgument { get; private set; }
        public string ErrorType { get; private set; }
        public string Parameter { get; private set; }
        public string GUID { get; private set; }
        #endregion
    }
    /// <summary>
    /// データ取得共通レスポンス
    /// </summary>
    public class DococardGetDataResult : DococardResult {
        /// <summary>
        /// Takes any ActionResultType with no error data, so Cancel or NotFound can be reported
        /// this way.
        /// </summary>
        public DococardGetDataResult(ActionResultType result) : base(result, null) { }

        public DococardGetDataResult(DococardErrorData errorData) : base(ActionResultType.Error, errorData) { }

    }

    /// <summary>
    /// ダウンロード結果
    /// </summary>
    public class DococardGetResult : DococardResult {
        public DococardGetResult(ActionResultType result) : base(result, null) {
        }

        /// <summary>
        /// Building from error data always yields the Error outcome.
        /// </summary>
        public DococardGetResult(DococardErrorData errorData) : base(ActionResultType.Error, errorData) { }

        /// <summary>
        /// Set by the caller after construction; both properties stay empty or zero for error
        /// results unless assigned.
        /// </summary>
        public string FileFullPath { get; set; }
        public long FileSize { get; set; }
    }

    public class DococardResult {
        /// <summary>
        /// The only state behind the Is flags; it is set once in the constructor and has no setter.
        /// </summary>
        private ActionResultType result;// 処理結果

        /// <summary>
        /// 処理結果
        /// </summary>
        public enum ActionResultType {
            /// <summary>
            /// Cancel and NotFound share the same display text "中止", so the label alone cannot tell
            /// them apart.
            /// </summary>
            [EnumUtility.DisplayName("成功")]
            Success = 0,
            [EnumUtility.DisplayName("失敗")]
            Error = 1,// エラー
            [EnumUtility.DisplayName("中止")]
            Cancel = 2,// キャンセル
            [EnumUtility.DisplayName("中止")]
            NotFound = 3// 存在しない
        }

        /// <summary>
        /// レスポンス
        /// </summary>
        /// <param name="result">処理結果</param>
        /// <param name="errorData">エラー情報</param>
        public DococardResult(ActionResultType result, DococardErrorData errorData) {
            this.result = result;
            this.ErrorData = errorData;
        }

        #region properties

        /// <summary>処理結果</summary>
        public bool IsSuccess { get { return this.result == ActionResultType.Success; } }

        /// <summary>処理結果</summary>
        public bool IsError { get { return this.result == ActionResultType.Error; } }

        /// <summary>処理結果</summary>
        public bool IsCancel { get { return this.result == ActionResultType.Cancel; } }
        /// <summary>
        /// Every Is flag compares the one stored result, so for the four defined values exactly one
        /// flag is true.
        /// </summary>
        public bool IsNotFound { get { return this.result == ActionResultType.NotFound; } }

        /// <summary>エラー情報</summary>
        public DococardErrorData ErrorData { get; private set; }

        #endregion
    }
}
