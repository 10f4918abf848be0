/*
 * Shows one owner-drawn tab per group, each holding a UControlList, and keeps uCtrlDic keyed by
 * the same text as the tab so later calls can find a group's control by name. Public methods add,
 * rename, delete or refresh groups. mailnfoDBGet rebuilds addressDic and asks every control to
 * reload addresses, while filterDBGet asks each tab's control to reapply filters. Both reload
 * entry points marshal onto the UI thread with Invoke when called from another thread. A user
 * close only hides the form, so tabs and data persist.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace mjcheck4
{
    public partial class FormList : Form
    {
        private MainForm mainForm;
        private DataTable dt = new DataTable();

        /// <summary>
        /// Invariant: one entry per tab page, keyed by the tab's Text; setFilterDB and the rename
        /// and delete methods rely on this.
        /// </summary>
        private Dictionary<string, UControlList> uCtrlDic = new Dictionary<string, UControlList>();

        public string selectgname { get; set; } = string.Empty;
        /// <summary>
        /// Maps each mail group name to its list of addresses, rebuilt from scratch by
        /// setMailAddressDB.
        /// </summary>
        public Dictionary<string, List<string>> addressDic = new Dictionary<string, List<string>>();

        public FormList(MainForm mainForm)
        {
            InitializeComponent();
            this.mainForm = mainForm;
            (this.Height, this.Width) = mainForm.AdjustFormSize(this.Height, this.Width);
            this.StartPosition = FormStartPosition.Manual;
            this.Location = mainForm.GetScreenCenterPosition(this.Height, this.Width);

            // DrawMode変更
            ViewTabControl.DrawMode = TabDrawMode.OwnerDrawFixed;

            // サイズモードを「固定」から「デフォルト」に変更
            ViewTabControl.SizeMode = TabSizeMode.Normal;

            // DrawItemイベントハンドラ（後述）
            ViewTabControl.DrawItem += new DrawItemEventHandler(this.ViewTabControl_DrawItem);

            //フォームにタブコントロールを追加
            this.Controls.Add(ViewTabControl);

            // At this point uCtrlDic is still empty, so these calls only fill addressDic and check
            // that both tables can be read.
            mailnfoDBGet();
            filterDBGet();
        }
        private void ViewTabControl_DrawItem(Object sender, DrawItemEventArgs e)
        {
            TabControl tabControl = (TabControl)sender;
            // ページの文字列を取得
            string tabName = tabControl.TabPages[e.Index].Text;
            // The tab font is set when a tab is drawn. It is assigned only when it differs, since a
            // new font repaints the tabs and draws them again.
            System.Drawing.Font tabFont = new System.Drawing.Font("Meiryo UI", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            if (!tabControl.Font.Equals(tabFont))
            {
                tabControl.Font = tabFont;
            }

            Brush brush, textBrush;

            // The selected tab gets a light background and the others grey; the text is black
            // either way.
            if ((e.State & DrawItemState.Selected).Equals(DrawItemState.Selected))
            {
                brush = Brushes.AliceBlue;
                textBrush = Brushes.Black;
            }
            else
            {
                brush = Brushes.Gainsboro;
                textBrush = Brushes.Black;
            }
            StringFormat sf = new StringFormat();
            // 文字列の配置を中央に指定
            sf.Alignment = StringAlignment.Center;
            sf.LineAlignment = StringAlignment.Center;

            // The background fills the item bounds, then the name is centred in the tab rectangle.
            e.Graphics.FillRectangle(brush, e.Bounds);
            e.Graphics.DrawString(tabName, e.Font, textBrush, tabControl.GetTabRect(e.Index), sf);
        }
        /// <summary>
        /// Each new tab is added at the end, but the first tab is selected afterwards.
        /// Dictionary.Add throws on a name already used, so group names must be unique.
        /// </summary>
        public void groupCreate(string name)
        {
            TabPage tabPage = new TabPage();
            tabPage.Text = name;
            tabPage.BackColor = Color.Black;

            var uCtrl = new UControlList(tabPage.Text);
            uCtrl.Dock = DockStyle.Fill;
            tabPage.Controls.Add(uCtrl);
            ViewTabControl.TabPages.Add(tabPage);
            this.ViewTabControl.SelectedIndex = 0;
            uCtrlDic.Add(name, uCtrl);

            this.Refresh();

        }

        public void groupNameChange(string oldname, string newname)
        {
            // Only the first tab with the old name is renamed, and if none matches nothing
            // changes; the control is re-keyed under the new name before the old key is removed.
            for(int i = 0; i < ViewTabControl.TabPages.Count; i++)
            {
                if (ViewTabControl.TabPages[i].Text == oldname)
                {
                    ViewTabControl.TabPages[i].Text = newname;
                    uCtrlDic[newname] = uCtrlDic[oldname];
                    uCtrlDic.Remove(oldname);
                    break;
                }
            }
            this.Refresh();
        }

        public void groupDelete(string name)
        {
            int cntt = 0;

            // cntt tracks the position of t; the loop breaks right after RemoveAt because changing
            // the collection inside foreach would break the enumeration.
            foreach (TabPage t in ViewTabControl.TabPages)
            {
                if (t.Text == name)
                {
                    this.ViewTabControl.TabPages.RemoveAt(cntt);
                    uCtrlDic.Remove(name);
                    break;
                }
                cntt++;
            }
            this.Refresh();

        }

        public void groupAllDelete()
        {
            // Walking backwards keeps the remaining indices valid after each RemoveAt, and the key
            // is read before its tab is removed.
            for (int i = this.ViewTabControl.TabPages.Count - 1; i >= 0; i--)
            {
                uCtrlDic.Remove(this.ViewTabControl.TabPages[i].Text);
                this.ViewTabControl.TabPages.RemoveAt(i);
            }

        }

        public void groupSetInfoChange(string name)
        {
            // Unknown names are ignored apart from the repaint.
            if (uCtrlDic.Keys.Contains(name))
            {
                uCtrlDic[name].vulinfoDBGet();
            }
            this.Refresh();
        }

        private void setMailAddressDB()
        {
            // Cleared first so groups missing from the new result disappear.
            addressDic.Clear();

            (int resultCode, string errorMeg, DataTable dtQuery) = mainForm.getClassData().getTable("mail_address_belongs_to_mail_group");
            if (resultCode.Equals(0))
            {
                DataTable dt = dtQuery.Copy();
                // The guard matters because CopyToDataTable throws on an empty sequence.
                if (dt.Rows.Count > 0)
                {
                    // グループ内のメールアドレスの情報を取りまとめる
                    foreach (DataRow row in dt.AsEnumerable().GroupBy(r => r.Field<string>("mail_group_name")).Select(y => y.First()).CopyToDataTable().Rows)
                    {
                        // グループ毎にメールアドレスのリストをつくる
                        List<string> address = (from r in dt.AsEnumerable()
                                                where r["mail_group_name"].ToString() == row["mail_group_name"].ToString()
                                                select r["mail_address"].ToString()).ToList();
                        addressDic.Add(row["mail_group_name"].ToString(), address);
                    }
                }
            }
            else //DBエラー
            {
                MessageBox.Show(errorMeg, "E002_L001", MessageBoxButtons.OK);
                mainForm.applicationExit();
            }
            // Every control reloads its addresses, even after a failed read.
            foreach (var uCtrlList in uCtrlDic)
            {
                uCtrlList.Value.mailAddressDBGet();
            }
            this.Refresh();
        }
        public void mailnfoDBGet()
        {
            if (this.InvokeRequired)
            {
                // Invoke runs the load synchronously on the UI thread, so the caller returns only
                // after it finishes.
                Invoke(new setMailAddressDBDelegate(setMailAddressDB));
            }
            else
            {
                setMailAddressDB();
            }
        }
        private void setFilterDB()
        {
            (int resultCode, string errorMeg, DataTable dtQuery) = mainForm.getClassData().getTable("filter_vul");
            if (resultCode.Equals(0))
            {
                // Indexing by tab text throws if a tab has no matching uCtrlDic entry, which the
                // invariant on uCtrlDic prevents.
                foreach (TabPage tabPage in ViewTabControl.TabPages)
                {
                    this.uCtrlDic[tabPage.Text].filterSet();
                }
            }
            else //DBエラー
            {
                MessageBox.Show(errorMeg, "E002_L001", MessageBoxButtons.OK);
                mainForm.applicationExit();
            }
            this.Refresh();
        }

        public void filterDBGet()
        {
            if (this.InvokeRequired)
            {
                Invoke(new setFilterDBDelegate(setFilterDB));
            }
            else
            {
                setFilterDB();
            }
        }
        private delegate void setFilterDBDelegate();
        private delegate void setMailAddressDBDelegate();

        private void FormList_FormClosing(object sender, FormClosingEventArgs e)
        {//閉じるボタンを押したとき
            // A user close is cancelled and the form is hidden, keeping its tabs; other close
            // reasons proceed.
            if (e.CloseReason.Equals(CloseReason.UserClosing))
            {
                MainForm.MainFormInstance.getFormList().Hide();
                e.Cancel = true;
            }
        }
    }
}
