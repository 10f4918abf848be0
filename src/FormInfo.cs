/*
 * Read-only notice window sized by mainForm and centred on screen; writeInfo replaces its text and
 * applies an 11-point font, and clicking a link in the text passes the link text to Process.Start.
 */
using System.Diagnostics;
using System.Windows.Forms;

namespace mjcheck4
{
    public partial class FormInfo : Form
    {
        private MainForm mainForm;
        public FormInfo(MainForm mainForm)
        {
            InitializeComponent();
            this.mainForm = mainForm;
            (this.Height, this.Width) = mainForm.AdjustFormSize(this.Height, this.Width);
            this.StartPosition = FormStartPosition.Manual;
            this.Location = mainForm.GetScreenCenterPosition(this.Height, this.Width);
        }
        public void writeInfo(string Info)
        {
            richTextBoxInfo.Text = Info;
            richTextBoxInfo.Font = new System.Drawing.Font("Meiryo UI", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
        }

        private void richTextBoxInfo_LinkClicked(object sender, LinkClickedEventArgs e)
        {
            Process.Start(e.LinkText);
        }
    }
}
