/*
 * One notice entry with a type, text and file. The XML element name constants are public for the
 * code that fills it, and IsUpdate and IsInformation classify the Type text to choose the title
 * shown.
 */
using Calnonor.Domain.Service;
using System;

namespace Calnonor.Domain.Models.Docab
{
    /// <summary>
    /// ドキオペお知らせデータ
    /// </summary>
    public class DocabNoticeData
    {
        // XMLタグ属性値
        public const string ElementsDocabNoticeResult = "DocabNoticeResult";
        public const string ElementsNotice = "Notice";
        public const string ElementsType = "type";
        public const string ElementsText = "text";
        public const string ElementsFile = "file";
        #region 定数情報
        /// <summary>
        /// Type values are compared case-sensitively, so "update" matches neither key.
        /// </summary>
        private const string UpdateKey = "Update";
        private const string InformationKey = "Information";
        #endregion 定数情報

        public DocabNoticeData()
        {

        }
        #region properties
        public string Type { get; set; }
        public string Text { get; set; }
        public string File { get; set; }

        #endregion properties

        public bool IsUpdate(){
            return this.Type == UpdateKey;
        }
        public bool IsInformation(){
            return this.Type == InformationKey;
        }
         
        /// <summary>
        /// Any Type other than Update gets the general notice title, including Information, null
        /// and unknown values.
        /// </summary>
        public string TitleOfType() {
            if (!this.IsUpdate()) {
                return "お知らせ";
            } else {
                return "バージョンアップ情報";
            }
        }
    }
}
