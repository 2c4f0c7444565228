/*
 * Reads and writes a job's ConfigSettingItem as XML, queries the remote Docab store for bucket,
 * folder and existence data, and builds the command line for the copy executable, then runs it and
 * waits. Every remote query first probes the machine's connection state through wininet. A failed
 * probe or a failed bucket lookup writes an error-log record and an operation-history entry, both
 * tagged with the per-instance specifyKey. Remote queries use the SettingItemAbstract given to the
 * constructor and fetch the bucket before any listing. They report failure as null or as an
 * error-carrying result instead of throwing.
 */
using Calnonor.Domain.Models.Configuration;
using Calnonor.Domain.Models.Docab;
using Calnonor.Domain.Models.Settings;
using Calnonor.Domain.Repositories.IO;
using Calnonor.Domain.Repositories.Net;
using Calnonor.Utilities.Common;
using log4net;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;


namespace Calnonor.Domain.Service
{
    public class ConfigSettingService
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Named loggers: OperationLogger receives execution-history lines and ErrorLogger receives
        /// formatted error records; both are written by the offline path and the bucket-failure
        /// path below.
        /// </summary>
        private static readonly ILog OperationLogger = LogManager.GetLogger("OperationLogger");

        private static readonly ILog ErrorLogger = LogManager.GetLogger("ErrorLogger");

        /// <summary>
        /// Bit in the flags returned by InternetGetConnectedState that marks the connection as set
        /// to offline. ChkWhetherOnlineMachine treats it as offline even when the call itself
        /// returns true.
        /// </summary>
        private const long InternetConnectionOffline = 0x20L;

        /// <summary>
        /// Credentials and endpoint data handed to every DocabOperator call. The parameterless
        /// constructor leaves it null, and those calls then receive null.
        /// </summary>
        private SettingItemAbstract setting;

        [DllImport("wininet.dll", EntryPoint = "InternetGetConnectedState")]
        private static extern bool InternetGetConnectedState(out int flags, int reserved);

        /// <summary>
        /// Overwritten with the bucket error each time the private GetBucketData fails.
        /// </summary>
        private DocabCopyResult uploadResult = new DocabCopyResult();

        /// <summary>
        /// 各メソッドの起動指定キー
        /// </summary>
        private string specifyKey = DateTime.Now.ToString("yyyyMMddHHmmsss");

        /// <summary>
        /// specifyKey is fixed when the instance is created, so every error and history entry
        /// written by one instance shares the same key; create a new instance to get a new key.
        /// </summary>
        public ConfigSettingService() { }
        public ConfigSettingService(SettingItemAbstract setting)
        {
            this.setting = setting;
        }

        /// <summary>
        /// Counterpart of ReadXml: pass the same path there to read the item back.
        /// </summary>
        public void WriteXml(ConfigSettingItem setting, string path)
        {
            XmlReadWriter<ConfigSettingItem>.WriteXml(setting, path, true);
        }

        /// <summary>
        /// An empty jobFilePath selects the default file, which is the configured
        /// UploadSettingFileName inside the local user app-data folder. A missing file, or any read
        /// or parse exception, yields null (the exception is logged), so callers must treat null as
        /// no settings.
        /// </summary>
        public ConfigSettingItem ReadXml(string jobFilePath = "")
        {
            try
            {
                string filePath = jobFilePath.IsNotEmpty() ?
                    jobFilePath : Path.Combine(SettingPathsStorageLocation.LocalUserAppDataPath, Config.GetInstance().UploadSettingFileName);

                if (File.Exists(filePath).Negate())
                {
                    return null;
                }

                return XmlReadWriter<ConfigSettingItem>.ReadXml(filePath);
            }
            catch (Exception e)
            {
                Logger.Error(e.Message, e);
                return null;
            }
        }

