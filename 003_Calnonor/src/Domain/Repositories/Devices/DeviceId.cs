/*
 * Returns a 40-character device ID kept in a file named deviceID under the common application data
 * path, creating it on first use. GetByFile reads that file through FileReadWriter, and only when
 * the read reports failure does it call Publish and write the result back, so later calls get the
 * same value.
 */
using Calnonor.Domain.Models.Configuration;
using Calnonor.Domain.Repositories.Encrypt;
using Calnonor.Domain.Repositories.IO;
using Calnonor.Utilities.Common;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Calnonor.Domain.Repositories.Devices
{
    /// <summary>
    /// 端末IDを取得する
    /// </summary>
    public class DeviceId
    {
        private const string DeviceIdFileName = "deviceID";

        /// <summary>
        /// 端末IDを発行する
        /// </summary>
        /// <returns></returns>
        public static string Publish()
        {
            var guid = Guid.NewGuid();

            var sha = new SHA256Managed();

            // SHA-256 gives 32 bytes, whose Base64 form is 44 characters ending in '='; keeping
            // the first 40 drops the padding.
            return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(guid.ToString()))).Substring(0,40);
        }

        /// <summary>
        /// ファイルから端末IDを取得する
        /// </summary>
        /// <returns></returns>
        public static string GetByFile()
        {
            var deviceId = string.Empty;
            var path = Path.Combine(SettingPathsStorageLocation.CommonAppDataPath, DeviceIdFileName);
            
            if(FileReadWriter.Read(path, ref deviceId).Negate())
            {
                deviceId = Publish();
                FileReadWriter.Write(path, deviceId);
            }
            
            return deviceId;
        }
    }
}
