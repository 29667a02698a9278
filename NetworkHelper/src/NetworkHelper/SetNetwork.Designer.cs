namespace NetworkHelper
{
    partial class SetNetwork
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
            this.lblIp = new System.Windows.Forms.Label();
            this.txtIp = new System.Windows.Forms.TextBox();
            this.lblSubmask = new System.Windows.Forms.Label();
            this.txtSubmask = new System.Windows.Forms.TextBox();
            this.lblGateway = new System.Windows.Forms.Label();
            this.txtGateway = new System.Windows.Forms.TextBox();
            this.lblDns = new System.Windows.Forms.Label();
            this.txtDns = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblIp
            // 
            this.lblIp.Location = new System.Drawing.Point(12, 15);
            this.lblIp.Name = "lblIp";
            this.lblIp.Size = new System.Drawing.Size(80, 21);
            this.lblIp.Text = "IP地址：";
            // 
            // txtIp
            // 
            this.txtIp.BackColor = System.Drawing.Color.Yellow;
            this.txtIp.Location = new System.Drawing.Point(98, 12);
            this.txtIp.Name = "txtIp";
            this.txtIp.Size = new System.Drawing.Size(140, 21);
            this.txtIp.TabIndex = 0;
            // 
            // lblSubmask
            // 
            this.lblSubmask.Location = new System.Drawing.Point(12, 42);
            this.lblSubmask.Name = "lblSubmask";
            this.lblSubmask.Size = new System.Drawing.Size(80, 21);
            this.lblSubmask.Text = "子网掩码：";
            // 
            // txtSubmask
            // 
            this.txtSubmask.Location = new System.Drawing.Point(98, 39);
            this.txtSubmask.Name = "txtSubmask";
            this.txtSubmask.Size = new System.Drawing.Size(140, 21);
            this.txtSubmask.TabIndex = 1;
            // 
            // lblGateway
            // 
            this.lblGateway.Location = new System.Drawing.Point(12, 69);
            this.lblGateway.Name = "lblGateway";
            this.lblGateway.Size = new System.Drawing.Size(80, 21);
            this.lblGateway.Text = "默认网关：";
            // 
            // txtGateway
            // 
            this.txtGateway.Location = new System.Drawing.Point(98, 66);
            this.txtGateway.Name = "txtGateway";
            this.txtGateway.Size = new System.Drawing.Size(140, 21);
            this.txtGateway.TabIndex = 2;
            // 
            // lblDns
            // 
            this.lblDns.Location = new System.Drawing.Point(12, 96);
            this.lblDns.Name = "lblDns";
            this.lblDns.Size = new System.Drawing.Size(80, 21);
            this.lblDns.Text = "DNS服务器：";
            // 
            // txtDns
            // 
            this.txtDns.Location = new System.Drawing.Point(98, 93);
            this.txtDns.Name = "txtDns";
            this.txtDns.Size = new System.Drawing.Size(140, 21);
            this.txtDns.TabIndex = 3;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(82, 128);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 4;
            this.btnOK.Text = "确定";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(163, 128);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // SetNetwork
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(254, 163);
            this.Controls.Add(this.lblIp);
            this.Controls.Add(this.txtIp);
            this.Controls.Add(this.lblSubmask);
            this.Controls.Add(this.txtSubmask);
            this.Controls.Add(this.lblGateway);
            this.Controls.Add(this.txtGateway);
            this.Controls.Add(this.lblDns);
            this.Controls.Add(this.txtDns);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SetNetwork";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "设置静态IP";
            this.Load += new System.EventHandler(this.SetNetwork_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblIp;
        private System.Windows.Forms.TextBox txtIp;
        private System.Windows.Forms.Label lblSubmask;
        private System.Windows.Forms.TextBox txtSubmask;
        private System.Windows.Forms.Label lblGateway;
        private System.Windows.Forms.TextBox txtGateway;
        private System.Windows.Forms.Label lblDns;
        private System.Windows.Forms.TextBox txtDns;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
    }
}
