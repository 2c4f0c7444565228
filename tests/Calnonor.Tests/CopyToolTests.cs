/*
 * Drives the copy tool's service end to end against the cabinet server. Each test builds an
 * argument array and passes it through SettingArgs, the account check, the cabinet-folder check
 * and Execute, then inspects cabinet keys through StandIn.Keys or the local files written. Upload
 * tests first create a freshly named folder under cab/ with NewCabinetFolder and work only beneath
 * it, so keys from other tests never show up in their listings. Run returns the parsed setting.
 * Message expects parsing or the checks to throw an ArgumentException, returns its text and never
 * reaches Execute.
 */
using System;
using System.IO;
using Calnonor.Domain.Models.Configuration;
using Calnonor.Domain.Models.Settings;
using Calnonor.Domain.Repositories.Copy;
using Calnonor.Domain.Service;
using Calnonor.Utilities.Common;
using Xunit;

namespace Calnonor.Tests
{
    /// <summary>
    /// 001: コピーツールの各ジョブを Program と同じ順 (SettingArgs → AccountValidate → DocabFolderValidate → Execute) で実行する
    /// </summary>
    public class CopyToolTests
    {
        static CopyToolTests()
        {
            // Runs once before any test in this class, so every CopyToolService created here sees
            // the CopyTool configuration instance with UseCopyTool switched on.
            Config.GetInstance(Config.SystemType.CopyTool).UseCopyTool = true;
        }

        private static ConfigSettingItem Run(params string[] args)
        {
            var service = new CopyToolService();
            var setting = service.SettingArgs(args);
            service.AccountValidate(setting);
            service.DocabFolderValidate(setting);
            // IsUplodad picks the direction: an upload repository if the setting says upload,
            // otherwise a download repository. The cast gives both branches of the conditional a
            // common type.
            service.Execute(setting.SettingBasicItem.IsUplodad ? (CopyRepository)new CopyToolUploadRepository(setting) : new CopyToolDownloadRepository(setting));
            return setting;
        }

        private static string Message(params string[] args)
        {
            var service = new CopyToolService();
            // Execute is left out, so a failing case never copies anything. The lambda must throw
            // ArgumentException or a derived type, or ThrowsAny fails the test.
            return Assert.ThrowsAny<ArgumentException>(() =>
            {
                var setting = service.SettingArgs(args);
                service.AccountValidate(setting);
                service.DocabFolderValidate(setting);
            }).Message;
        }

        /// <summary>新しいキャビネットフォルダ cab/&lt;name&gt; を作って返す</summary>
        private static string NewCabinetFolder()
        {
            var parent = StandIn.Folder("x/");
            var name = Guid.NewGuid().ToString("N");
            // Renaming the empty folder x to a GUID name gives each test its own folder under
            // cab/.
            Directory.Move(Path.Combine(parent, "x"), Path.Combine(parent, name));
            // /E carries the empty folder over, and that is what creates cab/<name> on the
            // cabinet. The later test with a pattern and no /E shows that empty folders are
            // otherwise left behind.
            Run(parent, "DOCAB:cab", "/USER:user01", "/PASS:pass01", "/E");
            return "cab/" + name;
        }

        [Fact]
        public void UploadSendsMatchingFilesThenSubfoldersThenOnlyChangesAndPurges()
        {
            var cabinet = NewCabinetFolder();
            var src = StandIn.Folder("a.txt", "b.log", "sub/c.txt", "sub/deep/d.txt", "empty/");
            // With a pattern and no /E, only top-level a.txt matches *.txt. b.log is filtered out
            // and subfolders are not visited, so sub/c.txt does not appear.
            Run(src, "DOCAB:" + cabinet, "*.txt", "/USER:user01", "/PASS:pass01");
            Assert.Equal(new[] { "a.txt" }, StandIn.Keys(cabinet + "/"));

            // /E walks subfolders, including empty ones, and /XF b.log excludes that file. The
            // listing therefore gains empty/, sub/, the nested files and their folder keys, but
            // still has no b.log.
            Run(src, "DOCAB:" + cabinet, "/USER:user01", "/PASS:pass01", "/E", "/XF", "b.log");
            Assert.Equal(new[] { "a.txt", "empty/", "sub/", "sub/c.txt", "sub/deep/", "sub/deep/d.txt" }, StandIn.Keys(cabinet + "/"));

            File.WriteAllText(Path.Combine(src, "a.txt"), "changed size");
            File.Delete(Path.Combine(src, "sub", "deep", "d.txt"));
            // a.txt has changed size and d.txt is gone locally. With /MIR the run sends the
            // formerly excluded b.log and removes sub/deep/d.txt from the cabinet, while keeping
            // the now-empty sub/deep/ key.
            Run(src, "DOCAB:" + cabinet, "/USER:user01", "/PASS:pass01", "/MIR");
            Assert.Equal(new[] { "a.txt", "b.log", "empty/", "sub/", "sub/c.txt", "sub/deep/" }, StandIn.Keys(cabinet + "/"));

            var dst = StandIn.Folder();
            // A cabinet path first and a local path second makes this a download. Reading a.txt
            // back shows that the changed content reached the cabinet.
            Run("DOCAB:" + cabinet, dst, "/USER:user01", "/PASS:pass01");
            Assert.Equal("changed size", File.ReadAllText(Path.Combine(dst, "a.txt")));
        }

