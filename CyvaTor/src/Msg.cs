using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// 请稍候窗口：检测时显示，只有 IsClose 为 true 时才能关闭。RunUpdate 与 NetHelper 共用。
/// </summary>
public class Msg : Form
{
    /// <summary>
    /// Close is cancelled until this is true, so set it before calling Close.
    /// </summary>
    public bool IsClose = false;
    private Label labMsg;

    public Msg()
    {
        InitializeComponent();
    }

    private void InitializeComponent()
    {
        this.labMsg = new Label();
        this.SuspendLayout();
        this.labMsg.Text = "正在检测，请稍候……";
        this.labMsg.Dock = DockStyle.Fill;
        this.labMsg.TextAlign = ContentAlignment.MiddleCenter;
        this.labMsg.Name = "labMsg";
        this.Text = "请稍候";
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.ControlBox = false;
        this.ShowInTaskbar = false;
        this.StartPosition = FormStartPosition.CenterScreen;
        this.ClientSize = new Size(260, 70);
        this.Controls.Add(this.labMsg);
        this.Name = "Msg";
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        if (!IsClose)
        {
            e.Cancel = true;
        }
        base.OnFormClosing(e);
    }
}
