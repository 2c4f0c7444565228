/*
 * Stores the scheduled-transfer settings as an XML file in the user's local app-data folder and
 * reads them back. It also restarts the directory watcher process and runs the copy tool once,
 * with options taken from the settings. The write path, the read default and
 * DefaultSettingFilePath all combine LocalUserAppDataPath with Config's UploadSettingFileName.
 * TaskRegistrationService hands that same path to the scheduled task, so the task reads the file
 * written here. Apart from DefaultSettingFilePath, the public methods catch any exception, log it
 * and return false or null. ExecNow logs its command-line options in a finally block, with the
 * encrypted key and proxy password masked.
 */
using Calnonor.Domain.Models.Configuration;
using Calnonor.Domain.Models.Settings;
using Calnonor.Domain.Repositories.IO;
using Calnonor.Utilities.Common;
using log4net;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace Calnonor.Domain.Service
{
    public class RegularlySettingService
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region 設定XMLファイルの出力
        /// <summary>
        /// 設定XMLファイルの出力
        /// </summary>
        public bool WriteXml(RegularlySettingItem setting)
        {
            try
            {
                var dir = new DirectoryInfo(SettingPathsStorageLocation.LocalUserAppDataPath);
                var filePath = Path.Combine(SettingPathsStorageLocation.LocalUserAppDataPath, Config.GetInstance().UploadSettingFileName);
                XmlReadWriter<RegularlySettingItem>.WriteXml(setting, filePath, true);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, ex);
                return false;
            }
        }
        /// <summary>
        /// 設定XMLファイルパス
        /// </summary>
        /// <returns></returns>
        public string DefaultSettingFilePath()
        {
            // The scheduled task gets this path as its /JOB: argument, so it has to match the path
            // WriteXml writes to.
            return Path.Combine(SettingPathsStorageLocation.LocalUserAppDataPath, Config.GetInstance().UploadSettingFileName);
        }
        #endregion

        #region 設定XMLファイルの読込
        /// <summary>
        /// 設定XMLファイルの読込
        /// </summary>
        /// <param name="jobFilePath"></param>
        /// <returns></returns>
        public RegularlySettingItem ReadXml(string jobFilePath = "")
        {
            try
            {
                // An empty jobFilePath, which is the default, selects the per-user file that
                // WriteXml writes. Any other value is read as given.
                string filePath = !(jobFilePath.IsNotEmpty()) ? Path.Combine(SettingPathsStorageLocation.LocalUserAppDataPath, Config.GetInstance().UploadSettingFileName) : jobFilePath;
                // A missing file gives null, the same result as a failed read.
                if (!File.Exists(filePath))
                {
                    return null;
                }
                return XmlReadWriter<RegularlySettingItem>.ReadXml(filePath);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, ex);
                return null;
            }
        }

        #endregion

        #region 定期転送設定XMLファイルの読込
        /// <summary>
        /// /定期転送設定XMLファイルの読込
        /// </summary>
        /// <returns></returns>
        public RegularlySettingItem ReadXmlToRegularlySettingItem()
        {
            try
            {
                string filePath = Path.Combine(SettingPathsStorageLocation.LocalUserAppDataPath, Config.GetInstance().UploadSettingFileName);
                if (!File.Exists(filePath))
                {
                    return null;
                }
                // Uses the same path and missing-file handling as the default case of ReadXml, but
                // calls a different XmlReadWriter read method.
                return XmlReadWriter<RegularlySettingItem>.ReadXmlToRegularlySettingItem(filePath);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, ex);
                return null;
            }
        }
        #endregion

        #region 監視プロセスの再起動
        /// <summary>
        /// /監視プロセスの再起動
        /// </summary>
        /// <returns></returns>
        public bool WatcherRestart()
        {
            try
            {
                // GetProcessesByName takes the process name without its extension, so the
                // configured executable name is cut down first. Every matching process is killed
                // before a new one starts. If any Kill throws, the catch below logs the error and
                // no new watcher is started.
                var watcherProcesses = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(Config.GetInstance().DirectoryWatcherExeName));
                foreach (var proc in watcherProcesses)
                {
                    proc.Kill();
                    proc.Dispose();
                }

                //watch起動
                using (var p = new Process())
                {
                    p.StartInfo.FileName = Config.GetInstance().DirectoryWatcherExeName;
                    // Process.Start returns true when a new process was started. The using block
                    // releases only this handle; the started watcher keeps running.
                    return p.Start();
                }

            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, ex);
                return false;
            }
        }
        #endregion

        #region コピーツールプロセスの起動
        /// <summary>
        /// /コピーツールプロセスの起動
        /// </summary>
        /// <param name="setting">RegularlySettingItem</param>
        /// <returns></returns>
        public bool ExecNow(RegularlySettingItem setting)
        {
            // Declared outside the try so the finally block can log whatever options were built,
            // even when building them or starting the tool fails part way through.
            var options = new StringBuilder();
            try
            {
                var config = Config.GetInstance();
                // Each option is wrapped in double quotes and its value goes through
                // EscapeArgument, so a value with spaces or quotes stays a single argument. Every
                // option ends with a space that separates it from the next.
                options.Append($"\"/CRED:{EscapeArgument(setting.BasicItem.EncryptSecretAccessKey)}\" ");
                options.Append($"\"/DIR:{EscapeArgument(setting.BasicItem.UploadPath)}\" ");
                options.Append($"\"/DEVICE:{EscapeArgument(setting.DeviceId)}\" ");
                options.Append($"\"/USER:{EscapeArgument(setting.BasicItem.UserId)}\" ");
                if (setting.ProxyItem.UseSettingProxy)
                {
                    // Address and port share one quoted argument. For example, host proxy.local
                    // and port 8080 give "/PROXY:proxy.local:8080".
                    options.Append($"\"/PROXY:{EscapeArgument(setting.ProxyItem.ProxyAddress)}:{EscapeArgument(setting.ProxyItem.ProxyPort)}\" ");
                }
                // Checked on its own, so the proxy user and password are passed whenever
                // UseProxyAuthorization is true, even when UseSettingProxy is false.
                if (setting.ProxyItem.UseProxyAuthorization)
                {
                    options.Append($"\"/PROXYUSER:{EscapeArgument(setting.ProxyItem.ProxyAccountId)}\" ");
                    options.Append($"\"/PROXYPASS:{EscapeArgument(setting.ProxyItem.EncryptProxyPassword)}\" ");
                }
                options.Append($"\"/DISPFRM:true\" ");
                // Blocks until the copy tool exits. The method then returns true whatever the
                // tool's exit code was.
                using (var p = Process.Start(config.CopyToolExeName, options.ToSafeString()))
                {
                    p.WaitForExit();
                    p.Close();
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, ex);
                return false;
            }
            finally
            {
                // Runs on success and on failure. The logged text has the key and proxy password
                // replaced through MaskSecrets.
                OutputLogsService.OutputSystemInfo(OutputLogsService.OutputLogType.ExecNow, MaskSecrets(options.ToSafeString(), setting));
            }
        }

        /// <summary>
        /// 引数の値に含まれる引用符をエスケープ
        /// </summary>
        /// <param name="value">値</param>
        /// <returns></returns>
        private static string EscapeArgument(object value)
        {
            // A null value becomes an empty string through ToSafeString. Backslashes in front of a
            // quote or at the end are doubled so they cannot escape it. For example, a"b becomes
            // a\"b and C:\dir\ becomes C:\dir\\.
            return Regex.Replace(value.ToSafeString(), "(\\\\*)(\"|$)", m => m.Groups[1].Value + m.Groups[1].Value + (m.Groups[2].Value.Length > 0 ? "\\\"" : string.Empty));
        }

        /// <summary>
        /// ログ出力用に認証情報を伏せ字に置換
        /// </summary>
        /// <param name="text">起動オプション</param>
        /// <param name="setting">RegularlySettingItem</param>
        /// <returns></returns>
        private static string MaskSecrets(string text, RegularlySettingItem setting)
        {
            var masked = text.ToSafeString();
            // The escaped forms are searched for because the options text holds values after
            // EscapeArgument. A null setting or null item reaches EscapeArgument as null through
            // the null-conditional chain.
            var secrets = new[]
            {
                EscapeArgument(setting?.BasicItem?.EncryptSecretAccessKey),
                EscapeArgument(setting?.ProxyItem?.EncryptProxyPassword)
            };
            foreach (var secret in secrets)
            {
                // Empty values are skipped because string.Replace throws when the search string is
                // empty.
                if (!string.IsNullOrEmpty(secret))
                {
                    masked = masked.Replace(secret, "********");
                }
            }
            return masked;
        }
        #endregion
    }
}
