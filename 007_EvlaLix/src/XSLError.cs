using System.Drawing;
using System.Windows.Forms;

namespace EvlaLix
{
    /// <summary>The error a report address sent back (the reply after &lt;error/&gt;), shown as text.</summary>
    public class XSLError : Form
    {
        public XSLError(string message)
        {
            TextBox text = new TextBox();
            text.Multiline = true;
            text.ReadOnly = true;
            text.ScrollBars = ScrollBars.Both;
            text.Dock = DockStyle.Fill;
            text.Text = message;
            Button ok = new Button();
            ok.Text = "确定";
            ok.Dock = DockStyle.Bottom;
            ok.DialogResult = DialogResult.OK;
            Controls.Add(text);
            Controls.Add(ok);
            AcceptButton = ok;
            Text = "报表错误";
            ClientSize = new Size(480, 320);
            StartPosition = FormStartPosition.CenterScreen;
        }
    }
}
