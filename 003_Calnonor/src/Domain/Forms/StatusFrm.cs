/*
 * Drives a progress dialog that worker code on another thread updates through calls that are
 * marshalled to the UI thread. Most members check InvokeRequired and re-run themselves through
 * Invoke, so count, maxCount, canceled, canCancel and isSuccess are changed on the UI thread. The
 * intended order is: SetMaxTargetCount resets the count and sets the bar range, ChangeLabel with
 * three arguments advances the count once per item, IsSuccess records the outcome, and CloseSafely
 * reports the result and closes the form. The cancel button sets Canceled, which callers can read
 * from any thread.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using log4net;
using Calnonor.Domain.Models.Configuration;
using Calnonor.Utilities.Common;
using Calnonor.Domain.Properties;

namespace Calnonor.Domain.Forms
{
    public partial class StatusFrm : Form
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private string division = string.Empty;

        /// <summary>
        /// Reads and writes the count field directly with no thread check; ChangeLabel and CountUp
        /// go through it on the UI thread.
        /// </summary>
        public int Count { get => count; set => count = value; }

        /// <summary>
        /// Status text that Cancel passes to ChangeLabel while cancelling.
        /// </summary>
        private const string CancelingMessage = "中止処理実行中...";

        /// <summary>
        /// Uses the resource title; the 0 to 100 range holds only until SetMaxTargetCount replaces
        /// Maximum.
        /// </summary>
        public StatusFrm()
        {
            InitializeComponent();

            Text = Resources.StatusFrmTitle;

            progBar.Minimum = 0;
            progBar.Maximum = 100;
        }

        public StatusFrm(string title, string division)
        {
            InitializeComponent();

            Text = title;
            this.division = division;

            progBar.Minimum = 0;
            progBar.Maximum = 100;
        }

        /// <summary>
        /// On a worker thread, Invoke blocks until the UI thread runs the lambda, which re-enters
        /// this getter and returns the field. The setter is private, so only Cancel sets it.
        /// </summary>
        public bool Canceled
        {
            get
            {
                if (InvokeRequired)
                {
                    return (bool)Invoke(new Func<bool>(() => Canceled));
                }
                else
                {
                    return canceled;
                }
            }

            private set
            {
                if (InvokeRequired)
                {
                    Invoke(new Action(() => Canceled = value));
                }
                else
                {
                    canceled = value;
                }
            }
        }

        public bool CanCancel
        {
            get
            {
                if (InvokeRequired)
                {
                    return (bool)Invoke(new Func<bool>(() => CanCancel));
                }
                else
                {
                    return canCancel;
                }
            }

            set
            {
                if (InvokeRequired)
                {
                    Invoke(new Action(() => CanCancel = value));
                }
                else
                {
                    // The chained assignment keeps the button's Enabled state and the canCancel
                    // field equal.
                    btnCancel.Enabled =
                    canCancel = value;
                }
            }
        }

        private int count;
        private int maxCount;
        private bool canceled;
        private bool canCancel;
        private bool isSuccess;

        protected override CreateParams CreateParams
        {
            [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
            get
            {
                // Adds a flag to the window class style before the window handle is created.
                CreateParams cp = base.CreateParams;

                cp.ClassStyle = (cp.ClassStyle | 512);

                return cp;
            }
        }

        /// <summary>
        /// Stored so that CloseSafely can choose between the completion and failure messages when
        /// the run was not cancelled.
        /// </summary>
        public void IsSuccess(bool isSuccess)
        {
            if (InvokeRequired)
            {
                Invoke(new Action(() => IsSuccess(isSuccess)));
            }
            else
            {
                this.isSuccess = isSuccess;
            }
        }

        /// <summary>
        /// Starts the count at zero and makes each item one bar step. For example, cnt = 5 gives a
        /// bar from 0 to 5 and status text ending in "(n件目/5件中)".
        /// </summary>
        public void SetMaxTargetCount(int cnt)
        {
            if (InvokeRequired)
            {
                Invoke(new Action(() => SetMaxTargetCount(cnt)));
            }
            else
            {
                count = 0;
                progBar.Maximum = maxCount = cnt;
            }
        }

        /// <summary>
        /// Read by CloseSafely, which runs on the UI thread.
        /// </summary>
        public string LabelTargetNameText()
        {
            return lblTargetName.Text;
        }

        public string LabelTargetTargetText()
        {
            return lblTargetTarget.Text;
        }

        /// <summary>
        /// Status-only variant: clears the name and target, hides their captions and leaves the
        /// count unchanged.
        /// </summary>
        public void ChangeLabel(string status)
        {
            if (InvokeRequired)
            {
                Invoke(new Action(() => ChangeLabel(status)));
            }
            else
            {
                lblStatus.Text = status;
                lblTargetName.Text = string.Empty;
                lblTargetTarget.Text = string.Empty;

                lblName.Visible = false;
                lblTarget.Visible = false;
            }
        }

        /// <summary>
        /// Per-item update. The count advances only while not cancelled, so Cancel's own call,
        /// which reuses the current name and target, redraws the form without counting an extra
        /// item. For example, with maxCount 3, the second call sets Count to 2 and the status to
        /// "status  (2件目/3件中)".
        /// </summary>
        public void ChangeLabel(string status, string name, string target)
        {
            if (InvokeRequired)
            {
                Invoke(new Action(() => ChangeLabel(status, name, target)));
            }
            else
            {
                if (!Canceled)
                {
                    CountUp();
                }

                progBar.Value = count;

                Text = string.Format(Resources.CopyStatusFrmTitle, Count);

                lblStatus.Text = string.Format("{0}  ({1}件目/{2}件中)", status, Count, maxCount);

                lblTargetName.Text = name;

                string tTarget = target;

                //ドココピ=プライベートキャビネットのためメッセージに表示させない

                if (Config.GetInstance().UsePrivateCabinet)
                {
                    // Strips the cabinet-name prefix and any leading slashes. For example, a
                    // CabinetName of "cab" with a target of "cab/docs/a" shows "docs/a".
                    if (target.StartsWith(Config.GetInstance().CabinetName))
                    {
                        tTarget = target.Remove(0, Config.GetInstance().CabinetName.Length).TrimStart('/');
                    }
                }

                lblTargetTarget.Text = tTarget;

                lblName.Visible = true;
                lblTarget.Visible = true;
            }
        }

        /// <summary>
        /// Messages appear only when IsShowWaitingFrm is set, checked in this priority: cancelled,
        /// then success, then failure. The form closes in every case.
        /// </summary>
        public void CloseSafely(string divisionName)
        {
            if (InvokeRequired)
            {
                Invoke(new Action(() => CloseSafely(divisionName)));
            }
            else
            {
                if (Config.GetInstance().IsShowWaitingFrm)
                {
                    if (Canceled)
                    {
                        var name = LabelTargetNameText();
                        var target = LabelTargetTargetText();

                        var msg = string.Format(Resources.ExecCancelMessage, divisionName);

                        // The name and target lines are added only when their labels are
                        // non-empty, so a cancel before any item shows just the base message.
                        if (name.IsNotEmpty())
                        {
                            msg += Environment.NewLine + string.Format("名前：{0}", name);
                        }

                        if (target.IsNotEmpty())
                        {
                            msg += Environment.NewLine + string.Format("対象：{0}", target);
                        }

                        // The cancel message box is owned by this form; the completion and failure
                        // boxes get no owner.
                        SystemMessageBox.ShowDialogInfo(msg, this);
                    }
                    else if (isSuccess)
                    {
                        SystemMessageBox.ShowDialogInfo(string.Format(Resources.ExecCompletionMessage, divisionName));
                    }
                    else
                    {
                        SystemMessageBox.ShowDialogError(string.Format(Resources.ExecFailureMessage, divisionName));
                    }
                }

                Close();
            }
        }

        public void CountUp()
        {
            if (InvokeRequired)
            {
                Invoke(new Action(() => CountUp()));
            }
            else
            {
                // Goes through the Count property, which increments the same count field that
                // ChangeLabel writes to progBar.Value.
                Count++;
            }
        }

        private void StatusFrm_Load(object sender, EventArgs e)
        {
            // The icon from the designer resources is kept only when the private cabinet is in
            // use.
            if (!Config.GetInstance().UsePrivateCabinet)
            {
                Icon = null;
            }

            // Replaces the designer's initial status text with the resource message.
            lblStatus.Text = Resources.UploadMessage;
        }

        private void Cancel()
        {
            if (InvokeRequired)
            {
                Invoke(new Action(() => Cancel()));
            }
            else
            {
                // Canceled is set before ChangeLabel runs, so that call does not advance the
                // count.
                Canceled = true;
                CanCancel = false;

                // A marquee bar animates without regard to Value, so it keeps moving while no
                // items are counted.
                progBar.Style = ProgressBarStyle.Marquee;

                ChangeLabel(CancelingMessage, lblTargetName.Text, lblTargetTarget.Text);
            }
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            // The click arrives on the UI thread, so Cancel takes its direct branch rather than
            // Invoke.
            Cancel();
        }
    }
}
