/*
 * Settings for the periodic automatic upload: a plain BasicItem, a Windows task schedule, a proxy
 * item and a device ID. The device ID follows the same two-form pattern as the proxy password.
 * DeviceId is XmlIgnore and encrypts on set, while EncryptedDeviceId is the serialized form and
 * decrypts on set. PublishDeviceId issues a new ID through that setter, and GetUserAgent uses the
 * stored ID instead of reading one from a file.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Calnonor.Validation;

namespace Calnonor.Domain.Models.Settings
{
    /// <summary>
    /// 一定時間ごとの自動アップロードの設定のアイテムに関するクラスです。
    /// </summary>
    public class RegularlySettingItem : SettingItemAbstract
    {
        private string encryptedDeviceId;

        private string deviceId;

        /// <summary>
        /// <see cref="RegularlySettingItem"/>クラスの新しいインスタンスを生成します。
        /// </summary>
        public RegularlySettingItem()
            : base()
        {
            // BasicItem here is the base variant, whose check requires a login ID, a secret key
            // and an upload folder.
            this.BasicItem = new BasicItem();
            this.TaskItem = new WinTaskSettingItem();
            this.ProxyItem = new ProxySettingItem();
        }

        /// <summary>
        /// デバイスIDを取得または設定します。
        /// </summary>
        [XmlIgnore]
        public string DeviceId { get => this.deviceId; set { this.deviceId = value; this.EncryptDeviceId(); } }

        /// <summary>
        /// 暗号化されたデバイスIDを取得または設定します。
        /// </summary>
        public string EncryptedDeviceId { get => encryptedDeviceId; set { this.encryptedDeviceId = value; this.DecryptDeviceId(); } }

        /// <summary>
        /// タスクスケジューラの設定のアイテムを取得または設定します
        /// </summary>
        public WinTaskSettingItem TaskItem { get; set; }

        /// <summary>
        /// 新しいデバイスIDを発行します。
        /// </summary>
        public void PublishDeviceId()
        {
            // Assigning through the property rather than the field keeps the encrypted copy in
            // step with the new ID.
            this.DeviceId = Repositories.Devices.DeviceId.Publish();
        }

        /// <summary>
        /// 一定時間ごとの自動アップロードの設定のプロパティのコマンドツール実行時の妥当性検証を行います。
        /// </summary>
        /// <returns>
        /// 妥当性検証に成功した場合、<see cref="System.String.Empty"/>。
        /// 失敗した場合、失敗した理由を表す文字列。
        /// </returns>
        public override string Validate4CommandTool()
        {
            // TaskItem is not part of this check.
            var validateFuncs = new List<Func<string>>();
            validateFuncs.Add(() => this.BasicItem.Validate4CommandTool());
            validateFuncs.Add(() => this.ProxyItem.Validate4CommandTool());
            // Reads the decrypted field, so an item loaded from XML is checked against the ID
            // recovered from EncryptedDeviceId.
            validateFuncs.Add(() => RequiredValiator.Validate(this.deviceId, "デバイスID"));
            return this.Validate(validateFuncs);
        }

        /// <summary>
        /// UserAgent情報を取得します。
        /// </summary>
        /// <returns>UserAgent情報。</returns>
        public override string GetUserAgent()
        {
            return Repositories.Net.UserAgent.GetUserAgentInfo(this.DeviceId);
        }

        /// <summary>
        /// 暗号化された、デバイスIDを復号化します。
        /// </summary>
        private void DecryptDeviceId()
        {
            this.deviceId = Repositories.Encrypt.EncryptAES.Decrypt(this.encryptedDeviceId);
        }

        /// <summary>
        /// デバイスIDを暗号化します。
        /// </summary>
        private void EncryptDeviceId()
        {
            this.encryptedDeviceId = Repositories.Encrypt.EncryptAES.Encrypt(this.deviceId);
        }
    }
}
