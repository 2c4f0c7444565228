using System;
using System.IO;

namespace Calnonor.Domain.Models.ExecutionHistory
{
    /// <summary>
    /// タイムアライン用の１レコード
    /// </summary>
    public class TimeWithinItem
    {

        /// <summary>
        /// <see cref="TimeWithinItem"/>クラスの新しいインスタンスを生成します。
        /// </summary>
        public TimeWithinItem(string path,string logFileName)
        {
            // FullPath has to be set before SetOutputDate runs, because the date is read from that
            // file name.
            this.FullPath = path;
            this.SetOutputDate(logFileName);
        }

        /// <summary>
        /// ファイル名
        /// </summary>
        public string FullPath { get; private set; }

        /// <summary>
        /// 対象日付
        /// </summary>
        public DateTime OutputDate { get; private set; }

        /// <summary>
        /// 有効フラグ
        /// </summary>
        public bool IsInForce { get; private set; }

        /// <summary>
        /// 表示名を取得します。
        /// </summary>
        /// <returns>表示名。</returns>
        public override string ToString()
        {
            return this.OutputDate.ToString("yyyy/MM/dd");
        }

        /// <summary>
        /// OutputDateを設定する
        /// </summary>
        private void SetOutputDate(string logFileName)
        {
            // For a file "app.log.20240105.log" and logFileName "app.log", the suffix ".20240105"
            // is trimmed to "20240105", made "2024/01/05" and then parsed.
            DateTime tmp;
            // Substring throws when the file name is shorter than logFileName. A suffix of fewer
            // than six characters is not a date and marks the item as not in force.
            string suffix = Path.GetFileNameWithoutExtension(new FileInfo(this.FullPath).Name).Substring(logFileName.Length).Trim('.');
            if (suffix.Length >= 6 && DateTime.TryParse(suffix.Insert(6, "/").Insert(4, "/"), out tmp))
            {
                this.OutputDate = tmp;
                this.IsInForce = true;
            }
            else
            {
                // An unparsable name leaves OutputDate at DateTime.MinValue and marks the item as
                // not in force.
                this.IsInForce = false;
            }
        }
    }
}
