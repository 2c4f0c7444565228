/*
 * Runs UpdateService.Update the way the updater program does, with the current directory set to a
 * package folder holding x64.zip and each stage name collected in order. The install folders to
 * update are found either from registered tasks under the "Calnonor" task folder or from a saved
 * folder list. OldInstall builds an old install whose exe carries a different file version and
 * whose config and logs let the tests tell what was replaced, carried over or kept. Tasks must set
 * TASKSCHEDULER_ROOT before Register or Update create a TaskService, so every test starts with its
 * own empty task folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Calnonor.Update.Infrastructure.IO;
using Calnonor.Update.Service;
using Microsoft.Win32.TaskScheduler;
using Xunit;

namespace Calnonor.Tests
{
    /// <summary>
    /// 006: UpdateService.Update を Program と同じく段階通知つきで実行する (タスクはスタンドインの TaskService に置く)
    /// </summary>
    public class UpdaterTests
    {
        /// <summary>
        /// The test output folder supplies log4net.dll as the old binary and calnonor.exe as the
        /// new one.
        /// </summary>
        private static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>旧バージョンのインストールフォルダ (calnonor.exe は log4net.dll の複製で別の FileVersion)</summary>
        private static string OldInstall(string root)
        {
            var dir = Path.Combine(root, "Calnonor");
            Directory.CreateDirectory(Path.Combine(dir, "Logs"));
            File.Copy(Path.Combine(Bin, "log4net.dll"), Path.Combine(dir, "calnonor.exe"));
            // Values 7 and 77 differ from the package's 3 and 1000, so the result shows which
            // items were carried: RetryCount keeps 7 while KeysMax takes 1000.
            File.WriteAllText(Path.Combine(dir, "Config.xml"), "<Config><RetryCount>7</RetryCount><KeysMax>77</KeysMax></Config>");
            // This log must still exist after the update.
            File.WriteAllText(Path.Combine(dir, "Logs", "old.log"), "old");
            return dir;
        }

        /// <summary>一時フォルダに新バージョンの x64.zip を置き、そこをカレントにして更新する</summary>
        private static List<string> Update(string root, bool expected)
        {
            // The GUID keeps the package folders apart when one test updates twice under the same
            // root.
            var package = Path.Combine(root, "package-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(package, "new"));
            File.Copy(Path.Combine(Bin, "calnonor.exe"), Path.Combine(package, "new", "calnonor.exe"));
            File.WriteAllText(Path.Combine(package, "new", "Config.xml"), "<Config><RetryCount>3</RetryCount><KeysMax>1000</KeysMax></Config>");
            // The zip holds the files of "new" at its top level.
            ZipFile.CreateFromDirectory(Path.Combine(package, "new"), Path.Combine(package, "x64.zip"));
            var stages = new List<string>();
            // The current directory is process-wide, so it is restored in finally even when the
            // assertion throws.
            var current = Environment.CurrentDirectory;
            try
            {
                Environment.CurrentDirectory = package;
                // stages.Add is the progress callback, so the list records the stage names in the
                // order they were reported.
                Assert.Equal(expected, new UpdateService().Update(stages.Add));
            }
            finally
            {
                Environment.CurrentDirectory = current;
            }
            return stages;
        }

        private static string Tasks(string root)
        {
            var tasks = Path.Combine(root, "tasks");
            Directory.CreateDirectory(tasks);
            // Each test gets a new task folder through this variable.
            Environment.SetEnvironmentVariable("TASKSCHEDULER_ROOT", tasks);
            return tasks;
        }

        private static void Register(string program)
        {
            using (var service = new TaskService())
            {
                var definition = service.NewTask();
                // The task's program path points into the install folder. CalnonorUpload.exe
                // itself need not exist, because the folder counts as an install only if it holds
                // calnonor.exe.
                definition.Actions.Add(new ExecAction(program, "\"/JOB:a.xml\"", Path.GetDirectoryName(program)));
                service.RootFolder.RegisterTaskDefinition("Calnonor\\CalnonorUpload_test", definition);
            }
        }

        [Fact]
        public void TaskFolderIsUpdatedWithBackupLogsAndCarriedConfig()
        {
            var root = StandIn.Folder();
            Tasks(root);
            var dir = OldInstall(root);
            Register(Path.Combine(dir, "CalnonorUpload.exe"));

            var stages = Update(root, true);
            // An install found through a task passes through six stages, with the task disabled
            // before and enabled after the update.
            Assert.Equal(new[] { "タスク情報の検索", "インストールフォルダの保存処理", "タスクスケジューラの無効化処理", "アップデートの前処理", "アップデート処理", "タスクスケジューラの有効化処理" }, stages);
            Assert.Equal("1.2.0.0", System.Diagnostics.FileVersionInfo.GetVersionInfo(Path.Combine(dir, "calnonor.exe")).FileVersion);
            var config = File.ReadAllText(Path.Combine(dir, "Config.xml"));
            Assert.Contains("<RetryCount>7</RetryCount>", config);
            Assert.Contains("<KeysMax>1000</KeysMax>", config);
            Assert.True(File.Exists(Path.Combine(dir, "Logs", "old.log")));
            // Exactly one Calnonor_bak_* folder is created next to the install.
            Assert.Single(Directory.GetDirectories(root, "Calnonor_bak_*"));
            using (var service = new TaskService())
            {
                // The task registered before the update must be enabled again afterwards.
                Assert.True(service.GetFolder("Calnonor").GetTasks().Single().Enabled);
            }
        }

        [Fact]
        public void WithoutTaskTheSavedFolderListIsUsedAndCurrentVersionIsLeftAlone()
        {
            var root = StandIn.Folder();
            Tasks(root);
            var dir = OldInstall(root);
            // With no task registered, the install folder comes only from this saved list.
            SearchInstallDirectory.WriteInstallDirectoryPath(new[] { new DirectoryInfo(dir) });
            Update(root, true);
            Assert.Equal("1.2.0.0", System.Diagnostics.FileVersionInfo.GetVersionInfo(Path.Combine(dir, "calnonor.exe")).FileVersion);

            // The second run finds the version already current, so no second backup folder
            // appears.
            Update(root, true);
            Assert.Single(Directory.GetDirectories(root, "Calnonor_bak_*"));
        }

        [Fact]
        public void TaskFoldersWithoutTheCopyToolOrOnlyInBackupsAreNotInstallFolders()
        {
            // "empty" lacks calnonor.exe, and the other folder has one but contains "_bak_" in its
            // name, so neither may be found.
            var root = StandIn.Folder("empty/", "Calnonor_bak_1/calnonor.exe");
            Tasks(root);
            Register(Path.Combine(root, "empty", "CalnonorUpload.exe"));
            Register(Path.Combine(root, "Calnonor_bak_1", "CalnonorUpload.exe"));
            // "_bak_" is passed as the name fragment that excludes backup folders.
            var found = SearchInstallDirectory.FindExistsDocabExe(Calnonor.Update.Infrastructure.TaskScheduler.TaskScheduler.FindAllTaskCommandDirectory(), "_bak_");
            Assert.Empty(found.SelectMany(f => f.Value));
        }

        [Fact]
        public void LauncherStartsTheUpdaterBesideItFromAnotherFolder()
        {
            var package = StandIn.Folder();
            // The launcher comes from bin three levels above the test output folder and is copied
            // next to update.exe.
            File.Copy(Path.GetFullPath(Path.Combine(Bin, "../../../bin/CalnonorUpdateSetup.exe")), Path.Combine(package, "CalnonorUpdateSetup.exe"));
            // update.exe is a shell script that writes its working directory to "started", which
            // shows where the launcher started it.
            File.WriteAllText(Path.Combine(package, "update.exe"), "#!/bin/sh\npwd > started\n");
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(package, "update.exe")).WaitForExit();
            // Starting from "/" means the test passes only if the launcher sets the updater's
            // working directory to its own folder.
            var info = new System.Diagnostics.ProcessStartInfo(Path.Combine(package, "CalnonorUpdateSetup.exe")) { UseShellExecute = false, WorkingDirectory = "/" };
            System.Diagnostics.Process.Start(info).WaitForExit();
            Assert.Equal(package, File.ReadAllText(Path.Combine(package, "started")).Trim());
        }

        [Fact]
        public void OnlyListedConfigItemsThatOccurOnceAreCarriedOver()
        {
            var root = StandIn.Folder();
            // WaitLimit occurs twice in the old file, so it is not carried and the new 60 stays.
            // RetryCount occurs once and becomes 7, and KeysMax stays at the new 1000.
            File.WriteAllText(Path.Combine(root, "old.xml"), "<Config><RetryCount>7</RetryCount><WaitLimit>1</WaitLimit><WaitLimit>2</WaitLimit><KeysMax>77</KeysMax></Config>");
            File.WriteAllText(Path.Combine(root, "new.xml"), "<Config><RetryCount>3</RetryCount><WaitLimit>60</WaitLimit><KeysMax>1000</KeysMax></Config>");
            new Config(Path.Combine(root, "old.xml"), Path.Combine(root, "new.xml")).CopyConfigXml();
            var config = File.ReadAllText(Path.Combine(root, "new.xml"));
            Assert.Contains("<RetryCount>7</RetryCount>", config);
            Assert.Contains("<WaitLimit>60</WaitLimit>", config);
            Assert.Contains("<KeysMax>1000</KeysMax>", config);
        }
    }
}
