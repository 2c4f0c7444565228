/*
 * Turns one listing entry's XML element into an object. The XmlNode constructor walks the direct
 * children once and routes each by element name into a property or a private field. The Type,
 * Write and Read checks then answer from the parsed values, and ToString dumps everything, private
 * fields included, for logging. Elements with unmatched names are ignored. A repeated element
 * overwrites the earlier one, except Grant, whose permissions accumulate.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text;
using System.Xml;

namespace Calnonor.Domain.Models.Docab
{
    /// <summary>
    /// カレントフォルダ配下の一覧データ
    /// </summary>
    public class ContentsData {

        /// <summary>
        /// Element names are matched case-sensitively with string.Equals, so "key" or "size" would
        /// be ignored.
        /// </summary>
        private const string XmlKey = "Key";
        private const string XmlKeyLastModified = "LastModified";
        private const string XmlKeyETag = "ETag";
        private const string XmlKeySize = "Size";
        private const string XmlKeyStorageClass = "StorageClass";
        private const string XmlKeyObjectType = "ObjectType";
        private const string XmlKeyLock = "Lock";
        private const string XmlKeyDeleted = "Deleted";
        private const string XmlKeyOwner = "Owner";
        private const string XmlKeyDisplayName = "DisplayName";
        private const string XmlKeyGrant = "Grant";
        private const string XmlKeyPermission = "Permission";
        private const string XmlKeyContentsModifyTime = "ContentsModifyTime";
        private const string XmlKeyContentLastModified = "ContentLastModified";

        /// <summary>
        /// These private fields are filled only by the XML constructor and are read only by
        /// ToString.
        /// </summary>
        private string lastModified;
        private string storageClass;
        private string locked;
        private string deleted;
        private string ownerName;
        /// <summary>
        /// Starts empty, so an instance built with the parameterless constructor answers false to
        /// both CanWrite and CanRead.
        /// </summary>
        private List<string> grantPermission = new List<string>();
        /// <summary>
        /// IsCabinet, IsFolder and IsFile compare the raw ObjectType text with what
        /// EnumUtility.DisplayName yields for these members.
        /// </summary>
        public enum ObjectTypeEnum {
            [Display(Name = "CABINET")]
            CABINET,
            [Display(Name = "FOLDER")]
            FOLDER,
            [Display(Name = "FILE")]
            FILE,
        }

        public ContentsData() {
        }

        /// <summary>
        /// 一覧データ
        /// </summary>
        /// <param name="contentsNode"></param>
        public ContentsData(XmlNode contentsNode) {
            this.grantPermission = new List<string>();
            // Only direct children are examined; nested elements are reached only through the
            // explicit inner loops for Owner and Grant.
            foreach (XmlNode node in contentsNode.ChildNodes) {
                // 01.Key
                if (node.Name.Equals(XmlKey)) {
                    this.Key = node.InnerText;
                    continue;
                }
                // 02.LastModified
                else if (node.Name.Equals(XmlKeyLastModified)) {
                    this.lastModified = node.InnerText;
                    continue;
                }
                // 03.ETag
                else if (node.Name.Equals(XmlKeyETag)) {
                    // Strips surrounding double quotes from the tag, for example "\"abc123\""
                    // becomes abc123; quotes inside the value are kept.
                    this.Etag = node.InnerText.Trim('\"');
                    continue;
                }
                // 04.Size
                else if (node.Name.Equals(XmlKeySize)) {
                    long size;
                    // A value that does not parse as a 64-bit integer, such as an empty string or
                    // "12.5", leaves Size unchanged, 0 for a fresh instance; "1024" gives 1024.
                    if (Int64.TryParse(node.InnerText, out size)) {
                        this.Size = size;
                    }
                    continue;
                }
                // 05.StorageClass
                else if (node.Name.Equals(XmlKeyStorageClass)) {
                    this.storageClass = node.InnerText;
                    continue;
                }
                // 07.ObjectType
                else if (node.Name.Equals(XmlKeyObjectType)) {
                    this.ObjectType = node.InnerText;
                    continue;
                }
                // 08.Lock
                else if (node.Name.Equals(XmlKeyLock)) {
                    this.locked = node.InnerText;
                    continue;
                }
                // 09.Deleted
                else if (node.Name.Equals(XmlKeyDeleted)) {
                    this.deleted = node.InnerText;
                    continue;
                }
                // 10.OwnerName
                else if (node.Name.Equals(XmlKeyOwner)) {
                    // Takes only the first DisplayName under Owner and stops, so later DisplayName
                    // siblings are ignored.
                    foreach (XmlNode ownerNode in node.ChildNodes) {
                        if (ownerNode.Name.Equals(XmlKeyDisplayName)) {
                            this.ownerName = ownerNode.InnerText;
                            break;
                        }
                    }
                    continue;
                }
                // 11.CanWrite
                // 12.CanRead
                else if (node.Name.Equals(XmlKeyGrant)) {
                    // Every Permission under every Grant is appended. For example, two Grant
                    // elements holding READ and WRITE give the list [READ, WRITE], and both
                    // CanRead and CanWrite are true.
                    foreach (XmlNode grantNode in node.ChildNodes) {
                        if (grantNode.Name.Equals(XmlKeyPermission)) {
                            this.grantPermission.Add(grantNode.InnerText);
                        }
                    }
                    continue;
                }
                // 13.コンテンツ修正日時
                else if (node.Name.Equals(XmlKeyContentsModifyTime)) {
                    // This branch has no continue, but it is the loop's last action in that case,
                    // so the behaviour matches the other branches.
                    this.ContentsModifyTime = node.InnerText;
                }
                // 14.ファイル更新日時
                else if (node.Name.Equals(XmlKeyContentLastModified)) {
                    this.ContentLastModified = node.InnerText;
                    try { 
                        DateTime res;
                        // Unparseable text gives DateTime.MinValue. A missing element also leaves
                        // the default value, which equals DateTime.MinValue. Parsing follows the
                        // current culture.
                        ContentLastModifiedDate = DateTime.TryParse(node.InnerText, out res) ? res : DateTime.MinValue;
                    } catch { }
                    continue;
                }
            }
        }

        #region properties
        /// <summary>
        /// The object key from the Key element; it stays null if the element is absent.
        /// </summary>
        public string Key { get; set; }
        /// <summary>ファイルサイズ</summary>
        public long Size { get; set; }
        /// <summary>コンテンツ修正日時</summary>
        public string ContentsModifyTime { get; set; }

        /// <summary>ファイル更新日時</summary>
        public string ContentLastModified { get; set; }
        /// <summary>
        /// Parsed form of ContentLastModified, kept beside the raw string.
        /// </summary>
        public DateTime ContentLastModifiedDate { get; set; }
        /// <summary>DC/DFS ドキュメント種別
        /// CABINET = キャビネット
        /// FOLDER = フォルダ
        /// FILE = ファイル</summary>
        public string ObjectType { get; set; }
        /// <summary>
        /// Etag
        /// </summary>
        public string Etag { get; set; }

       #endregion
        /// <summary>
        /// Exact, case-sensitive string comparison; a null ObjectType makes all three checks false.
        /// </summary>
        public bool IsCabinet() {
            return this.ObjectType == EnumUtility.DisplayName(ObjectTypeEnum.CABINET);
        }
        public bool IsFolder() {
            return this.ObjectType == EnumUtility.DisplayName(ObjectTypeEnum.FOLDER);
        }
        public bool IsFile() {
            return this.ObjectType == EnumUtility.DisplayName(ObjectTypeEnum.FILE);
        }
        /// <summary>
        /// True only if some Grant held exactly "WRITE"; the match is case-sensitive.
        /// </summary>
        public bool CanWrite() {
            return this.grantPermission.Contains("WRITE");
        }
        public bool CanRead() {
            return this.grantPermission.Contains("READ");
        }

        /// <summary>
        /// Each field goes on its own line. The permissions come last, joined by " / " (for example
        /// "GrantPermission:READ / WRITE"), with no trailing newline.
        /// </summary>
        public override string ToString() {
            StringBuilder result = new StringBuilder();

            result.Append("Key:").Append(Key).Append(Environment.NewLine)
               .Append("LastModified:").Append(this.lastModified).Append(Environment.NewLine)
                .Append("ETag:").Append(this.Etag).Append(Environment.NewLine)
                .Append("Size:").Append(Size).Append(Environment.NewLine)
                .Append("StorageClass:").Append(this.storageClass).Append(Environment.NewLine)
                .Append("ObjectType:").Append(this.ObjectType).Append(Environment.NewLine)
                .Append("Lock:").Append(this.locked).Append(Environment.NewLine)
                .Append("Deleted:").Append(this.deleted).Append(Environment.NewLine)
                .Append("OwnerName:").Append(this.ownerName).Append(Environment.NewLine)
                .Append("GrantPermission:");
            // Puts the separator before every item except the first, so a single permission prints
            // without " / ".
            bool isFirst = true;
            foreach (string grant in this.grantPermission) {
                if (isFirst) {
                    isFirst = false;
                } else {
                    result.Append(" / ");
                }
                result.Append(grant);
            }

            return result.ToString();
        }
    }
}
