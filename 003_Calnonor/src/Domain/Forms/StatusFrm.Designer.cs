namespace Calnonor.Domain.Forms
{
    partial class StatusFrm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StatusFrm));
            this.lblTargetTarget = new System.Windows.Forms.Label();
            this.lblTarget = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.progBar = new System.Windows.Forms.ProgressBar();
            this.lblTargetName = new System.Windows.Forms.Label();
            this.lblName = new System.Windows.Forms.Label();
            this.lblStatus = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblTargetTarget
            // 
            this.lblTargetTarget.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTargetTarget.Location = new System.Drawing.Point(73, 63);
            this.lblTargetTarget.Name = "lblTargetTarget";
            this.lblTargetTarget.Size = new System.Drawing.Size(420, 35);
            this.lblTargetTarget.TabIndex = 31;
            this.lblTargetTarget.UseMnemonic = false;
            // 
            // lblTarget
            // 
            this.lblTarget.Location = new System.Drawing.Point(12, 63);
            this.lblTarget.Name = "lblTarget";
            this.lblTarget.Size = new System.Drawing.Size(55, 19);
            this.lblTarget.TabIndex = 30;
            this.lblTarget.Text = "対象：";
            this.lblTarget.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.Location = new System.Drawing.Point(418, 129);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 29;
            this.btnCancel.Text = "中止";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.BtnCancel_Click);
            // 
            // progBar
            // 
            this.progBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.progBar.Location = new System.Drawing.Point(12, 100);
            this.progBar.Name = "progBar";
            this.progBar.Size = new System.Drawing.Size(479, 23);
            this.progBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progBar.TabIndex = 28;
            // 
            // lblTargetName
            // 
            this.lblTargetName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTargetName.Location = new System.Drawing.Point(71, 31);
            this.lblTargetName.Name = "lblTargetName";
            this.lblTargetName.Size = new System.Drawing.Size(420, 30);
            this.lblTargetName.TabIndex = 27;
            this.lblTargetName.UseMnemonic = false;
            // 
            // lblName
            // 
            this.lblName.Location = new System.Drawing.Point(12, 28);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(55, 19);
            this.lblName.TabIndex = 26;
            this.lblName.Text = "名前：";
            this.lblName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblStatus
            // 
            this.lblStatus.Location = new System.Drawing.Point(12, 9);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(481, 19);
            this.lblStatus.TabIndex = 25;
            this.lblStatus.Text = "アップロード中";
            this.lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // StatusFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(505, 164);
            this.Controls.Add(this.lblTargetTarget);
            this.Controls.Add(this.lblTarget);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.progBar);
            this.Controls.Add(this.lblTargetName);
            this.Controls.Add(this.lblName);
            this.Controls.Add(this.lblStatus);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(511, 192);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(511, 192);
            this.Name = "StatusFrm";
            this.Text = "StatusFrm";
            this.Load += new System.EventHandler(this.StatusFrm_Load);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Label lblTargetTarget;
        private System.Windows.Forms.Label lblTarget;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.ProgressBar progBar;
        private System.Windows.Forms.Label lblTargetName;
        private System.Windows.Forms.Label lblName;
        private System.Windows.Forms.Label lblStatus;
    }
}
