/*
 * Starts the configuration settings Windows Forms app. It first installs handlers so that an
 * unhandled exception on the UI thread or in the app domain is logged, reported in a dialog, and
 * then closes the app. If another process with the same name is running, it restores and focuses
 * that process's window and exits. Otherwise it sets UseCopyTool on the Configration config
 * instance and runs the main form.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;
using log4net;
using Calnonor.ConfigSetings.Forms;
using Calnonor.ConfigSetings.Properties;
using Calnonor.Domain.Models.Configuration;
using Config = Calnonor.Domain.Models.Configuration.Config;
using System.Reflection;
using Calnonor.Utilities.Common;
using System.Runtime.InteropServices;

[assembly: log4net.Config.XmlConfigurator(Watch = true)]
namespace Calnonor.ConfigSetings
{
    public class Program
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Win32 show command 1 restores a minimized window to its normal size and position.
        /// </summary>
        private const int SWNORMAL = 1;

        [DllImport("USER32.DLL", CharSet = CharSet.Auto)]
        private static extern int ShowWindow(IntPtr handle, int command);

        [DllImport("USER32.DLL", CharSet = CharSet.Auto)]
        private static extern bool SetForegroundWindow(IntPtr handle);
        [STAThread]
        public static void Main(string[] args)
        {
            // The handlers are registered first so that errors in the duplicate-process check are
            // also caught.
            Application.ThreadException += Application_ThreadException;
            Thread.GetDomain().UnhandledException += Program_UnhandledException;

            if (ShowPrevProcess())
                return;

            Config.GetInstance(Config.SystemType.Configration).UseCopyTool = true;

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainFrm());
        }

        public static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            HandleException(e.Exception);
            Application.Exit();
        }

        public static void Program_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject need not be an Exception; the as cast then gives null, and
            // HandleException logs without details.
            HandleException(e.ExceptionObject as Exception);
            Application.Exit();
        }

        private static void HandleException(Exception ex)
        {
            if (ex == null)
                Logger.Error("予期しないエラーが発生しました。例外情報を取得できませんでした。");
            else
                Logger.Error("予期しないエラーが発生しました。", ex);

            SystemMessageBox.ShowDialogError("予期しないエラーが発生しました。アプリケーションを終了します。");
        }


        private static bool ShowPrevProcess()
        {
            Process current = Process.GetCurrentProcess();
            Process[] processes = Process.GetProcessesByName(current.ProcessName);
            int currentid = current.Id;
            foreach (Process p in processes)
            {
                // The current process is in its own name list, so it is skipped; the first other
                // match is acted on.
                if (p.Id != currentid)
                {
                    //最小化から戻して処理しやすい画面にする
                    ShowWindow(p.MainWindowHandle, SWNORMAL);
                    //該当のプロセスを最前面に
                    if (SetForegroundWindow(p.MainWindowHandle).Negate())
                    {
                        SystemMessageBox.ShowDialogWarn(Resources.PrevProcessErrorMessage);
                        Logger.WarnFormat("{0} アプリケーションを終了します。", Resources.PrevProcessErrorMessage);
                    }
                    // Returns true even when focusing failed, so the new instance exits in both
                    // cases.
                    return true;
                }
            }
            return false;
        }
    }
}
