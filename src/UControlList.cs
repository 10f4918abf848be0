/*
 * A tab control that shows one vulnerability group's entries in a read-only grid, together with
 * the mail group notified for that group. The constructor builds the controls and then loads the
 * group's vulnerabilities and their new/update states through the MainForm instance into vulList.
 * filterSet then redraws the grid from that list without another database query. Each public
 * method first takes the group name from the parent's text when there is a parent, so the name
 * follows the tab. In isShown, text, date and flag checks must all pass, and an empty filter value
 * leaves a check open.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace mjcheck4
{
    /// <summary>
    /// 脆弱性一覧タブ/One tab of FormList: a group's vulnerabilities with their new/update state,
    /// narrowed by the group's filter_vul row, and the group's mail group.
    /// </summary>
    public class UControlList : UserControl
    {
        private string groupName;
        // 状態と脆弱性情報の組（フィルタ前）
        private List<(string state, DataRow vul)> vulList = new List<(string state, DataRow vul)>();
        private System.ComponentModel.IContainer components;
        public System.Windows.Forms.Label labelMail;
        public System.Windows.Forms.DataGridView dataGridViewList;

        // CVSS v3深刻度とフィルタ列の対応（未評価はyet）
        private static readonly Dictionary<string, string> severityColumn = new Dictionary<string, string>
        {
            { "Critical", "cvssv3_baseseverity_critical" },
            { "High", "cvssv3_baseseverity_high" },
            { "Medium", "cvssv3_baseseverity_medium" },
            { "Low", "cvssv3_baseseverity_low" },
            { "None", "cvssv3_baseseverity_none" },
        };

        public UControlList(string groupName)
        {
            InitializeComponent();
            this.groupName = groupName;

            // 作成時にグループの脆弱性情報と通知先を表示する
            vulinfoDBGet();
            mailAddressDBGet();
        }

        /// <summary>
        /// グループの脆弱性情報と新規・更新状態を取得して表示する
        /// </summary>
        public void vulinfoDBGet()
        {
            MainForm mainForm = MainForm.MainFormInstance;
            // Parent is still null during the constructor, so the name passed in is used there.
            groupName = Parent?.Text ?? groupName;
            DataTable vul = mainForm.getClassData().getVul(groupName).table;
            List<string> ids = vul.AsEnumerable().Select(r => r["vulinfo_id"].ToString()).ToList();
            var states = mainForm.getFormRetrieve().GetNewUpdateStateVul(groupName, ids);
            // States are matched to rows by position. If the lookup fails or returns fewer states
            // than rows, the remaining rows get an empty state, and isShown treats that as
            // new_update_other.
            vulList = vul.AsEnumerable().Select((r, i) => (states.returnValue == 0 && i < states.newUpdateStates.Count ? states.newUpdateStates[i] : "", r)).ToList();
            filterSet();
        }

        /// <summary>
        /// グループのfilter_vulの条件で一覧を絞り込む。空の条件は絞り込まない。
        /// </summary>
        public void filterSet()
        {
            groupName = Parent?.Text ?? groupName;
            var f = MainForm.MainFormInstance.getClassData().getFilterVul(groupName);
            // When the lookup fails or there is no filter_vul row, filter is null and every entry
            // is shown.
            DataRow filter = f.Item1 == 0 && f.Item3.Rows.Count > 0 ? f.Item3.Rows[0] : null;

            // Clearing first keeps repeated calls from adding the same rows again.
            dataGridViewList.Rows.Clear();
            foreach (var (state, vul) in vulList.Where(v => filter == null || isShown(filter, v.state, v.vul)))
            {
                // The values follow the order of the eight column headers. Split keeps only the
                // text before the first space, so "2024/01/05 0:00:00" shows as "2024/01/05".
                dataGridViewList.Rows.Add(state, vul["vulinfo_id"], vul["title"], vul["cvssv3_baseseverity_ja"], vul["date_first_published"].ToString().Split(' ')[0],
                    vul["date_last_updated"].ToString().Split(' ')[0], vul["date_public"].ToString().Split(' ')[0], vul["link"]);
            }
        }

        // フィルタの各条件を満たすか
        private static bool isShown(DataRow filter, string state, DataRow vul)
        {
            foreach (string column in new[] { "title", "description", "affected" })
            {
                // The match is a case-insensitive substring test. A title filter of "server" keeps
                // "Web Server 2.0", and an empty filter value never excludes an entry.
                if (filter[column].ToString() != "" && vul[column].ToString().IndexOf(filter[column].ToString(), StringComparison.OrdinalIgnoreCase) < 0)
                {
                    return false;
                }
            }
            foreach (string column in new[] { "date_first_published", "date_last_updated", "date_public" })
            {
                // The end of each window is stored in the same column name with "_end" added.
                if (!inWindow(vul[column], filter[column], filter[column + "_end"]))
                {
                    return false;
                }
            }
            // Any state other than "新規" or "更新", including an empty one, is checked against
            // new_update_other.
            string stateColumn = state == "新規" ? "new_update_new" : state == "更新" ? "new_update_update" : "new_update_other";
            string severity = vul["cvssv3_baseseverity"].ToString();
            // A severity that is not in the map, such as an empty value, uses
            // cvssv3_baseseverity_yet. Both the state flag and the severity flag must be on.
            return isOn(filter[stateColumn]) && isOn(filter[severityColumn.ContainsKey(severity) ? severityColumn[severity] : "cvssv3_baseseverity_yet"]);
        }

        // 日付が期間内か（空の始点・終点は制限なし）
        internal static bool inWindow(object value, object from, object to)
        {
            bool known = DateTime.TryParse(value.ToString(), out DateTime date);
            // A bound that does not parse sets no limit. A set bound rejects a value that does not
            // parse. Only the dates are compared, so times are ignored. For example, 2024-03-10
            // passes with a start of 2024-03-01 and no end, but fails with an end of 2024-03-05.
            return !((DateTime.TryParse(from.ToString(), out DateTime start) && (!known || date.Date < start.Date))
                || (DateTime.TryParse(to.ToString(), out DateTime end) && (!known || date.Date > end.Date)));
        }

        // 表示フラグ（空は絞り込みなし、0/falseは非表示）
        internal static bool isOn(object flag)
        {
            string value = flag.ToString().Trim();
            // Only "0" or "false", in any case and with surrounding spaces ignored, turn a flag
            // off. DBNull, an empty value and "1" all count as on.
            return !(value == "0" || value.Equals("false", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// グループの通知先メールグループとそのメールアドレスを表示する
        /// </summary>
        public void mailAddressDBGet()
        {
            groupName = Parent?.Text ?? groupName;
            MainForm mainForm = MainForm.MainFormInstance;
            var f = mainForm.getClassData().getFilterVul(groupName);
            string mailGroupName = f.Item1 == 0 && f.Item3.Rows.Count > 0 ? f.Item3.Rows[0]["mail_group_name"].ToString() : "";
            if (mailGroupName == "")
            {
                labelMail.Text = "■通知先メールグループ：なし";
                return;
            }
            // When addressDic has no entry for the name, address is null and the label shows the
            // name with empty parentheses.
            mainForm.getFormList().addressDic.TryGetValue(mailGroupName, out List<string> address);
            labelMail.Text = "■通知先メールグループ：" + mailGroupName + "（" + string.Join(", ", address ?? new List<string>()) + "）";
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
            this.dataGridViewList = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewList)).BeginInit();
            this.SuspendLayout();
            // 
            // labelMail
            // 
            this.labelMail.BackColor = System.Drawing.SystemColors.Control;
            this.labelMail.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelMail.Font = new System.Drawing.Font("Meiryo UI", 11F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.labelMail.Name = "labelMail";
            this.labelMail.Size = new System.Drawing.Size(1300, 30);
            this.labelMail.Text = "■通知先メールグループ：なし";
            this.labelMail.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // dataGridViewList
            // 
            this.dataGridViewList.AllowUserToAddRows = false;
            this.dataGridViewList.AllowUserToDeleteRows = false;
            this.dataGridViewList.BackgroundColor = System.Drawing.Color.White;
            this.dataGridViewList.ColumnCount = 8;
            this.dataGridViewList.Columns[0].HeaderText = "状態";
            this.dataGridViewList.Columns[0].Width = 60;
            this.dataGridViewList.Columns[1].HeaderText = "ID";
            this.dataGridViewList.Columns[1].Width = 160;
            this.dataGridViewList.Columns[2].HeaderText = "タイトル";
            this.dataGridViewList.Columns[2].Width = 480;
            this.dataGridViewList.Columns[3].HeaderText = "深刻度(CVSS v3)";
            this.dataGridViewList.Columns[3].Width = 120;
            this.dataGridViewList.Columns[4].HeaderText = "初回公開日";
            this.dataGridViewList.Columns[5].HeaderText = "最終更新日";
            this.dataGridViewList.Columns[6].HeaderText = "公表日";
            this.dataGridViewList.Columns[7].HeaderText = "リンク";
            this.dataGridViewList.Columns[7].Width = 300;
            this.dataGridViewList.DefaultCellStyle.Font = new System.Drawing.Font("Meiryo UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.dataGridViewList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridViewList.Name = "dataGridViewList";
            this.dataGridViewList.ReadOnly = true;
            this.dataGridViewList.RowHeadersVisible = false;
            this.dataGridViewList.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewList.TabIndex = 0;
            // 
            // UControlList
            // 
            this.Controls.Add(this.dataGridViewList);
            this.Controls.Add(this.labelMail);
            this.Name = "UControlList";
            this.Size = new System.Drawing.Size(1300, 700);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewList)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
