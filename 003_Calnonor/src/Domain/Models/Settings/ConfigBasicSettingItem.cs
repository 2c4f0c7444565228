/*
 * Adds copy source and destination paths and upload and download switches to the credential
 * settings. New items default to upload on, download off and empty paths, and command-tool
 * validation requires only a login ID.
 */
using Calnonor.Validation;

namespace Calnonor.Domain.Models.Settings
{
    /// <summary>
    /// Docopy環境設定:基本設定関連を格納したモデル
    /// </summary>
    public class ConfigBasicSettingItem : BasicSettingItemAbstract
    {

        private string sourcePath = string.Empty;
        private string destinationPath = string.Empty;

        public string SourcePath { get { return sourcePath; } set { sourcePath = value; } }
        public string DestinationPath { get { return destinationPath; } set { destinationPath = value; } }
        /// <summary>
        /// アップロードを行うか
        /// </summary>
        public bool IsUplodad { get; set; }
        /// <summary>
        /// ダウンロードを行うか
        /// </summary>
        public bool IsDownload { get; set; }

        public ConfigBasicSettingItem()
        {
            this.IsUplodad = true;
            this.IsDownload = false;
        }

        public override string Validate4CommandTool()
        {
            // Returns the required-check message directly instead of going through the Validate
            // chain; an empty message means valid.
            return RequiredValiator.Validate( this.UserId, "ログインID" );
        }
    }
}
