/*
 * Entry point for the update. It shows a status form, hands the form's StatusChange callback to
 * UpdateService.Update, and shows a completion dialog only when Update returns true.
 * CalnonorUpdateException carries a CalnonorUpdateErrorStatus that names the stage that failed.
 * Main catches it to show the user a message and log the details, while any other exception is
 * only logged. The assembly attribute configures log4net from its XML configuration and watches
 * that file for changes.
 */
using Calnonor.Update.Common;
using Calnonor.Update.Forms;
using System;
using System.Reflection;

[assembly: log4net.Config.XmlConfigurator(Watch = true)]
namespace Calnonor.Update
{
    /// <summary>
    /// Wraps a failure from one update stage. The message and the inner exception both come from
    /// ex, so ex must not be null.
    /// </summary>
    public class CalnonorUpdateException : Exception
    {
        public readonly CalnonorUpdateErrorStatus ErrorStatus;

        public CalnonorUpdateException(Exception ex, CalnonorUpdateErrorStatus statusCode) : base(ex.Message, ex)
        {
            ErrorStatus = statusCode;
        }

        /// <summary>
        /// Every status maps to the same fixed message for the user. Which stage failed shows only
        /// in the logged exception.
        /// </summary>
        public string DisplayErrorMessage()
        {
            switch (ErrorStatus)
            {
                default:
                    return "アップデート処理中にエラーが発生しました。担当エンジニアへご連絡ください。";
            }
        }
    }

    /// <summary>
    /// Holds a fixed set of statuses. The private constructor means the static fields below are the
    /// only instances, so statuses can be compared by reference. Name describes the stage.
    /// </summary>
    public class CalnonorUpdateErrorStatus
    {
        private CalnonorUpdateErrorStatus(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public static readonly CalnonorUpdateErrorStatus TaskSearch = new CalnonorUpdateErrorStatus("タスクスケジューラ検索処理");
        public static readonly CalnonorUpdateErrorStatus InstallFolderRead = new CalnonorUpdateErrorStatus("インストールフォルダパス取得処理");
        public static readonly CalnonorUpdateErrorStatus FileSearch = new CalnonorUpdateErrorStatus("ファイル検索処理");
        public static readonly CalnonorUpdateErrorStatus InstallFolderSave = new CalnonorUpdateErrorStatus("インストールフォルダパス保存処理");
        public static readonly CalnonorUpdateErrorStatus TaskEnabled = new CalnonorUpdateErrorStatus("タスクの有効化処理");
        public static readonly CalnonorUpdateErrorStatus ExpandModule = new CalnonorUpdateErrorStatus("アップデートモジュール展開処理");
        public static readonly CalnonorUpdateErrorStatus TaskDisabled = new CalnonorUpdateErrorStatus("タスクの無効化処理");
    }

    class Program
    {
        private static readonly log4net.ILog Logger =
            log4net.LogManager.GetLogger(
                System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);


        static void Main(string[] args)
        {
            try
            {
                Logger.Info("========================================");
                Logger.Info("どこコピーアップデートを開始します。");
                Logger.Info("========================================");
                var isSuccess = false;
                using (var statusForm = new StatusForm())
                {
                    // Six matches the six progress messages that UpdateService.Update reports on a
                    // full run. An early return reports only one or two of them.
                    statusForm.SetProgressMax(6);
                    statusForm.Show();

                    var update = new Service.UpdateService();
                    // False means no install was found or the program was running. The dialog for
                    // those cases is shown inside Update, so nothing more is shown here.
                    isSuccess = update.Update(statusForm.StatusChange);
                    // The form is closed before any result dialog appears.
                    statusForm.Close();
                }

                if (isSuccess)
                {
                    SystemMessageBox.ShowDialogInfo("アップデートが完了しました。");
                }

                Logger.Info("========================================");
                Logger.Info("どこコピーアップデートが完了しました");
                Logger.Info("========================================");
            }
            catch (CalnonorUpdateException ex)
            {
                SystemMessageBox.ShowDialogError(ex.DisplayErrorMessage());
                Logger.Error(ex.Message, ex);
                Logger.Info("========================================");
                Logger.Info("どこコピーアップデートでエラーが発生しました。処理を終了します。");
                Logger.Info("========================================");
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, ex);
                Logger.Info("========================================");
                Logger.Info("どこコピーアップデートでエラーが発生しました。処理を終了します。");
                Logger.Info("========================================");
            }
        }
    }
}
