/*
 * Persists upload settings as XML and runs the external executable named in Config with arguments
 * built from those settings. ReadXml and WriteXml go through XmlReadWriter. ExecNow builds the
 * argument string with CreateArgument and logs a second copy built without credentials. It then
 * starts the process and blocks until it exits. ReadXml and ExecNow catch every exception, log it
 * and report failure as null or false instead of throwing.
 */
using log4net;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using Calnonor.Domain.Models.Configuration;
using Calnonor.Domain.Models.Settings;
using Calnonor.Domain.Repositories.IO;
using Calnonor.Utilities.Common;

namespace Calnonor.Domain.Service
{
    public class DococardSettingService
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// XML書き込み
        /// </summary>
        /// <param name="setting"></param>
        /// <param name="path"></param>
        public void WriteXml(DococardSettingItem setting, string path)
        {
            // Exceptions are not caught here, unlike in ReadXml and ExecNow, so write failures
            // reach the caller.
            XmlReadWriter<DococardSettingItem>.WriteXml(setting, path, true);
        }

        /// <summary>
        /// XML読込
        /// </summary>
        /// <returns></returns>
        public DococardSettingItem ReadXml(string jobFilePath = "")
        {
            try
            {
                // An empty jobFilePath selects the default file, which is LocalUserAppDataPath
                // combined with UploadSettingFileName from Config.
                var filePath = jobFilePath.IsNotEmpty()
                    ? jobFilePath
                    : Path.Combine(SettingPathsStorageLocation.LocalUserAppDataPath,
                        Config.GetInstance().UploadSettingFileName);

                // Callers get null both here and from the catch below, so null means there are no
                // usable settings for either reason.
                if (File.Exists(filePath).Negate())
                {
                    return null;    // アップロードが未設定
                }

                return XmlReadWriter<DococardSettingItem>.ReadXml(filePath);
            }
            catch (Exception ex) {
                Logger.Error(ex.Message, ex);
                return null;
            }
        }

        /// <summary>
        /// 今すぐ実行
        /// </summary>
        /// <param name="setting"></param>
        /// <returns></returns>
        public bool ExecNow(DococardSettingItem setting)
        {
            try
            {
                // This copy keeps the credentials and is the one passed to the process. The copy
                // written to the system log is built with isPassHidden true, so its /CRED and
                // /PROXYPASS switches are left out.
                var argument = CreateArgument(setting);

                // 引数出力 
                OutputLogsService.OutputSystemInfoNonTask(OutputLogsService.OutputLogType.ExecNow, CreateArgument(setting, true));

                var psinfo = new ProcessStartInfo
                {
                    FileName = Config.GetInstance().DococardExeName,
                    Arguments = argument,
                    CreateNoWindow = true, 
                    UseShellExecute = false
                };

                // WaitForExit blocks the calling thread until the executable finishes, so true
                // means the process ran to exit. The exit code is never read, so true does not
                // mean the run succeeded.
                using (var p = Process.Start(psinfo))
                {
                    p.WaitForExit();
                    p.Close();
                }
                return true;
            }
            catch (Exception ex) {
                Logger.Error(ex.Message, ex);
                return false;
            }
        }

        /// <summary>
        /// コマンドライン引数作成
        /// </summary>
        /// <param name="setting"></param>
        /// <param name="isPassHidden"></param>
        /// <returns></returns>
        public string CreateArgument(DococardSettingItem setting, bool isPassHidden = false)
        {
            var sb = new StringBuilder();
            // Each switch is wrapped in double quotes and followed by a space, so the result ends
            // with a trailing space. /DIAG, /USER, /CARDTYPE and /FORMAT are always present, and
            // the rest depend on their flags. Example: with isPassHidden true, no proxy and only
            // OutputDirPath set, the result is "/DIAG" "/USER:u" "/CARDTYPE:c" "/FORMAT:f"
            // "/OUTPUT:d". /PROXYPASS needs both proxy authorization and isPassHidden false.
            sb.Append("\"/DIAG\" ")
                .Append($"\"/USER:{setting.BasicItem.UserId}\" ")
                .AppendIf(isPassHidden.Negate(), $"\"/CRED:{setting.BasicItem.SecretAccessKey}\" ")
                .Append($"\"/CARDTYPE:{setting.ParameterItem.CardType.CardTypeValue}\" ")
                .Append($"\"/FORMAT:{setting.ParameterItem.CardFormat.CardFormatValue}\" ")
                .AppendIf(setting.ParameterItem.SinceString.IsNotEmpty(), $"\"/SINCE:{setting.ParameterItem.SinceString}\" ")
                .AppendIf(setting.ParameterItem.OutputDirPath.IsNotEmpty(), $"\"/OUTPUT:{setting.ParameterItem.OutputDirPath}\" ")
                .AppendIf(setting.ParameterItem.ResultFileName.IsNotEmpty(), $"\"/RESULT:{setting.ParameterItem.ResultFileName}\" ")
                .AppendIf(setting.ParameterItem.IsOutputImage, "\"/IMAGE\" ")
                .AppendIf(setting.ProxyItem.UseSettingProxy, $"\"/PROXY:{setting.ProxyItem.ProxyAddress}:{setting.ProxyItem.ProxyPort}\" ")
                .AppendIf(setting.ProxyItem.UseProxyAuthorization, $"\"/PROXYUSER:{setting.ProxyItem.ProxyAccountId}\" ")
                .AppendIf(isPassHidden.Negate() && setting.ProxyItem.UseProxyAuthorization, $"\"/PROXYPASS:{setting.ProxyItem.ProxyPassword}\" ");

            return sb.ToSafeString();
        }
    }
}
