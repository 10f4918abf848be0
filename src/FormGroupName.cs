/*
 * Collects and checks a group name in one of four modes chosen by classSet, which must be called
 * first because every switch keys on classGroup. The button click and the Enter key both run
 * setGroupName. It rejects names with forbidden characters, names already in the vul_group or
 * mail_group table, and blank names. It then hands the name to other forms reached through
 * mainForm, or saves a renamed group through its data object. The form is hidden rather than
 * closed so one instance is reused, and the text box is cleared whenever the form is left.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace mjcheck4
{
    public partial class FormGroupName : Form
    {
        /// <summary>
        /// Owner used to reach the other forms and the data object; it also supplies the size
        /// adjustment and the start position.
        /// </summary>
        private MainForm mainForm;
        /// <summary>
        /// Mode string from classSet; only "New", "Change", "New_Mail" and "Change_Mail" match a
        /// case in any switch.
        /// </summary>
        string classGroup;

        /// <summary>
        /// Existing group name, read as the old name when a rename is saved in the "Change" and
        /// "Change_Mail" modes; nothing in this class assigns it, so it must be set from outside
        /// before a change is submitted.
        /// </summary>
        public string selectGroupName { get; set; } = string.Empty;
        public FormGroupName(MainForm mainForm)
        {
            InitializeComponent();
            this.mainForm = mainForm;
            (this.Height, this.Width) = mainForm.AdjustFormSize(this.Height, this.Width);
            // Manual start position is required for the Location below to take effect; the form
            // opens at the owner's top-left corner.
            this.StartPosition = FormStartPosition.Manual;
            this.Location = new System.Drawing.Point(mainForm.Location.X, mainForm.Location.Y);
            //RichTextBox設定
            richTextBoxGroupName.Font = new System.Drawing.Font("Meiryo UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            richTextBoxGroupName.LanguageOption = RichTextBoxLanguageOptions.UIFonts;
        }
        public void classSet(string classGroup)
        {
            this.classGroup = classGroup;
            // Only the button caption and the title change; an unknown mode leaves the designer
            // text as it is.
            switch (this.classGroup)
            {
                case ("New"):
                    this.colorButtonNewSet.Text = "新規追加";
                    this.Text = "グループ名入力";
                    break;
                case ("Change"):
                    this.colorButtonNewSet.Text = "変更";
                    this.Text = "グループ名変更";
                    break;
                case ("New_Mail"):
                    this.colorButtonNewSet.Text = "新規追加";
                    this.Text = "メールグループ名入力";
                    break;
                case ("Change_Mail"):
                    this.colorButtonNewSet.Text = "変更";
                    this.Text = "メールグループ名変更";
                    break;
            }
        }
        public void focusSet()
        {
            this.richTextBoxGroupName.Focus();
        }
        public void nameSet(string groupName)
        {
            this.richTextBoxGroupName.Text = groupName;
        }

        private void colorButtonGroupName_Click(object sender, EventArgs e)
        {
            setGroupName();
        }
        /// <summary>
        /// Checks run in a fixed order, and each failure shows a message and returns, leaving the
        /// typed text in place: forbidden characters, then a duplicate name, then a blank name. For
        /// example, "a&lt;b" stops at the first check, while "   " passes the first two unless a
        /// group with exactly that name exists, and then stops at the blank check.
        /// </summary>
        private void setGroupName()
        {
            // Any one of the five characters ' " < > | rejects the name.
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("['\"<>|]");
            if (regex.IsMatch(richTextBoxGroupName.Text))
            {
                // The message text is the same for both families and only the caption code
                // differs; with a mode outside the four cases no message appears, but the method
                // still returns.
                switch (this.classGroup)
                {
                    case ("New"):
                    case ("Change"):
                        MessageBox.Show("不適切な文字列がグループ名に含まれています。\n" +
                                "グループ名の設定に使用できる文字列は「'\"<>|」以外です。", "E008_I001",
                                MessageBoxButtons.OK);
                        break;
                    case ("New_Mail"):
                    case ("Change_Mail"):
                        MessageBox.Show("不適切な文字列がグループ名に含まれています。\n" +
                                "グループ名の設定に使用できる文字列は「'\"<>|」以外です。", "E026_I001",
                                MessageBoxButtons.OK);
                        break;
                }
                return;
            }
            string dupMeg = "";
            switch (this.classGroup)
            {
                case ("New"):
                    // Comparison is exact and case-sensitive against the group_name column, so
                    // "Web" and "web" count as different names.
                    if (mainForm.getClassData().getTable("vul_group").Item3.AsEnumerable().Any(i => i["group_name"].ToString() == richTextBoxGroupName.Text))
                    {
                        dupMeg = richTextBoxGroupName.Text + "は存在しています。" + "\n" + "別のグループ名を設定してください。";
                        MessageBox.Show(dupMeg, "E008_I004", MessageBoxButtons.OK);
                        return;
                    }
                    break;
                // Any existing row with the typed name fails here, including the group's own
                // current name, so submitting the name unchanged is rejected with the same-name
                // message.
                case ("Change"):
                    if (mainForm.getClassData().getTable("vul_group").Item3.AsEnumerable().Any(i => i["group_name"].ToString() == richTextBoxGroupName.Text))
                    {
                        dupMeg = "同じグループ名を設定しようとしています。" + "\n" + "別のグループ名を設定してください。";
                        MessageBox.Show(dupMeg, "E008_I004", MessageBoxButtons.OK);
                        return;
                    }
                    break;
                case ("New_Mail"):
                    if (mainForm.getClassData().getTable("mail_group").Item3.AsEnumerable().Any(i => i["mail_group_name"].ToString() == richTextBoxGroupName.Text))
                    {
                        dupMeg = richTextBoxGroupName.Text + "は存在しています。" + "\n" + "別のグループ名を設定してください。";
                        MessageBox.Show(dupMeg, "E026_I004", MessageBoxButtons.OK);
                        return;
                    }
                    break;
                case ("Change_Mail"):
                    if (mainForm.getClassData().getTable("mail_group").Item3.AsEnumerable().Any(i => i["mail_group_name"].ToString() == richTextBoxGroupName.Text))
                    {
                        dupMeg = "同じグループ名を設定しようとしています。" + "\n" + "別のグループ名を設定してください。";
                        MessageBox.Show(dupMeg, "E026_I004", MessageBoxButtons.OK);
                        return;
                    }
                    break;
            }
            if (string.IsNullOrWhiteSpace(richTextBoxGroupName.Text))
            {
                switch (this.classGroup)
                {
                    case ("New"):
                    case ("Change"):
                        MessageBox.Show("グループ名は空白以外を設定してください。", "E008_I001", MessageBoxButtons.OK);
                        break;
                    case ("New_Mail"):
                    case ("Change_Mail"):
                        MessageBox.Show("グループ名は空白以外を設定してください。", "E026_I001", MessageBoxButtons.OK);
                        break;
                }
                return;
            }

            switch (this.classGroup)
            {
                // A new group is not stored here; it gets a fresh GUID, and the name is handed to
                // the form from getFormAddVulMain, which is shown in place of the add menu.
                case ("New"):
                    mainForm.getFormAddMenu().Hide();
                    string newID = Guid.NewGuid().ToString();
                    mainForm.getFormAddVulMain().UUID = newID;
                    mainForm.getFormAddVulMain().groupSet(richTextBoxGroupName.Text);
                    mainForm.getFormAddVulMain().labelGroupName.Text = richTextBoxGroupName.Text;
                    mainForm.getFormAddVulMain().Show();
                    this.Hide();
                    break;
                case ("Change"):
                    // The add menu's grid is renamed before the data object is updated, with
                    // selectGroupName as the old name; a non-zero result code shows the error and
                    // calls applicationExit.
                    mainForm.getFormAddMenu().dataGridViewMenuGroupNameChange(this.selectGroupName, richTextBoxGroupName.Text);
                    (int resultCode, string errorMeg) = mainForm.getClassData().setVulGroupName(this.selectGroupName, richTextBoxGroupName.Text.Replace("'", "''"));
                    if (!resultCode.Equals(0))
                    {
                        MessageBox.Show(errorMeg, "E006_L001", MessageBoxButtons.OK);
                        mainForm.applicationExit();
                    }
                    mainForm.getFormAddMenu().Show();
                    this.Hide();
                    break;
                // ShowDialog blocks until the mail group form closes, and the IsDisposed check
                // keeps Hide from being called on this form if it was disposed in the meantime.
                case ("New_Mail"):
                    mainForm.getFormConfig().Hide();
                    mainForm.getFormMailGroup().mailAddressSet(richTextBoxGroupName.Text);
                    mainForm.getFormMailGroup().ShowDialog();
                    if (this.IsDisposed)
                    {
                        break;
                    }
                    this.Hide();
                    break;
                case ("Change_Mail"):
                    (int r, string e) = mainForm.getClassData().setMailGroupName(this.selectGroupName, richTextBoxGroupName.Text.Replace("'", "''"));
                    if (!r.Equals(0))
                    {
                        MessageBox.Show(e, "E026_L001", MessageBoxButtons.OK);
                        mainForm.applicationExit();
                    }
                    mainForm.getFormConfig().Show();
                    mainForm.getFormConfig().mailGroupInfoDBGet();
                    mainForm.UpdateScreen("メールグループ名変更中です．．．");
                    this.Hide();
                    break;
            }
            // Clears the box so the reused form starts empty next time; failed checks return
            // before this point and keep the text for correction.
            this.richTextBoxGroupName.Text = String.Empty;
        }

        /// <summary>
        /// Back hides this form and returns to the add menu or the config form, according to the
        /// mode.
        /// </summary>
        private void colorButtonEndGroupName_Click(object sender, EventArgs e)
        {
            this.Hide();
            switch (this.classGroup)
            {
                case ("New"):
                case ("Change"):
                    mainForm.getFormAddMenu().Show();
                    break;
                case ("New_Mail"):
                case ("Change_Mail"):
                    mainForm.getFormConfig().Show();
                    break;
            }
            this.richTextBoxGroupName.Text = String.Empty;
        }

        /// <summary>
        /// Only a user close is intercepted: it is cancelled and turned into a hide so the instance
        /// survives, while other close reasons let the form close. In the mail modes no other form
        /// is shown here.
        /// </summary>
        private void FormGroupName_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason.Equals(CloseReason.UserClosing))
            {
                this.Hide();
                switch (this.classGroup)
                {
                    case ("New"):
                    case ("Change"):
                        mainForm.getFormAddMenu().Show();
                        break;
                    case ("New_Mail"):
                    case ("Change_Mail"):
                        break;
                }
                this.richTextBoxGroupName.Text = String.Empty;
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Enter submits exactly as the button does.
        /// </summary>
        private void richTextBoxGroupName_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                setGroupName();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Shown fires only on the first display of the form; focusSet provides the same focus move
        /// on demand.
        /// </summary>
        private void FormGroupName_Shown(object sender, EventArgs e)
        {
            this.richTextBoxGroupName.Focus();
        }
    }
}
