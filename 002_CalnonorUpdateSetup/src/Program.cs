using System;
using System.Diagnostics;
using System.IO;


namespace Calnonor.Update.Setup
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                // Resolved against the launcher's own folder, so launching from a shortcut or
                // another folder still starts the update.exe shipped beside it.
                string updateExe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "update.exe");
                Console.WriteLine("どこコピーのアップデートを実行中です。");
                
                ProcessStartInfo processStartInfo = new ProcessStartInfo();
                processStartInfo.FileName = updateExe;
                // update.exe reads the update package from its working directory, the same folder.
                processStartInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
                // RunAs asks Windows for elevation; with the .NET Framework default of
                // UseShellExecute true the shell honours it.
                processStartInfo.Verb = "RunAs";
                using (Process p = Process.Start(processStartInfo))
                {
                    p.WaitForExit();
                    p.Close();
                }
            }
            catch (Exception ex)
            {
                // A declined elevation prompt or missing update.exe ends up here, printed without
                // stopping the launcher.
                Console.WriteLine(ex.Message);
            }

        }
    }
}
