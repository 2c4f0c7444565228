/*
 * Runs one upload of a local folder into a cabinet on the storage server. It shows a status dialog
 * and asks a directory-watching process over IPC remoting which paths changed, or scans the whole
 * folder instead. It then compares those paths with the keys already on the server. Finally it
 * deletes server keys whose local item is gone or excluded, and adds or re-uploads changed files
 * and folders. Upload() is the entry point: it starts Upload(Func<bool>) on a worker task, which
 * runs the checks, fetches bucket data and the object list, and hands the work list to UploadExec.
 * The fields waiting, remoteObject, uploadResult, uploadSummary and specifyKey are shared by every
 * method during a run, so one instance serves one run.
 */
using log4net;
using Calnonor.DirectoryWatchService;
using Calnonor.Domain.Forms;
using Calnonor.Domain.Models.Configuration;
using Calnonor.Domain.Models.Docab;
using Calnonor.Domain.Models.Settings;
using Calnonor.Domain.Repositories.Net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Threading;
using System.Threading.Tasks;

namespace Calnonor.Domain.Service
{
    /// <summary>
    /// Holds per-run state; Upload() assigns the waiting dialog before the worker starts, and every
    /// worker method reports progress and outcome through that dialog.
    /// </summary>
    public class UploadService
    {
        /// <summary>
        /// Public object-type values and metadata key names used to describe objects stored on the
        /// server.
        /// </summary>
        public static readonly string ObjectTypeFolderKey = "FOLDER";
        public static readonly string ObjectTypeFileKey = "FILE";
        public static readonly string ContentLastModifiedKey = "x-docab-content-last-modified";
        public static readonly string ObjectTypeKey = "x-docab-object-type";

        /// <summary>
        /// Logger takes diagnostics, OperationLogger takes one execution-history line per action or
        /// skip, and ErrorLogger takes the error and notice records built by MessengerService.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private static readonly ILog OperationLogger = LogManager.GetLogger("OperationLogger");
        private static readonly ILog ErrorLogger = LogManager.GetLogger("ErrorLogger");

        /// <summary>
        /// Flag bit that InternetGetConnectedState sets when the system is in offline mode;
        /// ChkWhetherOnlineMachine treats it as offline even when the call itself returns true.
        /// </summary>
        private const long InternetConnectionOffline = 0x20L;

        /// <summary>
        /// Supplies BasicItem.UploadPath, the root of every local path handled here, and is passed
        /// into every DocabOperator call.
        /// </summary>
        private SettingItemAbstract setting;

        /// <summary>
        /// Value returned by Upload(); GetBucketData replaces it with an error result, and the
        /// worker replaces it with the UploadExec result, otherwise it stays the empty result
        /// created with the instance.
        /// </summary>
        private DocabCopyResult uploadResult = new DocabCopyResult();
        /// <summary>
        /// Remoting proxy to the watcher process; set by the worker and set back to null when a
        /// call to it fails, which turns WatcherReset into a no-op for the rest of the run.
        /// </summary>
        private IpcRemoteObject remoteObject;
        /// <summary>
        /// Status dialog created in Upload() on the calling thread and updated from the worker
        /// thread for labels, progress count and final success state.
        /// </summary>
        private StatusFrm waiting;
        /// <summary>
        /// Timestamp taken when the instance is built; it is written into ErrorKey of every error
        /// and notice record so the records of one run share a tag.
        /// </summary>
        private string specifyKey = DateTime.Now.ToString("yyyyMMddHHmmsss");
        /// <summary>
        /// Timing and counters for the run: the worker starts and stops it, and UploadExec fills
        /// the processed, success, failure and canceled counts.
        /// </summary>
        private CopySummary uploadSummary = new CopySummary();

        /// <summary>
        /// Exposes specifyKey, the tag placed in ErrorKey of each error and notice record this
        /// instance writes.
        /// </summary>
        public string PopupMessageSpecifyKey { get => specifyKey; }
        /// <summary>
        /// Windows wininet call: returns false when no connection exists and writes connection
        /// flags; the reserved argument must be 0.
        /// </summary>
        [DllImport("wininet.dll")]
        private static extern bool InternetGetConnectedState(out int flags, int reserved);

        /// <summary>
        /// Keeps the settings; no work happens until Upload() is called.
        /// </summary>
        public UploadService(SettingItemAbstract setting)
        {
            this.setting = setting;
        }

        /// <summary>
        /// Runs a whole upload with the status dialog and returns uploadResult, or null when the
        /// dialog handling itself throws.
        /// </summary>
        public DocabCopyResult Upload()
        {
            try
            {
                // The using assignment sets the waiting field before the task starts, because the
                // worker reads it; the dialog is disposed only after the close continuation has
                // run.
                using (waiting = new StatusFrm())
                {
                    // Cancellation is read from the dialog's Canceled flag each time the worker
                    // polls isCanceled.
                    var uploadTask = UploadDirectoryListSetTask(() => waiting.Canceled);
                    // Closes the dialog when the worker ends, whatever its result, which also
                    // releases ShowDialog below.
                    var closing = uploadTask.ContinueWith(_ => waiting.CloseSafely("アップロード"));

                    waiting.ChangeLabel("アップロード処理を実行します。");
                    // When the dialog is not shown, this thread goes straight to uploadTask.Result
                    // and blocks there until the worker finishes.
                    if (Config.GetInstance(Config.SystemType.None).IsShowWaitingFrm)
                    {
                        waiting.ShowDialog();
                    }

                    // Waits for the worker; its bool is not passed on, since callers receive the
                    // uploadResult field instead.
                    var result = uploadTask.Result;
                    // Waiting for the close continuation keeps Dispose from running while
                    // CloseSafely may still be using the dialog.
                    closing.Wait(); // 閉じる処理 (CloseSafely) が終わってから破棄する
                }
                // When a check failed early or nothing had changed, this is still the empty result
                // created with the instance.
                return uploadResult;
            }
            catch (Exception e)
            {
                Logger.Error(e.Message, e);
                // A null return means the dialog or task handling threw, as opposed to an upload
                // that ran and reported failures.
                return null;
            }
        }

