namespace UploadData
{
    partial class frmMain
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.NVersion = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // NVersion
            // 
            this.NVersion.AutoSize = true;
            this.NVersion.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.NVersion.Location = new System.Drawing.Point(12, 31);
            this.NVersion.Name = "NVersion";
            this.NVersion.Size = new System.Drawing.Size(59, 12);
            this.NVersion.TabIndex = 2;
            this.NVersion.Text = "当前版本:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.label1.Location = new System.Drawing.Point(12, 52);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(59, 12);
            this.label1.TabIndex = 2;
            this.label1.Text = "最新版本:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            this.ButtonRectangle = new System.Drawing.Rectangle(155, 1, 37, 20);
            this.ClientSize = new System.Drawing.Size(194, 76);
            this.CloseRectangle = new System.Drawing.Rectangle(155, -1, 39, 20);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.NVersion);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaxRectanle = new System.Drawing.Rectangle(127, -1, 28, 20);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(100, 50);
            this.MinRectanle = new System.Drawing.Rectangle(99, -1, 28, 20);
            this.Name = "frmMain";
            this.Text = "云点播更新程序";
            this.TitleRectanle = new System.Drawing.Rectangle(3, 1, 157, 25);
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        public string Version = string.Empty;
        private string LatestVersion;
        private System.Windows.Forms.Label NVersion;
        private System.Windows.Forms.Label label1;

    }
}
