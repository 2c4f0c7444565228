/*
 * Keeps a user's login credentials and a derived access key in step. Setting UserId or Password
 * re-derives SecretAccessKey once both are non-empty, then encrypts it into
 * EncryptSecretAccessKey, whose setter decrypts it back into SecretAccessKey. Password and
 * SecretAccessKey are excluded from XML, so of these members a stored item keeps UserId,
 * UploadPath and the encrypted key. Loading it restores SecretAccessKey by decryption without
 * needing the password.
 */
using Calnonor.Domain.Repositories.Authorization;
using Calnonor.Domain.Repositories.Encrypt;
using Calnonor.Validation;
using System.Xml.Serialization;
using Calnonor.Domain.Models.Configuration;

namespace Calnonor.Domain.Models.Settings
{
    public abstract class BasicSettingItemAbstract : SettingsBase
    {
        /// <summary>
        /// upload PV API用アップロードパス item2
        /// </summary>
        public string UploadPath { get; set; }

        /// <summary>
        /// ユーザＩＤ。item1
        /// </summary>
        private string userid;
        public string UserId
        {
            get
            {
                return userid;
            }
            set
            {
                userid = value;
                // Order matters: the key must be derived before it can be encrypted. Either call
                // returns early while the other credential is still empty.
                this.SetSecretAccessKey();
                this.SetEncryptSecretAccessKey();
            }
        }

        /// <summary>
        /// パスワード。item1
        /// </summary>
        private string pswd;
        [XmlIgnore]
        public string Password
        {
            get
            {
                return pswd;
            }
            set
            {
                pswd = value;
                this.SetSecretAccessKey();
                this.SetEncryptSecretAccessKey();
            }
        }

        [XmlIgnore]
        // ユーザＩＤとパスワードから生成されるシークレットアクセスキー。
        public string SecretAccessKey { get; set; }

        private string encryptSecretAccessKey;
        /// <summary>
        /// 暗号化済みシークレットアクセスキー。
        /// </summary>
        public string EncryptSecretAccessKey
        {
            get { return this.encryptSecretAccessKey; }
            // Any assignment, including one made while reading XML, immediately refreshes
            // SecretAccessKey. A blank value leaves the previous key in place.
            set { this.encryptSecretAccessKey = value; this.DecryptSecretAccessKey(); }
        }

        #region プロパティ

        private void SetSecretAccessKey()
        {
            if ( this.UserId.IsEmpty() || this.Password.IsEmpty() ) return;

            this.SecretAccessKey = Repositories.Authorization.SecretAccessKey.CreateSecretAccessKey( this.UserId, this.Password );
        }

        private void SetEncryptSecretAccessKey()
        {
            if ( this.UserId.IsEmpty() || this.Password.IsEmpty() ) return;

            if ( this.SecretAccessKey.IsEmpty() )
            {
                // Derives the key here too if it is still empty, so encryption does not run on an
                // empty key.
                this.SecretAccessKey = Repositories.Authorization.SecretAccessKey.CreateSecretAccessKey( this.UserId, this.Password );
            }
            // Assigning through the property triggers DecryptSecretAccessKey, which overwrites
            // SecretAccessKey with the decrypted round-trip value.
            this.EncryptSecretAccessKey = EncryptAES.Encrypt( this.SecretAccessKey );
        }

        private void DecryptSecretAccessKey()
        {
            if ( string.IsNullOrWhiteSpace( this.EncryptSecretAccessKey ) ) return;
            this.SecretAccessKey = EncryptAES.Decrypt( this.EncryptSecretAccessKey );
        }
        #endregion
    }
}
