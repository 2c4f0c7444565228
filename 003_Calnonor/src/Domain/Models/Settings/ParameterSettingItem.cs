using Calnonor.Validation;

namespace Calnonor.Domain.Models.Settings
{
    /// <summary>
    /// ドコバックアップのパラメータのアイテムに関するクラスです。
    /// </summary>
    public class ParameterSettingItem : SettingsBase
    {
        /// <summary>
        /// <see cref="ParameterSettingItem"/>クラスの新しいインスタンスを生成します。
        /// </summary>
        public ParameterSettingItem()
        {
            // All four switches start off, so a switch is applied only when it is set explicitly.
            this.IsE = false;
            this.IsPurge = false;
            this.IsMir = false;
            this.IsFft = false;
        }

        /// <summary>
        /// オプションパラメータ「/e」を取得または設定します。
        /// </summary>
        public bool IsE { get; set; }

        /// <summary>
        /// オプションパラメータ「/PURGE」を取得または設定します。
        /// </summary>
        public bool IsPurge { get; set; }

        /// <summary>
        /// オプションパラメータ「/MIR」を取得または設定します。
        /// </summary>
        public bool IsMir { get; set; }

        /// <summary>
        /// オプションパラメータ「/FFT」を取得または設定します。
        /// </summary>
        public bool IsFft { get; set; }
    }
}
