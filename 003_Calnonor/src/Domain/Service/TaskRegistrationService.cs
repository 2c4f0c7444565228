/*
 * Manages one Windows Task Scheduler task per user, named TaskName_user inside the configured task
 * folder. The task runs the copy tool with /JOB: pointing at RegularlySettingService's settings
 * file. CreateOrUpdate builds a repeating time trigger from the interval and registers the task
 * again. When the task already exists, it keeps the old registration date and enabled state. The
 * lookup methods open the folder, list every task and match on the per-user name. Most methods log
 * failures and return false or null. CreateOrUpdate and TargetTaskEnabledChange also show a dialog
 * when access is denied, while DeleteUserTask, ImmediatelyExecution and TargetTaskCreationDateTime
 * let exceptions reach the caller.
 */
using Calnonor.Domain.Models.Configuration;
using Calnonor.Domain.Models.Settings;
using Calnonor.Domain.Models.Task;
using Calnonor.Utilities.Common;
using log4net;
using Microsoft.Win32.TaskScheduler;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using TaskService = Microsoft.Win32.TaskScheduler.TaskService;

namespace Calnonor.Domain.Service
{
    public class TaskRegistrationService
    {
        /// <summary>
        /// The default user task name (task name and user name)
        /// </summary>
        private string defaultUserTaskName = string.Format("{0}_{1}", Config.GetInstance().TaskName, Environment.UserName);

        /// <summary>
        /// 作成
        /// </summary>
        /// <param name="interval">Time Span</param>
        /// <returns></returns>
        public bool CreateOrUpdate(UploadIntervalItems interval)
        {
            // Fills a TaskRegistrationItem from the interval and the configuration, then hands it
            // to the other overload.
            var taskItem = new TaskRegistrationItem();

            taskItem.Author = Environment.UserName;
            taskItem.Description = Config.GetInstance().TaskDescription;
            taskItem.Interval = interval.TimeSpan;
            //バックグランドで定期的に転送するため、0を設定
            taskItem.Duration = new TimeSpan(0);

            taskItem.ProgramPath = Config.GetInstance().CopyToolExeName;

            var setting = new RegularlySettingService();
            // The whole option is one quoted argument, so a settings path P becomes "/JOB:P" and a
            // path with spaces stays intact.
            taskItem.Arguments = string.Format("\"{0}{1}\"", "/JOB:", setting.DefaultSettingFilePath());
            var fileInfo = new FileInfo(Assembly.GetExecutingAssembly().Location);
            // The working directory is the folder of the executing assembly.
            taskItem.WorkingDirectory = fileInfo.DirectoryName;
            return CreateOrUpdate(taskItem);
        }

        /// <summary>
        /// ロガー
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region 作成
        /// <summary>
        /// 作成
        /// </summary>
        /// <param name="taskItem"></param>
        /// <returns></returns>
        public bool CreateOrUpdate(TaskRegistrationItem taskItem)
        {
            try
            {
                // State is read before registering because the definition below is built from
                // scratch. For an existing task, its registration date is kept and its enabled
                // state is applied again afterwards. A new task is enabled and dated now.
                bool taskExists = this.TargetTaskExists();
                bool enabled = true;
                //タスク作成日時を記録
                var createDateTime = DateTime.Now;

                //既存タスクが存在する場合、タスクの有効無効の状態を移行
                // 設定の作成日時を移行
                if (taskExists == true)
                {
                    enabled = this.TargetTaskStartUpConfirmation();
                    // TargetTaskCreationDateTime has no catch of its own, so an error there ends
                    // in the general catch below and the method returns false.
                    createDateTime = this.TargetTaskCreationDateTime();
                }

                using (var service = new TaskService())
                {
                    using (var task = service.NewTask())
                    {
                        task.RegistrationInfo.Author = taskItem.Author;
                        task.RegistrationInfo.Date = createDateTime;
                        task.RegistrationInfo.Description = taskItem.Description;

                        var trigger = new TimeTrigger();
                        // The trigger repeats at taskItem.Interval; for example, a 30-minute
                        // interval runs the copy tool every 30 minutes.
                        trigger.Repetition.Interval = taskItem.Interval;
                        task.Triggers.Add(trigger);

                        task.Actions.Add(new ExecAction(taskItem.ProgramPath, taskItem.Arguments, taskItem.WorkingDirectory));

                        // A chained assignment: both battery settings become false, so the task
                        // starts and keeps running on battery power.
                        task.Settings.DisallowStartIfOnBatteries =
                        task.Settings.StopIfGoingOnBatteries = false; //条件を変更
                        // Lets a start that was missed, for example while the machine was off, run
                        // as soon as possible afterwards.
                        task.Settings.StartWhenAvailable = true; //条件を変更

                        // Registers the task under TaskFolderName\TaskName_user. Every lookup in
                        // this class uses the same task name inside that folder.
                        service.RootFolder.RegisterTaskDefinition($"{Config.GetInstance().TaskFolderName}\\{defaultUserTaskName}", task);

                    }
                }

                //タスクの有効無効を移行
                TargetTaskEnabledChange(enabled);

                // Returns true once registration has succeeded; the result of applying the enabled
                // state again does not change it.
                return true;
            }
            catch (UnauthorizedAccessException ex)
            {
                Logger.Error(ex.ToSafeString(), ex);
                // An access denial also shows an error dialog, while other errors are only logged.
                SystemMessageBox.ShowDialogError(Calnonor.Domain.Properties.Resources.ErrorMessagePermissionChangeTheTaskScheduler);
                return false;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ToSafeString(), ex);
                return false;
            }
        }
        #endregion

