/*
 * Result of registering a device. Success keeps the AccountDevicesPutResponse; failure holds the
 * error and leaves Response null.
 */
using Calnonor.Domain.Repositories.Devices;

namespace Calnonor.Domain.Models.Docab
{
    /// <summary>
    /// デバイス登録結果
    /// </summary>
    public class Pc1cabPutDeviceResult : DocabResult
    {
        public Pc1cabPutDeviceResult(AccountDevicesPutResponse response) : base(true, null)
        {
            this.Response = response;
        }

        public Pc1cabPutDeviceResult(DocabErrorData errorData) : base(false, errorData)
        {
        }

        public AccountDevicesPutResponse Response { get; private set; }
    }
}
