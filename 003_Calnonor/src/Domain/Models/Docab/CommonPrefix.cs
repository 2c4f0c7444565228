/*
 * Holds one folder-level prefix from a listing response: the XmlNode constructor copies the
 * element's text into Key, and ToString prints it as a single "Key:" line.
 */
using System;
using System.Text;
using System.Xml;

namespace Calnonor.Domain.Models.Docab
{
    /// <summary>
    /// カレントフォルダ配下の一覧データ
    /// </summary>
    public class CommonPrefix
    {
        private const string XmlCommonPrefix = "CommonPrefixes";

        /// <summary>
        /// 一覧データ
        /// </summary>
        public CommonPrefix()
        {
        }

        public CommonPrefix(XmlNode commonPrefixNode)
        {
            // Only a node whose name is exactly CommonPrefixes fills Key; for any other node Key
            // stays null.
            if (commonPrefixNode.Name.Equals(XmlCommonPrefix))
            {
                // InnerText joins the text of all descendants, so a nested Prefix child's text
                // becomes the whole Key.
                Key = commonPrefixNode.InnerText;
            }
        }

        #region properties

        public string Key { get; set; }

        #endregion properties

        public override string ToString()
        {
            StringBuilder result = new StringBuilder();

            result.Append("Key:").Append(Key).Append(Environment.NewLine);

            return result.ToString();
        }
    }
}
