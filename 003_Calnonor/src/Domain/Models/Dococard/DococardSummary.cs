/*
 * Collects three CopySummaryItems tallies (card uploads, image uploads and deletions) and a
 * Stopwatch that times the run. The constructor creates all three tallies, so callers can add to
 * them without null checks. Start and Stop drive the shared stopwatch, and Elapsed formats
 * whatever time it has built up so far.
 */
using Calnonor.Domain.Models.Docab;
using System.Diagnostics;

namespace Calnonor.Domain.Models.Dococard
{
    public class DococardSummary
    {
        /// <summary>
        /// 正常にアップロードされたDococard--名刺--
        /// </summary>
        public CopySummaryItems CardSummaryItems { get; set; }

        /// <summary>
        /// 正常にアップロードされたDococard--画像--
        /// </summary>
        public CopySummaryItems ImageSummaryItems { get; set; }

        /// <summary>
        /// 正常に削除されたファイル
        /// </summary>
        public CopySummaryItems DeleteSummaryItems { get; set; }

        private Stopwatch st = new Stopwatch();

        /// <summary>
        /// <see cref="DococardSummary"/>クラスの新しいインスタンスを生成します。
        /// </summary>
        public DococardSummary()
        {
            this.CardSummaryItems = new CopySummaryItems();
            this.ImageSummaryItems = new CopySummaryItems();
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
            // The escaped separators give day.hour:minute:second, so 1 day 2 h 3 min 4 s becomes
            // "01.02:03:04". Called while the stopwatch runs, it shows the time up to that moment.
            return st.Elapsed.ToString("dd\\.hh\\:mm\\:ss");
        }
    }

}
