namespace SignIn
{
    partial class Update
    {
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

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.btnStartUpdate = new System.Windows.Forms.Button();
            this.lbxFileList = new System.Windows.Forms.ListBox();
            this.totalBar = new System.Windows.Forms.ProgressBar();
            this.fileBar = new System.Windows.Forms.ProgressBar();
            this.labFileSize = new System.Windows.Forms.Label();
            this.labTotalBar = new System.Windows.Forms.Label();
            this.labCBar = new System.Windows.Forms.Label();
            this.labFileName = new System.Windows.Forms.Label();
            this.linkDownload = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // btnStartUpdate
            // 
            this.btnStartUpdate.Enabled = false;
            this.btnStartUpdate.Location = new System.Drawing.Point(377, 194);
            this.btnStartUpdate.Name = "btnStartUpdate";
            this.btnStartUpdate.Size = new System.Drawing.Size(107, 23);
            this.btnStartUpdate.TabIndex = 0;
            this.btnStartUpdate.Text = "start update";
            this.btnStartUpdate.UseVisualStyleBackColor = true;
            this.btnStartUpdate.Click += new System.EventHandler(this.btnStartUpdate_Click);
            // 
            // lbxFileList
            // 
            this.lbxFileList.FormattingEnabled = true;
            this.lbxFileList.ItemHeight = 12;
            this.lbxFileList.Location = new System.Drawing.Point(11, 12);
            this.lbxFileList.Name = "lbxFileList";
            this.lbxFileList.Size = new System.Drawing.Size(473, 88);
            this.lbxFileList.TabIndex = 3;
            // 
            // totalBar
            // 
            this.totalBar.Location = new System.Drawing.Point(68, 109);
            this.totalBar.Name = "totalBar";
            this.totalBar.Size = new System.Drawing.Size(416, 23);
            this.totalBar.TabIndex = 4;
            // 
            // fileBar
            // 
            this.fileBar.Location = new System.Drawing.Point(68, 143);
            this.fileBar.Name = "fileBar";
            this.fileBar.Size = new System.Drawing.Size(416, 23);
            this.fileBar.TabIndex = 5;
            // 
            // labFileSize
            // 
            this.labFileSize.BackColor = System.Drawing.Color.Transparent;
            this.labFileSize.Location = new System.Drawing.Point(390, 170);
            this.labFileSize.Name = "labFileSize";
            this.labFileSize.Size = new System.Drawing.Size(90, 12);
            this.labFileSize.TabIndex = 6;
            this.labFileSize.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labTotalBar
            // 
            this.labTotalBar.BackColor = System.Drawing.Color.Transparent;
            this.labTotalBar.Location = new System.Drawing.Point(13, 115);
            this.labTotalBar.Name = "labTotalBar";
            this.labTotalBar.Size = new System.Drawing.Size(53, 12);
            this.labTotalBar.TabIndex = 7;
            this.labTotalBar.Text = "总进度：";
            this.labTotalBar.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labCBar
            // 
            this.labCBar.BackColor = System.Drawing.Color.Transparent;
            this.labCBar.Location = new System.Drawing.Point(11, 148);
            this.labCBar.Name = "labCBar";
            this.labCBar.Size = new System.Drawing.Size(55, 12);
            this.labCBar.TabIndex = 8;
            this.labCBar.Text = "当前：";
            this.labCBar.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labFileName
            // 
            this.labFileName.AutoSize = true;
            this.labFileName.BackColor = System.Drawing.Color.Transparent;
            this.labFileName.Location = new System.Drawing.Point(70, 171);
            this.labFileName.Name = "labFileName";
            this.labFileName.Size = new System.Drawing.Size(0, 12);
            this.labFileName.TabIndex = 9;
            // 
            // linkDownload
            // 
            this.linkDownload.AutoSize = true;
            this.linkDownload.BackColor = System.Drawing.Color.Transparent;
            this.linkDownload.Location = new System.Drawing.Point(276, 199);
            this.linkDownload.Name = "linkDownload";
            this.linkDownload.Size = new System.Drawing.Size(53, 12);
            this.linkDownload.TabIndex = 10;
            this.linkDownload.TabStop = true;
            this.linkDownload.Text = "download";
            this.linkDownload.Visible = false;
            this.linkDownload.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkDownload_LinkClicked);
            // 
            // Update
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(498, 251);
            this.Controls.Add(this.linkDownload);
            this.Controls.Add(this.labFileName);
            this.Controls.Add(this.lbxFileList);
            this.Controls.Add(this.labFileSize);
            this.Controls.Add(this.labCBar);
            this.Controls.Add(this.fileBar);
            this.Controls.Add(this.labTotalBar);
            this.Controls.Add(this.totalBar);
            this.Controls.Add(this.btnStartUpdate);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Update";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "update";
            this.TransparencyKey = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(200)))), ((int)(((byte)(207)))));
            this.Load += new System.EventHandler(this.Update_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Update_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
