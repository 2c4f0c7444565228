/*
 * Shows modal Windows Forms message boxes under one shared caption, with one method per icon kind.
 * Only ShowDialogYesNo reports which button was pressed, and one ShowDialogInfo overload ties the
 * box to an owner window.
 */
using System.Windows.Forms;

namespace Calnonor.Utilities.Common
{
    /// <summary>
    /// システム共通のメッセージダイアログ
    /// </summary>
    public static class SystemMessageBox
    {
        private const string Caption = "Calnonor";

        public static void ShowDialogError(string message)
        {
            MessageBox.Show(message, Caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void ShowDialogWarn(string message)
        {
            MessageBox.Show(message, Caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public static void ShowDialogInfo(string message)
        {
            MessageBox.Show(message, Caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static void ShowDialogInfo(string message, IWin32Window owner)
        {
            // Passing owner makes the box modal to that window.
            MessageBox.Show(owner, message, Caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static DialogResult ShowDialogYesNo(string message)
        {
            // Returns DialogResult.Yes or DialogResult.No, which callers compare against.
            return MessageBox.Show(message, Caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }
    }
}
