/*
 * Copies from a Docab bucket down to a local folder: the settings' SourcePath serves as the Docab
 * folder key, DestinationPath serves as the local directory, and IsUpload reports false. The
 * constructor hands the settings to the base CopyRepository, and each accessor here reads them
 * back through ConfigSettingItem(). GetUploadTargetPathList walks the local destination tree
 * recursively. GetBucketListTargetDatas lists the bucket under the source key after normalising it
 * to end in a slash.
 */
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
    /// ドキャビ→ローカル処理クラス
    /// </summary>
    public class CopyToolDownloadRepository : CopyRepository
    {
        /// <summary>ロガー</summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="item">設定情報</param>
        public CopyToolDownloadRepository(ConfigSettingItem item) : base(item)
        {
        }

        /// <summary>
        /// 設定情報を取得します。
        /// </summary>
        /// <returns>設定情報</returns>
        public override ConfigSettingItem ConfigSettingItem()
        {
            // Casts the settings given to the constructor back to their concrete type; every path
            // accessor below goes through this cast.
            return Setting as ConfigSettingItem;
        }

        /// <summary>
        /// アップロードかどうかの判定を行います。
        /// </summary>
        /// <returns>判定結果</returns>
        public override bool IsUpload()
        {
            return false;
        }

        /// <summary>
        /// アップロード対象のパスリストを取得します。
        /// </summary>
        /// <returns>アップロード対象のパスリスト</returns>
        public override HashSet<string> GetUploadTargetPathList()
        {
            // In this direction the local side is the destination, so the walk starts at
            // DestinationPath rather than SourcePath.
            return GetAllDirAndFiles(ConfigSettingItem().SettingBasicItem.DestinationPath);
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
            return ConfigSettingItem().SettingBasicItem.DestinationPath;
        }

        /// <summary>
        /// ドキャビのフォルダ用のキーを取得します。
        /// </summary>
        /// <returns>ドキャビのフォルダ用のキー</returns>
        public override string DocabFolderKey()
        {
            return ConfigSettingItem().SettingBasicItem.SourcePath;
        }

        /// <summary>
        /// ドキャビのファイル一覧を取得します。
        /// </summary>
        /// <param name="target">ドキャビアクセスクラス</param>
        /// <param name="bucketName">バケット名</param>
        /// <returns>取得結果情報</returns>
        public override DocabGetBucketListResult GetBucketListTargetDatas(DocabOperator target, string bucketName)
        {
            // Makes the key name a folder prefix, so "reports" becomes "reports/"; a key that is
            // empty or already ends in "/" is passed on unchanged.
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
            string strDir = path;
            HashSet<string> resultList = new HashSet<string>();
            DirectoryInfo di = new DirectoryInfo(path);

            // A missing directory is not treated as an error: the result then holds just the given
            // path, and nothing is listed.
            if (di.Exists.Negate())
            {
                resultList.Add(strDir);
                return resultList;
            }

            try
            {
                // Additions come in this order: the directory's files, then the directory itself,
                // then everything found under each subdirectory; the HashSet drops any duplicates.
                foreach (FileInfo fi in di.GetFiles())
                {
                    strDir = fi.FullName;
                    resultList.Add(strDir);
                }

                strDir = di.FullName;
                resultList.Add(strDir);

                di.GetDirectories().ForEach(subDir =>
                {
                    // Each recursive call catches its own listing failures, so an unreadable
                    // subfolder adds what it managed to record and the loop moves on to its
                    // siblings.
                    GetAllDirAndFiles(subDir.FullName).ForEach(x =>
                    {
                        resultList.Add(x);
                    });
                });// ループ
            }
            catch (UnauthorizedAccessException uae)
            {
                // The recorded path depends on which step failed: the original path if GetFiles
                // threw, or the directory's full name if GetDirectories threw, so the failing
                // location still appears in the result.
                Logger.Error(uae.Message, uae);
                resultList.Add(strDir);
            }
            catch (PathTooLongException ptle)
            {
                Logger.Error(ptle.Message, ptle);
                resultList.Add(strDir);
            }
            catch (Exception e)
            {
                Logger.Error(e.Message, e);
                resultList.Add(strDir);
            }

            return resultList;
        }

        #endregion
    }
}
