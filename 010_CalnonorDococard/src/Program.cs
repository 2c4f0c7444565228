/*
 * Turns the command-line arguments into DococardService settings and stops without a message when
 * they come out null. Otherwise it checks the account and then runs the service. An
 * ArgumentException from any of these steps is logged, written to the console and, when
 * IsShowWaitingFrm is on, shown in an error dialog. Other exceptions are not caught here.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using Calnonor.Domain.Models.Configuration;
using Calnonor.Domain.Service;
using Calnonor.Utilities.Common;
using log4net;
using log4net.Config;

[assembly: XmlConfigurator(Watch = true)]
namespace Calnonor.Dococard
{
    /// <summary>
    /// 名刺情報取得ツール DCRD (Config.DococardExeName)。名刺のCSV (と画像) を出力する。
    /// </summary>
    public static class Program
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static void Main(string[] args)
        {
            GlobalContext.Properties["pid"] = Process.GetCurrentProcess().Id;
            OutputLogsService.OutputArgumentsLogs(args);
            Config.GetInstance().UseDococard = true;

            var service = new DococardService();
            try
            {
                service.Settings = service.SettingArgs(args);
                if (service.Settings == null)
                {
                    return;
                }
                service.HasValidAccount();
                service.Execute();
            }
            catch (ArgumentException e)
            {
                Logger.Error(e.Message, e);
                Console.WriteLine(e.Message);
                if (Config.GetInstance().IsShowWaitingFrm)
                {
                    SystemMessageBox.ShowDialogError(e.Message);
                }
            }
        }
    }
}
