/*
 * Only auto-properties with no logic. Text fields, including Date, which is kept as a string,
 * start null, and Interval and Duration start at TimeSpan.Zero until a caller sets them; nothing
 * here validates or converts them.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Calnonor.Domain.Models.Task
{
    /// <summary>
    /// タスクスケジュールの登録情報を扱うためのModel
    /// </summary>
    public class TaskRegistrationItem
    {
        public string Author { set; get; }
        public string Description { get; set; }
        public string Date { set; get; }

        public TimeSpan Interval
        {
            get;
            set;
        }
        public TimeSpan Duration
        {
            get;
            set;
        }

        public string ProgramPath
        {
            get;
            set;
        }

        public string Arguments
        {
            get;
            set;
        }

        public string WorkingDirectory
        {
            get;
            set;
        }
    }
}