        [Fact]
        public void DownloadBringsFoldersBackAndMirrorDeletesLocalExtras()
        {
            var cabinet = NewCabinetFolder();
            Run(StandIn.Folder("a.txt", "sub/deep/d.txt"), "DOCAB:" + cabinet, "/USER:user01", "/PASS:pass01", "/E");
            var dst = StandIn.Folder("extra.txt", "old/");
            // The destination starts with extra.txt and old/, neither of which is on the cabinet.
            // /MIR must bring the nested file back and remove both extras.
            Run("DOCAB:" + cabinet, dst, "/USER:user01", "/PASS:pass01", "/MIR");
            // StandIn.Folder writes each file's own name as its content, which is why d.txt holds
            // its relative path.
            Assert.Equal("sub/deep/d.txt", File.ReadAllText(Path.Combine(dst, "sub", "deep", "d.txt")));
            Assert.True(File.Exists(Path.Combine(dst, "a.txt")));
            Assert.False(File.Exists(Path.Combine(dst, "extra.txt")));
            Assert.False(Directory.Exists(Path.Combine(dst, "old")));
        }

        [Fact]
        public void JobFileWrittenBySettingsServiceRuns()
        {
            var cabinet = NewCabinetFolder();
            // The job is parsed from command-line arguments and saved through the settings
            // service. It is then run with only /JOB and credentials, so the XML round trip must
            // keep the source folder and the cabinet folder.
            var job = new CopyToolService().SettingArgs(new[] { StandIn.Folder("j.txt"), "DOCAB:" + cabinet, "/USER:user01", "/PASS:pass01", "/E" });
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            new ConfigSettingService().WriteXml(job, path);
            Run("/JOB:" + path, "/USER:user01", "/PASS:pass01");
            Assert.Equal(new[] { "j.txt" }, StandIn.Keys(cabinet + "/"));
        }

        [Fact]
        public void WrongPasswordAndMissingCabinetFolderStopBeforeCopying()
        {
            var src = StandIn.Folder("a.txt");
            // A wrong password fails in the account check with a message naming the signature. A
            // random folder under cab fails the cabinet-folder check. An empty DOCAB: fails as no
            // valid folder given.
            Assert.Contains("signature", Message(src, "DOCAB:cab", "/USER:user01", "/PASS:wrong"));
            Assert.Equal("指定されたどこキャビフォルダが存在しませんでした。", Message(src, "DOCAB:cab/" + Guid.NewGuid().ToString("N"), "/USER:user01", "/PASS:pass01"));
            Assert.Equal("有効などこキャビフォルダが指定されていません。", Message(src, "DOCAB:", "/USER:user01", "/PASS:pass01"));
        }

        [Fact]
        public void ProgramShowsAndLogsNoPassword()
        {
            var logPath = Path.Combine(SettingPathsStorageLocation.LogDirectoryPath, "calnonor.exe.log");
            // The log may already hold earlier runs, so its length before this run is recorded and
            // only the text appended after it is checked.
            var before = File.Exists(logPath) ? File.ReadAllText(logPath).Length : 0;
            var output = UploadTests.Program("calnonor.exe", $"{StandIn.Folder("a.txt")} DOCAB:cab /USER:user01 /CRED:SECRETKEY1 /PROXYUSER:pu /PROXYPASS:PROXYSECRET1");
            // Both the console output and the log must show /CRED masked, and must contain neither
            // the secret key nor the proxy password.
            Assert.Contains("/CRED:****", output);
            Assert.DoesNotContain("SECRETKEY1", output);
            Assert.DoesNotContain("PROXYSECRET1", output);
            var log = File.ReadAllText(logPath).Substring(before);
            Assert.Contains("/CRED:****", log);
            Assert.DoesNotContain("SECRETKEY1", log);
            Assert.DoesNotContain("PROXYSECRET1", log);
        }

        [Fact]
        public void CommandLineRulesGiveTheirMessages()
        {
            // /? yields null, not a setting and not an exception.
            Assert.Null(new CopyToolService().SettingArgs(new[] { "/?" }));
            // Each case breaks exactly one rule in turn: two cabinet paths, no cabinet path, a
            // wait over 3600 seconds, a file pattern containing a slash, and an empty /USER.
            Assert.Equal("どこキャビフォルダの指定方法が無効です。", Message("DOCAB:a", "DOCAB:b", "/USER:u"));
            Assert.Equal("有効などこキャビフォルダが指定されていません。", Message("a", "b", "/USER:u"));
            Assert.Equal("[/WAIT]は3600秒以内の値を設定してください。", Message(StandIn.Folder(), "DOCAB:cab", "/USER:u", "/PASS:p", "/WAIT:3601"));
            Assert.StartsWith("不正な引数が検出されました。", Message(StandIn.Folder(), "DOCAB:cab", "a/b", "/USER:u", "/PASS:p"));
            // Replace removes a [required] marker from the text before the comparison.
            Assert.Equal("「ログインID」は必ず入力してください。", Message(StandIn.Folder(), "DOCAB:cab", "/USER:", "/PASS:p").Replace("[required]", ""));
            // Even with no arguments at all, parsing throws with a non-empty message.
            Assert.NotEmpty(Message());
        }
    }
}
