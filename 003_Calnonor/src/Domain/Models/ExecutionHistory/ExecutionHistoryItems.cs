using System;

namespace Calnonor.Domain.Models.ExecutionHistory
{
    public class ExecutionHistoryItems
    {
        /// <summary>
        /// This holds the property name "ColumnNameResult" for code that looks the column up by
        /// name.
        /// </summary>
        public const string ColumnNameResultPropValue = nameof(ColumnNameResult);
        /// <summary>
        /// <see cref="ExecutionHistoryItems"/>クラスの新しいインスタンスを生成します。
        /// </summary>
        public ExecutionHistoryItems()
        {

        }

        /// <summary>
        /// アップロード履歴参照画面で使用する列の定義
        /// </summary>
        #region public enum CsvOutputIndex
        public enum CsvOutputIndex : int
        {
            /// <summary>
            /// レベル。
            /// </summary>
            [EnumUtility.DisplayName("レベル")]
            Level = 0,
            /// <summary>
            /// 操作。
            /// </summary>
            [EnumUtility.DisplayName("操作")]
            Operation,
            /// <summary>
            /// 日付。
            /// </summary>
            [EnumUtility.DisplayName("日付")]
            Datetime,
            /// <summary>
            /// ファイル名。
            /// </summary>
            [EnumUtility.DisplayName("ファイル名")]
            TargetPath,
            /// <summary>
            /// ファイルパス。
            /// </summary>
            [EnumUtility.DisplayName("ファイルパス")]
            FolderPath,
            /// <summary>
            /// サイズ。
            /// </summary>
            [EnumUtility.DisplayName("サイズ")]
            Size,
            /// <summary>
            /// 実行結果
            /// </summary>
            [EnumUtility.DisplayName("実行結果")]
            Result,
            /// <summary>
            /// 詳細
            /// </summary>
            [EnumUtility.DisplayName("詳細")]
            Note,
            /// <summary>
            /// Id
            /// </summary>
            [EnumUtility.DisplayName("Id")]
            Id
        }
        #endregion

        /// <summary>
        /// 列の定義：ログレベル
        /// </summary>
        public string ColumnNameLevel { get; set;}

        /// <summary>
        /// 列の定義：操作
        /// </summary>
        public string ColumnNameOperation { get; set;}

        /// <summary>
        /// 列の定義：アップロード日時
        /// </summary>
        public DateTime ColumnNameDatetime { get; set;}

        /// <summary>
        /// 列の定義：フォルダパス
        /// </summary>
        public string ColumnNameFolderPath { get; set;}

        /// <summary>
        /// 列の定義：ファイル名
        /// </summary>
        public string ColumnNameTargetPath { get; set;}

        /// <summary>
        /// 列の定義：サイズ
        /// </summary>
        public decimal ColumnNameSize { get; set;}

        /// <summary>
        /// 列の定義：実行結果
        /// </summary>
        public string ColumnNameResult { get; set;}

        /// <summary>
        /// 列の定義：詳細
        /// </summary>
        public string ColumnNameNote { get; set;}

        /// <summary>
        /// 列の定義：Id
        /// </summary>
        public string ColumnNameId { get; set;}
    }
}
