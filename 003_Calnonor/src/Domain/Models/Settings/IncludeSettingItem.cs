/*
 * Holds the "cf" entries in a list that the constructor starts empty. Validate4CommandTool checks
 * each entry with FileOptionValidator in list order. It returns the first failure message the
 * validator reports through ref, or an empty string when every entry passes or the list is empty.
 */
using Calnonor.Validation;
using System.Collections.Generic;

namespace Calnonor.Domain.Models.Settings
{
    /// <summary>
    /// ドコバックアップの対象の保存オプションのアイテムに関するクラスです。
    /// </summary>
    public class IncludeSettingItem
    {
        /// <summary>
        /// <see cref="IncludeSettingItem"/>クラスの新しいインスタンスを生成します。
        /// </summary>
        public IncludeSettingItem()
        {
            Cf = new List<string>();
        }

        /// <summary>
        /// オプションパラメータ「cf」を取得または設定します。
        /// </summary>
        public List<string> Cf { get; set; }

        /// <summary>
        /// 対象の保存オプションの妥当性検証を行います。
        /// </summary>
        /// <returns>
        /// 妥当性検証に成功した場合、<see cref="System.String.Empty"/>。
        /// 失敗した場合、失敗した理由を表す文字列。
        /// </returns>
        public string Validate4CommandTool()
        {
            string errMessage = string.Empty;
            // If a caller assigns null to Cf through the setter, this foreach throws
            // NullReferenceException.
            foreach (var item in this.Cf)
            {
                if (!FileOptionValidator.Validate(item, ref errMessage))
                {
                    return errMessage;
                }
            }

            return string.Empty;
        }
    }
}
