/*
 * Shows the mail groups and their addresses in a read-only grid, edits the DEFAULT proxy row, and
 * imports a system XML file, all through the data tables that mainForm.getClassData() provides.
 * Grid changes from delete and import go back through mailGroupInfoDBGet, which rebuilds the grid.
 * Proxy edits are made on a copy of the proxy table, and that copy is passed to either the
 * connection test or setProxy. Import reads the file into string tables that have the database's
 * column names, converts them to typed clones, and hands over a list in the order of
 * systemFileTables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace mjcheck4
{
    /// <summary>
    /// システム設定画面/System settings: mail groups, the proxy and the system file import.
    /// </summary>
    public class FormConfig : Form
    {
        /// <summary>
        /// Source of every data table and of the other forms; assigned in the constructor before
        /// anything reads it.
        /// </summary>
        private MainForm mainForm;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label labelAddress;
        private System.Windows.Forms.Label labelPort;
        private System.Windows.Forms.Label labelUser;
        private System.Windows.Forms.Label labelPassword;
        public System.Windows.Forms.DataGridView dataGridViewMailGroup;
        public System.Windows.Forms.CheckBox checkBoxProxy;
        public System.Windows.Forms.TextBox textBoxAddress;
        public System.Windows.Forms.TextBox textBoxPort;
        public System.Windows.Forms.CheckBox checkBoxAuth;
        public System.Windows.Forms.TextBox textBoxUser;
        public System.Windows.Forms.TextBox textBoxPassword;
        private ColorButton colorButtonNew;
        private ColorButton colorButtonEdit;
        private ColorButton colorButtonChange;
        private ColorButton colorButtonDelete;
        private ColorButton colorButtonProxyTest;
        private ColorButton colorButtonProxySave;
        private ColorButton colorButtonImport;
        private ColorButton colorButtonBack;

        /// <summary>
        /// システムファイルのテーブル（ClassData.systemFileImportの添字順、4は使用しない）
        /// </summary>
        private static readonly string[] systemFileTables =
        {
            "vul_group", "product", "mail_address", "mail_group", null, "filter_vul", "filter_alert",
            "filter_alert_product", "product_belongs_to_vul_group", "mail_address_belongs_to_mail_group"
        };

        public FormConfig(MainForm mainForm)
        {
            InitializeComponent();
            // Must be set before the size, position and data loads below, which all call through
            // mainForm.
            this.mainForm = mainForm;

            //画面サイズ調整
            (this.Height, this.Width) = mainForm.AdjustFormSize(this.Height, this.Width);

            //画面位置調整
            StartPosition = FormStartPosition.Manual;
            // Uses the already adjusted size, so sizing has to come first; Manual makes the form
            // keep this Location.
            Location = mainForm.GetScreenCenterPosition(this.Height, this.Width);

            mailGroupInfoDBGet();
            // proxyDBGet also reruns each time the form becomes visible.
            proxyDBGet();
        }

        /// <summary>
        /// メールグループとそのメールアドレスを一覧に表示する
        /// </summary>
        public void mailGroupInfoDBGet()
        {
            // Clearing first keeps repeated calls after a delete or import from duplicating rows.
            dataGridViewMailGroup.Rows.Clear();
            foreach (DataRow row in mainForm.getClassData().getTable("mail_group").table.Rows)
            {
                string name = row["mail_group_name"].ToString();
                // Item3 is a table of the group's addresses; two rows give "first, second", and a
                // group with none gets an empty cell.
                var address = mainForm.getClassData().getMailAddress(name).Item3.AsEnumerable().Select(r => r["mail_address"].ToString());
                dataGridViewMailGroup.Rows.Add(name, string.Join(", ", address));
            }
            dataGridViewMailGroup.ClearSelection();
        }

        // DEFAULTのプロキシ設定を表示する
        private void proxyDBGet()
        {
            // Requires a row named DEFAULT; with several, the first match is used.
            DataRow proxy = mainForm.getClassData().getTable("proxy").table.Select("name='DEFAULT'")[0];
            // Flags are compared as text, so any value other than 1 shows as unchecked.
            checkBoxProxy.Checked = proxy["proxy_enabled"].ToString() == "1";
            textBoxAddress.Text = proxy["address"].ToString();
            textBoxPort.Text = proxy["port"].ToString();
            checkBoxAuth.Checked = proxy["auth_enabled"].ToString() == "1";
            textBoxUser.Text = proxy["user"].ToString();
            textBoxPassword.Text = proxy["password"].ToString();
        }

        // 入力されたプロキシ設定のproxyテーブル（ポートが数値でない場合はnull）
        private DataTable proxyInput()
        {
            // A blank port is allowed; "80a" is rejected and null tells both callers to stop.
            if (textBoxPort.Text.Trim() != "" && !int.TryParse(textBoxPort.Text.Trim(), out _))
            {
                MessageBox.Show("ポート番号は数値で入力してください。", "E007_I001", MessageBoxButtons.OK);
                return null;
            }
            // Edits go to a copy, so a connection test never changes the loaded settings.
            DataTable proxy = mainForm.getClassData().getTable("proxy").table.Copy();
            DataRow row = proxy.Select("name='DEFAULT'")[0];
            row["proxy_enabled"] = checkBoxProxy.Checked ? 1 : 0;
            row["address"] = textBoxAddress.Text.Trim();
            // A blank port becomes DBNull; the cast gives both branches of the conditional a
            // common type.
            row["port"] = textBoxPort.Text.Trim() == "" ? (object)DBNull.Value : int.Parse(textBoxPort.Text.Trim());
            row["auth_enabled"] = checkBoxAuth.Checked ? 1 : 0;
            // User and password keep their spaces, unlike address and port.
            row["user"] = textBoxUser.Text;
            row["password"] = textBoxPassword.Text;
            return proxy;
        }

        // 選択中のメールグループ名（未選択の場合はnull）
        private string selectedGroupName()
        {
            // Column 0 holds the group name; null when there is no current row or its cell is
            // empty.
            return dataGridViewMailGroup.CurrentRow?.Cells[0].Value?.ToString();
        }

        //新規作成ボタン押下時処理
        private void colorButtonNew_Click(object sender, EventArgs e)
        {
            // The mode is set before the name form is shown, which is shown modelessly so this
            // form stays open.
            mainForm.getFormGroupName().classSet("New_Mail");
            // Monoではこの画面のShowDialogが非表示の画面も無効にするため、名前入力画面を有効に戻して前面に出す
            mainForm.getFormGroupName().Enabled = true;
            mainForm.getFormGroupName().Show();
            mainForm.getFormGroupName().BringToFront();
            mainForm.getFormGroupName().focusSet();
        }

        //アドレス編集ボタン押下時処理
        private void colorButtonEdit_Click(object sender, EventArgs e)
        {
            string groupName = selectedGroupName();
            if (groupName == null)
            {
                return;
            }
            // Hiding while modal raises FormClosed through OnVisibleChanged; nothing here shows
            // this form again after ShowDialog returns.
            Hide();
            mainForm.getFormMailGroup().mailAddressSet(groupName);
            mainForm.getFormMailGroup().ShowDialog();
        }

        //名前変更ボタン押下時処理
        private void colorButtonChange_Click(object sender, EventArgs e)
        {
            string groupName = selectedGroupName();
            if (groupName == null)
            {
                return;
            }
            mainForm.getFormGroupName().classSet("Change_Mail");
            // The old name is stored as well as filled in as editable text.
            mainForm.getFormGroupName().selectGroupName = groupName;
            mainForm.getFormGroupName().nameSet(groupName);
            mainForm.getFormGroupName().Enabled = true;
            mainForm.getFormGroupName().Show();
            mainForm.getFormGroupName().BringToFront();
            mainForm.getFormGroupName().focusSet();
        }

        //削除ボタン押下時処理
        private void colorButtonDelete_Click(object sender, EventArgs e)
        {
            string groupName = selectedGroupName();
            // With no selection, the confirmation prompt is skipped.
            if (groupName == null || MessageBox.Show(groupName + "を削除しますか？", "確認", MessageBoxButtons.YesNo) != DialogResult.Yes)
            {
                return;
            }
            (int resultCode, string errorMeg) = mainForm.getClassData().deleteMailGroup(groupName);
            // Any nonzero code ends the application after the message; the return keeps the
            // refresh from running.
            if (!resultCode.Equals(0))
            {
                MessageBox.Show(errorMeg, "E007_L001", MessageBoxButtons.OK);
                mainForm.applicationExit();
                return;
            }
            mailGroupInfoDBGet();
            mainForm.UpdateScreen("メールグループ削除中です．．．");
        }

        //接続テストボタン押下時処理
        private void colorButtonProxyTest_Click(object sender, EventArgs e)
        {
            DataTable proxy = proxyInput();
            if (proxy == null)
            {
                return;
            }
            // The connection test receives the unsaved copy built from the fields.
            var rs = mainForm.getFormRetrieve().CheckProxyConnection(proxy);
            if (rs.returnValue.Equals(0))
            {
                MessageBox.Show("JVN iPediaへの接続に成功しました。", "通知", MessageBoxButtons.OK);
            }
            else
            {
                // A returnValue above 100 gives functionCode + "_L00" + (value − 100), for example
                // 102 → "_L002"; otherwise "_S00" + value, for example 3 → "_S003".
                MessageBox.Show(rs.exceptionMessage, rs.functionCode + (rs.returnValue > 100 ? "_L00" + (rs.returnValue - 100) : "_S00" + rs.returnValue), MessageBoxButtons.OK);
            }
        }

        //プロキシ保存ボタン押下時処理
        private void colorButtonProxySave_Click(object sender, EventArgs e)
        {
            DataTable proxy = proxyInput();
            if (proxy == null)
            {
                return;
            }
            // The whole copied table is passed; the fields keep what was typed.
            mainForm.getClassData().setProxy(proxy);
            MessageBox.Show("プロキシ設定を保存しました。", "通知", MessageBoxButtons.OK);
        }

        /// <summary>
        /// システムファイル（テーブル名のXML DataSet）を読み込み、設定とグループを取り込む
        /// </summary>
        public void systemFileImport(string fileName)
        {
            // Filled by position, so index i matches systemFileTables[i]; ClassData reads it by
            // that index.
            List<DataTable> listDT = new List<DataTable>();
            try
            {
                // データベースと同じ列名のテーブルに読み込む（テーブルと同名の要素も列として読む）
                DataSet ds = new DataSet();
                // Columns added by name only are string columns; with IgnoreSchema, ReadXml keeps
                // only data that fits these tables and drops the rest.
                foreach (string name in systemFileTables.Where(n => n != null))
                {
                    DataTable read = ds.Tables.Add(name);
                    foreach (DataColumn column in mainForm.getClassData().getTable(name).table.Columns)
                    {
                        read.Columns.Add(column.ColumnName);
                    }
                }
                ds.ReadXml(fileName, XmlReadMode.IgnoreSchema);
                foreach (string name in systemFileTables)
                {
                    if (name == null)
                    {
                        // Placeholder that keeps later tables at their indexes.
                        listDT.Add(new DataTable());
                        continue;
                    }
                    // Each listed table needs at least one row; the throw is caught below, so
                    // nothing is imported.
                    if (ds.Tables[name].Rows.Count == 0)
                    {
                        throw new Mjcheck4DBException("システムファイルに" + name + "がありません。");
                    }
                    // データベースと同じ列・型のテーブルに読み替える（同名の内側の要素が作る空の行は除く）
                    DataTable dt = mainForm.getClassData().getTable(name).table.Clone();
                    // DBNull prints as "", so rows with all values null are dropped too.
                    foreach (DataRow source in ds.Tables[name].Rows.Cast<DataRow>().Where(r => r.ItemArray.Any(v => v.ToString() != "")))
                    {
                        DataRow row = dt.NewRow();
                        foreach (DataColumn column in dt.Columns)
                        {
                            // Empty text becomes DBNull; other text is converted to the typed
                            // column, and a failed conversion throws into the catch below.
                            row[column.ColumnName] = source[column.ColumnName].ToString() == "" ? DBNull.Value : source[column.ColumnName];
                        }
                        dt.Rows.Add(row);
                    }
                    listDT.Add(dt);
                }
            }
            catch (Exception ex)
            {
                // Any read, missing-table or conversion error ends here before ClassData is
                // called.
                MessageBox.Show(ex.Message + "\r\nシステムファイルを読み込めません。", "E007_I002", MessageBoxButtons.OK);
                return;
            }

            // Item1 of 0 means success and Item2 carries the error text.
            var rs = mainForm.getClassData().systemFileImport(listDT);
            if (rs.Item1.Equals(0))
            {
                MessageBox.Show("システムファイルをインポートしました。", "通知", MessageBoxButtons.OK);
            }
            else
            {
                MessageBox.Show(rs.Item2, "E007_L002", MessageBoxButtons.OK);
            }
            // Runs after both success and failure so the screens show whatever the import left.
            mainForm.updateInit();
            mailGroupInfoDBGet();
        }

        //システムファイル読込ボタン押下時処理
        private void colorButtonImport_Click(object sender, EventArgs e)
        {
            // XML is the default filter; on cancel nothing happens.
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "システムファイル(*.xml)|*.xml|すべてのファイル(*.*)|*.*";
            openFileDialog.Title = "システムファイルを選択してください";
            openFileDialog.RestoreDirectory = true;
            openFileDialog.CheckFileExists = true;
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                systemFileImport(openFileDialog.FileName);
            }
        }

        //閉じるボタン押下時処理
        private void colorButtonBack_Click(object sender, EventArgs e)
        {
            Close();
        }

        //画面表示時処理
        private void FormConfig_VisibleChanged(object sender, EventArgs e)
        {
            // Reloading on each show discards proxy edits that were typed but not saved.
            if (Visible)
            {
                proxyDBGet();
            }
        }

        /// <summary>
        /// Mono re-enables the forms a modal dialog disabled only when the dialog closes. This
        /// dialog is also ended by hiding it (FormGroupName does), so hiding counts as closing.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            // Base runs first, so VisibleChanged handlers such as FormConfig_VisibleChanged run
            // before FormClosed is raised.
            base.OnVisibleChanged(e);
            if (!Visible && Modal)
            {
                // Only raises the FormClosed event; the form itself is not closed or disposed
                // here.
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
        /// Sets ClientSize to 636×510 before the constructor adjusts it, gives the grid two columns
        /// with the name in column 0 (which selectedGroupName reads), and wires every button and
        /// VisibleChanged.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.labelAddress = new System.Windows.Forms.Label();
            this.labelPort = new System.Windows.Forms.Label();
            this.labelUser = new System.Windows.Forms.Label();
            this.labelPassword = new System.Windows.Forms.Label();
            this.dataGridViewMailGroup = new System.Windows.Forms.DataGridView();
            this.checkBoxProxy = new System.Windows.Forms.CheckBox();
            this.textBoxAddress = new System.Windows.Forms.TextBox();
            this.textBoxPort = new System.Windows.Forms.TextBox();
            this.checkBoxAuth = new System.Windows.Forms.CheckBox();
            this.textBoxUser = new System.Windows.Forms.TextBox();
            this.textBoxPassword = new System.Windows.Forms.TextBox();
            this.colorButtonNew = new ColorButton();
            this.colorButtonEdit = new ColorButton();
            this.colorButtonChange = new ColorButton();
            this.colorButtonDelete = new ColorButton();
            this.colorButtonProxyTest = new ColorButton();
            this.colorButtonProxySave = new ColorButton();
            this.colorButtonImport = new ColorButton();
            this.colorButtonBack = new ColorButton();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewMailGroup)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Meiryo UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label1.Location = new System.Drawing.Point(10, 12);
            this.label1.Name = "label1";
            this.label1.Text = "■メールグループ";
            // 
            // dataGridViewMailGroup
            // 
            this.dataGridViewMailGroup.AllowUserToAddRows = false;
            this.dataGridViewMailGroup.AllowUserToDeleteRows = false;
            this.dataGridViewMailGroup.BackgroundColor = System.Drawing.Color.White;
            this.dataGridViewMailGroup.ColumnCount = 2;
            this.dataGridViewMailGroup.Columns[0].HeaderText = "メールグループ名";
            this.dataGridViewMailGroup.Columns[0].Width = 160;
            this.dataGridViewMailGroup.Columns[1].HeaderText = "メールアドレス";
            this.dataGridViewMailGroup.Columns[1].Width = 300;
            this.dataGridViewMailGroup.DefaultCellStyle.Font = new System.Drawing.Font("Meiryo UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.dataGridViewMailGroup.Location = new System.Drawing.Point(14, 40);
            this.dataGridViewMailGroup.MultiSelect = false;
            this.dataGridViewMailGroup.Name = "dataGridViewMailGroup";
            this.dataGridViewMailGroup.ReadOnly = true;
            this.dataGridViewMailGroup.RowHeadersVisible = false;
            this.dataGridViewMailGroup.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewMailGroup.Size = new System.Drawing.Size(480, 200);
            this.dataGridViewMailGroup.TabIndex = 0;
            // 
            // colorButtonNew
            // 
            this.colorButtonNew.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.colorButtonNew.Cursor = System.Windows.Forms.Cursors.Hand;
            this.colorButtonNew.Font = new System.Drawing.Font("Meiryo UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.colorButtonNew.Location = new System.Drawing.Point(505, 40);
            this.colorButtonNew.Name = "colorButtonNew";
            this.colorButtonNew.Size = new System.Drawing.Size(117, 40);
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
            this.colorButtonEdit.Location = new System.Drawing.Point(505, 90);
            this.colorButtonEdit.Name = "colorButtonEdit";
            this.colorButtonEdit.Size = new System.Drawing.Size(117, 40);
            this.colorButtonEdit.TabIndex = 2;
            this.colorButtonEdit.Text = "アドレス編集";
            this.colorButtonEdit.UseVisualStyleBackColor = false;
            this.colorButtonEdit.Click += new System.EventHandler(this.colorButtonEdit_Click);
            // 
            // colorButtonChange
            // 
            this.colorButtonChange.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.colorButtonChange.Cursor = System.Windows.Forms.Cursors.Hand;
            this.colorButtonChange.Font = new System.Drawing.Font("Meiryo UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.colorButtonChange.Location = new System.Drawing.Point(505, 140);
            this.colorButtonChange.Name = "colorButtonChange";
            this.colorButtonChange.Size = new System.Drawing.Size(117, 40);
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
            this.colorButtonDelete.Location = new System.Drawing.Point(505, 190);
            this.colorButtonDelete.Name = "colorButtonDelete";
            this.colorButtonDelete.Size = new System.Drawing.Size(117, 40);
            this.colorButtonDelete.TabIndex = 4;
            this.colorButtonDelete.Text = "削除";
            this.colorButtonDelete.UseVisualStyleBackColor = false;
            this.colorButtonDelete.Click += new System.EventHandler(this.colorButtonDelete_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Meiryo UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label2.Location = new System.Drawing.Point(10, 255);
            this.label2.Name = "label2";
            this.label2.Text = "■プロキシ設定";
            // 
            // checkBoxProxy
            // 
            this.checkBoxProxy.AutoSize = true;
            this.checkBoxProxy.Font = new System.Drawing.Font("Meiryo UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.checkBoxProxy.Location = new System.Drawing.Point(20, 285);
            this.checkBoxProxy.Name = "checkBoxProxy";
            this.checkBoxProxy.TabIndex = 5;
            this.checkBoxProxy.Text = "プロキシを使用する";
            // 
            // labelAddress
            // 
            this.labelAddress.AutoSize = true;
            this.labelAddress.Font = new System.Drawing.Font("Meiryo UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.labelAddress.Location = new System.Drawing.Point(20, 318);
            this.labelAddress.Name = "labelAddress";
            this.labelAddress.Text = "アドレス";
            // 
            // textBoxAddress
            // 
            this.textBoxAddress.Font = new System.Drawing.Font("Meiryo UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.textBoxAddress.Location = new System.Drawing.Point(110, 315);
            this.textBoxAddress.Name = "textBoxAddress";
            this.textBoxAddress.Size = new System.Drawing.Size(250, 24);
            this.textBoxAddress.TabIndex = 6;
            // 
            // labelPort
            // 
            this.labelPort.AutoSize = true;
            this.labelPort.Font = new System.Drawing.Font("Meiryo UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.labelPort.Location = new System.Drawing.Point(375, 318);
            this.labelPort.Name = "labelPort";
            this.labelPort.Text = "ポート";
            // 
            // textBoxPort
            // 
            this.textBoxPort.Font = new System.Drawing.Font("Meiryo UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.textBoxPort.Location = new System.Drawing.Point(430, 315);
            this.textBoxPort.Name = "textBoxPort";
            this.textBoxPort.Size = new System.Drawing.Size(64, 24);
            this.textBoxPort.TabIndex = 7;
            // 
            // checkBoxAuth
            // 
            this.checkBoxAuth.AutoSize = true;
            this.checkBoxAuth.Font = new System.Drawing.Font("Meiryo UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.checkBoxAuth.Location = new System.Drawing.Point(20, 350);
            this.checkBoxAuth.Name = "checkBoxAuth";
            this.checkBoxAuth.TabIndex = 8;
            this.checkBoxAuth.Text = "認証を使用する";
            // 
            // labelUser
            // 
            this.labelUser.AutoSize = true;
            this.labelUser.Font = new System.Drawing.Font("Meiryo UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.labelUser.Location = new System.Drawing.Point(20, 383);
            this.labelUser.Name = "labelUser";
            this.labelUser.Text = "ユーザー";
            // 
            // textBoxUser
            // 
            this.textBoxUser.Font = new System.Drawing.Font("Meiryo UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.textBoxUser.Location = new System.Drawing.Point(110, 380);
            this.textBoxUser.Name = "textBoxUser";
            this.textBoxUser.Size = new System.Drawing.Size(150, 24);
            this.textBoxUser.TabIndex = 9;
            // 
            // labelPassword
            // 
            this.labelPassword.AutoSize = true;
            this.labelPassword.Font = new System.Drawing.Font("Meiryo UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.labelPassword.Location = new System.Drawing.Point(275, 383);
            this.labelPassword.Name = "labelPassword";
            this.labelPassword.Text = "パスワード";
            // 
            // textBoxPassword
            // 
            this.textBoxPassword.Font = new System.Drawing.Font("Meiryo UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.textBoxPassword.Location = new System.Drawing.Point(355, 380);
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.PasswordChar = '*';
            this.textBoxPassword.Size = new System.Drawing.Size(139, 24);
            this.textBoxPassword.TabIndex = 10;
            // 
            // colorButtonProxyTest
            // 
            this.colorButtonProxyTest.BackColor = System.Drawing.Color.DarkSeaGreen;
            this.colorButtonProxyTest.Cursor = System.Windows.Forms.Cursors.Hand;
            this.colorButtonProxyTest.Font = new System.Drawing.Font("Meiryo UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.colorButtonProxyTest.Location = new System.Drawing.Point(505, 310);
            this.colorButtonProxyTest.Name = "colorButtonProxyTest";
            this.colorButtonProxyTest.Size = new System.Drawing.Size(117, 40);
            this.colorButtonProxyTest.TabIndex = 11;
            this.colorButtonProxyTest.Text = "接続テスト";
            this.colorButtonProxyTest.UseVisualStyleBackColor = false;
            this.colorButtonProxyTest.Click += new System.EventHandler(this.colorButtonProxyTest_Click);
            // 
            // colorButtonProxySave
            // 
            this.colorButtonProxySave.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.colorButtonProxySave.Cursor = System.Windows.Forms.Cursors.Hand;
            this.colorButtonProxySave.Font = new System.Drawing.Font("Meiryo UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.colorButtonProxySave.Location = new System.Drawing.Point(505, 360);
            this.colorButtonProxySave.Name = "colorButtonProxySave";
            this.colorButtonProxySave.Size = new System.Drawing.Size(117, 40);
            this.colorButtonProxySave.TabIndex = 12;
            this.colorButtonProxySave.Text = "プロキシ保存";
            this.colorButtonProxySave.UseVisualStyleBackColor = false;
            this.colorButtonProxySave.Click += new System.EventHandler(this.colorButtonProxySave_Click);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Meiryo UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label3.Location = new System.Drawing.Point(10, 425);
            this.label3.Name = "label3";
            this.label3.Text = "■システムファイル";
            // 
            // colorButtonImport
            // 
            this.colorButtonImport.BackColor = System.Drawing.Color.DarkSeaGreen;
            this.colorButtonImport.Cursor = System.Windows.Forms.Cursors.Hand;
            this.colorButtonImport.Font = new System.Drawing.Font("Meiryo UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.colorButtonImport.Location = new System.Drawing.Point(20, 455);
            this.colorButtonImport.Name = "colorButtonImport";
            this.colorButtonImport.Size = new System.Drawing.Size(160, 40);
            this.colorButtonImport.TabIndex = 13;
            this.colorButtonImport.Text = "インポート";
            this.colorButtonImport.UseVisualStyleBackColor = false;
            this.colorButtonImport.Click += new System.EventHandler(this.colorButtonImport_Click);
            // 
            // colorButtonBack
            // 
            this.colorButtonBack.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(192)))), ((int)(((byte)(192)))));
            this.colorButtonBack.Cursor = System.Windows.Forms.Cursors.Hand;
            this.colorButtonBack.Font = new System.Drawing.Font("Meiryo UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.colorButtonBack.Location = new System.Drawing.Point(528, 459);
            this.colorButtonBack.Name = "colorButtonBack";
            this.colorButtonBack.Size = new System.Drawing.Size(94, 36);
            this.colorButtonBack.TabIndex = 14;
            this.colorButtonBack.Text = "閉じる";
            this.colorButtonBack.UseVisualStyleBackColor = false;
            this.colorButtonBack.Click += new System.EventHandler(this.colorButtonBack_Click);
            // 
            // FormConfig
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(636, 510);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                this.label1, this.dataGridViewMailGroup, this.colorButtonNew, this.colorButtonEdit, this.colorButtonChange, this.colorButtonDelete,
                this.label2, this.checkBoxProxy, this.labelAddress, this.textBoxAddress, this.labelPort, this.textBoxPort, this.checkBoxAuth,
                this.labelUser, this.textBoxUser, this.labelPassword, this.textBoxPassword, this.colorButtonProxyTest, this.colorButtonProxySave,
                this.label3, this.colorButtonImport, this.colorButtonBack });
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "FormConfig";
            this.Text = "システム設定";
            this.VisibleChanged += new System.EventHandler(this.FormConfig_VisibleChanged);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewMailGroup)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
