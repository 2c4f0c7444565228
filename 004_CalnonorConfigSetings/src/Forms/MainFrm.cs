/*
 * Hosts a Windows Forms editor for a copy-job settings file: account credentials, an upload or
 * download direction between a local folder and a cloud-side path, copy options, include and
 * exclude name lists, and proxy settings. The shared ConfigSettingItem in settingItem is the hub
 * of the form. SetValue pushes a loaded or blank item into the controls, and SaveSettingItem pulls
 * the controls back into it before any validation, bucket lookup, save or run. Control rules live
 * in one ControlValidators collection that is filled during Load, and the radio handlers switch
 * individual rules on and off to match the chosen direction and proxy mode. Saving writes XML only
 * after the form rules, a bucket fetch, an account check, a cloud-folder check and the list checks
 * all pass. An update check runs silently at load and with dialogs from its button.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Calnonor.ConfigSetings.Properties;
using Calnonor.Domain.Models.Docab;
using Calnonor.Domain.Models.Configuration;
using Calnonor.Domain.Models.Settings;
using Calnonor.Domain.Repositories.Net;
using Calnonor.Domain.Service;
using Calnonor.Utilities.Common;
using Calnonor.Validation;
using log4net;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace Calnonor.ConfigSetings.Forms
{
    public class MainFrm : Form
    {
        /// <summary>
        /// log4net logger named after this form's type. The catch blocks in this form write
        /// exceptions here and mostly show no dialog, so this log is often the only trace of a
        /// failure.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Rule collection that reports through errProv. It is created in the constructor but stays
        /// empty until SetValidators runs from Load, so a Validate call made before Load checks
        /// nothing.
        /// </summary>
        private readonly ControlValidators validators;
        /// <summary>
        /// The four required-field rules for the proxy address, port, account and password are kept
        /// in fields so the two proxy radio handlers can enable or disable them. SetValidators
        /// leaves all four disabled.
        /// </summary>
        private ControlValidator proxyRequiredValiatorAddress;
        private ControlValidator proxyRequiredValiatorPort;
        private ControlValidator proxyRequiredValiatorAccountId;
        private ControlValidator proxyRequiredValiatorPswd;
        /// <summary>
        /// Copy-path rules tied to the direction radios. Upload enables the two upload rules
        /// (source folder must exist, destination required), and download enables only the download
        /// rule on the destination. EnableChangeCopyValidator and the radio handlers keep this
        /// pairing.
        /// </summary>
        private ControlValidator txtSourcePathRequiredUploadValiator;
        private ControlValidator txtDestinationPathRequiredUploadValiator;
        private ControlValidator txtDestinationPathRequiredDownloadValiator;

        /// <summary>
        /// Working model. SetValue replaces it wholesale, SaveSettingItem overwrites its fields
        /// from the controls, and every ConfigSettingService built from the form reads it.
        /// </summary>
        private ConfigSettingItem settingItem = new ConfigSettingItem();
        /// <summary>
        /// Random 12-character placeholder that SetValue puts in the password box when the loaded
        /// item has a secret key. SaveSettingItem compares the box to it: if the text is still the
        /// placeholder, an empty Password is stored, and only real typing sets a new one.
        /// </summary>
        private string dummyPaswd = string.Empty;
        /// <summary>
        /// Target for overwrite saves. It is set by SetSavePath after an open or a successful
        /// save-as; while it is empty, Save falls back to the save-as dialog.
        /// </summary>
        private string savePath = string.Empty;

        /// <summary>
        /// Last hovered item index per list box, used by the MouseMove handlers. It starts as null
        /// so the first move always sets a tooltip, and -1 records the pointer being over no item.
        /// </summary>
        private int? selectCfIndex = null;
        private int? selectXfIndex = null;
        private int? selectXdIndex = null;

        private System.ComponentModel.IContainer components;
        private TabControl tabCtrl;
        private TabPage tabPageBasic;
        private GroupBox groupBox2;
        private RadioButton rbtnDownLoad;
        private RadioButton rbtnUpload;
        private Label lblSourcePath;
        private TextBox txtSourcePath;
        private Button btnRefCloud;
        private Button btnRefDir;
        private TextBox txtDestinationPath;
        private Label lblDestinationPath;
        private GroupBox groupBox1;
        private TextBox txtCloudId;
        private Label lblCloudId;
        private Label lblCloudPswd;
        private TextBox txtCloudPswd;
        private TabPage tabPageParameter;
        private CheckBox chkFft;
        private CheckBox chkMir;
        private CheckBox chkPurge;
        private CheckBox chkE;
        private TabPage tabPageExclude;
        private ListBox lboxXD;
        private ListBox lboxXF;
        private Button btnXdRemove;
        private Button btnXdTarget;
        private Button btnXfRemove;
        private Button btnXfTarget;
        private TextBox txtXD;
        private TextBox txtXF;
        private Label lblXD;
        private Label lblXF;
        private TabPage tabPageProxy;
        private ToolStripSeparator toolStripMenuItem3;
        private ToolStripMenuItem mnuFileClose;
        private ToolStripMenuItem mnuFileSave;
        private ToolStripMenuItem mnuFileSaveName;
        private ToolStripSeparator toolStripMenuItem2;
        private ErrorProvider errProv;
        private Button btnExec;
        private MenuStrip mnuStrip;
        private ToolStripMenuItem mnuFileOpen;
        private ToolStripMenuItem TSMIFilePpen;
        private TabPage tabPageInclude;
        private ListBox lboxCF;
        private Button btnCfRemove;
        private Button btnCfTarget;
        private TextBox txtCF;
        private Label label12;
        private Label lblProxyServer;
        private Panel pnlProxyAuthorization;
        private Label label7;
        private Label lblProxyAuthorization;
        private RadioButton rbtnDoNotProxyAuthorization;
        private Label lblSettingID;
        private RadioButton rbtnDoProxyAuthorization;
        private TextBox txtSettingId;
        private TextBox txtSettingPswd;
        private Label lblSettingPswd;
        private TextBox txtSettingAddress;
        private Label lblSettingPort;
        private TextBox txtSettingPort;
        private Label lblSettingAddress;
        private RadioButton rbtnSetting;
        private RadioButton rbtnLan;
        private Button btnApply;
        private Button btnOK;
        private Button btnCancel;
        private Label lblBorder;
        private ToolTip toolTip;
        private Button btnUpdateCheck;

        /// <summary>
        /// Zero-based positions of the five pages in the order InitializeComponent adds them to
        /// tabCtrl.
        /// </summary>
        private enum TabIndexValue
        {
            Basic = 0,
            Parameter = 1,
            Include = 2,
            Exclude = 3,
            Proxy = 4
        }

        public MainFrm()
        {
            this.InitializeComponent();

            // InitializeControl checks rbtnLan and rbtnDoNotProxyAuthorization before validators
            // is assigned on the next line. The CheckedChanged handlers this fires reach their
            // validator code only behind a validators != null test, which skips that code here.
            this.InitializeControl();
            this.validators = new ControlValidators(this.errProv);
        }

        /// <summary>
        /// Load order matters. SetValidators must run before SetValue because the radio handlers
        /// that SetValue triggers toggle the rule fields. The /MIR box is checked after SetValue.
        /// Apply is disabled last, because the change handlers fired by the steps above can enable
        /// it even though nothing has been edited.
        /// </summary>
        private void MainFrm_Load(object sender, EventArgs e)
        {
            this.SetDisplayPositionAdjustment();

            this.InitializeControlValidators();

            this.SetValue(new ConfigSettingItem());

            this.chkMir.Checked = true;

            this.BtnApplyEnabledChange(false);

            // Silent mode: a missing account config, failed validation or failed fetch shows
            // nothing. Information and update notices still show dialogs.
            this.UpdateCheck(false);
        }

        /// <summary>
        /// 開く：押下
        /// 押下するとファイル選択ダイアログを表示します。
        /// ファイルを選択すると、選択したファイルの設定を取得して設定ファイル作成ツールに設定します。
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void TSMIFilePpen_Click(object sender, EventArgs e)
        {
            var filePath = string.Empty;

            using (var dialog = new OpenFileDialog())
            {
                dialog.InitialDirectory = System.Environment
                                          .GetFolderPath(Environment.SpecialFolder.Personal);
                dialog.Filter = "XMLファイル(*.xml)|*.xml";
                dialog.FilterIndex = 1;
                dialog.Title = "開く";
                dialog.RestoreDirectory = true;
                // With both existence checks off, the dialog accepts a typed name that does not
                // exist. That name goes on to ReadXml, whose null result or exception is handled
                // below.
                dialog.CheckFileExists = false;
                dialog.CheckPathExists = false;
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                filePath = dialog.FileName;
            }

            // The wait cursor set here is reset by the outer finally, which assigns the form's own
            // Cursor.
            Cursor.Current = Cursors.WaitCursor;

            var service = new ConfigSettingService();

            ConfigSettingItem item = null;
            var isReadFailed = false;
            try
            {
                try
                {
                    // A null result gives a blank item and an error dialog, then returns. The
                    // return still runs the inner finally, so the form shows the blank item with
                    // execute disabled. The validation steps below are skipped.
                    item = service.ReadXml(filePath);
                    if (item == null)
                    {
                        item = new ConfigSettingItem();
                        isReadFailed = true;
                        SystemMessageBox.ShowDialogError(Resources.ErrorMessageReadXml);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    // An exception is only logged. Unlike the null case there is no return, so the
                    // blank item is loaded and the validation below still runs and reports on it.
                    Logger.Error(ex.Message, ex);
                    item = new ConfigSettingItem();
                    isReadFailed = true;
                }
                finally
                {
                    // Both direction radios are unchecked first so that SetValue's assignment of
                    // the stored direction raises a fresh CheckedChanged. Example: Upload is
                    // already checked and the file is also upload. Without this step no event
                    // fires, and labels, read-only flags and path rules keep whatever state they
                    // had.
                    this.rbtnUpload.Checked = false;
                    this.rbtnDownLoad.Checked = false;
                    this.SetValue(item);
                    // SetValue enables the execute button; a file that could not be read keeps it
                    // disabled.
                    if (isReadFailed)
                    {
                        this.btnExec.Enabled = false;
                    }
                    // The save path is adopted whether or not the read succeeded, so the title and
                    // any later overwrite save point at the chosen file.
                    this.SetSavePath(filePath);
                    var logBuilder = new StringBuilder();
                    // Argument text built from the item just loaded is written to the
                    // settings-open log together with the file path.
                    service.CreateArgument(item, ref logBuilder, true);
                    OutputLogsService.OutputSystemInfoNonTask(OutputLogsService.OutputLogType.SettingsOpen, filePath, logBuilder.ToSafeString());
                }

                // Every error icon is cleared first. The three list boxes then get their icons
                // from their own item checks, because the control rules in validators cover only
                // text boxes.
                this.validators.ErrProv.Clear();
                this.SetIncludeErrorProvider();
                this.SetXfErrorProvider();
                this.SetXdErrorProvider();
                if (!this.validators.Validate())
                {
                    SystemMessageBox.ShowDialogError(Resources.GenericValidationErrorMessage);
                    return;
                }

                var error = string.Empty;
                // The dialog appears only when the account check fails with a non-empty message; a
                // failure with an empty message stays silent.
                if (!AccountValidator.Validate(this.settingItem, this.lblCloudId.Text, ref error)
                    && !string.IsNullOrEmpty(error))
                {
                    SystemMessageBox.ShowDialogError(error);
                }
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Checks every include entry with FileOptionValidator and puts all failure messages,
        /// joined by CRLF, on the list box's error icon. Example: two bad entries give a two-line
        /// tooltip, and no bad entries clear the icon.
        /// </summary>
        private void SetIncludeErrorProvider()
        {
            var pathError = new List<string>();
            foreach (string item in this.lboxCF.Items)
            {
                var itemError = string.Empty;
                if (!FileOptionValidator.Validate(item, ref itemError))
                {
                    pathError.Add(itemError);
                }
            }

            if (pathError.Any())
            {
                this.errProv.SetError(this.lboxCF, string.Join("\r\n", pathError));
            }
            else
            {
                this.errProv.SetError(this.lboxCF, string.Empty);
            }
        }

        /// <summary>
        /// Same as SetIncludeErrorProvider, but for the exclude-file list, and it uses
        /// ExcludeFileOptionValidator.
        /// </summary>
        private void SetXfErrorProvider()
        {
            var pathError = new List<string>();
            foreach (string item in this.lboxXF.Items)
            {
                var itemError = string.Empty;
                if (!ExcludeFileOptionValidator.Validate(item, ref itemError))
                {
                    pathError.Add(itemError);
                }
            }

            if (pathError.Any())
            {
                this.errProv.SetError(this.lboxXF, string.Join("\r\n", pathError));
            }
            else
            {
                this.errProv.SetError(this.lboxXF, string.Empty);
            }
        }

        /// <summary>
        /// Same procedure for the exclude-directory list. It uses the same validator as the
        /// exclude-file list.
        /// </summary>
        private void SetXdErrorProvider()
        {
            var pathError = new List<string>();
            foreach (string item in this.lboxXD.Items)
            {
                var itemError = string.Empty;
                if (!ExcludeFileOptionValidator.Validate(item, ref itemError))
                {
                    pathError.Add(itemError);
                }
            }

            if (pathError.Any())
            {
                this.errProv.SetError(this.lboxXD, string.Join("\r\n", pathError));
            }
            else
            {
                this.errProv.SetError(this.lboxXD, string.Empty);
            }
        }

        /// <summary>
        /// 以下のメソッドでセットする保存先のパス情報が空のとき、上書き保存は保存ダイアログを開いて設定ファイルの保存をします。
        /// </summary>
        /// <param name="path">path</param>
        private void SetSavePath(string path)
        {
            // Title becomes "system title - file name". Example: C:\work\job.xml gives "<title> -
            // job.xml".
            this.savePath = path;
            this.Text = string.Format("{0} - {1}"
                      , Config.GetInstance(Config.SystemType.Configration).GetSystemTitle()
                      , Path.GetFileName(path));
        }

        /// <summary>
        /// 名前を付けて保存：押下
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void MnuFileSaveName_Click(object sender, EventArgs e)
        {
            this.SaveFile();
        }

        /// <summary>
        /// Save-as flow: the dialog is seeded with the configured default file name, and cancelling
        /// returns before anything is logged. On OK, SaveAction validates and writes. Only on
        /// success is Apply disabled and the chosen file adopted as savePath, which is how Save
        /// tells whether a fallback save-as succeeded.
        /// </summary>
        private void SaveFile()
        {
            using (var dialog = new SaveFileDialog())
            {
                dialog.FileName = Config.GetInstance(Config.SystemType.Configration).ConfigSettingFileName;
                dialog.InitialDirectory = System.Environment
                                          .GetFolderPath(Environment.SpecialFolder.Personal);
                dialog.Filter = "XMLファイル(*.xml)|*.xml";
                dialog.FilterIndex = 1;
                dialog.Title = "名前をつけて保存";
                dialog.RestoreDirectory = true;
                dialog.CheckFileExists = false;
                dialog.CheckPathExists = false;

                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }

                Cursor.Current = Cursors.WaitCursor;

                try
                {
                    if (this.SaveAction(dialog.FileName))
                    {
                        this.BtnApplyEnabledChange(false);
                        this.SetSavePath(dialog.FileName);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.Message, ex);
                }
                finally
                {
                    // The finally block logs a save entry with the chosen path even when
                    // SaveAction refused to write or threw.
                    var service = new ConfigSettingService();
                    var logBuilder = new StringBuilder();
                    service.CreateArgument(this.settingItem, ref logBuilder, true);
                    OutputLogsService.OutputSystemInfoNonTask(OutputLogsService.OutputLogType.SettingsSave, dialog.FileName, logBuilder.ToSafeString());
                    Cursor.Current = Cursors.Default;
                }
            }
        }

        private void RbtnUpload_CheckedChanged(object sender, EventArgs e)
        {
            // Unchecking a radio raises the same event, so only the radio that becomes checked
            // does the work.
            if (sender.As<RadioButton>().Checked)
            {
                this.BtnApplyEnabledChange();
                this.lblSourcePath.Text = "対象フォルダ";
                this.lblDestinationPath.Text = "アップロード先";
                this.txtSourcePath.ReadOnly = true;
                this.txtDestinationPath.ReadOnly = false;

                // Swapping the paths keeps the local folder in the local role. Example: upload
                // with source C:\data and destination /cab; after this handler runs for the switch
                // to download, the source shows /cab and the destination C:\data, matching the
                // download labels.
                SwapPath();

                // The guard skips rule toggling before the validators collection exists. Stale
                // path errors from the other direction are cleared before the rule set is
                // switched.
                if (this.validators != null)
                {
                    this.ClearCopySettingError();
                    this.txtSourcePathRequiredUploadValiator.EnabledChange(true);
                    this.txtDestinationPathRequiredUploadValiator.EnabledChange(true);
                    this.txtDestinationPathRequiredDownloadValiator.EnabledChange(false);
                }
            }
        }

        private void RbtnDownLoad_CheckedChanged(object sender, EventArgs e)
        {
            // Mirror of RbtnUpload_CheckedChanged. In download mode the source is the cabinet side
            // and is editable, and the destination is the local folder and is read-only.
            if (sender.As<RadioButton>().Checked)
            {
                this.BtnApplyEnabledChange();
                this.lblSourcePath.Text = "対象キャビネット";
                this.lblDestinationPath.Text = "ダウンロード先";
                this.txtSourcePath.ReadOnly = false;
                this.txtDestinationPath.ReadOnly = true;

                SwapPath();

                if (this.validators != null)
                {
                    this.ClearCopySettingError();
                    this.txtSourcePathRequiredUploadValiator.EnabledChange(false);
                    this.txtDestinationPathRequiredUploadValiator.EnabledChange(false);
                    this.txtDestinationPathRequiredDownloadValiator.EnabledChange(true);
                }
            }
        }

        /// <summary>
        /// Swaps the two path text boxes through Swap. Each assignment raises TextChanged, which
        /// enables Apply.
        /// </summary>
        private void SwapPath()
        {
            var srcPathValue = this.txtSourcePath.Text;
            var dstPathValue = this.txtDestinationPath.Text;

            this.Swap(ref srcPathValue, ref dstPathValue);
            this.txtSourcePath.Text = srcPathValue;
            this.txtDestinationPath.Text = dstPathValue;
        }

        private void Swap(ref string value1, ref string value2)
        {
            var duplicated = value1;
            value1 = value2;
            value2 = duplicated;
        }

        /// <summary>
        /// Source-side browse button. In upload mode it opens a local folder picker; otherwise it
        /// opens the cloud folder tree, which needs a bucket fetched with the current credentials.
        /// All copy-path rules are disabled first so the full Validate in the cloud branch does not
        /// fail on the path still being chosen. Every exit passes through the finally, which
        /// re-enables the rules for the current direction.
        /// </summary>
        private void BtnRefDir_Click(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                this.EnableChangeCopyValidator(false);

                if (this.rbtnUpload.Checked)
                {
                    // Upload mode re-enables its rules before picking, so the source rule below
                    // checks the folder just chosen. Cancelling the picker keeps the old text, and
                    // that is then checked instead.
                    this.EnableChangeCopyValidator();
                    this.txtSourcePath.Text = this.SelectedDirectory(this.txtSourcePath.Text);

                    var errorMessage = string.Empty;
                    this.txtSourcePathRequiredUploadValiator.Validate(out errorMessage);
                    if (errorMessage.IsNotEmpty())
                    {
                        SystemMessageBox.ShowDialogError(errorMessage);
                        this.errProv.SetError(this.txtSourcePath, errorMessage);
                        return;
                    }

                    return;
                }

                // ダウンロードの場合はキャビネット情報を取得しないとフォルダのパスを指定できない。
                this.SaveSettingItem();
                // At this point the copy-path rules are off, so this checks the account and proxy
                // inputs that the bucket request depends on.
                if (!this.validators.Validate())
                {
                    SystemMessageBox.ShowDialogError(Resources.GenericValidationErrorMessage);
                    return;
                }

                this.EnableChangeCopyValidator();

                var service = new ConfigSettingService(this.settingItem);
                // The bucket is fetched with the credentials and proxy just copied into
                // settingItem. A failed fetch shows the service's own error message.
                var bucket = service.GetBucketData();
                if (!bucket.IsSuccess)
                {
                    SystemMessageBox.ShowDialogError(bucket.ErrorData.ErrorMessage);
                    return;
                }

                var error = string.Empty;
                // This overload also receives the fetched bucket by reference. A failure with an
                // empty message returns without a dialog.
                if (!AccountValidator.Validate(this.settingItem, this.lblCloudId.Text, ref error, ref bucket))
                {
                    if (error.IsNotEmpty())
                    {
                        SystemMessageBox.ShowDialogError(error);
                    }

                    return;
                }

                // The tree dialog starts from the current text, and cancelling it leaves the text
                // unchanged (see ShowTreeView).
                this.txtSourcePath.Text = this.ShowTreeView(bucket, this.txtSourcePath.Text);
            }
            finally
            {
                // The finally runs for every return above. For upload it refreshes the source icon
                // from its rule; for download the source icon is left as it is.
                this.Cursor = Cursors.Default;
                this.EnableChangeCopyValidator();
                var errorMessage = string.Empty;
                if (this.rbtnUpload.Checked)
                {
                    this.txtSourcePathRequiredUploadValiator.Validate(out errorMessage);
                    this.errProv.SetError(this.txtSourcePath, errorMessage);
                }
            }
        }

        /// <summary>
        /// Destination-side browse button, the reverse of BtnRefDir_Click. In upload mode the
        /// destination is chosen from the cloud tree after validation, a bucket fetch and an
        /// account check; in download mode it is a local folder picker. Each branch then checks the
        /// destination rule that matches its direction.
        /// </summary>
        private void BtnRefCloud_Click(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                this.EnableChangeCopyValidator(false);

                if (this.rbtnUpload.Checked)
                {
                    // バケット情報を取得するため、保存処理を挟んで整合性のチェックも行う。
                    this.SaveSettingItem();
                    if (!this.validators.Validate())
                    {
                        SystemMessageBox.ShowDialogError(Resources.GenericValidationErrorMessage);
                        return;
                    }

                    this.EnableChangeCopyValidator();

                    var service = new ConfigSettingService(this.settingItem);
                    var result = service.GetBucketData();
                    if (!result.IsSuccess)
                    {
                        SystemMessageBox.ShowDialogError(result.ErrorData.ErrorMessage);
                        return;
                    }

                    var error = string.Empty;
                    if (!AccountValidator.Validate(this.settingItem, this.lblCloudId.Text, ref error, ref result))
                    {
                        if (error.IsNotEmpty())
                        {
                            SystemMessageBox.ShowDialogError(error);
                        }

                        return;
                    }

                    // After the tree dialog closes, the upload destination rule is run so a
                    // still-empty choice is reported both by dialog and by icon.
                    this.txtDestinationPath.Text = this.ShowTreeView(result, this.txtDestinationPath.Text);

                    var errorMessage = string.Empty;

                    this.txtDestinationPathRequiredUploadValiator.Validate(out errorMessage);
                    if (errorMessage.IsNotEmpty())
                    {
                        SystemMessageBox.ShowDialogError(errorMessage);
                        this.errProv.SetError(this.txtDestinationPath, errorMessage);
                        return;
                    }

                    return;
                }

                this.EnableChangeCopyValidator();

                this.txtDestinationPath.Text = this.SelectedDirectory(this.txtDestinationPath.Text);

                {
                    var errorMessage = string.Empty;
                    this.txtDestinationPathRequiredDownloadValiator.Validate(out errorMessage);
                    if (errorMessage.IsNotEmpty())
                    {
                        SystemMessageBox.ShowDialogError(errorMessage);
                        this.errProv.SetError(this.txtDestinationPath, errorMessage);
                        return;
                    }
                }
            }
            finally
            {
                // The finally recomputes the destination icon from the rule for the current
                // direction. In download mode it also clears the source icon, since errorMessage
                // is still empty when that call runs.
                this.Cursor = Cursors.Default;
                this.EnableChangeCopyValidator();
                var errorMessage = string.Empty;
                if (this.rbtnUpload.Checked)
                {
                    this.txtDestinationPathRequiredUploadValiator.Validate(out errorMessage);
                    this.errProv.SetError(this.txtDestinationPath, errorMessage);
                }
                else
                {
                    this.errProv.SetError(this.txtSourcePath, errorMessage);
                    this.txtDestinationPathRequiredDownloadValiator.Validate(out errorMessage);
                    this.errProv.SetError(this.txtDestinationPath, errorMessage);
                }
            }
        }

        /// <summary>
        /// Sets all three copy-path rules to the same state. The browse handlers use this to switch
        /// them off while a path is being picked.
        /// </summary>
        private void EnableChangeCopyValidator(bool isEnable)
        {
            this.txtSourcePathRequiredUploadValiator.EnabledChange(isEnable);
            this.txtDestinationPathRequiredUploadValiator.EnabledChange(isEnable);
            this.txtDestinationPathRequiredDownloadValiator.EnabledChange(isEnable);
        }

        /// <summary>
        /// Restores the direction pairing: the upload rules follow rbtnUpload and the download rule
        /// follows rbtnDownLoad. If neither radio is checked, all three end up disabled.
        /// </summary>
        private void EnableChangeCopyValidator()
        {
            this.txtSourcePathRequiredUploadValiator.EnabledChange(this.rbtnUpload.Checked);
            this.txtDestinationPathRequiredUploadValiator.EnabledChange(this.rbtnUpload.Checked);
            this.txtDestinationPathRequiredDownloadValiator.EnabledChange(this.rbtnDownLoad.Checked);
        }

        /// <summary>
        /// Folder picker that starts in the given path if it exists, otherwise in the user's
        /// Personal folder. Cancelling returns the given value unchanged, so callers can assign the
        /// result straight to the text box.
        /// </summary>
        private string SelectedDirectory(string value)
        {
            using (var dialog = new CommonOpenFileDialog())
            {
                dialog.Title = "フォルダを選択してください";
                dialog.IsFolderPicker = true;
                dialog.EnsureReadOnly = false;
                dialog.AllowNonFileSystemItems = false;
                dialog.DefaultDirectory = System.Environment
                                          .GetFolderPath(Environment.SpecialFolder.Personal);
                dialog.InitialDirectory = value.IsNotEmpty() && Directory.Exists(value)
                                        ? value
                                        : System.Environment
                                          .GetFolderPath(Environment.SpecialFolder.Personal);
                dialog.RestoreDirectory = true;

                if (dialog.ShowDialog() != CommonFileDialogResult.Ok)
                {
                    return value;
                }

                return dialog.FileName;
            }
        }

        /// <summary>
        /// Shows the cloud folder tree, modal, for the fetched bucket and the current settings. It
        /// returns the selected folder only on OK and the passed-in value otherwise.
        /// </summary>
        private string ShowTreeView(DocabGetBucketResult bucket, string value)
        {
            using (var form = new TreeViewFrm(bucket, this.settingItem, value))
            {
                form.ShowDialog();
                return form.DialogResult == DialogResult.OK ? form.SelectedFolder : value;
            }
        }

        /// <summary>
        /// An entry that fails FileOptionValidator shows the message and is left in the text box
        /// for correction. A valid entry is added only if CanAdd accepts it, and the box is cleared
        /// either way, so blank or duplicate valid entries vanish without notice.
        /// </summary>
        private void BtnCfTarget_Click(object sender, EventArgs e)
        {
            var error = string.Empty;
            if (!FileOptionValidator.Validate(this.txtCF.Text, ref error))
            {
                SystemMessageBox.ShowDialogError(error);
                return;
            }

            if (this.CanAdd(this.lboxCF.Items.Cast<string>().ToList(), this.txtCF.Text))
            {
                this.lboxCF.Items.Add(this.txtCF.Text);
                this.BtnApplyEnabledChange();
            }

            this.txtCF.Clear();
        }

        /// <summary>
        /// Removes the selected entry and recomputes the list's error icon, so removing the last
        /// bad entry clears the icon.
        /// </summary>
        private void BtnCfRemove_Click(object sender, EventArgs e)
        {
            if (this.lboxCF.SelectedItem == null)
            {
                return;
            }

            this.lboxCF.Items.Remove(this.lboxCF.SelectedItem);
            this.BtnApplyEnabledChange();
            this.SetIncludeErrorProvider();
        }

        /// <summary>
        /// Same add flow as BtnCfTarget_Click, for the exclude-file list, using
        /// ExcludeFileOptionValidator.
        /// </summary>
        private void BtnXfTarget_Click(object sender, EventArgs e)
        {
            var error = string.Empty;
            if (!ExcludeFileOptionValidator.Validate(this.txtXF.Text, ref error))
            {
                SystemMessageBox.ShowDialogError(error);
                return;
            }

            if (this.CanAdd(this.lboxXF.Items.Cast<string>().ToList(), this.txtXF.Text))
            {
                this.lboxXF.Items.Add(this.txtXF.Text);
                this.BtnApplyEnabledChange();
            }

            this.txtXF.Clear();
        }

        private void BtnXfRemove_Click(object sender, EventArgs e)
        {
            if (this.lboxXF.SelectedItem == null)
            {
                return;
            }

            this.lboxXF.Items.Remove(this.lboxXF.SelectedItem);
            this.BtnApplyEnabledChange();
            this.SetXfErrorProvider();
        }

        /// <summary>
        /// Same add flow for the exclude-directory list, using the same validator as the
        /// exclude-file list.
        /// </summary>
        private void BtnXdTarget_Click(object sender, EventArgs e)
        {
            var error = string.Empty;
            if (!ExcludeFileOptionValidator.Validate(this.txtXD.Text, ref error))
            {
                SystemMessageBox.ShowDialogError(error);
                return;
            }

            if (this.CanAdd(this.lboxXD.Items.Cast<string>().ToList(), this.txtXD.Text))
            {
                this.lboxXD.Items.Add(this.txtXD.Text);
                this.BtnApplyEnabledChange();
            }

            this.txtXD.Clear();
        }

        private void BtnXdRemove_Click(object sender, EventArgs e)
        {
            if (this.lboxXD.SelectedItem == null)
            {
                return;
            }

            this.lboxXD.Items.Remove(this.lboxXD.SelectedItem);
            this.BtnApplyEnabledChange();
            this.SetXdErrorProvider();
        }

        /// <summary>
        /// Rejects blank and duplicate entries. The regex matches both the empty string and strings
        /// made only of spaces, so "" and "   " both return false at the first test; a tab is not a
        /// space here. Contains uses ordinal, case-sensitive equality, so "*.txt" and "*.TXT" can
        /// both be added.
        /// </summary>
        private bool CanAdd(List<string> list, string value)
        {
            if (Regex.IsMatch(value, "^[ ]*$"))
            {
                return false;
            }

            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            if (list.Contains(value))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Both proxy-mode radios are wired to this handler, so one switch runs it twice, once for
        /// the radio losing its check and once for the radio gaining it. The address and port boxes
        /// and their required rules follow rbtnSetting.
        /// </summary>
        private void RbtnLan_CheckedChanged(object sender, EventArgs e)
        {
            this.ProxyTextChanged();

            this.txtSettingAddress.Enabled = this.txtSettingPort.Enabled = this.rbtnSetting.Checked;

            if (this.validators != null)
            {
                // Switching to the LAN setting removes error icons from the proxy fields whose
                // required rule currently fails.
                if (this.rbtnLan.Checked)
                {
                    this.ClearProxySettingError();
                }

                this.proxyRequiredValiatorAddress.EnabledChange(this.rbtnSetting.Checked);
                this.proxyRequiredValiatorPort.EnabledChange(this.rbtnSetting.Checked);
            }
        }

        /// <summary>
        /// Both authorization radios share this handler. The account and password boxes and their
        /// required rules follow rbtnDoProxyAuthorization, and stale icons are cleared when
        /// authorization is turned off.
        /// </summary>
        private void RbtnDoNotProxyAuthorization_CheckedChanged(object sender, EventArgs e)
        {
            this.ProxyTextChanged();

            this.txtSettingId.Enabled = this.txtSettingPswd.Enabled = this.rbtnDoProxyAuthorization.Checked;

            if (this.validators != null)
            {
                if (this.rbtnDoNotProxyAuthorization.Checked)
                {
                    this.ClearProxyAuthorizationSettingError();
                }

                this.proxyRequiredValiatorAccountId.EnabledChange(this.rbtnDoProxyAuthorization.Checked);
                this.proxyRequiredValiatorPswd.EnabledChange(this.rbtnDoProxyAuthorization.Checked);
            }
        }

        private void ClearCopySettingError()
        {
            this.errProv.SetError(this.txtSourcePath, string.Empty);
            this.errProv.SetError(this.txtDestinationPath, string.Empty);
        }

        /// <summary>
        /// Clears the icon only on proxy fields whose required rule fails at this moment; icons on
        /// fields that pass are left as they are. It then does the same for the two authorization
        /// fields.
        /// </summary>
        private void ClearProxySettingError()
        {
            var errorMessage = string.Empty;
            if (!this.proxyRequiredValiatorAddress.Validate(out errorMessage))
            {
                this.errProv.SetError(this.txtSettingAddress, string.Empty);
            }

            if (!this.proxyRequiredValiatorPort.Validate(out errorMessage))
            {
                this.errProv.SetError(this.txtSettingPort, string.Empty);
            }

            this.ClearProxyAuthorizationSettingError();
        }

        private void ClearProxyAuthorizationSettingError()
        {
            var errorMessage = string.Empty;
            if (!this.proxyRequiredValiatorAccountId.Validate(out errorMessage))
            {
                this.errProv.SetError(this.txtSettingId, string.Empty);
            }

            if (!this.proxyRequiredValiatorPswd.Validate(out errorMessage))
            {
                this.errProv.SetError(this.txtSettingPswd, string.Empty);
            }
        }

        /// <summary>
        /// 上書き保存：押下
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void MnuFileSave_Click(object sender, EventArgs e)
        {
            this.Save();
        }

        /// <summary>
        /// Overwrite save. It returns true only when the file was written. With no savePath it
        /// behaves as save-as, and success is detected by SaveFile having set savePath. Example:
        /// the user cancels the dialog, savePath stays empty, and the result is false.
        /// </summary>
        private bool Save()
        {
            if (string.IsNullOrEmpty(this.savePath))
            {
                // 新規保存のように振舞う。保存できたときだけ保存先が設定される
                this.SaveFile();
                return !string.IsNullOrEmpty(this.savePath);
            }
            else
            {
                Cursor.Current = Cursors.WaitCursor;
                try
                {
                    FileInfo fileInfo = new FileInfo(this.savePath);
                    // A read-only target is refused with a dialog before validation or writing
                    // starts.
                    if (fileInfo.IsReadOnly)
                    {
                        SystemMessageBox.ShowDialogError($"{this.savePath}は読み取り専用です。");
                        return false;
                    }

                    if (this.SaveAction(this.savePath))
                    {
                        this.BtnApplyEnabledChange(false);
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.Message, ex);
                    return false;
                }
                finally
                {
                    // This log entry is written on every path through the else branch, including
                    // the read-only refusal and failed validation.
                    var service = new ConfigSettingService();
                    var logBuilder = new StringBuilder();
                    service.CreateArgument(this.settingItem, ref logBuilder, true);
                    OutputLogsService.OutputSystemInfoNonTask(OutputLogsService.OutputLogType.SettingsSave, this.savePath, logBuilder.ToSafeString());
                    Cursor.Current = Cursors.Default;
                }
            }

            return true;
        }

        /// <summary>
        /// 閉じる：押下
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void MnuFileClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 今すぐ実行：押下時にバリデートとバケットの件のチェックを実施してNGならNGをダイアログで表示
        /// OKならコピー処理を実施する。
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void BtnExec_Click(object sender, EventArgs e)
        {
            if (SystemMessageBox.ShowDialogYesNo(Resources.CopyConfirmMessage) == DialogResult.No)
            {
                return;
            }

            Cursor.Current = Cursors.WaitCursor;

            this.SaveSettingItem();

            if (!this.validators.Validate())
            {
                SystemMessageBox.ShowDialogError(Resources.GenericValidationErrorMessage);
                return;
            }

            var service = new ConfigSettingService(this.settingItem);
            var bucket = service.GetBucketData();
            if (!bucket.IsSuccess)
            {
                SystemMessageBox.ShowDialogError(bucket.ErrorData.ErrorMessage);
                return;
            }

            var error = string.Empty;
            if (!AccountValidator.Validate(this.settingItem, this.lblCloudId.Text, ref error, ref bucket))
            {
                if (error.IsNotEmpty())
                {
                    SystemMessageBox.ShowDialogError(error);
                }

                return;
            }

            // The cloud-side path is checked against the bucket. Upload checks the destination and
            // download checks the source. Example: download from /cab/a checks /cab/a.
            var message = (this.settingItem.BasicItem as ConfigBasicSettingItem).IsUplodad
                          ? ExistsDocabiFolderValiator.Validate(this.settingItem, (this.settingItem.BasicItem as ConfigBasicSettingItem).DestinationPath, ref bucket)
                          : ExistsDocabiFolderValiator.Validate(this.settingItem, (this.settingItem.BasicItem as ConfigBasicSettingItem).SourcePath, ref bucket);

            if (!string.IsNullOrEmpty(message))
            {
                SystemMessageBox.ShowDialogError(message);
                return;
            }

            if (!this.IncludeSettingValidator())
            {
                return;
            }

            if (!this.ExcludeSettingValidator())
            {
                return;
            }

            try
            {
                if (!new ConfigSettingService().ExecNow(this.settingItem))
                {
                    SystemMessageBox.ShowDialogError("今すぐ実行中にエラーが発生しました。詳細はログを確認してください。");
                }
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Re-checks every include entry at save or run time. Unlike SetIncludeErrorProvider it
        /// sets no icons; it shows the generic validation dialog once and returns false if any
        /// entry fails.
        /// </summary>
        private bool IncludeSettingValidator()
        {
            var pathError = new List<string>();
            foreach (string item in this.lboxCF.Items)
            {
                var itemError = string.Empty;
                if (!FileOptionValidator.Validate(item, ref itemError))
                {
                    pathError.Add(itemError);
                }
            }

            if (pathError.Any())
            {
                SystemMessageBox.ShowDialogError(Resources.GenericValidationErrorMessage);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Exclude-file entries are checked first, then exclude-directory entries. Each failing
        /// list shows the generic dialog, and the first failing list stops the check.
        /// </summary>
        private bool ExcludeSettingValidator()
        {
            var xfError = new List<string>();
            foreach (string item in this.lboxXF.Items)
            {
                var itemXfError = string.Empty;
                if (!ExcludeFileOptionValidator.Validate(item, ref itemXfError))
                {
                    xfError.Add(itemXfError);
                }
            }

            if (xfError.Any())
            {
                SystemMessageBox.ShowDialogError(Resources.GenericValidationErrorMessage);
                return false;
            }

            var xdError = new List<string>();
            foreach (string item in this.lboxXD.Items)
            {
                var itemXdError = string.Empty;
                if (!ExcludeFileOptionValidator.Validate(item, ref itemXdError))
                {
                    xdError.Add(itemXdError);
                }
            }

            if (xdError.Any())
            {
                SystemMessageBox.ShowDialogError(Resources.GenericValidationErrorMessage);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The form closes only after a successful save. A cancelled save-as or a failed check
        /// keeps it open.
        /// </summary>
        private void BtnOK_Click(object sender, EventArgs e)
        {
            if (this.Save())
            {
                this.Close();
            }
        }

        /// <summary>
        /// Closes without saving or asking about unsaved changes.
        /// </summary>
        private void BtnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void BtnApply_Click(object sender, EventArgs e)
        {
            this.Save();
        }

        private void TxtCloudId_TextChanged(object sender, EventArgs e)
        {
            this.BtnApplyEnabledChange();
        }

        private void TxtCloudPswd_TextChanged(object sender, EventArgs e)
        {
            this.BtnApplyEnabledChange();
        }

        private void TxtSourcePath_TextChanged(object sender, EventArgs e)
        {
            this.BtnApplyEnabledChange();
        }

        private void TxtDestinationPath_TextChanged(object sender, EventArgs e)
        {
            this.BtnApplyEnabledChange();
        }

        /// <summary>
        /// Every proxy edit enables Apply and calls DocabOperatorClear.
        /// </summary>
        private void ProxyTextChanged()
        {
            this.BtnApplyEnabledChange();
            DocabOperatorClear();
        }

        private void ChkE_CheckStateChanged(object sender, EventArgs e)
        {
            this.BtnApplyEnabledChange();
        }

        private void ChkPurge_CheckedChanged(object sender, EventArgs e)
        {
            this.BtnApplyEnabledChange();
        }

        private void ChkMir_CheckedChanged(object sender, EventArgs e)
        {
            this.BtnApplyEnabledChange();
        }

        private void ChkFft_CheckedChanged(object sender, EventArgs e)
        {
            this.BtnApplyEnabledChange();
        }

        private void ChkNp_CheckedChanged(object sender, EventArgs e)
        {
            this.BtnApplyEnabledChange();
        }

        private void TxtSettingAddress_TextChanged(object sender, EventArgs e)
        {
            this.ProxyTextChanged();
        }

        private void TxtSettingPort_TextChanged(object sender, EventArgs e)
        {
            this.ProxyTextChanged();
        }

        private void TxtSettingId_TextChanged(object sender, EventArgs e)
        {
            this.ProxyTextChanged();
        }

        private void TxtSettingPswd_TextChanged(object sender, EventArgs e)
        {
            this.ProxyTextChanged();
        }

        /// <summary>
        /// The tooltip is changed only when the hovered index changes, so small moves within one
        /// item do nothing. IndexFromPoint gives -1 off the items. Example: moving from item 2 to
        /// empty space clears the tooltip and stores -1.
        /// </summary>
        private void LboxCF_MouseMove(object sender, MouseEventArgs e)
        {
            var currentIndex = this.lboxCF.IndexFromPoint(e.Location);

            if (this.selectCfIndex == currentIndex)
            {
                return;
            }

            if (currentIndex == -1)
            {
                this.toolTip.SetToolTip(this.lboxCF, string.Empty);
            }
            else
            {
                this.toolTip.SetToolTip(this.lboxCF, this.lboxCF.Items[currentIndex].ToSafeString());
            }

            this.selectCfIndex = currentIndex;
        }

        private void LboxXF_MouseMove(object sender, MouseEventArgs e)
        {
            var currentIndex = this.lboxXF.IndexFromPoint(e.Location);

            if (this.selectXfIndex == currentIndex)
            {
                return;
            }

            if (currentIndex == -1)
            {
                this.toolTip.SetToolTip(this.lboxXF, string.Empty);
            }
            else
            {
                this.toolTip.SetToolTip(this.lboxXF, this.lboxXF.Items[currentIndex].ToSafeString());
            }

            this.selectXfIndex = currentIndex;
        }

        private void LboxXD_MouseMove(object sender, MouseEventArgs e)
        {
            var currentIndex = this.lboxXD.IndexFromPoint(e.Location);

            if (this.selectXdIndex == currentIndex)
            {
                return;
            }

            if (currentIndex == -1)
            {
                this.toolTip.SetToolTip(this.lboxXD, string.Empty);
            }
            else
            {
                this.toolTip.SetToolTip(this.lboxXD, this.lboxXD.Items[currentIndex].ToSafeString());
            }

            this.selectXdIndex = currentIndex;
        }

        private void UpdateCheckButton(object sender, EventArgs e)
        {
            try
            {
                Cursor.Current = Cursors.WaitCursor;
                this.UpdateCheck(true);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Copies every control into settingItem, including proxy values while their boxes are
        /// disabled. Callers run this before each validation, bucket fetch, save or run, because
        /// those read settingItem and not the controls.
        /// </summary>
        private void SaveSettingItem()
        {
            this.settingItem.BasicItem.UserId = this.txtCloudId.Text;
            // If the box still shows dummyPaswd, nothing was typed, so an empty Password is
            // stored.
            this.settingItem.BasicItem.Password = this.txtCloudPswd.Text != this.dummyPaswd ? this.txtCloudPswd.Text : string.Empty;
            (this.settingItem.BasicItem as ConfigBasicSettingItem).IsUplodad = this.rbtnUpload.Checked;
            (this.settingItem.BasicItem as ConfigBasicSettingItem).IsDownload = this.rbtnDownLoad.Checked;
            (this.settingItem.BasicItem as ConfigBasicSettingItem).SourcePath = this.txtSourcePath.Text;
            (this.settingItem.BasicItem as ConfigBasicSettingItem).DestinationPath = this.txtDestinationPath.Text;
            this.settingItem.ParameterItem.IsE = this.chkE.Checked;
            this.settingItem.ParameterItem.IsPurge = this.chkPurge.Checked;
            this.settingItem.ParameterItem.IsMir = this.chkMir.Checked;
            this.settingItem.ParameterItem.IsFft = this.chkFft.Checked;
            this.settingItem.IncludeItem.Cf = this.lboxCF.Items.Cast<string>().ToList();
            this.settingItem.ExcludeItem.Xf = this.lboxXF.Items.Cast<string>().ToList();
            this.settingItem.ExcludeItem.Xd = this.lboxXD.Items.Cast<string>().ToList();
            this.settingItem.ProxyItem.UseSettingProxy = this.rbtnSetting.Checked;
            this.settingItem.ProxyItem.ProxyAddress = this.txtSettingAddress.Text;
            // The port becomes null when the text is not an int. Example: "8080" gives 8080, while
            // "" or "abc" give null. Digit count is limited by the port rules, not here.
            var port = 0;
            if (int.TryParse(this.txtSettingPort.Text, out port))
            {
                this.settingItem.ProxyItem.ProxyPort = port;
            }
            else
            {
                this.settingItem.ProxyItem.ProxyPort = null;
            }

            this.settingItem.ProxyItem.UseProxyAuthorization = this.rbtnDoProxyAuthorization.Checked;
            this.settingItem.ProxyItem.ProxyAccountId = this.txtSettingId.Text;
            this.settingItem.ProxyItem.ProxyPassword = this.txtSettingPswd.Text;
        }

        private void SetDisplayPositionAdjustment()
        {
            this.Text = Config.GetInstance(Config.SystemType.Configration).GetSystemTitle();
        }

        /// <summary>
        /// Sets the default LAN proxy mode and no authorization. Runs in the constructor before the
        /// validators exist.
        /// </summary>
        private void InitializeControl()
        {
            this.rbtnLan.Checked = true;
            this.rbtnDoNotProxyAuthorization.Checked = true;
        }

        private void InitializeControlValidators()
        {
            this.SetValidators(this.validators);
        }

        /// <summary>
        /// Registers every control rule under RuleSetNames.ConfigSettings; a control can carry
        /// several rules, such as required, byte length and format. Only rules that must be toggled
        /// are kept in fields. Each copy-path rule is enabled to match the direction radios at the
        /// moment of registration. The proxy required rules are all disabled here, and the proxy
        /// radio handlers turn them on when per-setting proxy or authorization is chosen.
        /// </summary>
        private void SetValidators(ControlValidators validators)
        {
            var errorMessageTemplate = Resources.ErrorMessageAlphanumericCharacterTemplate;
            var portErrorMessageTemplate = Resources.ErrorMessageNumericOnlyTemplate;

            // Login id and password are always required; their messages use the label texts.
            validators.Add(ControlValidator.Create(this.txtCloudId, RuleSetNames.ConfigSettings, () => RequiredValiator.Validate(this.txtCloudId.Text, this.lblCloudId.Text)));
            validators.Add(ControlValidator.Create(this.txtCloudPswd, RuleSetNames.ConfigSettings, () => RequiredValiator.Validate(this.txtCloudPswd.Text, this.lblCloudPswd.Text)));
            // The upload source rule checks a local folder through ExistsLocalFolderValidator, and
            // it also passes the current upload flag.
            validators.Add(this.txtSourcePathRequiredUploadValiator = ControlValidator.Create(this.txtSourcePath, RuleSetNames.ConfigSettings, () => ExistsLocalFolderValidator.Validate(this.rbtnUpload.Checked, this.txtSourcePath.Text, this.lblSourcePath.Text)));
            this.txtSourcePathRequiredUploadValiator.EnabledChange(this.rbtnUpload.Checked);
            validators.Add(this.txtDestinationPathRequiredUploadValiator = ControlValidator.Create(this.txtDestinationPath, RuleSetNames.ConfigSettings, () => RequiredValiator.Validate(this.txtDestinationPath.Text, Resources.ErrorMessageSelectedFolderRequiredTemplate, this.lblDestinationPath.Text)));
            this.txtDestinationPathRequiredUploadValiator.EnabledChange(this.rbtnUpload.Checked);
            // The download destination rule uses the same local-folder validator with the same
            // upload flag, evaluated when the rule runs.
            validators.Add(this.txtDestinationPathRequiredDownloadValiator = ControlValidator.Create(this.txtDestinationPath, RuleSetNames.ConfigSettings, () => ExistsLocalFolderValidator.Validate(this.rbtnUpload.Checked, this.txtDestinationPath.Text, this.lblDestinationPath.Text)));
            this.txtDestinationPathRequiredDownloadValiator.EnabledChange(this.rbtnDownLoad.Checked);

            validators.Add(this.proxyRequiredValiatorAddress = ControlValidator.Create(this.txtSettingAddress, RuleSetNames.ConfigSettings, () => RequiredValiator.Validate(this.txtSettingAddress.Text, errorMessageTemplate, this.lblSettingAddress.Text, 256)));
            validators.Add(this.proxyRequiredValiatorPort = ControlValidator.Create(this.txtSettingPort, RuleSetNames.ConfigSettings, () => RequiredValiator.Validate(this.txtSettingPort.Text, portErrorMessageTemplate, this.lblSettingPort.Text, 5)));
            validators.Add(this.proxyRequiredValiatorAccountId = ControlValidator.Create(this.txtSettingId, RuleSetNames.ConfigSettings, () => RequiredValiator.Validate(this.txtSettingId.Text, errorMessageTemplate, this.lblSettingID.Text, 256)));
            validators.Add(this.proxyRequiredValiatorPswd = ControlValidator.Create(this.txtSettingPswd, RuleSetNames.ConfigSettings, () => RequiredValiator.Validate(this.txtSettingPswd.Text, errorMessageTemplate, this.lblSettingPswd.Text, 256)));
            // Size limits: 256 for the address, the proxy account and the proxy password, and 5
            // for the port, with NumericValidator adding a numeric check on the port text.
            validators.Add(ControlValidator.Create(this.txtSettingAddress, RuleSetNames.ConfigSettings, () => MaxByteCountValidator.Validate(this.txtSettingAddress.Text, 256, errorMessageTemplate, this.lblSettingAddress.Text, 256)));
            validators.Add(ControlValidator.Create(this.txtSettingAddress, RuleSetNames.ConfigSettings, () => ProxyAddressValidator.Validate(this.txtSettingAddress.Text, errorMessageTemplate, this.lblSettingAddress.Text, 256)));
            validators.Add(ControlValidator.Create(this.txtSettingPort, RuleSetNames.ConfigSettings, () => MaxByteCountValidator.Validate(this.txtSettingPort.Text, 5, portErrorMessageTemplate, this.lblSettingPort.Text, 5)));
            validators.Add(ControlValidator.Create(this.txtSettingPort, RuleSetNames.ConfigSettings, () => NumericValidator.Validate(this.txtSettingPort.Text, 5, 0, this.lblSettingPort.Text, portErrorMessageTemplate, false, this.lblSettingPort.Text, 5)));
            validators.Add(ControlValidator.Create(this.txtSettingId, RuleSetNames.ConfigSettings, () => MaxByteCountValidator.Validate(this.txtSettingId.Text, 256, errorMessageTemplate, this.lblSettingID.Text, 256)));
            validators.Add(ControlValidator.Create(this.txtSettingId, RuleSetNames.ConfigSettings, () => AlphanumericCharacterValidator.Validate(this.txtSettingId.Text, errorMessageTemplate, this.lblSettingID.Text, 256)));
            validators.Add(ControlValidator.Create(this.txtSettingPswd, RuleSetNames.ConfigSettings, () => MaxByteCountValidator.Validate(this.txtSettingPswd.Text, 256, errorMessageTemplate, this.lblSettingPswd.Text, 256)));
            validators.Add(ControlValidator.Create(this.txtSettingPswd, RuleSetNames.ConfigSettings, () => AlphanumericCharacterValidator.Validate(this.txtSettingPswd.Text, errorMessageTemplate, this.lblSettingPswd.Text, 256)));

            // These four start disabled even if the proxy radios are already set. They are
            // re-enabled only by the proxy radio handlers.
            this.proxyRequiredValiatorAddress.EnabledChange(false);
            this.proxyRequiredValiatorPort.EnabledChange(false);
            this.proxyRequiredValiatorAccountId.EnabledChange(false);
            this.proxyRequiredValiatorPswd.EnabledChange(false);

            this.validators.CurrentRule = RuleSetNames.ConfigSettings;
        }

        /// <summary>
        /// Loads an item into the controls. The direction radios are set first, and their handlers
        /// swap paths and set read-only flags. Read-only flags and path texts are then assigned
        /// explicitly, which overrides what the handlers did. If anything throws, the error is only
        /// logged and the controls stay partly filled, with execute not re-enabled.
        /// </summary>
        private void SetValue(SettingItemAbstract setting)
        {
            try
            {
                this.settingItem = setting.As<ConfigSettingItem>();

                // A new placeholder is made on every load, so a placeholder from an earlier load
                // cannot match the password box.
                this.dummyPaswd = Guid.NewGuid().ToString("N").Substring(0, 12);
                var password = this.settingItem.BasicItem.SecretAccessKey.IsEmpty() ? string.Empty : this.dummyPaswd;

                this.txtCloudId.Text = this.settingItem.BasicItem.UserId;
                this.txtCloudPswd.Text = password;

                this.rbtnUpload.Checked = (this.settingItem.BasicItem as ConfigBasicSettingItem).IsUplodad;
                this.rbtnDownLoad.Checked = (this.settingItem.BasicItem as ConfigBasicSettingItem).IsDownload;

                this.txtSourcePath.ReadOnly = this.settingItem.SettingBasicItem.IsUplodad;
                this.txtDestinationPath.ReadOnly = this.settingItem.SettingBasicItem.IsDownload;
                this.txtSourcePath.Text = (this.settingItem.BasicItem as ConfigBasicSettingItem).SourcePath;
                this.txtDestinationPath.Text = (this.settingItem.BasicItem as ConfigBasicSettingItem).DestinationPath;
                this.chkE.Checked = this.settingItem.ParameterItem.IsE;
                this.chkPurge.Checked = this.settingItem.ParameterItem.IsPurge;
                this.chkMir.Checked = this.settingItem.ParameterItem.IsMir;
                this.chkFft.Checked = this.settingItem.ParameterItem.IsFft;

                this.lboxCF.Items.Clear();
                // Stored lists are de-duplicated and blank or null entries dropped, keeping
                // first-occurrence order. Example: ["*.txt", "", "*.txt", "*.log"] becomes
                // ["*.txt", "*.log"].
                this.lboxCF.Items.AddRange(this.settingItem.IncludeItem.Cf.GroupBy(e => e).Where(e => !string.IsNullOrWhiteSpace(e.Key)).Select(e => e.Key).ToArray());
                this.lboxXF.Items.Clear();
                this.lboxXD.Items.Clear();
                this.lboxXF.Items.AddRange(this.settingItem.ExcludeItem.Xf.GroupBy(e => e).Where(e => !string.IsNullOrWhiteSpace(e.Key)).Select(e => e.Key).ToArray());
                this.lboxXD.Items.AddRange(this.settingItem.ExcludeItem.Xd.GroupBy(e => e).Where(e => !string.IsNullOrWhiteSpace(e.Key)).Select(e => e.Key).ToArray());

                // Both radios of each pair are set explicitly so that a pair never ends with
                // neither radio checked. Their shared handlers update the enabled boxes and the
                // required rules.
                this.rbtnSetting.Checked = this.settingItem.ProxyItem.UseSettingProxy;
                this.rbtnLan.Checked = !this.settingItem.ProxyItem.UseSettingProxy;
                this.txtSettingAddress.Text = this.settingItem.ProxyItem.ProxyAddress;
                this.txtSettingPort.Text = this.settingItem.ProxyItem.ProxyPort.HasValue ? this.settingItem.ProxyItem.ProxyPort.ToString() : string.Empty;
                this.rbtnDoProxyAuthorization.Checked = this.settingItem.ProxyItem.UseProxyAuthorization;
                this.rbtnDoNotProxyAuthorization.Checked = !this.settingItem.ProxyItem.UseProxyAuthorization;
                this.txtSettingId.Text = this.settingItem.ProxyItem.ProxyAccountId;
                this.txtSettingPswd.Text = this.settingItem.ProxyItem.ProxyPassword;

                // Execute is enabled on each successful load. The open handler disables it again
                // after a failed read.
                this.btnExec.Enabled = true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Folder picker seeded from txtSourcePath rather than a parameter; otherwise the same as
        /// SelectedDirectory(string). Cancelling returns the current source text.
        /// </summary>
        private string SelectedDirectory()
        {
            using (var dialog = new CommonOpenFileDialog())
            {
                dialog.Title = "フォルダを選択してください";
                dialog.IsFolderPicker = true;
                dialog.EnsureReadOnly = false;
                dialog.AllowNonFileSystemItems = false;
                dialog.DefaultDirectory = System.Environment
                                          .GetFolderPath(Environment.SpecialFolder.Personal);
                dialog.InitialDirectory = this.txtSourcePath.Text.IsNotEmpty() && Directory.Exists(this.txtSourcePath.Text)
                                        ? this.txtSourcePath.Text
                                        : System.Environment
                                          .GetFolderPath(Environment.SpecialFolder.Personal);
                dialog.RestoreDirectory = true;

                if (dialog.ShowDialog() != CommonFileDialogResult.Ok)
                {
                    return this.txtSourcePath.Text;
                }

                return dialog.FileName;
            }
        }

        /// <summary>
        /// Snapshot, then check, then write. Each failing check shows its dialog, except an account
        /// failure with an empty message, and returns false before WriteXml runs. The cloud-folder
        /// check uses the destination for upload and the source for download. An exception from
        /// WriteXml is shown, logged, and reported as false.
        /// </summary>
        private bool SaveAction(string path)
        {
            // 保存する前に入力値をメンバー変数に保存
            this.SaveSettingItem();
            if (!this.validators.Validate())
            {
                SystemMessageBox.ShowDialogError(Resources.GenericValidationErrorMessage);
                return false;
            }

            var service = new ConfigSettingService(this.settingItem);
            var bucket = service.GetBucketData();
            if (!bucket.IsSuccess)
            {
                SystemMessageBox.ShowDialogError(bucket.ErrorData.ErrorMessage);
                return false;
            }

            var error = string.Empty;
            if (!AccountValidator.Validate(this.settingItem, this.lblCloudId.Text, ref error, ref bucket))
            {
                if (error.IsNotEmpty())
                {
                    SystemMessageBox.ShowDialogError(error);
                }

                return false;
            }

            var message = (this.settingItem.BasicItem as ConfigBasicSettingItem).IsUplodad
                          ? ExistsDocabiFolderValiator.Validate(this.settingItem, (this.settingItem.BasicItem as ConfigBasicSettingItem).DestinationPath, ref bucket)
                          : ExistsDocabiFolderValiator.Validate(this.settingItem, (this.settingItem.BasicItem as ConfigBasicSettingItem).SourcePath, ref bucket);

            if (!string.IsNullOrEmpty(message))
            {
                SystemMessageBox.ShowDialogError(message);
                return false;
            }

            if (!this.IncludeSettingValidator())
            {
                return false;
            }

            if (!this.ExcludeSettingValidator())
            {
                return false;
            }

            try
            {
                new ConfigSettingService().WriteXml(this.settingItem, path);
            }
            catch (Exception ex)
            {
                SystemMessageBox.ShowDialogError(ex.Message);
                Logger.Error(ex.Message, ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Apply is enabled by every edit handler and disabled after a successful save or at the
        /// end of Load.
        /// </summary>
        private void BtnApplyEnabledChange(bool enabled = true)
        {
            this.btnApply.Enabled = enabled;
        }

        /// <summary>
        /// Called from ProxyTextChanged on each proxy change.
        /// </summary>
        private void DocabOperatorClear()
        {
            DocabOperator.Clear();
        }

        /// <summary>
        /// ツール起動時と、最新版のチェックボタン押下時に呼ばれる
        /// </summary>
        /// <param name="calledByButton">calledByButton</param>
        private void UpdateCheck(bool calledByButton)
        {
            try
            {
                // コンフィグの取得
                var settingItem = new AccountService().ReadXml();

                // コンフィグがなかったら画面側に保存しているコンフィグの取得（その場合、画面の入力内容で入力チェックする）
                if (settingItem == null)
                {
                    if (!calledByButton)
                    {
                        return;
                    }

                    this.SaveSettingItem();

                    // This Validate overload checks a single control's rules, so bad proxy or path
                    // inputs do not block the update check.
                    var changeAccountValidateResult = this.validators.Validate(this.txtCloudId, RuleSetNames.ConfigSettings);
                    var changeSecretAccessKeyValidateResult = this.validators.Validate(this.txtCloudPswd, RuleSetNames.ConfigSettings);

                    if (!changeAccountValidateResult || !changeSecretAccessKeyValidateResult)
                    {
                        // → バリデーションエラー
                        SystemMessageBox.ShowDialogError(Resources.GenericValidationErrorMessage);
                        return;
                    }

                    settingItem = new NoticeSettingItem(this.settingItem);
                }

                // Update is called on the item before it is validated or handed to the service,
                // both here and after the retry below.
                settingItem.Update();

                // バリデート
                var error = string.Empty;
                if (!AccountValidator.Validate(settingItem, ref error))
                {
                    if (!calledByButton)
                    {
                        return;
                    }

                    // 画面で保存してチェック
                    this.SaveSettingItem();
                    settingItem = new NoticeSettingItem(this.settingItem);
                    settingItem.Update();

                    if (!AccountValidator.Validate(settingItem, ref error))
                    {
                        SystemMessageBox.ShowDialogWarn("最新版の取得に失敗しました。設定を確認して再実行してください。");
                        return;
                    }
                }

                var service = new ConfigSettingService(settingItem);
                var result = service.GetNoticeResult();

                if (!result.IsSuccess)
                {
                    if (calledByButton)
                    {
                        SystemMessageBox.ShowDialogInfo(result.ErrorData.ErrorMessage);
                    }

                    return;
                }

                // Only the first notice is used; an empty list means no update.
                var data = result.NoticeDatas.FirstOrDefault();
                if (data == null)
                {
                    if (calledByButton)
                    {
                        SystemMessageBox.ShowDialogInfo("アップデートはありません。");
                    }

                    return;
                }

                if (data.IsInformation())
                {
                    SystemMessageBox.ShowDialogInfo(data.Text);
                    return;
                }

                if (!data.IsUpdate())
                {
                    return;
                }

                if (SystemMessageBox.ShowDialogYesNo(data.Text) == DialogResult.No)
                {
                    return;
                }

                if (SystemMessageBox.ShowDialogYesNo("アップデートするには管理者権限が必要になります。\r\nアップデートを継続しますか。") == DialogResult.No)
                {
                    return;
                }

                // This overload takes the notice's file and returns a local updater path. A blank
                // path is treated as a failed download.
                var updaterPath = service.GetNoticeResult(data.File);
                if (string.IsNullOrWhiteSpace(updaterPath))
                {
                    SystemMessageBox.ShowDialogError("最新版の取得に失敗しました。担当エンジニアへご連絡ください。");
                    return;
                }

                service.ExecUpdate(updaterPath);

                this.Close();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Disposes the designer container, which owns errProv and toolTip, then the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and lays out the controls and wires their events. Both proxy-mode radios share
        /// RbtnLan_CheckedChanged and both authorization radios share
        /// RbtnDoNotProxyAuthorization_CheckedChanged. The /MIR box starts checked, and the proxy
        /// text boxes start disabled until their radio handlers enable them.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tabCtrl = new TabControl();
            this.tabPageBasic = new TabPage();
            this.groupBox2 = new GroupBox();
            this.rbtnDownLoad = new RadioButton();
            this.rbtnUpload = new RadioButton();
            this.lblSourcePath = new Label();
            this.txtSourcePath = new TextBox();
            this.btnRefCloud = new Button();
            this.btnRefDir = new Button();
            this.txtDestinationPath = new TextBox();
            this.lblDestinationPath = new Label();
            this.groupBox1 = new GroupBox();
            this.txtCloudId = new TextBox();
            this.lblCloudId = new Label();
            this.lblCloudPswd = new Label();
            this.txtCloudPswd = new TextBox();
            this.tabPageParameter = new TabPage();
            this.chkFft = new CheckBox();
            this.chkMir = new CheckBox();
            this.chkPurge = new CheckBox();
            this.chkE = new CheckBox();
            this.tabPageInclude = new TabPage();
            this.lboxCF = new ListBox();
            this.btnCfRemove = new Button();
            this.btnCfTarget = new Button();
            this.txtCF = new TextBox();
            this.label12 = new Label();
            this.tabPageExclude = new TabPage();
            this.lboxXD = new ListBox();
            this.lboxXF = new ListBox();
            this.btnXdRemove = new Button();
            this.btnXdTarget = new Button();
            this.btnXfRemove = new Button();
            this.btnXfTarget = new Button();
            this.txtXD = new TextBox();
            this.txtXF = new TextBox();
            this.lblXD = new Label();
            this.lblXF = new Label();
            this.tabPageProxy = new TabPage();
            this.lblBorder = new Label();
            this.lblProxyServer = new Label();
            this.pnlProxyAuthorization = new Panel();
            this.label7 = new Label();
            this.lblProxyAuthorization = new Label();
            this.rbtnDoNotProxyAuthorization = new RadioButton();
            this.lblSettingID = new Label();
            this.rbtnDoProxyAuthorization = new RadioButton();
            this.txtSettingId = new TextBox();
            this.txtSettingPswd = new TextBox();
            this.lblSettingPswd = new Label();
            this.txtSettingAddress = new TextBox();
            this.lblSettingPort = new Label();
            this.txtSettingPort = new TextBox();
            this.lblSettingAddress = new Label();
            this.rbtnSetting = new RadioButton();
            this.rbtnLan = new RadioButton();
            this.toolStripMenuItem3 = new ToolStripSeparator();
            this.mnuFileClose = new ToolStripMenuItem();
            this.mnuFileSave = new ToolStripMenuItem();
            this.mnuFileSaveName = new ToolStripMenuItem();
            this.toolStripMenuItem2 = new ToolStripSeparator();
            this.errProv = new ErrorProvider(this.components);
            this.btnExec = new Button();
            this.TSMIFilePpen = new ToolStripMenuItem();
            this.mnuStrip = new MenuStrip();
            this.mnuFileOpen = new ToolStripMenuItem();
            this.btnApply = new Button();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.toolTip = new ToolTip(this.components);
            this.btnUpdateCheck = new Button();
            this.tabCtrl.SuspendLayout();
            this.tabPageBasic.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tabPageParameter.SuspendLayout();
            this.tabPageInclude.SuspendLayout();
            this.tabPageExclude.SuspendLayout();
            this.tabPageProxy.SuspendLayout();
            this.pnlProxyAuthorization.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)this.errProv).BeginInit();
            this.mnuStrip.SuspendLayout();
            this.SuspendLayout();

            // tabCtrl
            this.tabCtrl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.tabCtrl.Controls.Add(this.tabPageBasic);
            this.tabCtrl.Controls.Add(this.tabPageParameter);
            this.tabCtrl.Controls.Add(this.tabPageInclude);
            this.tabCtrl.Controls.Add(this.tabPageExclude);
            this.tabCtrl.Controls.Add(this.tabPageProxy);
            this.tabCtrl.Location = new Point(12, 33);
            this.tabCtrl.Name = "tabCtrl";
            this.tabCtrl.SelectedIndex = 0;
            this.tabCtrl.Size = new Size(532, 244);
            this.tabCtrl.TabIndex = 1;

            // tabPageBasic
            this.tabPageBasic.Controls.Add(this.groupBox2);
            this.tabPageBasic.Controls.Add(this.groupBox1);
            this.tabPageBasic.Location = new Point(4, 22);
            this.tabPageBasic.Name = "tabPageBasic";
            this.tabPageBasic.Padding = new Padding(3);
            this.tabPageBasic.Size = new Size(524, 218);
            this.tabPageBasic.TabIndex = 0;
            this.tabPageBasic.Text = "基本設定";
            this.tabPageBasic.UseVisualStyleBackColor = true;

            // groupBox2
            this.groupBox2.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBox2.Controls.Add(this.rbtnDownLoad);
            this.groupBox2.Controls.Add(this.rbtnUpload);
            this.groupBox2.Controls.Add(this.lblSourcePath);
            this.groupBox2.Controls.Add(this.txtSourcePath);
            this.groupBox2.Controls.Add(this.btnRefCloud);
            this.groupBox2.Controls.Add(this.btnRefDir);
            this.groupBox2.Controls.Add(this.txtDestinationPath);
            this.groupBox2.Controls.Add(this.lblDestinationPath);
            this.groupBox2.Location = new Point(8, 86);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(508, 114);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "コピー設定(UL/DL)";

            // rbtnDownLoad
            this.rbtnDownLoad.AutoSize = true;
            this.rbtnDownLoad.Location = new Point(88, 23);
            this.rbtnDownLoad.Name = "rbtnDownLoad";
            this.rbtnDownLoad.Size = new Size(78, 16);
            this.rbtnDownLoad.TabIndex = 1;
            this.rbtnDownLoad.Text = "ダウンロード";
            this.rbtnDownLoad.UseVisualStyleBackColor = true;
            this.rbtnDownLoad.CheckedChanged += new EventHandler(this.RbtnDownLoad_CheckedChanged);

            // rbtnUpload
            this.rbtnUpload.AutoSize = true;
            this.rbtnUpload.Location = new Point(6, 23);
            this.rbtnUpload.Name = "rbtnUpload";
            this.rbtnUpload.Size = new Size(76, 16);
            this.rbtnUpload.TabIndex = 0;
            this.rbtnUpload.Text = "アップロード";
            this.rbtnUpload.UseVisualStyleBackColor = true;
            this.rbtnUpload.CheckedChanged += new EventHandler(this.RbtnUpload_CheckedChanged);

            // lblSourcePath
            this.lblSourcePath.Location = new Point(20, 51);
            this.lblSourcePath.Name = "lblSourcePath";
            this.lblSourcePath.Size = new Size(86, 19);
            this.lblSourcePath.TabIndex = 2;
            this.lblSourcePath.Text = "対象フォルダー";
            this.lblSourcePath.TextAlign = ContentAlignment.MiddleLeft;

            // txtSourcePath
            this.txtSourcePath.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtSourcePath.Location = new Point(112, 51);
            this.txtSourcePath.Name = "txtSourcePath";
            this.txtSourcePath.Size = new Size(295, 19);
            this.txtSourcePath.TabIndex = 3;
            this.txtSourcePath.TextChanged += new EventHandler(this.TxtSourcePath_TextChanged);

            // btnRefCloud
            this.btnRefCloud.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnRefCloud.Location = new Point(427, 76);
            this.btnRefCloud.Name = "btnRefCloud";
            this.btnRefCloud.Size = new Size(75, 23);
            this.btnRefCloud.TabIndex = 7;
            this.btnRefCloud.Text = "参照";
            this.btnRefCloud.UseVisualStyleBackColor = true;
            this.btnRefCloud.Click += new EventHandler(this.BtnRefCloud_Click);

            // btnRefDir
            this.btnRefDir.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.btnRefDir.Location = new Point(427, 49);
            this.btnRefDir.Name = "btnRefDir";
            this.btnRefDir.Size = new Size(75, 23);
            this.btnRefDir.TabIndex = 4;
            this.btnRefDir.Text = "参照";
            this.btnRefDir.UseVisualStyleBackColor = true;
            this.btnRefDir.Click += new EventHandler(this.BtnRefDir_Click);

            // txtDestinationPath
            this.txtDestinationPath.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.txtDestinationPath.Location = new Point(112, 78);
            this.txtDestinationPath.Name = "txtDestinationPath";
            this.txtDestinationPath.Size = new Size(295, 19);
            this.txtDestinationPath.TabIndex = 6;
            this.txtDestinationPath.TextChanged += new EventHandler(this.TxtDestinationPath_TextChanged);

            // lblDestinationPath
            this.lblDestinationPath.Location = new Point(20, 78);
            this.lblDestinationPath.Name = "lblDestinationPath";
            this.lblDestinationPath.Size = new Size(86, 19);
            this.lblDestinationPath.TabIndex = 5;
            this.lblDestinationPath.Text = "アップロード先";
            this.lblDestinationPath.TextAlign = ContentAlignment.MiddleLeft;

            // groupBox1
            this.groupBox1.Controls.Add(this.txtCloudId);
            this.groupBox1.Controls.Add(this.lblCloudId);
            this.groupBox1.Controls.Add(this.lblCloudPswd);
            this.groupBox1.Controls.Add(this.txtCloudPswd);
            this.groupBox1.Location = new Point(8, 6);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(417, 74);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "アカウント設定";

            // txtCloudId
            this.txtCloudId.Location = new Point(78, 18);
            this.txtCloudId.Name = "txtCloudId";
            this.txtCloudId.Size = new Size(285, 19);
            this.txtCloudId.TabIndex = 1;
            this.txtCloudId.TextChanged += new EventHandler(this.TxtCloudId_TextChanged);

            // lblCloudId
            this.lblCloudId.Location = new Point(6, 18);
            this.lblCloudId.Name = "lblCloudId";
            this.lblCloudId.Size = new Size(66, 19);
            this.lblCloudId.TabIndex = 0;
            this.lblCloudId.Text = "ログインID";
            this.lblCloudId.TextAlign = ContentAlignment.MiddleLeft;

            // lblCloudPswd
            this.lblCloudPswd.Location = new Point(6, 43);
            this.lblCloudPswd.Name = "lblCloudPswd";
            this.lblCloudPswd.Size = new Size(66, 19);
            this.lblCloudPswd.TabIndex = 2;
            this.lblCloudPswd.Text = "パスワード";
            this.lblCloudPswd.TextAlign = ContentAlignment.MiddleLeft;

            // txtCloudPswd
            this.txtCloudPswd.Location = new Point(78, 43);
            this.txtCloudPswd.Name = "txtCloudPswd";
            this.txtCloudPswd.PasswordChar = '*';
            this.txtCloudPswd.Size = new Size(285, 19);
            this.txtCloudPswd.TabIndex = 3;
            this.txtCloudPswd.TextChanged += new EventHandler(this.TxtCloudPswd_TextChanged);

            // tabPageParameter
            this.tabPageParameter.Controls.Add(this.chkFft);
            this.tabPageParameter.Controls.Add(this.chkMir);
            this.tabPageParameter.Controls.Add(this.chkPurge);
            this.tabPageParameter.Controls.Add(this.chkE);
            this.tabPageParameter.Location = new Point(4, 22);
            this.tabPageParameter.Name = "tabPageParameter";
            this.tabPageParameter.Padding = new Padding(3);
            this.tabPageParameter.Size = new Size(524, 218);
            this.tabPageParameter.TabIndex = 1;
            this.tabPageParameter.Text = "パラメータ設定";
            this.tabPageParameter.UseVisualStyleBackColor = true;

            // chkFft
            this.chkFft.AutoSize = true;
            this.chkFft.Location = new Point(16, 83);
            this.chkFft.Name = "chkFft";
            this.chkFft.Size = new Size(275, 16);
            this.chkFft.TabIndex = 3;
            this.chkFft.Text = "FFT ファイル時間(2 秒の粒度)を仮定します。(/FFT)";
            this.chkFft.UseVisualStyleBackColor = true;
            this.chkFft.CheckedChanged += new EventHandler(this.ChkFft_CheckedChanged);

            // chkMir
            this.chkMir.AutoSize = true;
            this.chkMir.Checked = true;
            this.chkMir.CheckState = CheckState.Checked;
            this.chkMir.Location = new Point(16, 61);
            this.chkMir.Name = "chkMir";
            this.chkMir.Size = new Size(349, 16);
            this.chkMir.TabIndex = 2;
            this.chkMir.Text = "ディレクトリツリーをミラー化します。(/E および/PURGE と同等)(/MIR)";
            this.chkMir.UseVisualStyleBackColor = true;
            this.chkMir.CheckedChanged += new EventHandler(this.ChkMir_CheckedChanged);

            // chkPurge
            this.chkPurge.AutoSize = true;
            this.chkPurge.Location = new Point(16, 39);
            this.chkPurge.Name = "chkPurge";
            this.chkPurge.Size = new Size(395, 16);
            this.chkPurge.TabIndex = 1;
            this.chkPurge.Text = "既にコピー元に存在しないコピー先ファイル/ディレクトリを削除します。(/PURGE)";
            this.chkPurge.UseVisualStyleBackColor = true;
            this.chkPurge.CheckedChanged += new EventHandler(this.ChkPurge_CheckedChanged);

            // chkE
            this.chkE.AutoSize = true;
            this.chkE.Location = new Point(16, 17);
            this.chkE.Name = "chkE";
            this.chkE.Size = new Size(252, 16);
            this.chkE.TabIndex = 0;
            this.chkE.Text = "空のものも含めてサブフォルダをコピーします。(/E)";
            this.chkE.UseVisualStyleBackColor = true;
            this.chkE.CheckStateChanged += new EventHandler(this.ChkE_CheckStateChanged);

            // tabPageInclude
            this.tabPageInclude.Controls.Add(this.lboxCF);
            this.tabPageInclude.Controls.Add(this.btnCfRemove);
            this.tabPageInclude.Controls.Add(this.btnCfTarget);
            this.tabPageInclude.Controls.Add(this.txtCF);
            this.tabPageInclude.Controls.Add(this.label12);
            this.tabPageInclude.Location = new Point(4, 22);
            this.tabPageInclude.Name = "tabPageInclude";
            this.tabPageInclude.Padding = new Padding(3);
            this.tabPageInclude.Size = new Size(524, 218);
            this.tabPageInclude.TabIndex = 4;
            this.tabPageInclude.Text = "対象設定";
            this.tabPageInclude.UseVisualStyleBackColor = true;

            // lboxCF
            this.lboxCF.FormattingEnabled = true;
            this.lboxCF.ItemHeight = 12;
            this.lboxCF.Location = new Point(301, 26);
            this.lboxCF.Name = "lboxCF";
            this.lboxCF.Size = new Size(200, 172);
            this.lboxCF.TabIndex = 4;
            this.lboxCF.MouseMove += new MouseEventHandler(this.LboxCF_MouseMove);

            // btnCfRemove
            this.btnCfRemove.Location = new Point(220, 53);
            this.btnCfRemove.Name = "btnCfRemove";
            this.btnCfRemove.Size = new Size(75, 23);
            this.btnCfRemove.TabIndex = 3;
            this.btnCfRemove.Text = "クリア";
            this.btnCfRemove.UseVisualStyleBackColor = true;
            this.btnCfRemove.Click += new EventHandler(this.BtnCfRemove_Click);

            // btnCfTarget
            this.btnCfTarget.Location = new Point(220, 24);
            this.btnCfTarget.Name = "btnCfTarget";
            this.btnCfTarget.Size = new Size(75, 23);
            this.btnCfTarget.TabIndex = 2;
            this.btnCfTarget.Text = "対象";
            this.btnCfTarget.UseVisualStyleBackColor = true;
            this.btnCfTarget.Click += new EventHandler(this.BtnCfTarget_Click);

            // txtCF
            this.txtCF.Location = new Point(14, 26);
            this.txtCF.Name = "txtCF";
            this.txtCF.Size = new Size(200, 19);
            this.txtCF.TabIndex = 1;

            // label12
            this.label12.AutoSize = true;
            this.label12.Location = new Point(12, 11);
            this.label12.Name = "label12";
            this.label12.Size = new Size(290, 12);
            this.label12.TabIndex = 0;
            this.label12.Text = "コピーするファイル（名前/ワイルドカード: 既定値は「*.*」です）";

            // tabPageExclude
            this.tabPageExclude.Controls.Add(this.lboxXD);
            this.tabPageExclude.Controls.Add(this.lboxXF);
            this.tabPageExclude.Controls.Add(this.btnXdRemove);
            this.tabPageExclude.Controls.Add(this.btnXdTarget);
            this.tabPageExclude.Controls.Add(this.btnXfRemove);
            this.tabPageExclude.Controls.Add(this.btnXfTarget);
            this.tabPageExclude.Controls.Add(this.txtXD);
            this.tabPageExclude.Controls.Add(this.txtXF);
            this.tabPageExclude.Controls.Add(this.lblXD);
            this.tabPageExclude.Controls.Add(this.lblXF);
            this.tabPageExclude.Location = new Point(4, 22);
            this.tabPageExclude.Name = "tabPageExclude";
            this.tabPageExclude.Size = new Size(524, 218);
            this.tabPageExclude.TabIndex = 3;
            this.tabPageExclude.Text = "除外設定";
            this.tabPageExclude.UseVisualStyleBackColor = true;

            // lboxXD
            this.lboxXD.FormattingEnabled = true;
            this.lboxXD.ItemHeight = 12;
            this.lboxXD.Location = new Point(301, 126);
            this.lboxXD.Name = "lboxXD";
            this.lboxXD.Size = new Size(200, 76);
            this.lboxXD.TabIndex = 9;
            this.lboxXD.MouseMove += new MouseEventHandler(this.LboxXD_MouseMove);

            // lboxXF
            this.lboxXF.FormattingEnabled = true;
            this.lboxXF.ItemHeight = 12;
            this.lboxXF.Location = new Point(301, 26);
            this.lboxXF.Name = "lboxXF";
            this.lboxXF.Size = new Size(200, 76);
            this.lboxXF.TabIndex = 4;
            this.lboxXF.MouseMove += new MouseEventHandler(this.LboxXF_MouseMove);

            // btnXdRemove
            this.btnXdRemove.Location = new Point(220, 155);
            this.btnXdRemove.Name = "btnXdRemove";
            this.btnXdRemove.Size = new Size(75, 23);
            this.btnXdRemove.TabIndex = 8;
            this.btnXdRemove.Text = "クリア";
            this.btnXdRemove.UseVisualStyleBackColor = true;
            this.btnXdRemove.Click += new EventHandler(this.BtnXdRemove_Click);

            // btnXdTarget
            this.btnXdTarget.Location = new Point(220, 126);
            this.btnXdTarget.Name = "btnXdTarget";
            this.btnXdTarget.Size = new Size(75, 23);
            this.btnXdTarget.TabIndex = 7;
            this.btnXdTarget.Text = "除外";
            this.btnXdTarget.UseVisualStyleBackColor = true;
            this.btnXdTarget.Click += new EventHandler(this.BtnXdTarget_Click);

            // btnXfRemove
            this.btnXfRemove.Location = new Point(220, 53);
            this.btnXfRemove.Name = "btnXfRemove";
            this.btnXfRemove.Size = new Size(75, 23);
            this.btnXfRemove.TabIndex = 3;
            this.btnXfRemove.Text = "クリア";
            this.btnXfRemove.UseVisualStyleBackColor = true;
            this.btnXfRemove.Click += new EventHandler(this.BtnXfRemove_Click);

            // btnXfTarget
            this.btnXfTarget.Location = new Point(220, 24);
            this.btnXfTarget.Name = "btnXfTarget";
            this.btnXfTarget.Size = new Size(75, 23);
            this.btnXfTarget.TabIndex = 2;
            this.btnXfTarget.Text = "除外";
            this.btnXfTarget.UseVisualStyleBackColor = true;
            this.btnXfTarget.Click += new EventHandler(this.BtnXfTarget_Click);

            // txtXD
            this.txtXD.Location = new Point(14, 128);
            this.txtXD.Name = "txtXD";
            this.txtXD.Size = new Size(200, 19);
            this.txtXD.TabIndex = 6;

            // txtXF
            this.txtXF.Location = new Point(14, 26);
            this.txtXF.Name = "txtXF";
            this.txtXF.Size = new Size(200, 19);
            this.txtXF.TabIndex = 1;

            // lblXD
            this.lblXD.AutoSize = true;
            this.lblXD.Location = new Point(12, 111);
            this.lblXD.Name = "lblXD";
            this.lblXD.Size = new Size(305, 12);
            this.lblXD.TabIndex = 5;
            this.lblXD.Text = "指定された名前/パスに一致するディレクトリを除外します。(/XD)";

            // lblXF
            this.lblXF.AutoSize = true;
            this.lblXF.Location = new Point(12, 11);
            this.lblXF.Name = "lblXF";
            this.lblXF.Size = new Size(360, 12);
            this.lblXF.TabIndex = 0;
            this.lblXF.Text = "指定された名前/パス/ワイルドカードに一致するファイルを除外します。(/XF)";

            // tabPageProxy
            this.tabPageProxy.Controls.Add(this.lblBorder);
            this.tabPageProxy.Controls.Add(this.lblProxyServer);
            this.tabPageProxy.Controls.Add(this.pnlProxyAuthorization);
            this.tabPageProxy.Controls.Add(this.txtSettingAddress);
            this.tabPageProxy.Controls.Add(this.lblSettingPort);
            this.tabPageProxy.Controls.Add(this.txtSettingPort);
            this.tabPageProxy.Controls.Add(this.lblSettingAddress);
            this.tabPageProxy.Controls.Add(this.rbtnSetting);
            this.tabPageProxy.Controls.Add(this.rbtnLan);
            this.tabPageProxy.Location = new Point(4, 22);
            this.tabPageProxy.Name = "tabPageProxy";
            this.tabPageProxy.Size = new Size(524, 218);
            this.tabPageProxy.TabIndex = 2;
            this.tabPageProxy.Text = "プロキシ設定";
            this.tabPageProxy.UseVisualStyleBackColor = true;

            // lblBorder
            this.lblBorder.BorderStyle = BorderStyle.FixedSingle;
            this.lblBorder.ForeColor = SystemColors.ActiveCaptionText;
            this.lblBorder.Location = new Point(57, 82);
            this.lblBorder.Name = "lblBorder";
            this.lblBorder.Size = new Size(416, 1);
            this.lblBorder.TabIndex = 7;

            // lblProxyServer
            this.lblProxyServer.AutoSize = true;
            this.lblProxyServer.Location = new Point(12, 9);
            this.lblProxyServer.Name = "lblProxyServer";
            this.lblProxyServer.Size = new Size(83, 12);
            this.lblProxyServer.TabIndex = 0;
            this.lblProxyServer.Text = "プロキシサーバー";

            // pnlProxyAuthorization
            this.pnlProxyAuthorization.Controls.Add(this.label7);
            this.pnlProxyAuthorization.Controls.Add(this.lblProxyAuthorization);
            this.pnlProxyAuthorization.Controls.Add(this.rbtnDoNotProxyAuthorization);
            this.pnlProxyAuthorization.Controls.Add(this.lblSettingID);
            this.pnlProxyAuthorization.Controls.Add(this.rbtnDoProxyAuthorization);
            this.pnlProxyAuthorization.Controls.Add(this.txtSettingId);
            this.pnlProxyAuthorization.Controls.Add(this.txtSettingPswd);
            this.pnlProxyAuthorization.Controls.Add(this.lblSettingPswd);
            this.pnlProxyAuthorization.Location = new Point(4, 89);
            this.pnlProxyAuthorization.Name = "pnlProxyAuthorization";
            this.pnlProxyAuthorization.Size = new Size(503, 95);
            this.pnlProxyAuthorization.TabIndex = 8;

            // label7
            this.label7.AutoSize = true;
            this.label7.Location = new Point(28, 29);
            this.label7.Name = "label7";
            this.label7.Size = new Size(256, 12);
            this.label7.TabIndex = 3;
            this.label7.Text = "プロキシ認証が必要な場合は[する]を選択してください";

            // lblProxyAuthorization
            this.lblProxyAuthorization.AutoSize = true;
            this.lblProxyAuthorization.Location = new Point(8, 10);
            this.lblProxyAuthorization.Name = "lblProxyAuthorization";
            this.lblProxyAuthorization.Size = new Size(67, 12);
            this.lblProxyAuthorization.TabIndex = 0;
            this.lblProxyAuthorization.Text = "プロキシ認証";

            // rbtnDoNotProxyAuthorization
            this.rbtnDoNotProxyAuthorization.AutoSize = true;
            this.rbtnDoNotProxyAuthorization.Location = new Point(418, 8);
            this.rbtnDoNotProxyAuthorization.Name = "rbtnDoNotProxyAuthorization";
            this.rbtnDoNotProxyAuthorization.Size = new Size(52, 16);
            this.rbtnDoNotProxyAuthorization.TabIndex = 2;
            this.rbtnDoNotProxyAuthorization.Text = "しない";
            this.rbtnDoNotProxyAuthorization.UseVisualStyleBackColor = true;
            this.rbtnDoNotProxyAuthorization.CheckedChanged += new EventHandler(this.RbtnDoNotProxyAuthorization_CheckedChanged);

            // lblSettingID
            this.lblSettingID.Location = new Point(28, 48);
            this.lblSettingID.Name = "lblSettingID";
            this.lblSettingID.Size = new Size(79, 19);
            this.lblSettingID.TabIndex = 4;
            this.lblSettingID.Text = "アカウント名";
            this.lblSettingID.TextAlign = ContentAlignment.MiddleLeft;

            // rbtnDoProxyAuthorization
            this.rbtnDoProxyAuthorization.AutoSize = true;
            this.rbtnDoProxyAuthorization.Location = new Point(360, 8);
            this.rbtnDoProxyAuthorization.Name = "rbtnDoProxyAuthorization";
            this.rbtnDoProxyAuthorization.Size = new Size(42, 16);
            this.rbtnDoProxyAuthorization.TabIndex = 1;
            this.rbtnDoProxyAuthorization.Text = "する";
            this.rbtnDoProxyAuthorization.UseVisualStyleBackColor = true;
            this.rbtnDoProxyAuthorization.CheckedChanged += new EventHandler(this.RbtnDoNotProxyAuthorization_CheckedChanged);

            // txtSettingId
            this.txtSettingId.Enabled = false;
            this.txtSettingId.Location = new Point(113, 48);
            this.txtSettingId.Name = "txtSettingId";
            this.txtSettingId.Size = new Size(357, 19);
            this.txtSettingId.TabIndex = 5;
            this.txtSettingId.TextChanged += new EventHandler(this.TxtSettingId_TextChanged);

            // txtSettingPswd
            this.txtSettingPswd.Enabled = false;
            this.txtSettingPswd.Location = new Point(113, 73);
            this.txtSettingPswd.Name = "txtSettingPswd";
            this.txtSettingPswd.PasswordChar = '*';
            this.txtSettingPswd.Size = new Size(357, 19);
            this.txtSettingPswd.TabIndex = 7;
            this.txtSettingPswd.TextChanged += new EventHandler(this.TxtSettingPswd_TextChanged);

            // lblSettingPswd
            this.lblSettingPswd.Location = new Point(28, 73);
            this.lblSettingPswd.Name = "lblSettingPswd";
            this.lblSettingPswd.Size = new Size(79, 19);
            this.lblSettingPswd.TabIndex = 6;
            this.lblSettingPswd.Text = "パスワード";
            this.lblSettingPswd.TextAlign = ContentAlignment.MiddleLeft;

            // txtSettingAddress
            this.txtSettingAddress.Enabled = false;
            this.txtSettingAddress.Location = new Point(117, 31);
            this.txtSettingAddress.Name = "txtSettingAddress";
            this.txtSettingAddress.Size = new Size(357, 19);
            this.txtSettingAddress.TabIndex = 4;
            this.txtSettingAddress.TextChanged += new EventHandler(this.TxtSettingAddress_TextChanged);

            // lblSettingPort
            this.lblSettingPort.Location = new Point(32, 56);
            this.lblSettingPort.Name = "lblSettingPort";
            this.lblSettingPort.Size = new Size(79, 19);
            this.lblSettingPort.TabIndex = 5;
            this.lblSettingPort.Text = "ポート";
            this.lblSettingPort.TextAlign = ContentAlignment.MiddleLeft;

            // txtSettingPort
            this.txtSettingPort.Enabled = false;
            this.txtSettingPort.Location = new Point(117, 56);
            this.txtSettingPort.Name = "txtSettingPort";
            this.txtSettingPort.Size = new Size(357, 19);
            this.txtSettingPort.TabIndex = 6;
            this.txtSettingPort.TextChanged += new EventHandler(this.TxtSettingPort_TextChanged);

            // lblSettingAddress
            this.lblSettingAddress.Location = new Point(32, 31);
            this.lblSettingAddress.Name = "lblSettingAddress";
            this.lblSettingAddress.Size = new Size(79, 19);
            this.lblSettingAddress.TabIndex = 3;
            this.lblSettingAddress.Text = "アドレス";
            this.lblSettingAddress.TextAlign = ContentAlignment.MiddleLeft;

            // rbtnSetting
            this.rbtnSetting.AutoSize = true;
            this.rbtnSetting.Location = new Point(233, 9);
            this.rbtnSetting.Name = "rbtnSetting";
            this.rbtnSetting.Size = new Size(99, 16);
            this.rbtnSetting.TabIndex = 1;
            this.rbtnSetting.Text = "個別に設定する";
            this.rbtnSetting.UseVisualStyleBackColor = true;
            this.rbtnSetting.CheckedChanged += new EventHandler(this.RbtnLan_CheckedChanged);

            // rbtnLan
            this.rbtnLan.AutoSize = true;
            this.rbtnLan.Location = new Point(355, 9);
            this.rbtnLan.Name = "rbtnLan";
            this.rbtnLan.Size = new Size(119, 16);
            this.rbtnLan.TabIndex = 2;
            this.rbtnLan.Text = "「LANの設定」に従う";
            this.rbtnLan.UseVisualStyleBackColor = true;
            this.rbtnLan.CheckedChanged += new EventHandler(this.RbtnLan_CheckedChanged);

            // toolStripMenuItem3
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new Size(171, 6);

            // mnuFileClose
            this.mnuFileClose.Name = "mnuFileClose";
            this.mnuFileClose.Size = new Size(174, 22);
            this.mnuFileClose.Text = "閉じる(&C)";
            this.mnuFileClose.Click += new EventHandler(this.MnuFileClose_Click);

            // mnuFileSave
            this.mnuFileSave.Name = "mnuFileSave";
            this.mnuFileSave.Size = new Size(174, 22);
            this.mnuFileSave.Text = "保存(&S)";
            this.mnuFileSave.Click += new EventHandler(this.MnuFileSave_Click);

            // mnuFileSaveName
            this.mnuFileSaveName.Name = "mnuFileSaveName";
            this.mnuFileSaveName.Size = new Size(174, 22);
            this.mnuFileSaveName.Text = "名前をつけて保存(&A)";
            this.mnuFileSaveName.Click += new EventHandler(this.MnuFileSaveName_Click);

            // toolStripMenuItem2
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new Size(171, 6);

            // errProv
            this.errProv.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            this.errProv.ContainerControl = this;

            // btnExec
            this.btnExec.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.btnExec.Location = new Point(12, 283);
            this.btnExec.Name = "btnExec";
            this.btnExec.Size = new Size(75, 23);
            this.btnExec.TabIndex = 2;
            this.btnExec.Text = "今すぐ実行";
            this.btnExec.UseVisualStyleBackColor = true;
            this.btnExec.Click += new EventHandler(this.BtnExec_Click);

            // TSMIFilePpen
            this.TSMIFilePpen.Name = "TSMIFilePpen";
            this.TSMIFilePpen.Size = new Size(174, 22);
            this.TSMIFilePpen.Text = "開く(&O)";
            this.TSMIFilePpen.Click += new EventHandler(this.TSMIFilePpen_Click);

            // mnuStrip
            this.mnuStrip.Items.AddRange(new ToolStripItem[] { this.mnuFileOpen });
            this.mnuStrip.Location = new Point(0, 0);
            this.mnuStrip.Name = "mnuStrip";
            this.mnuStrip.Size = new Size(554, 24);
            this.mnuStrip.TabIndex = 0;
            this.mnuStrip.Text = "menuStrip1";

            // mnuFileOpen
            this.mnuFileOpen.DropDownItems.AddRange(new ToolStripItem[]
            {
                this.TSMIFilePpen,
                this.toolStripMenuItem2,
                this.mnuFileSaveName,
                this.mnuFileSave,
                this.toolStripMenuItem3,
                this.mnuFileClose
            });
            this.mnuFileOpen.Name = "mnuFileOpen";
            this.mnuFileOpen.Size = new Size(67, 20);
            this.mnuFileOpen.Text = "ファイル(&F)";

            // btnApply
            this.btnApply.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnApply.Location = new Point(467, 283);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new Size(75, 23);
            this.btnApply.TabIndex = 5;
            this.btnApply.Text = "適用";
            this.btnApply.UseVisualStyleBackColor = true;
            this.btnApply.Click += new EventHandler(this.BtnApply_Click);

            // btnOK
            this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnOK.Location = new Point(305, 283);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.BtnOK_Click);

            // btnCancel
            this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnCancel.Location = new Point(386, 283);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "キャンセル";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.BtnCancel_Click);

            // btnUpdateCheck
            this.btnUpdateCheck.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.btnUpdateCheck.Location = new Point(92, 283);
            this.btnUpdateCheck.Name = "btnUpdateCheck";
            this.btnUpdateCheck.Size = new Size(98, 23);
            this.btnUpdateCheck.TabIndex = 6;
            this.btnUpdateCheck.Text = "最新版の確認";
            this.btnUpdateCheck.UseVisualStyleBackColor = true;
            this.btnUpdateCheck.Click += new EventHandler(this.UpdateCheckButton);

            // MainFrm
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(554, 310);
            this.Controls.Add(this.btnUpdateCheck);
            this.Controls.Add(this.btnApply);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.tabCtrl);
            this.Controls.Add(this.btnExec);
            this.Controls.Add(this.mnuStrip);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "MainFrm";
            this.Text = "設定ファイル作成ツール";
            this.Load += new EventHandler(this.MainFrm_Load);
            this.tabCtrl.ResumeLayout(false);
            this.tabPageBasic.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tabPageParameter.ResumeLayout(false);
            this.tabPageParameter.PerformLayout();
            this.tabPageInclude.ResumeLayout(false);
            this.tabPageInclude.PerformLayout();
            this.tabPageExclude.ResumeLayout(false);
            this.tabPageExclude.PerformLayout();
            this.tabPageProxy.ResumeLayout(false);
            this.tabPageProxy.PerformLayout();
            this.pnlProxyAuthorization.ResumeLayout(false);
            this.pnlProxyAuthorization.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)this.errProv).EndInit();
            this.mnuStrip.ResumeLayout(false);
            this.mnuStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
