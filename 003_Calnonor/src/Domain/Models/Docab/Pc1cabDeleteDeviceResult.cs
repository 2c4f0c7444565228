/*
 * Result of deleting a device. Success carries no data; failure carries the error data.
 */
namespace Calnonor.Domain.Models.Docab
{
    /// <summary>
    /// デバイス削除結果
    /// </summary>
    public class Pc1cabDeleteDeviceResult : DocabResult
    {
        public Pc1cabDeleteDeviceResult() : base(true, null)
        {
        }

        public Pc1cabDeleteDeviceResult(DocabErrorData errorData) : base(false, errorData)
        {
        }
    }
}
