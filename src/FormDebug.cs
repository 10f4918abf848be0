/*
 * Runs whatever SQL the user types through the main form's data object when Execute is pressed,
 * and shows the returned text in a read-only, non-wrapping result box. The constructor sizes and
 * centres the window through the main form, so a valid MainForm must be passed in. A failure is
 * shown in a message box and leaves the previous result on screen.
 */
using System;
using System.Windows.Forms;

namespace mjcheck4
{
    /// <summary>
    /// 取得データ確認画面/Data check: runs the SQL typed in on JVNinfo.db and shows its rows.
    /// </summary>
    public class FormDebug : Form
    {
        private MainForm mainForm;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        public System.Windows.Forms.TextBox textBoxSQL;
        public System.Windows.Forms.TextBox textBoxResult;
        private ColorButton colorButtonExecute;
        private ColorButton colorButtonBack;

        public FormDebug(MainForm mainForm)
        {
            InitializeComponent();
            this.mainForm = mainForm;

            //画面サイズ調整
            (this.Height, this.Width) = mainForm.AdjustFormSize(this.Height, this.Width);

            //画面位置調整
            StartPosition = FormStartPosition.Manual;
            Location = mainForm.GetScreenCenterPosition(this.Height, this.Width);
        }

        //実行ボタン押下時処理
        private void colorButtonExecute_Click(object sender, EventArgs e)
        {
            try
            {
                // A multiline TextBox only breaks lines at CRLF, so each LF in the returned text
                // is widened to CRLF; for example "a\nb" then shows as two lines.
                textBoxResult.Text = mainForm.getClassData().ExecuteList(textBoxSQL.Text).Replace("\n", "\r\n");
            }
            catch (Exception ex)
            {
                // Any exception, a bad SQL statement included, is reported by its message only,
                // and textBoxResult keeps its earlier content.
                MessageBox.Show(ex.Message, "E011_I001", MessageBoxButtons.OK);
            }
        }

        //閉じるボタン押下時処理
        private void colorButtonBack_Click(object sender, EventArgs e)
        {
            Close();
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
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxSQL = new System.Windows.Forms.TextBox();
            this.textBoxResult = new System.Windows.Forms.TextBox();
            this.colorButtonExecute = new ColorButton();
            this.colorButtonBack = new ColorButton();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Meiryo UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label1.Location = new System.Drawing.Point(10, 12);
            this.label1.Name = "label1";
            this.label1.Text = "■SQL";
            // 
            // textBoxSQL
            // 
            this.textBoxSQL.Font = new System.Drawing.Font("Meiryo UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.textBoxSQL.Location = new System.Drawing.Point(14, 40);
            this.textBoxSQL.Multiline = true;
            this.textBoxSQL.Name = "textBoxSQL";
            this.textBoxSQL.Size = new System.Drawing.Size(640, 60);
            this.textBoxSQL.TabIndex = 0;
            this.textBoxSQL.Text = "select * from vul_group";
            // 
            // colorButtonExecute
            // 
            this.colorButtonExecute.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.colorButtonExecute.Cursor = System.Windows.Forms.Cursors.Hand;
            this.colorButtonExecute.Font = new System.Drawing.Font("Meiryo UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.colorButtonExecute.Location = new System.Drawing.Point(664, 40);
            this.colorButtonExecute.Name = "colorButtonExecute";
            this.colorButtonExecute.Size = new System.Drawing.Size(94, 45);
            this.colorButtonExecute.TabIndex = 1;
            this.colorButtonExecute.Text = "実行";
            this.colorButtonExecute.UseVisualStyleBackColor = false;
            this.colorButtonExecute.Click += new System.EventHandler(this.colorButtonExecute_Click);
            // 
            // textBoxResult
            // 
            this.textBoxResult.Font = new System.Drawing.Font("Meiryo UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.textBoxResult.Location = new System.Drawing.Point(14, 110);
            this.textBoxResult.Multiline = true;
            this.textBoxResult.Name = "textBoxResult";
            this.textBoxResult.ReadOnly = true;
            this.textBoxResult.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBoxResult.Size = new System.Drawing.Size(744, 330);
            this.textBoxResult.TabIndex = 2;
            this.textBoxResult.WordWrap = false;
            // 
            // colorButtonBack
            // 
            this.colorButtonBack.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(192)))));
            this.colorButtonBack.Cursor = System.Windows.Forms.Cursors.Hand;
            this.colorButtonBack.Font = new System.Drawing.Font("Meiryo UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.colorButtonBack.Location = new System.Drawing.Point(664, 450);
            this.colorButtonBack.Name = "colorButtonBack";
            this.colorButtonBack.Size = new System.Drawing.Size(94, 36);
            this.colorButtonBack.TabIndex = 3;
            this.colorButtonBack.Text = "閉じる";
            this.colorButtonBack.UseVisualStyleBackColor = false;
            this.colorButtonBack.Click += new System.EventHandler(this.colorButtonBack_Click);
            // 
            // FormDebug
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(772, 498);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBoxSQL);
            this.Controls.Add(this.colorButtonExecute);
            this.Controls.Add(this.textBoxResult);
            this.Controls.Add(this.colorButtonBack);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "FormDebug";
            this.Text = "取得データ確認";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
