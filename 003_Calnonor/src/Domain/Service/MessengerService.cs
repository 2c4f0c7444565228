/*
 * Decides from the error log whether a dialog must be shown for the run whose key is the first
 * command-line argument, and picks the row to show. IsNeedToPopupDisplay loads the log CSV into
 * the shared table dt, then runs the private checks in a fixed order. A general error ends with no
 * dialog; otherwise the error count is taken, a cancel row is preferred, and failing that the
 * first qualifying error row is chosen. The checks only read dt, so they depend on that load. The
 * static helpers build four-field rows in the key, code, path, message layout whose columns
 * ReadCSVToDataTable creates.
 */
using Calnonor.Domain.Models.Docab;
using Calnonor.Domain.Models.Configuration;
using Calnonor.Domain.Repositories.IO;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Reflection;
using Calnonor.Utilities.Common;
using Calnonor.Utilities.Utilities;


namespace Calnonor.Domain.Service
{
    public class MessengerService
    {
        /// <summary>
        /// The shared instance is created on the first GetInstance call. dt holds the error log and
        /// is only filled once IsNeedToPopupDisplay has found a log file.
        /// </summary>
        private static MessengerService sv = null;
        private DataTable dt;

        private MessengerService() { }

        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// ErrorCount and DisplayErrorItem are set only as side effects of IsNeedToPopupDisplay, so
        /// read them after it returns.
        /// </summary>
        public int ErrorCount { get; private set; }
        public DocabOutputErrorItem DisplayErrorItem { get; private set; }
        public static MessengerService GetInstance()
        {
            if (sv == null)
            {
                sv = new MessengerService();
            }

            return sv;
        }

        /// <summary>
        /// CLI実行結果のエラーログ出力データを作成
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static string GetErrorLogData(DocabOutputErrorItem item)
        {
            // Fields are written in the order key, code, path, message, matching the four columns
            // that ReadCSVToDataTable creates.
            string log = "\"{0}\",\"{1}\",\"{2}\",\"{3}\"".FormatString(
                         item.ErrorKey,
                         item.ErrorCode,
                         item.FilePath,
                         item.ErrorMessage);
            return log;
        }

        /// <summary>
        /// CLI実行結果のお知らせデータを作成
        /// </summary>
        /// <param name="key"></param>
        /// <param name="notices"></param>
        /// <returns></returns>
        public static string GetNoticeLogData(string key, DocabGetNoticeResult notices)
        {
            var sb = new StringBuilder();
            // All notices collapse into one row. Each adds a "■" title line and its text, plus a
            // file line when IsUpdate is true. Lines end in CRLF, so the message field spans
            // several lines.
            foreach (DocabNoticeData notice in notices.NoticeDatas)
            {
                sb.AppendFormat("■ {0}\r\n", notice.TitleOfType());
                sb.AppendFormat("{0}\r\n", notice.Text);
                sb.AppendIf(notice.IsUpdate(),$"ファイル：{notice.File}\r\n");
            }
            // The row uses the DocabNotice code and an empty path. SetErrorCount excludes this
            // code, so notice rows never add to ErrorCount.
            string log = "\"{0}\",\"{1}\",\"{2}\",\"{3}\"".FormatString(
                         key,
                         DocabErrorCase.DocabNotice.ErrorCode,
                         string.Empty,
                         sb.ToSafeString());
            return log;
        }

        public static List<DocabOutputErrorItem> ReadCSVData(String fileName)
        {
            char splitch = ',';
            return CsvReader.ReadCSVDataToDocabOutputErrorItem(fileName, splitch.ToString());
        }

