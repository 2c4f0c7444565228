/*
 * One local file the copy tool considers, adding a processing flag, a modification time and a
 * lazily computed MD5 to the path and key of TargetObjectData.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Calnonor.Domain.Models.Docab
{
    /// <summary>
    /// コピーツールの処理対象
    /// </summary>
    public class CopyTargetObjectData : TargetObjectData
    {
        /// <summary>処理対象の場合はtrue</summary>
        public bool IsProcessingTarget { get; set; }

        /// <summary>ファイル更新日時</summary>
        public DateTime ContentLastModifiedDate { get; set; }

        /// <summary>MD5ハッシュ(算出済みまたは保存済みの値)</summary>
        public string Md5HashString { get; set; }

        /// <summary>
        /// ローカルファイルのMD5ハッシュ(小文字16進)。算出済みの値があればそれを返す。
        /// </summary>
        public string GetMd5Hash()
        {
            // A value already set, such as one loaded from storage, is returned without opening
            // the file. Otherwise the file must exist and be readable, or File.OpenRead throws.
            if (string.IsNullOrEmpty(this.Md5HashString))
            {
                using (var md5 = MD5.Create())
                using (var stream = File.OpenRead(this.TargetPath))
                {
                    // BitConverter yields "AB-CD-..."; removing the dashes and lowercasing gives
                    // the 32-character lowercase hex form.
                    this.Md5HashString = BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty).ToLower();
                }
            }
            return this.Md5HashString;
        }
    }
}
