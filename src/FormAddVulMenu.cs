/*
 * Lists the group names of vul_group in a single-column, read-only grid. It routes the selected
 * group to the name form for a new group or a rename, or to the group product form for editing. It
 * can also delete the group after a Yes/No confirmation. The list is loaded in the constructor and
 * reloaded after each delete, and a failed load or delete shows the error and exits the
 * application. Renames update this grid and the main form's grid together through
 * dataGridViewMenuGroupNameChange. Back and the close box hide the form and show the main form
 * again.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace mjcheck4
{
    /// <summary>
    /// グループ設定メニュー画面/Group menu: lists the groups of vul_group and opens new, edit,
    /// rename and delete for them.
    /// </summary>
    public class FormAddVulMenu : Form
    {
        private MainForm mainForm;
        private string classMenu;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        public System.Windows.Forms.DataGridView dataGridViewMenu;
        private ColorButton colorButtonNew;
        private ColorButton colorButtonEdit;
        private ColorButton colorButtonChange;
        private ColorButton colorButtonDelete;
        private ColorButton colorButtonBack;

        public FormAddVulMenu(MainForm mainForm)
        {
            InitializeComponent();
            this.mainForm = mainForm;

            //画面サイズ調整
            (this.Height, this.Width) = mainForm.AdjustFormSize(this.Height, this.Width);

            //画面位置調整
            StartPosition = FormStartPosition.Manual;
            // Centring uses the adjusted size, so the size is set first.
            Location = mainForm.GetScreenCenterPosition(this.Height, this.Width);

            // 起動時のグループ一覧
            groupinfoDBGet();
        }

        /// <summary>
        /// メインフォームから渡された画面種別を保持する
        /// </summary>
        public void classSet(string classMenu)
        {
            this.classMenu = classMenu;
        }

        /// <summary>
        /// vul_groupテーブルからグループ一覧を取得して表示する
        /// </summary>
        public void groupinfoDBGet()
        {
            dataGridViewMenu.Rows.Clear();
            var vg = mainForm.getClassData().getTable("vul_group");
            // A nonzero result shows the message and requests exit; the return keeps the grid from
            // being filled from that table.
            if (!vg.result.Equals(0))
            {
                MessageBox.Show(vg.message, "E003_L001", MessageBoxButtons.OK);
                mainForm.applicationExit();
                return;
            }
            foreach (DataRow row in vg.table.Rows)
            {
                dataGridViewMenu.Rows.Add(row["group_name"].ToString());
            }
            // Leaves no row highlighted after the refill.
            dataGridViewMenu.ClearSelection();
        }

        /// <summary>
        /// グループ名変更時に一覧とメイン画面のグループ名を変更する
        /// </summary>
        public void dataGridViewMenuGroupNameChange(string oldname, string newname)
        {
            foreach (DataGridViewRow row in dataGridViewMenu.Rows)
            {
                // Names are compared as exact strings, and only the first match is renamed.
                if (row.Cells[0].Value.ToString() == oldname)
                {
                    row.Cells[0].Value = newname;
                    break;
                }
            }
            // The main form is told of the rename even when no row here matched.
            mainForm.dataGridViewVulGroupNameChange(oldname, newname);
        }

        // 選択中のグループ名（未選択の場合はnull）
        private string selectedGroupName()
        {
            // No current row, or an empty name cell, yields null, and each button handler then
            // returns without action.
            return dataGridViewMenu.CurrentRow?.Cells[0].Value?.ToString();
        }

        //新規作成ボタン押下時処理
        private void colorButtonNew_Click(object sender, EventArgs e)
        {
            mainForm.getFormGroupName().classSet("New");
            Hide();
            mainForm.getFormGroupName().Show();
            // Focus can go only to a visible control, so focusSet follows Show.
            mainForm.getFormGroupName().focusSet();
        }

        //編集ボタン押下時処理
        private void colorButtonEdit_Click(object sender, EventArgs e)
        {
            string groupName = selectedGroupName();
            if (groupName == null)
            {
                return;
            }
            // The row is looked up by name so its UUID can be handed to the product form.
            DataRow group = mainForm.getClassData().getTable("vul_group").table.AsEnumerable().First(r => r["group_name"].ToString() == groupName);
            mainForm.getFormAddVulMain().UUID = group["uuid"].ToString();
            mainForm.getFormAddVulMain().labelGroupName.Text = groupName;
            // UUID and the label are set first, because groupSet fills the grid and date for this
            // name and saving later reads both.
            mainForm.getFormAddVulMain().groupSet(groupName);
            Hide();
            mainForm.getFormAddVulMain().Show();
        }

        //名前変更ボタン押下時処理
        private void colorButtonChange_Click(object sender, EventArgs e)
        {
            string groupName = selectedGroupName();
            if (groupName == null)
            {
                return;
            }
            mainForm.getFormGroupName().classSet("Change");
            mainForm.getFormGroupName().selectGroupName = groupName;
            // The form receives the current name both as selectGroupName and through nameSet
            // before it is shown.
            mainForm.getFormGroupName().nameSet(groupName);
            Hide();
            mainForm.getFormGroupName().Show();
            mainForm.getFormGroupName().focusSet();
        }

        //削除ボタン押下時処理
        private void colorButtonDelete_Click(object sender, EventArgs e)
        {
            string groupName = selectedGroupName();
            if (groupName == null)
            {
                return;
            }
            // Any answer but Yes leaves the group untouched.
            if (MessageBox.Show(groupName + "を削除しますか？", "確認", MessageBoxButtons.YesNo) != DialogResult.Yes)
            {
                return;
            }
            (int resultCode, string errorMeg) = mainForm.getClassData().deleteVulGroup(groupName);
            if (!resultCode.Equals(0))
            {
                MessageBox.Show(errorMeg, "E003_L002", MessageBoxButtons.OK);
                mainForm.applicationExit();
                return;
            }
            // The main form's grid drops the group before this list is rebuilt from vul_group.
            mainForm.dataGridViewVulChDelete(groupName);
            groupinfoDBGet();
        }

        //戻るボタン押下時処理
        private void colorButtonBack_Click(object sender, EventArgs e)
        {
            Hide();
            mainForm.Show();
        }

        //画面×ボタン押下時処理
        private void FormAddVulMenu_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A user close is cancelled and turned into a return to the main form, so the instance
            // is reused.
            if (e.CloseReason.Equals(CloseReason.UserClosing))
            {
                Hide();
                mainForm.Show();
                e.Cancel = true;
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
        /// MultiSelect off and full-row selection keep one current row, and the single column is
        /// the Cells[0] that selectedGroupName reads.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.dataGridViewMenu = new System.Windows.Forms.DataGridView();
            this.colorButtonNew = new ColorButton();
            this.colorButtonEdit = new ColorButton();
            this.colorButtonChange = new ColorButton();
            this.colorButtonDelete = new ColorButton();
            this.colorButtonBack = new ColorButton();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewMenu)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Meiryo UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label1.Location = new System.Drawing.Point(10, 12);
            this.label1.Name = "label1";
            this.label1.Text = "■グループ一覧";
            // 
            // dataGridViewMenu
            // 
            this.dataGridViewMenu.AllowUserToAddRows = false;
            this.dataGridViewMenu.AllowUserToDeleteRows = false;
            this.dataGridViewMenu.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridViewMenu.BackgroundColor = System.Drawing.Color.White;
            this.dataGridViewMenu.ColumnCount = 1;
            this.dataGridViewMenu.Columns[0].HeaderText = "グループ名";
            this.dataGridViewMenu.DefaultCellStyle.Font = new System.Drawing.Font("Meiryo UI", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.dataGridViewMenu.Location = new System.Drawing.Point(14, 40);
            this.dataGridViewMenu.MultiSelect = false;
            this.dataGridViewMenu.Name = "dataGridViewMenu";
            this.dataGridViewMenu.ReadOnly = true;
            this.dataGridViewMenu.RowHeadersVisible = false;
            this.dataGridViewMenu.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewMenu.Size = new System.Drawing.Size(330, 300);
            this.dataGridViewMenu.TabIndex = 0;
            // 
            // colorButtonNew
            // 
            this.colorButtonNew.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.colorButtonNew.Cursor = System.Windows.Forms.Cursors.Hand;
            this.colorButtonNew.Font = new System.Drawing.Font("Meiryo UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.colorButtonNew.Location = new System.Drawing.Point(360, 40);
            this.colorButtonNew.Name = "colorButtonNew";
            this.colorButtonNew.Size = new System.Drawing.Size(117, 45);
            this.colorButtonNew.TabIndex = 1;
            this.colorButtonNew.Text = "新規作成";
            this.colorButtonNew.UseVisualStyleBackColor = false;
            this.colorButtonNew.Click += new System.EventHandler(this.colorButtonNew_Click);
            // 
            // colorButtonEdit
            // 
            this.colorButtonEdit.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.colorButtonEdit.Cursor = System.Windows.Forms.Cursors.Hand;
            this.colorButtonEdit.Font = new System.Drawing.Font("Meiryo UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.colorButtonEdit.Location = new System.Drawing.Point(360, 95);
            this.colorButtonEdit.Name = "colorButtonEdit";
            this.colorButtonEdit.Size = new System.Drawing.Size(117, 45);
            this.colorButtonEdit.TabIndex = 2;
            this.colorButtonEdit.Text = "編集";
            this.colorButtonEdit.UseVisualStyleBackColor = false;
            this.colorButtonEdit.Click += new System.EventHandler(this.colorButtonEdit_Click);
            // 
            // colorButtonChange
            // 
            this.colorButtonChange.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.colorButtonChange.Cursor = System.Windows.Forms.Cursors.Hand;
            this.colorButtonChange.Font = new System.Drawing.Font("Meiryo UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.colorButtonChange.Location = new System.Drawing.Point(360, 150);
            this.colorButtonChange.Name = "colorButtonChange";
            this.colorButtonChange.Size = new System.Drawing.Size(117, 45);
            this.colorButtonChange.TabIndex = 3;
            this.colorButtonChange.Text = "名前変更";
            this.colorButtonChange.UseVisualStyleBackColor = false;
            this.colorButtonChange.Click += new System.EventHandler(this.colorButtonChange_Click);
            // 
            // colorButtonDelete
            // 
            this.colorButtonDelete.BackColor = System.Drawing.Color.LightSalmon;
            this.colorButtonDelete.Cursor = System.Windows.Forms.Cursors.Hand;
            this.colorButtonDelete.Font = new System.Drawing.Font("Meiryo UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.colorButtonDelete.Location = new System.Drawing.Point(360, 205);
            this.colorButtonDelete.Name = "colorButtonDelete";
            this.colorButtonDelete.Size = new System.Drawing.Size(117, 45);
            this.colorButtonDelete.TabIndex = 4;
            this.colorButtonDelete.Text = "削除";
            this.colorButtonDelete.UseVisualStyleBackColor = false;
            this.colorButtonDelete.Click += new System.EventHandler(this.colorButtonDelete_Click);
            // 
            // colorButtonBack
            // 
            this.colorButtonBack.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(192)))));
            this.colorButtonBack.Cursor = System.Windows.Forms.Cursors.Hand;
            this.colorButtonBack.Font = new System.Drawing.Font("Meiryo UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.colorButtonBack.Location = new System.Drawing.Point(383, 304);
            this.colorButtonBack.Name = "colorButtonBack";
            this.colorButtonBack.Size = new System.Drawing.Size(94, 36);
            this.colorButtonBack.TabIndex = 5;
            this.colorButtonBack.Text = "戻る";
            this.colorButtonBack.UseVisualStyleBackColor = false;
            this.colorButtonBack.Click += new System.EventHandler(this.colorButtonBack_Click);
            // 
            // FormAddVulMenu
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(494, 356);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.dataGridViewMenu);
            this.Controls.Add(this.colorButtonNew);
            this.Controls.Add(this.colorButtonEdit);
            this.Controls.Add(this.colorButtonChange);
            this.Controls.Add(this.colorButtonDelete);
            this.Controls.Add(this.colorButtonBack);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "FormAddVulMenu";
            this.Text = "グループ設定";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormAddVulMenu_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewMenu)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
