/*
 * Finds the folders that hold the executable named in settings, saves and reloads that list, and
 * unpacks and copies update files. FindExistsDocabExe checks the folders already paired with each
 * scheduled task. FindDocabExeFromAllDrive scans the configured fixed drives through the recursive
 * GetAllFiles, skipping ignored and hidden folders. WriteInstallDirectoryPath and
 * ReadInstallDirectoryPath share one list file, which GetInstallDirectoryPath places under common
 * application data. Failures in the task search, save and read are wrapped in
 * CalnonorUpdateException with a matching status, while the drive scan logs the error and rethrows
 * it.
 */
#region using..

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using Microsoft.Win32.TaskScheduler;

#endregion

namespace Calnonor.Update.Infrastructure.IO
{
    /// <summary>
    /// インストールフォルダを検索するためのクラス
    /// </summary>
    public class SearchInstallDirectory
    {
        private static readonly log4net.ILog Logger =
            log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// インストールフォルダを格納しているファイル名
        /// </summary>
        const string InstallDirectoryPath = @"InstallDirectoryPath";

        /// <summary>
        /// どこコピーの実行ファイルがあるフォルダを対象フォルダから再帰的に探します
        /// </summary>
        public static IReadOnlyDictionary<Task, List<DirectoryInfo>> FindExistsDocabExe(
            IReadOnlyDictionary<Task, IReadOnlyList<DirectoryInfo>> targets, string backFolderMark)
        {
            // Only tasks with at least one hit get a key, so a task whose folders yield nothing is
            // absent from the result rather than mapped to an empty list.
            var resultFiles = new Dictionary<Task, List<DirectoryInfo>>();
            try
            {
                // The file name from settings is searched in each folder twice, once by
                // ExistsDocabExe as a gate and once below to collect the folders.
                foreach (var target in targets)
                {
                    // タスク1つに対して見つかったディレクトリ群を列挙
                    var results = new List<DirectoryInfo>();
                    foreach (var dir in target.Value)
                    {
                        // ExistsDocabExe turns access errors into false, so an unreadable folder
                        // is just skipped for this task.
                        var exists = ExistsDocabExe(dir);
                        if (exists)
                        {
                            // The enumeration below is not guarded the way ExistsDocabExe is, so
                            // any exception it throws reaches the catch and ends the search for
                            // every task.
                            Logger.Info($"対象のタスクが見つかりました。タスク名：{target.Key.Name} インストールフォルダ：{dir.FullName}");

                            // どこコピー実行ファイルを対象としたファイルを列挙
                            foreach (var file in dir.GetFiles(Properties.Settings.Default.CalnonorExeName,
                                SearchOption.AllDirectories))
                            {
                                // バックアップフォルダ以外を検知
                                if (!file.Directory.Name.Contains(backFolderMark))
                                {
                                    // ヒットしたフォルダを追加
                                    results.Add(file.Directory);
                                }
                            }
                        }
                    }

                    // ヒットしたフォルダがあれば、返却用のListに追加
                    if (results.Count > 0)
                        resultFiles.Add(target.Key, results);
                }

                return resultFiles;
            }
            catch (Exception ex)
            {
                // Every failure in the loop is reported under the TaskSearch status, with the
                // original exception kept inside.
                throw new CalnonorUpdateException(ex, CalnonorUpdateErrorStatus.TaskSearch);
            }
        }

        /// <summary>
        /// どこコピーの実行ファイルがフォルダ配下にあるかどうか確認します
        /// </summary>
        private static bool ExistsDocabExe(DirectoryInfo targetDir)
        {
            try
            {
                // Searches the whole subtree, so a match in any nested folder counts; GetFiles
                // collects all matches before Any checks for one.
                return targetDir.GetFiles(Properties.Settings.Default.CalnonorExeName, SearchOption.AllDirectories).Any();
            }
            catch (Exception ex)
            {
                // フォルダにアクセスできなければ全ての検索処理をスキップするわけではない
                if (ex is DirectoryNotFoundException || ex is UnauthorizedAccessException)
                {
                    // Missing or denied folders log only the message, without a stack trace, and
                    // count as having no executable.
                    Logger.Error(ex.Message);
                    return false;
                }

                // Any other error is logged with its stack trace but also yields false, so this
                // method never throws to its caller.
                Logger.Error(ex.Message, ex);
                return false;
            }
        }

