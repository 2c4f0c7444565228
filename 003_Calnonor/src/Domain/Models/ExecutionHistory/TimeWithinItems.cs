/*
 * Gathers the log files that sit beside a given log file and keeps each one as a TimeWithinItem in
 * Items. SettingItems appends matches without clearing the list, so a second call adds the same
 * files again. OutputDateDescSort replaces the list with a new one ordered by path.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Calnonor.Domain.Models.ExecutionHistory
{
    /// <summary>
    /// タイムアライン用
    /// </summary>
    public class TimeWithinItems
    {
        /// <summary>
        /// <see cref="TimeWithinItems"/>クラスの新しいインスタンスを生成します。
        /// </summary>
        public TimeWithinItems()
        {
            this.Items = new List<TimeWithinItem>();
        }

        /// <summary>
        /// アイテム
        /// </summary>
        public List<TimeWithinItem> Items { get; private set; }

        /// <summary>
        /// 同じフォルダにログファイルが存在しているか検索し、アイテムを作成する
        /// </summary>
        public void SettingItems(string logFilePath, string settinglogFilePath)
        {
            FileInfo tmp = new FileInfo(logFilePath);
            DirectoryInfo di = new DirectoryInfo(tmp.DirectoryName);
            
            // The pattern uses the whole file name with its extension, so for "app.log" it matches
            // "app.log.<anything>.log" in the same folder.
            foreach (FileInfo fi in di.GetFiles(string.Format("{0}.*.log", tmp.Name)))
            {
                this.Items.Add(new TimeWithinItem(fi.FullName, settinglogFilePath));
            }
        }

        /// <summary>
        /// ソート実施
        /// </summary>
        public void OutputDateDescSort()
        {
            // Orders by the path text, not by OutputDate.
            this.Items = this.Items.OrderByDescending(x => x.FullPath).ToList();
        }
    }

}