        /// <summary>
        /// Returns the common-prefix listing, one hierarchy level under key, in the given bucket.
        /// It returns null when either connectivity probe fails or an exception occurs, including a
        /// null bucket.
        /// </summary>
        public DocabGetCommonPrefixListResult GetOnlyHierarchyDocabListResult(DocabGetBucketResult bucket, string key = null)
        {
            try
            {
                // The first probe passes false and logs OfflineError; the later probes pass true
                // and log RunningOfflineError. An outage is therefore recorded as happening either
                // before or during the operation.
                if (ChkWhetherOnlineMachine(false).Negate())
                {
                    return null;
                }

                DocabOperator cli = DocabOperator.GetInstance();

                if (ChkWhetherOnlineMachine(true).Negate())
                {
                    return null;
                }

                return cli.GetCommonPrefixListData(setting, bucket.BucketData.Name, key);
            }
            catch (Exception e)
            {
                Logger.Error(e.Message, e);
                return null;
            }
        }

        /// <summary>
        /// Unlike the list methods, an offline machine yields a result carrying the offline message
        /// and RunningOfflineError's code rather than null; null comes back only when an exception
        /// escapes.
        /// </summary>
        public DocabGetBucketResult GetBucketData()
        {
            try
            {
                if (ChkWhetherOnlineMachine(false).Negate())
                {
                    return new DocabGetBucketResult(new DocabErrorData(
                        Calnonor.Domain.Properties.Resources.OfflineErrorMessage, string.Empty, DocabErrorCase.RunningOfflineError.ErrorCode, string.Empty));
                }

                DocabOperator cli = DocabOperator.GetInstance();

                // The private overload already logs a failed lookup, so callers do not log it
                // again.
                return GetBucketData(cli);
            }
            catch (Exception e)
            {
                Logger.Error(e.Message, e);
                return null;
            }
        }

        /// <summary>
        /// Lists the contents of path in bucket, with the same null-on-offline and
        /// null-on-exception contract as GetOnlyHierarchyDocabListResult.
        /// </summary>
        public DocabGetBucketListResult GetDocabListResult(DocabGetBucketResult bucket, string path)
        {
            try
            {
                if (ChkWhetherOnlineMachine(false).Negate())
                {
                    return null;
                }

                DocabOperator cli = DocabOperator.GetInstance();

                if (ChkWhetherOnlineMachine(true).Negate())
                {
                    return null;
                }

                return cli.GetDocabListData(setting, bucket.BucketData.Name, path);
            }
            catch (Exception e)
            {
                Logger.Error(e.Message, e);
                return null;
            }
        }

        /// <summary>
        /// Looks the bucket up itself rather than taking one from the caller. A bucket failure
        /// comes back as an error-carrying list result, while connectivity failures still return
        /// null.
        /// </summary>
        public DocabGetBucketListResult GetDocabTargetListResult(ListBucketResult list, string key)
        {
            try
            {
                if (ChkWhetherOnlineMachine(false).Negate())
                {
                    return null;
                }

                if (ChkWhetherOnlineMachine(true).Negate())
                {
                    return null;
                }

                DocabOperator cli = DocabOperator.GetInstance();

                DocabGetBucketResult bucket = GetBucketData(cli);

                if (bucket.IsSuccess.Negate())
                {
                    return new DocabGetBucketListResult(bucket.ErrorData);
                }

                // Probed again after the bucket round trip, because the connection may have
                // dropped during it.
                if (ChkWhetherOnlineMachine(true).Negate())
                {
                    return null;
                }

                return cli.GetDocabTargetFolderData(list, setting, bucket.BucketData.Name, key);
            }
            catch (Exception e)
            {
                Logger.Error(e.Message, e);
                return null;
            }
        }

        /// <summary>
        /// Same sequence as GetDocabTargetListResult, but lists every object in the bucket.
        /// </summary>
        public DocabGetBucketListResult GetDocabGetBucketListResult()
        {
            try
            {
                if (ChkWhetherOnlineMachine(false).Negate())
                {
                    return null;
                }

                if (ChkWhetherOnlineMachine(true).Negate())
                {
                    return null;
                }

                DocabOperator cli = DocabOperator.GetInstance();

                DocabGetBucketResult bucket = GetBucketData(cli);

                if (bucket.IsSuccess.Negate())
                {
                    return new DocabGetBucketListResult(bucket.ErrorData);
                }

                if (ChkWhetherOnlineMachine(true).Negate())
                {
                    return null;
                }

                return cli.GetBucketListAllData(setting, bucket.BucketData.Name);
            }
            catch (Exception e)
            {
                Logger.Error(e.Message, e);
                return null;
            }
        }

