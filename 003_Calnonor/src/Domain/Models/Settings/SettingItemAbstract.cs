/*
 * Base class for the top-level setting sets. It holds the shared BasicItem and ProxyItem, and its
 * GetUserAgent returns an empty string unless a subclass overrides it. The XmlElement attributes
 * list each concrete BasicItem type. This lets XmlSerializer write BasicItem under that type's own
 * element name and create the same type again when reading.
 */
using Calnonor.Validation;
using System.Xml.Serialization;

namespace Calnonor.Domain.Models.Settings
{
    /// <summary>
    /// ドコバックアップの各設定のアイテムの共通の抽象クラスです。
    /// </summary>
    public abstract class SettingItemAbstract : SettingsBase
    {
        /// <summary>
        /// <see cref="SettingItemAbstract"/>クラスの新しいインスタンスを生成します。
        /// </summary>
        protected SettingItemAbstract()
        {
        }

        /// <summary>
        /// ドコバックアップの基本設定のアイテムを取得または設定します。
        /// </summary>
        [XmlElement(typeof(BasicSettingItemAbstract))]
        [XmlElement(typeof(BasicItem))]
        [XmlElement(typeof(ConfigBasicSettingItem))]
        [XmlElement(typeof(DococardBasicSettingItem))]
        public BasicSettingItemAbstract BasicItem { get; set; }

        /// <summary>
        /// プロキシの設定情報を取得または設定します。
        /// </summary>
        public ProxySettingItem ProxyItem { get; set; }

        /// <summary>
        /// UserAgent情報を取得します。
        /// </summary>
        /// <returns>UserAgent情報。</returns>
        public virtual string GetUserAgent()
        {
            return string.Empty;
        }
    }
}
