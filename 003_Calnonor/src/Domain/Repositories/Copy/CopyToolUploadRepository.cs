/*
 * Copies from a local folder up to a Docab bucket: SourcePath is the local directory,
 * DestinationPath is the Docab folder key, and IsUpload reports true. As on the download side,
 * every setting is read through ConfigSettingItem() from the settings held by the base class.
 * GetUploadTargetPathList gathers the local paths to send by listing the folder's immediate
 * subfolders and files. It descends further only when the IsMir or IsE parameter is set, and it
 * skips folder names that the Config instance disallows. GetBucketListTargetDatas lists the bucket
 * under the destination key, normalised to end in a slash.
 */
using Calnonor.Domain.Models.Configuration;
using Calnonor.Domain.Models.Docab;
using Calnonor.Domain.Models.Settings;
using Calnonor.Domain.Repositories.Net;
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace Calnonor.Domain.Repositories.Copy
{
    /// <summary>
    /// ローカル→ドキャビ処理クラス
    /// </summary>
    public class CopyToolUploadRepository : CopyRepository
    {
        /// <summary>ロガー</summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="item">設定情報</param>
        public CopyToolUploadRepository(ConfigSettingItem item) : base(item)
        {
        }

        /// <summary>
        /// 設定情報を取得します。
        /// </summary>
        /// <returns>設定情報</returns>
        public override ConfigSettingItem ConfigSettingItem()
        {
            return Setting as ConfigSettingItem;
        }

        /// <summary>
        /// アップロードかどうかの判定を行います。
        /// </summary>
        /// <returns>判定結果</returns>
        public override bool IsUpload()
        {
            return true;
        }

        /// <summary>
        /// アップロード対象のパスリストを取得します。
        /// </summary>
        /// <returns>アップロード対象のパスリスト</returns>
        public override HashSet<string> GetUploadTargetPathList()
        {
            // Here the local side is the source, so the walk starts at SourcePath.
            return GetAllDirAndFiles(ConfigSettingItem().SettingBasicItem.SourcePath);
        }

        /// <summary>
        /// 送信元パスまたはキーを取得します。
        /// </summary>
        /// <returns>送信元パスまたはキー</returns>
        public override string SourcePathOrKey()
        {
            return ConfigSettingItem().SettingBasicItem.SourcePath;
        }

        /// <summary>
        /// 送信先パスまたはキーを取得します。
        /// </summary>
        /// <returns>送信先パスまたはキー</returns>
        public override string DestinationPathOrKey()
        {
            return ConfigSettingItem().SettingBasicItem.DestinationPath;
        }

        /// <summary>
        /// ローカルのディレクトリパスを取得します。
        /// </summary>
        /// <returns>ローカルのディレクトリパス</returns>
        public override string LocalDirectoryPath()
        {
            return ConfigSettingItem().SettingBasicItem.SourcePath;
        }

        /// <summary>
        /// ドキャビのフォルダ用のキーを取得します。
        /// </summary>
        /// <returns>ドキャビのフォルダ用のキー</returns>
        public override string DocabFolderKey()
        {
            return ConfigSettingItem().SettingBasicItem.DestinationPath;
        }

        /// <summary>
        /// ドキャビのファイル一覧を取得します。
        /// </summary>
        /// <param name="target">ドキャビアクセスクラス</param>
        /// <param name="bucketName">バケット名</param>
        /// <returns>取得結果情報</returns>
        public override DocabGetBucketListResult GetBucketListTargetDatas(DocabOperator target, string bucketName)
        {
            // Key normalisation matches the download side: "reports" becomes "reports/", while an
            // empty key or one ending in "/" passes through unchanged.
            string key = null;
            // ドキャビフォルダ用キー
            if (DocabFolderKey().IsEmpty() || DocabFolderKey().EndsWith("/"))
            {
                key = DocabFolderKey();
            }
            else
            {
                key = DocabFolderKey() + "/";
            }

            return target.GetBucketListTargetDatas(Setting, bucketName, key);
        }

        #region PrivateMethod

        /// <summary>
        /// ドキュメント一覧を取得します。
        /// </summary>
        /// <param name="path">指定パス</param>
        /// <returns>ドキュメント一覧</returns>
        private HashSet<string> GetAllDirAndFiles(string path)
        {
            string targetPath = path;
            HashSet<string> resultList = new HashSet<string>();
            DirectoryInfo di = new DirectoryInfo(path);

            // Recursion past the first level is enabled only when IsMir or IsE is set; otherwise
            // the result is this folder, its immediate subfolders and its immediate files.
            bool isAlldir = ConfigSettingItem().ParameterItem.IsMir || ConfigSettingItem().ParameterItem.IsE;

            // There is no existence check here: for a missing folder GetDirectories throws, the
            // general catch adds the full name a second time, and the HashSet keeps a single
            // entry.
            try
            {
                // 選択フォルダのファイルを取得する。
                targetPath = di.FullName;
                // The folder itself is recorded before any listing, so it appears in the result
                // even if the listing below throws.
                resultList.Add(targetPath);

                di.GetDirectories("*", SearchOption.TopDirectoryOnly).ForEach(subDir =>
                {
                    // Every subfolder is recorded, including disallowed ones; the check on its
                    // name only stops the walk from descending into it.
                    resultList.Add(subDir.FullName);
                    if (Config.GetInstance(Config.SystemType.None).ContainsDisallowFolderNames(subDir.Name).Negate() && isAlldir)
                    {
                        // 再帰処理。
                        GetAllDirAndFiles(subDir.FullName).ForEach(x =>
                        {
                            resultList.Add(x);
                        });
                    }

                });// ループ

                // 選択フォルダ直下にファイルが存在する場合は処理を行う。
                di.GetFiles("*", SearchOption.TopDirectoryOnly).ForEach(fi =>
                {
                    // Files are gathered after subfolders, the reverse of the download walk;
                    // targetPath is updated as it goes so the catch blocks below add the last
                    // recorded path.
                    targetPath = fi.FullName;
                    resultList.Add(targetPath);
                });
            }
            catch (UnauthorizedAccessException uae)
            {
                Logger.Error(uae.Message, uae);
                // Each catch logs and then re-adds the last recorded path, which is the folder's
                // full name unless files had been reached, so listing failures are logged rather
                // than thrown.
                resultList.Add(targetPath);
            }
            catch (PathTooLongException ptle)
            {
                Logger.Error(ptle.Message, ptle);
                resultList.Add(targetPath);
            }
            catch (ArgumentException ae)
            {
                Logger.Error(ae.Message, ae);
                resultList.Add(targetPath);
            }
            catch (Exception e)
            {
                Logger.Error(e.Message, e);
                resultList.Add(targetPath);
            }

            return resultList;
        }

        #endregion
    }
}
