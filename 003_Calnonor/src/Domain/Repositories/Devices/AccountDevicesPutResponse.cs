/*
 * Maps the account-device PUT response: the constants name the response element and the appName
 * element, and appName holds the application name value.
 */
using System.Xml.Serialization;

namespace Calnonor.Domain.Repositories.Devices
{
    public class AccountDevicesPutResponse
    {
        /// <summary>
        /// 識別子
        /// </summary>
        public const string comAccountDevicesPutResponseKey = "u:comAccountDevicesPutResponse";

        /// <summary>
        /// アプリ名
        /// </summary>
        public const string appNameKey = "u:appName";
        public string appName { get; set; }

    }
}
