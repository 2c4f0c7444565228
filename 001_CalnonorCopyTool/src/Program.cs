/*
 * Entry point of a console copy tool that parses the command line, prints a parameter summary and
 * runs a download or an upload. Main registers the crash handlers and marks the shared Config
 * instance as the copy tool. It then gets settings from CopyToolService.SettingArgs, asks for a
 * masked password when needed, and uses CanStarted to wait for or refuse a second running
 * instance. Only then does it validate and pick a copy repository. Failures in this path are
 * logged and reported on the console, and also in a dialog when IsShowWaitingFrm is set.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.Threading;
using Resources = Calnonor.CopyTool.Properties.Resources;
using log4net;
using log4net.Appender;
using Calnonor.Domain.Service;
using Calnonor.Domain.Models.Configuration;
using log4net.Config;
using System.Windows.Forms;
using Calnonor.Domain.Repositories.Copy;
using Calnonor.Domain.Models.Settings;
using Calnonor.Utilities.Common;

[assembly: XmlConfigurator(Watch = true)]
namespace Calnonor.CopyTool
{
    /// <summary>
    /// docodem copy tool.
    /// </summary>
    public static class Program
    {
        #region properties.
        /// <summary>
        /// Assigned in Main; the exception handlers, HandleException and CanStarted write through
        /// it, so they rely on Main having set it first.
        /// </summary>
        private static ILog logger;
        #endregion

        #region methods.
        /// <summary>
        /// execute
        /// </summary>
        /// <param name="args"></param> 
        public static void Main(string[] args)
        {
            // Sets the process id in the log4net global context before the logger is fetched, so
            // log entries from concurrent runs can be told apart.
            GlobalContext.Properties["pid"] = Process.GetCurrentProcess().Id;
            logger = LogManager.GetLogger(typeof(CompositeRollingFileAppender));
            OutputLogsService.OutputArgumentsLogs(args);

            // Windows Formsアプリケーションの例外処理
            Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(
                Application_ThreadException);

            // Windows Formsアプリケーション以外の例外処理（任意）
            System.Threading.Thread.GetDomain().UnhandledException +=
                new UnhandledExceptionEventHandler(Program_UnhandledException);

            //コピー機能からの実行の場合は待機中画面を使用する
            Config.GetInstance(Config.SystemType.CopyTool).UseCopyTool = true;

            CopyToolService toolService = new CopyToolService();
            // Declared outside the try so both catch blocks can test whether argument parsing got
            // as far as producing settings.
            ConfigSettingItem setting = null;

            try
            {
                //利用者のコマンドを解析する
                setting = toolService.SettingArgs(args);

                // A null result ends the run with no summary, no instance check and no copy.
                if (setting == null)
                {
                    return;
                }

                //パラメータ出力
                if (setting.BasicItem.UserId.IsNotEmpty() && setting.BasicItem.SecretAccessKey.IsEmpty())
                {
                    // Prompts only when a user id is given without a secret access key; the typed
                    // password fills Password, which decides between /PASS and /CRED in the
                    // summary printed next.
                    Console.Write("パスワードを入力してください：");
                    setting.BasicItem.Password = ConversionPswdChar();
                    Console.WriteLine();
                }
                Console.WriteLine(OutputParameterValue(setting));

                // The single-instance check runs after parsing and password entry, so a refused
                // start comes after the user has already typed credentials.
                if (!CanStarted())
                {
                    // IsShowWaitingFrm is the same flag shown as /DIAG in the summary; it selects
                    // a dialog or a console message for the refused start.
                    if (Config.GetInstance(Config.SystemType.CopyTool).IsShowWaitingFrm)
                    {
                        SystemMessageBox.ShowDialogWarn(Resources.MessageOfMultipleStartUp);
                        logger.Info(Resources.MessageOfMultipleStartUp);
                    }
                    else
                    {
                        Console.WriteLine(Resources.CancelProcessingTimeOut);
                        logger.Info(Resources.CancelProcessingTimeOut);
                    }
                    Application.Exit();
                    return;
                }

                // If either validation throws, the catch blocks below take over and neither
                // repository is executed.
                toolService.AccountValidate(setting);
                toolService.DocabFolderValidate(setting);

                // A false IsUplodad flag selects the download repository; true selects upload.
                if (!setting.SettingBasicItem.IsUplodad)
                {
                    toolService.Execute(new CopyToolDownloadRepository(setting));
                }
                else
                {
                    toolService.Execute(new CopyToolUploadRepository(setting));
                }

            }
            catch (ArgumentException e)
            {
                // A null setting means the failure came from SettingArgs, so no parameter summary
                // was printed and the raw command line is echoed in its place.
                if (setting == null)
                {
                    Console.WriteLine(string.Format("【実行時引数】:{0}", Environment.CommandLine));
                    Console.WriteLine();
                }

                logger.Error(e.Message, e);
                // Argument errors show their own message to the user, while other exceptions show
                // only the fixed ErrorMessageOfCopyTool text and leave details to the log.
                Console.WriteLine(e.Message);

                if (Config.GetInstance(Config.SystemType.CopyTool).IsShowWaitingFrm)
                {
                    SystemMessageBox.ShowDialogError(e.Message);
                }
            }
            catch (Exception e)
            {
                if (setting == null)
                {
                    Console.WriteLine(string.Format("【実行時引数】:{0}", Environment.CommandLine));
                    Console.WriteLine();
                }

                logger.Error(e.Message, e);
                Console.WriteLine(Resources.ErrorMessageOfCopyTool);

                if (Config.GetInstance(Config.SystemType.CopyTool).IsShowWaitingFrm)
                {
                    SystemMessageBox.ShowDialogError(Resources.ErrorMessageOfCopyTool);
                }
            }
        }

        /// <summary>
        /// Registered in Main for Windows Forms thread exceptions; it logs through HandleException
        /// and then exits the application.
        /// </summary>
        public static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            HandleException(e.Exception);
            Application.Exit();
        }

        public static void Program_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject need not be an Exception; the "as" cast then yields null, which
            // HandleException logs without exception details.
            HandleException(e.ExceptionObject as Exception);
            Application.Exit();
        }

        /// <summary>
        /// Logs with the exception attached when one is given, otherwise a message saying none
        /// could be obtained; in both cases the console line announcing termination is written.
        /// </summary>
        private static void HandleException(Exception ex)
        {
            if (ex == null)
            {
                logger.Error("予期しないエラーが発生しました。例外情報を取得できませんでした。");
            }
            else
            {
                logger.Error("予期しないエラーが発生しました。", ex);
            }
            Console.WriteLine("予期しないエラーが発生しました。アプリケーションを終了します。");
        }

        /// <summary>
        /// Convert password value.
        /// </summary>
        /// <returns></returns>
        private static string ConversionPswdChar()
        {
            // Reads keys until Enter and echoes one asterisk for each kept character, so the
            // password never appears on screen.
            var pword = new StringBuilder();
            ConsoleKeyInfo ck;
            while (true)
            {
                // Passing true keeps the console from echoing the real key.
                ck = Console.ReadKey(true);
                // Delete acts like Backspace and removes the last character, not the one under the
                // cursor.
                if (ck.Key == ConsoleKey.Backspace || ck.Key == ConsoleKey.Delete)
                {
                    if (pword.Length > 0)
                    {
                        // Steps back, blanks the asterisk and steps back again so the cursor sits
                        // where the next asterisk goes.
                        Console.CursorLeft = Console.CursorLeft - 1;
                        Console.Write(' ');
                        Console.CursorLeft = Console.CursorLeft - 1;
                        pword.Remove(pword.Length - 1, 1);
                    }
                }
                else if (ck.Key == ConsoleKey.Enter)
                {
                    // Enter on an empty buffer is ignored, so this method cannot return an empty
                    // password.
                    if (pword.Length == 0)
                    {
                        continue;
                    }

                    Console.WriteLine();
                    break;
                }
                else if (ck.KeyChar != '\0')
                {
                    // Every other key with a character is appended; arrow and function keys have
                    // none and are ignored.
                    Console.Write("*");
                    pword.Append(ck.KeyChar);
                }
            }
            return pword.ToString();
        }

        /// <summary>
        /// execute system can start.
        /// </summary>
        /// <returns></returns>
        private static bool CanStarted()
        {
            // Looks for other processes with the same process name as this one, skipping its own
            // id.
            Process pCurrentPs = Process.GetCurrentProcess();
            Process[] pAllPs = Process.GetProcessesByName(pCurrentPs.ProcessName);
            int nPid = pCurrentPs.Id;

            foreach (Process pTargetPs in pAllPs)
            {
                if (pTargetPs.Id != nPid)
                {
                    Stopwatch sw = new Stopwatch();
                    try
                    {
                        // Fetched again by id; if that process is gone, GetProcessById throws
                        // ArgumentException and the loop moves on to the next candidate.
                        Process process = Process.GetProcessById(pTargetPs.Id);

                        if (!process.HasExited)
                        {
                            // 実行中のプロセスがある場合
                            // wait 設定
                            if (Config.GetInstance(Config.SystemType.CopyTool).WaitSecond <= 0)
                            {
                                // A WaitSecond of zero or less means no waiting, so any other
                                // running instance refuses the start at once.
                                return false;
                            }

                            //wait
                            do
                            {
                                // Start and Stop wrap only the sleep, so Elapsed adds up sleep
                                // time alone. With a 10 second wait span and a 2 second interval,
                                // five sleeps reach 10 s, and the loop ends because 10 > 10 is
                                // false.
                                sw.Start();
                                Thread.Sleep(Config.GetInstance(Config.SystemType.CopyTool).WaitForInterval);
                                sw.Stop();

                                if (process.HasExited)
                                {
                                    return true;
                                }
                            } while (Config.GetInstance(Config.SystemType.CopyTool).WaitSecondConvertToTimeSpan() > sw.Elapsed);

                            // Reached when the wait span runs out; the result comes from one final
                            // exit check on the same process.
                            return process.HasExited;
                        }

                    }
                    catch (ArgumentException)
                    {
                        logger.Info("指定されたプロセスは実行されませんでした。次のプロセスの終了を待機します。");
                    }
                    catch (Exception e)
                    {
                        // Any other failure while checking a process refuses the start rather than
                        // risking two instances.
                        logger.Error(e.Message, e);
                        return false;
                    }
                }
            }
            // 起動してはいけないプロセスが動いていない場合
            return true;
        }

        /// <summary>
        /// Output user settings.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private static string OutputParameterValue(ConfigSettingItem item)
        {
            // Builds the text block printed before the copy. The password and proxy password are
            // shown only as "****", and options are joined as space-separated tokens. For example,
            // an exclusion list of "a" and "b" formats as "/XD a, b ", and a file list of "*.txt"
            // and "*.csv" formats as "\"*.txt, *.csv\" ".
            return new StringBuilder().AppendLine()
                          .AppendLine("===============================")
                          .AppendFormat("コピー元\t：{0}", item.SettingBasicItem.SourcePath)
                          .AppendLine()
                          .AppendFormat("コピー先\t：{0}", item.SettingBasicItem.DestinationPath)
                          .AppendLine()
                          .AppendFormat("ファイル\t：{0}", string.Format("\"{0}\" ", string.Join(@", ", item.IncludeItem.Cf)))
                          .AppendLine()
                          .Append("ユーザ情報\t：")
                          .AppendFormat("{0}{1} ", "/USER:", item.BasicItem.UserId)
                          .AppendLine(item.BasicItem.Password.IsNotEmpty() ?
                            string.Format("{0}{1} ", "/PASS:", "****") :
                            string.Format("{0}{1} ", "/CRED:", "****"))
                          .Append("オプション\t：")
                          .AppendIf(item.ParameterItem.IsE, string.Format("{0} ", "/E"))
                          .AppendIf(item.ParameterItem.IsPurge, string.Format("{0} ", "/PURGE"))
                          .AppendIf(item.ParameterItem.IsMir, string.Format("{0} ", "/MIR"))
                          .AppendIf(item.ParameterItem.IsFft, string.Format("{0} ", "/FFT"))
                          .AppendIf(item.ProxyItem.ProxyAddress.IsNotEmpty(),
                            string.Format("{0}{1}:{2} ",
                            "/PROXY:", item.ProxyItem.ProxyAddress, item.ProxyItem.ProxyPort))
                          .AppendIf(item.ProxyItem.ProxyAccountId.IsNotEmpty(),
                            string.Format("{0}{1} ", "/PROXYUSER:", item.ProxyItem.ProxyAccountId))
                          .AppendIf(item.ProxyItem.ProxyPassword.IsNotEmpty(),
                            string.Format("{0}{1} ", "/PROXYPASS:", "****"))
                          .AppendIf(item.ExcludeItem.Xd.Count > 0,
                            string.Format("{0} {1} ", "/XD", string.Join(@", ", item.ExcludeItem.Xd)))
                          .AppendIf(item.ExcludeItem.Xf.Count > 0,
                            string.Format("{0} {1} ", "/XF", string.Join(@", ", item.ExcludeItem.Xf)))
                          .AppendIf(Config.GetInstance(Config.SystemType.CopyTool).RestAPIWasChange,
                            string.Format("{0}{1} ", "/API:", Config.GetInstance(Config.SystemType.CopyTool).Api))
                          .AppendIf(Config.GetInstance(Config.SystemType.CopyTool).WaitSecondHasValue,
                            string.Format("{0}{1} ", "/WAIT:", Config.GetInstance(Config.SystemType.CopyTool).WaitSecond))
                          .AppendIf(Config.GetInstance(Config.SystemType.CopyTool).IsShowWaitingFrm,
                            "/DIAG")
                          .AppendLine()
                          .AppendLine("===============================")
                          .ToString();
        }

        #endregion

    }
}
