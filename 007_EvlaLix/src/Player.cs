using System;
using System.Drawing;
using System.Windows.Forms;

namespace EvlaLix
{
    /// <summary>
    /// 播放：plays pictures one after another (every two seconds) in a picture of picwidth by
    /// picheight pixels (320 by 240 when not given); 打开 chooses the picture files.
    /// </summary>
    public class Player : Form
    {
        private PictureBox picture = new PictureBox();
        private Timer timer = new Timer();
        private string[] files = new string[0];
        private int index = 0;

        public Player(SHDocVw.WebBrowser webBrowser)
            : this(webBrowser, 320, 240)
        {
        }

        public Player(SHDocVw.WebBrowser webBrowser, int picwidth, int picheight)
        {
            mshtml.HTMLDocument doc = webBrowser == null ? null : webBrowser.Document as mshtml.HTMLDocument;
            Text = "播放" + (doc == null ? "" : " - " + doc.location.host);
            picture.Size = new Size(picwidth, picheight);
            picture.SizeMode = PictureBoxSizeMode.Zoom;
            picture.BackColor = Color.Black;
            Button open = new Button();
            open.Text = "打开";
            open.Dock = DockStyle.Bottom;
            open.Click += new EventHandler(open_Click);
            Controls.Add(picture);
            Controls.Add(open);
            ClientSize = new Size(picwidth, picheight + open.Height);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            timer.Interval = 2000;
            timer.Tick += new EventHandler(timer_Tick);
            FormClosed += delegate { timer.Stop(); };
        }

        private void open_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Multiselect = true;
            dialog.Filter = "图片|*.jpg;*.jpeg;*.png;*.gif;*.bmp|*.*|*.*";
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                files = dialog.FileNames;
                index = 0;
                timer_Tick(null, null);
                timer.Start();
            }
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            if (files.Length == 0) return;
            System.Drawing.Image old = picture.Image;
            picture.Image = System.Drawing.Image.FromFile(files[index % files.Length]);
            if (old != null) old.Dispose();
            index++;
        }
    }
}
