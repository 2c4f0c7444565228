/*
 * Result of reading account devices. Success keeps the AccountDevicesGetResponse; failure holds
 * the error and leaves Response null.
 */
using Calnonor.Domain.Repositories.Devices;

namespace Calnonor.Domain.Models.Docab
{
    /// <summary>
    /// デバイス情報取得結果
    /// </summary>
    public class Pc1cabGetDeviceResult : DocabResult
    {
        public Pc1cabGetDeviceResult(AccountDevicesGetResponse response) : base(true, null)
        {
            this.Response = response;
        }

        public Pc1cabGetDeviceResult(DocabErrorData errorData) : base(false, errorData)
        {
        }

        public AccountDevicesGetResponse Response { get; private set; }
    }
}
