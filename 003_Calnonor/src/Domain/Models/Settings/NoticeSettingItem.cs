/*
 * Carries a user ID, an encrypted access key and proxy settings copied from another settings
 * object. It keeps its own SecretAccessKey in sync by decrypting whenever the encrypted value is
 * assigned. Update writes the user ID and encrypted key back into BasicItem, creating it first
 * when it is null.
 */
using Calnonor.Domain.Repositories.Devices;
using Calnonor.Domain.Repositories.Encrypt;
using Calnonor.Domain.Repositories.Net;
using System.Xml.Serialization;

namespace Calnonor.Domain.Models.Settings
{
    /// <summary>
    /// Notice設定モデル
    /// </summary>
    public class NoticeSettingItem : SettingItemAbstract
    {
        #region Constructor
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="setting">
        /// Docopyの設定情報
        /// </param>
        public NoticeSettingItem(SettingItemAbstract setting)
        {
            this.UserId = setting.BasicItem.UserId;
            // Assigning the encrypted key also fills SecretAccessKey through the setter's
            // decryption.
            if (!string.IsNullOrWhiteSpace( setting.BasicItem.EncryptSecretAccessKey ))
            {
                this.EncryptSecretAccessKey = setting.BasicItem.EncryptSecretAccessKey;
            }
            // When no password is present but a plain key is, the key is re-encrypted here. This
            // runs after the copy above, so its encrypted value replaces the copied one.
            if ( string.IsNullOrWhiteSpace( setting.BasicItem.Password ) && !string.IsNullOrWhiteSpace( setting.BasicItem.SecretAccessKey ))
            {
                //パスワードが与えられていない場合、シークレットアクセスキーから暗号済みシークレットアクセスキーを作る
                this.SecretAccessKey = setting.BasicItem.SecretAccessKey;
                this.EncryptSecretAccessKey = EncryptAES.Encrypt( SecretAccessKey );
            }
            this.ProxyItem = setting.ProxyItem;
        }

        /// <summary>
        /// Leaves every property of this class unset; UserId and both keys stay null until
        /// assigned.
        /// </summary>
        public NoticeSettingItem()
        {

        }
        #endregion

        #region Update

        public void Update()
        {
            if ( this.BasicItem == null )
            {
                this.BasicItem = new BasicItem();
            }
            this.BasicItem.UserId = this.UserId;
            this.BasicItem.EncryptSecretAccessKey = this.EncryptSecretAccessKey;
            this.ProxyItem = this.ProxyItem;
        }
        #endregion

        #region Property

        public string UserId { get; set; }

        string encryptSecretAccessKey;
        public string EncryptSecretAccessKey
        {
            get { return this.encryptSecretAccessKey; }
            set { this.encryptSecretAccessKey = value; this.DecryptSecretAccessKey(); }
        }

        [XmlIgnore]
        public string SecretAccessKey { get; set; }
        #endregion
        #region プロパティ
        /// <summary>
        /// A blank encrypted value returns early and leaves any SecretAccessKey already set
        /// untouched.
        /// </summary>
        private void DecryptSecretAccessKey()
        {
            if ( string.IsNullOrWhiteSpace( this.EncryptSecretAccessKey ) ) return;
            SecretAccessKey = EncryptAES.Decrypt( this.EncryptSecretAccessKey );
        }
        #endregion

        #region GetUserAgent
        /// <summary>
        /// UserAgentの取得。
        /// </summary>
        /// <returns>UserAgent文字列</returns>
        public override string GetUserAgent()
        {
            return UserAgent.GetUserAgentInfo( DeviceId.GetByFile() );
        }
        #endregion
    }
}
