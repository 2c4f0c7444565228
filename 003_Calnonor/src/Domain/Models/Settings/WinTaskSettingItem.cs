/*
 * Holds the task schedule's upload interval. XML stores only the interval's byte ID through
 * IntervalTimeSpan, whose setter maps it back with UploadIntervalItems.Of, so an unknown ID loads
 * as the five-minute default.
 */
namespace Calnonor.Domain.Models.Settings
{
    /// <summary>
    /// Windowsタスクスケジューラ設定のアイテムに関するクラスです。
    /// </summary>
    public class WinTaskSettingItem
    {
        /// <summary>
        /// アップロード間隔アイテムを取得または設定します。
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public UploadIntervalItems Interval { get => this.interval; set => this.interval = value; }

        /// <summary>
        /// アップロード間隔アイテムのIDを取得または設定します。
        /// </summary>
        public byte IntervalTimeSpan { get => this.interval.Id; set => this.interval = UploadIntervalItems.Of(value); }

        [System.Xml.Serialization.XmlIgnore]
        private UploadIntervalItems interval = UploadIntervalItems.Default();
    }
}
