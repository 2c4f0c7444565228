/*
 * Holds lists of files (Xf) and folders (Xd) to leave out, both started empty by the constructor.
 * Validate4CommandTool runs every entry through ExcludeFileOptionValidator, files first and then
 * folders. It returns the first failure message, or an empty string when both lists are empty or
 * all entries pass.
 */
using Calnonor.Validation;
using System.Collections.Generic;

namespace Calnonor.Domain.Models.Settings
{
    /// <summary>
    /// ドコバックアップの対象外の保存オプションのアイテムに関するクラスです。
    /// </summary>
    public class ExcludeSettingItem
    {
        /// <summary>
        /// <see cref="ExcludeSettingItem"/>クラスの新しいインスタンスを生成します。
        /// </summary>
        public ExcludeSettingItem()
        {
            this.Xf = new List<string>();
            this.Xd = new List<string>();
        }

        /// <summary>
        /// 対象外とするファイルを保持するリストを取得または設定します。
        /// </summary>
        public List<string> Xf { get; set; }

        /// <summary>
        /// 対象外とするフォルダを保持するリストを取得または設定します。
        /// </summary>
        public List<string> Xd { get; set; }

        /// <summary>
        /// 対象外の保存オプション（<see cref="Xf"/>プロパティ・<see cref="Xd"/>プロパティ）の妥当性検証を行います。
        /// </summary>
        /// <returns>
        /// 妥当性検証に成功した場合、<see cref="System.String.Empty"/>。
        /// 失敗した場合、失敗した理由を表す文字列。
        /// </returns>
        public string Validate4CommandTool()
        {
            var errMessage = string.Empty;
            foreach (var filePath in this.Xf)
            {
                // The validator fills errMessage through ref. Returning here stops at the first
                // bad entry, so later files and all folders go unchecked.
                if (!ExcludeFileOptionValidator.Validate(filePath, ref errMessage))
                {
                    return errMessage;
                }
            }

            // Folder entries go through the same validator as file entries.
            foreach (var dirPath in this.Xd)
            {
                if (!ExcludeFileOptionValidator.Validate(dirPath, ref errMessage))
                {
                    return errMessage;
                }
            }

            return string.Empty;
        }
    }
}
