/*
 * Reads the regular upload setting and, when there is one, watches its upload folder and every
 * subfolder below it. Each path that is created, changed, deleted or renamed is added to one
 * IpcRemoteObject. That object is published over an IPC server channel only after the watcher is
 * already raising events. Application.Run then keeps the process alive with no window, so changes
 * keep arriving for other processes to collect.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Windows.Forms;
using Calnonor.Domain.Service;
using log4net;
using log4net.Config;

[assembly: XmlConfigurator(Watch = true)]
namespace Calnonor.DirectoryWatchService
{
    /// <summary>
    /// フォルダ監視の常駐プロセス (Config.DirectoryWatcherExeName)。定期アップロードの設定のフォルダを監視し、
    /// 変更されたパスを IpcRemoteObject として UploadService に公開する (チャンネル・URI は RemotingService)。
    /// </summary>
    public static class Program
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static void Main()
        {
            // Sets a log4net global property that log layouts can print as %property{pid}.
            GlobalContext.Properties["pid"] = Process.GetCurrentProcess().Id;
            OutputLogsService.OutputSystemInfo(OutputLogsService.OutputLogType.DirectoryWatcher);
            var setting = new RegularlySettingService().ReadXml();
            if (setting == null)
            {
                Logger.Error("定期アップロードの設定がないため、監視を開始できません。");
                return;
            }

            var remoteObject = new IpcRemoteObject();
            // FileSystemWatcher's constructor throws ArgumentException when UploadPath does not
            // exist, and this method does not catch it.
            var watcher = new FileSystemWatcher(setting.BasicItem.UploadPath) { IncludeSubdirectories = true };
            FileSystemEventHandler changed = (sender, e) => remoteObject.Add(e.FullPath);
            // 作成・移動・名前変更で現れたフォルダは、その下のパスもすべて変更として伝える
            Action<string> appeared = path =>
            {
                remoteObject.Add(path);
                if (Directory.Exists(path))
                {
                    // The watcher reports a created or renamed folder as one event. For example,
                    // renaming a folder to A, where A already holds A\b.txt, adds A and then
                    // A\b.txt.
                    foreach (var child in Directory.EnumerateFileSystemEntries(path, "*", SearchOption.AllDirectories)) remoteObject.Add(child);
                }
            };
            watcher.Created += (sender, e) => appeared(e.FullPath);
            watcher.Changed += changed;
            watcher.Deleted += changed;
            watcher.Renamed += (sender, e) =>
            {
                // The old path is added before the new one, so the receiver also hears that the
                // previous name went away.
                remoteObject.Add(e.OldFullPath);
                appeared(e.FullPath);
            };
            watcher.EnableRaisingEvents = true;

            // 同じユーザーの監視プロセスが既にチャンネルを持っている場合はここで終了する
            ChannelServices.RegisterChannel(new IpcServerChannel(RemotingService.GetChannelPort()), false);
            RemotingServices.Marshal(remoteObject, RemotingService.GetRemotingObjUniqueURI());
            Logger.InfoFormat("フォルダの監視を開始しました。Path:{0}", setting.BasicItem.UploadPath);
            // With no form, this runs a message loop on the main thread until the application
            // exits. The watcher's handlers run on thread-pool threads, not on this loop.
            Application.Run();
        }
    }
}
