// Stand-in for the Windows Task Scheduler, which this machine does not have, with only the members that
// Calnonor calls (TaskRegistrationService, OutputLogsService, the updater). Each task is kept as a Task
// Scheduler XML file (<folder>\<name>.xml, namespace http://schemas.microsoft.com/windows/2004/02/mit/task)
// in folders under one directory: $TASKSCHEDULER_ROOT, or else <CommonApplicationData>/TaskScheduler.
// It registers, lists, enables, disables and deletes tasks; Run() starts the task's program. It has no
// clock of its own: nothing runs a task on its trigger.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

namespace Microsoft.Win32.TaskScheduler
{
    public enum TaskState { Unknown, Disabled, Queued, Ready, Running }

    public class TaskService : IDisposable
    {
        internal static string Root
        {
            get
            {
                var root = Environment.GetEnvironmentVariable("TASKSCHEDULER_ROOT");
                return string.IsNullOrEmpty(root) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "TaskScheduler") : root;
            }
        }

        public TaskFolder RootFolder => new TaskFolder(Root, "\\");

        /// <summary>Throws DirectoryNotFoundException when the folder (A\B) does not exist.</summary>
        public TaskFolder GetFolder(string folderName)
        {
            var path = Path.Combine(new[] { Root }.Concat(folderName.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries)).ToArray());
            if (!Directory.Exists(path)) throw new DirectoryNotFoundException(folderName);
            return new TaskFolder(path, Path.GetFileName(path));
        }

        public TaskDefinition NewTask() => new TaskDefinition();

        /// <summary>
        /// In this stub, Dispose does nothing. The library's TaskService holds a connection to the
        /// Task Scheduler service, which Dispose releases.
        /// </summary>
        public void Dispose() { }
    }

    public class TaskFolder : IDisposable
    {
        private readonly string directory;

        internal TaskFolder(string directory, string name)
        {
            this.directory = directory;
            Name = name;
        }

        public string Name { get; }

        public IEnumerable<TaskFolder> SubFolders => Directory.Exists(directory)
            ? Directory.GetDirectories(directory).OrderBy(d => d, StringComparer.Ordinal).Select(d => new TaskFolder(d, Path.GetFileName(d))).ToList()
            : new List<TaskFolder>();

        public TaskCollection GetTasks(Regex filter = null) => new TaskCollection(Directory.Exists(directory)
            ? Directory.GetFiles(directory, "*.xml").OrderBy(f => f, StringComparer.Ordinal).Select(f => new Task(f))
                .Where(t => filter == null || filter.IsMatch(t.Name)).ToList()
            : new List<Task>());

        /// <summary>Registers (or replaces) the task at path (A\B\name) under this folder.</summary>
        public Task RegisterTaskDefinition(string path, TaskDefinition definition)
        {
            var file = Path.Combine(new[] { directory }.Concat(path.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries)).ToArray()) + ".xml";
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            definition.ToXml().Save(file);
            return new Task(file);
        }

        public void DeleteTask(string name, bool exceptionOnNotExists = true)
        {
            var file = Path.Combine(directory, name + ".xml");
            if (!File.Exists(file) && exceptionOnNotExists) throw new FileNotFoundException(name);
            File.Delete(file);
        }

        public void Dispose() { }
    }

    public class TaskCollection : IEnumerable<Task>, IDisposable
    {
        private readonly List<Task> tasks;

        internal TaskCollection(List<Task> tasks) { this.tasks = tasks; }

        public int Count => tasks.Count;

        public IEnumerator<Task> GetEnumerator() => tasks.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Dispose() { }
    }

    public class Task : IDisposable
    {
        private readonly string file;

        internal Task(string file) { this.file = file; }

        public string Name => Path.GetFileNameWithoutExtension(file);

        /// <summary>The task's registration XML.</summary>
        public string Xml => File.ReadAllText(file);

        public TaskDefinition Definition => TaskDefinition.FromXml(XDocument.Load(file));

        public bool Enabled
        {
            get => Definition.Settings.Enabled;
            set
            {
                var definition = Definition;
                definition.Settings.Enabled = value;
                definition.ToXml().Save(file);
            }
        }

        /// <summary>
        /// In this stub, State is only Ready or Disabled, read from the saved Enabled flag. The
        /// library reports the scheduler's live state, so Running or Queued never appear here.
        /// </summary>
        public TaskState State => Enabled ? TaskState.Ready : TaskState.Disabled;

        /// <summary>Starts each Exec action's program.</summary>
        public void Run()
        {
            // In this stub, Run starts each program directly from the calling process and returns
            // nothing. The library's Run asks the Task Scheduler service to start the task and
            // returns a RunningTask.
            foreach (var action in Definition.Actions.OfType<ExecAction>())
            {
                Process.Start(new ProcessStartInfo(action.Path, action.Arguments ?? "") { UseShellExecute = false, WorkingDirectory = action.WorkingDirectory ?? "" });
            }
        }

        public void Dispose() { }
    }

    public class TaskDefinition : IDisposable
    {
        internal static readonly XNamespace Ns = "http://schemas.microsoft.com/windows/2004/02/mit/task";

        public TaskRegistrationInfo RegistrationInfo { get; } = new TaskRegistrationInfo();
        public TriggerCollection Triggers { get; } = new TriggerCollection();
        public ActionCollection Actions { get; } = new ActionCollection();
        public TaskSettings Settings { get; } = new TaskSettings();

        /// <summary>
        /// Every trigger is written as a TimeTrigger holding only its repetition and Enabled flag,
        /// with no start boundary. Likewise, only Exec actions are written, so any other action
        /// type is dropped when the file is saved.
        /// </summary>
        internal XDocument ToXml() => new XDocument(new XElement(Ns + "Task", new XAttribute("version", "1.2"),
            new XElement(Ns + "RegistrationInfo",
                new XElement(Ns + "Date", XmlConvert.ToString(RegistrationInfo.Date, XmlDateTimeSerializationMode.RoundtripKind)),
                new XElement(Ns + "Author", RegistrationInfo.Author ?? ""),
                new XElement(Ns + "Description", RegistrationInfo.Description ?? "")),
            new XElement(Ns + "Triggers", Triggers.Select(t => new XElement(Ns + "TimeTrigger",
                new XElement(Ns + "Repetition", new XElement(Ns + "Interval", XmlConvert.ToString(t.Repetition.Interval)), new XElement(Ns + "Duration", XmlConvert.ToString(t.Repetition.Duration))),
                new XElement(Ns + "Enabled", t.Enabled)))),
            new XElement(Ns + "Settings",
                new XElement(Ns + "DisallowStartIfOnBatteries", Settings.DisallowStartIfOnBatteries),
                new XElement(Ns + "StopIfGoingOnBatteries", Settings.StopIfGoingOnBatteries),
                new XElement(Ns + "StartWhenAvailable", Settings.StartWhenAvailable),
                new XElement(Ns + "Enabled", Settings.Enabled)),
            new XElement(Ns + "Actions", Actions.OfType<ExecAction>().Select(a => new XElement(Ns + "Exec",
                new XElement(Ns + "Command", a.Path), new XElement(Ns + "Arguments", a.Arguments ?? ""), new XElement(Ns + "WorkingDirectory", a.WorkingDirectory ?? ""))))));

        internal static TaskDefinition FromXml(XDocument xml)
        {
            var root = xml.Root;
            string Text(XElement parent, string name) => parent?.Element(Ns + name)?.Value;
            var definition = new TaskDefinition();
            var info = root.Element(Ns + "RegistrationInfo");
            definition.RegistrationInfo.Date = XmlConvert.ToDateTime(Text(info, "Date"), XmlDateTimeSerializationMode.RoundtripKind);
            definition.RegistrationInfo.Author = Text(info, "Author");
            definition.RegistrationInfo.Description = Text(info, "Description");
            foreach (var trigger in root.Element(Ns + "Triggers").Elements(Ns + "TimeTrigger"))
            {
                var repetition = trigger.Element(Ns + "Repetition");
                definition.Triggers.Add(new TimeTrigger
                {
                    Enabled = XmlConvert.ToBoolean(Text(trigger, "Enabled")),
                    Repetition = { Interval = XmlConvert.ToTimeSpan(Text(repetition, "Interval")), Duration = XmlConvert.ToTimeSpan(Text(repetition, "Duration")) },
                });
            }
            var settings = root.Element(Ns + "Settings");
            definition.Settings.DisallowStartIfOnBatteries = XmlConvert.ToBoolean(Text(settings, "DisallowStartIfOnBatteries"));
            definition.Settings.StopIfGoingOnBatteries = XmlConvert.ToBoolean(Text(settings, "StopIfGoingOnBatteries"));
            definition.Settings.StartWhenAvailable = XmlConvert.ToBoolean(Text(settings, "StartWhenAvailable"));
            definition.Settings.Enabled = XmlConvert.ToBoolean(Text(settings, "Enabled"));
            foreach (var exec in root.Element(Ns + "Actions").Elements(Ns + "Exec"))
            {
                definition.Actions.Add(new ExecAction(Text(exec, "Command"), Text(exec, "Arguments"), Text(exec, "WorkingDirectory")));
            }
            return definition;
        }

        public void Dispose() { }
    }

    public class TaskRegistrationInfo
    {
        public string Author { get; set; }
        public DateTime Date { get; set; }
        public string Description { get; set; }
    }

    public class TaskSettings
    {
        public bool DisallowStartIfOnBatteries { get; set; } = true;
        public bool StopIfGoingOnBatteries { get; set; } = true;
        public bool StartWhenAvailable { get; set; }
        public bool Enabled { get; set; } = true;
    }

    public class RepetitionPattern
    {
        public TimeSpan Interval { get; set; }
        public TimeSpan Duration { get; set; }
    }

    public abstract class Trigger
    {
        public bool Enabled { get; set; } = true;
        public RepetitionPattern Repetition { get; } = new RepetitionPattern();
    }

    public class TimeTrigger : Trigger { }

    public class TriggerCollection : List<Trigger> { }

    public abstract class Action { }

    public class ExecAction : Action
    {
        public ExecAction(string path, string arguments = null, string workingDirectory = null)
        {
            Path = path;
            Arguments = arguments;
            WorkingDirectory = workingDirectory;
        }

        public string Path { get; set; }
        public string Arguments { get; set; }
        public string WorkingDirectory { get; set; }
    }

    public class ActionCollection : List<Action> { }
}