        /// <summary>
        /// 指定ドライブ配下のどこコピー実行ファイルを列挙
        /// </summary>
        public static IReadOnlyList<DirectoryInfo> FindDocabExeFromAllDrive()
        {
            // Both settings are StringCollections; the ignore list is copied into a List so LINQ
            // can be used on it.
            var pathsToIgnore = Properties.Settings.Default.PathsToIgnore;
            var drives = Properties.Settings.Default.TargetsDrive;

            // 除外フォルダ取得
            var ignorePaths = ConvertFrom(pathsToIgnore);

            // 探索対象フォルダ
            var targets = new List<DirectoryInfo>();
            // 指定ドライブのみ検索
            foreach (var drive in drives)
            {
                var info = new DriveInfo(drive);
                // Removable, network and optical drives are skipped even when listed in settings.
                if (info.DriveType != DriveType.Fixed)
                {
                    Logger.Info($"指定されたドライブ [{drive}] は固定ドライブではないため、検索処理をスキップします。");
                    continue;
                }

                if (!info.IsReady)
                {
                    Logger.Info($"指定されたドライブ [{drive}] は準備ができていないため、検索処理をスキップします。");
                    continue;
                }

                try
                {
                    // 除外フォルダに含まれるかを確認
                    if (ignorePaths.Any(p => drive.ToLower().StartsWith(p.ToLower())))
                    {
                        Logger.Info($"除外フォルダに含まれるため検索処理をスキップします。 Path:{drive}");
                        continue;
                    }

                    // ドライブ配下を再帰的に調査
                    GetAllFiles(info.RootDirectory.FullName, Properties.Settings.Default.CalnonorExeName, targets,
                        ignorePaths);
                }
                catch (Exception ex)
                {
                    // Subfolder errors are handled inside GetAllFiles, so this catch is mainly
                    // reached when the drive root cannot be enumerated; the rethrow stops the scan
                    // of any remaining drives.
                    Logger.Error($"ドライブへのアクセスに失敗しました。パス：{drive}");
                    Logger.Error(ex.Message, ex);
                    throw;
                }
            }

            return targets;
        }

