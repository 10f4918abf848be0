/*
 * Searches the cached jvn_ipedia_product table for rows whose vendor name, product name or CPE
 * contains the typed text, ignoring case, and lets the user tick rows whose CPEs are sent to the
 * group product screen. Each time the form becomes visible, it first downloads the product list
 * behind a waiting dialog, but only while that table is empty, and then runs the search. Adding,
 * going back and the close box all hide this form and show the group product screen again, so one
 * instance is reused.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace mjcheck4
{
    /// <summary>
    /// 製品検索画面/Product search: finds products of the JVN iPedia product list by vendor name,
    /// product name or CPE, and hands the checked ones to the group's product list.
    /// </summary>
    public class FormAddProduct : Form
    {
        private MainForm mainForm;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        public System.Windows.Forms.TextBox textBoxSearch;
        public System.Windows.Forms.DataGridView dataGridViewProduct;
        private ColorButton colorButtonSearch;
        private ColorButton colorButtonAdd;
        private ColorButton colorButtonBack;

        public FormAddProduct(MainForm mainForm)
        {
            InitializeComponent();
            this.mainForm = mainForm;

            //画面サイズ調整
            (this.Height, this.Width) = mainForm.AdjustFormSize(this.Height, this.Width);

            //画面位置調整
            StartPosition = FormStartPosition.Manual;
            // Centring uses the adjusted Height and Width, so the size must be set first.
            Location = mainForm.GetScreenCenterPosition(this.Height, this.Width);
        }

        /// <summary>
        /// 製品一覧が空の場合はJVN iPediaから取得する
        /// </summary>
        private void productListRetrieve()
        {
            // Rows already present mean the list is loaded; a fetch that leaves the table empty is
            // tried again the next time the form is shown.
            if (mainForm.getClassData().getTable("jvn_ipedia_product").table.Rows.Count > 0)
            {
                return;
            }
            // The action catches the fetch's exception and keeps its message here, so the error
            // box appears only after the waiting dialog has closed.
            string errorMessage = null;
            using (var frm = new FormWaiting(() =>
            {
                try
                {
                    mainForm.getFormRetrieve().RetrieveProduct();
                }
                catch (Exception ex)
                {
                    errorMessage = ex.Message;
                }
            }, "製品情報取得中です．．．"))
            {
                frm.ShowDialog();
            }
            if (errorMessage != null)
            {
                MessageBox.Show(errorMessage + "\r\nJVN iPediaから製品情報を取得出来ませんでした。", "E005_S001", MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// ベンダ名・製品名・CPEに入力文字列を含む製品を一覧に表示する
        /// </summary>
        private void productSearch()
        {
            dataGridViewProduct.Rows.Clear();
            // An empty keyword matches every row, because IndexOf of an empty string returns 0; a
            // keyword "apache" matches a CPE containing "Apache", since case is ignored.
            string keyword = textBoxSearch.Text.Trim();
            foreach (DataRow row in mainForm.getClassData().getTable("jvn_ipedia_product").table.Rows)
            {
                if (new[] { "vendor_name", "product_name", "cpe" }.Any(c => row[c].ToString().IndexOf(keyword, StringComparison.OrdinalIgnoreCase) >= 0))
                {
                    // Values follow the grid's column order: an unticked box, then vendor, product
                    // and CPE.
                    dataGridViewProduct.Rows.Add(false, row["vendor_name"], row["product_name"], row["cpe"]);
                }
            }
        }

        //表示時処理
        private void FormAddProduct_VisibleChanged(object sender, EventArgs e)
        {
            // VisibleChanged also fires on Hide, so the load and search run only when the form
            // appears, each time with the current box text.
            if (Visible)
            {
                productListRetrieve();
                productSearch();
            }
        }

        //検索ボタン押下時処理
        private void colorButtonSearch_Click(object sender, EventArgs e)
        {
            productSearch();
        }

        //検索文字列でEnter押下時処理
        private void textBoxSearch_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                productSearch();
                e.Handled = true;
            }
        }

        //追加ボタン押下時処理
        private void colorButtonAdd_Click(object sender, EventArgs e)
        {
            // Commits a tick still being edited, so the last clicked box is counted.
            dataGridViewProduct.EndEdit();
            DataTable cpeTable = new DataTable();
            cpeTable.Columns.Add("cpe");
            // Convert.ToBoolean turns a never-touched null cell into false, so such rows are
            // skipped.
            foreach (DataGridViewRow row in dataGridViewProduct.Rows.Cast<DataGridViewRow>().Where(r => Convert.ToBoolean(r.Cells[0].Value)))
            {
                cpeTable.Rows.Add(row.Cells[3].Value.ToString());
            }
            // productAddSBOM drops CPEs already in the group list, so ticking a listed product
            // adds no second row.
            mainForm.getFormAddVulMain().productAddSBOM(cpeTable);
            // Clearing the box makes the next showing list every product.
            textBoxSearch.Text = string.Empty;
            Hide();
            mainForm.getFormAddVulMain().Show();
        }

        //戻るボタン押下時処理
        private void colorButtonBack_Click(object sender, EventArgs e)
        {
            Hide();
            mainForm.getFormAddVulMain().Show();
        }

        //画面×ボタン押下時処理
        private void FormAddProduct_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a user close becomes a hide; other close reasons, such as application exit, go
            // ahead.
            if (e.CloseReason.Equals(CloseReason.UserClosing))
            {
                Hide();
                mainForm.getFormAddVulMain().Show();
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

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxSearch = new System.Windows.Forms.TextBox();
            this.dataGridViewProduct = new System.Windows.Forms.DataGridView();
            this.colorButtonSearch = new ColorButton();
            this.colorButtonAdd = new ColorButton();
            this.colorButtonBack = new ColorButton();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewProduct)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Meiryo UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label1.Location = new System.Drawing.Point(10, 15);
            this.label1.Name = "label1";
            this.label1.Text = "■製品検索";
            // 
            // textBoxSearch
            // 
            this.textBoxSearch.Font = new System.Drawing.Font("Meiryo UI", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.textBoxSearch.Location = new System.Drawing.Point(110, 12);
            this.textBoxSearch.Name = "textBoxSearch";
            this.textBoxSearch.Size = new System.Drawing.Size(400, 26);
            this.textBoxSearch.TabIndex = 0;
            this.textBoxSearch.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxSearch_KeyDown);
            // 
            // colorButtonSearch
            // 
            this.colorButtonSearch.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.colorButtonSearch.Cursor = System.Windows.Forms.Cursors.Hand;
            this.colorButtonSearch.Font = new System.Drawing.Font("Meiryo UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.colorButtonSearch.Location = new System.Drawing.Point(520, 10);
            this.colorButtonSearch.Name = "colorButtonSearch";
            this.colorButtonSearch.Size = new System.Drawing.Size(80, 30);
            this.colorButtonSearch.TabIndex = 1;
            this.colorButtonSearch.Text = "検索";
            this.colorButtonSearch.UseVisualStyleBackColor = false;
            this.colorButtonSearch.Click += new System.EventHandler(this.colorButtonSearch_Click);
            // 
            // dataGridViewProduct
            // 
            this.dataGridViewProduct.AllowUserToAddRows = false;
            this.dataGridViewProduct.AllowUserToDeleteRows = false;
            this.dataGridViewProduct.BackgroundColor = System.Drawing.Color.White;
            this.dataGridViewProduct.Columns.Add(new System.Windows.Forms.DataGridViewCheckBoxColumn() { HeaderText = "選択", Width = 50 });
            this.dataGridViewProduct.Columns.Add(new System.Windows.Forms.DataGridViewTextBoxColumn() { HeaderText = "ベンダ名", Width = 180, ReadOnly = true });
            this.dataGridViewProduct.Columns.Add(new System.Windows.Forms.DataGridViewTextBoxColumn() { HeaderText = "製品名", Width = 220, ReadOnly = true });
            this.dataGridViewProduct.Columns.Add(new System.Windows.Forms.DataGridViewTextBoxColumn() { HeaderText = "CPE", Width = 260, ReadOnly = true });
            this.dataGridViewProduct.DefaultCellStyle.Font = new System.Drawing.Font("Meiryo UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.dataGridViewProduct.Location = new System.Drawing.Point(14, 50);
            this.dataGridViewProduct.Name = "dataGridViewProduct";
            this.dataGridViewProduct.RowHeadersVisible = false;
            this.dataGridViewProduct.Size = new System.Drawing.Size(730, 330);
            this.dataGridViewProduct.TabIndex = 2;
            // 
            // colorButtonAdd
            // 
            this.colorButtonAdd.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.colorButtonAdd.Cursor = System.Windows.Forms.Cursors.Hand;
            this.colorButtonAdd.Font = new System.Drawing.Font("Meiryo UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.colorButtonAdd.Location = new System.Drawing.Point(523, 390);
            this.colorButtonAdd.Name = "colorButtonAdd";
            this.colorButtonAdd.Size = new System.Drawing.Size(117, 45);
            this.colorButtonAdd.TabIndex = 3;
            this.colorButtonAdd.Text = "追加";
            this.colorButtonAdd.UseVisualStyleBackColor = false;
            this.colorButtonAdd.Click += new System.EventHandler(this.colorButtonAdd_Click);
            // 
            // colorButtonBack
            // 
            this.colorButtonBack.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(192)))));
            this.colorButtonBack.Cursor = System.Windows.Forms.Cursors.Hand;
            this.colorButtonBack.Font = new System.Drawing.Font("Meiryo UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.colorButtonBack.Location = new System.Drawing.Point(650, 394);
            this.colorButtonBack.Name = "colorButtonBack";
            this.colorButtonBack.Size = new System.Drawing.Size(94, 36);
            this.colorButtonBack.TabIndex = 4;
            this.colorButtonBack.Text = "戻る";
            this.colorButtonBack.UseVisualStyleBackColor = false;
            this.colorButtonBack.Click += new System.EventHandler(this.colorButtonBack_Click);
            // 
            // FormAddProduct
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(758, 445);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBoxSearch);
            this.Controls.Add(this.colorButtonSearch);
            this.Controls.Add(this.dataGridViewProduct);
            this.Controls.Add(this.colorButtonAdd);
            this.Controls.Add(this.colorButtonBack);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "FormAddProduct";
            this.Text = "製品追加";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormAddProduct_FormClosing);
            this.VisibleChanged += new System.EventHandler(this.FormAddProduct_VisibleChanged);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewProduct)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
