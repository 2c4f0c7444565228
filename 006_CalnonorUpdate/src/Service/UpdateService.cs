/*
 * Runs the whole update. It finds the install directories of the program named by CalnonorExeName,
 * saves the list, stops if the program is running, disables the related scheduled tasks, replaces
 * each outdated install with the contents of a bundled zip, and re-enables those tasks.
 * Directories come from the scheduled tasks when FindExistsDocabExe matches any. Otherwise it uses
 * the saved list if that list is fully valid, and failing that it searches the drives. A timestamp
 * fixed at construction names every backup and temporary folder, so the folders from one run share
 * the same suffix. The caller's callback receives a progress message at each stage.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Calnonor.Update.Service
{
    class UpdateService
    {
        private static readonly log4net.ILog Logger =
            log4net.LogManager.GetLogger(
                System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Fourteen digits, from year down to second, used in every backup and temporary folder
        /// name for this instance.
        /// </summary>
        private string StartDateTime;
        /// <summary>
        /// Placed between a directory path and the timestamp to form the backup name. It is also
        /// passed to FindExistsDocabExe.
        /// </summary>
        private readonly string BackFolderMark = "_bak_";
        public UpdateService()
        {
            StartDateTime = System.DateTime.Now.ToString("yyyyMMddHHmmss");
        }

        /// <summary>
        /// Returns false when no install directory is found or the program is running, after
        /// showing a dialog. A failure in any stage throws CalnonorUpdateException.
        /// </summary>
        public bool Update(Action<string> action)
        {
            var tasks = Calnonor.Update.Infrastructure.TaskScheduler.TaskScheduler.FindAllTaskCommandDirectory();
            action.Invoke("タスク情報の検索");
            var targetDocabExe = Calnonor.Update.Infrastructure.IO.SearchInstallDirectory.FindExistsDocabExe(tasks, BackFolderMark);

            var baseDirs = ConfirmInstallDirectory(targetDocabExe);
            if (baseDirs.Count == 0)
            {
                Common.SystemMessageBox.ShowDialogWarn("Calnonorが存在しないため 、アップデートできません。");
                Logger.Info("Calnonorが存在しないため 、アップデートできませんでした。処理を終了します。");
                return false;
            }
            // This removes exact duplicates of FullName before the paths are saved. Paths that
            // differ only in letter case are both kept here, but ExpandModulePreProcessing expands
            // them only once.
            var installDirs = baseDirs.GroupBy(e => e.FullName).Select(g => g.First()).ToList();
            action.Invoke("インストールフォルダの保存処理");
            Calnonor.Update.Infrastructure.IO.SearchInstallDirectory.WriteInstallDirectoryPath(installDirs);

            // The running check happens after the directory list is saved, so the list is written
            // even when the update stops here.
            if (IsRunningProcess())
            {
                Common.SystemMessageBox.ShowDialogInfo("アップデート処理中にエラーが発生しました。担当エンジニアへご連絡ください。。");
                Logger.Info("Calnonorが起動中のため、アップデートできませんでした。処理を終了します。");
                return false;
            }

            action.Invoke("タスクスケジューラの無効化処理");
            var disableTasks = DisabledTasks(targetDocabExe);

            ExpandModule(installDirs, action);

            action.Invoke("タスクスケジューラの有効化処理");
            EnabledTasks(disableTasks);
            return true;
        }

        /// <summary>
        /// Takes the directories of the matched tasks if there are any. Otherwise it falls back to
        /// the saved list, and then to a search of the drives. Only the two fallbacks are wrapped
        /// with the FileSearch status.
        /// </summary>
        private IReadOnlyList<DirectoryInfo> ConfirmInstallDirectory(IReadOnlyDictionary<Microsoft.Win32.TaskScheduler.Task, List<DirectoryInfo>> targetDocabExe)
        {
            if (targetDocabExe.Count > 0)
            {
                var exeDirs = new List<DirectoryInfo>();
                foreach (var i in targetDocabExe)
                {
                    exeDirs.AddRange(i.Value);
                }
                return exeDirs;
            }

            Logger.Info("タスクスケジューラからインストールフォルダを特定できませんでした");
            var readInstallDirs = Calnonor.Update.Infrastructure.IO.SearchInstallDirectory.ReadInstallDirectoryPath();
            try
            {
                // The saved list is used only when it is not empty, every directory still exists
                // and every one holds the program file. A single stale entry discards the whole
                // list in favour of the drive search.
                if (readInstallDirs.Count > 0
                && !readInstallDirs.Any(di => !di.Exists)
                && ExistsAllDocabExe(readInstallDirs))
                {
                    Logger.Info("保存されていたインストールフォルダの情報を利用します");
                    foreach (var i in readInstallDirs)
                    {
                        Logger.Info("インストールフォルダ：" + i.FullName);
                    }

                    return readInstallDirs;
                }
                else
                {
                    Logger.Info("PC内のファイルを検索します");
                    var findInstallDir = Calnonor.Update.Infrastructure.IO.SearchInstallDirectory.FindDocabExeFromAllDrive();
                    foreach (var i in findInstallDir)
                    {
                        Logger.Info("インストールフォルダが見つかりました " + "インストールフォルダ：" + i.FullName);
                    }
                    return findInstallDir;
                }
            }
            catch (Exception ex)
            {
                throw new CalnonorUpdateException(ex, CalnonorUpdateErrorStatus.FileSearch);
            }

        }



        /// <summary>
        /// An empty list returns true, which is why the caller checks Count first.
        /// </summary>
        private bool ExistsAllDocabExe(IReadOnlyList<DirectoryInfo> dirs)
        {
            foreach (var di in dirs)
            {
                if (!File.Exists(Path.Combine(di.FullName, Properties.Settings.Default.CalnonorExeName)))
                {
                    return false;
                }
            }
            return true;
        }

        private bool IsRunningProcess()
        {
            // Process names carry no extension, so "calnonor.exe" is looked up as "calnonor".
            var name = Path.ChangeExtension(Properties.Settings.Default.CalnonorExeName, null);
            return Process.GetProcessesByName(name).Length > 0;
        }

        /// <summary>
        /// Only tasks that are enabled now are switched off and returned, so EnabledTasks later
        /// turns on just those and leaves tasks that were already disabled as they were. A null map
        /// gives an empty list.
        /// </summary>
        private IList<Microsoft.Win32.TaskScheduler.Task> DisabledTasks(IReadOnlyDictionary<Microsoft.Win32.TaskScheduler.Task, List<DirectoryInfo>> targetDocabExe)
        {
            try
            {
                var disabledTasks = new List<Microsoft.Win32.TaskScheduler.Task>();
                if (targetDocabExe != null)
                {
                    foreach (var i in targetDocabExe)
                    {
                        if (i.Key.Enabled)
                        {
                            Logger.Info("有効などこコピーのタスクを無効化します タスク名：" + i.Key.Name);
                            i.Key.Enabled = false;
                            disabledTasks.Add(i.Key);
                        }
                    }
                }
                return disabledTasks;
            }
            catch (Exception ex)
            {
                throw new CalnonorUpdateException(ex, CalnonorUpdateErrorStatus.TaskDisabled);
            }
        }

        private void EnabledTasks(IList<Microsoft.Win32.TaskScheduler.Task> disabledTasks)
        {
            try
            {
                foreach (var i in disabledTasks)
                {
                    Logger.Info("無効化したどこコピーのタスクを有効化します タスク名：" + i.Name);
                    i.Enabled = true;
                }
            }
            catch (Exception ex)
            {
                throw new CalnonorUpdateException(ex, CalnonorUpdateErrorStatus.TaskEnabled);
            }
        }

        private IReadOnlyList<string> ExpandModulePreProcessing(IReadOnlyList<DirectoryInfo> exeDirs)
        {
            var distinctExeDirs = new List<string>();

            foreach (var di in exeDirs)
            {
                if (distinctExeDirs.Any(e => e.ToLower() == di.FullName.ToLower()))
                {
                    continue;
                }
                if (IsCurrentFileVersion(di.FullName))
                {
                    Logger.Info("指定されたパスは最新版が適用済みのため更新処理は行いませんでした　Path：" + di.FullName);
                    continue;
                }
                distinctExeDirs.Add(di.FullName);
            }
            return distinctExeDirs;
        }

        /// <summary>
        /// For a directory C:\App, it is renamed to C:\App_bak_&lt;stamp&gt;, and the zip is
        /// extracted to C:\App.&lt;stamp&gt;.tmp. CopyDirectory is then given the backup and the
        /// temporary folder. The listed config values are copied from the backup's config into the
        /// new one, and the temporary folder is renamed to C:\App. The original files therefore
        /// survive in the backup folder.
        /// </summary>
        private void ExpandModule(IReadOnlyList<DirectoryInfo> exeDirs, Action<string> action)
        {
            try
            {
                action.Invoke("アップデートの前処理");
                var targetExeDirsPath = ExpandModulePreProcessing(exeDirs);

                var destinationConfigFileName = Calnonor.Update.Properties.Settings.Default.ConfigFileName;
                /// zipファイル名
                var zipPath = Is64BitOperatingSystem() ?
                    Path.Combine(Environment.CurrentDirectory, Properties.Settings.Default.ZipFileNameX64) :
                    Path.Combine(Environment.CurrentDirectory, Properties.Settings.Default.ZipFileNameX86);

                action.Invoke("アップデート処理");
                foreach (var dir in targetExeDirsPath)
                {
                    Logger.Info("最新版の展開処理を行います パス：" + dir);
                    var expandPath = dir + "." + StartDateTime + ".tmp";
                    var moveToPath = CreateBakDirectoryPath(dir);
                    Directory.Move(dir, moveToPath);

                    Calnonor.Update.Infrastructure.IO.SearchInstallDirectory.ZipExtract(zipPath, expandPath);
                    Calnonor.Update.Infrastructure.IO.SearchInstallDirectory.CopyDirectory(moveToPath, expandPath);
                    var copySrc = Path.Combine(moveToPath, destinationConfigFileName);
                    var copyDest = Path.Combine(expandPath, destinationConfigFileName);
                    var configXml = new Calnonor.Update.Infrastructure.IO.Config(copySrc, copyDest);
                    configXml.CopyConfigXml();
                    // The original path reappears only at this last rename, after the new content
                    // and config are complete.
                    Directory.Move(expandPath, dir);
                }
            }
            catch (Exception ex)
            {
                throw new CalnonorUpdateException(ex, CalnonorUpdateErrorStatus.ExpandModule);
            }

        }

        /// <summary>
        /// For example, "C:\App" becomes "C:\App_bak_" followed by the fourteen-digit timestamp.
        /// </summary>
        private string CreateBakDirectoryPath(string directoryPath)
        {
            return directoryPath + BackFolderMark + StartDateTime;
        }

        private bool Is64BitOperatingSystem()
        {
            return Environment.Is64BitOperatingSystem;
        }

        /// <summary>
        /// When the program has no version resource, FileVersion is null and never matches, so that
        /// directory is updated. A missing program file makes GetVersionInfo throw
        /// FileNotFoundException, which ExpandModule wraps.
        /// </summary>
        private bool IsCurrentFileVersion(string directoryPath)
        {
            var v = FileVersionInfo.GetVersionInfo(Path.Combine(directoryPath, Properties.Settings.Default.CalnonorExeName)).FileVersion;
            return v == Properties.Settings.Default.CurrentVersion;
        }
    }
}
