/*
 * Holds the full setting set for a command-tool run: basic, proxy, parameter, include and exclude
 * items, all created in the constructor so none starts null. Validate4CommandTool queues each
 * section's check as a deferred function and passes the list to the inherited Validate. Only when
 * that yields no message does it rewrite the chosen local path as an absolute one. GetUserAgent
 * builds the user-agent string from the device ID returned by DeviceId.GetByFile.
 */
using Calnonor.Validation;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Calnonor.Domain.Models.Settings
{
    /// <summary>
    /// ドコバックアップ実行設定のアイテムです。
    /// </summary>
    public class ConfigSettingItem : SettingItemAbstract
    {
        /// <summary>
        /// <see cref="ConfigSettingItem"/>クラスの新しいインスタンスを生成します。
        /// </summary>
        public ConfigSettingItem()
            : base()
        {
            this.BasicItem = new ConfigBasicSettingItem();
            this.ProxyItem = new ProxySettingItem();
            this.ParameterItem = new ParameterSettingItem();
            this.IncludeItem = new IncludeSettingItem();
            this.ExcludeItem = new ExcludeSettingItem();
        }

        /// <summary>
        /// ドコバックアップの基本設定のアイテムを取得または設定します。
        /// </summary>
        [XmlIgnore]
        public ConfigBasicSettingItem SettingBasicItem
        {
            // The "as" cast returns null when BasicItem holds another BasicSettingItemAbstract
            // subtype, for example a plain BasicItem.
            get { return this.BasicItem as ConfigBasicSettingItem; }
            set { this.BasicItem = value; }
        }

        /// <summary>
        /// オプションパラメータのアイテムを取得または設定します。
        /// </summary>
        public ParameterSettingItem ParameterItem { get; set; }

        /// <summary>
        /// 対象の保存オプションのアイテムを取得または設定します。
        /// </summary>
        public IncludeSettingItem IncludeItem { get; set; }

        /// <summary>
        /// 対象外の保存オプションのアイテムを取得または設定します。
        /// </summary>
        public ExcludeSettingItem ExcludeItem { get; set; }

        /// <summary>
        /// すべてのプロパティのコマンドツール実行時の妥当性検証を行います。
        /// </summary>
        /// <returns>
        /// 妥当性検証に成功した場合、<see cref="System.String.Empty"/>。
        /// 失敗した場合、失敗した理由を表す文字列。
        /// </returns>
        public override string Validate4CommandTool()
        {
            var validateFuncs = new List<Func<string>>();
            validateFuncs.Add(() => this.BasicItem.Validate4CommandTool());
            var cbsi = this.BasicItem.As<ConfigBasicSettingItem>();
            // For upload runs the folder check gets the source path; for all other runs it gets
            // the destination path.
            validateFuncs.Add(() => ExistsLocalFolderValidator.Validate(this,
                cbsi.IsUplodad ? cbsi.SourcePath : cbsi.DestinationPath));
            validateFuncs.Add(() => this.ProxyItem.Validate4CommandTool());
            validateFuncs.Add(() => this.ParameterItem.Validate4CommandTool());
            validateFuncs.Add(() => this.IncludeItem.Validate4CommandTool());
            validateFuncs.Add(() => this.ExcludeItem.Validate4CommandTool());
            var errMsg = this.Validate(validateFuncs);
            if (errMsg.IsNotEmpty())
            {
                return errMsg;
            }

            // Once every check has passed, the same chosen path is made absolute against the
            // process's current directory, so "data" under C:\work becomes C:\work\data.
            // Validation therefore also changes the stored setting.
            var path = cbsi.IsUplodad ? cbsi.SourcePath : cbsi.DestinationPath;
            if (this.SettingBasicItem.IsUplodad)
            {
                this.SettingBasicItem.SourcePath = Path.GetFullPath(path);
            }
            else
            {
                this.SettingBasicItem.DestinationPath = Path.GetFullPath(path);
            }

            return string.Empty;
        }

        /// <summary>
        /// UserAgent情報を取得します。
        /// </summary>
        /// <returns>UserAgent情報。</returns>
        public override string GetUserAgent()
        {
            return Repositories.Net.UserAgent.GetUserAgentInfo(Repositories.Devices.DeviceId.GetByFile());
        }
    }
}
