/*
 * Builds per-application folder paths under the local, shared and roaming application-data
 * folders. Each path ends in a fixed company directory and the system name from Config, and the
 * folder is created when its property is read. LogDirectoryPath adds a Logs subfolder to the local
 * path but does not create that subfolder here.
 */
using System;
using System.Windows.Forms;
using System.IO;
using Calnonor.Domain.Models.Configuration;

namespace Calnonor.Utilities.Common
{
    public class SettingPathsStorageLocation
    {
        private const string CompanyDirectoryName = "EXAMPLE SOFT INC";
        private const string LogDirectoryName = "Logs";

        public static string LocalUserAppDataPath
        {
            get
            {
                return 
                    GetFileSystemPath(Environment.SpecialFolder.LocalApplicationData);
            }
        }

        public static string CommonAppDataPath
        {
            get
            {
                return GetFileSystemPath(Environment.SpecialFolder.CommonApplicationData);
            }
        }

        public static string UserAppDataPath
        {
            get
            {
                return GetFileSystemPath(Environment.SpecialFolder.ApplicationData);
            }
        }

        public static string LogDirectoryPath
        {
            get
            {
                return Path.Combine(LocalUserAppDataPath, LogDirectoryName);
            }
        }

        /// <summary>
        /// For example, LocalApplicationData gives the local data folder, then the company
        /// directory, then the system name.
        /// </summary>
        private static string GetFileSystemPath(Environment.SpecialFolder folder)
        {
            var path = Path.Combine(
                Environment.GetFolderPath(folder),
                CompanyDirectoryName,
                Config.GetInstance().GetAssemblySystemName());

            // The lock makes threads in this process take turns running the exists check and the
            // create step.
            lock (typeof(Application))
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
            }

            return path;
        }
    }
}
