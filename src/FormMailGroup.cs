/*
 * Lets the user edit the list of mail addresses that belong to one mail group and save it through
 * the main form's data object. mailAddressSet must run first: it records the group name, loads the
 * stored addresses into a table and shows them one per line. On save, mailSet splits the text box
 * into lines and stops at the first non-blank line that fails the address checks. Otherwise it
 * drops duplicates and blank lines and writes the rest under the recorded group name. Both save
 * and back hide this form and show the config form, and a failed data call shows its message and
 * asks the main form to exit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.Net.Mail;
using System.Text.RegularExpressions;

namespace mjcheck4
{
    /// <summary>
    /// メールグループ登録画面
    /// </summary>
    public class FormMailGroup : Form
    {
        private MainForm mainForm;
        /// <summary>
        /// Set by mailAddressSet and used as the key when saving, so a save only targets the group
        /// that was last loaded.
        /// </summary>
        string groupName;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.RichTextBox richTextBoxMail;
        private ColorButton colorButtonBack;
        private ColorButton colorButtonSet;
        private System.Windows.Forms.Label label1;
        public System.Windows.Forms.Label labelGroupNameMail;
        private System.Windows.Forms.Label labelSample;
        private System.Windows.Forms.Label label2;
        DataTable dtMail = new DataTable();

        public FormMailGroup(MainForm mainForm)
        {
            InitializeComponent();
            this.mainForm = mainForm;

            //画面サイズ調整
            (int newFormHeight, int newFormWidth) = mainForm.AdjustFormSize(this.Height, this.Width);
            this.Height = newFormHeight;
            this.Width = newFormWidth;

            //画面位置調整
            StartPosition = FormStartPosition.Manual;
            // StartPosition must be Manual before Location is set, otherwise Windows Forms chooses
            // the position itself; the form opens aligned with the main form's top-left corner.
            Location = new Point(mainForm.Location.X, mainForm.Location.Y);

            //UIフォントの使用
            this.richTextBoxMail.Font = new Font("Meiryo UI", 9, FontStyle.Regular);
            this.richTextBoxMail.LanguageOption = RichTextBoxLanguageOptions.UIFonts;
        }

        /// <summary>
        /// 対象メールグループ名から内容を取得画面に表示する
        /// </summary>
        /// <param name="groupName">対象のメールグループ名</param>
        public void mailAddressSet(string groupName)
        {
            // Clearing first means a failed lookup leaves no rows from the previous group in the
            // table that is joined below.
            dtMail.Clear();
            this.groupName = groupName;
            this.labelGroupNameMail.Text = groupName;
            this.richTextBoxMail.Text = string.Empty;

            var (returnValue, returnMsg, returnDataTable) = mainForm.getClassData().getMailAddress(groupName);
            if (returnValue.Equals(0))
            {
                // Copy duplicates both schema and rows, so later changes to the returned table do
                // not reach dtMail.
                this.dtMail = returnDataTable.Copy();
            }
            else
            {
                MessageBox.Show(returnMsg, "E026_L001", MessageBoxButtons.OK);
                mainForm.applicationExit();
            }
            this.richTextBoxMail.Text = string.Join("\r\n", dtMail.AsEnumerable().Select(r => r["mail_address"].ToString()).ToList());
        }

        /// <summary>
        /// 「戻る」ボタンクリック
        /// メールグループ設定画面を非表示にして、設定画面に切り替える
        /// </summary>
        /// <param name="sender">送信元となるオブジェクト</param>
        /// <param name="e">イベント情報</param>
        private void colorButtonBackMail_Click(object sender, EventArgs e)
        {
            Hide();
            mainForm.getFormConfig().Show();
        }

        /// <summary>
        /// 「保存」ボタンクリック
        /// メールグループの保存を行い、設定画面に切り替える
        /// </summary>
        /// <param name="sender">送信元となるオブジェクト</param>
        /// <param name="e">イベント情報</param>
        private void colorButtonSaveMail_Click(object sender, EventArgs e)
        {
            mailSet(sender, e);
        }

        /// <summary>
        /// フォーム表示時のフォーカス設定(メールアドレス入力テキストボックス)
        /// </summary>
        /// <param name="sender">送信元となるオブジェクト</param>
        /// <param name="e">イベント情報</param>
        private void FormMailGroup_Shown(object sender, EventArgs e)
        {
            richTextBoxMail.Focus();
        }

        /// <summary>
        /// Mono re-enables the forms a modal dialog disabled only when the dialog closes. This
        /// dialog is ended by hiding it, so hiding counts as closing.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (!Visible && Modal)
            {
                OnFormClosed(new FormClosedEventArgs(CloseReason.None));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// メールアドレスから一覧を再取得
        /// </summary>
        /// <remarks>
        /// 入力からメールアドレスを取得し、下記チェックを行う
        /// ①メールアドレス形式かのチェック
        /// ②禁止文字チェック
        /// ・重複を削除
        /// ・空白行を削除
        /// </remarks>
        /// <param name="sender">送信元となるオブジェクト</param>
        /// <param name="e">イベント情報</param>
        private void mailSet(object sender, EventArgs e)
        {
            Regex regex = new Regex("['\"<>|]", RegexOptions.None);

            //入力された文字列をメールアドレスごとにわける
            string[] addressInput = this.richTextBoxMail.Text.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);

            // Input made only of blank lines or spaces holds no address either.
            if (string.IsNullOrWhiteSpace(richTextBoxMail.Text))
            {
                //1つもメールアドレスが入力されていない場合エラー
                MessageBox.Show("最低でも一つ以上のメールアドレスを記載してください。", "E026_I002", MessageBoxButtons.OK);
                return;
            }
            else
            {
                foreach (string item in addressInput)
                {
                    if (!IsValidMailAddress(item) || regex.IsMatch(item))
                    {
                        // Blank or whitespace-only lines are tolerated here; only a non-blank bad
                        // line stops the save, and only the first such line is reported.
                        if (!string.IsNullOrWhiteSpace(item))
                        {
                            MessageBox.Show($"{item}\r\nは有効なメールアドレスではありません。", "E026_I002", MessageBoxButtons.OK);
                            return;
                        }
                    }
                }
            }

            try
            {
                //重複削除
                addressInput = addressInput.Distinct().ToArray();

                List<string> list = new List<string>();
                list.AddRange(addressInput);

                //空白行削除
                list.RemoveAll(s => string.IsNullOrWhiteSpace(s));

                //List→配列
                string[] mailAdresses = list.ToArray();

                // Saves the cleaned list under the group name recorded by mailAddressSet; a
                // non-zero return is treated as fatal.
                var (returnValue, returnMsg) = mainForm.getClassData().setMailGroup(groupName, mailAdresses);
                if (!returnValue.Equals(0))
                {
                    MessageBox.Show(returnMsg, "E026_L001", MessageBoxButtons.OK);
                    mainForm.applicationExit();
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "E026_L001", MessageBoxButtons.OK);
                mainForm.applicationExit();
            }

            Hide();
            // Reloads the group list into the config form before it is shown, so that form
            // reflects what was just saved.
            mainForm.getFormConfig().mailGroupInfoDBGet();
            mainForm.UpdateScreen("メールグループ保存中です．．．");
            mainForm.getFormConfig().Show();

            return;
        }

        /// <summary>
        /// メールアドレスのチェック
        /// </summary>
        /// <param name="address">メールアドレス</param>
        /// <returns>true：メールアドレス形式である、false：メールアドレス形式ではない</returns>
        public static bool IsValidMailAddress(string address)
        {
            // Null and empty are refused here because the MailAddress constructor throws
            // ArgumentNullException or ArgumentException for them, and the FormatException handler
            // below would not catch those.
            if (string.IsNullOrEmpty(address)) return false;

            try
            {
                new MailAddress(address);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMailGroup));
            this.richTextBoxMail = new System.Windows.Forms.RichTextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.labelGroupNameMail = new System.Windows.Forms.Label();
            this.labelSample = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.colorButtonSet = new ColorButton();
            this.colorButtonBack = new ColorButton();
            this.SuspendLayout();
            // 
            // richTextBoxMail
            // 
            this.richTextBoxMail.Font = new System.Drawing.Font("Meiryo UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.richTextBoxMail.Location = new System.Drawing.Point(16, 66);
            this.richTextBoxMail.Name = "richTextBoxMail";
            this.richTextBoxMail.Size = new System.Drawing.Size(326, 142);
            this.richTextBoxMail.TabIndex = 61;
            this.richTextBoxMail.Text = "user1@mail-one.example\nuser2@mail-two.example\nuser3@mail-three.example\nuser4@mail-four.example";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Meiryo UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label1.Location = new System.Drawing.Point(6, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(112, 20);
            this.label1.TabIndex = 101;
            this.label1.Text = "■グループ名：";
            // 
            // labelGroupNameMail
            // 
            this.labelGroupNameMail.AutoSize = true;
            this.labelGroupNameMail.Font = new System.Drawing.Font("Meiryo UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.labelGroupNameMail.Location = new System.Drawing.Point(117, 15);
            this.labelGroupNameMail.Name = "labelGroupNameMail";
            this.labelGroupNameMail.Size = new System.Drawing.Size(72, 20);
            this.labelGroupNameMail.TabIndex = 102;
            this.labelGroupNameMail.Text = "groupA";
            // 
            // labelSample
            // 
            this.labelSample.AutoSize = true;
            this.labelSample.BackColor = System.Drawing.SystemColors.Control;
            this.labelSample.Font = new System.Drawing.Font("Meiryo UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.labelSample.ForeColor = System.Drawing.Color.Black;
            this.labelSample.Location = new System.Drawing.Point(20, 43);
            this.labelSample.Name = "labelSample";
            this.labelSample.Size = new System.Drawing.Size(318, 15);
            this.labelSample.TabIndex = 103;
            this.labelSample.Text = "グループに登録するメールアドレスを改行区切りで記載してください。";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.BackColor = System.Drawing.SystemColors.Control;
            this.label2.Font = new System.Drawing.Font("Meiryo UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label2.ForeColor = System.Drawing.Color.Black;
            this.label2.Location = new System.Drawing.Point(20, 221);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(96, 60);
            this.label2.TabIndex = 104;
            this.label2.Text = "記載例\r\nuser-a@sample-a.example\r\nuser-b@sample-b.example\r\nuser-c@sample-c.example";
            // 
            // colorButtonSet
            // 
            this.colorButtonSet.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.colorButtonSet.Cursor = System.Windows.Forms.Cursors.Hand;
            this.colorButtonSet.Font = new System.Drawing.Font("Meiryo UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.colorButtonSet.Location = new System.Drawing.Point(223, 214);
            this.colorButtonSet.Name = "colorButtonSet";
            this.colorButtonSet.Size = new System.Drawing.Size(117, 45);
            this.colorButtonSet.TabIndex = 99;
            this.colorButtonSet.Text = "グループの保存";
            this.colorButtonSet.UseVisualStyleBackColor = false;
            this.colorButtonSet.Click += new System.EventHandler(this.colorButtonSaveMail_Click);
            // 
            // colorButtonBack
            // 
            this.colorButtonBack.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(192)))));
            this.colorButtonBack.Cursor = System.Windows.Forms.Cursors.Hand;
            this.colorButtonBack.Font = new System.Drawing.Font("Meiryo UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.colorButtonBack.Location = new System.Drawing.Point(246, 265);
            this.colorButtonBack.Name = "colorButtonBack";
            this.colorButtonBack.Size = new System.Drawing.Size(94, 36);
            this.colorButtonBack.TabIndex = 100;
            this.colorButtonBack.Text = "戻る";
            this.colorButtonBack.UseVisualStyleBackColor = false;
            this.colorButtonBack.Click += new System.EventHandler(this.colorButtonBackMail_Click);
            // 
            // FormMailGroup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(364, 311);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.colorButtonSet);
            this.Controls.Add(this.colorButtonBack);
            this.Controls.Add(this.labelGroupNameMail);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.labelSample);
            this.Controls.Add(this.richTextBoxMail);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "FormMailGroup";
            this.Text = "メールグループ設定";
            this.Shown += new System.EventHandler(FormMailGroup_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
