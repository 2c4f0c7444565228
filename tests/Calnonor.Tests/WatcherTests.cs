/*
 * Covers IpcRemoteObject, which gathers changed paths for the upload program. It is tested first
 * in process, then published on RemotingService's IPC port and URI so that DirectUpload queries
 * it, and last inside the real watcher process started from bin. While the object reports a
 * successful result, an upload sends only the reported paths. Before any change and after
 * WatchReset, the result is unsuccessful and the upload mirrors the whole folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading;
using Calnonor.DirectoryWatchService;
using Calnonor.Domain.Repositories.Net;
using Calnonor.Domain.Service;
using Xunit;

namespace Calnonor.Tests
{
    /// <summary>
    /// 009: フォルダ監視の差分情報 (IpcRemoteObject) と、それを問い合わせる定期アップロード
    /// </summary>
    public class WatcherTests
    {
        [Fact]
        public void ChangeSetIsHandedOverOnceAndResetMakesTheNextAnswerUnsuccessful()
        {
            var watcher = new IpcRemoteObject();
            // A new object with nothing added answers unsuccessful.
            Assert.False(watcher.Result().IsSuccess());
            watcher.Add("/tmp/a.txt");
            // Duplicate paths are collapsed, so two adds of a.txt report once.
            watcher.Add("/tmp/a.txt");
            watcher.Add("/tmp/b.txt");
            var result = watcher.Result();
            Assert.True(result.IsSuccess());
            Assert.Equal(new[] { "/tmp/a.txt", "/tmp/b.txt" }, result.TargetPathes.OrderBy(p => p).ToArray());
            // The change set is handed over once, and the next Result is empty.
            Assert.Empty(watcher.Result().TargetPathes);
            watcher.Add("/tmp/c.txt");
            // Reset discards the pending c.txt and makes the next answer unsuccessful again.
            watcher.WatchReset();
            Assert.False(watcher.Result().IsSuccess());
        }

        [Fact]
        public void UploadSendsOnlyWhatTheWatcherReportsUntilItIsReset()
        {
            // 監視プロセスと同じチャンネル・URI で差分情報を公開する
            var watcher = new IpcRemoteObject();
            // The port and URI come from RemotingService, the same values the upload program
            // connects to.
            var channel = new IpcServerChannel(RemotingService.GetChannelPort());
            ChannelServices.RegisterChannel(channel, false);
            RemotingServices.Marshal(watcher, RemotingService.GetRemotingObjUniqueURI());
            try
            {
                var folder = StandIn.Folder("a.txt", "b.txt");
                var setting = UploadTests.Setting("pass02", folder);
                // Nothing has been added yet, so this first upload mirrors the whole folder.
                UploadTests.DirectUpload(setting);
                Assert.Equal(new[] { "PrivateCabinet/a.txt", "PrivateCabinet/b.txt" }, UploadTests.PrivateKeys());

                // a.txt はサーバからだけ消す。監視が b.txt の変更だけを伝える間は a.txt は送られない
                Assert.True(DocabOperator.GetInstance().DeleteObject(setting, "user02", "PrivateCabinet/a.txt").IsSuccess);
                File.WriteAllText(Path.Combine(folder, "b.txt"), "changed");
                // Only b.txt is reported, so the upload must not restore a.txt.
                watcher.Add(Path.Combine(folder, "b.txt"));
                UploadTests.DirectUpload(setting);
                Assert.Equal(new[] { "PrivateCabinet/b.txt" }, UploadTests.PrivateKeys());
                // A size of 7, the length of "changed", proves the changed b.txt was sent.
                Assert.Equal("7", DocabOperator.GetInstance().HeadObject(setting, "user02", "PrivateCabinet/b.txt").HeadObjectHeadder.Size);

                // After reset the result is unsuccessful again, so the next upload mirrors
                // everything and brings a.txt back.
                watcher.WatchReset();
                UploadTests.DirectUpload(setting);
                Assert.Equal(new[] { "PrivateCabinet/a.txt", "PrivateCabinet/b.txt" }, UploadTests.PrivateKeys());
            }
            finally
            {
                // The channel is unregistered even on failure, so later tests can register the
                // same port again.
                RemotingServices.Disconnect(watcher);
                ChannelServices.UnregisterChannel(channel);
            }
        }

        [Fact]
        public void FolderRenamedUnderTheRunningWatcherReachesTheCabinetWithItsFiles()
        {
            var folder = StandIn.Folder("a.txt", "s/b.txt", "s/t/c.txt");
            var setting = UploadTests.Setting("pass02", folder);
            Assert.True(new RegularlySettingService().WriteXml(setting));
            // 常駐の監視プロセスはインストールフォルダ (bin/) のものを起動する (テストの出力フォルダに置くと、各アップロードが起動してしまう)
            var info = new ProcessStartInfo(Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../bin/CalnonorWatcher.exe"))) { UseShellExecute = false };
            // The variable is removed only from the watcher's environment, so the test process
            // keeps its own setting.
            info.EnvironmentVariables.Remove("MONO_MANAGED_WATCHER"); // 監視プロセスにはファイル監視が要る (tests/run 参照)
            using (var process = Process.Start(info))
            {
                try
                {
                    // The proxy connects lazily, so only a call shows whether the watcher is
                    // ready.
                    var watcher = (IpcRemoteObject)Activator.GetObject(typeof(IpcRemoteObject), RemotingService.GetRemotingObjChannelUri());
                    // WatchReset serves as the readiness probe and also clears earlier changes.
                    // With up to 100 retries 200 ms apart (about 20 seconds), the exception is
                    // rethrown once i reaches 100.
                    for (var i = 0; ; i++)
                    {
                        try { watcher.WatchReset(); break; }
                        catch (RemotingException) when (i < 100) { Thread.Sleep(200); }
                    }
                    // The watcher has just been reset, so this upload mirrors the whole folder.
                    UploadTests.DirectUpload(setting);
                    Assert.Equal(new[] { "PrivateCabinet/a.txt", "PrivateCabinet/s/", "PrivateCabinet/s/b.txt", "PrivateCabinet/s/t/", "PrivateCabinet/s/t/c.txt" }, UploadTests.PrivateKeys());

                    Directory.Move(Path.Combine(folder, "s"), Path.Combine(folder, "s2"));
                    // The pause gives the watcher time to record the rename before the next upload
                    // asks for changes.
                    Thread.Sleep(2000);
                    UploadTests.DirectUpload(setting);
                    // All "s/" keys are gone, and the renamed folder arrives with its subfolder
                    // and both files.
                    Assert.Equal(new[] { "PrivateCabinet/a.txt", "PrivateCabinet/s2/", "PrivateCabinet/s2/b.txt", "PrivateCabinet/s2/t/", "PrivateCabinet/s2/t/c.txt" }, UploadTests.PrivateKeys());
                }
                finally
                {
                    // The watcher is killed in finally so it never outlives the test.
                    process.Kill();
                }
            }
        }
    }
}
