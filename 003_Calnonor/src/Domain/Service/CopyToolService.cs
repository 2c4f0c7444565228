/*
 * Copies files between a local folder and a cloud cabinet, in either direction, from a command
 * line. SettingArgs turns the arguments into a ConfigSettingItem, and AccountValidate and
 * DocabFolderValidate check it. Execute then runs Upload or Download on a thread-pool task while a
 * StatusFrm shows progress and offers cancel. A run fetches the bucket and a snapshot of its
 * objects and, with /PURGE or /MIR, deletes items the other side no longer has; it then copies
 * items found to differ by size, timestamp or MD5 against the object Etag. The fields copyResult,
 * executeSummary, exitFlg, waiting and bucketInfo are shared by all steps, and successful copies
 * store size, date and hash in SQLite so later runs can skip rehashing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Calnonor.Domain.Forms;
using Calnonor.Domain.Models.Configuration;
using Calnonor.Domain.Models.Docab;
using Calnonor.Domain.Models.Settings;
using Calnonor.Domain.Models.Sqlite;
using Calnonor.Domain.Properties;
using Calnonor.Domain.Repositories.Copy;
using Calnonor.Domain.Repositories.Net;
using Calnonor.Validation;
using log4net;
using Microsoft.VisualBasic.FileIO;

namespace Calnonor.Domain.Service
{
    /// <summary>
    /// Calnonorコピーツールのサービス
    /// </summary>
    public class CopyToolService
    {
        /// <summary>
        /// ロガー
        /// </summary>
        static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// オペレーションログ
        /// </summary>
        static readonly ILog OperationLogger = LogManager.GetLogger("OperationLogger");

        /// <summary>
        /// 第1引数インデックス
        /// </summary>
        private const int FirstIndex = 0;

        /// <summary>
        /// 第2引数インデックス
        /// </summary>
        private const int SecondIndex = 1;

        /// <summary>
        /// 第3引数インデックス
        /// </summary>
        private const int ThirdIndex = 2;

        /// <summary>
        /// どこでもキャビネット判断キーワード
        /// </summary>
        private const string DocabKeyWord = "DOCAB:";

        /// <summary>
        /// コピー結果情報
        /// </summary>
        DocabCopyResult copyResult = new DocabCopyResult();

        /// <summary>
        /// コピー結果情報
        /// </summary>
        CopySummary executeSummary = new CopySummary();

        /// <summary>
        /// SQlite Service
        /// </summary>
        SqliteService sqliteService = new SqliteService();

        /// <summary>
        /// コピーリポジトリデータ
        /// </summary>
        CopyRepository copyRepository;

        /// <summary>
        /// キャンセルフラグ
        /// </summary>
        private bool exitFlg;

        /// <summary>
        /// 待機表示
        /// </summary>
        StatusFrm waiting;

        /// <summary>
        /// バケット情報
        /// </summary>
        DocabGetBucketResult bucketInfo;

        /// <summary>
        /// インターネット接続状態取得
        /// </summary>
        [DllImport("wininet.dll", EntryPoint = "InternetGetConnectedState")]
        private static extern bool InternetGetConnectedState(out int flags, int reserved);

        /// <summary>
        /// オフライン判断
        /// </summary>
        private const long InternetConnectionOffline = 0x20L;

        #region Publicメソッド

        /// <summary>
        /// コマンド引数を設定
        /// </summary>
        /// <returns>メッセージ一覧</returns>
        public ConfigSettingItem SettingArgs(string[] args)
        {
            // Parses the raw command line in a fixed order. An empty list is rejected and /?
            // prints help and returns null. /USER: or /JOB: must be present, and the global /API:,
            // /WAIT: and /DIAG switches are applied to Config. Then either the job-file parser or
            // the full switch parser runs. Callers must treat null as help mode and stop there.
            // Every rejection is an ArgumentException carrying a resource message.
            var result = new ConfigSettingItem();

            var argsList = args.ToList();
            // Zero arguments is an error rather than a help request, so the /? case always has at
            // least one element to inspect.
            if (argsList.Count == 0)
            {
                throw new ArgumentException(Resources.ParametersFraud);
            }

            // Any argument starting with /? triggers help, but ShowHelp requires it to be the
            // first and only argument, so "/? /USER:x" throws instead of printing help.
            if (argsList.Exists(x => x.ToUpper().StartsWith("/?")))
            {
                ShowHelp(argsList);

                // ヘルプモードとしてNullを返却
                return null;
            }

            // Only the presence of /USER: or /JOB: is checked here; the source and destination
            // pairing is checked later by SettingBasicParams or SettingJobParams.
            if (!ChkBasicParam(argsList))
            {
                throw new ArgumentException(Resources.ParametersFraudOfRequiredBasic);
            }

            // システム専用オリジナルパラメータを設定
            SettingOriginalParams(argsList, ref result);

            // ジョブファイル指定の場合
            if (argsList.Exists(x => x.ToUpper().StartsWith("/JOB:")))
            {
                // With a job file, SettingJobParams replaces result with the item read from the
                // XML and runs Validate4CommandTool itself. Returning here skips SettingParams and
                // the validation below.
                SettingJobParams(argsList, ref result);
                return result;
            }

            // 各引数セッティング
            SettingParams(argsList, ref result);

            // Validate4CommandTool yields an empty string when the item is acceptable; any other
            // text becomes the exception message.
            var resultMessage = result.Validate4CommandTool();
            if (resultMessage.IsNotEmpty())
            {
                throw new ArgumentException(resultMessage);
            }

            return result;
        }

        /// <summary>
        /// アカウント情報チェック
        /// </summary>
        /// <returns>メッセージ一覧</returns>
        public void AccountValidate(ConfigSettingItem settingItem)
        {
            // AccountValidator receives bucketInfo by ref, so a successful check may leave bucket
            // data in the field. GetBucketData reuses a non-null bucketInfo during Execute instead
            // of calling the server again.
            var resultMessage = string.Empty;
            if (!AccountValidator.Validate(settingItem, string.Empty, ref resultMessage, ref bucketInfo))
            {
                throw new ArgumentException(resultMessage);
            }
        }

        /// <summary>
        /// どこキャビフォルダ情報チェック
        /// </summary>
        /// <returns>メッセージ一覧</returns>
        public void DocabFolderValidate(ConfigSettingItem settingItem)
        {
            // The cabinet side is the destination for uploads and the source for downloads, so the
            // folder to look up on the server is chosen from IsUplodad.
            var drivePath = (settingItem.SettingBasicItem.IsUplodad)
                                ? settingItem.SettingBasicItem.DestinationPath
                                : settingItem.SettingBasicItem.SourcePath;
            // Like AccountValidate, this passes bucketInfo by ref, so validation and the later
            // copy can share one bucket lookup. An empty message lets the run continue.
            var resultMessage = ExistsDocabiFolderValiator.Validate(settingItem, drivePath, ref bucketInfo);
            if (resultMessage.IsNotEmpty())
            {
                throw new ArgumentException(resultMessage);
            }
        }

        /// <summary>
        /// 実行処理(コピー)
        /// </summary>
        /// <param name="copyRepository">コピーリポジトリ</param>
        /// <returns>結果</returns>
        public bool Execute(CopyRepository copyRepository)
        {
            // The summary starts before any work so that the finally block can stop it and print
            // the totals even when Upload or Download throws.
            executeSummary.Start();
            // DeleteFileData runs inside the try, so a SQLite failure is logged and reported as
            // false instead of escaping Execute.
            try
            {
                // ログ削除は実行前に実施
                this.sqliteService.DeleteFileData();

                // The repository is kept in a field because every helper below reads paths,
                // settings and the copy type from it. It must be set before Upload or Download
                // start.
                this.copyRepository = copyRepository;
                // IsUpload picks the direction. Both paths return copyResult, and its IsSuccess
                // becomes the result of Execute.
                var result = this.copyRepository.IsUpload() ?
                    Upload() :
                    Download();
                return result.IsSuccess;
            }
            catch (Exception ex)
            {
                // Any exception reaching this point is logged and turns into false; the finally
                // block still writes the summary.
                Logger.Error(ex.Message, ex);
                return false;
            }
            finally
            {
                // 集計データの出力
                executeSummary.Stop();
                // Writes the upload or download totals from the counters filled by the copy and
                // delete loops.
                OutputSummaly();
            }
        }

        /// <summary>
        /// アップロード処理
        /// </summary>
        public DocabCopyResult Upload()
        {
            try
            {
                // Assigning the new form to the waiting field lets the worker task and helpers
                // such as OutputMessage update the same form. The using block disposes it only
                // after the worker and the close step have finished.
                using (waiting = new StatusFrm(string.Format("{0}処理", this.copyRepository.CopyType()), this.copyRepository.CopyType()))
                {
                    // The worker reads waiting.Canceled through this delegate. A cancel from the
                    // form therefore takes effect only at the checks inside UploadExec and its
                    // helpers.
                    var tsk = UploadDirectoryListSetTask(() => waiting.Canceled);
                    // The continuation runs when the worker ends, whether it succeeded or not, and
                    // closes the form so that a pending ShowDialog returns.
                    var closing = tsk.ContinueWith(t =>
                    {
                        waiting.CloseSafely(this.copyRepository.CopyType());
                    });

                    waiting.ChangeLabel(string.Format("{0}処理を実行します。", copyRepository.CopyType()));
                    // IsShowWaitingFrm is set true by /DIAG. When it is off, no dialog appears and
                    // this thread goes straight to waiting on the task result.
                    if (Config.GetInstance(Config.SystemType.None).IsShowWaitingFrm)
                    {
                        waiting.ShowDialog();
                    }

                    // Blocks until the worker ends. The worker catches its own exceptions and
                    // returns false, so reading Result does not rethrow them.
                    var result = tsk.Result;
                    closing.Wait(); // 閉じる処理 (CloseSafely) が終わってから破棄する
                }

                // copyResult is replaced or filled by UploadExec on the worker thread. Because the
                // task was awaited above, those writes are complete when it is returned here.
                return copyResult;
            }
            catch (Exception ex)
            {
                // Failures in creating, labelling or showing the form end here and become a failed
                // result with the exception message.
                Logger.Error(ex.Message, ex);
                return new DocabCopyResult(new DocabErrorData(ex.Message));
            }
        }

        /// <summary>
        /// ファイルリストの反映タスクを設定
        /// </summary>
        /// <returns>結果</returns>
        public Task<bool> UploadDirectoryListSetTask(Func<bool> isCanceled)
        {
            // 処理を実行
            return Task.Factory.StartNew(() =>
            {
                // Runs UploadExec on a thread-pool task. The try keeps exceptions inside the task,
                // so the waiting caller gets false instead of an AggregateException.
                try
                {
                    UploadExec(isCanceled);
                    // Reports the final success state to the form before the continuation closes
                    // it.
                    waiting.IsSuccess(copyResult.IsSuccess);
                    return copyResult.IsSuccess;
                }
                catch (Exception tskEx)
                {
                    Logger.Error(tskEx.Message, tskEx);
                    return false;
                }
            });
        }

        /// <summary>
        /// ダウンロード処理
        /// </summary>
        public DocabCopyResult Download()
        {
            try
            {
                // Same structure as Upload: the waiting field is shared with the worker, the
                // continuation closes the form, and the form is disposed only after closing.Wait
                // confirms that CloseSafely has run.
                using (waiting = new StatusFrm(string.Format("{0}処理", this.copyRepository.CopyType()), this.copyRepository.CopyType()))
                {
                    var tsk = DownloadDirectoryListSetTask(() => waiting.Canceled);
                    var closing = tsk.ContinueWith(t =>
                    {
                        waiting.CloseSafely(this.copyRepository.CopyType());
                    });
                    waiting.ChangeLabel(string.Format("{0}処理を実行します。", this.copyRepository.CopyType()));
                    if (Config.GetInstance(Config.SystemType.None).IsShowWaitingFrm)
                    {
                        waiting.ShowDialog();
                    }

                    var result = tsk.Result;
                    closing.Wait(); // 閉じる処理 (CloseSafely) が終わってから破棄する
                }

                return copyResult;
            }
            catch (Exception ex)
            {
                // Form-level failures for downloads become a failed result carrying the exception
                // message.
                Logger.Error(ex.Message, ex);
                return new DocabCopyResult(new DocabErrorData(ex.Message));
            }
        }

        /// <summary>
        /// ファイルリストの反映タスクを設定
        /// </summary>
        /// <returns>結果</returns>
        public Task<bool> DownloadDirectoryListSetTask(Func<bool> isCanceled)
        {
            // 処理を実行
            return Task.Factory.StartNew(() =>
            {
                // Download counterpart of the upload task. DownloadExec sets copyResult, and the
                // task returns its IsSuccess, or false when an exception escapes.
                try
                {
                    DownloadExec(isCanceled);
                    waiting.IsSuccess(copyResult.IsSuccess);
                    return copyResult.IsSuccess;
                }
                catch (Exception tskEx)
                {
                    Logger.Error(tskEx.Message, tskEx);
                    return false;
                }
            });
        }

        #region Private

        /// <summary>
        /// アップロード前チェック
        /// </summary>
        /// <returns>結果</returns>
        private bool PreCheckForUpload()
        {
            // The connection is checked before the local folder. ChkWhetherOnlineMachine stores
            // its own error in copyResult, so only the folder failure needs a result built here.
            if (!ChkWhetherOnlineMachine())
            {
                return false;
            }

            // ローカルの対象フォルダの存在チェック
            var message = string.Empty;
            // On failure ChkExistsUploadDirectory fills message with the reason: a disallowed
            // name, a missing folder or a hidden folder.
            if (!ChkExistsUploadDirectory(ref message))
            {
                copyResult = new DocabCopyResult(new DocabErrorData(message));
                return false;
            }

            return true;
        }

        /// <summary>
        /// メッセージ表示
        /// </summary>
        /// <param name="msg">メッセージ</param>
        private void OutputMessage(string msg)
        {
            // Sends the same text to the console and to the status form label. The waiting field
            // must already be assigned, which Upload and Download do before the worker starts.
            Console.WriteLine(msg);
            this.waiting.ChangeLabel(msg);
        }

        /// <summary>
        /// アップロード対象のローカルパスを取得
        /// </summary>
        /// <param name="targetList">ローカルパスリスト</param>
        /// <returns>結果(0件の場合はfalse)</returns>
        private bool GetUploadLocalTarget(ref HashSet<string> targetList)
        {
            // 対象のローカルパスリストを取得
            targetList = this.copyRepository.GetUploadTargetPathList();
            // An empty scan ends the run. copyResult is reset to a new result built without error
            // data, and the console and label message is the only explanation given.
            if (targetList.Count() == 0)
            {
                OutputMessage(string.Format("{0}対象データが存在しないため、処理を中止します。", this.copyRepository.CopyType()));
                copyResult = new DocabCopyResult();
                return false;
            }

            // 以下制限値を超えた場合にエラー通知
            if (targetList.Count() >= Config.GetInstance(Config.SystemType.None).UploadLimit)
            {
                // The test is >=, so a count equal to UploadLimit is already rejected. With a
                // limit of 1000, 999 paths proceed and 1000 stop the run.
                OutputMessage(string.Format("{0}可能な値を超えています。", this.copyRepository.CopyType()));
                copyResult = new DocabCopyResult();
                return false;
            }

            return true;
        }

        /// <summary>
        /// アップロード処理
        /// </summary>
        private void UploadExec(Func<bool> isCanceled)
        {
            // アップロード前チェック
            if (!PreCheckForUpload())
            {
                // PreCheckForUpload has already stored the failure in copyResult, so returning
                // leaves that error as the outcome of the run.
                return;
            }

            OutputMessage(string.Format("{0}対象データの情報を取得しています。", this.copyRepository.CopyType()));

            // 対象のローカルパスリストを取得
            HashSet<string> targetList = null;
            // GetUploadLocalTarget sets copyResult itself when the list is empty or too large.
            if (!GetUploadLocalTarget(ref targetList))
            {
                return;
            }

            try
            {
                // Steps run in a fixed order: bucket, server object list, delete list, folder
                // check, deletions, then uploads. Each failure stores its error in copyResult and
                // returns, so no later step runs on partial data.
                var target = DocabOperator.GetInstance();
                // GetBucketData reuses bucketInfo when validation has already fetched it.
                var bucket = GetBucketData(target);
                if (!bucket.IsSuccess)
                {
                    this.copyResult = new DocabCopyResult(bucket.ErrorData);
                    return;
                }

                // objectList is a keyed snapshot of the cabinet contents taken once. All delete
                // and upload decisions in this run are made against it, not against the live
                // server state.
                var objectList = this.copyRepository.GetBucketListTargetDatas(target, bucket.BucketData.Name);
                if (!objectList.IsSuccess)
                {
                    this.copyResult = new DocabCopyResult(objectList.ErrorData);
                    return;
                }

                // Cancel is checked between the expensive lookups. IsCanceled flags copyResult as
                // canceled and writes the operation log before returning true.
                if (IsCanceled(isCanceled, string.Format("{0}対象情報の取得中に処理がキャンセルされました。", this.copyRepository.CopyType())))
                {
                    return;
                }

                // 削除対象リストの作成
                var isNotExistsFolder = false;
                // The repository compares the local paths with the snapshot and sets
                // isNotExistsFolder when the target cabinet folder itself is absent.
                var deleteTargetList = this.copyRepository.GetDeleteTargetObjectList(targetList, objectList, ref isNotExistsFolder);

                if (IsCanceled(isCanceled, "削除対象情報の取得中に処理がキャンセルされました。"))
                {
                    return;
                }

                // どこキャビのフォルダの存在チェック
                if (isNotExistsFolder)
                {
                    // A missing cabinet folder aborts the run before anything is deleted or
                    // uploaded, and the skip is logged against the configured upload path.
                    OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.AbortMessageNotExistsFolder, this.copyRepository.ConfigSettingItem().SettingBasicItem.UploadPath));
                    copyResult = new DocabCopyResult(new DocabErrorData(Resources.AbortMessageNotExistsFolder));
                    return;
                }

                // copyResult is reset only after every check has passed, so DeleteObject and
                // UploadObjects collect their per-item results into an empty list.
                copyResult = new DocabCopyResult();

                // 削除処理
                if (!DeleteObject(isCanceled, deleteTargetList, targetList, objectList, target, bucket.BucketData.Name))
                {
                    return;
                }

                // The progress maximum is set again for the upload phase, because DeleteObject
                // used it for the deletion count.
                this.waiting.SetMaxTargetCount(targetList.Count());

                // ファイルアップロード
                if (!UploadObjects(isCanceled, targetList, objectList, target, bucket.BucketData.Name))
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                // An exception from any server step replaces copyResult with a single error
                // result.
                Logger.Error(ex.Message, ex);
                this.copyResult = new DocabCopyResult(new DocabErrorData(ex.Message));
            }
        }

        /// <summary>
        /// コピー対象データ(1つ)のアップロードを行う
        /// </summary>
        /// <param name="target">どこキャビ処理</param>
        /// <param name="uploadTarget">アップロード対象</param>
        /// <param name="keyName">キー名称</param>
        /// <param name="bucketName">バケット名</param>
        /// <returns></returns>
        private DocabCopyActionResult UploadOneData(Func<bool> isCanceled, DocabOperator target, CopyTargetObjectData uploadTarget, string keyName, string bucketName)
        {
            // Makes one upload attempt, pauses, then retries under the rule below. Directories go
            // to DirectoryUpload and everything else goes to FileUpload, viewed as a
            // TargetObjectData.
            DocabCopyActionResult result = null;

            try
            {
                //指定ファイルの種類でアップロード可能
                if (uploadTarget.IsDirectory())
                {
                    result = DirectoryUpload(isCanceled, uploadTarget, target, bucketName, keyName);
                }
                else
                {
                    result = FileUpload(isCanceled, uploadTarget.As<TargetObjectData>(), target, bucketName, keyName);
                }

                // The ServerRequestInterval pause follows the first attempt whether it succeeded
                // or failed, spacing requests to the server.
                Thread.Sleep(Config.GetInstance(Config.SystemType.None).ServerRequestInterval);

                //リトライ処理
                new Action(() =>
                {
                    // Retries only while the last attempt failed with ConnectFailure or
                    // UnexpectedError; a success or any other error ends the loop. With RetryCount
                    // 3 there are at most four attempts, each retry preceded by RetryInterval. The
                    // loop sits in an immediately invoked Action, so its returns leave only the
                    // loop.
                    for (var cnt = 0; cnt < Config.GetInstance(Config.SystemType.None).RetryCount; cnt++)
                    {
                        // A cancel between retries stops retrying and keeps the last failed
                        // result.
                        if (isCanceled())
                        {
                            return;
                        }
                        else if (result.IsSuccess ||
                           (result.ErrorData.ErrorCase != DocabErrorCase.ConnectFailure && result.ErrorData.ErrorCase != DocabErrorCase.UnexpectedError))
                        {
                            return;
                        }

                        Thread.Sleep(Config.GetInstance(Config.SystemType.None).RetryInterval);

                        //ファイルのアップロードor新規フォルダの転送
                        if (uploadTarget.IsDirectory())
                        {
                            result = DirectoryUpload(isCanceled, uploadTarget, target, bucketName, keyName);
                        }
                        else
                        {
                            result = FileUpload(isCanceled, uploadTarget.As<TargetObjectData>(), target, bucketName, keyName);
                        }
                    }
                })();
            }
            catch (Exception ex)
            {
                // An exception from either upload path becomes a failed result, so the caller gets
                // a non-null value.
                Logger.Error(ex.Message, ex);
                result = new DocabCopyActionResult(new DocabErrorData(ex.Message));
            }

            return result;
        }

        /// <summary>
        /// コピー対象データ(複数)のアップロードを行う
        /// </summary>
        /// <param name="isCanceled">キャンセルフラグ</param>
        /// <param name="targetList">対象のローカルパスリスト</param>
        /// <param name="objectList">どこキャビ情報</param>
        /// <param name="target">puts利用のためのデータ</param>
        /// <param name="bucketName">バケット名</param>
        /// <returns>結果</returns>
        private bool UploadObjects(Func<bool> isCanceled, HashSet<string> targetList, DocabGetBucketListResult objectList, DocabOperator target, string bucketName)
        {
            // An empty path list counts as success with nothing recorded.
            if (targetList.Count <= 0)
            {
                return true;
            }

            // The cabinet folder key gets a trailing slash so the key helpers can append a
            // relative path directly: "docs" becomes "docs/", and "docs/" stays as it is.
            var keyName = copyRepository.DocabFolderKey();
            keyName = keyName.EndsWith("/") ? keyName : keyName + "/";

            var errorList = new List<TargetObjectData>();
            var result = new DocabCopyActionResult(true);
            var hashDataList = new List<T_FILE_DATA>();

            // ProcessedCounts is the total number of scanned paths. ProcessedExecCounts,
            // incremented below, counts only paths that GetUploadTargetData marks for processing.
            executeSummary.CopySummaryItems.ProcessedCounts = targetList.Count;

            // A cancel seen before the loop leaves a cancel record in result. IsProceed sees that
            // record on the first eligible path once exitFlg is set.
            if (isCanceled())
            {
                result = new DocabCopyActionResult(new DocabErrorData(string.Format("{0}実行中に処理がキャンセルされました。", this.copyRepository.CopyType())))
                {
                    IsCancel = true,
                    ActionType = ExecutionHistoryService.UploadActionEnum.UPLOAD,
                    InfoMessage = ExecutionHistoryService.InfoLevelEnum.CANCEL
                };
            }

            OutputMessage(string.Format("{0}処理を開始します。", this.copyRepository.CopyType()));

            var cnt = 0;
            // Sorting puts a folder ahead of everything inside it, because a path sorts before any
            // longer path it prefixes. New folders are therefore put before their files.
            foreach (var localTarget in targetList.OrderBy(x => x))
            {
                cnt++;

                // result still holds the previous item's outcome. Only its paths are refreshed
                // here, so that IsProceed logs a skipped item under the right name.
                result.SrcPath = localTarget;
                result.DestPath = string.Empty;
                // GetUploadTargetData decides whether the path needs work and whether it is an add
                // or an update, and it logs its own skips.
                var copyObjData = GetUploadTargetData(localTarget, keyName, objectList);

                Console.Write(string.Format(Resources.ConsoleMessageForCopyProcess, localTarget, cnt, targetList.Count));
                // Paths that need no work advance the form via CountUp. They are not counted in
                // the summary or added to copyResult.
                if (!copyObjData.IsProcessingTarget)
                {
                    waiting.CountUp();
                    Console.WriteLine(Resources.ConsoleMessageForUntarget);
                    continue;
                }

                var proccount = ++executeSummary.CopySummaryItems.ProcessedExecCounts;

                // Once AfterCopyProc has set exitFlg, after a cancel or an error whose handling is
                // Stop, every remaining eligible path is counted as canceled or failed and logged
                // without being uploaded.
                if (IsProceed(result, executeSummary.CopySummaryItems))
                {
                    continue;
                }

                result.SrcPath = copyObjData.TargetPath;
                // SetObjectKey derives the cabinet key from the source path and the folder key.
                // The key becomes both the recorded destination and the path shown on the form.
                copyObjData.SetObjectKey(this.copyRepository.SourcePathOrKey(), this.copyRepository.DocabFolderKey());
                result.DestPath = copyObjData.TargetKeyName;
                var nowPath = copyObjData.TargetKeyName;

                this.waiting.ChangeLabel(string.Format("{0}処理実行中", this.copyRepository.CopyType()), copyObjData.GetFileOrDirName(), nowPath);
                // Clearing result makes sure the outcome recorded below comes from this item only.
                result = null;

                //キャンセル処理
                if (IsCanceled(isCanceled, string.Format("{0}処理がキャンセルされました。", this.copyRepository.CopyType())))
                {
                    // A cancel detected here produces a per-item cancel record instead of an
                    // upload attempt, so the item still appears in the report.
                    result = new DocabCopyActionResult(new DocabErrorData(string.Format("{0}実行中に処理がキャンセルされました。", this.copyRepository.CopyType())))
                    {
                        DestPath = string.Empty,
                        SrcPath = copyObjData.TargetPath,
                        ActionType = ExecutionHistoryService.UploadActionEnum.UPLOAD,
                        InfoMessage = ExecutionHistoryService.InfoLevelEnum.CANCEL,
                        IsCancel = true
                    };
                }
                else
                {
                    result = UploadOneData(isCanceled, target, copyObjData, nowPath, bucketName);

                    // Only successful file uploads feed the hash cache. The stored date is rebuilt
                    // from its parts to drop milliseconds, matching the whole-second comparison
                    // used when the cache is read.
                    if (result.IsSuccess && copyObjData.IsFile())
                    {
                        var lastWriteTime = copyObjData.ContentLastModifiedDate;
                        hashDataList.Add(new T_FILE_DATA() { Path = localTarget, Size = copyObjData.Size, Hash = copyObjData.GetMd5Hash(), Date = new DateTime(lastWriteTime.Year, lastWriteTime.Month, lastWriteTime.Day, lastWriteTime.Hour, lastWriteTime.Minute, lastWriteTime.Second), UpdateDate = DateTime.Now });
                    }
                }

                Console.WriteLine(result.IsSuccess ? Resources.ConsoleMessageForCopySuccess : Resources.ConsoleMessageForCopyFail);
                // Every item that reaches this point, successful or not, is appended to copyResult
                // for the final report.
                this.copyResult.TargetDataList.Add(result);

                // AfterCopyProc updates the counters and may set exitFlg, which IsProceed checks
                // on the next item.
                AfterCopyProc(result, executeSummary.CopySummaryItems);
            }

            //更新したファイルハッシュを登録
            this.sqliteService.SaveFileData(hashDataList);
            // Returns true whatever happened to individual items; their failures travel in
            // copyResult.
            return true;
        }

        /// <summary>
        /// 対象ファイルのcontentDataオブジェクト作成
        /// </summary>
        /// <param name="path">対象パス</param>
        /// <param name="cabName">どこキャビの名称</param>
        /// <param name="isFile">ファイルの場合はtrue</param>
        /// <param name="objectList">どこキャビ情報</param>
        /// <returns>contentDataのオブジェクト作成</returns>
        private ContentsData GetTargetContentsData(string path, string cabName, bool isFile, DocabGetBucketListResult objectList)
        {
            // Builds the cabinet key for a local path: the part below the local root, with forward
            // slashes, appended to cabName. For root C:\data, path C:\data\sub\a.txt and cabName
            // "docs/", the file key is "docs/sub/a.txt" and a folder key would be
            // "docs/sub/a.txt/". The Substring skips the root plus one separator, so the path must
            // lie below the root.
            var subPath = path.Substring(copyRepository.LocalDirectoryPath().Length + 1).Replace("\\", "/").Trim('/');
            // TrimStart removes a leading slash when cabName is empty or "/", so keys at the
            // bucket root carry no leading slash.
            var key = isFile ? string.Format("{0}{1}", cabName, subPath).TrimStart('/') : string.Format("{0}{1}/", cabName, subPath).TrimStart('/');

            // Null means the snapshot has no entry under this exact key.
            if (!objectList.ListBucketResult.ContentsDataList.Contains(key))
            {
                return null;
            }

            return objectList.ListBucketResult.ContentsDataList[key].As<ContentsData>();
        }

        /// <summary>
        /// 対象ファイルのcontentDataオブジェクト取得(もう一方のタイプ)
        /// </summary>
        /// <param name="path">対象パス</param>
        /// <param name="cabName">どこキャビの名称</param>
        /// <param name="isFile">ファイルの場合はtrue</param>
        /// <param name="objectList">どこキャビ情報</param>
        /// <returns>取得したオブジェクト</returns>
        private ContentsData GetTargetContentsAnotherTypeData(string path, string cabName, bool isFile, DocabGetBucketListResult objectList)
        {
            // Uses the same key as GetTargetContentsData but with the file and folder suffix
            // swapped. A local file a.txt is therefore looked up as "docs/sub/a.txt/", which finds
            // a cabinet folder with the same name.
            var subPath = path.Substring(copyRepository.LocalDirectoryPath().Length + 1).Replace("\\", "/").Trim('/');
            var key = isFile ? string.Format("{0}{1}/", cabName, subPath).TrimStart('/') : string.Format("{0}{1}", cabName, subPath).TrimStart('/');

            if (!objectList.ListBucketResult.ContentsDataList.Contains(key))
            {
                return null;
            }

            return objectList.ListBucketResult.ContentsDataList[key].As<ContentsData>();
        }

        /// <summary>
        /// 対象の親フォルダのContentsDataオブジェクトが存在するか
        /// </summary>
        /// <param name="path">対象のパス</param>
        /// <param name="cabName">どこキャビ名称</param>
        /// <param name="isFile">ファイルの場合はtrue</param>
        /// <param name="objectList">どこキャビ情報</param>
        /// <returns>該当するOBJ</returns>
        private ContentsData GetParentCabinetContent(string path, string cabName, bool isFile, DocabGetBucketListResult objectList)
        {
            try
            {
                // A file starts from its containing folder and a folder from its parent. Each
                // recursive call then climbs one level until a registered folder key is found or
                // the local root is reached.
                var parentDirInfo = isFile ?
                       new DirectoryInfo(Path.GetDirectoryName(path)) :
                       new DirectoryInfo(path).Parent;

                // ルートディレクトリなら、元のキャビ名でチェックして終了
                if (parentDirInfo.FullName == copyRepository.LocalDirectoryPath())
                {
                    // At the local root, cabName itself is looked up. Its absence yields null,
                    // meaning no registered ancestor was found.
                    return objectList.ListBucketResult.ContentsDataList.Contains(cabName) ?
                        objectList.ListBucketResult.ContentsDataList[cabName].As<ContentsData>() :
                        null;
                }

                //親フォルダにキャビ名称を付加したkeyを取得
                var parentPath = parentDirInfo.FullName.Substring(copyRepository.LocalDirectoryPath().Length + 1)
                                            .Replace("\\", "/").Trim('/');
                // For file C:\data\sub\deep\a.txt and cabName "docs/", the first key tried is
                // "docs/sub/deep/". If it is missing, the call repeats with C:\data\sub\deep as a
                // folder, which tries "docs/sub/", and so on up to the root.
                var parentKey = string.Format("{0}{1}/", cabName, parentPath).TrimStart('/');

                return objectList.ListBucketResult.ContentsDataList.Contains(parentKey) ?
                       objectList.ListBucketResult.ContentsDataList[parentKey].As<ContentsData>() :
                       GetParentCabinetContent(parentDirInfo.FullName, cabName, false, objectList);
            }
            catch (Exception ex)
            {
                // Path errors end the search with null. The caller treats null as no restriction
                // from an ancestor.
                Logger.Error(ex.Message, ex);
                return null;
            }
        }

        /// <summary>
        /// UploadターゲットData取得
        /// </summary>
        /// <param name="path">対象パス</param>
        /// <param name="cabName">どこキャビキー名</param>
        /// <param name="objectList">どこキャビ情報</param>
        /// <returns>ターゲットデータ</returns>
        private CopyTargetObjectData GetUploadTargetData(string path, string cabName, DocabGetBucketListResult objectList)
        {
            // /E or /MIR switches on empty-folder handling, and the flag is passed to every
            // repository filter below.
            var settingItem = copyRepository.ConfigSettingItem();
            var isIncludeEmptyDir = settingItem.ParameterItem.IsE || settingItem.ParameterItem.IsMir;
            var result = new CopyTargetObjectData();

            // The source root itself is never a target; it is logged as exempt and returned
            // unmarked.
            if (path == copyRepository.LocalDirectoryPath())
            {
                result.IsProcessingTarget = false;
                OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessageExemptFolder, path));
                return result;
            }

            // lastWriteTime and size keep these defaults for directories, because only the file
            // branch overwrites them.
            var lastWriteTime = DateTime.Now;
            long size = 0;

            result.TargetPath = path;
            result.ActionType = TargetObjectData.UploadActionType.NoneObject;
            result.Size = 0;

            // The path is classified only after TargetPath is set. If it is neither a file nor a
            // directory, it is logged as not existing and returned.
            if (result.IsFile())
            {
                var fileInfo = new FileInfo(result.TargetPath);

                // 対象となるローカルのファイルかどうかのチェック
                if (!this.copyRepository.IsSkipExcludedFile(path, isIncludeEmptyDir, settingItem) || !this.copyRepository.IsUploadTargetFileCheck(isIncludeEmptyDir, fileInfo))
                {
                    // Files rejected by either repository filter are returned without being marked
                    // for processing and without a log entry here.
                    return result;
                }

                // The local timestamp and size captured here feed the later comparison against the
                // cabinet entry.
                lastWriteTime = fileInfo.LastWriteTime;
                result.Size = fileInfo.Length;
                result.ContentLastModifiedDate = fileInfo.LastWriteTime;

                size = fileInfo.Length;
            }
            else if (result.IsDirectory())
            {
                var dirInfo = new DirectoryInfo(result.TargetPath);

                // 対象となるローカルのフォルダかどうかのチェック
                if (!this.copyRepository.IsSkipExcludedDirectory(path, isIncludeEmptyDir, settingItem, true) || !this.copyRepository.IsUploadTargetDirectoryCheck(isIncludeEmptyDir, dirInfo))
                {
                    return result;
                }
            }
            else
            {
                OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessageNotExists, path));
                return result;
            }

            //target判断のために対応するcontentDataオブジェクト取得
            var content = GetTargetContentsData(path, cabName, result.IsFile(), objectList);
            // No exact key in the snapshot means the item is new to the server.
            if (content == null)
            {
                //タイプが異なるとき
                if (!isIncludeEmptyDir && GetTargetContentsAnotherTypeData(path, cabName, result.IsFile(), objectList) != null)
                {
                    // Without /E or /MIR, a name already taken on the server by the other type,
                    // file or folder, blocks the add.
                    OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData("指定されたファイル名と同じ名前のフォルダが既に存在します。", path));
                    result.IsProcessingTarget = false;
                    return result;
                }

                //親ディレクトリがキャビネットにない、または登録済みで書き込みができないケース
                var parentContent = GetParentCabinetContent(path, cabName, result.IsFile(), objectList);
                if (parentContent != null && !parentContent.CanWrite())
                {
                    OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessageContentCannotWrite, path));
                    result.IsProcessingTarget = false;
                    return result;
                }

                //どこキャビにないファイルは、無条件にターゲットとする
                if (result.IsDirectory() || result.IsFile())
                {
                    // New files and folders become AddObject entries and are marked for
                    // processing.
                    result.ActionType = TargetObjectData.UploadActionType.AddObject;
                    result.IsProcessingTarget = true;
                    return result;
                }

                OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessageNotExists, path));
                result.IsProcessingTarget = false;
                return result;
            }

            //どこキャビに存在し書き込みのないケース
            if (!content.CanWrite())
            {
                // An existing server entry without write permission is never overwritten.
                OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessageContentCannotWrite, path));
                result.IsProcessingTarget = false;
                return result;
            }

            // Existing writable entries are compared in detail to choose between update, add and
            // skip.
            return ApplyContentsData4TargetData(result, content, path, size, lastWriteTime);
        }

        /// <summary>
        /// どこキャビのContentsDataからTargetDataに適用する
        /// </summary>
        /// <param name="result">TargetOdject</param>
        /// <param name="content">どこキャビ情報</param>
        /// <param name="path">ターゲットパス</param>
        /// <param name="size">サイズ</param>
        /// <param name="lastWriteTime">最終アクセス</param>
        /// <returns>バケット情報</returns>
        private CopyTargetObjectData ApplyContentsData4TargetData(CopyTargetObjectData result, ContentsData content, string path, long size, DateTime lastWriteTime)
        {
            // A type clash with the server entry, such as a local file against a cabinet folder,
            // is treated as an add of the local item.
            if ((result.IsFile() && content.IsFolder()) || (result.IsDirectory() && content.IsFile()))
            {
                result.ActionType = TargetObjectData.UploadActionType.AddObject;
                result.Size = size;
                result.IsProcessingTarget = true;

                return result;
            }

            if (content.IsFile())
            {
                //更新対象ケースの判断
                var isEquals = (content.Size != size);
                // isEquals is true when a change has been found. A size difference alone decides
                // it. With equal sizes and a usable cabinet timestamp, neither MinValue nor the
                // configured error date, the modification times are compared next.
                if (!isEquals && content.ContentLastModifiedDate != DateTime.MinValue && content.ContentLastModifiedDate != Config.GetInstance(Config.SystemType.None).GetErrorContentLastModifiedDate())
                {
                    isEquals = HasDifferenceComparisonLastModifiedDate(content, lastWriteTime);
                }

                // When size and time agree, the local MD5 is compared with the Etag. A cached hash
                // from SQLite is reused only when the stored size and the timestamp at
                // whole-second precision (yyyyMMddHHmmss) match the file. Otherwise the hash
                // string is left for GetMd5Hash to supply.
                if (!isEquals)
                {
                    var fileData = this.sqliteService.GetFileData(path);
                    if (fileData != null && fileData.Size == size && fileData.Date.ToString("yyyyMMddHHmmss") == lastWriteTime.ToString("yyyyMMddHHmmss"))
                    {
                        result.Md5HashString = fileData.Hash;
                    }
                    isEquals = result.GetMd5Hash() != content.Etag;
                }

                // Changed files become UploadObject entries carrying the local size.
                if (isEquals)
                {
                    result.ActionType = TargetObjectData.UploadActionType.UploadObject;
                    result.Size = size;
                    result.IsProcessingTarget = true;
                    return result;
                }

                // Files that match on size, time and hash are skipped and logged as existing.
                OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessageExistsFile, path));
                result.IsProcessingTarget = false;
                return result;
            }

            // A folder or cabinet already present on the server needs no upload.
            if (content.IsFolder() || content.IsCabinet())
            {
                OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessageExistsFolder, path));
                result.IsProcessingTarget = false;
                return result;
            }

            // Any other kind of entry found under the key is handled by adding the local item.
            if (result.IsFile() || result.IsDirectory())
            {
                result.ActionType = TargetObjectData.UploadActionType.AddObject;
                result.Size = size;
                result.IsProcessingTarget = true;
                return result;
            }

            OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessageExempt, path));
            result.IsProcessingTarget = false;
            return result;
        }

        /// <summary>
        /// ファイル日付の整合性判断
        /// </summary>
        /// <param name="content">DB情報</param>
        /// <param name="lastWriteTime"></param>
        /// <returns>DocabのContentedから取得した時刻の差分が1以上（単位:秒）の場合にtrue</returns>
        private bool HasDifferenceComparisonLastModifiedDate(ContentsData content, DateTime lastWriteTime)
        {
            // FAT時刻チェックでない場合
            if (copyRepository.ConfigSettingItem().ParameterItem.IsFft == false)
            {
                // Without /FFT, the two times must render identically in the RFC1123 "r" format.
                // That format has whole-second resolution, so differing milliseconds alone do not
                // count as a change.
                return content.ContentLastModifiedDate.ToString("r") != lastWriteTime.ToString("r");
            }

            // ダウンロードの場合
            if (!copyRepository.ConfigSettingItem().SettingBasicItem.IsUplodad)
            {
                // With /FFT, the direction decides which side is subtracted from which; both use
                // the same tolerance window.
                return this.HasDifferenceComparisonLastModifiedDate4DL(content, lastWriteTime);
            }

            return this.HasDifferenceComparisonLastModifiedDate4UL(content, lastWriteTime);
        }

        /// <summary>
        /// ファイル日付の整合性判断(UL)
        /// </summary>
        /// <param name="content">DB情報</param>
        /// <param name="lastWriteTime"></param>
        /// <returns>DocabのContentedから取得した時刻の差分が1以上（単位:秒）の場合にtrue</returns>
        private bool HasDifferenceComparisonLastModifiedDate4UL(ContentsData content, DateTime lastWriteTime)
        {
            // Both times are cut to whole seconds, and the cabinet-minus-local difference is
            // floored. Differences from -2 to +1 seconds count as equal, allowing for coarse
            // timestamps. Example: cabinet 10:00:05.700 and local 10:00:03.200 become 10:00:05 and
            // 10:00:03, a difference of 2, so a change is reported. A local time of 10:00:06 gives
            // -1 and no change.
            var cabinetAt = content.ContentLastModifiedDate.AddMilliseconds(-content.ContentLastModifiedDate.Millisecond);
            var localAt = lastWriteTime.AddMilliseconds(-lastWriteTime.Millisecond);
            var seconds = Math.Floor((cabinetAt - localAt).TotalSeconds);

            return !(-2 <= seconds && seconds <= 1);
        }

        /// <summary>
        /// ファイル日付の整合性判断(DL)
        /// </summary>
        /// <param name="content">DB情報</param>
        /// <param name="lastWriteTime"></param>
        /// <returns>DocabのContentedから取得した時刻の差分が1以上（単位:秒）の場合にtrue</returns>
        private bool HasDifferenceComparisonLastModifiedDate4DL(ContentsData content, DateTime lastWriteTime)
        {
            // Same window as the upload check, but the difference is local minus cabinet, so the
            // uneven -2..+1 range applies the other way round. Local 10:00:07 against cabinet
            // 10:00:05 gives 2 and reports a change; local 10:00:03 gives -2 and does not.
            var cabinetAt = content.ContentLastModifiedDate.AddMilliseconds(-content.ContentLastModifiedDate.Millisecond);
            var seconds = Math.Floor(((lastWriteTime.AddMilliseconds(-lastWriteTime.Millisecond)) - cabinetAt).TotalSeconds);

            return !(-2 <= seconds && seconds <= 1);
        }

        /// <summary>
        /// 削除処理
        /// </summary>
        /// <param name="target">削除対象</param>
        /// <returns></returns>
        private bool DeleteObject(Func<bool> isCanceled, List<TargetObjectData> deleteList, HashSet<string> targetList, DocabGetBucketListResult objectList, DocabOperator target, string bucketName)
        {
            // Runs the cabinet-side deletions of an upload; an empty list returns at once without
            // touching the summary.
            if (deleteList.Count <= 0)
            {
                return true;
            }

            executeSummary.DeleteSummaryItems.ProcessedCounts = deleteList.Count;

            var result = new DocabCopyActionResult(true);
            var hashDataList = new List<T_FILE_DATA>();
            waiting.SetMaxTargetCount(deleteList.Count);

            OutputMessage("削除処理を開始します。");

            var cnt = 0;

            // Longest keys first, so entries inside a folder are removed before the folder key
            // itself: "docs/a/b.txt" goes before "docs/a/".
            foreach (var data in deleteList.OrderByDescending(x => x.TargetKeyName.Length))
            {
                cnt++;

                waiting.ChangeLabel(@"どこでもキャビネットのごみ箱へ移動しています。", data.GetFileOrDirName(), data.TargetKeyName);
                Console.Write(string.Format(Resources.ConsoleMessageForCopyProcess, data.TargetKeyName, cnt, deleteList.Count));

                // This item's paths are set on the shared result object first, so that if
                // IsProceed skips the item, the logged record names it.
                result.DestPath = data.TargetKeyName;
                result.SrcPath = data.TargetPath;
                result.ActionType = ExecutionHistoryService.UploadActionEnum.DELETE;

                // After exitFlg is set, the remaining items are only counted and logged, not sent
                // to the server.
                if (IsProceed(result, executeSummary.DeleteSummaryItems))
                {
                    executeSummary.DeleteSummaryItems.ProcessedExecCounts++;
                    continue;
                }

                //キャンセル処理
                if (IsCanceled(isCanceled, string.Format("削除処理がキャンセルされました。")))
                {
                    result = new DocabCopyActionResult(new DocabErrorData(string.Format("{0}実行中に処理がキャンセルされました。", this.copyRepository.CopyType())))
                    {
                        DestPath = data.TargetKeyName,
                        SrcPath = data.TargetPath,
                        ActionType = ExecutionHistoryService.UploadActionEnum.DELETE,
                        InfoMessage = ExecutionHistoryService.InfoLevelEnum.CANCEL,
                        IsCancel = true
                    };

                    Console.WriteLine(Resources.ConsoleMessageForCopyCancel);
                }
                else
                {
                    //書き込み権限がない場合は対象外
                    if (!data.CanWrite)
                    {
                        // Items flagged as not writable get an IgnoranceAuthority result, and the
                        // loop moves to the next item before any server call.
                        result = new DocabCopyActionResult(new DocabErrorData(Resources.SkipMessageContentCannotWrite, string.Empty, DocabErrorCase.IgnoranceAuthority.ErrorCode))
                        {
                            DestPath = data.TargetKeyName,
                            SrcPath = data.TargetPath,
                            ActionType = ExecutionHistoryService.UploadActionEnum.DELETE,
                            InfoMessage = ExecutionHistoryService.InfoLevelEnum.ERROR
                        };
                        Console.WriteLine(Resources.ConsoleMessageForUntarget);
                        continue;
                    }

                    // The overload taking one TargetObjectData performs the actual server delete.
                    result = DeleteObject(isCanceled, data, target, bucketName);

                    Thread.Sleep(Config.GetInstance(Config.SystemType.None).ServerRequestInterval);

                    //リトライ処理
                    new Action(() =>
                    {
                        // Same retry rule as uploads: only ConnectFailure and UnexpectedError are
                        // retried, up to RetryCount times with RetryInterval between them. This
                        // loop does not check for cancel.
                        for (var retryCount = 0; retryCount < Config.GetInstance(Config.SystemType.None).RetryCount; retryCount++)
                        {
                            if (result.IsSuccess ||
                               (result.ErrorData.ErrorCase != DocabErrorCase.ConnectFailure && result.ErrorData.ErrorCase != DocabErrorCase.UnexpectedError))
                            {
                                return;
                            }

                            Thread.Sleep(Config.GetInstance(Config.SystemType.None).RetryInterval);

                            result = DeleteObject(isCanceled, data, target, bucketName);
                        }
                    })();

                    // Successful deletions queue a path-only row so the matching hash entry is
                    // removed from SQLite after the loop.
                    if (result.IsSuccess)
                    {
                        //更新対象から削除したファイルハッシュを除外
                        hashDataList.Add(new T_FILE_DATA() { Path = data.TargetPath });
                    }

                    Console.WriteLine(result.IsSuccess ? Resources.ConsoleMessageForCopySuccess : Resources.ConsoleMessageForCopyFail);
                }

                // The executed count rises for every item that reaches this point, canceled ones
                // included.
                executeSummary.DeleteSummaryItems.ProcessedExecCounts++;
                copyResult.TargetDataList.Add(result);

                AfterCopyProc(result, executeSummary.DeleteSummaryItems);
            }

            //更新対象から削除したファイルハッシュを除外
            this.sqliteService.DeleteFileData(hashDataList);

            // Returns true whatever happened to individual items; UploadExec reads their failures
            // from copyResult.
            return true;
        }

        /// <summary>
        /// ダウンロード処理
        /// </summary>
        private void DownloadExec(Func<bool> isCanceled)
        {
            // Follows the same order as UploadExec, but the delete list is built here from the
            // local scan, and local deletions run before the downloads.
            OutputMessage(string.Format("{0}対象データの情報を取得しています。", this.copyRepository.CopyType()));

            try
            {
                // インターネット接続チェック
                if (!ChkWhetherOnlineMachine())
                {
                    return;
                }

                //ローカルの対象フォルダの存在チェック
                var message = string.Empty;
                if (!ChkExistsDownDirectory(ref message))
                {
                    copyResult = new DocabCopyResult(new DocabErrorData(message));
                    return;
                }

                var target = DocabOperator.GetInstance();
                var bucket = GetBucketData(target);
                if (!bucket.IsSuccess)
                {
                    this.copyResult = new DocabCopyResult(bucket.ErrorData);
                    return;
                }

                // The one object-list snapshot drives both the delete list and the download loop.
                var objectList = this.copyRepository.GetBucketListTargetDatas(target, bucket.BucketData.Name);
                if (!objectList.IsSuccess)
                {
                    this.copyResult = new DocabCopyResult(objectList.ErrorData);
                    return;
                }

                if (IsCanceled(isCanceled, string.Format("サーバからの情報取得中に処理がキャンセルされました。")))
                {
                    return;
                }

                var isNotExistsFolder = false;
                // Supplies the local paths that GetDeleteList compares against the snapshot.
                var downloadTargetList = this.copyRepository.GetUploadTargetPathList();
                var deleteTargetList = GetDeleteList(downloadTargetList, objectList, ref isNotExistsFolder);

                if (IsCanceled(isCanceled, string.Format("{0}対象情報の取得中に処理がキャンセルされました。", this.copyRepository.CopyType())))
                {
                    return;
                }

                // どこキャビのフォルダの存在チェック
                if (isNotExistsFolder)
                {
                    // A missing cabinet folder stops the download before anything local is
                    // deleted.
                    OutputErrorlogs(DocabErrorCase.OutOfDefinitionError, Resources.AbortMessageNotExistsFolder, this.copyRepository.ConfigSettingItem().SettingBasicItem.UploadPath);
                    copyResult = new DocabCopyResult(new DocabErrorData(Resources.AbortMessageNotExistsFolder));
                    return;
                }

                // Downloads run even when some deletions failed; each failure is already recorded
                // in copyResult.
                Delete(deleteTargetList, isCanceled);

                if (!Download(isCanceled, bucket.BucketData.Name, target, objectList))
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, ex);
                copyResult = new DocabCopyResult(new DocabErrorData(ex.Message));
            }
        }

        /// <summary>
        /// 削除対象リストの取得
        /// </summary>
        /// <param name="targets">ローカルの対象パスリスト</param>
        /// <param name="objectList">どこキャビ登録済みリスト</param>
        /// <param name="isNotExistsFolder">指定フォルダが存在しない場合はtrue</param>
        /// <returns></returns>
        private List<TargetObjectData> GetDeleteList(HashSet<string> targets, DocabGetBucketListResult objectList, ref bool isNotExistsFolder)
        {
            // Keys are built from the source key plus a trailing slash, giving the same layout as
            // the keys in the snapshot.
            var keyName = copyRepository.SourcePathOrKey();
            keyName = keyName.EndsWith("/") ? keyName : keyName + "/";

            var deleteTarget = new List<TargetObjectData>();

            // Local deletion happens only with /PURGE or /MIR; otherwise the list is returned
            // empty.
            if (!copyRepository.ConfigSettingItem().ParameterItem.IsPurge &&
                !copyRepository.ConfigSettingItem().ParameterItem.IsMir)
            {
                return deleteTarget;
            }

            var isIncludeEmptyDir = copyRepository.ConfigSettingItem().ParameterItem.IsE ||
                                        copyRepository.ConfigSettingItem().ParameterItem.IsMir;

            //どこキャビに存在しないローカルパスを削除対象リストに追加する
            foreach (var registeredPath in targets)
            {
                //対象ルートフォルダは対象外
                if (registeredPath == copyRepository.DestinationPathOrKey())
                {
                    // The destination root itself is never a delete candidate.
                    continue;
                }

                //ファイル判断
                var fileInfo = new FileInfo(registeredPath);
                var dirInfo = new DirectoryInfo(registeredPath);

                //ファイルとフォルダが存在しない場合はスキップ
                if (!fileInfo.Exists && !dirInfo.Exists)
                {
                    // Paths that no longer exist on disk are ignored.
                    continue;
                }

                //E、MIRチェックが無い場合は消さない（DLフォルダの直下以外は消さない）
                if (!isIncludeEmptyDir)
                {
                    //ﾌｧｲﾙなら親、フォルダなら自フォルダが対象フォルダの直下ではない
                    if (fileInfo.Exists &&
                        fileInfo.Directory.FullName.ToLower() != copyRepository.DestinationPathOrKey().ToLower())
                    {
                        // Without /E or /MIR, only items directly under the destination folder are
                        // considered, compared without case. With destination C:\dl, the file
                        // C:\dl\sub\a.txt is kept.
                        continue;
                    }
                    else if (dirInfo.Exists &&
                            dirInfo.Parent.FullName.ToLower() != copyRepository.DestinationPathOrKey().ToLower())
                    {
                        continue;
                    }
                }

                //消すファイル判断
                if (fileInfo.Exists &&
                    !copyRepository.IsDeleteTargetFile(isIncludeEmptyDir, fileInfo))
                {
                    // Repository filters can keep a file or folder out of the delete list.
                    continue;
                }

                //消すフォルダ判断
                if (dirInfo.Exists &&
                    !copyRepository.IsDeleteTargetDir(isIncludeEmptyDir, dirInfo))
                {
                    continue;
                }

                //該当するどこキャビのキーを取得
                var subPath = registeredPath.Substring(copyRepository.DestinationPathOrKey().Length + 1).Replace("\\", "/").Trim('/');
                // For destination C:\dl, keyName "docs/" and path C:\dl\sub\a.txt, the key is
                // "docs/sub/a.txt". A folder gets a trailing slash.
                var key = fileInfo.Exists ? string.Format("{0}{1}", keyName, subPath).TrimStart('/') :
                                    string.Format("{0}{1}/", keyName, subPath).TrimStart('/');
                var content = objectList.ListBucketResult.ContentsDataList.Contains(key) ?
                    objectList.ListBucketResult.ContentsDataList[key].As<ContentsData>() :
                    null;

                //どこキャビにはないものは削除対象
                if (content == null)
                {
                    // A local item with no cabinet counterpart becomes a DeletedObject entry with
                    // an empty key.
                    var target = new TargetObjectData();
                    target.TargetKeyName = string.Empty;
                    target.TargetPath = registeredPath;
                    target.Size = 0;
                    target.ActionType = TargetObjectData.UploadActionType.DeletedObject;
                    deleteTarget.Add(target);
                }
            }

            return deleteTarget;
        }

        /// <summary>
        /// 削除処理
        /// </summary>
        /// <param name="target">削除対象リスト</param>
        /// <param name="isCanceled">キャンセル状態取得処理</param>
        /// <returns></returns>
        private bool Delete(List<TargetObjectData> target, Func<bool> isCanceled)
        {
            // Performs local deletions for a download through the VisualBasic FileSystem API,
            // which can send items to the recycle bin.
            if (target.Count <= 0)
            {
                return true;
            }

            // Windows Server deletes items permanently and other systems send them to the recycle
            // bin. The label text below follows the same choice.
            var recycle = UserAgent.IsWindowsServer()
                               ? RecycleOption.DeletePermanently
                               : RecycleOption.SendToRecycleBin;

            OutputMessage("削除処理を開始します。");

            waiting.SetMaxTargetCount(target.Count);
            executeSummary.DeleteSummaryItems.ProcessedCounts = target.Count;
            var hashDataList = new List<T_FILE_DATA>();

            var exeKeyWord = UserAgent.IsWindowsServer() ? "削除処理実行中" : "ゴミ箱への移動中";
            var cnt = 0;
            // LocalFileDeleteInterval is slept after each deletion that was attempted.
            var deleteInterval = Config.GetInstance(Config.SystemType.None).LocalFileDeleteInterval;
            var result = new DocabCopyActionResult(true);
            // Longest paths first, so files and subfolders are handled before the folders that
            // contain them.
            foreach (var data in target.OrderByDescending(x => x.TargetPath.Length))
            {
                cnt++;
                // The executed count rises for every item, including the root and items skipped
                // below.
                var proccount = ++executeSummary.DeleteSummaryItems.ProcessedExecCounts;

                try
                {
                    waiting.ChangeLabel(exeKeyWord, data.GetFileOrDirName(), data.TargetKeyName);
                    Console.Write(string.Format(Resources.ConsoleMessageForCopyProcess, data.TargetPath, cnt, target.Count));

                    // The destination root is never deleted, even if it appears in the list.
                    if (data.TargetPath == copyRepository.DestinationPathOrKey())
                    {
                        Console.WriteLine(Resources.ConsoleMessageForUntarget);
                        continue;
                    }

                    result.DestPath = data.TargetPath;
                    // result is the previous item's object carrying this item's path. Once exitFlg
                    // is set, it is logged as canceled or failed and the loop moves on.
                    if (IsProceed(result, executeSummary.DeleteSummaryItems))
                    {
                        continue;
                    }

                    //キャンセル処理
                    if (IsCanceled(isCanceled, string.Format("{0}処理がキャンセルされました。", this.copyRepository.CopyType())))
                    {
                        result = new DocabCopyActionResult(new DocabErrorData(string.Format("{0}実行中に処理がキャンセルされました。", this.copyRepository.CopyType())))
                        {
                            DestPath = data.TargetPath,
                            ActionType = ExecutionHistoryService.UploadActionEnum.DOWNLOAD,
                            InfoMessage = ExecutionHistoryService.InfoLevelEnum.CANCEL,
                            IsCancel = true
                        };
                    }
                    else
                    {
                        // 項目ごとに新しい結果を作る (前の項目の失敗を引き継がない)
                        result = new DocabCopyActionResult(true) { DestPath = data.TargetPath };
                        if (data.IsDirectory())
                        {
                            result.Size = 0;
                            // Deleting a folder removes its contents as well.
                            // UIOption.OnlyErrorDialogs lets the shell show a dialog only when an
                            // error occurs.
                            FileSystem.DeleteDirectory(data.TargetPath, UIOption.OnlyErrorDialogs, recycle);
                        }
                        else if (data.IsFile())
                        {
                            var fileInfo = new FileInfo(data.TargetPath);
                            // The size is read before deletion, because the file is gone
                            // afterwards.
                            result.Size = fileInfo.Length;
                            result.DestPath = data.TargetPath;

                            FileSystem.DeleteFile(data.TargetPath, UIOption.OnlyErrorDialogs, recycle);

                            //更新対象から削除したファイルハッシュを除外
                            hashDataList.Add(new T_FILE_DATA() { Path = data.TargetPath });
                        }

                        Thread.Sleep(deleteInterval);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from this item is recorded as a DLIOException result, and the
                    // loop continues with the next item.
                    result = new DocabCopyActionResult(new DocabErrorData(ex.Message, string.Empty, DocabErrorCase.DLIOException.ErrorCode));
                    Logger.Error(ex.Message, ex);
                }

                Console.WriteLine(result.IsSuccess ? Resources.ConsoleMessageForCopySuccess : Resources.ConsoleMessageForCopyFail);

                // Every record is marked as a delete with the local path as its destination before
                // it is counted and logged.
                result.SrcPath = string.Empty;
                result.ActionType = ExecutionHistoryService.UploadActionEnum.DELETE;
                copyResult.TargetDataList.Add(result);
                AfterCopyProc(result, executeSummary.DeleteSummaryItems);
            }

            //更新対象から削除したファイルハッシュを除外
            this.sqliteService.DeleteFileData(hashDataList);

            // copyResult.IsSuccess reflects the whole run so far, not only these deletions.
            return copyResult.IsSuccess;
        }

        /// <summary>
        /// ダウンロード対象のデータ取得
        /// </summary>
        /// <param name="content">どこキャビデータ</param>
        /// <param name="path">対象のローカルパス</param>
        /// <returns>ダウンロード対象データ</returns>
        private CopyTargetObjectData GetDownloadTargetData(ContentsData content, string path)
        {
            // Starts as not a target; only the branches that choose to download set
            // IsProcessingTarget to true.
            var result = new CopyTargetObjectData();
            result.TargetPath = path;
            result.IsProcessingTarget = false;

            var settingItem = copyRepository.ConfigSettingItem();
            var isIncludeEmptyDir = settingItem.ParameterItem.IsE || settingItem.ParameterItem.IsMir;

            if (content.IsFile())
            {
                // Without /E or /MIR, a local folder with the same name as the file blocks the
                // download.
                if (!isIncludeEmptyDir && Directory.Exists(path))
                {
                    OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData("指定されたファイル名と同じ名前のフォルダが既に存在します。", path));
                    return result;
                }

                //ファイル種別確認
                if (!this.copyRepository.IsDownloadTargetFileCheck(isIncludeEmptyDir, path, settingItem))
                {
                    return result;
                }

                var fileInfo = new FileInfo(path);

                //ファイルが存在しない場合またはどこキャビと差分があるものをターゲットに
                var isTarget = (!fileInfo.Exists) || content.Size != fileInfo.Length;

                //日時チェック
                if (!isTarget && content.ContentLastModifiedDate != DateTime.MinValue && content.ContentLastModifiedDate != Config.GetInstance(Config.SystemType.None).GetErrorContentLastModifiedDate())
                {
                    // With equal sizes, the time check runs only when the cabinet date is usable,
                    // neither MinValue nor the configured error date.
                    isTarget = HasDifferenceComparisonLastModifiedDate(content, fileInfo.LastWriteTime);
                }

                if (!isTarget)
                {
                    // As a last step, the MD5 is compared with the Etag, reusing the SQLite hash
                    // when size and whole-second timestamp still match. A missing local file never
                    // gets here, because isTarget is already true for it.
                    var fileData = this.sqliteService.GetFileData(path);
                    if (fileData != null && fileData.Size == fileInfo.Length && fileData.Date.ToString("yyyyMMddHHmmss") == fileInfo.LastWriteTime.ToString("yyyyMMddHHmmss"))
                    {
                        result.Md5HashString = fileData.Hash;
                    }
                    isTarget = result.GetMd5Hash() != content.Etag;
                }

                if (isTarget)
                {
                    //強制上書きのため、隠し属性は解除
                    if (fileInfo.Exists && (fileInfo.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
                    {
                        // Clearing Hidden lets the download overwrite the existing file.
                        fileInfo.Attributes &= ~FileAttributes.Hidden;
                    }

                    // The cabinet timestamp travels with the target so DownloadOneData can set it
                    // on the written file.
                    result.TargetKeyName = content.Key;
                    result.TargetPath = path;
                    result.Size = fileInfo.Exists ? fileInfo.Length : 0;
                    result.ActionType = TargetObjectData.UploadActionType.DownLoadObject;
                    result.ContentLastModifiedDate = content.ContentLastModifiedDate;
                    result.IsProcessingTarget = true;
                    return result;
                }

                result.IsProcessingTarget = false;
                OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessageExistsFile, path));
                return result;
            }

            if (content.IsFolder() || content.IsCabinet())
            {
                //フォルダの種類でダウンロード可能なものは対象
                if (!this.copyRepository.IsDownloadTargetDirectoryCheck(isIncludeEmptyDir, path, settingItem))
                {
                    return result;
                }

                // An existing local folder is skipped; only missing folders are created by the
                // download loop.
                if (new DirectoryInfo(path).Exists)
                {
                    OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessageExistsFolder, path));
                    result.IsProcessingTarget = false;
                    return result;
                }

                result.TargetKeyName = content.Key;
                result.TargetPath = path;
                result.Size = 0;
                result.ActionType = TargetObjectData.UploadActionType.DownLoadObject;
                result.IsProcessingTarget = true;
                return result;
            }

            // Entries that are neither file, folder nor cabinet are not targets.
            return result;
        }

        /// <summary>
        ///バケット内データを取得
        /// </summary>
        /// <param name="op">DocabOperator</param>
        /// <param name="objectData">ターゲットcontentsObject</param>
        /// <param name="keyName">フォルダ</param>
        /// <param name="bucketName">バケット名</param>
        /// <returns></returns>
        private DocabCopyActionResult DownloadOneData(Func<bool> isCanceled, DocabOperator op, CopyTargetObjectData objectData, string keyName, string bucketName)
        {
            DocabCopyActionResult result = null;
            try
            {
                // GetObject writes the object directly to TargetPath.
                result = op.GetObject(copyRepository.Setting, bucketName, objectData.TargetKeyName, objectData.TargetPath);

                Thread.Sleep(Config.GetInstance(Config.SystemType.None).ServerRequestInterval);

                // Giving the local file the cabinet's modification time lets the next run's time
                // comparison find no change.
                if (result.IsSuccess && (objectData.ContentLastModifiedDate != DateTime.MinValue && objectData.ContentLastModifiedDate != Config.GetInstance(Config.SystemType.None).GetErrorContentLastModifiedDate()))
                {
                    File.SetLastWriteTime(objectData.TargetPath, objectData.ContentLastModifiedDate);
                }

                //リトライ処理
                new Action(() =>
                {
                    // Retries follow the usual rule: only ConnectFailure and UnexpectedError, up
                    // to RetryCount times, RetryInterval apart.
                    for (var cnt = 0; cnt < Config.GetInstance(Config.SystemType.None).RetryCount; cnt++)
                    {
                        if (result.IsSuccess ||
                           (result.ErrorData.ErrorCase != DocabErrorCase.ConnectFailure && result.ErrorData.ErrorCase != DocabErrorCase.UnexpectedError))
                        {
                            return;
                        }

                        Thread.Sleep(Config.GetInstance(Config.SystemType.None).RetryInterval);

                        result = op.GetObject(copyRepository.Setting, bucketName, objectData.TargetKeyName, objectData.TargetPath);

                        if (result.IsSuccess && (objectData.ContentLastModifiedDate != DateTime.MinValue))
                        {
                            File.SetLastWriteTime(objectData.TargetPath, objectData.ContentLastModifiedDate);
                            return;
                        }
                    }
                })();

                // Paths and action are set after the retries, so they are attached to whichever
                // attempt produced result.
                result.DestPath = objectData.TargetPath;
                result.SrcPath = objectData.TargetKeyName;
                result.ActionType = ExecutionHistoryService.UploadActionEnum.DOWNLOAD;

                if (result.IsSuccess)
                {
                    // The recorded size is read back from the file that was written.
                    var fileInfo = new FileInfo(objectData.TargetPath);
                    result.Size = fileInfo.Length;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, ex);
                result = new DocabCopyActionResult(new DocabErrorData(ex.Message));
            }


            return result;
        }

        /// <summary>
        /// どこキャビのコンテンツをダウンロードする
        /// </summary>
        /// <param name="op">DocabOperator</param>
        /// <param name="bucketName">バケット名</param>
        /// <param name="objectList">どこキャビ登録済みリスト</param>
        /// <returns></returns>
        private bool Download(Func<bool> isCanceled, string bucketName, DocabOperator op, DocabGetBucketListResult objectList)
        {
            // An empty snapshot means there is nothing to download, and this counts as success.
            if (objectList.ListBucketResult.ContentsDataList.Count <= 0)
            {
                return true;
            }

            OutputMessage(string.Format("{0}処理を開始します。", this.copyRepository.CopyType()));

            // Every object key is expected to begin with this folder key, since its length is cut
            // off to get the local relative path.
            var keyName = copyRepository.DocabFolderKey();
            var settingItem = copyRepository.ConfigSettingItem();
            var isIncludeEmptyDir = settingItem.ParameterItem.IsE || settingItem.ParameterItem.IsMir;

            var errorList = new List<TargetObjectData>();
            var hashDataList = new List<T_FILE_DATA>();
            // The totals and the progress maximum count every object in the snapshot, including
            // those skipped later.
            executeSummary.CopySummaryItems.ProcessedCounts = objectList.ListBucketResult.ContentsDataList.Count;
            waiting.SetMaxTargetCount(objectList.ListBucketResult.ContentsDataList.Count);

            var cnt = 0;
            var result = new DocabCopyActionResult(true);

            if (isCanceled())
            {
                result = new DocabCopyActionResult(new DocabErrorData(string.Format("{0}実行中に処理がキャンセルされました。", this.copyRepository.CopyType())))
                {
                    IsCancel = true,
                    ActionType = ExecutionHistoryService.UploadActionEnum.DOWNLOAD,
                    InfoMessage = ExecutionHistoryService.InfoLevelEnum.CANCEL
                };
            }
            foreach (ContentsData contentData in objectList.ListBucketResult.ContentsDataList.Values)
            {
                cnt++;
                //キーからディレクトリ等の文字列を除去
                var removedKeyName = contentData.Key.Substring(keyName.Length).Trim('/').Replace('/', '\\');
                // For keyName "docs/sub" and key "docs/sub/a/b.txt", the remainder "/a/b.txt"
                // becomes a\b.txt after trimming and converting slashes, and is combined with the
                // local root.
                var localPath = Path.Combine(copyRepository.LocalDirectoryPath(), removedKeyName);
                Console.Write(string.Format(Resources.ConsoleMessageForCopyProcess, localPath, cnt, objectList.ListBucketResult.ContentsDataList.Count));

                // ダウンロード先フォルダ外を指すキーは対象外
                if (!IsInsideLocalDirectory(localPath))
                {
                    // Keys whose relative part resolves outside the local root, for example
                    // through ".." segments, are skipped and logged as exempt.
                    OperationLogger.Info(ExecutionHistoryService.GetSkipOperationLogData(Resources.SkipMessageExempt, localPath));
                    Console.WriteLine(Resources.ConsoleMessageForUntarget);
                    continue;
                }

                var copyObjData = GetDownloadTargetData(contentData, localPath);
                waiting.ChangeLabel(string.Format("{0}を行っています。", this.copyRepository.CopyType()), copyObjData.GetFileOrDirName(), copyObjData.TargetKeyName);
                if (!copyObjData.IsProcessingTarget)
                {
                    Console.WriteLine(Resources.ConsoleMessageForUntarget);
                    continue;
                }

                // Only targets reaching this point count as executed.
                var proccount = ++executeSummary.CopySummaryItems.ProcessedExecCounts;
                result.DestPath = copyObjData.TargetPath;
                result.SrcPath = contentData.Key;
                result.Size = 0;

                // After exitFlg is set, the remaining targets are counted as canceled or failed
                // and logged without being downloaded.
                if (IsProceed(result, executeSummary.CopySummaryItems))
                {
                    continue;
                }

                //キャンセル処理
                if (IsCanceled(isCanceled, string.Format("{0}処理がキャンセルされました。", this.copyRepository.CopyType())))
                {
                    result = new DocabCopyActionResult(new DocabErrorData(string.Format("{0}実行中に処理がキャンセルされました。", this.copyRepository.CopyType())))
                    {
                        DestPath = string.Empty,
                        SrcPath = copyObjData.TargetKeyName,
                        ActionType = ExecutionHistoryService.UploadActionEnum.DOWNLOAD,
                        InfoMessage = ExecutionHistoryService.InfoLevelEnum.CANCEL,
                        IsCancel = true
                    };
                }
                else
                {
                    //基本的にはフォルダが先にくるので、ファイルより先にフォルダが生成される。
                    if (copyObjData.IsFolder())
                    {
                        // フォルダごとに新しい結果を作る (前の項目の結果を使い回さない)
                        result = new DocabCopyActionResult(true) { DestPath = copyObjData.TargetPath, SrcPath = contentData.Key };
                        try
                        {
                            // Folders are created locally rather than fetched. An existing folder
                            // keeps the successful result built above.
                            var dirInfo = new DirectoryInfo(copyObjData.TargetPath);
                            if (!dirInfo.Exists)
                            {
                                dirInfo.Create();

                                var isDirCreated = false;
                                // After Create, Directory.Exists is polled up to 10 times at 100
                                // ms intervals, about one second in all, before DirectoryNotFound
                                // is reported.
                                for (var dirCount = 0; dirCount < 10; dirCount++)
                                {
                                    if (Directory.Exists(copyObjData.TargetPath))
                                    {
                                        isDirCreated = true;
                                        break;
                                    }

                                    Thread.Sleep(100);
                                }

                                if (!isDirCreated)
                                {
                                    result = new DocabCopyActionResult(new DocabErrorData("指定されたフォルダが見つかりませんでした。", string.Empty, DocabErrorCase.DirectoryNotFound.ErrorCode))
                                    {
                                        DestPath = copyObjData.TargetPath,
                                        SrcPath = copyObjData.TargetKeyName,
                                        ActionType = ExecutionHistoryService.UploadActionEnum.DOWNLOAD,
                                        InfoMessage = ExecutionHistoryService.InfoLevelEnum.ERROR
                                    };

                                    Logger.WarnFormat("フォルダの生成を行いましたが、参照することができませんでした。Path:[{0}]", copyObjData.TargetPath);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Creation errors are logged and recorded as DirectoryNotFound with a
                            // fixed message.
                            Logger.Error(ex.Message, ex);
                            result = new DocabCopyActionResult(new DocabErrorData("フォルダの作成に失敗しました。", string.Empty, DocabErrorCase.DirectoryNotFound.ErrorCode))
                            {
                                DestPath = copyObjData.TargetPath,
                                SrcPath = copyObjData.TargetKeyName,
                                ActionType = ExecutionHistoryService.UploadActionEnum.DOWNLOAD,
                                InfoMessage = ExecutionHistoryService.InfoLevelEnum.ERROR
                            };
                        }
                    }
                    else
                    {
                        var fileInfo = new FileInfo(copyObjData.TargetPath);
                        // A file whose parent folder is not on disk fails with DirectoryNotFound
                        // instead of being downloaded, so a skipped or failed folder entry also
                        // fails its files.
                        if (!fileInfo.Directory.Exists)
                        {
                            result = new DocabCopyActionResult(new DocabErrorData("指定されたフォルダが見つかりませんでした。", string.Empty, DocabErrorCase.DirectoryNotFound.ErrorCode))
                            {
                                DestPath = copyObjData.TargetPath,
                                SrcPath = copyObjData.TargetKeyName,
                                ActionType = ExecutionHistoryService.UploadActionEnum.DOWNLOAD,
                                InfoMessage = ExecutionHistoryService.InfoLevelEnum.ERROR
                            };

                            Logger.WarnFormat("指定されたフォルダが見つかりませんでした。Path:[{0}]", fileInfo.Directory.FullName);
                        }
                        else
                        {
                            // Downloads the file with retries and sets its timestamp.
                            result = DownloadOneData(isCanceled, op, copyObjData, removedKeyName, bucketName);

                            if (result.IsSuccess && contentData.IsFile())
                            {
                                // The cache row uses the Etag as hash and the cabinet time without
                                // milliseconds, so the next run's whole-second check can reuse the
                                // hash without reading the file.
                                hashDataList.Add(new T_FILE_DATA() { Path = copyObjData.TargetPath, Size = contentData.Size, Hash = contentData.Etag, Date = contentData.ContentLastModifiedDate.AddMilliseconds(-contentData.ContentLastModifiedDate.Millisecond), UpdateDate = DateTime.Now });
                            }
                        }
                    }
                }

                Console.WriteLine(result.IsSuccess ? Resources.ConsoleMessageForCopySuccess : Resources.ConsoleMessageForCopyFail);
                copyResult.TargetDataList.Add(result);

                AfterCopyProc(result, executeSummary.CopySummaryItems);
            }

            //更新したファイルハッシュを登録
            this.sqliteService.SaveFileData(hashDataList);
            return true;
        }

        /// <summary>
        /// どこでもキャビネットへ、フォルダをPUTする
        /// </summary>
        /// <param name="isCanceled">コールバック：キャンセル判定</param>
        /// <param name="target">どこでもキャビネット接続用オブジェクト</param>
        /// <param name="data">コピー対象</param>
        /// <param name="bucketName">バケット名</param>
        /// <param name="keyName">登録キー</param>
        /// <returns>処理結果</returns>
        private DocabCopyActionResult DirectoryUpload(Func<bool> isCanceled, TargetObjectData data, DocabOperator target, string bucketName, string keyName)
        {
            DocabCopyActionResult result = null;

            // A cancel yields a failed result marked IsCancel, and no server call is made.
            if (isCanceled())
            {
                result = new DocabCopyActionResult(false);
                Logger.DebugFormat("{0}処理実行中に処理がキャンセルされました。", this.copyRepository.CopyType());
                result.IsCancel = true;
            }
            else
            {
                result = target.PutDirectoryObject(copyRepository.Setting, bucketName, keyName, data.TargetPath);
            }

            // The recorded destination of a folder always ends in a slash.
            result.DestPath = keyName.EndsWith("/") ? keyName : keyName + "/";
            result.SrcPath = data.TargetPath;
            result.Size = data.Size;
            // AddObject is recorded as ADD in the history; every other action type is recorded as
            // UPLOAD.
            result.ActionType = data.ActionType == TargetObjectData.UploadActionType.AddObject ?
                ExecutionHistoryService.UploadActionEnum.ADD : ExecutionHistoryService.UploadActionEnum.UPLOAD;
            // Failures carry the error GUID as Id; successes get an empty Id.
            result.Id = !result.IsSuccess ? result.ErrorData.GUID : string.Empty;

            return result;
        }

        /// <summary>
        /// どこでもキャビネットへ、ファイルをUPloadする
        /// </summary>
        /// <param name="isCanceled">コールバック：キャンセル判定</param>
        /// <param name="target">どこでもキャビネット接続用オブジェクト</param>
        /// <param name="data">コピー対象</param>
        /// <param name="bucketName">バケット名</param>
        /// <param name="keyName">登録キー</param>
        /// <returns>処理結果</returns>
        private DocabCopyActionResult FileUpload(Func<bool> isCanceled, TargetObjectData data, DocabOperator target, string bucketName, string keyName)
        {
            DocabCopyActionResult result = null;

            if (isCanceled())
            {
                result = new DocabCopyActionResult(false);
                Logger.DebugFormat("{0}処理実行中に処理がキャンセルされました。", this.copyRepository.CopyType());
                result.IsCancel = true;
            }
            else
            {
                // isCanceled is passed to PutFileObject as well as checked before the call.
                result = target.PutFileObject(copyRepository.Setting, bucketName, keyName, data.TargetPath, isCanceled);
            }

            result.DestPath = keyName;
            result.SrcPath = data.TargetPath;
            result.Size = data.Size;
            result.ActionType = data.ActionType == TargetObjectData.UploadActionType.AddObject ?
                ExecutionHistoryService.UploadActionEnum.ADD : ExecutionHistoryService.UploadActionEnum.UPLOAD;
            result.Id = !result.IsSuccess ? result.ErrorData.GUID : string.Empty;

            return result;
        }

        /// <summary>
        /// どこキャビからのコンテンツを削除する
        /// </summary>
        /// <param name="isCanceled">コールバック：キャンセル判定</param>
        /// <param name="target">どこキャビ接続オブジェクト</param>
        /// <param name="data">削除対象</param>
        /// <param name="bucketName">バケット名</param>
        /// <returns></returns>
        private DocabCopyActionResult DeleteObject(Func<bool> isCanceled, TargetObjectData data, DocabOperator target, string bucketName)
        {
            DocabCopyActionResult result = null;
            // A cancel yields a failed result marked IsCancel. The form label is updated here
            // because IsCanceled is not used on this path.
            if (isCanceled())
            {
                result = new DocabCopyActionResult(false);
                waiting.ChangeLabel("削除処理実行中に処理がキャンセルされました。");
                Logger.Debug("削除処理実行中に処理がキャンセルされました。");
                result.IsCancel = true;
            }
            else
            {
                result = target.DeleteObject(copyRepository.Setting, bucketName, data.TargetKeyName);
            }

            result.DestPath = data.TargetKeyName;
            // SettingSrcPath4Delete derives the record's source path from the source and
            // destination keys.
            result.SettingSrcPath4Delete(copyRepository.SourcePathOrKey(), copyRepository.DestinationPathOrKey());
            result.Size = data.Size;
            result.ActionType = ExecutionHistoryService.UploadActionEnum.DELETE;

            return result;
        }

        /// <summary>
        /// ヘルプ表示
        /// </summary>
        /// <param name="argsList">オプション指定</param>
        private void ShowHelp(List<string> argsList)
        {
            // 複数引数がある場合
            if (!argsList[FirstIndex].StartsWith("/?") || argsList.Count > 1)
            {
                // Help must be the first and only argument: "/? /E" and "x /?" both throw.
                throw new ArgumentException(string.Format(Resources.ParametersFraudOfInvalidParam, "/?"));
            }

            Console.WriteLine(Resources.CalnonorHelp);
        }

        /// <summary>
        /// 基本パラメータチェック
        /// </summary>
        /// <param name="argsList">オプション指定</param>
        /// <returns>基本パラメータ指定OK/NG</returns>
        private bool ChkBasicParam(List<string> argsList)
        {
            // A case-insensitive prefix match, so "/user:abc" also counts.
            return argsList.Exists(x =>
                                x.ToUpper().StartsWith("/USER:") ||
                                x.ToUpper().StartsWith("/JOB:"));
        }

        /// <summary>
        /// システム専用パラメータ設定
        /// </summary>
        /// <param name="argsList">オプション指定</param>
        /// <param name="item">コンフィグ情報</param>
        private void SettingOriginalParams(List<string> argsList, ref ConfigSettingItem item)
        {
            // These switches change the process-wide Config instance rather than the item, so they
            // apply in both the job-file path and the normal path.
            var param = argsList.Find(x => x.ToUpper().StartsWith("/API:"));
            if (param != null)
            {
                // API URL
                Config.GetInstance(Config.SystemType.None).Api = param.Substring(5);

                // API変更フラグを有効にしておく
                Config.GetInstance(Config.SystemType.None).RestAPIWasChange = true;
            }

            param = argsList.Find(x => x.ToUpper().StartsWith("/WAIT:"));
            if (param != null)
            {
                // 待機秒数
                int tmp;
                // The text after "/WAIT:", which is six characters, must be an integer from 0 to
                // WaitLimit inclusive; "/WAIT:abc" and "/WAIT:-1" both throw.
                if (int.TryParse(param.Substring(6), out tmp))
                {
                    if (tmp < 0 || tmp > Config.GetInstance(Config.SystemType.None).WaitLimit)
                    {
                        throw new ArgumentException(string.Format("[/WAIT]は{0}秒以内の値を設定してください。", Config.GetInstance(Config.SystemType.None).WaitLimit));
                    }
                    Config.GetInstance(Config.SystemType.None).WaitSecond = tmp;
                }
                else
                {
                    throw new ArgumentException(string.Format(Resources.ParametersFraudOfInvalidParam, "[/WAIT]"));
                }
            }

            // This is a prefix match, so any argument starting with /DIAG turns on the waiting
            // form.
            param = argsList.Find(x => x.ToUpper().StartsWith("/DIAG"));
            if (param != null)
            {
                // 診断モード有効
                Config.GetInstance(Config.SystemType.None).IsShowWaitingFrm = true;
            }
        }

        /// <summary>
        /// 引数設定して初期画面に反映
        /// </summary>
        /// <param name="argsList">引数</param>
        /// <param name="item">初期ローディングの情報</param>
        private void SettingParams(List<string> argsList, ref ConfigSettingItem item)
        {
            // 入力元、入力先のチェック
            SettingBasicParams(argsList, ref item);

            // プロキシ情報を設定
            SettingProxyParams(argsList, ref item);

            // 実行条件を設定
            SettingParameterParams(argsList, ref item);

            // 除外アイテムを設定
            var j = 0;
            // Walks from the third argument, skipping the leading wildcard patterns that
            // SettingBasicParams has already taken, then checks every later argument against the
            // known switches.
            var isParamStarted = false;
            for (var i = ThirdIndex; i < argsList.Count(); i++)
            {
                // コロンつながりの場合は記号を除去
                var splitParam = argsList[i].Split(':');
                // Keeps the part before the first colon, plus a colon when one was present.
                // "/USER:abc" and "/PROXY:host:8080" become "/USER:" and "/PROXY:", while switches
                // without a colon such as "/E" stay whole.
                var param = splitParam.Count() > 1 ? splitParam[0].ToUpper() + ":" : splitParam[0].ToUpper();

                // 最初のパラメータ指定までのワイルドカード指定は読み飛ばす
                if (!isParamStarted)
                {
                    if (!param.StartsWith("/"))
                    {
                        continue;
                    }

                    isParamStarted = true;
                }

                switch (param)
                {

                    // Switches already handled by other setters are accepted here without further
                    // action.
                    case "/JOB:":
                        break;
                    case "/USER:":
                        break;
                    case "/PASS:":
                        break;
                    case "/CRED:":
                        break;
                    case "/PROXY:":
                        break;
                    case "/PROXYUSER:":
                        break;
                    case "/PROXYPASS:":
                        break;
                    case "/E":
                        break;
                    case "/PURGE":
                        break;
                    case "/MIR":
                        break;
                    case "/FFT":
                        break;
                    case "/API:":
                        break;
                    case "/WAIT:":
                        break;
                    case "/DIAG":
                        break;
                    case "/XD":

                        // Collects every following argument up to the next one starting with "/",
                        // skipping repeated /XD, as excluded folder names. For "/XD bin obj /E",
                        // bin and obj are added and the scan stops at /E.
                        for (j = i; j < argsList.Count(); j++)
                        {
                            // /XD-から記述を最後まで読む
                            if (argsList[j].ToUpper().StartsWith("/XD"))
                            {
                                continue;
                            }

                            // 次のパラメータ指定があったらbreak
                            if (argsList[j].StartsWith("/"))
                            {
                                break;
                            }

                            // 読み込んだフォルダ名、ファイル名をリストに格納
                            item.ExcludeItem.Xd.Add(argsList[j]);
                        }

                        // i is set back by one so that the loop's increment lands on the switch
                        // that ended the list.
                        i = j - 1;
                        break;

                    case "/XF":

                        // Same collection rule for excluded file names after /XF.
                        for (j = i; j < argsList.Count(); j++)
                        {
                            // /XF-から記述を最後まで読む
                            if (argsList[j].ToUpper().StartsWith("/XF"))
                            {
                                continue;
                            }

                            // 次のパラメータ指定があったらbreak
                            if (argsList[j].StartsWith("/"))
                            {
                                break;
                            }

                            // 読み込んだフォルダ名、ファイル名をリストに格納
                            item.ExcludeItem.Xf.Add(argsList[j]);
                        }

                        i = j - 1;
                        break;
                    default:
                        // An unknown switch, or a plain argument after the first switch that is
                        // not part of an /XD or /XF list, is rejected.
                        throw new ArgumentException(string.Format(Resources.ParametersFraudOfInvalidParam, argsList[i]));
                }
            }

        }

        /// <summary>
        /// ジョブファイルの設定
        /// </summary>
        /// <param name="argsList">引数リスト</param>
        /// <param name="item">コンフィグ設定</param>
        private void SettingJobParams(List<string> argsList, ref ConfigSettingItem item)
        {
            // 重複チェック
            if (argsList.Count(x => x.ToUpper().StartsWith("/JOB:")) > 1)
            {
                // /JOB: may appear only once.
                throw new ArgumentException(string.Format(Resources.ParametersFraudOfSpecifiedParameter, "/JOB"));
            }

            // CredはPassと併用する
            if (argsList.Exists(x => x.ToUpper().StartsWith("/CRED:") || x.ToUpper().StartsWith("/PASS:")))
            {
                // A password or secret key is accepted only together with /USER:.
                if (!argsList.Exists(y => y.ToUpper().StartsWith("/USER:")))
                {
                    throw new ArgumentException(string.Format(Resources.ParametersFraudOfRequired, "/USER"));
                }
            }

            // /JOB:の位置チェック
            if (!argsList[0].ToUpper().StartsWith("/JOB:"))
            {
                // 入力元、入力先の指定がある場合は3番目に/JOBを指定
                if (!(argsList.Count > 2) || !argsList[2].ToUpper().StartsWith("/JOB:"))
                {
                    // /JOB: must be the first argument, or the third after a source and
                    // destination pair.
                    throw new ArgumentException(string.Format(Resources.ParametersFraudOfSpecifiedParameter, "/JOB"));
                }
            }

            // 他オプションパラメータがあったら処理中止
            var hasJob = false;
            // Arguments up to and including the first /JOB: are passed over by the hasJob flag.
            // Each later argument must be /JOB:, /USER:, /PASS:, /CRED:, /API: or /WAIT:, and copy
            // options belong in the job file.
            foreach (var param in argsList)
            {
                if (!hasJob)
                {
                    hasJob = param.ToUpper().StartsWith("/JOB:");
                    continue;
                }

                if (param.ToUpper().StartsWith("/DEVICE:") ||
                    param.ToUpper().StartsWith("/DIR:") ||
                    param.ToUpper().StartsWith("/DISPFRM:") ||
                    param.ToUpper().StartsWith("/PROXY:") ||
                    param.ToUpper().StartsWith("/PROXYUSER:") ||
                    param.ToUpper().StartsWith("/PROXYPASS:") ||
                    param.ToUpper().StartsWith("IE") ||
                    param.ToUpper().StartsWith("/E") ||
                    param.ToUpper().StartsWith("/PURGE") ||
                    param.ToUpper().StartsWith("/MIR") ||
                    param.ToUpper().StartsWith("/XF") ||
                    param.ToUpper().StartsWith("/XD") ||
                    param.ToUpper().StartsWith("/FFT"))
                {
                    throw new ArgumentException("オプションパラメータが不正です。JOBファイルに記述してください。");
                }

                if (!(param.ToUpper().StartsWith("/JOB:") ||
                    param.ToUpper().StartsWith("/USER:") ||
                    param.ToUpper().StartsWith("/PASS:") ||
                    param.ToUpper().StartsWith("/CRED:") ||
                    param.ToUpper().StartsWith("/API:") ||
                    param.ToUpper().StartsWith("/WAIT:")))
                {
                    throw new ArgumentException(string.Format(Resources.ParametersFraudOfInvalidParam, param));
                }
            }

            // ジョブファイル
            var job = argsList.Find(x => x.ToUpper().StartsWith("/JOB:"));
            if (job != null)
            {
                var jobName = job.Substring("/JOB:".Length);
                var service = new ConfigSettingService();

                // The item read from the XML replaces the one passed in; a null from ReadXml is
                // reported as a read failure.
                item = service.ReadXml(jobName);
                if (item == null)
                {
                    throw new ArgumentException("[/JOB]ファイルの読み込み処理に失敗しました。");
                }

                if (item.IncludeItem.Cf.Count == 0)
                {
                    // A job file without include patterns gets "*.*", meaning every file.
                    item.IncludeItem.Cf.Add("*.*");
                }
            }

            // 入力元と入力先のチェック
            if (!argsList[0].ToUpper().StartsWith("/JOB:"))
            {
                // A source and destination given on the command line override those in the job
                // file. Exactly one of them must carry the DOCAB: prefix, and that side decides
                // the direction.
                var param1 = argsList[0];
                var param2 = argsList[1];

                // どこキャビで判断
                if ((param1.ToUpper().StartsWith(DocabKeyWord) && param2.ToUpper().StartsWith(DocabKeyWord)) ||
                    (!param1.ToUpper().StartsWith(DocabKeyWord) && !param2.ToUpper().StartsWith(DocabKeyWord)))
                {
                    throw new ArgumentException(string.Format(Resources.ParametersFraudOfSpecifiedParameter, "DOCAB"));
                }

                var isUpload = param2.ToUpper().StartsWith(DocabKeyWord);

                item.SettingBasicItem.IsUplodad = isUpload;
                item.SettingBasicItem.SourcePath = isUpload ? param1 : param1.Substring(DocabKeyWord.Length);
                item.SettingBasicItem.DestinationPath = isUpload ? param2.Substring(DocabKeyWord.Length) : param2;
            }

            // Slashes are trimmed from both ends and backslashes from the end, so "/docs/" becomes
            // "docs".
            item.SettingBasicItem.SourcePath = item.SettingBasicItem.SourcePath.Trim('/').TrimEnd('\\');
            item.SettingBasicItem.DestinationPath = item.SettingBasicItem.DestinationPath.Trim('/').TrimEnd('\\');

            // アカウント情報
            job = argsList.Find(x => x.ToUpper().StartsWith("/USER:"));
            if (job != null)
            {
                // A user given on the command line clears the job file's password and secret key,
                // so only credentials given with it are used.
                item.BasicItem.UserId = job.Substring("/USER:".Length);
                item.BasicItem.Password = string.Empty;
                item.BasicItem.SecretAccessKey = string.Empty;
            }

            job = argsList.Find(x => x.ToUpper().StartsWith("/PASS:"));
            if (job != null)
            {
                item.BasicItem.Password = job.Substring("/PASS:".Length);
            }

            var secretKey = argsList.Find(x => x.ToUpper().StartsWith("/CRED:"));
            // job now holds the /PASS: lookup, so the secret key is taken only when no password
            // was given.
            if (job == null && secretKey != null)
            {
                item.BasicItem.SecretAccessKey = secretKey.Substring("/CRED:".Length);
            }

            // The job-file path runs the same command-tool validation that SettingArgs applies to
            // the normal path.
            var resultMessage = item.Validate4CommandTool();
            if (resultMessage.IsNotEmpty())
            {
                throw new ArgumentException(resultMessage);
            }
        }

        /// <summary>
        /// 基本情報の設定
        /// </summary>
        /// <param name="argsList">引数リスト</param>
        /// <param name="item">コンフィグ設定</param>
        private void SettingBasicParams(List<string> argsList, ref ConfigSettingItem item)
        {
            // Source and destination must be the first two arguments, and exactly one of them must
            // start with DOCAB:.
            var param1 = argsList[FirstIndex];
            var param2 = argsList[SecondIndex];

            var result = new ConfigBasicSettingItem();

            // どこキャビで判断
            if (param1.ToUpper().StartsWith(DocabKeyWord) && param2.ToUpper().StartsWith(DocabKeyWord))
            {
                throw new ArgumentException("どこキャビフォルダの指定方法が無効です。");
            }

            if (!param1.ToUpper().StartsWith(DocabKeyWord) && !param2.ToUpper().StartsWith(DocabKeyWord))
            {
                throw new ArgumentException("有効などこキャビフォルダが指定されていません。");
            }

            // どこキャビ判断フラグ 指定のないローカルパスに関しては、指定されたPATHを絶対パスにして返却
            if (param1.ToUpper().StartsWith(DocabKeyWord))
            {
                // A cabinet source means a download.
                result.IsUplodad = false;
                result.IsDownload = true;
                param1 = param1.Substring(DocabKeyWord.Length);
            }
            else if (!Path.IsPathRooted(param1))
            {
                // Relative local paths are resolved against the current directory.
                param1 = Path.GetFullPath(param1);
            }

            // どこキャビ判断フラグ 指定のないローカルパスに関しては、指定されたPATHを絶対パスにして返却
            if (param2.ToUpper().StartsWith(DocabKeyWord))
            {
                result.IsUplodad = true;
                result.IsDownload = false;
                param2 = param2.Substring(DocabKeyWord.Length);
            }
            else if (!Path.IsPathRooted(param2))
            {
                param2 = Path.GetFullPath(param2);
            }

            result.SourcePath = param1.Trim('/').TrimEnd('\\');
            result.DestinationPath = param2.Trim('/').TrimEnd('\\');
            // BasicItem is replaced by this new object, so any earlier basic settings on the item
            // are dropped.
            item.BasicItem = result;

            // ワイルドカードを複数指定可能
            for (var i = 2; i < argsList.Count(); i++)
            {
                // Wildcard patterns sit between the two paths and the first switch. "C:\data
                // DOCAB:docs *.txt *.csv /USER:u" yields *.txt and *.csv.
                if (argsList[i].StartsWith("/"))
                {
                    break;
                }

                item.IncludeItem.Cf.Add(argsList[i]);
            }

            if (item.IncludeItem.Cf.Count == 0)
            {
                // No pattern means every file, "*.*".
                item.IncludeItem.Cf.Add("*.*");
            }

            // アカウント情報を設定
            var user = argsList.Find(x => x.ToUpper().StartsWith("/USER:"));
            var pass = argsList.Find(x => x.ToUpper().StartsWith("/PASS:"));

            if (user != null)
            {
                item.BasicItem.UserId = user.Substring("/USER:".Length);
                // /PASS: is used only together with /USER:.
                if (pass != null)
                {
                    item.BasicItem.Password = pass.Substring("/PASS:".Length);
                }
            }

            user = argsList.Find(x => x.ToUpper().StartsWith("/CRED:"));
            // /CRED: is taken only when no /PASS: is present; the user variable is reused for this
            // lookup.
            if (pass == null && user != null)
            {
                item.BasicItem.SecretAccessKey = user.Substring("/CRED:".Length);
            }

            return;
        }

        /// <summary>
        /// プロキシ情報の設定
        /// </summary>
        /// <param name="argsList">引数リスト</param>
        /// <param name="item">コンフィグ設定</param>
        private void SettingProxyParams(List<string> argsList, ref ConfigSettingItem item)
        {
            // "/PROXYUSER:" and "/PROXYPASS:" do not match this prefix because the character after
            // PROXY differs, so the three switches stay distinct.
            var param = argsList.Find(x => x.ToUpper().StartsWith("/PROXY:"));

            if (param != null)
            {
                // "/PROXY:IE" only turns the proxy on and leaves address and port unset.
                // "/PROXY:host:8080" sets address host and port 8080, and a missing or non-numeric
                // port leaves the port unchanged.
                string[] proxyArray = param.Split(':');
                item.ProxyItem.UseSettingProxy = true;

                if (proxyArray[1].ToUpper() != "IE".ToUpper())
                {
                    item.ProxyItem.ProxyAddress = proxyArray[1];

                    int port;
                    if (proxyArray.Length == 3 && int.TryParse(proxyArray[2], out port))
                    {
                        item.ProxyItem.ProxyPort = port;
                    }
                }
            }

            param = argsList.Find(x => x.ToUpper().StartsWith("/PROXYUSER:"));
            if (param != null)
            {
                // Either proxy credential switch turns on proxy authentication.
                item.ProxyItem.UseProxyAuthorization = true;
                item.ProxyItem.ProxyAccountId = param.Substring("/PROXYUSER:".Length);
            }

            param = argsList.Find(x => x.ToUpper().StartsWith("/PROXYPASS:"));
            if (param != null)
            {
                item.ProxyItem.UseProxyAuthorization = true;
                item.ProxyItem.ProxyPassword = param.Substring("/PROXYPASS:".Length);
            }
        }

        /// <summary>
        /// パラメータ情報の設定
        /// </summary>
        /// <param name="argsList">引数リスト</param>
        /// <param name="item">コンフィグ設定</param>
        private void SettingParameterParams(List<string> argsList, ref ConfigSettingItem item)
        {
            for (var i = 0; i < argsList.Count(); i++)
            {
                // Only exact, case-insensitive matches count, so "/e" sets IsE but "/EX" does not.
                switch (argsList[i].ToUpper())
                {
                    case "/E":
                        item.ParameterItem.IsE = true;
                        break;
                    case "/PURGE":
                        item.ParameterItem.IsPurge = true;
                        break;
                    case "/MIR":
                        item.ParameterItem.IsMir = true;
                        break;
                    case "/FFT":
                        item.ParameterItem.IsFft = true;
                        break;
                }
            }
        }

        /// <summary>
        /// 除外アイテムの設定
        /// </summary>
        /// <param name="argsList">引数リスト</param>
        /// <param name="item">コンフィグ設定</param>
        private void SettingExcludeItemParams(List<string> argsList, ref ConfigSettingItem item)
        {
            // 除外アイテムを設定
            for (var i = 0; i < argsList.Count(); i++)
            {
                // 除外ファイルリスト
                var param = argsList[i];

                // Same collection rule as SettingParams: arguments after /XF up to the next switch
                // become excluded file names, and likewise after /XD for folders.
                if (param.ToUpper().StartsWith("/XF"))
                {
                    for (var j = i; j < argsList.Count(); j++)
                    {
                        // /XF-から記述を最後まで読む
                        if (argsList[j].ToUpper().StartsWith("/XF"))
                        {
                            continue;
                        }

                        // 次のパラメータ指定があったらbreak
                        if (argsList[j].StartsWith("/"))
                        {
                            break;
                        }

                        // 読み込んだフォルダ名、ファイル名をリストに格納
                        item.ExcludeItem.Xf.Add(argsList[j]);
                    }
                }

                if (param.ToUpper().StartsWith("/XD"))
                {
                    for (var j = i; j < argsList.Count(); j++)
                    {
                        // /XD-から記述を最後まで読む
                        if (argsList[j].ToUpper().StartsWith("/XD"))
                        {
                            continue;
                        }

                        // 次のパラメータ指定があったらbreak
                        if (argsList[j].StartsWith("/"))
                        {
                            break;
                        }

                        // 読み込んだフォルダ名、ファイル名をリストに格納
                        item.ExcludeItem.Xd.Add(argsList[j]);
                    }
                }
            }
        }

        /// <summary>
        /// インターネット接続判断
        /// </summary>
        /// <returns>接続中はTrue</returns>
        private bool ChkWhetherOnlineMachine()
        {
            Console.WriteLine(@"ネットワークへの接続状態を確認しています。");
            this.waiting.ChangeLabel("ネットワークへの接続状態を確認しています。");

            int desc;
            var isConnected = true;

            // Internetの接続状態取得不可
            if (!InternetGetConnectedState(out desc, 0))
            {
                // A false return means no connection state could be obtained, which is treated as
                // offline.
                isConnected = false;
            }
            // オフライン判断
            else if ((desc & InternetConnectionOffline) == InternetConnectionOffline)
            {
                // Even when the call succeeds, the InternetConnectionOffline bit in the flags
                // marks the machine as offline.
                isConnected = false;
            }

            if (!isConnected)
            {
                waiting.ChangeLabel("ネットワークへの接続に失敗しました。");
                // The failure is stored in copyResult so callers can simply return without
                // building their own error.
                copyResult = new DocabCopyResult(new DocabErrorData("ネットワークへの接続に失敗しました。"));
            }

            return isConnected;
        }

        /// <summary>
        /// ローカルPCのアップロード対象フォルダの存在チェック
        /// </summary>
        /// <param name="message">異常メッセージ</param>
        /// <returns>存在状態</returns>
        private bool ChkExistsUploadDirectory(ref string message)
        {
            var sourcePathOrKey = copyRepository.SourcePathOrKey();
            Console.WriteLine(@"アップロードフォルダを確認しています。");

            // Three checks run in order: the folder name against Config's disallowed names,
            // existence, then the Hidden attribute. The first failure sets message and returns
            // false.
            var info = new DirectoryInfo(sourcePathOrKey);

            // 登録できないフォルダ名一覧に当てはまる場合
            if (Config.GetInstance(Config.SystemType.None).ContainsDisallowFolderNames(info.Name))
            {
                message = string.Format("アップロード元となるフォルダが登録できないフォルダのため、アップロード処理は中止されます。Path:{0}", sourcePathOrKey);
                Logger.Info(message);
                return false;
            }

            // フォルダの存在チェック
            if (!info.Exists)
            {
                message = string.Format("アップロード元となるフォルダが存在しないため、アップロード処理は中止されます。Path:{0}", sourcePathOrKey);
                Logger.Info(message);
                return false;
            }

            // 隠しフォルダは対象外
            if ((info.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
            {
                message = string.Format("アップロード元となるフォルダが隠しフォルダのため、アップロード処理は中止されます。Path:{0}", sourcePathOrKey);
                Logger.Info(message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// バケット情報取得
        /// </summary>
        /// <param name="target">接続リポジトリ</param>
        /// <returns>バケット情報</returns>
        private DocabGetBucketResult GetBucketData(DocabOperator target)
        {
            // The bucket is fetched once and reused for the life of the instance. A failed fetch
            // is kept as well, so later calls return the same failure without asking the server
            // again.
            if (bucketInfo == null)
            {
                bucketInfo = target.GetBucketData(copyRepository.Setting);

                if (!bucketInfo.IsSuccess)
                {
                    copyResult = new DocabCopyResult(bucketInfo.ErrorData);
                }
            }

            return bucketInfo;
        }

        /// <summary>
        /// ローカルPCのダウンロード対象フォルダの存在チェック
        /// </summary>
        /// <param name="msg">異常メッセージ</param>
        /// <returns>存在状態</returns>
        private bool ChkExistsDownDirectory(ref string msg)
        {
            return true;
        }

        /// <summary>
        /// 指定パスがローカルの対象フォルダ配下かどうか
        /// </summary>
        /// <param name="path">対象のローカルパス</param>
        /// <returns>対象フォルダ配下の場合はtrue</returns>
        private bool IsInsideLocalDirectory(string path)
        {
            try
            {
                var localDirectory = copyRepository.LocalDirectoryPath();
                // An empty local root falls back to the current directory. Both paths are
                // normalized with GetFullPath and stripped of trailing separators before
                // comparison.
                var basePath = (string.IsNullOrEmpty(localDirectory) ? Directory.GetCurrentDirectory() : Path.GetFullPath(localDirectory))
                                    .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                var fullPath = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

                // Appending the separator stops sibling folders from matching by prefix: with base
                // C:\data, C:\data2\x is outside while C:\data\x is inside. Case is ignored.
                return string.Equals(fullPath, basePath, StringComparison.OrdinalIgnoreCase) ||
                       fullPath.StartsWith(basePath + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception ex)
            {
                // Paths that GetFullPath cannot handle are treated as outside the folder.
                Logger.Error(ex.Message, ex);
                return false;
            }
        }
        #endregion

        #region privateサービス

        /// <summary>
        /// 処理キャンセル
        /// </summary>
        /// <param name="isCanceled">処理中からのコールバック</param>
        /// <param name="msg">表示メッセージ</param>
        /// <returns>キャンセルフラグ</returns>
        private bool IsCanceled(Func<bool> isCanceled, string msg)
        {
            //キャンセル処理
            if (isCanceled())
            {
                // Besides updating the label and the debug log, this flags the run-wide copyResult
                // as canceled and writes a cancel entry to the operation log.
                waiting.ChangeLabel(msg);
                Logger.Debug(msg);
                this.copyResult.IsCancel = true;

                OperationLogger.Info(ExecutionHistoryService.GetCancelOperationLogData(msg));

                return true;
            }
            return false;
        }

        /// <summary>
        /// エラーログ出力
        /// </summary>
        /// <param name="errorCase"></param>
        /// <param name="message"></param>
        /// <param name="path"></param>
        private void OutputErrorlogs(DocabErrorCase errorCase, string message, string path)
        {
            // Writes an operation-log record with no file path and action NONE, plus a warning
            // naming the path.
            var outputData = new DocabOutputErrorItem() { ErrorCode = errorCase.ErrorCode, FilePath = string.Empty, ErrorMessage = message };
            OperationLogger.Info(ExecutionHistoryService.GetOperationLogData(outputData, ExecutionHistoryService.UploadActionEnum.NONE));
            Logger.WarnFormat(Resources.SkipMessageLogFormat, message, path);
        }

        /// <summary>
        /// キャンセルの有無、および終了状態に応じたメッセージ表示
        /// </summary>
        /// <param name="r">処理結果</param>
        /// <param name="summary">集計</param>
        /// <returns>処理を中断する場合はtrue</returns>
        private bool IsProceed(DocabCopyActionResult r, CopySummaryItems summary)
        {
            // True means skip the item, and it is returned only after AfterCopyProc has set
            // exitFlg. The given result is then counted as canceled or failed and logged.
            if (r == null || !exitFlg)
            {
                return false;
            }

            if (r.IsCancel)
            {
                summary.CanceledCounts++;
                Console.WriteLine(Resources.ConsoleMessageForCopyCancel);
            }
            else
            {
                summary.FailureCounts++;
                Console.WriteLine(Resources.ConsoleMessageForCopyFail);
            }

            OperationLogger.Info(ExecutionHistoryService.GetOperationLogData(r));

            return true;
        }

        /// <summary>
        /// 処理完了後の後片付け
        /// </summary>
        /// <param name="r">実行結果</param>
        /// <param name="summary">集計</param>
        private void AfterCopyProc(DocabCopyActionResult r, CopySummaryItems summary)
        {
            // 成功
            if (r.IsSuccess)
            {
                // A successful result flagged IsCancel counts as canceled and stops the remaining
                // items through exitFlg.
                if (r.IsCancel)
                {
                    this.copyResult.IsCancel = true;
                    exitFlg = true;
                    summary.CanceledCounts++;
                }
                else
                {
                    summary.SuccessCounts++;
                }
            }
            else
            {
                // 失敗
                summary.FailureCounts++;

                // Every failure is counted, but only error cases whose ErrorDealingType is Stop
                // halt the rest of the run; others let it continue.
                if (r.ErrorData.ErrorCase.ErrorDealingType == DocabErrorCase.DocabErrorDealingEnum.Stop)
                {
                    exitFlg = true;
                }
            }

            // Every finished item, whatever its outcome, gets one operation-log record.
            OperationLogger.Info(ExecutionHistoryService.GetOperationLogData(r));
        }

        /// <summary>
        /// 結果集計
        /// </summary>
        private void OutputSummaly()
        {
            // Uploads and downloads use different summary layouts; the same text goes to the
            // console and to the log.
            Console.WriteLine(this.copyRepository.IsUpload() ? OutputLogsService.OutputCopySummalyLogs(executeSummary) :
                                                               OutputLogsService.OutputDownloadSummalyLogs(executeSummary));
            Logger.Info(this.copyRepository.IsUpload() ? OutputLogsService.OutputCopySummalyLogs(executeSummary) :
                                                         OutputLogsService.OutputDownloadSummalyLogs(executeSummary));
        }
        #endregion
    }
    #endregion
}