        /// <summary>
        /// Runs the copy executable synchronously with the job's arguments. True means the process
        /// started and exited, whatever its exit code; false means an exception was logged.
        /// </summary>
        public bool ExecNow(ConfigSettingItem setting)
        {
            StringBuilder arguments = new StringBuilder();
            StringBuilder logArguments = new StringBuilder();

            try
            {
                Config conf = Config.GetInstance();

                // Two strings are built from the same settings. The one passed to the process
                // carries /CRED and /PROXYPASS, while the log copy leaves both out so the secrets
                // do not reach the system-info log.
                CreateArgument(setting, ref arguments);
                CreateArgument(setting, ref logArguments, true);
                ProcessStartInfo pInfo = new ProcessStartInfo();
                pInfo.FileName = Config.GetInstance().CalnonorExeName;
                pInfo.Arguments = arguments.ToSafeString();

                pInfo.CreateNoWindow = true;
                pInfo.UseShellExecute = false;

                // WaitForExit blocks the calling thread until the child process ends, so a caller
                // on a UI thread stays blocked for the whole copy.
                using (Process pro = Process.Start(pInfo))
                {
                    // 終了を待てください
                    pro.WaitForExit();
                    pro.Close();
                }

                return true;
            }
            catch (Exception e)
            {
                Logger.Error(e.Message, e);
                return false;
            }
            finally
            {
                // Runs in finally, so the launch is logged even when starting the process throws.
                OutputLogsService.OutputSystemInfoNonTask(OutputLogsService.OutputLogType.ExecNow, logArguments.ToSafeString());
            }
        }

