/*
 * Exports business-card data for a command-line run: it turns the program arguments into a
 * DococardSettingItem, then checks the connection, optionally clears the output location,
 * downloads the card data and, if requested, one image per card. Execute starts the work on a
 * background task and shows a StatusFrm whose Canceled flag is polled throughout as the isCanceled
 * delegate. Each step reports its outcome by assigning the shared dococardResult field, and
 * Execute prints from it at the end. Progress counters go into executeSummary, and one CSV-style
 * line per file goes to the operation log.
 */
using Calnonor.Validation;
using Microsoft.VisualBasic.FileIO;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlTypes;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Serialization;
using Calnonor.Domain.Forms;
using Calnonor.Domain.Models.Configuration;
using Calnonor.Domain.Models.Dococard;
using Calnonor.Domain.Models.Settings;
using Calnonor.Domain.Properties;
using Calnonor.Domain.Repositories.IO;
using Calnonor.Domain.Repositories.Net;
using log4net;

namespace Calnonor.Domain.Service
{
    /// <summary>
    /// Settings must be assigned, normally from SettingArgs, before HasValidAccount or Execute is
    /// called. The export steps read Settings on the background task while the status form runs on
    /// the calling thread.
    /// </summary>
    public class DococardService
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Receives only the one-line quoted records built by OutputLogs, one per downloaded or
        /// deleted item, kept apart from the diagnostic Logger.
        /// </summary>
        private static readonly ILog OperationLogger = LogManager.GetLogger("OperationLogger");
        public static readonly string ShareKey = "share";                   // 「お客様の名刺」を指定
        public static readonly string CheckKey = "check";                   // 「確認済みの名刺」を指定
        public static readonly string DataFormatKey = "dataFormat";
        public static readonly string ModifyTimeFromKey = "modifyTimeFrom";  //yyyy-MM-ddTHH:mm:ssZ
        /// <summary>
        /// Format string that goes with ModifyTimeFromKey, as the comment on that key also shows.
        /// </summary>
        public static readonly string ModifyTimeFromFormat = "yyyy-MM-ddTHH:mm:ssZ";
        public static readonly string NayoseKey = "nayose"; // 最新データのみ取得


        /// <summary>
        /// Filled by the caller, usually with the item returned from SettingArgs, and read by every
        /// export step below.
        /// </summary>
        public DococardSettingItem Settings { get; set; }

        /// <summary>
        /// Returns normally when the account settings pass validation and throws ArgumentException
        /// carrying the validator's message otherwise, so callers treat the exception as the
        /// failure signal.
        /// </summary>
        public void HasValidAccount()
        {
            var message = string.Empty;

            if (false == AccountValidator.Validate(Settings, ref message))
            {
                throw new ArgumentException(message);
            }
        }

        /// <summary>
        /// Counters for three phases (delete, card data, image) filled as items are processed;
        /// Execute starts and stops its timer and OutputSummaly prints it.
        /// </summary>
        private Domain.Models.Dococard.DococardSummary executeSummary = new Domain.Models.Dococard.DococardSummary();

        /// <summary>
        /// The DisplayName attributes supply the action column text that OutputLogs writes for each
        /// record.
        /// </summary>
        private enum ActionType
        {
            [EnumUtility.DisplayName("取得")]
            DownLoad,
            [EnumUtility.DisplayName("削除")]
            Delete
        }

        /// <summary>
        /// Bit in the flags from InternetGetConnectedState marking the machine as offline;
        /// ChkWhetherOnlineMachine treats it as no connection even when the call itself succeeds.
        /// </summary>
        private const long InternetConnectionOffline = 0x20;
        [System.Runtime.InteropServices.DllImport("wininet.dll")]
        private static extern bool InternetGetConnectedState(out int flags, int reserved);

        /// <summary>
        /// Set by Execute before the task starts, and read from the background task for cancel
        /// state, labels and progress counts, so no export step may run before Execute assigns it.
        /// </summary>
        private StatusFrm waiting;

        /// <summary>
        /// Header names looked up in the exported CSV by GetCardImage; they must match the column
        /// titles in that file exactly, or the row lookups throw.
        /// </summary>
        private const string MeishiId = "名刺ID";
        private const string KozinId = "個人ID";
        private const string ShimeiSei = "氏名（姓）";
        private const string ShimeiMei = "氏名（名）";

        /// <summary>
        /// The single outcome of a run. Each return path in Exec assigns it, or SetTask does if an
        /// exception escapes, and Execute's finally block reads it.
        /// </summary>
        private DococardGetDataResult dococardResult;

