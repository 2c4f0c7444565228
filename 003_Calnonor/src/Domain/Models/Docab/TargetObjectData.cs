/*
 * One item to process, linking a local path with its cabinet key and the action decided for it.
 * GetObjectKey builds a key from a path relative to a base folder and falls back to
 * Config.CabinetName as the prefix. IsFile and IsDirectory query the disk on each call, while
 * IsFolder looks only at the key. CompareTo orders items by path so that parents come first.
 */
using Calnonor.Domain.Models.Configuration;
using System;
using System.IO;

namespace Calnonor.Domain.Models.Docab
{
    /// <summary>
    /// 処理対象(ローカルのパスとキャビネットのキー)
    /// </summary>
    public class TargetObjectData : IComparable<TargetObjectData>
    {
        /// <summary>
        /// 処理種別
        /// </summary>
        public enum UploadActionType
        {
            NoneObject,
            AddObject,
            UploadObject,
            DeletedObject,
            DownLoadObject,
        }

        #region properties

        /// <summary>ローカルのパス</summary>
        public string TargetPath { get; set; }
        /// <summary>キャビネットのキー(フォルダは"/"で終わる)</summary>
        public string TargetKeyName { get; set; }
        public long Size { get; set; }
        public bool CanWrite { get; set; }
        public UploadActionType ActionType { get; set; }

        #endregion

        /// <summary>ローカルにファイルとして存在する場合はtrue</summary>
        public bool IsFile()
        {
            // Queries the file system on every call. A path that does not exist is neither a file
            // nor a directory.
            return File.Exists(this.TargetPath);
        }

        /// <summary>ローカルにフォルダとして存在する場合はtrue</summary>
        public bool IsDirectory()
        {
            return Directory.Exists(this.TargetPath);
        }

        /// <summary>キャビネットのキーがフォルダを指す場合はtrue</summary>
        public bool IsFolder()
        {
            // Decided from the key alone, so it also works for items that exist only on the server
            // and have no local path.
            return this.TargetKeyName != null && this.TargetKeyName.EndsWith("/");
        }

        /// <summary>ファイル名またはフォルダ名</summary>
        public string GetFileOrDirName()
        {
            // Prefers the local path and falls back to the key. Trailing separators are trimmed
            // first, so the folder key docs/sub/ gives sub rather than an empty name.
            var path = string.IsNullOrEmpty(this.TargetPath) ? this.TargetKeyName ?? string.Empty : this.TargetPath;
            return Path.GetFileName(path.TrimEnd('/', '\\'));
        }

        /// <summary>
        /// ローカルのパスからキーを設定する
        /// </summary>
        public void SetObjectKey(string baseLocalPath, string keyPrefix)
        {
            this.TargetKeyName = GetObjectKey(baseLocalPath, this.TargetPath, keyPrefix);
        }

        /// <summary>
        /// ローカルのパスをキーに変換する。keyPrefixが空の場合はプライベートキャビネット(Config.CabinetName)の下とする。
        /// 末尾の"/"は付けない。
        /// </summary>
        public static string GetObjectKey(string baseLocalPath, string localPath, string keyPrefix)
        {
            var prefix = string.IsNullOrEmpty(keyPrefix) ? Config.GetInstance().CabinetName : keyPrefix;
            // localPath must start with baseLocalPath. The base's trailing separator is trimmed so
            // that C:\Data and C:\Data\ cut at the same place. For example, base C:\Data with
            // local C:\Data\a\b.txt gives a/b.txt.
            var relative = localPath.Substring(baseLocalPath.TrimEnd('\\', '/').Length).Replace('\\', '/').Trim('/');
            // With prefix cab the key becomes cab/a/b.txt. An empty prefix produces /a/b.txt,
            // which TrimStart turns into a/b.txt.
            return string.Format("{0}/{1}", prefix.Trim('/'), relative).TrimStart('/');
        }

        /// <summary>
        /// ローカルのパス順(親フォルダが先)
        /// </summary>
        public int CompareTo(TargetObjectData other)
        {
            // Ordinal order puts a path before any longer path that starts with it, so C:\a sorts
            // before C:\a\b. A null other sorts first, giving this a positive result.
            return string.CompareOrdinal(this.TargetPath, other?.TargetPath);
        }
    }
}
