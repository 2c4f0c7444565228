/*
 * Requires a login ID, a secret access key and an upload folder for command-tool runs. The three
 * validator results are concatenated, so the message from each of the three checks is kept, not
 * only the first one.
 */
using Calnonor.Validation;
using System.Xml.Serialization;

namespace Calnonor.Domain.Models.Settings
{
    /// <summary>
    /// ドコバックアップ実行用の各設定のアイテムの共通のクラスです。
    /// </summary>
    public class BasicItem : BasicSettingItemAbstract
    {
        /// <summary>
        /// 基本設定の妥当性検証を行います。
        /// </summary>
        /// <returns>
        /// 妥当性検証に成功した場合、<see cref="System.String.Empty"/>。
        /// 失敗した場合、失敗した理由を表す文字列。
        /// </returns>
        public override string Validate4CommandTool()
        {
            return RequiredValiator.Validate(this.UserId, "ログインID") +
                RequiredValiator.Validate(this.SecretAccessKey, "シークレットアクセスキー") +
                RequiredValiator.Validate(this.UploadPath, "アップロード対象フォルダ");
        }
    }
}
