// Stand-in for Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog (the Windows folder picker), which no
// registry here serves. Only the members the settings GUI calls, as a folder picker over WinForms' FolderBrowserDialog.
using System;
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult { None, Ok, Cancel }

    public class CommonOpenFileDialog : IDisposable
    {
        private readonly FolderBrowserDialog dialog = new FolderBrowserDialog();

        public string Title { get; set; }
        /// <summary>Always a folder picker here.</summary>
        public bool IsFolderPicker { get; set; }
        public bool EnsureReadOnly { get; set; }
        public bool AllowNonFileSystemItems { get; set; }
        public string DefaultDirectory { get; set; }
        public string InitialDirectory { get; set; }
        public bool RestoreDirectory { get; set; }
        public string FileName => dialog.SelectedPath;

        public CommonFileDialogResult ShowDialog()
        {
            dialog.Description = Title;
            dialog.SelectedPath = string.IsNullOrEmpty(InitialDirectory) ? DefaultDirectory : InitialDirectory;
            return dialog.ShowDialog() == DialogResult.OK ? CommonFileDialogResult.Ok : CommonFileDialogResult.Cancel;
        }

        public void Dispose() => dialog.Dispose();
    }
}
