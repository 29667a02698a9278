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
        private PictureBox picture;
        private Button btnOpen;
        private Timer timer;
        private string[] files = new string[0];
        private int index = 0;

        public Player(SHDocVw.WebBrowser webBrowser)
            : this(webBrowser, 320, 240)
        {
        }

        public Player(SHDocVw.WebBrowser webBrowser, int picwidth, int picheight)
        {
            InitializeComponent();
            mshtml.HTMLDocument doc = webBrowser == null ? null : webBrowser.Document as mshtml.HTMLDocument;
            this.Text = "播放" + (doc == null ? "" : " - " + doc.location.host);
            // Zoom keeps each picture's aspect ratio within this size.
            this.picture.Size = new Size(picwidth, picheight);
            // The client area adds the button's height, so the docked button sits below the full
            // picture.
            this.ClientSize = new Size(picwidth, picheight + this.btnOpen.Height);
        }

        private void InitializeComponent()
        {
            this.picture = new PictureBox();
            this.btnOpen = new Button();
            this.timer = new Timer();
            this.SuspendLayout();
            this.picture.SizeMode = PictureBoxSizeMode.Zoom;
            this.picture.BackColor = Color.Black;
            this.picture.Name = "picture";
            this.btnOpen.Text = "打开";
            this.btnOpen.Dock = DockStyle.Bottom;
            this.btnOpen.Name = "btnOpen";
            this.btnOpen.Click += new EventHandler(this.open_Click);
            this.timer.Interval = 2000;
            this.timer.Tick += new EventHandler(this.timer_Tick);
            this.Controls.Add(this.picture);
            this.Controls.Add(this.btnOpen);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Name = "Player";
            this.FormClosed += new FormClosedEventHandler(this.Player_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void Player_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Stops further ticks once the window is closed.
            timer.Stop();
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
                // Shows the first picture at once rather than after the first two-second interval.
                timer_Tick(null, null);
                timer.Start();
            }
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            if (files.Length == 0) return;
            // The previous image is disposed only after the new one is shown. FromFile keeps its
            // file open until the image is disposed.
            System.Drawing.Image old = picture.Image;
            // The modulo wraps index, so the chosen files repeat endlessly.
            picture.Image = System.Drawing.Image.FromFile(files[index % files.Length]);
            if (old != null) old.Dispose();
            index++;
        }
    }
}
