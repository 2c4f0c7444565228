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
                // Resolved against the working directory, not the executable's folder, so
                // launching from elsewhere looks for update.exe there.
                string updateExe = Path.Combine(Directory.GetCurrentDirectory(), "update.exe");
                Console.WriteLine("どこコピーのアップデートを実行中です。");
                
                ProcessStartInfo processStartInfo = new ProcessStartInfo();
                processStartInfo.FileName = updateExe;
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
