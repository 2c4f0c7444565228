namespace Calnonor.Update.Forms
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Class StatusForm.
    /// Implements the <see cref="System.Windows.Forms.Form" />
    /// </summary>
    /// <seealso cref="System.Windows.Forms.Form" />
    public partial class StatusForm : Form
    {
        #region Constructors

        public StatusForm()
        {
            this.InitializeComponent();
            this.progressStatus.Value = 0;
            this.lblStatus.Text = "どこコピーのアップデート処理を実行します";
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Statuses the form load.
        /// </summary>
        private void StatusForm_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Sets the progress maximum.
        /// </summary>
        /// <param name="maxValue">The maximum value.</param>
        public void SetProgressMax(int maxValue)
        {
            // StatusChange stops at this value, so extra calls leave the bar full instead of
            // throwing.
            this.progressStatus.Maximum = maxValue;
        }

        /// <summary>
        /// Statuses the change.
        /// </summary>
        /// <param name="status">The status.</param>
        public void StatusChange(string status)
        {
            // プログレスバーの進捗を進める
            if (this.progressStatus.Value < this.progressStatus.Maximum)
                this.progressStatus.Value += 1;

            // 実行中のステータスを表示
            this.lblStatus.Text = $"{status} を実行中";
            // Lets the label and bar repaint while the caller keeps the UI thread busy; queued
            // input is processed too, so handlers can run during this call.
            Application.DoEvents();
        }

        #endregion Methods
    }
}
