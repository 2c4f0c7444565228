/*
 * Walks every task in the Windows Task Scheduler, from the root folder through all subfolders, and
 * maps each task to the directories of the programs its Exec actions run. Each command is read
 * from the task's registration XML, stripped of surrounding quotes and given its environment
 * variables expanded, and only its directory part is kept. Tasks that yield no directory are left
 * out of the map. Any other failure is wrapped in CalnonorUpdateException with the TaskSearch
 * status.
 */
using Calnonor.Update.Common;
using Microsoft.Win32.TaskScheduler;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;

namespace Calnonor.Update.Infrastructure.TaskScheduler
{
    public class TaskScheduler
    {
        private static readonly log4net.ILog Logger =
            log4net.LogManager.GetLogger(
                System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// For example, the command "%ProgramFiles%\App\calnonor.exe" in quotes loses its quotes,
        /// expands to the Program Files path, and contributes that App directory for the task. A
        /// task with two Exec actions can map to two directories.
        /// </summary>
        public static IReadOnlyDictionary<Task, IReadOnlyList<DirectoryInfo>> FindAllTaskCommandDirectory()
        {
            var tasksDict = new Dictionary<Task, IReadOnlyList<DirectoryInfo>>();
            try
            {
                using (TaskService tasksSvc = new TaskService())
                {
                    var tasks = FindAllTasksIn(tasksSvc.RootFolder);

                    foreach (Task t in tasks)
                    {
                        var commandList = RegisteredTaskPath(t);
                        var dirs = new List<DirectoryInfo>();
                        foreach (var cmd in commandList)
                        {
                            // Trim removes quote characters only at the two ends, so quotes inside
                            // the command text stay in place.
                            var unwrapped = cmd.Trim('"');
                            if (unwrapped.Contains("%"))
                            {
                                unwrapped = Environment.ExpandEnvironmentVariables(unwrapped);
                            }
                            // A bare name such as "cmd.exe" gives an empty directory and is
                            // skipped, and so is a command that is not a valid path.
                            string directoryPath;
                            try
                            {
                                directoryPath = Path.GetDirectoryName(unwrapped);
                            }
                            catch (ArgumentException)
                            {
                                continue;
                            }
                            if (!string.IsNullOrWhiteSpace(directoryPath))
                            {
                                dirs.Add(new DirectoryInfo(directoryPath));
                            }
                        }
                        // A task whose commands all resolve to no directory never becomes a key,
                        // so callers see only tasks that point at some folder.
                        if (dirs.Count > 0)
                        {
                            tasksDict.Add(t, dirs);
                        }

                    }
                }
                return tasksDict;
            }
            catch (Exception ex)
            {
                throw new CalnonorUpdateException(ex, CalnonorUpdateErrorStatus.TaskSearch);
            }
        }

        /// <summary>
        /// Collects tasks depth-first: first the folder's own tasks, with no name filter, then the
        /// tasks of each subfolder, recursively.
        /// </summary>
        private static List<Task> FindAllTasksIn(TaskFolder fld)
        {
            var tasks = new List<Task>();
            tasks.AddRange(fld.GetTasks(null));
            foreach (TaskFolder subfld in fld.SubFolders)
            {
                tasks.AddRange(FindAllTasksIn(subfld));
            }
            return tasks;
        }

        /// <summary>
        /// Returns the Command text of every Exec action in the task definition. Actions of other
        /// kinds, and an Exec without a Command, add nothing, so the list can be empty.
        /// </summary>
        private static IReadOnlyList<string> RegisteredTaskPath(Task task)
        {
            var commandList = new List<string>();
            var xml = new XmlDocument();
            xml.LoadXml(task.Xml);
            XmlNamespaceManager nsmanager = new XmlNamespaceManager(xml.NameTable);
            // The elements sit in the task schema's default namespace. XPath can only match them
            // through a prefix, so "ns" is bound to that namespace here.
            nsmanager.AddNamespace("ns", "http://schemas.microsoft.com/windows/2004/02/mit/task");
            XmlNodeList nodeList = xml.SelectNodes("/ns:Task/ns:Actions/ns:Exec/ns:Command", nsmanager);

            foreach (XmlNode node in nodeList)
            {
                commandList.Add(node.InnerText);
            }

            return commandList;
        }
    }
}