        public static DataTable ReadCSVToDataTable(string fileName)
        {
            List<DocabOutputErrorItem> items = ReadCSVData(fileName);

            // Columns are named to match the private checks below, which read ErrorKey, ErrorCode
            // and FilePath by name.
            DataTable t = new DataTable(typeof(DocabOutputErrorItem).Name);
            t.Columns.Add("ErrorKey", typeof(string));
            t.Columns.Add("ErrorCode", typeof(string));
            t.Columns.Add("FilePath", typeof(string));
            t.Columns.Add("ErrorMessage", typeof(string));

            foreach (DocabOutputErrorItem item in items)
            {
                DataRow row = t.NewRow();
                row["ErrorKey"] = item.ErrorKey;
                row["ErrorCode"] = item.ErrorCase;
                row["FilePath"] = item.FilePath;
                row["ErrorMessage"] = item.ErrorMessage;

                t.Rows.Add(row);
            }

            return t;
        }

        /// <summary>
        /// ダイアログ表示が必要かを判定
        /// </summary>
        /// <returns></returns>
        public bool IsNeedToPopupDisplay()
        {
            // GetCommandLineArgs puts the program path at index 0, so the key is the first real
            // argument. With no such argument there is nothing to match, and no dialog is shown.
            string[] param = System.Environment.GetCommandLineArgs();

            // キーがない場合は処理終了
            if (param.Length <= 1)
            {
                Logger.WarnFormat("パラメータにはキーを指定する必要があります(パラメータ：{0})", System.Environment.CommandLine);
                return false;
            }

            string key = param[1];

            // ログファイルが存在しない場合は処理終了
            string errorLogPath = GetErrorLogFilePath();
            if (errorLogPath.IsEmpty())
            {
                return false;
            }
            
            // dt is replaced on each call, and every check below filters its rows by key.
            dt = ReadCSVToDataTable(errorLogPath);


            // アプリケーションレベルで問題が発生した場合は処理終了
            if (HasGeneralError(key))
            {
                // Returning here skips SetErrorCount, so ErrorCount and DisplayErrorItem keep
                // whatever values they had before.
                return false;
            }

            // エラー件数を取得
            SetErrorCount(key);

            // 中止処理があった場合は優先表示
            if (HasCancelDatas(key))
            {
                // Cancel rows win over error rows even when both exist. DisplayErrorItem then
                // holds the first cancel row for the key.
                return true;
            }

            // エラーがあった場合は表示
            if (HasErrorDatas(key))
            {
                return true;
            }

            Logger.Info("出力対象となるメッセージが見つかりませんでした。");
            return false;
        }

        /// <summary>
        /// 重大ではないが処理を止めてよいエラーがあった場合はダイアログ表出力か
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        private bool HasGeneralError(string key)
        {
            // Maps each row's code through DocabErrorCase.Of and reports whether any row for the
            // key has GeneralError level.
            return dt.AsEnumerable()
                     .Select(row => new { row, errKey = row.Field<string>("ErrorKey") })
                     .Select(a => new { a, errCase = DocabErrorCase.Of(a.row.Field<string>("ErrorCode")) })
                     .Where(a => a.a.errKey== key && 
                                 a.errCase.ErrorType == DocabErrorCase.DocabErrorLevelEnum.GeneralError)
                     .Select(a => a.a.row).Count() > 0;

        }

        /// <summary>
        /// エラー件数を取得（対象：通知以外）
        /// </summary>
        /// <param name="key"></param>
        private void SetErrorCount(string key)
        {
            // Counts rows for the key whose code is not the notice code. Cancel rows and error
            // rows of every level are counted too.
            this.ErrorCount = dt.AsEnumerable()
                .Select(row => new { row, errKey = row.Field<string>("ErrorKey") })
                .Select(a => new { a, errCode = a.row.Field<string>("ErrorCode") })
                .Where(a => a.a.errKey == key && a.errCode != DocabErrorCase.DocabNotice.ErrorCode)
                .Select(a => a.a.row).Count();
        }

        /// <summary>
        /// 中止通知があったかどうか
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        private bool HasCancelDatas(string key)
        {
            // Compares the raw code string instead of mapping it through DocabErrorCase.Of. The
            // first matching row in table order is shown.
            var rows = dt.AsEnumerable()
                .Select(row => new { row, errKey = row.Field<string>("ErrorKey") })
                .Select(a => new { a, errCode = a.row.Field<string>("ErrorCode") })
                .Where(a => a.a.errKey == key && a.errCode == DocabErrorCase.RunningCancel.ErrorCode)
                .Select(a => a.a.row);

            if (rows.Count() > 0)
            {
                SetDisplayErrorItem(rows.First());
                return true;
            }
            return false;
        }

