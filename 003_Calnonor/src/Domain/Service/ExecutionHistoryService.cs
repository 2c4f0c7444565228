/*
 * Builds single execution-history rows and reads history files back into items or a DataTable.
 * Each row is nine double-quoted, comma-separated fields. Every static builder fills the same
 * field order: level, action, timestamp, source path, destination path, size, result, message and
 * id. The level, action and result fields are filled by passing values of the three enums through
 * EnumUtility.DisplayName. The column-name properties expose the constant column keys to callers,
 * and the reading itself is delegated to CsvReader.
 */
using Calnonor.Domain.Models.Docab;
using Calnonor.Domain.Models.ExecutionHistory;
using Calnonor.Domain.Repositories.IO;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace Calnonor.Domain.Service
{
    public class ExecutionHistoryService
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// These are the result field values. FAIL is the fixed result of every builder except the
        /// one taking a DocabCopyActionResult, which writes that result's own value.
        /// </summary>
        public enum DocabResultEnum
        {
            [EnumUtility.DisplayName("成功")]
            SUCCESS,

            [EnumUtility.DisplayName("失敗")]
            FAIL,

            [EnumUtility.DisplayName("中止")]
            CANCEL
        }

        /// <summary>
        /// These are the level field values. CANCEL is written by the cancel builder, and ERROR by
        /// the error-item and skip builders.
        /// </summary>
        public enum InfoLevelEnum
        {
            [EnumUtility.DisplayName("情報")]
            INFO,

            [EnumUtility.DisplayName("エラー")]
            ERROR,

            [EnumUtility.DisplayName("中止")]
            CANCEL
        }

        /// <summary>
        /// These are the action field values. NONE is the default when the caller gives no action,
        /// and it is fixed for cancel and skip rows.
        /// </summary>
        public enum UploadActionEnum
        {
            [EnumUtility.DisplayName("追加")]
            ADD,

            [EnumUtility.DisplayName("更新")]
            UPDATE,

            [EnumUtility.DisplayName("削除")]
            DELETE,

            [EnumUtility.DisplayName("アップロード")]
            UPLOAD,

            [EnumUtility.DisplayName("ダウンロード")]
            DOWNLOAD,

            [EnumUtility.DisplayName("その他")]
            NONE
        }

        /// <summary>
        /// These are the column keys, exposed read-only through the ColumnName properties below.
        /// </summary>
        private const string Level = "level";
        private const string Operation = "operation";
        private const string Datetime = "datetime";
        private const string Result = "result";
        private const string FolderPath = "folderPath";
        private const string TargetPath = "targetPath";
        private const string Size = "size";
        private const string Note = "note";
        private const string Id = "id";

        public string ColumnNameLevel => Level;

        public string ColumnNameOperation => Operation;

        public string ColumnNameDatetime => Datetime;

        public string ColumnNameResult => Result;

        public string ColumnNameFolderPath => FolderPath;

        public string ColumnNameTargetPath => TargetPath;

        public string ColumnNameSize => Size;

        public string ColumnNameNote => Note;

        public string ColumnNameId => Id;

        /// <summary>
        /// スクリプト及びCLIの結果をもとに実行履歴データを作成
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public static string GetOperationLogData(DocabCopyActionResult result)
        {
            // Every field comes from the result except the timestamp, which is taken at call time.
            // A null ErrorData writes an empty message field instead of throwing.
            string logData = "\"{0}\",\"{1}\",\"{2}\",\"{3}\",\"{4}\",\"{5}\",\"{6}\",\"{7}\",\"{8}\"".FormatString(
                                 EnumUtility.DisplayName(result.InfoMessage),
                                 EnumUtility.DisplayName(result.ActionType),
                                 DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"),
                                 result.SrcPath,
                                 result.DestPath,
                                 result.Size,
                                 EnumUtility.DisplayName(result.Result),
                                 result.ErrorData == null ? string.Empty : result.ErrorData.ErrorMessage,
                                 result.Id);

            return logData;
        }

        /// <summary>
        /// エラーログ出力データから実行履歴データへ変換
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public static string GetOperationLogData(DocabOutputErrorItem result, UploadActionEnum type = UploadActionEnum.NONE)
        {
            // Maps one error item to a failed history row with level fixed to ERROR and result
            // fixed to FAIL. Only the path, action and message vary, and the destination, size and
            // id fields are left empty. The path field falls back to string.Empty when IsNotEmpty
            // is false.
            string logData = "\"{0}\",\"{1}\",\"{2}\",\"{3}\",\"{4}\",\"{5}\",\"{6}\",\"{7}\",\"{8}\"".FormatString(
                                 EnumUtility.DisplayName(InfoLevelEnum.ERROR),
                                 EnumUtility.DisplayName(type),
                                 DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"),
                                 result.FilePath.IsNotEmpty() ? result.FilePath : string.Empty,
                                 string.Empty,
                                 string.Empty,
                                 EnumUtility.DisplayName(DocabResultEnum.FAIL),
                                 result.ErrorMessage,
                                 string.Empty);
            return logData;
        }

        /// <summary>
        /// 処理中止データを実行履歴データを作成
        /// </summary>
        /// <returns></returns>
        public static string GetCancelOperationLogData(string msg)
        {
            // Cancel rows carry level CANCEL but result FAIL. The action is NONE, and the message
            // is the only detail.
            string logData = "\"{0}\",\"{1}\",\"{2}\",\"{3}\",\"{4}\",\"{5}\",\"{6}\",\"{7}\",\"{8}\"".FormatString(
                                 EnumUtility.DisplayName(InfoLevelEnum.CANCEL),
                                 EnumUtility.DisplayName(UploadActionEnum.NONE),
                                 DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"),
                                 string.Empty,
                                 string.Empty,
                                 string.Empty,
                                 EnumUtility.DisplayName(DocabResultEnum.FAIL),
                                 msg,
                                 string.Empty);

            return logData;
        }

        /// <summary>
        /// Has the same shape as the cancel row, but with level ERROR and the skipped path in the
        /// source-path field.
        /// </summary>
        public static string GetSkipOperationLogData(string msg, string path)
        {
            string logData = "\"{0}\",\"{1}\",\"{2}\",\"{3}\",\"{4}\",\"{5}\",\"{6}\",\"{7}\",\"{8}\"".FormatString(
                                 EnumUtility.DisplayName(InfoLevelEnum.ERROR),
                                 EnumUtility.DisplayName(UploadActionEnum.NONE),
                                 DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"),
                                 path,
                                 string.Empty,
                                 string.Empty,
                                 EnumUtility.DisplayName(DocabResultEnum.FAIL),
                                 msg,
                                 string.Empty);
            return logData;
        }

        public List<ExecutionHistoryItems> ReadCSVData(String fileName)
        {
            // Parsing and mapping to ExecutionHistoryItems happen in CsvReader. Only the comma
            // separator is chosen here, passed as a string.
            char splitch = ',';
            return CsvReader.ReadCSVDataToExecutionHistoryItems(fileName, splitch.ToString());
        }

        public DataTable ReadCSVToDataTable(string fileName = "")
        {
            // An empty fileName skips reading, so ConvertToDataTable receives an empty list and
            // the table has no rows.
            List<ExecutionHistoryItems> items = new List<ExecutionHistoryItems>();

            if (fileName.IsNotEmpty())
            {
                items = ReadCSVData(fileName);
            }

            return CsvReader.ConvertToDataTable(items);
        }
    }
}
