/*
 * Builds and writes diagnostic log text. It masks credentials in command-line arguments, formats
 * HTTP request and response details and copy and card-processing summaries, and dumps the
 * scheduled tasks in the configured Task Scheduler folder. Every public Output*Logs method except
 * OutputArgumentsLogs only returns a formatted string for the caller to log. OutputArgumentsLogs,
 * OutputSystemInfo and OutputSystemInfoNonTask write to the class logger directly. Templates come
 * from the assembly resources, and OutputLogType display names head each system-info block.
 */
using Calnonor.Domain.Models.Configuration;
using Calnonor.Domain.Models.Docab;
using Calnonor.Domain.Models.Dococard;
using Calnonor.Domain.Properties;
using Calnonor.Domain.Repositories.Devices;
using Calnonor.Utilities.Common;
using log4net;
using Microsoft.Win32.TaskScheduler;
using System;
using System.Net;
using System.Reflection;
using System.Text;

namespace Calnonor.Domain.Service
{
    public static class OutputLogsService
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Response header names searched for a request id; whichever of the two appears first in
        /// the header order is reported.
        /// </summary>
        private const string DocabRequestIdKey = "x-docab-request-id";

        private const string AppStrRequestIdKey = "x-appstr-request-id";

        /// <summary>
        /// Argument prefixes whose values are replaced by **** before logging, matched
        /// case-insensitively. They include the /CRED and /PROXYPASS tokens that
        /// ConfigSettingService.CreateArgument emits.
        /// </summary>
        private static readonly string[] SecretArgumentPrefixes = { "/PASS:", "/CRED:", "/PROXYPASS:" };

        /// <summary>
        /// Display names label the start and end lines of a system-info block, showing which action
        /// triggered it.
        /// </summary>
        public enum OutputLogType
        {
            [EnumUtility.DisplayName("【設定ツール起動時】")]
            Settings,

            [EnumUtility.DisplayName("【今すぐ実行実行時】")]
            ExecNow,

            [EnumUtility.DisplayName("【登録/適用実行時】")]
            SettingsUpload,

            [EnumUtility.DisplayName("【ダイレクト起動実行時】")]
            DirectUpload,

            [EnumUtility.DisplayName("【ディレクトリ監視開始時】")]
            DirectoryWatcher,

            [EnumUtility.DisplayName("【コピーツール実行時にエラー発生時】")]
            CopyToolError,

            [EnumUtility.DisplayName("【保存/適用実行時】")]
            SettingsSave,

            [EnumUtility.DisplayName("【開く実行時】")]
            SettingsOpen,

            [EnumUtility.DisplayName("【更新の確認実行時】")]
            ExecUpdate,
        }

        #region Input log

        /// <summary>
        /// 機能実行時の引数内容を情報ログに出力します
        /// </summary>
        public static void OutputArgumentsLogs(string[] args)
        {
            // Each argument is masked and followed by a comma, so src and /CRED:abc are logged as
            // src,/CRED:****, with a trailing comma.
            StringBuilder arg = new StringBuilder();

            args.ForEach(x =>
            {
                arg.Append($"{MaskSecretArgument(x)},");
            });

            Logger.InfoFormat("【実行引数】:{0}", arg.ToString());
        }