        #region 削除
        /// <summary>
        /// ユーザー定期タスクの削除
        /// </summary>
        /// <returns></returns>
        public bool DeleteUserTask()
        {
            try
            {
                using (var service = new TaskService())
                {
                    using (var taskFolder = service.GetFolder(Config.GetInstance().TaskFolderName))
                    {
                        // The second argument (false) makes DeleteTask not throw when the task is already
                        // gone.
                        taskFolder.DeleteTask(defaultUserTaskName, false);
                    }
                }

                return true;
            }
            catch (System.Exception)
            {
                // Only rethrows, so errors from opening the folder or deleting the task reach the
                // caller unchanged.
                throw;
            }
        }
        #endregion

        #region タスクフォルダ存在確認
        /// <summary>
        /// タスクフォルダ存在確認
        /// </summary>
        /// <returns></returns>
        public bool TaskFolderExists()
        {
            try
            {
                bool exists = false;
                // The configured path is walked one level per segment. For example, A\B looks for
                // A under the root and then for B inside A.
                var splittedFolderNames = Config.GetInstance().TaskFolderName.Split('\\');
                using (var service = new TaskService())
                {
                    var folder = service.RootFolder;
                    foreach (string targetFolderName in splittedFolderNames)
                    {
                        // Reset for each segment, so the result is true only when every segment
                        // was found.
                        exists = false;
                        foreach (TaskFolder f in folder.SubFolders)
                        {
                            if (f.Name == targetFolderName)
                            {
                                exists = true;
                                folder = f;
                                break;
                            }
                        }

                        if (exists == false)
                        {
                            // Stops at the first missing segment and leaves exists false.
                            break;
                        }
                    }
                    folder.Dispose();
                    return exists;
                }
            }
            catch (System.Exception ex)
            {
                Logger.Error(ex.Message, ex);
                return false;
            }
        }
        #endregion

