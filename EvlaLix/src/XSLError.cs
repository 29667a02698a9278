using System.Drawing;
using System.Windows.Forms;

namespace EvlaLix
{
    /// <summary>The error a report address sent back (the reply after &lt;error/&gt;), shown as text.</summary>
    public class XSLError : Form
    {
        private TextBox txtMessage;
        private Button btnOK;

        public XSLError(string message)
        {
            InitializeComponent();
            this.txtMessage.Text = message;
        }

        /// <summary>
        /// The message box is read-only and scrolls both ways, so long replies can be read whole.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtMessage = new TextBox();
            this.btnOK = new Button();
            this.SuspendLayout();
            this.txtMessage.Multiline = true;
            this.txtMessage.ReadOnly = true;
            this.txtMessage.ScrollBars = ScrollBars.Both;
            this.txtMessage.Dock = DockStyle.Fill;
            this.txtMessage.Name = "txtMessage";
            this.btnOK.Text = "确定";
            this.btnOK.Dock = DockStyle.Bottom;
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Name = "btnOK";
            this.Controls.Add(this.txtMessage);
            this.Controls.Add(this.btnOK);
            this.AcceptButton = this.btnOK;
            this.Text = "报表错误";
            this.ClientSize = new Size(480, 320);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Name = "XSLError";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