        /// <summary>
        /// 認証情報を含む引数の値を伏せ字にする
        /// </summary>
        private static string MaskSecretArgument(string x)
        {
            // Null arguments pass through unchanged instead of failing on StartsWith.
            if (x == null)
            {
                return x;
            }

            // The first matching prefix wins, and the output takes its casing from the array:
            // /cred:abc is logged as /CRED:****, and the length of the value is not revealed.
            foreach (string prefix in SecretArgumentPrefixes)
            {
                if (x.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                {
                    return prefix + "****";
                }
            }

            return x;
        }
        #endregion

        #region OutputLogs
        /// <summary>
        /// HttpRequest時のログを出力する
        /// </summary>
        public static string OutputHttpRequestLogs(string method, string uri)
        {
            // Only fills the resource template; the caller decides where the string is logged.
            return string.Format(Properties.Resources.HttpRequestUriLogTemplate, method, uri);
        }

        /// <summary>
        /// HttpRequest時のヘッダー情報のログを出力する
        /// </summary>
        public static string OutputHttpRequestHeaderLogs(HttpWebRequest req, string resource)
        {
            string lastModify = string.Empty;
            string contentType = string.Empty;

            // Compares every header key, case-sensitively, with the two UploadService key names. A
            // header absent from the request leaves its slot empty in the template.
            foreach (string key in req.Headers.AllKeys)
            {
                if (key == UploadService.ContentLastModifiedKey)
                {
                    lastModify = req.Headers[UploadService.ContentLastModifiedKey];
                }

                if (key == UploadService.ObjectTypeKey)
                {
                    contentType = req.Headers[UploadService.ObjectTypeKey];
                }
            }

            return string.Format(Resources.HttpRequestHeaderLogTemplate, lastModify, contentType);
        }

        /// <summary>
        /// HttpRequest時のバケットヘッダー情報のログを出力する
        /// </summary>
        public static string OutputHttpBucketRequestHeaderLogs(HttpWebRequest req, string id)
        {
            // Formats the given id and the request's UserAgent into the bucket header template.
            return string.Format(Resources.HttpRequestBucketHeaderLogTemplate, id, req.UserAgent);
        }

        /// <summary>
        /// HttpResponse時のステータスログを出力する
        /// </summary>
        public static string OutputHttpWebResponseLogs(HttpWebResponse webres)
        {
            // Status is rendered as number and name, for example 404 NotFound.
            string status = $"{(int)webres.StatusCode} {webres.StatusCode}";
            string requestId = string.Empty;

            // Stops at the first key matching either request-id header, so when both are present
            // the one listed first wins; when neither is present the id stays empty.
            foreach (string key in webres.Headers.AllKeys)
            {
                if (key == DocabRequestIdKey)
                {
                    requestId = webres.Headers[DocabRequestIdKey];
                    break;
                }
                if (key == AppStrRequestIdKey)
                {
                    requestId = webres.Headers[AppStrRequestIdKey];
                    break;
                }
            }

            return string.Format(Properties.Resources.HttpResponseLogTemplate, status, requestId);
        }

        /// <summary>
        /// HttpRequest時のリクエストボディログを出力する
        /// </summary>
        public static string OutputHttpRequestBodyLogs(string path)
        {
            return string.Format(Properties.Resources.HttpRequestBodyLogTemplate, path);
        }

        /// <summary>
        /// HttpResponse時のレスポンスボディログを出力する
        /// </summary>
        public static string OutputHttpResponseFileLogs(string path)
        {
            return string.Format(Properties.Resources.HttpResponseFileLogTemplate, path);
        }

        /// <summary>
        /// HttpRequest時のリクエストボディログを出力する
        /// </summary>
        public static string OutputHttpRequestBodyDeviceInfoLogs(device device)
        {
            // Device fields are inserted in the order clientId, deviceName, deviceOwner.
            return string.Format(Resources.HttpRequestDeviceBodyLogTemplate, device.clientId, device.deviceName, device.deviceOwner);
        }

        /// <summary>
        /// HttpRequestErrorログを出力する
        /// </summary>
        public static string OutputHttpRequestErrorLogs(DocabErrorData  error)
        {
            // DocabErrorData and DococardErrorData are formatted with the same template and field
            // order: request id, error code, message, GUID.
            return string.Format(Resources.HttpRequestErrorLogTemplate, error.RequestId, error.ErrorCase.ErrorCode, error.ErrorMessage, error.GUID);
        }

        /// <summary>
        /// HttpRequestErrorログを出力する
        /// </summary>
        public static string OutputHttpRequestErrorLogs(DococardErrorData error)
        {
            return string.Format(Resources.HttpRequestErrorLogTemplate, error.RequestId, error.ErrorCase.ErrorCode, error.ErrorMessage, error.GUID);
        }

        /// <summary>
        /// UploadSummayログを出力する
        /// </summary>
        public static string OutputUploadSummalyLogs(CopySummary summary)
        {
            StringBuilder builder = new StringBuilder();
            // Produces a single line, unlike OutputCopySummalyLogs: completion text, elapsed time,
            // then the success, failure and canceled counts from CopySummaryItems.
            builder.Append("アップロード処理を完了しました。")
                .AppendFormat("処理時間：{0}", summary.Elapsed())

                .AppendFormat("、成功：{0}", summary.CopySummaryItems.SuccessCounts)
                .AppendFormat("、失敗：{0}", summary.CopySummaryItems.FailureCounts)
                .AppendFormat("、中止：{0}", summary.CopySummaryItems.CanceledCounts)
                ;
            return builder.ToSafeString();
        }

        /// <summary>
        /// UpdateかDeleteで実行されたCopySummayログを出力する
        /// </summary>
        public static string OutputCopySummalyLogs(CopySummary summary)
        {
            // Labels the copy section with the UPDATE action's display name.
            return OutputCopySummalyLogs(summary, EnumUtility.DisplayName(ExecutionHistoryService.UploadActionEnum.UPDATE));
        }

        /// <summary>
        /// DownloadCopySummayログを出力する
        /// </summary>
        public static string OutputDownloadSummalyLogs(CopySummary summary)
        {
            // Same layout, labelled with the DOWNLOAD action's display name.
            return OutputCopySummalyLogs(summary, EnumUtility.DisplayName(ExecutionHistoryService.UploadActionEnum.DOWNLOAD));
        }

        /// <summary>
        /// CopySummayログを出力する
        /// </summary>
        public static string OutputCopySummalyLogs(CopySummary summary, string division)
        {
            StringBuilder builder = new StringBuilder();
            // Produces four lines: completion, elapsed time, the copy counts headed by division,
            // and the delete counts. The copy line's template places argument 1 (division) before
            // argument 0 (the processed count).
            builder.AppendFormat("{0}処理を完了しました。", division).AppendLine()
                .AppendFormat("処理時間：{0}", summary.Elapsed()).AppendLine()

                .AppendFormat("{1}処理  ::  処理対象件数：{0}", summary.CopySummaryItems.ProcessedCounts, division)
                .AppendFormat("、実処理件数：{0}", summary.CopySummaryItems.ProcessedExecCounts)
                .AppendFormat("、成功：{0}", summary.CopySummaryItems.SuccessCounts)
                .AppendFormat("、失敗：{0}", summary.CopySummaryItems.FailureCounts)
                .AppendFormat("、中止：{0}", summary.CopySummaryItems.CanceledCounts).AppendLine()

                .AppendFormat("削除処理  ::  処理対象件数：{0}", summary.DeleteSummaryItems.ProcessedCounts)
                .AppendFormat("、実処理件数：{0}", summary.DeleteSummaryItems.ProcessedExecCounts)
                .AppendFormat("、成功：{0}", summary.DeleteSummaryItems.SuccessCounts)
                .AppendFormat("、失敗：{0}", summary.DeleteSummaryItems.FailureCounts)
                .AppendFormat("、中止：{0}", summary.DeleteSummaryItems.CanceledCounts)
                ;
            return builder.ToSafeString();
        }

        /// <summary>
        /// システム情報をログに出力する
        /// </summary>
        public static void OutputSystemInfo(OutputLogType type, string args = "")
        {
            // Brackets the block between start and end lines carrying the type's display name. In
            // between it logs the entry assembly's path, the given arguments and the Task
            // Scheduler dump.
            Logger.InfoFormat("{0} 設定情報出力開始", type.DisplayName());

            string path = Assembly.GetEntryAssembly().Location;

            Logger.InfoFormat("【実行ファイル】:{0}", path);
            Logger.InfoFormat("【実行時引数】:{0}", args);

            OutputTaskLogs();

            Logger.InfoFormat("{0} 設定情報出力終了", type.DisplayName());
        }

        /// <summary>
        /// システム情報をログに出力する
        /// </summary>
        public static void OutputSystemInfoNonTask(OutputLogType type, string path, string args = "")
        {
            // Same block without the task dump. path is printed as the executable line, and only a
            // null path is replaced by the entry assembly's location; an empty string is logged as
            // is.
            Logger.InfoFormat("{0} 設定情報出力開始", type.DisplayName());

            Assembly a = Assembly.GetEntryAssembly();
            if (path == null)
            {
                path = a.Location;
            }

            Logger.InfoFormat("【実行ファイル】:{0}", path);
            Logger.InfoFormat("【実行時引数】:{0}", args);

            Logger.InfoFormat("{0} 設定情報出力終了", type.DisplayName());
        }

        /// <summary>
        /// タスク情報をログに出力する
        /// </summary>
        private static void OutputTaskLogs()
        {
            // Each of the three guards logs why the dump is skipped and returns: no configured
            // folder name, folder not created, or no tasks (null or a count of zero).
            if (Config.GetInstance().TaskFolderName.IsEmpty())
            {
                Logger.Info("タスクフォルダ名が取得できない為、タスク情報の出力をスキップします");
                return;
            }

            TaskRegistrationService target = new TaskRegistrationService();

            if (target.TaskFolderExists().Negate())
            {
                Logger.Info("指定されたタスクフォルダが作成されていない為、タスク情報の出力をスキップします");
                return;
            }

            TaskCollection tasks = target.ListAcquisition();

            if (tasks == null || tasks.Count <= 0)
            {
                Logger.Info("指定されたフォルダには未だタスクが登録されていない為、タスク情報の出力をスキップします");
                return;
            }

            Logger.Info("====================== タスクスケジューラ情報 ======================");
            Logger.InfoFormat("タスクフォルダ:{0}", Config.GetInstance().TaskFolderName);

            // Task, trigger and action counters start at 1 and number entries in enumeration
            // order.
            int taskCounter = 1;

            // For each task it logs the name, the state's display name, and the author and date
            // from RegistrationInfo, followed by its triggers and actions.
            foreach (Task task in tasks)
            {
                Logger.InfoFormat("====================== タスクスケジュール [{0}]", taskCounter);

                Logger.InfoFormat("タスク名称:{0}", task.Name);
                Logger.InfoFormat("状態:{0}", task.State.DisplayName());

                TaskRegistrationInfo info = task.Definition.RegistrationInfo;

                Logger.InfoFormat("作成者:{0}", info.Author);
                Logger.InfoFormat("日付:{0}", info.Date);

                Logger.Info("======= トリガー情報 =======");

                int tCounter = 1;

                foreach (Trigger trigger in task.Definition.Triggers)
                {
                    Logger.InfoFormat("======= トリガー [{0}]", tCounter);

                    Logger.InfoFormat("有効:{0}", trigger.Enabled);
                    // Uses total hours so spans of a day or more are not cut short: 26 hours 5
                    // minutes prints as 26:5:0, with minutes and seconds unpadded.
                    Logger.InfoFormat("繰り返し間隔:{0}:{1}:{2}",
                        (int)trigger.Repetition.Interval.TotalHours, trigger.Repetition.Interval.Minutes, trigger.Repetition.Interval.Seconds);

                    Logger.InfoFormat("継続時間:{0}:{1}:{2}",
                        (int)trigger.Repetition.Duration.TotalHours, trigger.Repetition.Duration.Minutes, trigger.Repetition.Duration.Seconds);

                    tCounter++;
                }

                Logger.Info("===========================================");

                Logger.Info("======= 操作情報 =======");

                int aCounter = 1;

                foreach (Microsoft.Win32.TaskScheduler.Action act in task.Definition.Actions)
                {
                    // Each action is read as an ExecAction for its program path, start folder and
                    // arguments.
                    ExecAction execAction = act as ExecAction;

                    Logger.InfoFormat("======= 操作 [{0}]", aCounter);

                    Logger.InfoFormat("プログラム/スクリプト:{0}", execAction.Path);
                    Logger.InfoFormat("開始(オプション):{0}", execAction.WorkingDirectory);
                    Logger.InfoFormat("引数:{0}", execAction.Arguments);

                    aCounter++;
                }

                Logger.Info("===========================================");

                taskCounter++;
            }

            Logger.Info("=================================================================");
        }

        /// <summary>
        /// BulkGetCardSummayログを出力する
        /// </summary>
        public static string OutputDococardSummalyLogs(DococardSummary summary)
        {
            StringBuilder builder = new StringBuilder();
            // Three count sections (card data, card images and deletions), each listing processed,
            // actually processed, success, failure and canceled counts.
            builder.Append("名刺情報取得処理を完了しました。").AppendLine()
                .AppendFormat("処理時間：{0}", summary.Elapsed()).AppendLine()

                .AppendFormat("名刺情報取得処理  ::  処理対象件数：{0}",
                summary.CardSummaryItems.ProcessedCounts)
                .AppendFormat("、実処理件数：{0}", summary.CardSummaryItems.ProcessedExecCounts)
                .AppendFormat("、成功：{0}", summary.CardSummaryItems.SuccessCounts)
                .AppendFormat("、失敗：{0}", summary.CardSummaryItems.FailureCounts)
                .AppendFormat("、中止：{0}", summary.CardSummaryItems.CanceledCounts).AppendLine()

                .AppendFormat("名刺画像処理  ::  処理対象件数：{0}",
                summary.ImageSummaryItems.ProcessedCounts)
                .AppendFormat("、実処理件数：{0}", summary.ImageSummaryItems.ProcessedExecCounts)
                .AppendFormat("、成功：{0}", summary.ImageSummaryItems.SuccessCounts)
                .AppendFormat("、失敗：{0}", summary.ImageSummaryItems.FailureCounts)
                .AppendFormat("、中止：{0}", summary.ImageSummaryItems.CanceledCounts).AppendLine()

                .AppendFormat("削除処理  ::  処理対象件数：{0}",
                summary.DeleteSummaryItems.ProcessedCounts)
                .AppendFormat("、実処理件数：{0}", summary.DeleteSummaryItems.ProcessedExecCounts)
                .AppendFormat("、成功：{0}", summary.DeleteSummaryItems.SuccessCounts)
                .AppendFormat("、失敗：{0}", summary.DeleteSummaryItems.FailureCounts)
                .AppendFormat("、中止：{0}", summary.DeleteSummaryItems.CanceledCounts)
                ;
            return builder.ToSafeString();
        }
        #endregion
    }
}
