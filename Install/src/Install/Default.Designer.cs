namespace Install
{
    partial class Default
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Default));
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.cbxDrivers = new System.Windows.Forms.ComboBox();
            this.btnSetup = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(63, 12);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(294, 21);
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar1.TabIndex = 2;
            // 
            // cbxDrivers
            // 
            this.cbxDrivers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxDrivers.FormattingEnabled = true;
            this.cbxDrivers.Location = new System.Drawing.Point(12, 12);
            this.cbxDrivers.Name = "cbxDrivers";
            this.cbxDrivers.Size = new System.Drawing.Size(45, 20);
            this.cbxDrivers.TabIndex = 3;
            // 
            // btnSetup
            // 
            this.btnSetup.Location = new System.Drawing.Point(260, 41);
            this.btnSetup.Name = "btnSetup";
            this.btnSetup.Size = new System.Drawing.Size(97, 23);
            this.btnSetup.TabIndex = 4;
            this.btnSetup.Text = "一键安装(&S)";
            this.btnSetup.UseVisualStyleBackColor = true;
            this.btnSetup.Click += new System.EventHandler(this.btnSetup_Click);
            // 
            // Default
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(369, 74);
            this.Controls.Add(this.btnSetup);
            this.Controls.Add(this.cbxDrivers);
            this.Controls.Add(this.progressBar1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Default";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "安装-麦田客户端控件 v5.0";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Default_FormClosed);
            this.Load += new System.EventHandler(this.Default_Load);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.ComboBox cbxDrivers;
        private System.Windows.Forms.Button btnSetup;
    }
}
