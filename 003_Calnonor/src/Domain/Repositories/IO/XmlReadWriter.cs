/*
 * Stores and loads objects of the class's type argument as XML files in UTF-8 without a byte order
 * mark, through XmlSerializer. ReadXmlToRegularlySettingItem instead walks the document by element
 * name and fills a RegularlySettingItem field by field. It skips unknown elements and leaves
 * members it does not find at their defaults. A missing file gives default(T) or null instead of
 * an exception.
 */
using Calnonor.Domain.Models.Settings;
using System.Xml.Serialization;

namespace Calnonor.Domain.Repositories.IO
{
    using System;
    using System.IO;
    using System.Text;
    using System.Xml;

    /// <summary>
    /// Xmlファイルの入出力を行うクラス
    /// </summary>
    public static class XmlReadWriter<T>
    {
        /// <summary>
        /// xmlファイル出力
        /// </summary>
        public static void WriteXml(T item, string fullPath, bool createDir = false)
        {
            FileInfo info = new FileInfo(fullPath);
            // The folder is created only when createDir is true; otherwise a missing folder makes
            // the StreamWriter throw DirectoryNotFoundException.
            if (info.Directory.Exists.Negate() && createDir)
            {
                info.Directory.Create();
            }

            // false means any existing file is overwritten.
            using (var writer = new StreamWriter(fullPath, false, new UTF8Encoding(false)))
            {
                var serializer = new XmlSerializer(typeof(T));
                serializer.Serialize(writer, item);
            }
        }

        /// <summary>
        /// xml読み込み
        /// ファイルが存在しない場合には既定値を返す
        /// </summary>
        public static T ReadXml(string fullPath)
        {
            if (!File.Exists(fullPath))
            { 
                // For a reference type this is null, so callers have to treat null as meaning no
                // file.
                return default(T);
            }

            // StreamReader still detects a byte order mark at the start of the file, so files
            // saved with one are read correctly too.
            using (var reader = new StreamReader(fullPath, new UTF8Encoding(false)))
            {
                var serializer = new XmlSerializer(typeof(T));
                // Malformed XML, or a root that does not fit T, throws InvalidOperationException,
                // which is not caught here.
                return (T)serializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// xmlファイルをModelに変換する。
        /// </summary>
        /// <param name="fullPath"></param>
        /// <returns></returns>
        public static RegularlySettingItem ReadXmlToRegularlySettingItem(string fullPath)
        {
            if (!File.Exists(fullPath))
            {
                return null;
            }

            using (var stream = new FileStream(fullPath, FileMode.Open, FileAccess.Read))
            {
                var xmldoc = new XmlDocument();
                // With no resolver, the document does not load external resources it refers to.
                xmldoc.XmlResolver = null;
                xmldoc.Load(stream);

                // The first element with this name is taken wherever it sits in the document; no
                // match gives null.
                var documentList = xmldoc.GetElementsByTagName("RegularlySettingItem");
                if (documentList == null || documentList.Count <= 0)
                {
                    return null;
                }

                // BasicItem, TaskItem and ProxyItem are written into directly, so a new
                // RegularlySettingItem has to hold non-null instances of them.
                var item = new RegularlySettingItem();

                // Names are compared case-sensitively, and a repeated element overwrites the
                // earlier value.
                foreach (XmlNode node in documentList[0])
                {
                    if (node.Name.Equals("EncryptedDeviceId"))
                    {
                        item.EncryptedDeviceId = node.InnerText;
                    }
                    else if (node.Name.Equals("BasicItem"))
                    {
                        foreach (XmlNode childNode in node.ChildNodes)
                        {
                            switch (childNode.Name)
                            {
                                case "UserId":
                                    item.BasicItem.UserId = childNode.InnerText;
                                    break;
                                
                                case "UploadPath":
                                    item.BasicItem.UploadPath = childNode.InnerText;
                                    break;
                                
                                case "EncryptSecretAccessKey":
                                    item.BasicItem.EncryptSecretAccessKey = childNode.InnerText;
                                    break;
                            }
                        }
                    }
                    else if (node.Name.Equals("TaskItem"))
                    {
                        foreach (XmlNode childNode in node.ChildNodes)
                        {
                            if (childNode.Name == "IntervalTimeSpan")
                            {
                                // byte.Parse only accepts 0 to 255; empty, non-numeric or larger
                                // text throws out of the method.
                                item.TaskItem.IntervalTimeSpan = byte.Parse(childNode.InnerText);
                            }
                        }
                    }
                    else if (node.Name.Equals("ProxyItem"))
                    {
                        foreach (XmlNode childNode in node.ChildNodes)
                        {
                            switch (childNode.Name)
                            {
                                case "UseSettingProxy":
                                    // Only the text True, in any letter case, gives true; 1, yes
                                    // or an empty element give false.
                                    item.ProxyItem.UseSettingProxy = bool.TrueString.Equals(childNode.InnerText, StringComparison.OrdinalIgnoreCase);
                                    break;
                                case "ProxyAddress":
                                    item.ProxyItem.ProxyAddress = childNode.InnerText;
                                    break;
                                case "ProxyPort":
                                    // When IsNotEmpty is false, the port keeps its default;
                                    // otherwise the text must parse as an int or the method
                                    // throws.
                                    if (!childNode.InnerText.IsNotEmpty())
                                    {
                                        break;
                                    }
                                    item.ProxyItem.ProxyPort = int.Parse(childNode.InnerText);
                                    break;
                                case "UseProxyAuthorization":
                                    item.ProxyItem.UseProxyAuthorization = bool.TrueString.Equals(childNode.InnerText, StringComparison.OrdinalIgnoreCase);
                                    break;
                                case "ProxyAccountId":
                                    item.ProxyItem.ProxyAccountId = childNode.InnerText;
                                    break;
                                case "ProxyPassword":
                                    item.ProxyItem.ProxyPassword = childNode.InnerText;
                                    break;
                            }
                        }
                    }
                }
                return item;
            }
        }
    }
}
