/*
 * Shows one group's products in a grid with tick, vendor, product, CPE and JVN iPedia columns.
 * groupSet fills the grid from stored data, and productAddSBOM extends it from the search or SBOM
 * import screens. On the edit path the menu sets UUID and labelGroupName before calling groupSet,
 * and the label text is then the group key for lookups and saving. Saving needs at least one row;
 * it packs the group into a one-row copy of the vul_group schema and sends it with the listed CPEs
 * to GroupStoreRetrieve behind a waiting dialog. It then refreshes the main form and returns to
 * the menu.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace mjcheck4
{
    /// <summary>
    /// グループ製品登録画面/A group's products: lists them, adds products found by name or read
    /// from an SBOM, exports them as an SBOM, and saves the group with its vulnerabilities.
    /// </summary>
    public class FormAddVulMain : Form
    {
        private MainForm mainForm;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        /// <summary>
        /// Other forms write the group name here, and groupSave reads it back as the name to store.
        /// </summary>
        public System.Windows.Forms.Label labelGroupName;
        public System.Windows.Forms.DataGridView dataGridViewMain;
        private System.Windows.Forms.DateTimePicker dateTimePickerStart;
        private ColorButton colorButtonAddProduct;
        private ColorButton colorButtonAddSBOM;
        private ColorButton colorButtonOutputSBOM;
        private ColorButton colorButtonDelete;
        private ColorButton colorButtonSave;
        private ColorButton colorButtonBack;

        /// <summary>
        /// グループのUUID（SBOMのtagIdにも使用）
        /// </summary>
        public string UUID { get; set; } = string.Empty;

        public FormAddVulMain(MainForm mainForm)
        {
            InitializeComponent();
            this.mainForm = mainForm;

            //画面サイズ調整
            (this.Height, this.Width) = mainForm.AdjustFormSize(this.Height, this.Width);

            //画面位置調整
            StartPosition = FormStartPosition.Manual;
            Location = mainForm.GetScreenCenterPosition(this.Height, this.Width);
        }

        /// <summary>
        /// グループの製品を一覧に表示する。新規グループは空の一覧と本日の収集開始日になる。
        /// </summary>
        public void groupSet(string groupName)
        {
            dataGridViewMain.Rows.Clear();
            // The tuple carries a result code, a message and the product table; any nonzero code
            // shows the message and exits.
            var product = mainForm.getClassData().getProduct(groupName);
            if (!product.Item1.Equals(0))
            {
                MessageBox.Show(product.Item2, "E004_L001", MessageBoxButtons.OK);
                mainForm.applicationExit();
                return;
            }
            productRowsAdd(product.Item3);

            // 既存グループの収集開始日は変更しない
            DataRow group = storedGroup(groupName);
            dateTimePickerStart.Enabled = group == null;
            // An existing group shows its stored start date, or today if that value does not
            // parse; a new group starts at today and stays editable.
            dateTimePickerStart.Value = group != null && DateTime.TryParse(group["start_datetime"].ToString(), out DateTime start) ? start : DateTime.Today;
        }

        /// <summary>
        /// 一覧にないCPEを製品名・JVN iPedia登録有無とともに追加する
        /// </summary>
        public void productAddSBOM(DataTable cpeTable)
        {
            // Column 3 holds the CPE, the key that decides whether a product is already listed.
            List<string> listed = dataGridViewMain.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[3].Value.ToString()).ToList();
            // Duplicates and listed CPEs are dropped: for input a, a, b with b already listed,
            // only a is looked up.
            List<string> cpes = cpeTable.AsEnumerable().Select(r => r["cpe"].ToString()).Distinct().Where(c => !listed.Contains(c)).ToList();
            productRowsAdd(mainForm.getClassData().getCPEtoProduct(cpes).Item3);
        }

        // 製品（cpe, vendor_name, product_name, jvn_ipedia_registered）を一覧に追加する
        private void productRowsAdd(DataTable product)
        {
            foreach (DataRow row in product.Rows)
            {
                // Arguments must follow the grid's column order, with the tick box first and
                // unticked.
                dataGridViewMain.Rows.Add(false, row["vendor_name"], row["product_name"], row["cpe"], row["jvn_ipedia_registered"]);
            }
        }

        // 保存済みのグループ（新規グループはnull）
        private DataRow storedGroup(string groupName)
        {
            // Matches the exact name text; no match returns null, which callers treat as a new
            // group.
            return mainForm.getClassData().getTable("vul_group").table.AsEnumerable().FirstOrDefault(r => r["group_name"].ToString() == groupName);
        }

        /// <summary>
        /// グループと製品を保存し、JVN iPediaからグループの脆弱性を取得する
        /// </summary>
        private void groupSave()
        {
            if (dataGridViewMain.Rows.Count < 1)
            {
                MessageBox.Show("製品を1件以上登録してください。", "E004_I001", MessageBoxButtons.OK);
                return;
            }

            // Clone copies only the schema, so the table sent holds just this group's row, in
            // column order name, start date, UUID, then 1.
            DataTable vul_group = mainForm.getClassData().getTable("vul_group").table.Clone();
            DataRow group = storedGroup(labelGroupName.Text);
            // A stored group keeps its saved start date; a new one takes the picker's date with
            // the time part dropped.
            vul_group.Rows.Add(labelGroupName.Text, group != null ? group["start_datetime"] : dateTimePickerStart.Value.Date, UUID, 1);
            List<string> cpes = dataGridViewMain.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[3].Value.ToString()).ToList();

            (int code, string message, string errorMessageHead) rs = (0, "", "");
            // rs starts as success and is overwritten by the call's result inside the action.
            using (var frm = new FormWaiting(() => rs = mainForm.getFormRetrieve().GroupStoreRetrieve(vul_group, cpes), "グループ保存中です．．．"))
            {
                frm.ShowDialog();
            }
            if (!rs.code.Equals(0))
            {
                // Codes above 100 map to an L suffix and others to S: 102 gives "_L002", and 3
                // gives "_S003".
                string icon = rs.code > 100 ? "_L00" + (rs.code - 100) : "_S00" + rs.code;
                MessageBox.Show(rs.message, rs.errorMessageHead + icon, MessageBoxButtons.OK);
            }

            // This runs whether saving succeeded or not, so the main form is refreshed and the
            // menu shown either way.
            mainForm.updateInit();
            Hide();
            mainForm.getFormAddMenu().Show();
        }

        //製品追加ボタン押下時処理
        private void colorButtonAddProduct_Click(object sender, EventArgs e)
        {
            Hide();
            mainForm.getFormAddProduct().Show();
        }

        //SBOMインポートボタン押下時処理
        private void colorButtonAddSBOM_Click(object sender, EventArgs e)
        {
            mainForm.getFormAddSBOM().classSet("Vul");
            Hide();
            mainForm.getFormAddSBOM().Show();
        }

        //SBOMエクスポートボタン押下時処理
        private void colorButtonOutputSBOM_Click(object sender, EventArgs e)
        {
            Hide();
            mainForm.getFormOutputSBOM().Show();
        }

        //選択削除ボタン押下時処理
        private void colorButtonDelete_Click(object sender, EventArgs e)
        {
            dataGridViewMain.EndEdit();
            // ToList fixes the ticked rows first, because removing from Rows while enumerating it
            // would change the collection mid-loop.
            foreach (DataGridViewRow row in dataGridViewMain.Rows.Cast<DataGridViewRow>().Where(r => Convert.ToBoolean(r.Cells[0].Value)).ToList())
            {
                dataGridViewMain.Rows.Remove(row);
            }
        }

        //保存ボタン押下時処理
        private void colorButtonSave_Click(object sender, EventArgs e)
        {
            groupSave();
        }

        //戻るボタン押下時処理
        private void colorButtonBack_Click(object sender, EventArgs e)
        {
            Hide();
            mainForm.getFormAddMenu().Show();
        }

        //画面×ボタン押下時処理
        private void FormAddVulMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A user close is cancelled and becomes a return to the menu, keeping this instance
            // for reuse.
            if (e.CloseReason.Equals(CloseReason.UserClosing))
            {
                Hide();
                mainForm.getFormAddMenu().Show();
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
        /// Methods read cells by index, so this column order must match the values productRowsAdd
        /// writes.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.labelGroupName = new System.Windows.Forms.Label();
            this.dataGridViewMain = new System.Windows.Forms.DataGridView();
            this.dateTimePickerStart = new System.Windows.Forms.DateTimePicker();
            this.colorButtonAddProduct = new ColorButton();
            this.colorButtonAddSBOM = new ColorButton();
            this.colorButtonOutputSBOM = new ColorButton();
            this.colorButtonDelete = new ColorButton();
            this.colorButtonSave = new ColorButton();
            this.colorButtonBack = new ColorButton();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewMain)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Meiryo UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label1.Location = new System.Drawing.Point(10, 12);
            this.label1.Name = "label1";
            this.label1.Text = "■グループ名：";
            // 
            // labelGroupName
            // 
            this.labelGroupName.AutoSize = true;
            this.labelGroupName.Font = new System.Drawing.Font("Meiryo UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.labelGroupName.Location = new System.Drawing.Point(125, 12);
            this.labelGroupName.Name = "labelGroupName";
            this.labelGroupName.Text = "groupA";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Meiryo UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label2.Location = new System.Drawing.Point(430, 12);
            this.label2.Name = "label2";
            this.label2.Text = "■収集開始日：";
            // 
            // dateTimePickerStart
            // 
            this.dateTimePickerStart.Font = new System.Drawing.Font("Meiryo UI", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.dateTimePickerStart.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dateTimePickerStart.Location = new System.Drawing.Point(560, 9);
            this.dateTimePickerStart.Name = "dateTimePickerStart";
            this.dateTimePickerStart.Size = new System.Drawing.Size(150, 26);
            this.dateTimePickerStart.TabIndex = 0;
            // 
            // dataGridViewMain
            // 
            this.dataGridViewMain.AllowUserToAddRows = false;
            this.dataGridViewMain.AllowUserToDeleteRows = false;
            this.dataGridViewMain.BackgroundColor = System.Drawing.Color.White;
            this.dataGridViewMain.Columns.Add(new System.Windows.Forms.DataGridViewCheckBoxColumn() { HeaderText = "選択", Width = 50 });
            this.dataGridViewMain.Columns.Add(new System.Windows.Forms.DataGridViewTextBoxColumn() { HeaderText = "ベンダ名", Width = 160, ReadOnly = true });
            this.dataGridViewMain.Columns.Add(new System.Windows.Forms.DataGridViewTextBoxColumn() { HeaderText = "製品名", Width = 200, ReadOnly = true });
            this.dataGridViewMain.Columns.Add(new System.Windows.Forms.DataGridViewTextBoxColumn() { HeaderText = "CPE", Width = 250, ReadOnly = true });
            this.dataGridViewMain.Columns.Add(new System.Windows.Forms.DataGridViewTextBoxColumn() { HeaderText = "JVN iPedia", Width = 80, ReadOnly = true });
            this.dataGridViewMain.DefaultCellStyle.Font = new System.Drawing.Font("Meiryo UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.dataGridViewMain.Location = new System.Drawing.Point(14, 45);
            this.dataGridViewMain.Name = "dataGridViewMain";
            this.dataGridViewMain.RowHeadersVisible = false;
            this.dataGridViewMain.Size = new System.Drawing.Size(782, 330);
            this.dataGridViewMain.TabIndex = 1;
            // 
            // colorButtonAddProduct
            // 
            this.colorButtonAddProduct.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.colorButtonAddProduct.Cursor = System.Windows.Forms.Cursors.Hand;
            this.colorButtonAddProduct.Font = new System.Drawing.Font("Meiryo UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.colorButtonAddProduct.Location = new System.Drawing.Point(14, 385);
            this.colorButtonAddProduct.Name = "colorButtonAddProduct";
            this.colorButtonAddProduct.Size = new System.Drawing.Size(117, 45);
            this.colorButtonAddProduct.TabIndex = 2;
            this.colorButtonAddProduct.Text = "製品追加";
            this.colorButtonAddProduct.UseVisualStyleBackColor = false;
            this.colorButtonAddProduct.Click += new System.EventHandler(this.colorButtonAddProduct_Click);
            // 
            // colorButtonAddSBOM
            // 
            this.colorButtonAddSBOM.BackColor = System.Drawing.Color.DarkSeaGreen;
            this.colorButtonAddSBOM.Cursor = System.Windows.Forms.Cursors.Hand;
            this.colorButtonAddSBOM.Font = new System.Drawing.Font("Meiryo UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.colorButtonAddSBOM.Location = new System.Drawing.Point(141, 385);
            this.colorButtonAddSBOM.Name = "colorButtonAddSBOM";
            this.colorButtonAddSBOM.Size = new System.Drawing.Size(140, 45);
            this.colorButtonAddSBOM.TabIndex = 3;
            this.colorButtonAddSBOM.Text = "SBOMインポート";
            this.colorButtonAddSBOM.UseVisualStyleBackColor = false;
            this.colorButtonAddSBOM.Click += new System.EventHandler(this.colorButtonAddSBOM_Click);
            // 
            // colorButtonOutputSBOM
            // 
            this.colorButtonOutputSBOM.BackColor = System.Drawing.Color.DarkSeaGreen;
            this.colorButtonOutputSBOM.Cursor = System.Windows.Forms.Cursors.Hand;
            this.colorButtonOutputSBOM.Font = new System.Drawing.Font("Meiryo UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.colorButtonOutputSBOM.Location = new System.Drawing.Point(291, 385);
            this.colorButtonOutputSBOM.Name = "colorButtonOutputSBOM";
            this.colorButtonOutputSBOM.Size = new System.Drawing.Size(140, 45);
            this.colorButtonOutputSBOM.TabIndex = 4;
            this.colorButtonOutputSBOM.Text = "SBOMエクスポート";
            this.colorButtonOutputSBOM.UseVisualStyleBackColor = false;
            this.colorButtonOutputSBOM.Click += new System.EventHandler(this.colorButtonOutputSBOM_Click);
            // 
            // colorButtonDelete
            // 
            this.colorButtonDelete.BackColor = System.Drawing.Color.LightSalmon;
            this.colorButtonDelete.Cursor = System.Windows.Forms.Cursors.Hand;
            this.colorButtonDelete.Font = new System.Drawing.Font("Meiryo UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.colorButtonDelete.Location = new System.Drawing.Point(441, 385);
            this.colorButtonDelete.Name = "colorButtonDelete";
            this.colorButtonDelete.Size = new System.Drawing.Size(117, 45);
            this.colorButtonDelete.TabIndex = 5;
            this.colorButtonDelete.Text = "選択削除";
            this.colorButtonDelete.UseVisualStyleBackColor = false;
            this.colorButtonDelete.Click += new System.EventHandler(this.colorButtonDelete_Click);
            // 
            // colorButtonSave
            // 
            this.colorButtonSave.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.colorButtonSave.Cursor = System.Windows.Forms.Cursors.Hand;
            this.colorButtonSave.Font = new System.Drawing.Font("Meiryo UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.colorButtonSave.Location = new System.Drawing.Point(575, 385);
            this.colorButtonSave.Name = "colorButtonSave";
            this.colorButtonSave.Size = new System.Drawing.Size(117, 45);
            this.colorButtonSave.TabIndex = 6;
            this.colorButtonSave.Text = "グループの保存";
            this.colorButtonSave.UseVisualStyleBackColor = false;
            this.colorButtonSave.Click += new System.EventHandler(this.colorButtonSave_Click);
            // 
            // colorButtonBack
            // 
            this.colorButtonBack.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(192)))));
            this.colorButtonBack.Cursor = System.Windows.Forms.Cursors.Hand;
            this.colorButtonBack.Font = new System.Drawing.Font("Meiryo UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.colorButtonBack.Location = new System.Drawing.Point(702, 389);
            this.colorButtonBack.Name = "colorButtonBack";
            this.colorButtonBack.Size = new System.Drawing.Size(94, 36);
            this.colorButtonBack.TabIndex = 7;
            this.colorButtonBack.Text = "戻る";
            this.colorButtonBack.UseVisualStyleBackColor = false;
            this.colorButtonBack.Click += new System.EventHandler(this.colorButtonBack_Click);
            // 
            // FormAddVulMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(810, 440);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.labelGroupName);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.dateTimePickerStart);
            this.Controls.Add(this.dataGridViewMain);
            this.Controls.Add(this.colorButtonAddProduct);
            this.Controls.Add(this.colorButtonAddSBOM);
            this.Controls.Add(this.colorButtonOutputSBOM);
            this.Controls.Add(this.colorButtonDelete);
            this.Controls.Add(this.colorButtonSave);
            this.Controls.Add(this.colorButtonBack);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "FormAddVulMain";
            this.Text = "グループ製品設定";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormAddVulMain_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewMain)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