        /// <summary>
        /// Returns true whenever no exception escapes, even if the export failed or was canceled;
        /// that outcome is only shown on the console through dococardResult. Returns false after
        /// logging when something throws, such as the form or the task.
        /// </summary>
        public bool Execute()
        {
            try
            {
                executeSummary.Start();

                // Assigning the form to the field before SetTask is called lets the task's
                // closures reach the same instance the user sees.
                using (var frm = waiting = new StatusFrm($"{"名刺情報取得"}処理", "名刺情報取得処理"))
                {
                    // The task starts before the dialog is shown, so the work runs while
                    // ShowDialog blocks this thread.
                    var act = SetTask();
                    // The continuation runs whether the task succeeded or not, so the dialog is
                    // always closed and ShowDialog returns.
                    var closing = act.ContinueWith(r =>
                    {
                        waiting.CloseSafely("名刺のエクスポート");
                    });


                    waiting.ChangeLabel($"{"名刺情報取得"}処理を実行します。");

                    // Without the dialog, nothing blocks here and the wait on act.Result below
                    // holds this thread until the export ends.
                    if (Config.GetInstance().IsShowWaitingFrm)
                        waiting.ShowDialog();

                    // SetTask catches every exception itself, so reading Result here does not
                    // rethrow from the export.
                    var result = act.Result;
                    closing.Wait(); // 閉じる処理 (CloseSafely) が終わってから破棄する
                }
                // Reaching here means the task completed; success or failure of the export itself
                // is reported from dococardResult in finally.
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, ex);
                return false;
            }
            finally
            {
                // The summary and console message are written even when an exception escaped. They
                // rely on Exec, or SetTask when Exec throws, having assigned dococardResult first.
                executeSummary.Stop();
                OutputSummaly();
                if (dococardResult.IsSuccess)
                {
                    Console.WriteLine("名刺のエクスポート処理を完了しました。");
                }
                else if (dococardResult.IsCancel)
                {
                    Console.WriteLine("名刺のエクスポート処理がキャンセルされました。");
                }
                else
                {
                    Console.WriteLine(dococardResult.ErrorData.ErrorMessage);
                }

            }
        }

        /// <summary>
        /// Runs Exec on a thread-pool task, using the form's Canceled flag as the cancel check. The
        /// task's bool mirrors dococardResult.IsSuccess, and any exception becomes a logged false.
        /// </summary>
        public Task<bool> SetTask()
        {
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    // Canceled is read again at each check, so a cancel pressed mid-run is seen at
                    // the next loop step or phase boundary.
                    Exec(() => waiting.Canceled);
                    // Passes the final outcome to the form before the continuation in Execute
                    // closes it.
                    waiting.IsSuccess(dococardResult.IsSuccess);
                    return dococardResult.IsSuccess;
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.Message, ex);
                    // Exec が結果を設定する前に例外で抜けた場合も、Execute が報告できる結果を残す
                    dococardResult = dococardResult ?? new DococardGetDataResult(new DococardErrorData("名刺情報取得処理に失敗しました。", "", "", ""));
                    return false;
                }
            });
        }

        /// <summary>
        /// Checks run in a fixed order: no arguments throws; any "/?" argument shows help and
        /// returns null; neither /USER: nor /JOB: throws; /API: and /DIAG are applied to the global
        /// Config; then the job or the plain parameter path fills and validates the item. Callers
        /// must treat a null result as "help was shown".
        /// </summary>
        public DococardSettingItem SettingArgs(string[] args)
        {
            var item = new DococardSettingItem();

            var argsList = args.ToList();
            if (argsList.Count == 0)
            {
                throw new ArgumentException(Resources.ParametersFraud);
            }

            // Matches "/?" anywhere in the list. ShowHelp then requires it to be the only
            // argument, so "/USER:a /?" throws instead of printing help.
            if (argsList.Exists(x => x.ToUpper().StartsWith("/?")))
            {
                ShowHelp(argsList);
                return null;
            }

            // Only checks presence; a value after the colon is checked later by each path's
            // validation.
            if (ChkBasicParam(argsList) == false)
            {
                throw new ArgumentException(Resources.ParametersFraudOfRequiredBasic);
            }

            // This runs before either mode's validation, so /API: and /DIAG change Config even
            // when a later check throws.
            SettingOriginalParams(argsList, ref item);

            // A single /JOB: anywhere selects job mode; SettingJobParams then requires it to be
            // first.
            if (argsList.Exists(x => x.ToUpper().StartsWith("/JOB:")) == true)
            {
                // JOBパラメータが指定されている場合
                SettingJobParams(argsList, ref item);
                return item;
            }

            // JOBパラメータが指定されていない場合
            SettingParams(argsList, ref item);

            return item;
        }

        /// <summary>
        /// Every early return leaves dococardResult set: the connection check sets it on failure,
        /// each branch here sets it, and GetCardImage sets it on all of its own paths. The order
        /// matters: the output is cleared before new data is written, and images are only fetched
        /// after the card CSV exists.
        /// </summary>
        private void Exec(Func<bool> isCanceled)
        {
            // ネットワークへの接続状態を確認
            if (PreCheckForUpload() == false)
                return;

            // When clearing is requested and fails, the export stops before any download, so old
            // and new files are never mixed.
            if (Settings.ParameterItem.IsClear && !DeleteFiles(isCanceled))
            {
                dococardResult = new DococardGetDataResult(new DococardErrorData("指定されたディレクトリ配下のファイル・フォルダの削除処理に失敗したため、処理を終了します。", "", "", ""));
                return;
            }

            // Checked here because DeleteFiles finishes its loops on cancel without reporting it
            // as failure.
            if (isCanceled())
            {
                dococardResult = new DococardGetDataResult(DococardResult.ActionResultType.Cancel);
                return;
            }

            OutputMessage("対象データの情報を取得しています。");
            if (!GetCardData(isCanceled))
            {
                // GetCardData returns false for both cancel and error, so the cancel flag is read
                // again to pick the right result.
                dococardResult = isCanceled() ? new DococardGetDataResult(DococardResult.ActionResultType.Cancel) : new DococardGetDataResult(new DococardErrorData("名刺情報取得処理に失敗しました。", "", "", ""));
                return;
            }

            // Without the image option, a successful data download ends the run as success.
            if (!Settings.ParameterItem.IsOutputImage)
            {
                dococardResult = new DococardGetDataResult(DococardResult.ActionResultType.Success);
                return;
            }

            // GetCardImage sets dococardResult itself, including partial failure and cancel, so
            // it is not overwritten here.
            if (GetCardImage(isCanceled))
            {
                return;
            }
        }

        #region 名刺エクスポート処理

        /// <summary>
        /// Handles one download, so progress and the exec/processed counters are fixed at 1. The
        /// outcome adds exactly one of success, cancel or failure to the card summary, and only
        /// success lets Exec continue.
        /// </summary>
        private bool GetCardData(Func<bool> isCanceled)
        {
            waiting.SetMaxTargetCount(1);
            waiting.ChangeLabel("名刺情報を取得しています。"
                , Settings.OutputFilePath(), Settings.OutputFileName());
            Console.Write(Resources.ConsoleMessageForCopyProcess, Settings.OutputFilePath(), "1", "1");
            executeSummary.CardSummaryItems.ProcessedExecCounts = 1;
            executeSummary.CardSummaryItems.ProcessedCounts = 1;

            DococardGetResult result;
            // Only the SmileLinkCsv format is handled. Any other format throws
            // NotImplementedException, which SetTask's catch turns into the generic failure
            // result.
            if (Settings.ParameterItem.CardFormat.Id == CardFormatItems.CardFormatItemsId.SmileLinkCsv)
            {
                result = GetSmileLinkCsvCardDatas(isCanceled);
            }
            else
            {
                throw new NotImplementedException();
            }

            // サーバー側負荷対策のウェイト時間を設定する。
            Thread.Sleep(Config.GetInstance().DococardServerRequestInterval);

            // ログ出力
            OutputLogs(result, ActionType.DownLoad);

            // Completes the progress line started by Console.Write above with the outcome text.
            Console.WriteLine(result.IsSuccess ? Resources.ConsoleMessageForCopySuccess :
                                result.IsCancel ? Resources.ConsoleMessageForCopyCancel :
                                Resources.ConsoleMessageForCopyFail);

            if (result.IsSuccess)
            {
                executeSummary.CardSummaryItems.SuccessCounts++;
            }
            else if (result.IsCancel)
            {
                executeSummary.CardSummaryItems.CanceledCounts++;

            }
            else
            {
                executeSummary.CardSummaryItems.FailureCounts++;
            }

            return result.IsSuccess;
        }

        #endregion

        #region ファイル削除処理

        /// <summary>
        /// Removes the result file at Settings.OutputFilePath() and the whole image directory under
        /// the output folder. Returns false if any delete step reports failure, or if an exception
        /// is thrown, after writing a delete record for it. Cancel inside the loops is logged per
        /// item but not turned into false here.
        /// </summary>
        private bool DeleteFiles(Func<bool> isCanceled)
        {
            var fileFullPath = string.Empty;
            var fileSize = 0L;
            Console.WriteLine("出力先フォルダ内のファイルを削除します。");

            var result = true;
            try
            {
                // Windows Server, or no /TRASH option, deletes permanently; otherwise items go to
                // the recycle bin.
                var recycleOption = UserAgent.IsWindowsServer() || Settings.ParameterItem.IsTrash == false ? RecycleOption.DeletePermanently : RecycleOption.SendToRecycleBin;

                fileFullPath = Settings.OutputFilePath();

                // Same directory that GetCardImage writes images into, so clearing empties the
                // image output of earlier runs.
                DirectoryInfo dirInfo = new DirectoryInfo(Path.Combine(Settings.ParameterItem.OutputDirFullPath, Config.GetInstance().DococardDefaultDirectoryName));
                FileInfo fileInfo = new FileInfo(fileFullPath);

                var maxCnt = fileInfo.Exists ? 1 : 0;
                // The total counts the result file, every file and subfolder under the image
                // directory, plus the directory itself. Example: result file present, directory
                // with two files and one subfolder: 1 + 3 + 1 = 5.
                maxCnt = dirInfo.Exists ? maxCnt + Directory.GetFileSystemEntries(dirInfo.FullName, "*", System.IO.SearchOption.AllDirectories).Length + 1 : maxCnt;

                var cnt = 0;
                waiting.SetMaxTargetCount(maxCnt);
                executeSummary.DeleteSummaryItems.ProcessedCounts = maxCnt;

                // ゴミ箱に移動
                var mes = UserAgent.IsWindowsServer() ? "削除処理実行中" : "ゴミ箱への移動中";

                if (fileInfo.Exists)
                {
                    // cnt becomes 1 only when the result file exists; it is then passed by value,
                    // so the directory pass continues its numbering from there.
                    Console.Write(Resources.ConsoleMessageForCopyProcess, fileInfo.FullName, cnt += 1, maxCnt);
                    result = DeleteFile(fileInfo, recycleOption, mes, maxCnt);
                }

                if (dirInfo.Exists)
                {
                    // The file's result is kept in the final value because of the && with result.
                    result = DeleteDirectory(dirInfo, recycleOption, mes, cnt, maxCnt, isCanceled) && result;
                }

                return result;
            }
            catch (Exception ex)
            {
                // fileSize is still 0 here, since it is never updated from its initial value.
                var data = new DococardGetResult(new DococardErrorData(ex.Message, "", "", ""));
                data.FileFullPath = fileFullPath;
                data.FileSize = fileSize;
                OutputLogs(data, ActionType.Delete);
                Logger.Error(ex.Message, ex);
                return false;
            }
        }

        /// <summary>
        /// Deletes files first, then subfolders deepest first, then the directory itself, printing
        /// a running index cnt of mc for each. The folder deletes use the overload that refuses
        /// non-empty folders, so this order lets each folder be empty by the time it is removed.
        /// </summary>
        private bool DeleteDirectory(DirectoryInfo dirInfo, RecycleOption option, string mes, int cnt, int mc, Func<bool> isCanceled)
        {
            // Clears the read-only attribute across the whole tree first, so the deletes below are
            // not refused for that reason.
            UnsetReadonlyAttributeDirectory(dirInfo);

            var result = true;

            // ファイル削除
            dirInfo.GetFiles("*", System.IO.SearchOption.AllDirectories).ForEach(fi =>
            {
                // With cnt passed by value, this counter continues from the caller's value and its
                // changes stay inside this method.
                Console.Write(Resources.ConsoleMessageForCopyProcess, fi.FullName, cnt += 1, mc);
                if (isCanceled())
                {
                    // A canceled file is logged and skipped, but the loop still runs for every
                    // remaining file, logging each as canceled.
                    OutputCancelDeleteFileLog(fi);
                    return;
                }

                // Each call overwrites result, so after the loop it holds the outcome of the last
                // file processed.
                result = DeleteFile(fi, option, mes, mc);
                Thread.Sleep(Config.GetInstance().LocalFileDeleteInterval);
            });

            // フォルダ削除
            dirInfo.GetDirectories("*", System.IO.SearchOption.AllDirectories)
                   .OrderByDescending(di => di.FullName)
                   .ForEach(di =>
            {
                // The list is sorted by full path in descending order, so a child such as "X\A\B"
                // is handled before its parent "X\A".
                Console.Write(Resources.ConsoleMessageForCopyProcess, di.FullName, cnt += 1, mc);
                if (isCanceled())
                {
                    OutputCancelDeleteDirLog(di);
                    return;
                }

                // Calls the four-argument overload, which deletes only an empty folder and also
                // checks cancel itself.
                result = DeleteDirectory(di, option, mes, isCanceled);
                Thread.Sleep(Config.GetInstance().LocalFileDeleteInterval);
            });

            Console.Write(Resources.ConsoleMessageForCopyProcess, dirInfo.FullName, cnt += 1, mc);

            // The root goes last, after its contents; if any file or subfolder remained, this
            // reports "not empty" and fails.
            result = DeleteDirectory(dirInfo, option, mes, isCanceled);

            return result;
        }

        /// <summary>
        /// Counts a cancel in the delete summary and writes a cancel record with the file's size.
        /// </summary>
        private void OutputCancelDeleteFileLog(FileInfo fi)
        {
            Console.WriteLine(Resources.ConsoleMessageForCopyCancel);
            executeSummary.DeleteSummaryItems.CanceledCounts++;
            waiting.ChangeLabel("処理がキャンセルされました。", fi.FullName, fi.Name);
            var data = new DococardGetResult(DococardResult.ActionResultType.Cancel);
            data.FileFullPath = fi.FullName;
            data.FileSize = fi.Length;
            OutputLogs(data, ActionType.Delete);
        }

        /// <summary>
        /// Unlike the file version, this does not raise CanceledCounts; the four-argument
        /// DeleteDirectory also uses it.
        /// </summary>
        private void OutputCancelDeleteDirLog(DirectoryInfo di)
        {
            Console.WriteLine(Resources.ConsoleMessageForCopyCancel);
            waiting.ChangeLabel("処理がキャンセルされました。", di.FullName, di.Name);
            var data = new DococardGetResult(DococardResult.ActionResultType.Cancel);
            data.FileFullPath = di.FullName;
            data.FileSize = 0;
            OutputLogs(data, ActionType.Delete);
        }

        /// <summary>
        /// Deletes one file through the Visual Basic FileSystem API, honoring the recycle option.
        /// Every call raises ProcessedExecCounts once and then exactly one of SuccessCounts or
        /// FailureCounts, with a matching operation-log record.
        /// </summary>
        private bool DeleteFile(FileInfo fi, RecycleOption option, string mes, int mc)
        {
            var fileFullPath = fi.FullName;
            var fileSize = fi.Length;
            executeSummary.DeleteSummaryItems.ProcessedExecCounts++;
            try
            {
                waiting.ChangeLabel(mes, fi.FullName, fi.Name);
                // UIOption.OnlyErrorDialogs means the shell may show a dialog only if the delete
                // fails.
                FileSystem.DeleteFile(fi.FullName, UIOption.OnlyErrorDialogs, option);
                var data = new DococardGetResult(DococardResult.ActionResultType.Success);
                data.FileFullPath = fileFullPath;
                data.FileSize = fileSize;
                OutputLogs(data, ActionType.Delete);
                executeSummary.DeleteSummaryItems.SuccessCounts++;
                Console.WriteLine(Resources.ConsoleMessageForCopySuccess);
                return true;
            }
            catch (Exception ex)
            {
                var data = new DococardGetResult(new DococardErrorData(ex.Message, "", "", ""));
                data.FileFullPath = fileFullPath;
                data.FileSize = fileSize;
                OutputLogs(data, ActionType.Delete);
                executeSummary.DeleteSummaryItems.FailureCounts++;
                Console.WriteLine(Resources.ConsoleMessageForCopyFail);
                Logger.Error(ex.Message, ex);
                return false;
            }
        }

        /// <summary>
        /// Removes a single folder only when it is already empty. Returns true for success or for
        /// cancel, and false when the folder still has entries or the delete throws, recording each
        /// case in the log and summary.
        /// </summary>
        private bool DeleteDirectory(DirectoryInfo di, RecycleOption option, string mes, Func<bool> isCanceled)
        {
            var fileFullPath = di.FullName;
            try
            {
                executeSummary.DeleteSummaryItems.ProcessedExecCounts++;
                // A cancel counts as processed but returns true, so canceling never marks the
                // clear step as failed.
                if (isCanceled())
                {
                    OutputCancelDeleteDirLog(di);
                    return true;
                }

                // Any remaining file or folder, for example one whose delete failed earlier, makes
                // this a logged failure instead of a recursive delete.
                if (di.GetFileSystemInfos().Length != 0)
                {
                    var data = new DococardGetResult(new DococardErrorData("指定されたフォルダは空ではありません。", "", "", ""));
                    data.FileFullPath = fileFullPath;
                    data.FileSize = 0;
                    OutputLogs(data, ActionType.Delete);
                    executeSummary.DeleteSummaryItems.FailureCounts++;
                    Console.WriteLine(Resources.ConsoleMessageForCopyFail);
                    return false;
                }

                waiting.ChangeLabel(mes, di.FullName, di.Name);
                FileSystem.DeleteDirectory(di.FullName, UIOption.OnlyErrorDialogs, option);
                var result = new DococardGetResult(DococardResult.ActionResultType.Success);
                result.FileFullPath = fileFullPath;
                result.FileSize = 0;
                OutputLogs(result, ActionType.Delete);
                executeSummary.DeleteSummaryItems.SuccessCounts++;
                Console.WriteLine(Resources.ConsoleMessageForCopySuccess);
                return true;
            }
            catch (Exception ex)
            {
                var data = new DococardGetResult(new DococardErrorData(ex.Message, "", "", ""));
                data.FileFullPath = fileFullPath;
                data.FileSize = 0;
                OutputLogs(data, ActionType.Delete);
                executeSummary.DeleteSummaryItems.FailureCounts++;
                Console.WriteLine(Resources.ConsoleMessageForCopyFail);
                Logger.Error(ex.Message, ex);
                return false;
            }
        }

        /// <summary>
        /// Walks the tree recursively, covering this folder, its direct files and every subfolder,
        /// and clears read-only wherever it is set.
        /// </summary>
        public void UnsetReadonlyAttributeDirectory(DirectoryInfo dirInfo)
        {
            if ((dirInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                // Assigning Normal replaces all other attributes, not only read-only.
                dirInfo.Attributes = FileAttributes.Normal;
            }

            dirInfo.GetFiles().ForEach(fi =>
            {
                UnsetReadonlyAttributeFile(fi);
            });

            dirInfo.GetDirectories().ForEach(di =>
            {
                UnsetReadonlyAttributeDirectory(di);
            });
        }

        private void UnsetReadonlyAttributeFile(FileInfo fi)
        {
            if ((fi.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                fi.Attributes = FileAttributes.Normal;
            }
        }

        #endregion

        #region 名刺情報取得 (SmileLinkCSV)

        /// <summary>
        /// Delegates the whole download, including its own cancel handling, to the shared
        /// BizcardsOperator instance.
        /// </summary>
        private DococardGetResult GetSmileLinkCsvCardDatas(Func<bool> isCanceled)
        {
            return BizcardsOperator.GetInstance().GetCardDatas(Settings, isCanceled);
        }

        #endregion

        #region ログ出力処理

        /// <summary>
        /// Writes one line of seven quoted fields: severity, action name, timestamp, path, size,
        /// result, message. The branches are checked in the order success, cancel, not-found, so an
        /// object with several flags takes the first that matches.
        /// </summary>
        private void OutputLogs(DococardGetResult data, ActionType action)
        {
            var resultMsg = string.Empty;

            if (data.IsSuccess)
            {
                resultMsg = $"\"情報\",\"{action.DisplayName()}\",\"{(DateTime.Now).ToString("yyyy/MM/dd HH:mm:sss")}\",\"{data.FileFullPath}\",\"{data.FileSize}\",\"成功\",\"\"";
            }
            else if (data.IsCancel)
            {
                resultMsg = $"\"中止\",\"{action.DisplayName()}\",\"{(DateTime.Now).ToString("yyyy/MM/dd HH:mm:sss")}\",\"{data.FileFullPath}\",\"{data.FileSize}\",\"失敗\",\"処理がキャンセルされました。\"";
            }
            else if (data.IsNotFound)
            {
                // A missing file always reports size "0", whatever FileSize holds.
                resultMsg = $"\"情報\",\"{action.DisplayName()}\",\"{(DateTime.Now).ToString("yyyy/MM/dd HH:mm:sss")}\",\"{data.FileFullPath}\",\"0\",\"失敗\",\"指定されたファイルが見つかりませんでした。\"";
            }
            else
            {
                // Only this branch reads ErrorData, so results built from a DococardErrorData
                // reach it.
                resultMsg = $"\"失敗\",\"{action.DisplayName()}\",\"{(DateTime.Now).ToString("yyyy/MM/dd HH:mm:sss")}\",\"{data.FileFullPath}\",\"{data.FileSize}\",\"失敗\",\"{data.ErrorData.DebugMessage}\"";
            }

            OperationLogger.Info(resultMsg);
        }

        #endregion

        #region 名刺画像取得

        /// <summary>
        /// Downloads one PNG per row of the exported card CSV into the image directory and sets
        /// dococardResult on every path. Returns true once the loop finishes, whatever the per-row
        /// outcomes were, and false when reading the CSV fails or an exception is thrown.
        /// </summary>
        private bool GetCardImage(Func<bool> isCanceled)
        {
            try
            {
                var dt = new DataTable();

                // Reads the CSV at Settings.OutputFilePath(), so this must run after GetCardData
                // has succeeded, which Exec ensures.
                if (!CsvReader.ReadCSVDataToDataTable(dt, Settings.OutputFilePath(), ",", true))
                {
                    dococardResult = new DococardGetDataResult(new DococardErrorData("名刺画像情報取得処理に失敗しました。", "", "", ""));
                    return false;
                }

                // Created when missing, because a clear run, or a first run, may leave no
                // directory.
                var outputDir = Path.Combine(Settings.ParameterItem.OutputDirFullPath, Config.GetInstance().DococardDefaultDirectoryName);
                if (!Directory.Exists(outputDir))
                {
                    Directory.CreateDirectory(outputDir);
                }

                var bizcardsOperator = BizcardsOperator.GetInstance();
                var result = true;
                var invalidChars = Path.GetInvalidFileNameChars();

                // Progress and the processed count are set from the row count, one image request
                // per card row.
                waiting.SetMaxTargetCount(dt.Rows.Count);
                executeSummary.ImageSummaryItems.ProcessedCounts = dt.Rows.Count;
                waiting.ChangeLabel("画像データを取得します。");
                Console.WriteLine("画像データの取得を開始します。");
                var cnt = 0;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    executeSummary.ImageSummaryItems.ProcessedExecCounts++;
                    // These casts need string cells; a cell of any other type throws and lands in
                    // the catch, which marks the whole image step as failed.
                    var meishiId = (string)dt.Rows[i][MeishiId];
                    var kozinId = (string)dt.Rows[i][KozinId];
                    var shimeiSei = (string)dt.Rows[i][ShimeiSei];
                    // Walks from the end so that Remove does not shift characters not yet checked.
                    // Whitespace and characters invalid in file names are dropped, e.g. "Ta ro/"
                    // becomes "Taro".
                    for (int j = shimeiSei.Length - 1; j >= 0; j--)
                    {
                        if (Char.IsWhiteSpace(shimeiSei, j) || invalidChars.Contains(shimeiSei[j]))
                        {
                            shimeiSei = shimeiSei.Remove(j, 1);
                        }
                    }
                    var shimeiMei = (string)dt.Rows[i][ShimeiMei];
                    for (int j = shimeiMei.Length - 1; j >= 0; j--)
                    {
                        if (Char.IsWhiteSpace(shimeiMei, j) || invalidChars.Contains(shimeiMei[j]))
                        {
                            shimeiMei = shimeiMei.Remove(j, 1);
                        }
                    }
                    // Example: personal ID "100", family "Taro", given "X" gives "100_TaroX.png".
                    // Two rows with the same ID and cleaned name produce the same path.
                    var fileName = $"{kozinId}_{shimeiSei}{shimeiMei}.png";
                    var filePath = Path.Combine(outputDir, fileName);
                    Console.Write(Resources.ConsoleMessageForCopyProcess, filePath, cnt += 1, dt.Rows.Count);
                    // Once canceled, every remaining row is logged and counted as canceled without
                    // a request, so the loop still visits every row.
                    if (isCanceled())
                    {
                        executeSummary.ImageSummaryItems.CanceledCounts++;
                        var data = new DococardGetResult(DococardResult.ActionResultType.Cancel);
                        data.FileFullPath = filePath;
                        OutputLogs(data, ActionType.DownLoad);
                        Console.WriteLine(Resources.ConsoleMessageForCopyCancel);
                        continue;
                    }

                    waiting.ChangeLabel("画像データを取得しています。", filePath, fileName);
                    // Requests the image by card ID and writes it to filePath; the returned result
                    // drives the log line and the counters.
                    var res = bizcardsOperator.GetCardImage(Settings, meishiId, filePath);

                    // サーバー側負荷対策のウェイト時間を設定する。
                    Thread.Sleep(Config.GetInstance().DococardServerRequestInterval);

                    // 処理結果をログ出力する。
                    OutputLogs(res, ActionType.DownLoad);

                    // A card with no image counts as success, so it does not make the overall
                    // result fail.
                    if (res.IsSuccess || res.IsNotFound)
                    {
                        executeSummary.ImageSummaryItems.SuccessCounts++;
                    }
                    else if (res.IsCancel)
                    {
                        executeSummary.ImageSummaryItems.CanceledCounts++;
                    }
                    else
                    {
                        result = false;
                        executeSummary.ImageSummaryItems.FailureCounts++;
                    }

                    Console.WriteLine(res.IsSuccess ? $"{Resources.ConsoleMessageForCopySuccess}" :
                                        res.IsNotFound ? $"{Resources.ConsoleMessageForCopySuccess}（画像なし）" :
                                        res.IsCancel ? Resources.ConsoleMessageForCopyCancel :
                                        Resources.ConsoleMessageForCopyFail);
                }

                // The method returns true even when some images failed or were canceled. That
                // outcome travels only through dococardResult, and Exec relies on it.
                if (isCanceled())
                    dococardResult = new DococardGetDataResult(DococardResult.ActionResultType.Cancel);
                else if (result)
                    dococardResult = new DococardGetDataResult(DococardResult.ActionResultType.Success);
                else
                    dococardResult = new DococardGetDataResult(new DococardErrorData("名刺画像情報取得処理に失敗しました。", "", "", ""));

                // The caller only needs to know the loop ran; partial failure or cancel has
                // already been stored above.
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, including a cast or directory error, ends the image step as a
                // failure for the whole run.
                dococardResult = new DococardGetDataResult(new DococardErrorData("名刺画像情報取得処理に失敗しました。", "", "", ""));

                Logger.Error(ex.Message, ex);
                return false;
            }
        }

        #endregion

        #region 共通処理

        /// <summary>
        /// The only pre-check is the connection test; on failure, ChkWhetherOnlineMachine has
        /// already stored the error result that Exec returns with.
        /// </summary>
        private bool PreCheckForUpload()
        {
            // ネットワークへの接続状態を確認
            if (ChkWhetherOnlineMachine() == false)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// ネットワークへの接続状態を確認する。
        /// </summary>
        private bool ChkWhetherOnlineMachine()
        {

            Console.WriteLine("ネットワークへの接続状態を確認しています。");

            waiting.ChangeLabel("ネットワークへの接続状態を確認しています。");
            int flags = 0;
            bool result = true;
            // A call that fails, or a success whose flags carry the offline bit, both count as not
            // connected.
            if (!InternetGetConnectedState(out flags, 0))
            {
                result = false;
            }
            else if ((flags & InternetConnectionOffline) == InternetConnectionOffline)
            {
                result = false;
            }

            if (result == false)
            {
                waiting.ChangeLabel("ネットワークへの接続に失敗しました。");
                // Storing the result here lets Exec return at once without setting it.
                dococardResult  = new DococardGetDataResult(new DococardErrorData("ネットワークへの接続に失敗しました。", "", "", ""));
            }

            return result;
        }

        /// <summary>
        /// Sends the same text to the console and the status form.
        /// </summary>
        private void OutputMessage(string msg)
        {
            Console.WriteLine(msg);
            waiting.ChangeLabel(msg);
        }


        #endregion

        #region パラメータ処理

        /// <summary>
        /// Help is only printed when "/?" is the single argument and is first. Any other
        /// combination throws an invalid-parameter error naming "/?".
        /// </summary>
        private void ShowHelp(List<string> argsList)
        {
            if (argsList[0].StartsWith("/?") == false ||
                argsList.Count > 1)
            {
                throw new ArgumentException(String.Format(Resources.ParametersFraudOfInvalidParam, "/?"));
            }

            Console.WriteLine(Resources.DococardHelp);
        }

        /// <summary>
        /// Case-insensitive because each argument is upper-cased first. Only the presence of a
        /// prefix is checked here.
        /// </summary>
        private bool ChkBasicParam(List<string> argsList)
        {
            return argsList.Exists(x => x.ToUpper().StartsWith("/USER:") ||
                                       x.ToUpper().StartsWith("/JOB:"));
        }

        /// <summary>
        /// Applies settings that live in the global Config, not in the item, and is used by both
        /// modes.
        /// </summary>
        private void SettingOriginalParams(List<string> argsList, ref DococardSettingItem item)
        {
            var arg = argsList.Find(x => x.ToUpper().StartsWith("/API:"));
            if (arg != null)
            {
                var param = arg.Substring("/API:".Length);
                if (param.IsEmpty())
                {
                    throw new ArgumentException(String.Format(Resources.ParametersFraudOfInvalidParam, "/API:"));
                }

                // An empty value after /API: throws before Config is changed.
                Config.GetInstance().Api = param;
                Config.GetInstance().RestAPIWasChange = true;
            }

            // Any argument starting with /DIAG turns on the status dialog, which Execute then
            // shows with ShowDialog.
            arg = argsList.Find(x => x.ToUpper().StartsWith("/DIAG"));
            if (arg != null)
            {
                Config.GetInstance().IsShowWaitingFrm = true;
            }
        }

        /// <summary>
        /// Fills the item from the three parameter groups, then rejects any argument whose tag is
        /// not in the list, then runs the item's own validation. The first error found throws
        /// ArgumentException.
        /// </summary>
        private void SettingParams(List<string> argsList, ref DococardSettingItem item)
        {
            SettingBasicParams(argsList, ref item);
            SettingProxyParams(argsList, ref item);
            SettingParameterParams(argsList, ref item);

            foreach (var work in argsList)
            {
                // The tag is the text before the first colon, upper-cased, plus a colon if one was
                // present. "/proxy:host:8080" gives "/PROXY:", "/IMAGE" stays "/IMAGE", and
                // "/image:x" gives "/IMAGE:" and is rejected.
                var args = work.Split(':');
                var tag = ((args.Count() > 1) ? $"{args[0].ToUpper()}:" : $"{args[0].ToUpper()}");

                switch (tag)
                {
                    case "/JOB:":
                    case "/USER:":
                    case "/PASS:":
                    case "/CRED:":
                    case "/PROXY:":
                    case "/PROXYUSER:":
                    case "/PROXYPASS:":
                    case "/CARDTYPE:":
                    case "/FORMAT:":
                    case "/SINCE:":
                    case "/OUTPUT:":
                    case "/RESULT:":
                    case "/IMAGE":
                    case "/TRASH":
                    case "/API:":
                    case "/DIAG":
                        // 正常なパラメータ
                        break;
                    default:
                        // 異常なパラメータ
                        throw new ArgumentException(String.Format(Resources.ParametersFraudOfInvalidParam, work));
                }
            }

            var message = item.Validate4CommandTool();
            if (message.IsNotEmpty())
            {
                throw new ArgumentException(message);
            }
        }

        /// <summary>
        /// A password is read only together with /USER:. A /CRED: value is used only when no /PASS:
        /// was given, whether or not /USER: was.
        /// </summary>
        private void SettingBasicParams(List<string> argsList, ref DococardSettingItem item)
        {
            // ユーザー名
            var userParam = argsList.Find(x => x.ToUpper().StartsWith("/USER:"));

            // パスワード
            var passParam = argsList.Find(x => x.ToUpper().StartsWith("/PASS:"));

            if (userParam != null)
            {
                var paramUserName = userParam.Substring("/USER:".Length);
                item.BasicItem.UserId = paramUserName;
                if (passParam != null)
                {
                    var paramPassword = passParam.Substring("/PASS:".Length);
                    item.BasicItem.Password = paramPassword;
                }
            }

            var credParam = argsList.Find(x => x.ToUpper().StartsWith("/CRED:"));
            if (passParam == null && credParam != null)
            {
                var paramPassword = credParam.Substring("/CRED:".Length);
                item.BasicItem.SecretAccessKey = paramPassword;
            }
        }

        /// <summary>
        /// /PROXY: turns on the configured proxy. A value of "IE", in any case, leaves address and
        /// port unset; otherwise the second colon part is the address.
        /// </summary>
        private void SettingProxyParams(List<string> argsList, ref DococardSettingItem item)
        {
            // プロキシ認証
            var proxyParam = argsList.Find(x => x.ToUpper().StartsWith("/PROXY:"));
            if (proxyParam != null)
            {
                var paramProxys = proxyParam.Split(':');
                item.ProxyItem.UseSettingProxy = true;
                // The indexing is guarded by the "/PROXY:" match, which always yields at least two
                // parts, e.g. "/PROXY:" alone gives an empty address.
                if (paramProxys[1].ToUpper() != "IE".ToUpper())
                {
                    item.ProxyItem.ProxyAddress = paramProxys[1];
                    int port;
                    // A port is taken only for exactly three parts with a numeric last part, e.g.
                    // "/PROXY:proxy.local:8080". Any other shape keeps the address and leaves the
                    // port unchanged.
                    if (paramProxys.Length == 3 && int.TryParse(paramProxys[2], out port))
                    {
                        item.ProxyItem.ProxyPort = port;
                    }
                }
            }

            // プロキシ認証アカウントID
            var proxyUserParam = argsList.Find(x => x.ToUpper().StartsWith("/PROXYUSER:"));
            if (proxyUserParam != null)
            {
                // Either the user or the password argument turns on proxy authentication by
                // itself.
                item.ProxyItem.UseProxyAuthorization = true;
                item.ProxyItem.ProxyAccountId = proxyUserParam.Substring("/PROXYUSER:".Length);
            }

            // プロキシパスワード
            var proxyPassParam = argsList.Find(x => x.ToUpper().StartsWith("/PROXYPASS:"));
            if (proxyPassParam != null)
            {
                item.ProxyItem.UseProxyAuthorization = true;
                item.ProxyItem.ProxyPassword = proxyPassParam.Substring("/PROXYPASS:".Length);
            }
        }

        private void SettingParameterParams(List<string> argsList, ref DococardSettingItem item)
        {
            // SINCE
            var sinceParam = argsList.Find(x => x.ToUpper().StartsWith("/SINCE:"));
            // An argument that is present but has nothing after the colon, such as "/SINCE:"
            // alone, fails the check below.
            item.ParameterItem.SinceString = (sinceParam != null) ? sinceParam.Substring("/SINCE:".Length) : string.Empty;

            // SINCEが空でないのに、日付に入れませんデー
            if (sinceParam.IsNotEmpty() && item.ParameterItem.SinceString.IsEmpty())
            {
                throw new ArgumentException(String.Format(Resources.ParametersFraudOfInvalidParam, "/SINCE:"));
            }

            // 名刺画像取得
            var imageParam = argsList.Find(x => x.ToUpper().StartsWith("/IMAGE"));
            item.ParameterItem.IsOutputImage = (imageParam != null);

            // 出力先指定（ディレクトリ指定）
            var outputParam = argsList.Find(x => x.ToUpper().StartsWith("/OUTPUT:"));
            // A missing /OUTPUT: leaves the path empty; the item's own validation, called later,
            // decides whether that is allowed.
            item.ParameterItem.OutputDirPath = outputParam.IsNotEmpty() ?
                                                    outputParam.Substring("/OUTPUT:".Length) : string.Empty;

            // 結果ファイル名（ファイル指定）
            var resultParam = argsList.Find(x => x.ToUpper().StartsWith("/RESULT:"));
            item.ParameterItem.ResultFileName = (resultParam.IsNotEmpty() ? resultParam.Substring("/RESULT:".Length) : string.Empty);

            if (resultParam.IsNotEmpty() && item.ParameterItem.ResultFileName.IsEmpty())
            {
                throw new ArgumentException(String.Format(Resources.ParametersFraudOfInvalidParam, "/RESULT:"));
            }

            // 名刺の種類指定
            var cardTypeParam = argsList.Find(x => x.ToUpper().StartsWith("/CARDTYPE:"));
            // An unknown value gives null from Of, and the check below then throws; a bare
            // "/CARDTYPE:" keeps null without an error.
            item.ParameterItem.CardType = cardTypeParam.IsNotEmpty() ? CardTypeItems.Of(cardTypeParam.Substring("/CARDTYPE:".Length)) : null;

            if (cardTypeParam.IsNotEmpty() && cardTypeParam.Substring("/CARDTYPE:".Length).IsNotEmpty() && item.ParameterItem.CardType == null)
            {
                // 非現実的な指定。
                throw new ArgumentException(String.Format(Resources.ParametersFraudOfInvalidParam, "/CARDTYPE:"));
            }

            // 名刺データファイル形式取得指定
            var formatParam = argsList.Find(x => x.ToUpper().StartsWith("/FORMAT:"));
            // Same rule as the card type: an unknown non-empty value throws, an empty one leaves
            // the format null.
            item.ParameterItem.CardFormat = formatParam.IsNotEmpty() ? CardFormatItems.Of(formatParam.Substring("/FORMAT:".Length)) : null;

            if (formatParam.IsNotEmpty() && formatParam.Substring("/FORMAT:".Length).IsNotEmpty() && item.ParameterItem.CardFormat == null)
            {
                // 非現実的な指定。
                throw new ArgumentException(String.Format(Resources.ParametersFraudOfInvalidParam, "/FORMAT:"));
            }

            // ゴミ箱に移動
            var trashParam = argsList.Find(x => x.ToUpper().StartsWith("/TRASH"));
            item.ParameterItem.IsTrash = (trashParam != null);
        }

        /// <summary>
        /// Job mode takes its settings from a job XML file and allows only /USER:, /PASS:, /CRED:,
        /// /API:, /SINCE: and /OUTPUT: as overrides. Checks run in order: one /JOB: only, /PASS: or
        /// /CRED: needs /USER:, /JOB: must be first, no other argument may follow. The item is then
        /// read from the file and the overrides are applied to it.
        /// </summary>
        private void SettingJobParams(List<string> argsList, ref DococardSettingItem item)
        {
            // JOBパラメータは２つ以上指定できない。
            if (argsList.Where(x => x.ToUpper().StartsWith("/JOB:")).Count() > 1)
            {
                throw new ArgumentException(String.Format(Resources.ParametersFraudOfSpecifiedParameter, "/JOB"));
            }

            // USERパラメータが指定されている場合、必須確認
            if (argsList.Exists(x => x.ToUpper().StartsWith("/CRED:") || x.ToUpper().StartsWith("/PASS:")))
            {
                if (argsList.Exists(y => y.ToUpper().StartsWith("/USER:")) == false)
                {
                    // USERパラメータが存在しない場合
                    throw new ArgumentException(String.Format(Resources.ParametersFraudOfRequired, "/USER"));
                }
            }

            // JOBが先頭にない場合
            if (argsList[0].ToUpper().StartsWith("/JOB:") == false)
            {
                throw new ArgumentException(String.Format(Resources.ParametersFraudOfSpecifiedParameter, "/JOB"));
            }

            // 整合性チェック
            var JobFlag = false;
            // The first argument is already known to be /JOB:, so the flag is set on the first
            // pass and every later argument is checked against the allowed list.
            foreach (var work in argsList)
            {
                if (JobFlag == false)
                {
                    JobFlag = (work.ToUpper().StartsWith("/JOB:"));
                }
                else
                {
                    // JOBパラメータ以外
                    if (work.ToUpper().StartsWith("/JOB:") == false &&   // /JOB:
                        work.ToUpper().StartsWith("/USER:") == false &&       // /USER:
                        work.ToUpper().StartsWith("/PASS:") == false &&       // /PASS:
                        work.ToUpper().StartsWith("/CRED:") == false &&       // /CRED:
                        work.ToUpper().StartsWith("/API:") == false &&       // /API:
                        work.ToUpper().StartsWith("/SINCE:") == false &&       // /SINCE:
                        work.ToUpper().StartsWith("/OUTPUT:") == false)        // /OUTPUT:
                    {
                        // 正常なパラメータ以外
                        throw new ArgumentException(String.Format(Resources.ParametersFraudOfInvalidParam, work));
                    }
                }
            }

            // JOB
            var jobParam = argsList.Find(x => x.ToUpper().StartsWith("/JOB:"));
            if (jobParam != null)
            {
                // An empty value after /JOB: falls back to the default job file path from Config.
                var path = (jobParam.Substring("/JOB:".Length).IsNotEmpty()) ?
                                jobParam.Substring("/JOB:".Length) :
                                    Config.GetInstance().DefaultJobFilePath;

                var csService = new DococardSettingService();
                // Replaces the item built earlier in SettingArgs, so only the file's values and
                // the overrides below remain.
                item = csService.ReadXml(path);

                if (item == null)
                {
                    throw new ArgumentException("[/JOB]ファイルの読み込み処理に失敗しました。");
                }
            }

            // USER
            var userParam = argsList.Find(x => x.ToUpper().StartsWith("/USER:"));
            if (userParam != null)
            {
                item.BasicItem.UserId = userParam.Substring("/USER:".Length);
                // A /USER: override clears both stored secrets, so the file's password or key is
                // never sent with a different user.
                item.BasicItem.Password = string.Empty;
                item.BasicItem.SecretAccessKey = string.Empty;
            }

            // PASS
            var passParam = argsList.Find(x => x.ToUpper().StartsWith("/PASS:"));
            if (passParam != null)
            {
                item.BasicItem.Password = passParam.Substring("/PASS:".Length);
            }

            // CRED
            var credParam = argsList.Find(x => x.ToUpper().StartsWith("/CRED:"));
            // As in plain mode, /CRED: applies only when /PASS: is absent.
            if (passParam == null && credParam != null)
            {
                item.BasicItem.SecretAccessKey = credParam.Substring("/CRED:".Length);
            }

            // SINCE
            var sinceParam = argsList.Find(x => x.ToUpper().StartsWith("/SINCE:"));
            if(sinceParam != null)
            {
                item.ParameterItem.SinceString = sinceParam.Substring("/SINCE:".Length);
            }

            // SINCEが空でないのに、日付に入れませんデー
            if (sinceParam.IsNotEmpty() && item.ParameterItem.SinceString.IsEmpty())
            {
                throw new ArgumentException(String.Format(Resources.ParametersFraudOfInvalidParam, "/SINCE:"));
            }

            // 出力先指定
            var outputParam = argsList.Find(x => x.ToUpper().StartsWith("/OUTPUT:"));
            // Applied only when given, so the job file's output path is kept otherwise.
            if (outputParam != null)
            {
                item.ParameterItem.OutputDirPath = outputParam.Substring("/OUTPUT:".Length);
            }

            // 検査
            var message = item.Validate4CommandTool();
            if (message.IsNotEmpty())
            {
                throw new ArgumentException(message);
            }

        }

        #endregion

        /// <summary>
        /// Builds the summary text twice, once for the console and once for the log, from the same
        /// executeSummary state.
        /// </summary>
        private void OutputSummaly()
        {
            Console.WriteLine(OutputLogsService.OutputDococardSummalyLogs(executeSummary));
            Logger.Info(OutputLogsService.OutputDococardSummalyLogs(executeSummary));
        }
    }

}