        /// <summary>
        /// エラーログが存在しているか確認
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        private bool HasErrorDatas(string key)
        {
            // エラーログの中で、表示対象となるエラー判定を行う
            foreach ( DataRow row in dt.AsEnumerable()
                                .Select(row => new {row, errKey = row.Field<string>("ErrorKey")})
                                .Where(a => a.errKey == key )
                                .Select(a => a.row))
            {
                // Rows are visited in table order, so the first qualifying row is the one shown.
                DocabErrorCase errorCase = DocabErrorCase.Of(row["ErrorCode"].ToString());

                // 対象のエラーコードが存在していれば処理終了
                if (errorCase != DocabErrorCase.FileOrFolderIsHidden &&
                   errorCase.ErrorType == DocabErrorCase.DocabErrorLevelEnum.InabilityToContinueError ||
                   errorCase == DocabErrorCase.TaskServiceIsNotRunning)
                {
                    // The condition groups as (not FileOrFolderIsHidden and cannot-continue level)
                    // or TaskServiceIsNotRunning. TaskServiceIsNotRunning therefore qualifies
                    // whatever its level.
                    SetDisplayErrorItem(row);
                    return true;
                }

                // 未知のエラー発生の場合は、それより前に表示対象エラーが存在しているか確認
                if (errorCase.ErrorType == DocabErrorCase.DocabErrorLevelEnum.InabilityToContinueError)
                {
                    // Only a FileOrFolderIsHidden row at cannot-continue level reaches this point,
                    // since any other such row has already returned above. The query looks for
                    // rows under a different key with the same code and file path. If there are
                    // none, this row is shown; otherwise the loop moves on.
                    var beforeRows = dt.AsEnumerable()
                    .Select(row2 => new { row2, errKey = row2.Field<string>("ErrorKey") })
                    .Select(a => new { a, errCode = a.row2.Field<string>("ErrorCode") })
                    .Select(a => new { a, filePath = a.a.row2.Field<string>("FilePath") })
                    .Where(a => a.a.errCode == row["ErrorCode"].ToString() &&
                                a.filePath == row["FilePath"].ToString() &&
                                a.a.a.errKey != key)
                    .Select(a => a.a.a.row2);

                    if (beforeRows.FirstOrDefault() == null)
                    {
                        // それより前に存在していなければ、当該エラーを表示して処理終了
                        SetDisplayErrorItem(row);
                        return true;
                    }
                }
            }
            return false;
        }

        private string GetErrorLogFilePath()
        {
            // The path is the log directory plus the configured file name. A missing file is
            // logged and returned as an empty string, which IsNeedToPopupDisplay treats as nothing
            // to show.
            string path = Path.Combine(SettingPathsStorageLocation.LogDirectoryPath, Config.GetInstance().ErrorLogFileName);

            if (path.IsEmpty() || FileUtils.IsExistFile(path).Negate())
            {
                Logger.InfoFormat("有効なログファイルが見つからないため、処理を終了します(Path:{0})", path);
                return string.Empty;
            }

            return path;
        }

        /// <summary>
        /// 画面表示用の内容を代入
        /// </summary>
        /// <param name="row"></param>
        private void SetDisplayErrorItem(DataRow row)
        {
            // A new item replaces the previous one, copying the four columns of the chosen row.
            this.DisplayErrorItem = new DocabOutputErrorItem();
            this.DisplayErrorItem.ErrorCode = row["ErrorCode"].ToSafeString();
            this.DisplayErrorItem.ErrorKey = row["ErrorKey"].ToSafeString();
            this.DisplayErrorItem.ErrorMessage = row["ErrorMessage"].ToSafeString();
            this.DisplayErrorItem.FilePath = row["FilePath"].ToSafeString();
        }

    }
}