        /// <summary>
        /// Appends quoted, space-separated tokens in a fixed order: source, destination, included
        /// files, /DIAG, /USER, /CRED, the /E, /PURGE and /MIR switches, exclusions, /FFT, then
        /// proxy. For an upload with SourcePath C:\data and DestinationPath backup, the first two
        /// tokens are "C:\data" "DOCAB:backup"; a download moves the DOCAB: prefix onto the source
        /// instead.
        /// </summary>
        public void CreateArgument(ConfigSettingItem setting, ref StringBuilder arguments, bool isPassHidden = false)
        {
            // IsUplodad decides which side is remote: the remote path gets the DOCAB: prefix and
            // the local one is passed bare.
            arguments.Append($"\"{(setting.SettingBasicItem.IsUplodad ? setting.SettingBasicItem.SourcePath : $"{"DOCAB:"}{ setting.SettingBasicItem.SourcePath }" )}\" ");
            arguments.Append($"\"{(setting.SettingBasicItem.IsUplodad ? $"{"DOCAB:"}{setting.SettingBasicItem.DestinationPath}" : setting.SettingBasicItem.DestinationPath)}\" ");

            // File()
            arguments.Append($"{(setting.IncludeItem.Cf.Count == 0 ? null : $"\"{string.Join("\" \"", setting.IncludeItem.Cf)}\" ")}");

            // DIAG
            arguments.Append($"\"{"/DIAG"}\" ");

            // ID
            arguments.Append($"\"{"/USER:"}{setting.SettingBasicItem.UserId}\" ");

            // キー
            if (isPassHidden.Negate())
            {
                // Left out when isPassHidden is true, while /USER above is written in both cases.
                arguments.Append($"\"{"/CRED:"}{setting.SettingBasicItem.SecretAccessKey}\" ");
            }

            // 空のフォルダも対象
            arguments.Append(setting.ParameterItem.IsE ? $"\"{"/E"}\" " : null);

            // 重複した保存場所ファイルは更新のみ行う
            arguments.Append(setting.ParameterItem.IsPurge ? $"\"{"/PURGE"}\" " : null);

            // 両方更新する(ミラーリング)
            arguments.Append(setting.ParameterItem.IsMir ? $"{"/MIR"} " : null);

            // 除外対象ファイルパス
            foreach (string item in setting.ExcludeItem.Xf)
            {
                // Under the usual Windows command-line parsing rules, a trailing backslash would
                // escape the closing quote, so it is doubled. C:\tmp\ becomes "C:\tmp\\" and is
                // read back as C:\tmp\.
                arguments.Append($"{"/XF"} \"{(item.EndsWith("\\") ? $"{item}\\" : item)}\" ");
            }

            // 除外対象の特定フォルダパス
            foreach (string item in setting.ExcludeItem.Xd)
            {
                // Same trailing-backslash doubling as the /XF entries.
                arguments.Append($"{"/XD"} \"{(item.EndsWith("\\") ? $"{item}\\" : item)}\" ");
            }

            // 送出先共有フォルダのアクセス保護機能の解除チェック
            arguments.Append(setting.ParameterItem.IsFft ? $"\"{"/FFT"}\" " : null);

            // プロキシチェック
            if (setting.ProxyItem.UseSettingProxy)
            {
                // Address and port are joined with a colon: proxy.local and 8080 give
                // /PROXY:proxy.local:8080. The proxy user below is written independently of this
                // flag.
                arguments.Append($"\"{"/PROXY:"}{ setting.ProxyItem.ProxyAddress}:{setting.ProxyItem.ProxyPort}\" ");
            }

            // プロキシ認証チェック
            if (setting.ProxyItem.UseProxyAuthorization)
            {
                // With isPassHidden the proxy user name is still logged; only the password token
                // is dropped.
                arguments.Append($"\"{"/PROXYUSER:"}{setting.ProxyItem.ProxyAccountId}\" ");
                if (isPassHidden.Negate())
                {
                    arguments.Append($"\"{"/PROXYPASS:"}{setting.ProxyItem.ProxyPassword}\" ");
                }
            }
        }

        /// <summary>
        /// 存在チェック
        /// </summary>
        /// <param name="setting">設定情報</param>
        /// <param name="key">送出先キー</param>
        /// <returns>戻り値</returns>
        public DocabExistTargetObjectsResult ExistTargetObjects(SettingItemAbstract setting, string key, ref DocabGetBucketResult bucket)
        {
            // bucket works as a cache: pass null and it is looked up and written back through ref,
            // so the caller can reuse it on the next call and skip that round trip. Every failure
            // path returns an error-carrying result, never null.
            try
            {
                if (ChkWhetherOnlineMachine(false).Negate())
                {
                    return new DocabExistTargetObjectsResult(new DocabErrorData("ネットワークへの接続に失敗しました。", "", "", ""));
                }

                if (ChkWhetherOnlineMachine(true).Negate())
                {
                    return new DocabExistTargetObjectsResult(new DocabErrorData("ネットワークへの接続に失敗しました。", "", "", ""));
                }

                // The bucket is resolved with the instance's setting, while the existence query
                // uses the setting passed in.
                DocabOperator cli = DocabOperator.GetInstance();

                if (bucket == null)
                {
                    bucket = GetBucketData(cli);

                    if (bucket.IsSuccess.Negate())
                    {
                        return new DocabExistTargetObjectsResult(bucket.ErrorData);
                    }

                    if (ChkWhetherOnlineMachine(true).Negate())
                    {
                        return new DocabExistTargetObjectsResult(new DocabErrorData("ネットワークへの接続に失敗しました。", "", "", ""));
                    }
                }

                // ExistObjects receives the key as a folder prefix: reports becomes reports/,
                // while reports/ is left unchanged.
                if (key.EndsWith("/").Negate())
                {
                    key += "/";
                }

                return cli.ExistObjects(setting, bucket.BucketData.Name, key);
            }
            catch (Exception e)
            {
                Logger.Error(e.Message, e);
                // Exceptions become an error result that carries the exception message, with the
                // remaining fields empty.
                return new DocabExistTargetObjectsResult(new DocabErrorData(e.Message, "", "", ""));
            }
        }

        /// <summary>
        /// The single place where the bucket is fetched. On failure it writes an error record with
        /// the bucket's code and message, stores the error in uploadResult, and writes a history
        /// entry with the NONE action. It then returns the failed result so the caller can check
        /// IsSuccess.
        /// </summary>
        private DocabGetBucketResult GetBucketData(DocabOperator target)
        {
            // バケット情報の取得
            DocabGetBucketResult bucket = target.GetBucketData(setting);

            // バケット情報取得に失敗した場合
            if (bucket.IsSuccess.Negate())
            {
                // エラーログ出力
                DocabOutputErrorItem error = new DocabOutputErrorItem
                {
                    ErrorCode = bucket.ErrorData.ErrorCase.ErrorCode,
                    ErrorKey = specifyKey,
                    FilePath = string.Empty,
                    ErrorMessage = bucket.ErrorData.ErrorMessage,
                };

                ErrorLogger.Info(MessengerService.GetErrorLogData(error));

                // クライアント実行結果にエラー情報を設定
                this.uploadResult = new DocabCopyResult(bucket.ErrorData);

                // 実行履歴ログ出力
                OperationLogger.Info(ExecutionHistoryService.GetOperationLogData(error, ExecutionHistoryService.UploadActionEnum.NONE));
            }

            return bucket;
        }

        /// <summary>
        /// Offline means the wininet call returns false, or it returns true with the offline bit
        /// set. Each offline result writes one error record and one history entry. isRunningChk
        /// only chooses the error code; path and type are copied into those entries, and no caller
        /// in this class passes them.
        /// </summary>
        private bool ChkWhetherOnlineMachine(bool isRunningChk, string path = "", ExecutionHistoryService.UploadActionEnum type = ExecutionHistoryService.UploadActionEnum.NONE)
        {
            int flags;
            bool isOnline = true;

            if (InternetGetConnectedState(out flags, 0).Negate())
            {
                isOnline = false;
            }
            else if ((flags & InternetConnectionOffline) == InternetConnectionOffline)
            {
                isOnline = false;
            }

            if (isOnline.Negate())
            {
                // エラーログ出力
                DocabOutputErrorItem error = new DocabOutputErrorItem
                {
                    ErrorCode = (isRunningChk) ? DocabErrorCase.RunningOfflineError.ErrorCode : DocabErrorCase.OfflineError.ErrorCode,
                    ErrorKey = specifyKey,
                    FilePath = path,
                    ErrorMessage = Calnonor.Domain.Properties.Resources.OfflineErrorMessage,
                };
                ErrorLogger.Info(MessengerService.GetErrorLogData(error));

                // 実行履歴ログ出力
                OperationLogger.Info(ExecutionHistoryService.GetOperationLogData(error, type));
            }

            return isOnline;
        }

        /// <summary>
        /// Fetches notice data with the instance setting; unlike the other remote calls here,
        /// exceptions are not caught.
        /// </summary>
        public DocabGetNoticeResult GetNoticeResult()
        {
            return DocabOperator.GetInstance().GetNoticeData(this.setting);
        }

        /// <summary>
        /// Downloads url into the user's Downloads folder, named after the last '/' segment:
        /// a/b/setup.exe is saved as Downloads\setup.exe. Returns that path, or an empty string
        /// when the download result reports failure.
        /// </summary>
        public string GetNoticeResult(string url)
        {
            string fileName = url.Split('/').Last();

            string dstPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads", fileName);

            var result = DocabOperator.GetInstance().GetDocabUpdater(setting, url, dstPath);

            if (result.IsSuccess.Negate())
            {
                return string.Empty;
            }

            return dstPath;
        }

        /// <summary>
        /// Starts the program at path without waiting and releases the process handle at once. True
        /// means only that the start did not throw, and the finally block logs the ExecUpdate event
        /// in either case.
        /// </summary>
        public bool ExecUpdate(string path)
        {
            try
            {
                ProcessStartInfo pInfo = new ProcessStartInfo
                {
                    FileName = path,
                    CreateNoWindow = true,
                    UseShellExecute = false
                };

                Process.Start(pInfo)?.Dispose();

                return true;
            }
            catch (Exception e)
            {
                Logger.Error(e.Message, e);
                return false;
            }
            finally
            {
                OutputLogsService.OutputSystemInfoNonTask(
                    OutputLogsService.OutputLogType.ExecUpdate, string.Empty);
            }
        }
    }
}
