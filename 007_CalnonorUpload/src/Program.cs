/*
 * Runs one mirror upload. It reads the command-line switches into a RegularlySettingItem,
 * validates the settings, checks the account, and only then calls UploadService.Upload. A failed
 * check is written to the log, the console and the error log under the service's popup key, and
 * the process returns without uploading.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using Calnonor.Domain.Models.Configuration;
using Calnonor.Domain.Models.Docab;
using Calnonor.Domain.Models.Settings;
using Calnonor.Domain.Service;
using Calnonor.Validation;
using log4net;
using log4net.Config;

[assembly: XmlConfigurator(Watch = true)]
namespace Calnonor.Upload
{
    /// <summary>
    /// 定期アップロード (Config.CopyToolExeName)。タスクスケジューラから "/JOB:設定ファイル" で、
    /// 今すぐ実行 (RegularlySettingService.ExecNow) から個別の引数で起動され、フォルダをプライベートキャビネットへミラーする。
    /// </summary>
    public static class Program
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly ILog ErrorLogger = LogManager.GetLogger("ErrorLogger");

        public static void Main(string[] args)
        {
            // Publishes the process ID as the log4net property pid. Setting it first means every
            // later log line can include it.
            GlobalContext.Properties["pid"] = Process.GetCurrentProcess().Id;
            OutputLogsService.OutputArgumentsLogs(args);
            // The first GetInstance loads Config.xml, so a missing file throws here before any
            // argument is parsed.
            Config.GetInstance().UsePrivateCabinet = true;

            var setting = new RegularlySettingItem();
            foreach (var arg in args)
            {
                // Takes everything after the first colon, so /DIR:C:\x keeps C:\x intact. An
                // argument with no colon yields the whole argument.
                var value = arg.Substring(arg.IndexOf(':') + 1);
                // /JOB: replaces the whole setting with the job file's contents, discarding
                // switches given before it, so overriding switches must follow it. A file that
                // reads as null keeps the current setting.
                if (arg.StartsWith("/JOB:", StringComparison.OrdinalIgnoreCase)) setting = new RegularlySettingService().ReadXml(value) ?? setting;
                else if (arg.StartsWith("/CRED:", StringComparison.OrdinalIgnoreCase)) setting.BasicItem.EncryptSecretAccessKey = value;
                else if (arg.StartsWith("/DIR:", StringComparison.OrdinalIgnoreCase)) setting.BasicItem.UploadPath = value;
                else if (arg.StartsWith("/DEVICE:", StringComparison.OrdinalIgnoreCase)) setting.DeviceId = value;
                else if (arg.StartsWith("/USER:", StringComparison.OrdinalIgnoreCase)) setting.BasicItem.UserId = value;
                else if (arg.StartsWith("/PROXY:", StringComparison.OrdinalIgnoreCase))
                {
                    setting.ProxyItem.UseSettingProxy = true;
                    setting.ProxyItem.ProxyAddress = value.Substring(0, value.LastIndexOf(':'));
                    setting.ProxyItem.ProxyPort = int.Parse(value.Substring(value.LastIndexOf(':') + 1));
                }
                else if (arg.StartsWith("/PROXYUSER:", StringComparison.OrdinalIgnoreCase))
                {
                    setting.ProxyItem.UseProxyAuthorization = true;
                    setting.ProxyItem.ProxyAccountId = value;
                }
                else if (arg.StartsWith("/PROXYPASS:", StringComparison.OrdinalIgnoreCase)) setting.ProxyItem.EncryptProxyPassword = value;
                else if (arg.Equals("/DISPFRM:true", StringComparison.OrdinalIgnoreCase)) Config.GetInstance().IsShowWaitingFrm = true;
            }
            OutputLogsService.OutputSystemInfo(OutputLogsService.OutputLogType.DirectUpload);

            // Created before validation because Fail needs its PopupMessageSpecifyKey.
            var service = new UploadService(setting);
            // 設定の検証とアカウント確認 (未登録のデバイスはここで登録される)
            var message = setting.Validate4CommandTool();
            DocabGetBucketResult bucket = null;
            // The account check runs only when the settings check returned no message. On failure
            // it reports the error case from the bucket lookup, or OutOfDefinitionError when no
            // error data came back.
            if (message.IsEmpty() && !AccountValidator.Validate(setting, string.Empty, ref message, ref bucket))
            {
                Fail(service.PopupMessageSpecifyKey, bucket?.ErrorData?.ErrorCase ?? DocabErrorCase.OutOfDefinitionError, message);
                return;
            }
            // Catches a message from the settings check, or one the account check left behind
            // while still returning true.
            if (message.IsNotEmpty())
            {
                Fail(service.PopupMessageSpecifyKey, DocabErrorCase.OutOfDefinitionError, message);
                return;
            }

            service.Upload();
        }

        private static void Fail(string key, DocabErrorCase errorCase, string message)
        {
            Logger.Error(message);
            Console.WriteLine(message);
            // The error log entry records the popup key and error code, with an empty file path
            // because no file was processed.
            ErrorLogger.Info(MessengerService.GetErrorLogData(new DocabOutputErrorItem { ErrorKey = key, ErrorCode = errorCase.ErrorCode, FilePath = string.Empty, ErrorMessage = message }));
        }
    }
}
