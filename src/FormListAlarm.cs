/*
 * Keeps a list of alert rows, each paired with a new/update state, and redraws the grid from it
 * whenever the alerts, the DEFAULT alert filter or the product filter is reloaded. alertinfoDBGet
 * builds the pairs, while filterDBGet and filterProductDBGet each replace one filter and redraw.
 * mailAddressDBGet only refreshes the label. These three public loaders re-run themselves on the
 * UI thread through Invoke when called from another thread. A user close only hides the form, so
 * the list and filters survive between showings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace mjcheck4
{
    /// <summary>
    /// 注意警戒情報一覧画面/Alert list: the alerts with their new/update state, narrowed by the
    /// DEFAULT filter_alert row and the enabled rows of filter_alert_product.
    /// </summary>
    public class FormListAlarm : Form
    {
        private MainForm mainForm;
        // 状態とアラート情報の組（フィルタ前）
        private List<(string state, DataRow alert)> alertList = new List<(string state, DataRow alert)>();
        /// <summary>
        /// Null when there is no DEFAULT row; isShown then applies only the product filter.
        /// </summary>
        private DataRow filterAlert;
        /// <summary>
        /// An empty list means no product narrowing at all.
        /// </summary>
        private List<string> filterProducts = new List<string>();
        private System.ComponentModel.IContainer components;
        public System.Windows.Forms.Label labelMail;
        public System.Windows.Forms.DataGridView dataGridViewAlert;

        private delegate void setListAlarmDelegate();

        public string selectgname { get; set; } = string.Empty;

        public FormListAlarm(MainForm mainForm)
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
        /// アラート情報と新規・更新状態を取得して表示する
        /// </summary>
        public void alertinfoDBGet()
        {
            DataTable alert = mainForm.getClassData().getTable("alert").table;
            List<string> ids = alert.AsEnumerable().Select(r => r["alert_id"].ToString()).ToList();
            // States are matched to alert rows by position, so state i belongs to row i of the
            // alert table.
            var states = mainForm.getFormRetrieve().GetNewUpdateStateAlert(ids);
            // A nonzero returnValue or a state list shorter than the table gives the row an empty
            // state, which isShown then judges by new_update_other.
            alertList = alert.AsEnumerable().Select((r, i) => (states.returnValue == 0 && i < states.newUpdateStates.Count ? states.newUpdateStates[i] : "", r)).ToList();
            listSet();
        }

        // 条件を満たすアラートを一覧に表示する
        private void listSet()
        {
            dataGridViewAlert.Rows.Clear();
            foreach (var (state, alert) in alertList.Where(a => isShown(a.state, a.alert)))
            {
                // Each date keeps only the text before its first space, which drops the time part;
                // a DBNull value becomes an empty cell.
                dataGridViewAlert.Rows.Add(state, alert["alert_id"], alert["title"], alert["level"], alert["item"],
                    alert["date_first_published"].ToString().Split(' ')[0], alert["date_last_updated"].ToString().Split(' ')[0]);
            }
        }

        // フィルタの各条件を満たすか（空の条件は絞り込まない）
        private bool isShown(string state, DataRow alert)
        {
            // Product names match as case-insensitive substrings of the item text, and one match
            // is enough; for example the filter "Windows" keeps an item reading "Microsoft windows
            // Server".
            if (filterProducts.Count > 0 && !filterProducts.Any(p => alert["item"].ToString().IndexOf(p, StringComparison.OrdinalIgnoreCase) >= 0))
            {
                return false;
            }
            if (filterAlert == null)
            {
                return true;
            }
            if (!UControlList.inWindow(alert["date_last_updated"], filterAlert["date_last_updated"], filterAlert["date_last_updated_end"]))
            {
                return false;
            }
            // Any state other than 新規 or 更新, including the empty state from a failed lookup, is
            // governed by new_update_other.
            string stateColumn = state == "新規" ? "new_update_new" : state == "更新" ? "new_update_update" : "new_update_other";
            string levelColumn = "level_" + alert["level"].ToString().ToLower();
            // A level with no matching column passes; for example level "High" looks up level_high
            // and is shown if filter_alert has no such column.
            return UControlList.isOn(filterAlert[stateColumn]) && (!filterAlert.Table.Columns.Contains(levelColumn) || UControlList.isOn(filterAlert[levelColumn]));
        }

        private void setFilterDB()
        {
            // 後の読み込みで消されないよう写しの行を持つ
            filterAlert = mainForm.getClassData().getTable("filter_alert").table.Copy().AsEnumerable().FirstOrDefault(r => r["name"].ToString() == "DEFAULT");
            listSet();
        }

        /// <summary>
        /// DEFAULTのfilter_alertの条件を読み込み一覧を絞り込む
        /// </summary>
        public void filterDBGet()
        {
            // Invoke blocks the calling thread until setFilterDB has run on the UI thread, and the
            // return stops it from running a second time here.
            if (InvokeRequired)
            {
                Invoke(new setListAlarmDelegate(setFilterDB));
                return;
            }
            setFilterDB();
        }

        private void setFilterProductDB()
        {
            // Rows whose filter_enabled is empty are dropped before isOn is consulted.
            filterProducts = mainForm.getClassData().getTable("filter_alert_product").table.AsEnumerable()
                .Where(r => r["filter_enabled"].ToString() != "" && UControlList.isOn(r["filter_enabled"])).Select(r => r["product_name"].ToString()).ToList();
            listSet();
        }

        /// <summary>
        /// 有効なfilter_alert_productの製品で一覧を絞り込む（有効な製品がなければ絞り込まない）
        /// </summary>
        public void filterProductDBGet()
        {
            if (InvokeRequired)
            {
                Invoke(new setListAlarmDelegate(setFilterProductDB));
                return;
            }
            setFilterProductDB();
        }

        private void setMailAddressDB()
        {
            // This reads the live filter_alert table, not a copy. A missing DEFAULT row or an
            // empty group name shows "なし".
            DataRow filter = mainForm.getClassData().getTable("filter_alert").table.AsEnumerable().FirstOrDefault(r => r["name"].ToString() == "DEFAULT");
            string mailGroupName = filter?["mail_group_name"].ToString() ?? "";
            if (mailGroupName == "")
            {
                labelMail.Text = "■通知先メールグループ：なし";
                return;
            }
            // Item3 is read as a table with a mail_address column, and the addresses are joined
            // with commas inside the label.
            var address = mainForm.getClassData().getMailAddress(mailGroupName).Item3.AsEnumerable().Select(r => r["mail_address"].ToString());
            labelMail.Text = "■通知先メールグループ：" + mailGroupName + "（" + string.Join(", ", address) + "）";
        }

        /// <summary>
        /// 注意警戒情報の通知先メールグループとそのメールアドレスを表示する
        /// </summary>
        public void mailAddressDBGet()
        {
            if (InvokeRequired)
            {
                Invoke(new setListAlarmDelegate(setMailAddressDB));
                return;
            }
            setMailAddressDB();
        }

        //画面×ボタン押下時処理
        private void FormListAlarm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a close by the user is cancelled and turned into Hide; any other close reason
            // lets the form close and be disposed.
            if (e.CloseReason.Equals(CloseReason.UserClosing))
            {
                Hide();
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
            this.labelMail = new System.Windows.Forms.Label();
            this.dataGridViewAlert = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewAlert)).BeginInit();
            this.SuspendLayout();
            // 
            // labelMail
            // 
            this.labelMail.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelMail.Font = new System.Drawing.Font("Meiryo UI", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.labelMail.Name = "labelMail";
            this.labelMail.Size = new System.Drawing.Size(1100, 30);
            this.labelMail.Text = "■通知先メールグループ：なし";
            this.labelMail.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // dataGridViewAlert
            // 
            this.dataGridViewAlert.AllowUserToAddRows = false;
            this.dataGridViewAlert.AllowUserToDeleteRows = false;
            this.dataGridViewAlert.BackgroundColor = System.Drawing.Color.White;
            this.dataGridViewAlert.ColumnCount = 7;
            this.dataGridViewAlert.Columns[0].HeaderText = "状態";
            this.dataGridViewAlert.Columns[0].Width = 60;
            this.dataGridViewAlert.Columns[1].HeaderText = "ID";
            this.dataGridViewAlert.Columns[1].Width = 180;
            this.dataGridViewAlert.Columns[2].HeaderText = "タイトル";
            this.dataGridViewAlert.Columns[2].Width = 420;
            this.dataGridViewAlert.Columns[3].HeaderText = "レベル";
            this.dataGridViewAlert.Columns[4].HeaderText = "対象製品";
            this.dataGridViewAlert.Columns[4].Width = 160;
            this.dataGridViewAlert.Columns[5].HeaderText = "初回公開日";
            this.dataGridViewAlert.Columns[6].HeaderText = "最終更新日";
            this.dataGridViewAlert.DefaultCellStyle.Font = new System.Drawing.Font("Meiryo UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.dataGridViewAlert.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridViewAlert.Name = "dataGridViewAlert";
            this.dataGridViewAlert.ReadOnly = true;
            this.dataGridViewAlert.RowHeadersVisible = false;
            this.dataGridViewAlert.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewAlert.TabIndex = 0;
            // 
            // FormListAlarm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1100, 560);
            this.Controls.Add(this.dataGridViewAlert);
            this.Controls.Add(this.labelMail);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "FormListAlarm";
            this.Text = "注意警戒情報";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormListAlarm_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewAlert)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
