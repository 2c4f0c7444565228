/*
 * Runs the upload program as a separate process from the test output folder, either through the
 * command line of a task registered by TaskRegistrationService or with the same explicit arguments
 * that run-now uses, then checks the result by listing user02's keys under PrivateCabinet/.
 * Settings are saved through RegularlySettingService before a task is created, and tests that
 * touch tasks first point TASKSCHEDULER_ROOT at a fresh folder. Failures are appended as Shift_JIS
 * rows to the shared Error.csv, which the example program reads to decide on its popup.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Calnonor.Domain.Models.Docab;
using Calnonor.Domain.Models.Settings;
using Calnonor.Domain.Repositories.Net;
using Calnonor.Domain.Service;
using Calnonor.Utilities.Common;
using Microsoft.Win32.TaskScheduler;
using Xunit;

namespace Calnonor.Tests
{
    /// <summary>
    /// 007/008: 定期アップロード。設定の保存・タスク登録 (例のプログラムと同じ呼び出し) と、タスクが起動するプログラムの Main
    /// </summary>
    public class UploadTests
    {
        // 1回のテスト実行で1台の端末として登録する (別の端末IDは上書き確認のダイアログになる)
        internal static readonly string DeviceId = Calnonor.Domain.Repositories.Devices.DeviceId.Publish();
        /// <summary>
        /// Error.csv sits in the shared log folder, so rows from earlier tests and runs stay in it.
        /// </summary>
        private static readonly string ErrorLog = Path.Combine(SettingPathsStorageLocation.LogDirectoryPath, "Error.csv");

        /// <summary>
        /// Builds user02's setting with the password and upload folder given, always with this
        /// run's single device ID.
        /// </summary>
        internal static RegularlySettingItem Setting(string password, string folder)
        {
            var item = new RegularlySettingItem();
            item.BasicItem.UserId = "user02";
            item.BasicItem.Password = password;
            item.BasicItem.UploadPath = folder;
            item.DeviceId = DeviceId;
            return item;
        }

        internal static string[] PrivateKeys()
        {
            // The listing always uses the right password, so it also works after an upload with a
            // wrong one.
            var list = DocabOperator.GetInstance().GetBucketListAllData(Setting("pass02", "/"), "user02");
            // The cabinet's own "PrivateCabinet/" key is dropped, and ordinal sorting makes the
            // exact-array assertions stable, e.g. "PrivateCabinet/empty/" before
            // "PrivateCabinet/sub/".
            return list.ListBucketResult.ContentsDataList.Values.Cast<ContentsData>().Select(c => c.Key).Where(k => k != "PrivateCabinet/").OrderBy(k => k, StringComparer.Ordinal).ToArray();
        }

        /// <summary>登録したタスクのコマンドと引数で、タスクが起動するプログラムを実行する</summary>
        private static void RunTask()
        {
            using (var service = new TaskService())
            {
                // Exactly one task with exactly one action must exist in the "Calnonor" folder.
                var exec = (ExecAction)service.GetFolder("Calnonor").GetTasks().Single().Definition.Actions.Single();
                Assert.Equal("CalnonorUpload.exe", Path.GetFileName(exec.Path));
                // Only the file name of the task's program is checked. The program is run from the
                // test output folder with the task's own arguments.
                Program("CalnonorUpload.exe", exec.Arguments);
            }
        }

        [Fact]
        public void ScheduledTaskMirrorsTheFolderIntoThePrivateCabinet()
        {
            // A fresh task folder keeps this test from seeing tasks of other tests.
            Environment.SetEnvironmentVariable("TASKSCHEDULER_ROOT", StandIn.Folder());
            var folder = StandIn.Folder("a.txt", "sub/b.txt", "empty/");
            Assert.True(new RegularlySettingService().WriteXml(Setting("pass02", folder)));
            var tasks = new TaskRegistrationService();
            Assert.True(tasks.CreateOrUpdate(UploadIntervalItems.FiveMinutes));

            RunTask();
            // Each folder, including an empty one, gets its own key ending in "/".
            Assert.Equal(new[] { "PrivateCabinet/a.txt", "PrivateCabinet/empty/", "PrivateCabinet/sub/", "PrivateCabinet/sub/b.txt" }, PrivateKeys());

            File.WriteAllText(Path.Combine(folder, "a.txt"), "changed");
            File.Delete(Path.Combine(folder, "sub", "b.txt"));
            // The second run mirrors the folder: the deleted b.txt disappears from the server
            // while "sub/" remains.
            RunTask();
            Assert.Equal(new[] { "PrivateCabinet/a.txt", "PrivateCabinet/empty/", "PrivateCabinet/sub/" }, PrivateKeys());
            var sizes = DocabOperator.GetInstance().HeadObject(Setting("pass02", folder), "user02", "PrivateCabinet/a.txt");
            // "changed" is 7 bytes long, so a size of 7 proves the new content was uploaded.
            Assert.Equal("7", sizes.HeadObjectHeadder.Size);
        }

        [Fact]
        public void DirectOptionsOfExecNowUploadTheFolder()
        {
            var folder = StandIn.Folder("direct.txt");
            var setting = Setting("pass02", folder);
            DirectUpload(setting);
            Assert.Equal(new[] { "PrivateCabinet/direct.txt" }, PrivateKeys());
            // The log of the upload program must not contain the encrypted key passed in /CRED.
            Assert.DoesNotContain(setting.BasicItem.EncryptSecretAccessKey, File.ReadAllText(Path.Combine(SettingPathsStorageLocation.LogDirectoryPath, "CalnonorUpload.exe.log")));
        }

        [Fact]
        public void WrongPasswordIsLoggedForTheMessengerWithItsKey()
        {
            // Error.csv is shared, so only the rows added after this count are examined. Skip then
            // Single requires exactly one new row.
            var before = File.Exists(ErrorLog) ? File.ReadAllLines(ErrorLog).Length : 0;
            var setting = Setting("wrong", StandIn.Folder("x.txt"));
            DirectUpload(setting);
            var row = File.ReadAllLines(ErrorLog, Encoding.GetEncoding("shift_jis")).Skip(before).Single();
            Assert.Contains("\"SignatureDoesNotMatch\"", row);
        }

        [Fact]
        public void TaskCanBeDisabledEnabledAndDeletedKeepingItsCreationDate()
        {
            Environment.SetEnvironmentVariable("TASKSCHEDULER_ROOT", StandIn.Folder());
            var tasks = new TaskRegistrationService();
            // The sequence shows that disabling survives CreateOrUpdate with a new interval and
            // that the creation date stays the same. Deleting twice returns true both times, so
            // deleting a missing task counts as success.
            Assert.False(tasks.TargetTaskExists());
            Assert.True(tasks.CreateOrUpdate(UploadIntervalItems.OneHour));
            var created = tasks.TargetTaskCreationDateTime();
            Assert.True(tasks.TargetTaskEnabledChange(false));
            Assert.False(tasks.TargetTaskStartUpConfirmation());
            Assert.True(tasks.CreateOrUpdate(UploadIntervalItems.OneDay));
            Assert.False(tasks.TargetTaskStartUpConfirmation());
            Assert.Equal(created, tasks.TargetTaskCreationDateTime());
            Assert.True(tasks.TargetTaskEnabledChange());
            Assert.True(tasks.TargetTaskStartUpConfirmation());
            Assert.True(tasks.DeleteUserTask());
            Assert.False(tasks.TargetTaskExists());
            Assert.True(tasks.DeleteUserTask());
        }

        [Fact]
        public void TaskRunNowStartsOnlyThisUsersTask()
        {
            var root = StandIn.Folder();
            Environment.SetEnvironmentVariable("TASKSCHEDULER_ROOT", root);
            var marker = Path.Combine(root, "other-ran");
            using (var service = new TaskService())
            {
                var definition = service.NewTask();
                // This task differs only in its name suffix and would create the marker file if it
                // ran.
                definition.Actions.Add(new ExecAction("/usr/bin/touch", marker, root));
                service.RootFolder.RegisterTaskDefinition("Calnonor\\CalnonorUpload_other", definition);
            }
            new TaskRegistrationService().ImmediatelyExecution();
            // The one-second wait gives any wrongly started task time to create the marker.
            System.Threading.Thread.Sleep(1000);
            Assert.False(File.Exists(marker));
        }

        [Fact]
        public void SavedProxySwitchesAreReadBack()
        {
            var setting = Setting("pass02", StandIn.Folder());
            setting.ProxyItem.UseSettingProxy = true;
            setting.ProxyItem.ProxyAddress = "localhost";
            setting.ProxyItem.ProxyPort = 8080;
            setting.ProxyItem.UseProxyAuthorization = true;
            setting.ProxyItem.ProxyAccountId = "proxyuser";
            setting.ProxyItem.ProxyPassword = "proxypass";
            Assert.True(new RegularlySettingService().WriteXml(setting));
            var read = new RegularlySettingService().ReadXmlToRegularlySettingItem();
            // Only the two switches are checked after the round trip.
            Assert.True(read.ProxyItem.UseSettingProxy);
            Assert.True(read.ProxyItem.UseProxyAuthorization);
        }

        /// <summary>今すぐ実行と同じ個別の引数 (/CRED /DIR /DEVICE /USER) で定期アップロードを実行する</summary>
        internal static string DirectUpload(RegularlySettingItem setting) =>
            Program("CalnonorUpload.exe", $"\"/CRED:{setting.BasicItem.EncryptSecretAccessKey}\" \"/DIR:{setting.BasicItem.UploadPath}\" \"/DEVICE:{DeviceId}\" /USER:user02");

        /// <summary>インストールフォルダ (テストの出力フォルダ) のプログラムを起動し、その出力を返す</summary>
        internal static string Program(string exe, string arguments)
        {
            // UseShellExecute must be false to redirect output. The program is always taken from
            // the test output folder.
            var info = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe), arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            using (var process = Process.Start(info))
            {
                // Output is read to the end before WaitForExit, so a full output pipe cannot block
                // the child while the test waits.
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        /// <summary>例のプログラムを実行キーを第1引数として起動し、ポップアップの判定を読む</summary>
        private static string Popup(string key) => Program("CalnonorExample.exe", key);

        [Fact]
        public void PopupIsNeededOnlyForARunWithAnErrorThatCannotContinue()
        {
            // Random keys keep rows from earlier runs in the shared Error.csv from matching.
            var failed = Guid.NewGuid().ToString("N");
            var clean = Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(SettingPathsStorageLocation.LogDirectoryPath);
            // Rows are key, error code, path and message. Both keys have a SignatureDoesNotMatch
            // row, and only the AccessDenied row sets them apart, so it alone decides the True
            // answer.
            File.AppendAllText(ErrorLog, $"\"{failed}\",\"SignatureDoesNotMatch\",\"\",\"署名エラー\"\r\n\"{failed}\",\"AccessDenied\",\"/tmp/a.txt\",\"アクセス拒否\"\r\n\"{clean}\",\"SignatureDoesNotMatch\",\"\",\"署名エラー\"\r\n", Encoding.GetEncoding("shift_jis"));
            Assert.Contains("IsNeedToPopupDisplay: True", Popup(failed));
            // The expected line gives the AccessDenied row's message, code and path, followed by
            // 2, the number of rows under that key.
            Assert.Contains("アクセス拒否 (AccessDenied) /tmp/a.txt / 2 件", Popup(failed));
            Assert.Contains("IsNeedToPopupDisplay: False", Popup(clean));
        }
    }
}