        #region 一覧取得
        /// <summary>
        /// 一覧取得
        /// </summary>
        /// <returns></returns>
        public TaskCollection ListAcquisition()
        {
            try
            {
                // The service and folder are not disposed here: the caller reads the returned
                // collection, which stays bound to them.
                var service = new TaskService();
                var folder = service.GetFolder(Config.GetInstance().TaskFolderName);
                // An empty Regex matches every name, so every task in the folder is returned. The
                // other lookups use the same filter and then pick the user's task by name.
                return folder.GetTasks(new Regex(""));
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, ex);
                // Null, not an empty collection, signals failure.
                return null;
            }
        }
        #endregion

        #region 転送実行
        /// <summary>
        /// 転送実行
        /// </summary>
        public void ImmediatelyExecution()
        {
            // There is no catch here, so any error from the scheduler reaches the caller.
            using (var service = new TaskService())
            {
                using (var folder = service.GetFolder(Config.GetInstance().TaskFolderName))
                {
                    using (TaskCollection tasks = folder.GetTasks(new Regex("")))
                    {
                        foreach (Task t in tasks)
                        {
                            // このユーザのタスクだけを実行する
                            if (t.Name == defaultUserTaskName)
                            {
                                // Run starts the task right away, whatever its trigger says.
                                t.Run();
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region ユーザタスク存在確認
        /// <summary>
        /// ユーザタスク存在確認
        /// </summary>
        /// <returns></returns>
        public bool TargetTaskExists()
        {
            try
            {
                // Checked first, so a missing folder gives false without calling GetFolder on it.
                if (TaskFolderExists() == false)
                {
                    return false;
                }

                using (var service = new TaskService())
                {
                    using (var folder = service.GetFolder(Config.GetInstance().TaskFolderName))
                    {
                        using (TaskCollection tasks = folder.GetTasks(new Regex("")))
                        {
                            foreach (Task t in tasks)
                            {
                                if (t.Name == defaultUserTaskName)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }

                return false;
            }
            catch (System.Exception ex)
            {
                Logger.Error(ex.ToSafeString(), ex);
                return false;
            }
        }
        #endregion

        #region ユーザタスクの有効・無効取得
        /// <summary>
        /// ユーザタスクの有効・無効取得
        /// </summary>
        /// <returns></returns>
        public bool TargetTaskStartUpConfirmation()
        {
            try
            {
                using (var service = new TaskService())
                {
                    using (var folder = service.GetFolder(Config.GetInstance().TaskFolderName))
                    {
                        using (TaskCollection tasks = folder.GetTasks(new Regex("")))
                        {
                            foreach (Task t in tasks)
                            {
                                if(t.Name == defaultUserTaskName)
                                {
                                    // Any state other than Disabled or Unknown counts as enabled;
                                    // for example, Ready or Running give true. A missing task
                                    // gives false.
                                    return t.State != TaskState.Disabled && t.State != TaskState.Unknown;
                                }
                            }
                        }
                    }
                }
                return false;
            }
            catch (System.Exception ex)
            {
                Logger.Error(ex.ToSafeString(), ex);
                return false;
            }
        }
        #endregion

        #region ユーザタスクの作成日時取得
        /// <summary>
        /// ユーザタスクの作成日時取得
        /// </summary>
        /// <returns></returns>
        public DateTime TargetTaskCreationDateTime()
        {
            using (var service = new TaskService())
            {
                using (var folder = service.GetFolder(Config.GetInstance().TaskFolderName))
                {
                    using (TaskCollection tasks = folder.GetTasks(new Regex("")))
                    {
                        foreach (Task t in tasks)
                        {
                            if (t.Name == defaultUserTaskName)
                            {
                                // This is the registration date that CreateOrUpdate keeps when it
                                // registers the task again.
                                return t.Definition.RegistrationInfo.Date;
                            }
                        }
                    }
                }
            }
            // Falls back to the current time when the task is not found. There is no catch, so
            // errors reach the caller.
            return DateTime.Now;
        }
        #endregion

        #region ユーザタスクの有効・無効変更
        /// <summary>
        /// ユーザタスクの有効・無効変更
        /// </summary>
        /// <returns></returns>
        public bool TargetTaskEnabledChange()
        {
            try
            {
                using (var service = new TaskService())
                {
                    using (var folder = service.GetFolder(Config.GetInstance().TaskFolderName))
                    {
                        using (TaskCollection tasks = folder.GetTasks(new Regex("")))
                        {
                            foreach (Task t in tasks)
                            {
                                if (t.Name == defaultUserTaskName)
                                {
                                    // Flips the current setting, so two calls bring back the
                                    // original state. Returns false when the task is absent.
                                    t.Enabled = !t.Enabled;
                                    return true;
                                }
                            }
                        }
                    }
                }

                return false;
            }
            catch (UnauthorizedAccessException ex)
            {
                Logger.Error(ex.ToSafeString(), ex);
                SystemMessageBox.ShowDialogError(Calnonor.Domain.Properties.Resources.ErrorMessagePermissionChangeTheTaskScheduler);
                return false;
            }
            catch (System.Exception ex)
            {
                Logger.Error(ex.ToSafeString(), ex);
                return false;
            }
        }

        /// <summary>
        /// ユーザタスクの有効・無効変更
        /// </summary>
        /// <param name="enabled"></param>
        /// <returns></returns>
        public bool TargetTaskEnabledChange(bool enabled)
        {
            try
            {
                using (var service = new TaskService())
                {
                    using (var folder = service.GetFolder(Config.GetInstance().TaskFolderName))
                    {
                        using (TaskCollection tasks = folder.GetTasks(new Regex("")))
                        {
                            foreach (Task t in tasks)
                            {
                                if (t.Name == defaultUserTaskName)
                                {
                                    // Sets the state explicitly. CreateOrUpdate uses this overload
                                    // to restore the state it read before registering the task
                                    // again.
                                    t.Enabled = enabled;
                                    return true;
                                }
                            }
                        }
                    }
                }

                return false;
            }
            catch (UnauthorizedAccessException ex)
            {
                Logger.Error(ex.ToSafeString(), ex);
                SystemMessageBox.ShowDialogError(Calnonor.Domain.Properties.Resources.ErrorMessagePermissionChangeTheTaskScheduler);
                return false;
            }
            catch (System.Exception ex)
            {
                Logger.Error(ex.ToSafeString(), ex);
                return false;
            }
        }
        #endregion
    }
}