        /// <summary>
        /// Runs the worker on a thread-pool task; any exception escaping it is logged and becomes
        /// false, so the task does not fault. It depends on waiting being set first, as Upload()
        /// does.
        /// </summary>
        public Task<bool> UploadDirectoryListSetTask(Func<bool> isCanceled)
        {
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    return Upload(isCanceled);
                }
                catch (Exception e)
                {
                    Logger.Error(e.Message, e);
                    return false;
                }
            });
        }

        /// <summary>
        /// Worker: offline check, upload folder check, changed-path lookup, early exit when nothing
        /// changed, bucket and notice requests, object listing, then UploadExec. It returns true
        /// whenever UploadExec ran, even if items failed; the dialog gets the real outcome.
        /// </summary>
        private bool Upload(Func<bool> isCanceled)
        {
            try
            {
                // Started here and stopped in the finally block, so early returns are timed and
                // summarised too.
                uploadSummary.Start();

                // This first offline check passes false, so its record uses OfflineError; later
                // checks pass true and record RunningOfflineError.
                waiting.ChangeLabel("ネットワークへの接続状態を確認しています。");

                // オフラインチェック
                if (!ChkWhetherOnlineMachine(false))
                {
                    waiting.IsSuccess(false);
                    return false;
                }

                // The folder checks run before the watcher or server is contacted, so a missing or
                // hidden upload folder ends the run with no server traffic.
                waiting.ChangeLabel("アップロードフォルダを確認しています。");

                // アップロード元フォルダの存在チェック
                if (!ChkExistsUploadDirectory())
                {
                    waiting.IsSuccess(false);
                    return false;
                }

                waiting.ChangeLabel("アップロード対象データの情報を取得しています。");

                // 差分情報取得
                remoteObject = Activator.GetObject(typeof(IpcRemoteObject), RemotingService.GetRemotingObjChannelUri()) as IpcRemoteObject;
                // Activator.GetObject only builds the proxy without contacting the watcher; a
                // stopped watcher surfaces as a RemotingException inside GetUploadTargetList.
                var serviceResult = GetUploadTargetList(setting.BasicItem.UploadPath);
                // Only a successful watcher answer with no changed paths ends the run early as a
                // success; a full-scan result (IsSuccess false) always continues, even when empty.
                if (serviceResult.IsSuccess() && serviceResult.TargetPathes.Count <= 0)
                {
                    waiting.IsSuccess(true);
                    return true;
                }

                waiting.ChangeLabel("サーバとの通信を行っています。");

                // オフラインチェック
                if (!ChkWhetherOnlineMachine(true))
                {
                    waiting.IsSuccess(false);
                    return false;
                }

                // All server requests below go through this DocabOperator instance.
                var target = DocabOperator.GetInstance();

                // バケット名の取得
                var bucket = GetBucketData(target);
                // Cancellation is checked only after the bucket request returns; a cancel pressed
                // during it still resets the watcher and ends the run as failed.
                if (isCanceled())
                {
                    Logger.Info("取得処理がキャンセルされました。");
                    waiting.IsSuccess(false);
                    WatcherReset();
                    return false;
                }
                // GetBucketData has already logged the error and stored it in uploadResult, so
                // only the dialog and watcher remain to handle.
                if (!bucket.IsSuccess)
                {
                    waiting.IsSuccess(false);
                    WatcherReset();
                    return false;
                }

                // お知らせ情報取得
                var notice = target.GetNoticeData(setting);
                OutputNoticeLogs(notice);
                if (!notice.IsSuccess)
                {
                    WatcherReset();
                }

                waiting.ChangeLabel("処理対象データの情報を取得しています。");

                //バケット内のオブジェクト情報を取得
                DocabGetBucketListResult objectList = null;
                // オフラインチェック
                if (!ChkWhetherOnlineMachine(true))
                {
                    waiting.IsSuccess(false);
                    return false;
                }
                // Chooses how server state is read: a successful watcher list shorter than
                // UploadTargetDefaultCountLvl1 is checked with HeadObjects for just those paths,
                // otherwise the whole bucket is listed. With a limit of 100, 12 changed paths give
                // per-path head requests, while a 5,000-path full scan lists the bucket.
                if (serviceResult.IsSuccess() && serviceResult.TargetPathes.Count < Config.GetInstance(Config.SystemType.None).UploadTargetDefaultCountLvl1)
                    objectList = target.HeadObjects(setting, bucket.BucketData.Name, serviceResult.TargetPathes);
                else
                    objectList = target.GetBucketListAllData(setting, bucket.BucketData.Name);

                // アップロード実行
                uploadResult = UploadExec(bucket.BucketData.Name, serviceResult, objectList, target, isCanceled);

                // Cancelled or partly failed runs reset the watcher; the dialog shows IsAllSuccess
                // while the method still reports that the run completed.
                if (uploadResult.IsCancel == true || uploadResult.IsAllSuccess() == false)
                {
                    WatcherReset();
                }
                waiting.IsSuccess(uploadResult.IsAllSuccess());
                return true;
            }
            catch (Exception e)
            {
                // Any unexpected exception ends the run as failed; uploadResult keeps whatever it
                // held before.
                Logger.Error(e.Message, e);
                waiting.IsSuccess(false);
                return false;
            }
            finally
            {
                // Runs on every exit path, including early returns, so each run writes exactly one
                // summary line.
                uploadSummary.Stop();
                Logger.Info(OutputLogsService.OutputUploadSummalyLogs(uploadSummary));
            }
        }

        /// <summary>
        /// Asks the watcher process to reset through the remoting proxy; does nothing when the
        /// proxy is null, as after a remoting failure.
        /// </summary>
        private void WatcherReset()
        {
            if (remoteObject != null) {
                remoteObject.WatchReset();
            }
        }

        /// <summary>
        /// Writes one skip or abort record to all three loggers; the error record's FilePath is
        /// left empty and the path appears only in the Logger warning.
        /// </summary>
        private void OutputErrorlogs(DocabErrorCase errorCase, string message, string path)
        {
            var errorItem = new DocabOutputErrorItem()
            {
                ErrorCode = errorCase.ErrorCode,
                ErrorKey = specifyKey,
                FilePath = string.Empty,
                ErrorMessage = message,
            };

            ErrorLogger.Info(MessengerService.GetErrorLogData(errorItem));
            OperationLogger.Info(ExecutionHistoryService.GetOperationLogData(errorItem, ExecutionHistoryService.UploadActionEnum.NONE));
            Logger.WarnFormat(Domain.Properties.Resources.SkipMessageLogFormat, message, path);
        }

        /// <summary>
        /// Builds the work list and runs it in two loops: deletes first, then adds and uploads. An
        /// abort (offline, cancel, or an error whose dealing type is Stop) turns every later item,
        /// in either loop, into a logged skip entry without a server call. Returns every per-item
        /// result, or a single error result when something throws.
        /// </summary>
        private DocabCopyResult UploadExec(string bucketName, ServiceResult serviceResult, DocabGetBucketListResult objectList, DocabOperator target, Func<bool> isCanceled)
        {
            DocabCopyResult result = new DocabCopyResult();

            try
            {
                waiting.ChangeLabel("アップロード対象情報を抽出しています。");
                // Add and upload items come from the changed paths compared against objectList;
                // unchanged paths produce no item.
                var targetList = GetUploadTargetObject(serviceResult.TargetPathes, objectList);

                // Delete detection needs every local path, not just changed ones: when
                // serviceResult came from the watcher, the folder is rescanned here with skip
                // logging off; otherwise serviceResult already holds the full scan.
                var allDirAndFiles = serviceResult.IsSuccess() ? GetAllDirAndFiles(setting.BasicItem.UploadPath) : serviceResult.TargetPathes;
                bool isLostTargetFolder = false;
                targetList.AddRange(GetDeleteTargetObjectList(allDirAndFiles, objectList, ref isLostTargetFolder));

                DocabCopyActionResult abortResult = null;

                // If the upload folder vanished while server keys were compared, the run stops
                // before any server change, with one OutOfDefinitionError entry.
                if (isLostTargetFolder)
                {
                    OutputErrorlogs(DocabErrorCase.OutOfDefinitionError, Domain.Properties.Resources.AbortMessageNotExistsFolder, setting.BasicItem.UploadPath);
                    abortResult = new DocabCopyActionResult(new DocabErrorData(Domain.Properties.Resources.AbortMessageNotExistsFolder, string.Empty, DocabErrorCase.OutOfDefinitionError.ErrorCode, string.Empty));
                    result.TargetDataList.Add(abortResult);
                    waiting.IsSuccess(false);
                    return result;
                }

                // Last cancel point before server changes; a cancel here returns an empty result
                // marked as cancelled.
                if (isCanceled.Invoke() == true)
                {
                    Logger.Debug("アップロード対象情報抽出中に処理がキャンセルされました。");
                    result.IsCancel = true;
                    return result;
                }

                // ProcessedCounts and the dialog maximum both count every item except NoneObject,
                // deletes included.
                uploadSummary.CopySummaryItems.ProcessedCounts = targetList.FindAll(d => d.ActionType != TargetObjectData.UploadActionType.NoneObject).Count;

                waiting.SetMaxTargetCount(targetList.Where(data => data.ActionType != TargetObjectData.UploadActionType.NoneObject).Count());
                // ToLookup groups items by action type; indexing a type with no items gives an
                // empty sequence, so with no deletes the first loop does nothing.
                var orderedDeleteTargetList = targetList.ToLookup(d => d.ActionType)[TargetObjectData.UploadActionType.DeletedObject].OrderBy(x => x.TargetKeyName.Length);

                // Once set, abort stays set for the rest of both loops; abortResult holds the
                // result that caused it.
                var abort = false;
                // Deletes run longest key first, so cab/a/b/c.txt (13 characters) goes before
                // cab/a/b/ (8) and cab/a/ (6), removing contents before their folders; only this
                // descending order takes effect.
                foreach (var deleteData in (orderedDeleteTargetList.OrderByDescending(x => x.TargetKeyName.Length)))
                {
                    //削除対象処理
                    if (abortResult != null && abort)
                    {
                        // After an abort each remaining delete is recorded without a server call:
                        // a cancel copies no error data, any other abort reuses the error of the
                        // item that stopped the run, and the item counts as canceled or failed
                        // accordingly.
                        DocabCopyActionResult deleteResultTmp = abortResult.IsCancel ? new DocabCopyActionResult(false) : new DocabCopyActionResult(abortResult.ErrorData);
                        deleteResultTmp.SrcPath = deleteData.TargetPath;
                        deleteResultTmp.DestPath = deleteData.TargetKeyName;
                        deleteResultTmp.Size = deleteData.Size;
                        deleteResultTmp.ActionType = ExecutionHistoryService.UploadActionEnum.DELETE;
                        OperationLogger.Info(ExecutionHistoryService.GetOperationLogData(deleteResultTmp));

                        DocabOutputErrorItem errorItem = new DocabOutputErrorItem()
                        {
                            ErrorCode = abortResult.IsCancel ? DocabErrorCase.RunningCancel.ErrorCode : abortResult.ErrorData.ErrorCase.ErrorCode,
                            ErrorKey = specifyKey,
                            FilePath = deleteResultTmp.SrcPath,
                            ErrorMessage = abortResult.IsCancel ? "削除処理実行中に処理がキャンセルされました。" : deleteResultTmp.ErrorData.ErrorMessage
                        };

                        ErrorLogger.Info(MessengerService.GetErrorLogData(errorItem));
                        result.TargetDataList.Add(deleteResultTmp);
                        if (abortResult.IsCancel == true)
                            uploadSummary.CopySummaryItems.CanceledCounts++;
                        else
                            uploadSummary.CopySummaryItems.FailureCounts++;

                        continue;
                    }

                    // Cleared before a real attempt so the checks below see only this item's
                    // result.
                    abortResult = null;
                    //接続状態チェック
                    if (!ChkWhetherOnlineMachine(true, deleteData.TargetPath, ExecutionHistoryService.UploadActionEnum.DELETE))
                    {
                        // Going offline mid-run always aborts the remaining items, like an error
                        // set to Stop.
                        abortResult = new DocabCopyActionResult(new DocabErrorData(Domain.Properties.Resources.OfflineErrorMessage, string.Empty, DocabErrorCase.RunningOfflineError.ErrorCode, string.Empty));
                        waiting.IsSuccess(false);
                        abort = true;
                    }
                    else
                    {
                        abortResult = DeleteObject(isCanceled, deleteData, target, bucketName);

                        // Paces requests: waits ServerRequestInterval after each real server call,
                        // but not after an offline abort.
                        System.Threading.Thread.Sleep(Config.GetInstance(Config.SystemType.None).ServerRequestInterval);
                    }

                    result.TargetDataList.Add(abortResult);

                    // IsSuccess together with IsCancel marks an item the user cancelled; it aborts
                    // the rest and counts as canceled, not failed.
                    if (abortResult.IsSuccess)
                    {
                        //中途処理キャンセル
                        if (abortResult.IsCancel)
                        {
                            result.IsCancel = true;
                            abort = true;
                            uploadSummary.CopySummaryItems.CanceledCounts++;
                        }
                        else
                            uploadSummary.CopySummaryItems.SuccessCounts++;
                    }
                    else
                    {
                        // A failure aborts the rest only when its error case's dealing type is
                        // Stop; other failures are counted and the loop moves on.
                        uploadSummary.CopySummaryItems.FailureCounts++;

                        // エラー処理が中止の場合
                        if (abortResult.ErrorData.ErrorCase.ErrorDealingType == DocabErrorCase.DocabErrorDealingEnum.Stop)
                        {
                            abort = true;
                        }
                    }
                }

                // Sort uses TargetObjectData's own ordering; abort and abortResult carry over from
                // the delete loop, so an aborted delete phase turns every upload below into a skip
                // entry.
                targetList.Sort();

                foreach (TargetObjectData data in targetList)
                {
                        // Only add and upload items are sent here; the delete items still in the
                        // list are passed over.
                        if (data.ActionType == TargetObjectData.UploadActionType.AddObject || data.ActionType == TargetObjectData.UploadActionType.UploadObject)
                        {
                            // スキップ処理
                            if (abortResult != null && abort)
                            {
                                DocabCopyActionResult skipResultTmp = abortResult.IsCancel ? new DocabCopyActionResult(false) : new DocabCopyActionResult(abortResult.ErrorData);
                                // SetObjectKey fills TargetKeyName so the skip entry shows the
                                // same destination a real upload would have used.
                                data.SetObjectKey(setting.BasicItem.UploadPath, string.Empty);
                                skipResultTmp.DestPath = data.TargetKeyName;
                                skipResultTmp.SrcPath = data.TargetPath;
                                skipResultTmp.Size = data.Size;
                                // Items reaching this branch are AddObject or UploadObject, so the
                                // history action recorded is ADD.
                                skipResultTmp.ActionType = (data.ActionType == TargetObjectData.UploadActionType.NoneObject) ? ExecutionHistoryService.UploadActionEnum.NONE : ExecutionHistoryService.UploadActionEnum.ADD;
                                OperationLogger.Info(ExecutionHistoryService.GetOperationLogData(skipResultTmp));

                                DocabOutputErrorItem errorItem = new DocabOutputErrorItem()
                                {
                                    ErrorCode = abortResult.IsCancel ? DocabErrorCase.RunningCancel.ErrorCode : abortResult.ErrorData.ErrorCase.ErrorCode,
                                    ErrorKey = specifyKey,
                                    FilePath = skipResultTmp.SrcPath,
                                    ErrorMessage = abortResult.IsCancel ? "アップロード処理実行中に処理がキャンセルされました。" : skipResultTmp.ErrorData.ErrorMessage
                                };

                                ErrorLogger.Info(MessengerService.GetErrorLogData(errorItem));
                                result.TargetDataList.Add(skipResultTmp);
                                if (abortResult.IsCancel == true)
                                    uploadSummary.CopySummaryItems.CanceledCounts++;
                                else
                                    uploadSummary.CopySummaryItems.FailureCounts++;  
                                continue;
                            }

                            // The key is derived from the upload root here; the empty second
                            // argument is passed through to SetObjectKey unchanged.
                            data.SetObjectKey(setting.BasicItem.UploadPath, string.Empty);

                            var keyName = data.TargetKeyName;
                            // Shows the item name and its destination key in the dialog while it
                            // is processed.
                            waiting.ChangeLabel("アップロード処理実行中", data.GetFileOrDirName(), keyName);


                            // Cleared so the checks below reflect only this item's outcome.
                            abortResult = null;
                            //接続状態チェック
                            if (!ChkWhetherOnlineMachine(true, data.TargetPath, ExecutionHistoryService.UploadActionEnum.ADD))
                            {
                                // Offline mid-upload aborts the remaining adds and uploads, and
                                // the dialog is marked failed.
                                abortResult = new DocabCopyActionResult(new DocabErrorData(Domain.Properties.Resources.OfflineErrorMessage, string.Empty, DocabErrorCase.RunningOfflineError.ErrorCode, string.Empty));
                                waiting.IsSuccess(false);
                                abort = true;
                            }
                            else
                            {
                                //差分アップロード
                                abortResult = data.IsDirectory() ? DirectoryUpload(isCanceled, data, target, bucketName, keyName) : FileUpload(isCanceled, data, target, bucketName, keyName);

                                // Waits ServerRequestInterval between server calls, as in the
                                // delete loop.
                                System.Threading.Thread.Sleep(Config.GetInstance(Config.SystemType.None).ServerRequestInterval);
                            }

                            // Folders go through DirectoryUpload and files through FileUpload;
                            // both return a result even when cancelled, so something is always
                            // added here.
                            result.TargetDataList.Add(abortResult);

                            // Same outcome handling as the delete loop: cancel aborts and counts
                            // as canceled, Stop errors abort, other failures only count.
                            if (abortResult.IsSuccess)
                            {
                                //中途処理キャンセル
                                if (abortResult.IsCancel)
                                {
                                    result.IsCancel = true;
                                    abort = true;
                                    uploadSummary.CopySummaryItems.CanceledCounts++;
                                }
                                else
                                    uploadSummary.CopySummaryItems.SuccessCounts++;
                            }
                            else
                            {
                                uploadSummary.CopySummaryItems.FailureCounts++;

                                // エラー処理が中止の場合
                                if (abortResult.ErrorData.ErrorCase.ErrorDealingType == DocabErrorCase.DocabErrorDealingEnum.Stop)
                                {
                                    abort = true;
                                }
                            }
                        }
                }

            }
            catch (Exception e)
            {
                Logger.Error(e.Message, e);
                // An unexpected exception replaces everything collected so far with one error
                // result; the per-item entries already written to the logs stay there.
                result = new DocabCopyResult(new DocabErrorData(e.Message, "", "", ""));
            }

            return result;
        }

        /// <summary>
        /// Turns local paths into add or upload items by comparing each with its server key; paths
        /// needing no change, the upload root, missing paths and excluded items yield nothing.
        /// </summary>
        private List<TargetObjectData> GetUploadTargetObject(HashSet<string> targets, DocabGetBucketListResult objectList)
        {
            string cabinetName = Config.GetInstance(Config.SystemType.None).CabinetName;
            // The cabinet name is normalised to end in "/", so "cab" and "cab/" both give the key
            // prefix cab/.
            cabinetName = cabinetName.EndsWith("/") ? cabinetName : cabinetName + "/";
            // 比較用
            List<TargetObjectData> allTargetList = new List<TargetObjectData>();

            // Each path from the watcher list or full scan becomes at most one item.
            foreach (var target in targets)
            {
                //アップロード指定フォルダと同一フォルダはスルー
                if (target == setting.BasicItem.UploadPath)
                    continue;

                // The current time is kept for folders; only file dates are compared below.
                var lastModified = DateTime.Now;
                var size = 0L;

                TargetObjectData targetWork = new TargetObjectData();
                targetWork.TargetPath = target;
                // Starts as NoneObject; only a branch below that picks AddObject or UploadObject
                // adds the item to the list.
                targetWork.ActionType = TargetObjectData.UploadActionType.NoneObject;
                targetWork.Size = 0L;
                var uploadFileName = string.Empty;
                //キャビネット内のキーと比較
                //ファイルの場合
                if (targetWork.IsFile())
                {
                    //ファイルシステム外のファイルはスルー
                    if (IsSkipExcludedFile(target) == false)
                        continue;
                    // Local write time and length are what the comparison with the server key
                    // uses.
                    FileInfo fileTmp = new FileInfo(targetWork.TargetPath);
                    lastModified = fileTmp.LastWriteTime;
                    targetWork.Size = fileTmp.Length;
                    size = fileTmp.Length;
                }
                else if (targetWork.IsDirectory())
                {
                    //ファイルシステム外のフォルダはスルー
                    if (IsSkipExcludedDirectory(target) == false)
                        continue;
                }
                else
                {
                    // Neither file nor folder, e.g. a path removed after the watcher saw it; the
                    // delete phase deals with its server key.
                    continue;
                }

                uploadFileName = targetWork.TargetPath.Substring(setting.BasicItem.UploadPath.Length + 1).Replace(@"\", @"/").Trim('/');
                //ファイルパスからバケット内のキー名を作成
                //フォルダの場合は最後に"/"をつける
                var keyName = targetWork.IsFile() ? string.Format("{0}{1}", cabinetName, uploadFileName).TrimStart('/') : string.Format("{0}{1}/", cabinetName, uploadFileName).TrimStart('/');

                // With prefix cab/ the key is cab/docs/a.txt for a file and cab/docs/ for a
                // folder, the trailing slash marking folders; a null lookup means the server has
                // no such key.
                var keyExists = objectList.ListBucketResult.ContentsDataList.Contains(keyName) ? objectList.ListBucketResult.ContentsDataList[keyName].As<ContentsData>() : null;

                //キーが存在しなかった場合はアップロード
                if (keyExists == null) {
                    // A key missing on the server is always added, whether the local item is a
                    // file or a folder.
                    if (targetWork.IsDirectory() || targetWork.IsFile()) {
                        targetWork.ActionType = TargetObjectData.UploadActionType.AddObject;
                        allTargetList.Add(targetWork);
                    }
                }
                else if ((targetWork.IsFile() && keyExists.IsFolder()) || (targetWork.IsDirectory() && keyExists.IsFile()))
                {
                    // Local file against server folder, or the reverse: the kinds differ, so the
                    // item is added instead of compared.
                    targetWork.ActionType = TargetObjectData.UploadActionType.AddObject;
                    targetWork.Size = size;
                    allTargetList.Add(targetWork);
                }
                //キーが存在したが更新日時またはファイルサイズが異なった場合はアップロード
                else if (keyExists.IsFile() && targetWork.IsFile())
                {
                    // The "r" format writes both dates as RFC 1123 strings, which stop at whole
                    // seconds, so 10:15:30.7 locally and 10:15:30.0 on the server match; a size
                    // difference alone still triggers an upload.
                    if ((keyExists.ContentLastModifiedDate.ToString("r") != lastModified.ToString("r") || keyExists.Size != size) && targetWork.IsFile())
                    {
                        targetWork.ActionType = TargetObjectData.UploadActionType.UploadObject;
                        targetWork.Size = size;
                        allTargetList.Add(targetWork);
                    };
                }
                else if (!keyExists.IsFolder() && !keyExists.IsCabinet())
                {
                    // A server key that is none of file, folder or cabinet also gets the local
                    // item added.
                    if (targetWork.IsFile() || targetWork.IsDirectory())
                    {
                        targetWork.ActionType = TargetObjectData.UploadActionType.AddObject;
                        targetWork.Size = size;
                        allTargetList.Add(targetWork);
                    }
                }

            }

            return allTargetList;
        }

        /// <summary>
        /// Lists server keys to delete: each key whose local path is absent from targets, or
        /// present but gone or excluded. The cabinet key is never listed. Sets isLostTargetFolder
        /// and stops early if the upload folder disappears during the walk.
        /// </summary>
        private List<TargetObjectData> GetDeleteTargetObjectList(HashSet<string> targets, DocabGetBucketListResult objectList, ref bool isLostTargetFolder)
        {
            // 比較用
            List<TargetObjectData> allTargetList = new List<TargetObjectData>();
            // Not normalised here: Substring followed by Trim('/') below gives the same relative
            // path with or without a trailing slash.
            string cabinetName = Config.GetInstance(Config.SystemType.None).CabinetName;

            try
            {
                // 削除対象判定
                foreach (ContentsData key in objectList.ListBucketResult.ContentsDataList.Values)
                {
                    //キー名とローカルデータの警戒進捗チェック
                    if (!Directory.Exists(setting.BasicItem.UploadPath))
                    {
                        // The upload folder is rechecked for every key; if it disappears, the keys
                        // found so far are returned with the flag set, and UploadExec aborts
                        // without deleting.
                        isLostTargetFolder = true;
                        return allTargetList;
                    }

                    // The cabinet key itself is never a delete candidate.
                    if (!key.IsCabinet())
                    {
                        bool isDeleteTarget = false;
                        // Key to local path: cabinet cab and key cab/docs/a.txt give /docs/a.txt,
                        // trimmed to docs/a.txt, then docs\a.txt on Windows, which is combined
                        // with UploadPath.
                        var keyName = key.Key.Substring(cabinetName.Length).Trim('/').Replace('/', Path.DirectorySeparatorChar);
                        var path = Path.Combine(setting.BasicItem.UploadPath, keyName);

                        //ローカル上に比較対象パスが存在しない場合は削除対象
                        if (!targets.Contains(path))
                        {
                            // Absent from the local listing, so the local item was removed or
                            // never reached by the scan.
                            isDeleteTarget = true;
                        }
                        else if (key.IsFile())
                        {
                            // Still listed but now missing or excluded (hidden, disallowed name,
                            // too large, unreadable); scans keep excluded paths in the list so
                            // this branch can delete their server copies.
                            if (!File.Exists(path) || !IsSkipExcludedFile(path))
                                isDeleteTarget = true;
                        }
                        else if (key.IsFolder())
                        {
                            // Same rule for folders: a folder that no longer exists or is now
                            // excluded has its server key deleted.
                            if (!Directory.Exists(path) || !IsSkipExcludedDirectory(path))
                                isDeleteTarget = true;
                        }

                        if (isDeleteTarget == true)
                        {
                            // 含まれないキーは削除対象
                            TargetObjectData data = new TargetObjectData();
                            // Delete items carry the server key and size plus the derived local
                            // path used in the history records.
                            data.ActionType = TargetObjectData.UploadActionType.DeletedObject;
                            data.TargetKeyName = key.Key;
                            data.Size = key.Size;
                            data.TargetPath = path;
                            allTargetList.Add(data);
                        }
                    }
                }

                return allTargetList;
            }
            catch (Exception e)
            {
                Logger.Error(e.Message, e);
                // On an exception, null is returned in place of a list.
                return null;
            }
        }

        /// <summary>
        /// 常駐プロセス側の保持する差分情報を取得する
        /// 価場合は、規定範囲以上の場合はアップロードフォルダを返却する。
        /// </summary>
        /// <param name="path">アップロードフォルダのパス</param>
        /// <returns>差分情報</returns>
        private ServiceResult GetUploadTargetList(string path)
        {

            // Starts empty, so a failed full scan below still yields an empty set rather than
            // null.
            HashSet<string> result = new HashSet<string>();
            try
            {
                // 常駐プロセスの保持する差分情報を確認
                var resultTmp = remoteObject.Result();

                // A successful watcher answer holds the paths changed since the watcher last
                // started or reset.
                if (resultTmp.IsSuccess())
                {
                    // 常駐プロセスの保持する差分情報が規定件数内の場合は、Fileパスに変更
                    if (resultTmp.TargetPathes.Count < Config.GetInstance(Config.SystemType.None).UploadTargetDefaultCountLvl2)
                    {
                        // Below UploadTargetDefaultCountLvl2 the watcher's paths are filtered and
                        // returned as a successful result; at or above it the code falls through
                        // to a full scan, so with a limit of 1000 a list of exactly 1000 paths is
                        // rescanned.
                        result = GetTargetPathes(resultTmp.TargetPathes);
                        return new ServiceResult(true, result);
                    }
                    else
                    {
                        // 常駐プロセスの保持する差分情報が規定件数を超える場合はアップロード対象フォルダを返却する
                        Logger.InfoFormat("常駐プロセスから規定の件数[{0}]を超える更新が通知されました。監視内容に問題を含む可能性があるため、すべてのファイルを対象に処理を行います。",
                            Config.GetInstance(Config.SystemType.None).UploadTargetDefaultCountLvl2);
                    }
                }
                else
                {
                    // The watcher has no usable change set, so the whole folder is scanned.
                    Logger.Info("常駐プロセスは初回起動もしくは起動中にリセットされました。すべてのファイルを対象に処理を行います。");
                }
            }
            catch (RemotingException re)
            {
                // The proxy call failed: the proxy is dropped and the watcher executable is
                // started, but this run still goes on with a full scan.
                Logger.Warn("常駐プロセスとの通信に失敗しました。常駐プロセスが起動していない可能性があります。");
                Logger.Warn(re.Message, re);
                // 常駐プロセス起動
                Logger.Info("常駐プロセスの起動を行います");
                remoteObject = null;
                try
                {
                    // 常駐プロセスが落ちた時の処理
                    System.Diagnostics.Process.Start(Config.GetInstance(Config.SystemType.None).DirectoryWatcherExeName);
                    Logger.Info("常駐プロセス起動しました");
                }
                catch (Exception e)
                {
                    Logger.Error(string.Format("常駐プロセスの起動に失敗しました 原因:{0}", e.Message), e);
                }
            }
            catch (Exception e)
            {
                // Any other error also drops the proxy and falls through to the full scan.
                remoteObject = null;
                Logger.Error(e.Message, e);
                // 初回起動時はスルー
            }

            try
            {
                // Every fall-through path reaches this scan with skip logging on; its result comes
                // back with IsSuccess false, which the caller treats as a full listing.
                result = GetAllDirAndFiles(path, true);
            }
            catch (UnauthorizedAccessException ue)
            {
                Logger.Error(ue.Message, ue);
            }
            catch (PathTooLongException pe)
            {
                Logger.Error(pe.Message, pe);
            }
            catch (Exception e)
            {
                Logger.Error(e.Message, e);
            }

            return new ServiceResult(false, result);
        }

        /// <summary>
        /// 差分取得範囲を超えた場合に指定パス以下にある隠しフォルダ以外のすべてのフォルダとファイルを取得する
        /// 対象フォルダが隠しフォルダの場合は隠しフォルダ自身のパス情報を返却する
        /// </summary>
        /// <param name="path">差分情報取得の指定パス</param>
        /// <returns>取得した比較用情報</returns>
        private HashSet<string> GetAllDirAndFiles(string path, bool isOutputLogs = false)
        {
            // Recursively lists a folder for comparison: the folder, its files and all subfolders.
            // Excluded items are still listed, with a skip record when isOutputLogs is true.
            // judgmentPath tracks the item being examined so the catch blocks can name it.
            string judgmentPath = path;
            HashSet<string> result = new HashSet<string>();

            DirectoryInfo d = new DirectoryInfo(path);

            // Checked before existence, so a disallowed folder name is reported as such even when
            // the folder is missing.
            if (Config.GetInstance(Config.SystemType.None).ContainsDisallowFolderNames(d.Name))
            {
                if (isOutputLogs)
                {
                    var errorItem = new DocabOutputErrorItem()
                    {
                        ErrorCode = DocabErrorCase.FileOrFolderIsHidden.ErrorCode,
                        ErrorKey = specifyKey,
                        FilePath = judgmentPath,
                        ErrorMessage = Domain.Properties.Resources.SkipMessageDisallowFolderName,
                    };

                    ErrorLogger.Info(MessengerService.GetErrorLogData(errorItem));
                    OperationLogger.Info(ExecutionHistoryService.GetOperationLogData(errorItem, ExecutionHistoryService.UploadActionEnum.NONE));
                    Logger.WarnFormat(Domain.Properties.Resources.SkipMessageLogFormat, Domain.Properties.Resources.SkipMessageDisallowFolderName, judgmentPath);
                }
                // Only the folder's own path is returned, not its contents, so later checks still
                // see it and treat it as excluded.
                result.Add(d.FullName);
                return result;
            }
            else if (!d.Exists)
            {
                if (isOutputLogs)
                {
                    var errorItem = new DocabOutputErrorItem()
                    {
                        ErrorCode = DocabErrorCase.OutOfDefinitionError.ErrorCode,
                        ErrorKey = specifyKey,
                        FilePath = judgmentPath,
                        ErrorMessage = Domain.Properties.Resources.SkipMessageNotExistsFolder,
                    };

                    ErrorLogger.Info(MessengerService.GetErrorLogData(errorItem));
                    OperationLogger.Info(ExecutionHistoryService.GetOperationLogData(errorItem, ExecutionHistoryService.UploadActionEnum.NONE));
                    Logger.WarnFormat(Domain.Properties.Resources.SkipMessageLogFormat, Domain.Properties.Resources.SkipMessageNotExistsFolder, d.FullName);
                }
                // A missing folder is still listed by its full path, so the caller sees it and can
                // act on it.
                result.Add(d.FullName);
                return result;
            }

            try
            {
                // A hidden folder is listed without descending into it, like a disallowed one.
                if ((d.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
                {
                    if (isOutputLogs)
                    {
                        var errorItem = new DocabOutputErrorItem()
                        {
                            ErrorCode = DocabErrorCase.FileOrFolderIsHidden.ErrorCode,
                            ErrorKey = specifyKey,
                            FilePath = judgmentPath,
                            ErrorMessage = Domain.Properties.Resources.SkipMessageHiddenFolder,
                        };

                        ErrorLogger.Info(MessengerService.GetErrorLogData(errorItem));
                        OperationLogger.Info(ExecutionHistoryService.GetOperationLogData(errorItem, ExecutionHistoryService.UploadActionEnum.NONE));
                        Logger.WarnFormat(Domain.Properties.Resources.SkipMessageLogFormat, Domain.Properties.Resources.SkipMessageHiddenFolder, d.FullName);
                    }
                    result.Add(d.FullName);
                    return result;
                }
                // Files are listed first, then the folder itself, then each subfolder through
                // recursion.
                foreach (FileInfo file in d.GetFiles())
                {
                    judgmentPath = file.FullName;

                    // 許可しないファイルの場合は除外判定
                    if (Config.GetInstance(Config.SystemType.None).ContainsDisallowFolderNames(file.Name))
                    {
                        if (isOutputLogs)
                        {
                            var errorItem = new DocabOutputErrorItem()
                            {
                                ErrorCode = DocabErrorCase.FileOrFolderIsHidden.ErrorCode,
                                ErrorKey = specifyKey,
                                FilePath = judgmentPath,
                                ErrorMessage = Domain.Properties.Resources.SkipMessageDisallowFileName,
                            };

                            ErrorLogger.Info(MessengerService.GetErrorLogData(errorItem));
                            OperationLogger.Info(ExecutionHistoryService.GetOperationLogData(errorItem, ExecutionHistoryService.UploadActionEnum.NONE));
                            Logger.WarnFormat(Domain.Properties.Resources.SkipMessageLogFormat, Domain.Properties.Resources.SkipMessageDisallowFileName, judgmentPath);
                        }
                        // Excluded files are still added; IsSkipExcludedFile filters them later,
                        // which lets the delete phase find their server copies.
                        result.Add(file.FullName);
                        continue;
                    }

                    //サイズ上限超えチェック
                    if (file.Length > Config.GetInstance(Config.SystemType.None).OneFileMaximumCapacity)
                    {
                        if (isOutputLogs)
                        {
                            var errorItem = new DocabOutputErrorItem()
                            {
                                ErrorCode = DocabErrorCase.OutOfDefinitionError.ErrorCode,
                                ErrorKey = specifyKey,
                                FilePath = judgmentPath,
                                ErrorMessage = Domain.Properties.Resources.SkipMessageFileSizeOver,
                            };

                            ErrorLogger.Info(MessengerService.GetErrorLogData(errorItem));
                            OperationLogger.Info(ExecutionHistoryService.GetOperationLogData(errorItem, ExecutionHistoryService.UploadActionEnum.NONE));
                            Logger.WarnFormat(Domain.Properties.Resources.SkipMessageLogFormat, Domain.Properties.Resources.SkipMessageFileSizeOver, file.FullName);
                        }
                        // Files above OneFileMaximumCapacity are kept in the list with a size-over
                        // skip record.
                        result.Add(file.FullName);
                        continue;
                    }

                    //除外対象ファイルのチェック
                    if ((file.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
                    {
                        if (isOutputLogs)
                        {
                            var errorItem = new DocabOutputErrorItem()
                            {
                                ErrorCode = DocabErrorCase.FileOrFolderIsHidden.ErrorCode,
                                ErrorKey = specifyKey,
                                FilePath = judgmentPath,
                                ErrorMessage = Domain.Properties.Resources.SkipMessageHiddenFile,
                            };

                            ErrorLogger.Info(MessengerService.GetErrorLogData(errorItem));
                            OperationLogger.Info(ExecutionHistoryService.GetOperationLogData(errorItem, ExecutionHistoryService.UploadActionEnum.NONE));
                            Logger.WarnFormat(Domain.Properties.Resources.SkipMessageLogFormat, Domain.Properties.Resources.SkipMessageHiddenFile, file.FullName);
                        }
                        // Hidden files are kept in the list with a hidden-file skip record, like
                        // the other exclusions.
                        result.Add(file.FullName);
                        continue;
                    }

                    result.Add(file.FullName);
                }

                // The folder is added after its files, then each subfolder's listing is merged
                // into this set.
                judgmentPath = d.FullName;
                result.Add(d.FullName);
                d.GetDirectories().ForEach(subDir =>
                {
                    GetAllDirAndFiles(subDir.FullName, isOutputLogs).ForEach(x => result.Add(x));
                });
            }
            catch (UnauthorizedAccessException e)
            {
                if (isOutputLogs)
                {
                    Logger.Error(e.Message, e);
                    var errorItem = new DocabOutputErrorItem()
                    {
                        ErrorCode = DocabErrorCase.OutOfDefinitionError.ErrorCode,
                        ErrorKey = specifyKey,
                        FilePath = judgmentPath,
                        ErrorMessage = Domain.Properties.Resources.SkipMessageUnauthorizedAccess,
                    };

                    ErrorLogger.Info(MessengerService.GetErrorLogData(errorItem));
                    OperationLogger.Info(ExecutionHistoryService.GetOperationLogData(errorItem, ExecutionHistoryService.UploadActionEnum.NONE));
                    Logger.WarnFormat(Domain.Properties.Resources.SkipMessageLogFormat, Domain.Properties.Resources.SkipMessageUnauthorizedAccess, judgmentPath);
                }
                // An access error stops this folder's scan at the item being examined; that path
                // is still added and everything gathered before the throw is kept.
                result.Add(judgmentPath);
            }
            catch (PathTooLongException pe)
            {
                if (isOutputLogs)
                {
                    Logger.Error(pe.Message, pe);
                    var errorItem = new DocabOutputErrorItem()
                    {
                        ErrorCode = DocabErrorCase.OutOfDefinitionError.ErrorCode,
                        ErrorKey = specifyKey,
                        FilePath = judgmentPath,
                        ErrorMessage = Domain.Properties.Resources.SkipMessagePathTooLong,
                    };

                    ErrorLogger.Info(MessengerService.GetErrorLogData(errorItem));
                    OperationLogger.Info(ExecutionHistoryService.GetOperationLogData(errorItem, ExecutionHistoryService.UploadActionEnum.NONE));
                    Logger.WarnFormat(Domain.Properties.Resources.SkipMessageLogFormat, Domain.Properties.Resources.SkipMessagePathTooLong, judgmentPath);
                }
                // A too-long path stops this folder's scan the same way; the offending path is
                // still added.
                result.Add(judgmentPath);
            }
            catch (Exception e)
            {
                // Unlike the two handlers above, this one writes the exception to Logger even when
                // isOutputLogs is false.
                Logger.Error(e.Message, e);
                if (isOutputLogs)
                {
                    var errorItem = new DocabOutputErrorItem()
                    {
                        ErrorCode = DocabErrorCase.OutOfDefinitionError.ErrorCode,
                        ErrorKey = specifyKey,
                        FilePath = judgmentPath,
                        ErrorMessage = Domain.Properties.Resources.SkipMessageOtherException,
                    };

                    ErrorLogger.Info(MessengerService.GetErrorLogData(errorItem));
                    OperationLogger.Info(ExecutionHistoryService.GetOperationLogData(errorItem, ExecutionHistoryService.UploadActionEnum.NONE));
                    Logger.WarnFormat(Domain.Properties.Resources.SkipMessageLogFormat, Domain.Properties.Resources.SkipMessageOtherException, judgmentPath);
                }
                result.Add(judgmentPath);
            }

            return result;
        }

        /// <summary>
        /// 常駐プロセスの保持する差分情報にNvosを想定したシステム予約ファイルに関する処理を除外判定付きで取得する
        /// </summary>
        /// <param name="targets">差分情報</param>
        /// <returns></returns>
        private HashSet<string> GetTargetPathes(HashSet<string> targets)
        {
            // Filters the watcher's changed paths with the same exclusion checks as the full scan,
            // logging each skip; excluded, unreadable and nonexistent paths are still returned.
            HashSet<string> result = new HashSet<string>();
            var judgmentPath = string.Empty;
            foreach (var path in targets)
            {
                judgmentPath = path;
                // Both infos are built for each path; whichever exists decides the branch, and a
                // path that is neither is kept as given.
                var file = new FileInfo(path);
                var dir = new DirectoryInfo(path);
                try
                {
                    if (file.Exists)
                    {
                        // Overwritten for each path so the catch blocks name the item being
                        // examined.
                        judgmentPath = file.FullName;
                        //除外ファイルの場合はスルー
                        if (Config.GetInstance(Config.SystemType.None).ContainsDisallowFolderNames(file.Name))
                        {
                            DocabOutputErrorItem errorItem = new DocabOutputErrorItem()
                            {
                                ErrorCode = DocabErrorCase.FileOrFolderIsHidden.ErrorCode,
                                ErrorKey = specifyKey,
                                FilePath = judgmentPath,
                                ErrorMessage = Domain.Properties.Resources.SkipMessageDisallowFileName,
                            };

                            ErrorLogger.Info(MessengerService.GetErrorLogData(errorItem));
                            OperationLogger.Info(ExecutionHistoryService.GetOperationLogData(errorItem, ExecutionHistoryService.UploadActionEnum.NONE));
                            Logger.WarnFormat(Domain.Properties.Resources.SkipMessageLogFormat,Domain.Properties.Resources.SkipMessageDisallowFileName, judgmentPath);
                            result.Add(file.FullName);
                            continue;
                        }

                        //権限チェック
                        try { file.GetAccessControl(); } catch (PlatformNotSupportedException) { } // Mono はACLを持たない

                        //サイズ上限超えチェック
                        if (file.Length > Config.GetInstance(Config.SystemType.None).OneFileMaximumCapacity)
                        {
                            // The size check runs after the access probe, so an exception from the
                            // probe goes to the catch blocks below first.
                            DocabOutputErrorItem errorItem = new DocabOutputErrorItem()
                            {
                                ErrorCode = DocabErrorCase.OutOfDefinitionError.ErrorCode,
                                ErrorKey = specifyKey,
                                FilePath = file.FullName,
                                ErrorMessage = Domain.Properties.Resources.SkipMessageFileSizeOver,
                            };

                            ErrorLogger.Info(MessengerService.GetErrorLogData(errorItem));
                            OperationLogger.Info(ExecutionHistoryService.GetOperationLogData(errorItem, ExecutionHistoryService.UploadActionEnum.NONE));
                            Logger.WarnFormat(Domain.Properties.Resources.SkipMessageLogFormat, Domain.Properties.Resources.SkipMessageFileSizeOver, file.FullName);
                            result.Add(file.FullName);
                            continue;
                        }

                        //除外対象ファイルのチェック
                        if ((file.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
                        {
                            DocabOutputErrorItem errorItem = new DocabOutputErrorItem()
                            {
                                ErrorCode = DocabErrorCase.FileOrFolderIsHidden.ErrorCode,
                                ErrorKey = specifyKey,
                                FilePath = file.FullName,
                                ErrorMessage = Domain.Properties.Resources.SkipMessageHiddenFile,
                            };

                            ErrorLogger.Info(MessengerService.GetErrorLogData(errorItem));
                            OperationLogger.Info(ExecutionHistoryService.GetOperationLogData(errorItem, ExecutionHistoryService.UploadActionEnum.NONE));
                            Logger.WarnFormat(Domain.Properties.Resources.SkipMessageLogFormat, Domain.Properties.Resources.SkipMessageHiddenFile, file.FullName);
                            result.Add(file.FullName);
                            continue;
                        }
                        // A file that passes every check is added by its full path.
                        result.Add(file.FullName);
                    }
                    //フォルダパスの場合
                    else if (dir.Exists)
                    {
                        // Folders get the name, access and hidden checks but no size check.
                        judgmentPath = dir.FullName;
                        //除外フォルダの場合はスルー
                        if (Config.GetInstance(Config.SystemType.None).ContainsDisallowFolderNames(dir.Name))
                        {
                            DocabOutputErrorItem errorItem = new DocabOutputErrorItem()
                            {
                                ErrorCode = DocabErrorCase.FileOrFolderIsHidden.ErrorCode,
                                ErrorKey = specifyKey,
                                FilePath = judgmentPath,
                                ErrorMessage = Domain.Properties.Resources.SkipMessageDisallowFolderName,
                            };

                            ErrorLogger.Info(MessengerService.GetErrorLogData(errorItem));
                            OperationLogger.Info(ExecutionHistoryService.GetOperationLogData(errorItem, ExecutionHistoryService.UploadActionEnum.NONE));
                            Logger.WarnFormat(Domain.Properties.Resources.SkipMessageLogFormat,Domain.Properties.Resources.SkipMessageDisallowFolderName, judgmentPath);
                            result.Add(file.FullName);
                            continue;
                        }

                        //権限チェック
                        try { dir.GetAccessControl(); } catch (PlatformNotSupportedException) { } // Mono はACLを持たない

                        //除外対象フォルダのチェック
                        if ((dir.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
                        {
                            DocabOutputErrorItem errorItem = new DocabOutputErrorItem()
                            {
                                ErrorCode = DocabErrorCase.FileOrFolderIsHidden.ErrorCode,
                                ErrorKey = specifyKey,
                                FilePath = dir.FullName,
                                ErrorMessage = Domain.Properties.Resources.SkipMessageHiddenFolder,
                            };

                            ErrorLogger.Info(MessengerService.GetErrorLogData(errorItem));
                            OperationLogger.Info(ExecutionHistoryService.GetOperationLogData(errorItem, ExecutionHistoryService.UploadActionEnum.NONE));
                            Logger.WarnFormat(Domain.Properties.Resources.SkipMessageLogFormat, Domain.Properties.Resources.SkipMessageHiddenFolder, dir.FullName);
                            result.Add(file.FullName);
                            continue;
                        }
                        // A folder that passes every check is added by its full path.
                        result.Add(dir.FullName);
                    }
                    else
                    {
                        // A path that no longer exists is kept; GetUploadTargetObject later drops
                        // paths that are neither file nor folder.
                        result.Add(path);
                    }

                }
                catch (UnauthorizedAccessException ue)
                {
                    // Access errors write a skip record and still add the path, then move on to
                    // the next path.
                    Logger.Error(ue.Message, ue);
                    Logger.WarnFormat(Domain.Properties.Resources.SkipMessageLogFormat, Domain.Properties.Resources.SkipMessageUnauthorizedAccess, path);
                    DocabOutputErrorItem errorItem = new DocabOutputErrorItem()
                    {
                        ErrorCode = DocabErrorCase.OutOfDefinitionError.ErrorCode,
                        ErrorKey = specifyKey,
                        FilePath = path,
                        ErrorMessage = Domain.Properties.Resources.SkipMessageUnauthorizedAccess,
                    };

                    ErrorLogger.Info(MessengerService.GetErrorLogData(errorItem));
                    OperationLogger.Info(ExecutionHistoryService.GetOperationLogData(errorItem, ExecutionHistoryService.UploadActionEnum.NONE));
                    result.Add(judgmentPath);
                    continue;
                }
                catch (PathTooLongException pe)
                {
                    // A too-long path is logged and kept in the same way as an access error.
                    Logger.Error(pe.Message, pe);
                    Logger.WarnFormat(Domain.Properties.Resources.SkipMessageLogFormat, Domain.Properties.Resources.SkipMessagePathTooLong, path);
                    DocabOutputErrorItem errorItem = new DocabOutputErrorItem()
                    {
                        ErrorCode = DocabErrorCase.OutOfDefinitionError.ErrorCode,
                        ErrorKey = specifyKey,
                        FilePath = path,
                        ErrorMessage = Domain.Properties.Resources.SkipMessagePathTooLong,
                    };

                    ErrorLogger.Info(MessengerService.GetErrorLogData(errorItem));
                    OperationLogger.Info(ExecutionHistoryService.GetOperationLogData(errorItem, ExecutionHistoryService.UploadActionEnum.NONE));
                    result.Add(judgmentPath);
                    continue;
                }
                catch (Exception e)
                {
                    // Other errors are written only to Logger, with no error or history record,
                    // and the path is kept.
                    Logger.Error(e.Message, e);
                    result.Add(judgmentPath);
                    continue;
                }
            }

            return result;
        }

        /// <summary>
        /// Logs the notice request's outcome: a failure goes to ErrorLogger and as an ERROR history
        /// line, while success writes the notices to ErrorLogger only when there are any.
        /// </summary>
        private void OutputNoticeLogs(DocabGetNoticeResult notice)
        {
            if (!notice.IsSuccess)
            {
                var errorItem = new DocabOutputErrorItem()
                {
                    ErrorCode = notice.ErrorData.ErrorCase.ErrorCode,
                    ErrorKey = specifyKey,
                    FilePath = string.Empty,
                    ErrorMessage = notice.ErrorData.ErrorMessage,
                };

                ErrorLogger.Info(MessengerService.GetErrorLogData(errorItem));

                // The history entry has no paths or size because a notice failure belongs to no
                // item.
                var history = new DocabCopyActionResult(new DocabErrorData(notice.ErrorData.ErrorMessage, "", "", ""))
                {
                    InfoMessage = ExecutionHistoryService.InfoLevelEnum.ERROR,
                    ActionType = ExecutionHistoryService.UploadActionEnum.NONE,
                    SrcPath = string.Empty,
                    DestPath = string.Empty,
                    Size = 0,
                };

                OperationLogger.Info(ExecutionHistoryService.GetOperationLogData(history));
            }
            else
            {
                // With an empty notice list nothing is written.
                if (notice.NoticeDatas.IsNotEmpty())
                {
                    ErrorLogger.Info(MessengerService.GetNoticeLogData(specifyKey, notice));
                }
            }
        }

        /// <summary>
        /// オフラインチェック
        /// </summary>
        /// <returns></returns>
        private bool ChkWhetherOnlineMachine(bool isRunningChk, string path = "", ExecutionHistoryService.UploadActionEnum type = ExecutionHistoryService.UploadActionEnum.NONE)
        {
            // Asks wininet for the connection state; on failure it writes an error record tagged
            // with the given path and action, so mid-run offline errors attach to the item being
            // processed.
            int flags;
            bool isOnline = true;
            // A false return means no connection.
            if (!InternetGetConnectedState(out flags, 0))
            {
                isOnline = false;
            }
            else if ((flags & InternetConnectionOffline) == InternetConnectionOffline)
            {
                // Connected but in offline mode: flags 0x22 gives 0x22 & 0x20 = 0x20, so it counts
                // as offline.
                isOnline = false;
            }
            if (!isOnline)
            {
                // isRunningChk selects RunningOfflineError for checks made during the run and
                // OfflineError for the first check.
                var errorItem = new DocabOutputErrorItem()
                {
                    ErrorCode = isRunningChk ? DocabErrorCase.RunningOfflineError.ErrorCode : DocabErrorCase.OfflineError.ErrorCode,
                    ErrorKey = specifyKey,
                    FilePath = path,
                    ErrorMessage = Domain.Properties.Resources.OfflineErrorMessage,
                };

                ErrorLogger.Info(MessengerService.GetErrorLogData(errorItem));
                OperationLogger.Info(ExecutionHistoryService.GetOperationLogData(errorItem, type));
            }

            return isOnline;
        }

        /// <summary>
        /// アップロード元のディレクトリが存在するか
        /// </summary>
        /// <returns></returns>
        private bool ChkExistsUploadDirectory()
        {
            // Validates the upload root in order: disallowed name, existence, hidden attribute.
            // The first failure writes one record and stops; the hidden check comes after
            // existence because it reads the folder's attributes.
            DirectoryInfo uploadSourceDir = new DirectoryInfo(setting.BasicItem.UploadPath);

            // １．禁止したフォルダ名になっている場合は中断
            if (Config.GetInstance(Config.SystemType.None).ContainsDisallowFolderNames(uploadSourceDir.Name))
            {
                // A disallowed root name is recorded as OutOfDefinitionError, while the same name
                // on an inner folder uses FileOrFolderIsHidden.
                var errorItem = new DocabOutputErrorItem()
                {
                    ErrorCode = DocabErrorCase.OutOfDefinitionError.ErrorCode,
                    ErrorKey = specifyKey,
                    FilePath = setting.BasicItem.UploadPath,
                    ErrorMessage = Domain.Properties.Resources.SkipMessageDisallowFolderName,
                };

                ErrorLogger.Info(MessengerService.GetErrorLogData(errorItem));
                OperationLogger.Info(ExecutionHistoryService.GetOperationLogData(errorItem, ExecutionHistoryService.UploadActionEnum.NONE));
                Logger.InfoFormat("アップロード元となるフォルダが登録できないフォルダのため、、アップロード処理は中止されます。Path:{0}", setting.BasicItem.UploadPath);
                return false;
            }


            // １．ディレクトリが存在しない場合は中断
            if (!uploadSourceDir.Exists)
            {
                // A missing root ends the run before any watcher or server call.
                var errorItem = new DocabOutputErrorItem()
                {
                    ErrorCode = DocabErrorCase.OutOfDefinitionError.ErrorCode,
                    ErrorKey = specifyKey,
                    FilePath = setting.BasicItem.UploadPath,
                    ErrorMessage = Domain.Properties.Resources.AbortMessageNotExistsFolder,
                };

                ErrorLogger.Info(MessengerService.GetErrorLogData(errorItem));
                OperationLogger.Info(ExecutionHistoryService.GetOperationLogData(errorItem, ExecutionHistoryService.UploadActionEnum.NONE));
                Logger.InfoFormat("アップロード元となるフォルダが存在しないため、アップロード処理は中止されます。Path:{0}", setting.BasicItem.UploadPath);
                return false;
            }


            // 4.隠しフォルダの場合は中断
            if ((uploadSourceDir.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
            {
                // A hidden root is rejected even though it exists; nothing under it would be
                // uploaded.
                var errorItem = new DocabOutputErrorItem()
                {
                    ErrorCode = DocabErrorCase.FileOrFolderIsHidden.ErrorCode,
                    ErrorKey = specifyKey,
                    FilePath = setting.BasicItem.UploadPath,
                    ErrorMessage = Domain.Properties.Resources.AbortMessageHiddenFolder,
                };

                ErrorLogger.Info(MessengerService.GetErrorLogData(errorItem));
                OperationLogger.Info(ExecutionHistoryService.GetOperationLogData(errorItem, ExecutionHistoryService.UploadActionEnum.NONE));
                Logger.InfoFormat("アップロード元となるフォルダが隠しフォルダのため、アップロード処理は中止されます。Path:{0}", setting.BasicItem.UploadPath);
                return false;
            }

            return true;
        }

        /// <summary>
        /// キャビネットのバケットデータを取得する
        /// </summary>
        /// <param name="target"></param>
        /// <returns></returns>
        private DocabGetBucketResult GetBucketData(DocabOperator target)
        {
            // Fetches the cabinet's bucket; on failure it logs the error and stores it in
            // uploadResult, which Upload() then returns.
            var result = target.GetBucketData(setting);

            if (!result.IsSuccess)
            {
                var errorItem = new DocabOutputErrorItem()
                {
                    ErrorCode = result.ErrorData.ErrorCase.ErrorCode,
                    ErrorKey = specifyKey,
                    FilePath = string.Empty,
                    ErrorMessage = result.ErrorData.ErrorMessage,
                };

                ErrorLogger.Info(MessengerService.GetErrorLogData(errorItem));
                // Set between the two log writes so Upload() reports the bucket error instead of
                // an empty result.
                uploadResult = new DocabCopyResult(result.ErrorData);
                OperationLogger.Info(ExecutionHistoryService.GetOperationLogData(errorItem, ExecutionHistoryService.UploadActionEnum.NONE));
            }

            return result;
        }

        /// <summary>
        /// Deletes one server key unless cancellation was requested, then records the outcome in
        /// the history log, and also in the error log on failure.
        /// </summary>
        private DocabCopyActionResult DeleteObject(Func<bool> isCanceled, TargetObjectData data, DocabOperator target, string bucketName)
        {
            waiting.ChangeLabel("プライベートキャビネットのごみ箱へ移動しています。", data.GetFileOrDirName(), data.TargetKeyName);

            DocabCopyActionResult result = null;
            if (isCanceled() == true)
            {
                // A cancel makes no server call; the result is built with the false constructor
                // and marked cancelled.
                result = new DocabCopyActionResult(false);
                Logger.Debug("削除処理実行中に処理がキャンセルされました。");
                result.IsCancel = true;
            }
            else
            {
                result = target.DeleteObject(setting, bucketName, data.TargetKeyName);
            }

            // DestPath is set to the key before SettingSrcPath4Delete runs with the upload path
            // and cabinet name, then replaced: empty for folders, the key for files.
            result.DestPath = data.TargetKeyName;
            result.SettingSrcPath4Delete(setting.BasicItem.UploadPath, Config.GetInstance(Config.SystemType.None).CabinetName);
            result.DestPath = data.IsFolder() ? string.Empty : data.TargetKeyName;
            result.Size = data.Size;
            result.ActionType = ExecutionHistoryService.UploadActionEnum.DELETE;

            // Every delete attempt, cancelled or not, gets a history line.
            OperationLogger.Info(ExecutionHistoryService.GetOperationLogData(result));

            if (!result.IsSuccess)
            {
                var errorItem = new DocabOutputErrorItem()
                {
                    ErrorCode = result.ErrorData.ErrorCase.ErrorCode,
                    ErrorKey = specifyKey,
                    FilePath = result.SrcPath,
                    ErrorMessage = result.ErrorData.ErrorMessage,
                };

                ErrorLogger.Info(MessengerService.GetErrorLogData(errorItem));
            }

            return result;
        }

        /// <summary>
        /// Creates a folder object under keyName unless cancelled; the history records the local
        /// path and an empty destination.
        /// </summary>
        private DocabCopyActionResult DirectoryUpload(Func<bool> isCanceled, TargetObjectData data, DocabOperator target, string bucketName, string keyName)
        {
            DocabCopyActionResult result = null;
            if (isCanceled() == true)
            {
                // キャンセル処理
                result = new DocabCopyActionResult(false);
                Logger.Debug("アップロード処理実行中に処理がキャンセルされました。");
                result.IsCancel = true;
            }
            else
            {
                // The server call receives both the key and the local folder path.
                result = target.PutDirectoryObject(setting, bucketName, keyName, data.TargetPath);
            }

            result.DestPath = string.Empty;
            result.SrcPath = data.TargetPath;
            result.Size = data.Size;
            // Items reaching here are AddObject or UploadObject, so ADD is recorded.
            result.ActionType = (data.ActionType == TargetObjectData.UploadActionType.NoneObject) ? ExecutionHistoryService.UploadActionEnum.NONE : ExecutionHistoryService.UploadActionEnum.ADD;
            // On failure the error's GUID is kept in Id; successful results get an empty Id.
            result.Id = (result.IsSuccess) ? string.Empty : result.ErrorData.GUID;

            OperationLogger.Info(ExecutionHistoryService.GetOperationLogData(result));

            if (!result.IsSuccess)
            {
                var errorItem = new DocabOutputErrorItem()
                {
                    ErrorCode = result.ErrorData.ErrorCase.ErrorCode,
                    ErrorKey = specifyKey,
                    FilePath = result.SrcPath,
                    ErrorMessage = result.ErrorData.ErrorMessage,
                };

                ErrorLogger.Info(MessengerService.GetErrorLogData(errorItem));
            }

            return result;
        }

        /// <summary>
        /// Uploads one file under keyName unless cancelled; the history records both the local path
        /// and the key.
        /// </summary>
        private DocabCopyActionResult FileUpload(Func<bool> isCanceled, TargetObjectData data, DocabOperator target, string bucketName, string keyName)
        {
            DocabCopyActionResult  result = null;
            if (isCanceled() == true)
            {
                // キャンセル処理
                result = new DocabCopyActionResult(false);
                Logger.Debug("アップロード処理実行中に処理がキャンセルされました。");
                result.IsCancel = true;
            }
            else
            {
                // isCanceled is also handed to PutFileObject.
                result = target.PutFileObject(setting, bucketName, keyName, data.TargetPath, isCanceled);
            }

            result.DestPath = keyName;
            result.SrcPath = data.TargetPath;
            result.Size = data.Size;
            result.ActionType = (data.ActionType == TargetObjectData.UploadActionType.NoneObject) ? ExecutionHistoryService.UploadActionEnum.NONE : ExecutionHistoryService.UploadActionEnum.ADD;
            result.Id = (result.IsSuccess) ? string.Empty : result.ErrorData.GUID;

            OperationLogger.Info(ExecutionHistoryService.GetOperationLogData(result));

            if (!result.IsSuccess)
            {
                var errorItem = new DocabOutputErrorItem()
                {
                    ErrorCode = result.ErrorData.ErrorCase.ErrorCode,
                    ErrorKey = specifyKey,
                    FilePath = result.SrcPath,
                    ErrorMessage = result.ErrorData.ErrorMessage,
                };

                ErrorLogger.Info(MessengerService.GetErrorLogData(errorItem));
            }

            return result;            
        }

        /// <summary>
        /// Returns true when the file may be uploaded: it exists, its name is allowed, it is not
        /// hidden, it is within OneFileMaximumCapacity, and its ACL can be read or ACLs are
        /// unsupported. Any exception counts as excluded.
        /// </summary>
        private bool IsSkipExcludedFile(string path)
        {
            try
            {
                var file = new FileInfo(path);
                if (!file.Exists)
                {
                    return false;
                }

                if (Config.GetInstance(Config.SystemType.None).ContainsDisallowFolderNames(file.Name))
                {
                    return false;
                }

                if ((file.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
                {
                    return false;
                }

                //サイズ上限超えチェック
                if (file.Length > Config.GetInstance(Config.SystemType.None).OneFileMaximumCapacity)
                {
                    return false;
                }

                //権限チェック
                try { file.GetAccessControl(); } catch (PlatformNotSupportedException) { } // Mono はACLを持たない
                // Reached only after every check passed and the access probe did not throw.
                return true;
            }
            catch (UnauthorizedAccessException ue)
            {
                Logger.Error(ue.Message, ue);
                return false;
            }
            catch (PathTooLongException pe)
            {
                Logger.Error(pe.Message, pe);
                return false;
            }
            catch (Exception e)
            {
                Logger.Error(e.Message, e);
                return false;
            }
        }

        /// <summary>
        /// Same rule as IsSkipExcludedFile for folders, without the size check: true only for an
        /// existing, allowed, visible and readable folder.
        /// </summary>
        private bool IsSkipExcludedDirectory(string path)
        {
            try
            {
                var dir = new DirectoryInfo(path);
                if (!dir.Exists)
                {
                    return false;
                }

                if (Config.GetInstance(Config.SystemType.None).ContainsDisallowFolderNames(dir.Name))
                {
                    return false;
                }

                if ((dir.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
                {
                    return false;
                }

                //権限チェック
                try { dir.GetAccessControl(); } catch (PlatformNotSupportedException) { } // Mono はACLを持たない
                // Reached only when the folder exists, is allowed and visible, and the access
                // probe did not throw.
                return true;
            }
            catch (UnauthorizedAccessException ue)
            {
                Logger.Error(ue.Message, ue);
                return false;
            }
            catch (PathTooLongException pe)
            {
                Logger.Error(pe.Message, pe);
                return false;
            }
            catch (Exception e)
            {
                Logger.Error(e.Message, e);
                return false;
            }
        }
    }
}
