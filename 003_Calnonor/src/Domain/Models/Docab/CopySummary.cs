/*
 * Keeps copy and delete counts in two separate CopySummaryItems and times the run with a Stopwatch
 * that Start and Stop control and Elapsed formats.
 */
using System.Diagnostics;

namespace Calnonor.Domain.Models.Docab
{
    public class CopySummary
    {
        /// <summary>
        /// コピー(アップロード/ダウンロード)の件数
        /// </summary>
        public CopySummaryItems CopySummaryItems { get; set; }

        /// <summary>
        /// 削除の件数
        /// </summary>
        public CopySummaryItems DeleteSummaryItems { get; set; }

        /// <summary>
        /// Calling Start after Stop resumes the Stopwatch rather than resetting it, so paused spans
        /// are left out of the total.
        /// </summary>
        private Stopwatch st = new Stopwatch();

        /// <summary>
        /// <see cref="CopySummary"/>クラスの新しいインスタンスを生成します。
        /// </summary>
        public CopySummary()
        {
            this.CopySummaryItems = new CopySummaryItems();
            this.DeleteSummaryItems = new CopySummaryItems();
        }

        /// <summary>
        /// 計測開始
        /// </summary>
        public void Start()
        {
            this.st.Start();
        }

        /// <summary>
        /// 計測停止
        /// </summary>
        public void Stop()
        {
            this.st.Stop();
        }

        /// <summary>
        /// 経過時間を文字列で返却する
        /// </summary>
        /// <returns>日.時:分:秒形式の経過時間。</returns>
        public string Elapsed()
        {
            // Uses a custom format with escaped separators: 1 day, 2 hours, 3 minutes and 4
            // seconds gives 01.02:03:04.
            return st.Elapsed.ToString("dd\\.hh\\:mm\\:ss");
        }
    }
}
