/*
 * Shows a fixed message while a supplied action runs on a thread-pool task, then closes itself.
 * The task starts from the Shown event rather than the constructor, so the window handle already
 * exists when the task's BeginInvoke needs it.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace mjcheck4
{
    /// <summary>
    /// 処理中表示画面/A modal wait dialog. Once shown it runs the action off the UI thread and
    /// closes itself when the action returns; the action marshals its own screen updates.
    /// </summary>
    public class FormWaiting : Form
    {
        private readonly Action action;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label labelMessage;

        public FormWaiting(Action action, string message)
        {
            InitializeComponent();
            this.action = action;
            labelMessage.Text = message;
        }

        private void FormWaiting_Shown(object sender, EventArgs e)
        {
            Task.Run(() =>
            {
                try
                {
                    action();
                }
                finally
                {
                    // Placed in finally, so the dialog closes even when the action throws. The
                    // exception stays on the task and is not reported here.
                    BeginInvoke(new Action(Close));
                }
            });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.labelMessage = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labelMessage
            // 
            this.labelMessage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelMessage.Font = new System.Drawing.Font("Meiryo UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.TabIndex = 0;
            this.labelMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // FormWaiting
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(360, 100);
            this.ControlBox = false;
            this.Controls.Add(this.labelMessage);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "FormWaiting";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "mjcheck4";
            this.Shown += new System.EventHandler(this.FormWaiting_Shown);
            this.ResumeLayout(false);
        }
    }
}
