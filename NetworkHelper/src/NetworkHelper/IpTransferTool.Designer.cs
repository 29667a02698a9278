namespace NetworkHelper
{
    partial class IpTransferTool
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
            this.lbxNetwork = new System.Windows.Forms.ListBox();
            this.btnSet = new System.Windows.Forms.Button();
            this.btnPort = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lbxNetwork
            // 
            this.lbxNetwork.FormattingEnabled = true;
            this.lbxNetwork.ItemHeight = 12;
            this.lbxNetwork.Location = new System.Drawing.Point(21, 12);
            this.lbxNetwork.Name = "lbxNetwork";
            this.lbxNetwork.Size = new System.Drawing.Size(173, 160);
            this.lbxNetwork.TabIndex = 0;
            // 
            // btnSet
            // 
            this.btnSet.Location = new System.Drawing.Point(212, 12);
            this.btnSet.Name = "btnSet";
            this.btnSet.Size = new System.Drawing.Size(75, 23);
            this.btnSet.TabIndex = 1;
            this.btnSet.Text = "设置静态IP";
            this.btnSet.UseVisualStyleBackColor = true;
            this.btnSet.Click += new System.EventHandler(this.btnSet_Click);
            // 
            // btnPort
            // 
            this.btnPort.Location = new System.Drawing.Point(212, 41);
            this.btnPort.Name = "btnPort";
            this.btnPort.Size = new System.Drawing.Size(75, 23);
            this.btnPort.TabIndex = 2;
            this.btnPort.Text = "打开端口";
            this.btnPort.UseVisualStyleBackColor = true;
            this.btnPort.Visible = false;
            this.btnPort.Click += new System.EventHandler(this.btnPort_Click);
            // 
            // IpTransferTool
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(328, 220);
            this.Controls.Add(this.btnPort);
            this.Controls.Add(this.btnSet);
            this.Controls.Add(this.lbxNetwork);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "IpTransferTool";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "局域网配置";
            this.Load += new System.EventHandler(this.IpTransferTool_Load);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.ListBox lbxNetwork;
        private System.Windows.Forms.Button btnSet;
        private System.Windows.Forms.Button btnPort;
    }
}