        /// <summary>
        /// パターンにマッチするフォルダをディレクトリを再帰的に調べる
        /// </summary>
        private static void GetAllFiles(string dir, string pattern, List<DirectoryInfo> results,
            IReadOnlyList<string> ignorePaths)
        {
            // パターンマッチするファイルが見つかればリストに加える
            foreach (var f in Directory.EnumerateFileSystemEntries(dir, pattern))
            {
                // Each matching entry adds its parent folder, so a wildcard pattern that matches
                // several entries in one folder adds that folder more than once.
                results.Add(new DirectoryInfo(Path.GetDirectoryName(f)));
            }

            // 再帰的に探索
            foreach (var target in Directory.EnumerateDirectories(dir))
            {
                // 除外フォルダに含まれるかを確認
                if (ignorePaths.Any(p => target.ToLower().StartsWith(p.ToLower())))
                {
                    Logger.Info($"除外フォルダに含まれるため検索処理をスキップします。 Path:{target}");
                    continue;
                }

                // Hidden folders are searched only when the TargetHiddenFolders setting is true.
                var targetDir = new DirectoryInfo(target);
                // 隠しフォルダはスキップ
                if (!Properties.Settings.Default.TargetHiddenFolders &&
                    (targetDir.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
                {
                    Logger.Info($"隠しフォルダのため検索処理をスキップします。 Path:{target}");
                    continue;
                }

                // A failure below one subfolder is logged and skipped, so its sibling folders are
                // still searched.
                try
                {
                    GetAllFiles(target, pattern, results, ignorePaths);
                }
                catch (Exception ex)
                {
                    Logger.Error($"ディレクトリ情報取得中エラーが発生しました。パス：{target}");
                    Logger.Error(ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// StringCollectionの文字列をジェネリックに変換
        /// </summary>
        public static List<string> ConvertFrom(StringCollection collection)
        {
            var result = new List<string>();
            foreach (string item in collection)
            {
                result.Add(item);
            }

            return result;
        }

        /// <summary>
        /// どこコピーのインストールフォルダの場所を格納しているファイルのパスを返す
        /// </summary>
        static string GetInstallDirectoryPath()
        {
            // Resolves to a fixed file name inside the app-data folder that GetFileSystemPath
            // returns.
            return Path.Combine(GetFileSystemPath(Environment.SpecialFolder.CommonApplicationData),
                InstallDirectoryPath);
        }

        /// <summary>
        /// どこコピーのインストールフォルダの場所を格納しているファイルかあるかどうか確認する
        /// </summary>
        static bool ExistsInstallDirectoryPath()
        {
            // Resolving the path creates the app-data folder as a side effect, even when only
            // checking for the file.
            return File.Exists(GetInstallDirectoryPath());
        }

        /// <summary>
        /// どこコピーのインストールフォルダの場所を格納しているファイルを作成する
        /// </summary>
        public static void WriteInstallDirectoryPath(IReadOnlyList<DirectoryInfo> dirs)
        {
            try
            {
                // The append argument is false, so each call replaces the whole list; each folder
                // is written as one full path per line in UTF-8.
                using (StreamWriter sw = new StreamWriter(GetInstallDirectoryPath(), false, Encoding.UTF8))
                {
                    foreach (var dir in dirs)
                    {
                        sw.WriteLine(dir.FullName);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new CalnonorUpdateException(ex, CalnonorUpdateErrorStatus.InstallFolderSave);
            }
        }

        /// <summary>
        /// どこコピーのインストールフォルダの場所を格納しているファイルを読み込む
        /// </summary>
        /// <exception cref="CalnonorUpdateException">定められた<see cref="CalnonorUpdateErrorStatus" />に従う</exception>
        public static IReadOnlyList<DirectoryInfo> ReadInstallDirectoryPath()
        {
            try
            {
                List<DirectoryInfo> dirs = new List<DirectoryInfo>();
                // A missing file is not an error; the caller gets an empty list.
                if (!ExistsInstallDirectoryPath())
                    return dirs;

                using (StreamReader sr =
                    new StreamReader(GetInstallDirectoryPath(), Encoding.UTF8))
                {
                    // Peek returns -1 at end of stream, so reading stops after the last line.
                    while (sr.Peek() >= 0)
                    {
                        var line = sr.ReadLine();
                        // Blank lines are skipped so they never become DirectoryInfo entries.
                        if (string.IsNullOrWhiteSpace(line))
                            continue;
                        dirs.Add(new DirectoryInfo(line));
                    }
                }

                return dirs;
            }
            catch (Exception ex)
            {
                // Failures to open or read the file are reported under the InstallFolderRead
                // status.
                throw new CalnonorUpdateException(ex, CalnonorUpdateErrorStatus.InstallFolderRead);
            }
        }

        /// <summary>
        /// ファイルシステムのパスを取得する。
        /// フォルダが存在しない場合は新規作成する
        /// </summary>
        static string GetFileSystemPath(Environment.SpecialFolder folder)
        {
            // Creates the folder on first use so that later file writes into it do not fail for a
            // missing folder.
            var result = Path.Combine(Environment.GetFolderPath(folder), "IXLARIO CORPORATION", "CopyTool");
            if (!Directory.Exists(result))
            {
                // フォルダが存在しなければ新規作成
                Directory.CreateDirectory(result);
            }

            return result;
        }

        /// <summary>
        /// zipを解凍する
        /// </summary>
        public static void ZipExtract(string zipPath, string destPath)
        {
            // フォルダがなければ作成する
            if (!Directory.Exists(destPath))
                Directory.CreateDirectory(destPath);

            // zipファイルを解凍して一時フォルダに展開
            using (var archive = ZipFile.OpenRead(zipPath))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    // Folder entries in a zip have an empty Name, so this skips them and extracts
                    // files only.
                    if (!string.IsNullOrWhiteSpace(entry.Name))
                    {
                        // Only the entry's file name is used, so the archive's folder structure is
                        // flattened into destPath and a later entry with the same name replaces an
                        // earlier one.
                        var extractPath = Path.Combine(destPath, entry.Name);
                        entry.ExtractToFile(extractPath, true);
                    }
                }
            }
        }

        /// <summary>
        /// フォルダを再帰的に上書なしでコピーする
        /// </summary>
        public static void CopyDirectory(string orgSrcPath, string newDirPath)
        {
            var srcDir = new DirectoryInfo(orgSrcPath);
            // The name test is exact and case-sensitive and runs at every depth, so any folder
            // named Logs is moved whole and leaves the source.
            if (srcDir.Name == "Logs")
            {
                // Logsフォルダはコピーせず、移動する
                srcDir.MoveTo(newDirPath);
                return;
            }

            if (!Directory.Exists(newDirPath))
                Directory.CreateDirectory(newDirPath);

            // コピー元のすべてのファイルをコピー先にコピー
            foreach (var file in srcDir.GetFiles())
            {
                // A file that already exists at the target is left as is, so the overwrite flag on
                // the copy below only applies to files that are absent.
                var destFileName = Path.Combine(newDirPath, file.Name);
                // 上書きはしない
                if (!File.Exists(destFileName))
                    File.Copy(file.FullName, destFileName, true);
            }

            // コピー元のディレクトリを再帰的にコピー先にコピー
            foreach (var dir in srcDir.GetDirectories())
            {
                // Each subfolder recurses with its own target path, so the tree is rebuilt below
                // newDirPath.
                var newDestPath = Path.Combine(newDirPath, dir.Name);
                CopyDirectory(dir.FullName, newDestPath);
            }
        }
    }
}
