/*
 * Builds flat lists of full paths by walking a folder tree depth first. Each level adds its own
 * files, then the folder itself, then the results of recursing into each subfolder. For a root
 * holding a.txt and sub\b.txt the list is root\a.txt, root, root\sub\b.txt, root\sub. The watcher
 * variant keeps every entry, while GetAllDirAndFiles drops hidden files and prunes hidden folders
 * along with their whole subtree. Failures inside the walk are logged and swallowed, so the caller
 * receives whatever was collected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using log4net;
using log4net.Config;

namespace Calnonor.Utilities.Utilities
{
    public class FileUtils
    {
        private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);


        /// <summary>
        /// ファイルの存在チェック
        /// </summary>
        public static bool IsExistFile(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// フォルダの存在チェック
        /// </summary>
        public static bool IsExistDirectory(string path)
        {
            return Directory.Exists(path);
        }


        /// <summary>
        /// UTCファイルシステムウォッチャー用配下ファイル一覧取得。
        /// 
        /// 指定したフォルダ配下を再帰的に全走査し、ファイル一覧を作成する
        /// </summary>
        public static List<string> GetAllDirAndFiles4Watcher(string path)
        {
            var ret = new List<string>();
            var dirInfo = new DirectoryInfo(path);
            // A missing path returns an empty list without logging anything; Negate comes from
            // BoolUtility.
            if (dirInfo.Exists.Negate()) return ret;

            try
            {
                foreach (var file in dirInfo.GetFiles())
                {
                    ret.Add(file.FullName);
                }

                ret.Add(dirInfo.FullName);

                dirInfo.GetDirectories().ForEach(subDir =>
                {
                    // Each recursive call has its own try block, so an unreadable subfolder is
                    // logged and skipped while its siblings are still listed.
                    ret.AddRange(GetAllDirAndFiles4Watcher(subDir.FullName));
                });
            }
            catch (UnauthorizedAccessException ex)
            {
                Logger.Error(ex.Message, ex);
            }
            catch (PathTooLongException ex)
            {
                Logger.Error(ex.Message, ex);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, ex);
            }
            return ret;
        }

        /// <summary>
        /// 配下ファイルすべて取得。
        /// 
        /// 指定したフォルダ配下を再帰的にすべて走査し、ファイル一覧を作成する
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static List<string> GetAllDirAndFiles(string path)
        {
            var ret = new List<string>();
            var dirInfo = new DirectoryInfo(path);
            if (dirInfo.Exists.Negate()) return ret;

            try
            {

                // 非表示フォルダはすべて探索対象外
                if ((dirInfo.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden) return ret;


                foreach (var file in dirInfo.GetFiles())
                {
                    // ファイルの探索対象
                    if ((file.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
                    {
                        ret.Add(file.FullName);
                    }
                }

                ret.Add(dirInfo.FullName);

                // サブフォルダも処理
                dirInfo.GetDirectories().ForEach(subDir =>
                {
                    ret.AddRange(GetAllDirAndFiles(subDir.FullName));
                });
            }
            catch (UnauthorizedAccessException ex)
            {
                Logger.Error(ex.Message, ex);
            }
            catch (PathTooLongException ex)
            {
                Logger.Error(ex.Message, ex);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, ex);
            }
            return ret;
        }
    }
}
