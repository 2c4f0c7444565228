/*
 * Drives the Domain services from the command line, picking one action by the first argument and
 * printing each call's return value. save builds a setting from the arguments, writes it, reads it
 * back, registers the scheduled task with the stored interval and restarts the watcher, in that
 * order. The task verbs query or change that scheduled task, history prints the execution log
 * rows, and dococard writes a business-card job file and runs it at once. No argument, or an
 * unknown one, falls through to the error-popup check.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Calnonor.Domain.Models.Settings;
using Calnonor.Domain.Service;
using Calnonor.Utilities.Common;
using log4net.Config;

[assembly: XmlConfigurator(Watch = true)]
namespace Calnonor.Example
{
    /// <summary>
    /// Domain ライブラリの公開呼び出しのうち、スイートのどのプログラムも行わないもの (定期アップロードの設定画面が行う呼び出し) の例。
    /// 設定画面の各ボタンの順に呼び出し、戻り値を表示する。
    ///   save USER PASSWORD FOLDER [間隔ID]  設定の保存と読込、タスク登録、監視プロセスの再起動
    ///   task | enable | disable | delete    タスクの状態 (存在・有効・作成日時)、有効化、無効化、削除
    ///   run | execnow                       タスクの即時実行 / 今すぐ実行 (/DISPFRM:true)
    ///   history                             実行履歴 (Operation.csv)
    ///   dococard JOBFILE DCRDの引数...     名刺情報取得の設定の保存 (DococardSettingService.WriteXml) と今すぐ実行 (ExecNow)
    ///   KEY                                 実行キー KEY のエラーがポップアップを要するか (MessengerService は第1引数をキーとする)
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var settings = new RegularlySettingService();
            var tasks = new TaskRegistrationService();
            switch (args.Length > 0 ? args[0] : string.Empty)
            {
                case "save":
                    var item = new RegularlySettingItem();
                    // save needs three more arguments; with fewer, the indexing throws
                    // IndexOutOfRangeException.
                    item.BasicItem.UserId = args[1];
                    item.BasicItem.Password = args[2];
                    // Stored as an absolute path, resolved against the current directory.
                    item.BasicItem.UploadPath = Path.GetFullPath(args[3]);
                    // The optional fifth argument is an interval ID that must fit in a byte;
                    // without it the default interval's ID is used.
                    item.TaskItem.IntervalTimeSpan = args.Length > 4 ? byte.Parse(args[4]) : UploadIntervalItems.Default().Id;
                    // 端末IDは保存済みの設定のものを引き継ぎ、なければ発行する (登録は初回のアップロードで行われる)
                    var savedDeviceId = settings.ReadXml()?.DeviceId;
                    if (savedDeviceId.IsEmpty())
                    {
                        item.PublishDeviceId();
                    }
                    else
                    {
                        item.DeviceId = savedDeviceId;
                    }
                    Console.WriteLine("WriteXml: {0} ({1})", settings.WriteXml(item), settings.DefaultSettingFilePath());
                    // Reads the setting back from the file instead of reusing item, so the output
                    // and the task reflect what was actually saved.
                    var read = settings.ReadXml();
                    Console.WriteLine("ReadXml: {0} {1} {2}", read.BasicItem.UserId, read.BasicItem.UploadPath, read.TaskItem.Interval.TimeSpan);
                    // Registers or updates the scheduled task with the interval read back from the
                    // file.
                    Console.WriteLine("CreateOrUpdate: {0}", tasks.CreateOrUpdate(read.TaskItem.Interval));
                    Console.WriteLine("WatcherRestart: {0}", settings.WatcherRestart());
                    break;
                case "task":
                    Console.WriteLine("TargetTaskExists: {0}", tasks.TargetTaskExists());
                    Console.WriteLine("TargetTaskStartUpConfirmation: {0}", tasks.TargetTaskStartUpConfirmation());
                    Console.WriteLine("TargetTaskCreationDateTime: {0}", tasks.TargetTaskCreationDateTime());
                    break;
                case "enable":
                case "disable":
                    // Both verbs share one call, and the flag is true only for enable.
                    Console.WriteLine("TargetTaskEnabledChange: {0}", tasks.TargetTaskEnabledChange(args[0] == "enable"));
                    break;
                case "delete":
                    Console.WriteLine("DeleteUserTask: {0}", tasks.DeleteUserTask());
                    break;
                case "run":
                    tasks.ImmediatelyExecution();
                    Console.WriteLine("ImmediatelyExecution");
                    break;
                case "execnow":
                    // Runs the setting as last saved, through the same call the settings screen
                    // uses for its run-now button.
                    Console.WriteLine("ExecNow: {0}", settings.ExecNow(settings.ReadXml()));
                    break;
                case "history":
                    // Operation.csv is read from the log directory given by
                    // SettingPathsStorageLocation.
                    var history = new ExecutionHistoryService().ReadCSVToDataTable(Path.Combine(SettingPathsStorageLocation.LogDirectoryPath, "Operation.csv"));
                    foreach (DataRow row in history.Rows)
                    {
                        Console.WriteLine(string.Join(" | ", row.ItemArray));
                    }
                    Console.WriteLine("ReadCSVToDataTable: {0} rows", history.Rows.Count);
                    break;
                case "dococard":
                    var dococard = new DococardSettingService();
                    // args[1] is the job file path, and everything after it is parsed as the
                    // tool's own arguments, so dococard job.xml /A /B passes /A /B.
                    var job = new DococardService().SettingArgs(args.Skip(2).ToArray());
                    dococard.WriteXml(job, args[1]);
                    Console.WriteLine("WriteXml: {0}", args[1]);
                    // Reads the job file back to confirm the write, printing its output folder.
                    Console.WriteLine("ReadXml: {0}", dococard.ReadXml(args[1]).ParameterItem.OutputDirPath);
                    Console.WriteLine("ExecNow: {0}", dococard.ExecNow(job));
                    break;
                default:
                    var messenger = MessengerService.GetInstance();
                    var popup = messenger.IsNeedToPopupDisplay();
                    Console.WriteLine("IsNeedToPopupDisplay: {0}", popup);
                    // DisplayErrorItem and ErrorCount are read only when a popup is needed.
                    if (popup)
                    {
                        Console.WriteLine("{0} ({1}) {2} / {3} 件", messenger.DisplayErrorItem.ErrorMessage, messenger.DisplayErrorItem.ErrorCode, messenger.DisplayErrorItem.FilePath, messenger.ErrorCount);
                    }
                    break;
            }
        }
    }
}
