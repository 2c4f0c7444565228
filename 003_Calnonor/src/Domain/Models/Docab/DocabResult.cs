/*
 * Base for Docab call results. The derived result classes pass true with null ErrorData, or false
 * with the error data, so ErrorData is non-null exactly when a call failed.
 */
namespace Calnonor.Domain.Models.Docab
{
    /// <summary>
    /// Docab通信結果の基底クラス
    /// </summary>
    public class DocabResult
    {
        /// <summary>
        /// 通信結果
        /// </summary>
        /// <param name="isSuccess">成功の場合はtrue</param>
        /// <param name="errorData">エラー情報</param>
        public DocabResult(bool isSuccess, DocabErrorData errorData)
        {
            this.IsSuccess = isSuccess;
            this.ErrorData = errorData;
        }

        #region properties

        /// <summary>処理結果</summary>
        public bool IsSuccess { get; private set; }

        /// <summary>エラー情報</summary>
        public DocabErrorData ErrorData { get; private set; }

        #endregion
    }
}
