/*
 * Stores the proxy address, port and optional account, and keeps the password in two forms.
 * Setting ProxyPassword encrypts it into EncryptProxyPassword, and setting EncryptProxyPassword
 * decrypts it back, so the two forms stay in step whichever one is assigned. Only the encrypted
 * form is serialized, because the plain one is XmlIgnore. Validate4CommandTool adds checks only
 * for the features switched on and hands them to the inherited Validate.
 */
using Calnonor.Validation;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Calnonor.Domain.Models.Settings
{
    /// <summary>
    /// ドコバックアップのプロキシ情報の設定のアイテムに関するクラスです。
    /// </summary>
    public class ProxySettingItem : SettingsBase
    {
        /// <summary>
        /// The serialized form of the password, written by SetEncryptProxyPassword.
        /// </summary>
        private string encryptProxyPassword;
        private string pswd;

        /// <summary>
        /// プロキシ情報を使用するかどうかを取得または設定します。
        /// </summary>
        public bool UseSettingProxy { get; set; }

        /// <summary>
        /// プロキシのアドレスを取得または設定します。
        /// </summary>
        public string ProxyAddress { get; set; }

        /// <summary>
        /// プロキシのポートを取得または設定します。
        /// </summary>
        public int? ProxyPort { get; set; }

        /// <summary>
        /// プロキシのアカウントを使用するかどうかを取得または設定します。
        /// </summary>
        public bool UseProxyAuthorization { get; set; }

        /// <summary>
        /// プロキシのアカウント名を取得または設定します。
        /// </summary>
        public string ProxyAccountId { get; set; }

        /// <summary>
        /// プロキシのパスワードを取得または設定します。
        /// </summary>
        [XmlIgnore]
        public string ProxyPassword
        {
            get { return this.pswd; }
            set { this.pswd = value; this.SetEncryptProxyPassword(); }
        }

        /// <summary>
        /// 暗号化されたプロキシのパスワードを取得または設定します。
        /// </summary>
        public string EncryptProxyPassword
        {
            get { return this.encryptProxyPassword; }
            // During XML deserialization only this property is read from the file, so its setter
            // is what restores the plain password.
            set { this.encryptProxyPassword = value; this.DecryptProxyPassword(); }
        }

        /// <summary>
        /// プロキシの設定情報の妥当性検証を行います。
        /// </summary>
        /// <returns>
        /// 妥当性検証に成功した場合、<see cref="System.String.Empty"/>。
        /// 失敗した場合、失敗した理由を表す文字列。
        /// </returns>
        public override string Validate4CommandTool()
        {
            var validateFuncs = new List<Func<string>>();
            if (this.UseSettingProxy)
            {
                // The address must be present, at most 256 bytes long and pass the address format
                // check.
                validateFuncs.Add(() => RequiredValiator.Validate(this.ProxyAddress, "アドレス"));
                validateFuncs.Add(() => MaxByteCountValidator.Validate(this.ProxyAddress, 256, "アドレス"));
                validateFuncs.Add(() => ProxyAddressValidator.Validate(this.ProxyAddress, "アドレス"));
                // ProxyPort is nullable, so an unset port reaches the required check as null.
                validateFuncs.Add(() => RequiredValiator.Validate(this.ProxyPort, "ポート"));
                validateFuncs.Add(() => MaxByteCountValidator.Validate(this.ProxyPort, 5, "ポート"));
                validateFuncs.Add(() => NumericValidator.Validate(this.ProxyPort, 5, 0, "ポート", false));
            }

            // The account checks depend only on UseProxyAuthorization, so they run even when
            // UseSettingProxy is false.
            if (this.UseProxyAuthorization)
            {
                validateFuncs.Add(() => RequiredValiator.Validate(this.ProxyAccountId, "アカウント名"));
                validateFuncs.Add(() => MaxByteCountValidator.Validate(this.ProxyAccountId, 256, "アカウント名"));
                validateFuncs.Add(() => AlphanumericCharacterValidator.Validate(this.ProxyAccountId, "アカウント名"));
                // This checks the plain password, which is already decrypted if the item was
                // loaded through EncryptProxyPassword.
                validateFuncs.Add(() => RequiredValiator.Validate(this.ProxyPassword, "パスワード"));
                validateFuncs.Add(() => MaxByteCountValidator.Validate(this.ProxyPassword, 256, "パスワード"));
                validateFuncs.Add(() => AlphanumericCharacterValidator.Validate(this.ProxyPassword, "パスワード"));
            }

            return this.Validate(validateFuncs);
        }

        private void SetEncryptProxyPassword()
        {
            this.encryptProxyPassword = Repositories.Encrypt.EncryptAES.Encrypt(this.pswd);
        }

        private void DecryptProxyPassword()
        {
            this.pswd = Repositories.Encrypt.EncryptAES.Decrypt(this.encryptProxyPassword);
        }
    }
}
