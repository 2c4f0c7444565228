/*
 * Describes one failed Docab call: the message, request ID and debug text, and an error case
 * derived from the server's error code. A GUID is created per instance so that each occurrence can
 * be told apart.
 */
using System;

namespace Calnonor.Domain.Models.Docab
{
    /// <summary>
    /// Docab通信エラー情報
    /// </summary>
    public class DocabErrorData
    {
        public DocabErrorData(string errorMessage, string requestId = "", string errorCode = "", string debugMessage = "")
        {
            // Only the case that DocabErrorCase.Of maps the code to is kept, not the raw code
            // string.
            this.ErrorCase = DocabErrorCase.Of(errorCode);
            this.ErrorMessage = errorMessage;
            this.RequestId = requestId;
            this.DebugMessage = debugMessage;
            this.GUID = Guid.NewGuid().ToString();
        }

        #region properties

        public string ErrorMessage { get; private set; }
        public string RequestId { get; private set; }
        public string DebugMessage { get; private set; }
        public DocabErrorCase ErrorCase { get; private set; }
        public string GUID { get; private set; }

        #endregion

        /// <summary>
        /// 他のデバイスが登録済みの場合はtrue
        /// </summary>
        public bool IsDataDuplicate()
        {
            return this.ErrorCase == DocabErrorCase.DataDuplicate;
        }
    }
}
