/*
 * Message boxes for the updater with the same caption as the main suite, limited to information,
 * error and warning boxes with an OK button only.
 */
using System.Windows.Forms;

namespace Calnonor.Update.Common
{
    /// <summary>
    /// アップデートのメッセージダイアログ
    /// </summary>
    public static class SystemMessageBox
    {
        private const string Caption = "Calnonor";

        public static void ShowDialogInfo(string message)
        {
            MessageBox.Show(message, Caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static void ShowDialogError(string message)
        {
            MessageBox.Show(message, Caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void ShowDialogWarn(string message)
        {
            MessageBox.Show(message, Caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
}
