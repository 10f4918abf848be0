/*
 * Main window that summarises collected vulnerability and alert data and gives access to every
 * other form. The constructor creates each child form once, passing this form, and stores them in
 * static fields that the getters hand out. The 全収集 button runs AllCollect and then collectInfo.
 * AllCollect runs StartUpRetrieve inside a FormWaiting dialog, then UpdateScreen, whose updateAll
 * reloads the menu, the alert and vulnerability count grids and the list forms from ClassData
 * tables. collectInfo runs RetrieveNotification and shows whatever message it left in information.
 * The refresh methods go through Invoke wrappers, and the Paint handlers draw a caption across two
 * count columns in the 50-pixel header rows set up by dataGridViewInit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace mjcheck4
{
/// <summary>
/// mjcheckメインフォームクラス/mjcheck main form class
/// </summary>
public partial class MainForm : Form
{
    /// <summary>
    /// Static, so a second MainForm would replace the forms that every instance's getters return;
    /// the constructor fills all of them.
    /// </summary>
    private static FormAddVulMenu formAddMenu;
    private static FormAddVulMain formAddVulMain;
    private static FormAddSBOM formAddSBOM;
    private static FormOutputSBOM formOutputSBOM;
    private static FormAddProduct formAddProduct;
    private static FormList formList;
    private static FormListAlarm formListAlarm;
    private static FormConfig formConfig;
    private static FormMailGroup formMailGroup;
    private static FormGroupName formGroupName;
    private static FormDebug formDebug;
    private static FormRetrieve formRetrieve;
    private static ClassData classData;
    private static FormInfo formInfo;

    /// <summary>
    /// Assigned in MainForm_Load, so it stays null until the form has loaded.
    /// </summary>
    public static MainForm MainFormInstance { get; set; } = null;
    
    /// <summary>
    /// Read once in the constructor: while false, as initialised here, the title is shown and the
    /// debug, collect, time and grid controls are hidden.
    /// </summary>
    public bool debug = false;

    // JVN iPediaから取得した通知情報のメッセージ
    private string information = "";

    /// <summary>
    /// Parameterless delegate types that let the private set* methods be passed to Invoke by the
    /// public wrappers below.
    /// </summary>
    private delegate void setAddMenuInitDelegate();
    private delegate void setAlertIniSetDelegate();
    private delegate void setVulFilterDBDelegate();
    private delegate void setVulInitSetDelegate();

    /// <summary>
    /// メインフォームのコンストラクタでフォーム及び画面初期設定/Main form's constructor sets the form and initial screen settings
    /// </summary>
    public MainForm()
    {
        // Must come first, because dataGridViewInit and the size and position code below use the
        // controls and size it creates.
        InitializeComponent();

        // 新規・更新情報を表示するグリッドビューの初期化
        dataGridViewInit();

        // 画面の作業スペースに合わせてフォームサイズを調整
        (int, int) r = AdjustFormSize(Height, Width);

        // The size it sets is clamped to the screen's working area, e.g. a height of 411 on a
        // 400-pixel-high working area becomes 400.
        Height = r.Item1;
        Width = r.Item2;

        // Manual start position makes Windows use the Location set on the next line instead of its
        // default placement.
        StartPosition = FormStartPosition.Manual;
        // Centring uses the size after clamping, so a clamped form lands at the working area's
        // top-left edge on that axis.
        Location = GetScreenCenterPosition(this.Height, this.Width);

        // 脆弱性インスタンスを作成
        classData = new ClassData(this);

        // JVN iPediaから受信するためのフォームのインスタンス
        formRetrieve = new FormRetrieve(this);

        // フォームメニューのインスタンスを作成
        formAddMenu = new FormAddVulMenu(this);

        // 脆弱性情報登録画面インスタンス
        formAddVulMain = new FormAddVulMain(this);

        // SBOM情報更新画面インスタンス
        formAddSBOM = new FormAddSBOM(this);

        // SBOM情報出力画面インスタンス
        formOutputSBOM = new FormOutputSBOM(this);

        // 製品情報追加画面インスタンス
        formAddProduct = new FormAddProduct(this);

        // 脆弱性一覧表示画面のインスタンスを作成
        formList = new FormList(this);

        // 注意警戒情報一覧表示画面のインスタンスを作成
        formListAlarm = new FormListAlarm(this);

        // コンフィグ画面のインスタンスを作成
        formConfig = new FormConfig(this);

        // アラートメール登録画面のインスタンスを作成
        formMailGroup = new FormMailGroup(this);

        // グループ名更新フォームのインスタンスを作成
        formGroupName = new FormGroupName(this);

        // 情報通知用フォーム
        formInfo = new FormInfo(this);

        // 取得データ確認フォームのインスタンス作成
        formDebug = new FormDebug(this);

        // With debug false, only the title and the left-hand buttons stay visible; the grids and
        // labels are hidden.
        if (debug)
        {
            labelTitle.Visible = false;
        }
        else
        {
            labelTitle.Visible = true;
            buttonDebug.Visible = false;
            buttonAllCollect.Visible = false;
            labelTime.Visible = false;
            label3.Visible = false;
            label2.Visible = false;
            dataGridViewVulCh.Visible = false;
            dataGridViewAlertCh.Visible = false;
        }

        // タイトルにバージョン情報を追加
        var version = classData.getVersion();
        
        // Replaces the window title set in InitializeComponent with one that carries the third
        // item of ClassData's version tuple.
        Text = "mjcheck4Setup (version : " + version.Item3 + ")";
    }

    // 脆弱性情報初期化データのセット
    // gridview、脆弱性情報のExpanderタブの値をデータベースから取得して設定
    private void setVulInitSet()
    {
        // Any exception in the rebuild shows E021_L001 and calls applicationExit.
        try
        {
            // 画面上の脆弱性グループ情報のリストをクリアする。
            dataGridViewVulCh.Rows.Clear();

            // 脆弱性一覧画面(Form)の脆弱性グループ情報のリストに格納されている脆弱性グループ名情報をクリアする。
            formList.groupAllDelete();

            // 脆弱性グループ情報初期化
            var dt = new System.Data.DataTable();

            // getTable returns a result code, a message and a table; a result of 0 is the only
            // case that fills the grid.
            var gdb = getClassData().getTable("vul_group");

            // データベースからvul_groupテーブルから取得したデータをリストに変換格納する。
            if (gdb.result == 0)
            {
                // The loop reads from a copy of the returned table.
                dt = gdb.table.Copy();

                // With no groups, the red notice asking for group setup replaces the grid.
                if (dt.Rows.Count < 1)
                {
                    labelNotify.Visible = true;
                    dataGridViewVulCh.Visible = false;
                }
                else
                {
                    labelNotify.Visible = false;
                    dataGridViewVulCh.Visible = true;

                    // Holds "new!" for groups whose new column is 1; it is passed on to
                    // dataGridViewVulChUpdate as newUpdate.
                    var x = "";

                    // 脆弱性一覧画面(FormList)の脆弱性グループ名情報のリストに格納する
                    foreach (DataRow o in dt.Rows)
                    {
                        // 脆弱性グループ名を脆弱性一覧画面のグループ名リストに保存する時に、値をNewか、なしに判定する。
                        if (Convert.ToInt32(o["new"]) == 1)
                        {
                            x = "new!";
                        }
                        else
                        {
                            x = "";
                        }
                    
                        // 脆弱性情報から脆弱性情報IDのリストを取得
                        var s1 = getClassData().getVul(o["group_name"].ToString());
                    
                        // Collects each vulinfo_id of the group in table row order, for the
                        // new/update check that follows.
                        var idx = 0;
                        var l = new List<string>();
                    
                        foreach (DataRow i in s1.table.Rows)
                        {
                            l.Add(s1.table.Rows[idx]["vulinfo_id"].ToString());
                            idx++;
                        }

                        // 脆弱性情報IDのリストから新規、更新、なしの切り分けを取得
                        (int result, string message, string functionCode, List<string> updatekind) s2 = formRetrieve.GetNewUpdateStateVul(o["group_name"].ToString(), l);

                        // 取得結果cntがなければまたは0件の場合脆弱性情報IDのリストをカウントだけする
                        if (!s2.result.Equals(0) || s2.updatekind.Count < 1)
                        {
                            // When the check fails or returns no kinds, only the total is shown,
                            // e.g. "0件", "0件", "7件" for a group with 7 records.
                            dataGridViewVulChUpdate(x, o["group_name"].ToString(),
                                0, 0, s1.table.Rows.Count);
                        }
                        else
                        {
                            // Counts "新規" and "更新" entries separately, e.g. kinds [新規, 更新, 新規]
                            // with 5 records give "2件", "1件", "5件". The grid was cleared above, so
                            // each group adds a new row.
                            dataGridViewVulChUpdate(x, o["group_name"].ToString(),
                                s2.updatekind.Where(k => k == "新規").Count(),
                                s2.updatekind.Where(k => k == "更新").Count(), s1.table.Rows.Count);
                        }
                    }
                }
            }
            else
            {
                // A failed vul_group read shows the table message under E015_L001 and exits.
                // Application.Exit returns to the caller, so the timestamp step below still runs.
                MessageBox.Show(gdb.message, "E015_L001", MessageBoxButtons.OK);
                applicationExit();
            }

            // Only row 0 of retrieved_time is read; a table with no rows throws into the catch
            // below.
            var rt = getClassData().getTable("retrieved_time");

            string bef;
            string tim;

            // NULLの場合の判定
            if (rt.table.Rows[0]["time_before_last"].ToString() == "")
            {
                // An empty time_before_last shows as a dash followed by padding spaces before the
                // second caption.
                bef = " -                                   ";
            }
            else
            {
                bef = rt.table.Rows[0]["time_before_last"].ToString();
            }

            if (rt.table.Rows[0]["last_time"].ToString() == "")
            {
                // An empty last_time shows as a plain dash.
                tim = " -";
            }
            else
            {
                tim = rt.table.Rows[0]["last_time"].ToString();
            }

            // Combines both timestamps into the single line shown above the vulnerability grid.
            labelTime.Text = "前回収集：" + bef + "  今回収集：" + tim;
        }
        catch (Exception e)
        {
            MessageBox.Show(e.Message, "E021_L001", MessageBoxButtons.OK);
            applicationExit();
        }
    }

    public void vulInitSet()
    {
        // Called from another thread, Invoke runs setVulInitSet on the thread that owns the form
        // and waits for it to finish; otherwise it runs directly.
        if (InvokeRequired)
        {
            Invoke(new setVulInitSetDelegate(setVulInitSet));
            return;
        }
        
        setVulInitSet();
    }

    // 情報通知を格納したDataGridViewの更新
    // 注意警戒情報初期化データのセット
    private void setAlertIniSet()
    {
        try
        {
            // Cleared first, because each call adds exactly one summary row.
            dataGridViewAlertCh.Rows.Clear();

            // Reloads the alert list form's data before the counts are computed here.
            formListAlarm.alertinfoDBGet();

            var adb = getClassData().getTable("alert");

            // Collects every alert_id in row order for GetNewUpdateStateAlert.
            var idx = 0;
            var l = new List<string>();

            foreach (DataRow i in adb.table.Rows)
            {
                l.Add(adb.table.Rows[idx]["alert_id"].ToString());
                idx++;
            }

            // JVN iPediaから取得したデータの新規・更新の切り分けを取得
            (int result, string message, string functionCode, List<string> updatekind) s = formRetrieve.GetNewUpdateStateAlert(l);

            // 取得結果resultがエラー又はupdatekindが0件の場合idのリストのカウントのみ行う。
            if (!s.result.Equals(0) || s.updatekind.Count < 1)
            {
                // When the check fails or returns nothing, only the total is real, e.g. "0件",
                // "0件", "12件".
                dataGridViewAlertCh.Rows.Add("0件", "0件", adb.table.Rows.Count + "件");
            }
            else
            {
                // Counts the kinds returned, e.g. [新規, 新規, 更新] with 12 alerts give "2件", "1件",
                // "12件".
                dataGridViewAlertCh.Rows.Add(s.updatekind.Where(x => x == "新規").Count() + "件", 
                    s.updatekind.Where(x => x == "更新").Count() + "件",
                    adb.table.Rows.Count + "件");
            }
        }
        catch (Exception e)
        {
            // Any exception shows E021_L001 and calls applicationExit.
            MessageBox.Show(e.Message, "E021_L001", MessageBoxButtons.OK);
            applicationExit();
        }
    }

    public void alertIniSet()
    {
        if (InvokeRequired)
        {
            // Same marshalling as vulInitSet: Invoke runs setAlertIniSet on the form's thread and
            // waits for it.
            Invoke(new setAlertIniSetDelegate(setAlertIniSet));
            return;
        }
        
        setAlertIniSet();
    }

    // フォームメニューの初期化
    private void setAddMenuInit()
    {
        // フォームメニュー画面のDataGridViewの要素を取得
        formAddMenu.groupinfoDBGet();
    }

    public void addMenuInitSet()
    {
        if (InvokeRequired)
        {
            // Invoke runs the menu reload on the form's thread when the caller is on another
            // thread.
            Invoke(new setAddMenuInitDelegate(setAddMenuInit));
            return;
        }
        
        setAddMenuInit();
    }

    // 脆弱性情報フィルタの初期化
    private void setVulFilterDB()
    {
        // Reloads the filter data held by the vulnerability list form.
        formList.filterDBGet();
    }

    public void getVulFilterDB()
    {
        if (InvokeRequired)
        {
            // Invoke runs the filter reload on the form's thread when the caller is on another
            // thread.
            Invoke(new setVulFilterDBDelegate(setVulFilterDB));
            return;
        }
        
        setVulFilterDB();
    }

    // 脆弱性情報の中グループ名一の更新
    public void dataGridViewVulGroupNameChange(string oldname, string newname)
    {
        // Matches the exact text in column 0 and renames only the first matching row, then tells
        // the list form about the rename.
        for (var i = 0; i < dataGridViewVulCh.Rows.Count; i++)
        {
            // 変更対象のレコードをDatagridviewから探索する
            if (oldname.Equals(dataGridViewVulCh.Rows[i].Cells[0].Value.ToString()))
            {
                // 該当のグループ名を変更する
                dataGridViewVulCh.Rows[i].Cells[0].Value = newname;

                // 脆弱性情報一覧画面の脆弱性グループ名情報リストを更新
                // また新規・更新・全体の件数情報も更新
                formList.groupNameChange(oldname, newname);
                break;
            }
        }
    }

    // 脆弱性情報の中新規・更新数の更新
    public void dataGridViewVulChUpdate(string newUpdate, string name, int newcount, int updatecount, int allcout)
    {
        // Stays -1 when no row has this group name, which selects the add branch below.
        var idx = -1;

        for (var i = 0; i < dataGridViewVulCh.Rows.Count; i++)
        {
            // 引数のグループ名に該当するレコードをDatagridviewから探索する
            if (name.Equals(dataGridViewVulCh.Rows[i].Cells[0].Value.ToString()))
            {
                idx = i;
                break;
            }
        }

        // 該当のグループ名が見つからなかった場合は表示のGridViewに追加する
        if (idx.Equals(-1))
        {
            // Five values fill the four count columns plus the button column, whose caption comes
            // from the column's own text. The list form gets a matching group.
            dataGridViewVulCh.Rows.Add(name, newcount + "件", updatecount + "件", allcout + "件", "");
            formList.groupCreate(name);
        }
        // 該当のグループ名が見つかった場合は件数情報等を更新する
        else
        {
            // Rewrites the name and the three counts in place, e.g. "A", "2件", "1件", "5件", then
            // asks the list form to refresh that group.
            dataGridViewVulCh.Rows[idx].Cells[0].Value        = name;
            dataGridViewVulCh.Rows[idx].Cells[1].Value        = newcount + "件";
            dataGridViewVulCh.Rows[idx].Cells[2].Value        = updatecount + "件";
            dataGridViewVulCh.Rows[idx].Cells[3].Value        = allcout + "件";
            formList.groupSetInfoChange(name);
        }
    }

    // 脆弱性一覧のGridViewの特定レコードを削除する
    public void dataGridViewVulChDelete(string name)
    {
        // Only the first row with this name is removed; the break stops the loop right after
        // RemoveAt shifts the later rows.
        for (var i = 0; i < dataGridViewVulCh.Rows.Count; i++)
        {
            // 変更対象のレコードをDatagridviewから探索する
            if (name.Equals(dataGridViewVulCh.Rows[i].Cells[0].Value.ToString()))
            {
                // gridviewの該当の行を削除
                dataGridViewVulCh.Rows.RemoveAt(i);
                // Keeps the list form's group list in step with the grid row just removed.
                formList.groupDelete(name);
                break;
            }
        }
    }

    /// <summary>
    /// アプリケーションを終了する/Quit the application
    /// </summary>
    public void applicationExit()
    {
        // Application.Exit returns to its caller, so code after a call to applicationExit still
        // runs.
        Application.Exit();
    }


    /// <summary>
    /// These getters give other forms, which receive this MainForm, access to the single instances
    /// created in the constructor.
    /// </summary>
    public FormAddVulMenu getFormAddMenu()
    {
        return formAddMenu;
    }

    public FormAddVulMain getFormAddVulMain()
    {
        return formAddVulMain;
    }

    public FormAddSBOM getFormAddSBOM()
    {
        return formAddSBOM;
    }

    public FormOutputSBOM getFormOutputSBOM()
    {
        return formOutputSBOM;
    }
    
    public FormAddProduct getFormAddProduct()
    {
        return formAddProduct;
    }

    public FormList getFormList()
    {
        return formList;
    }

    public FormListAlarm getFormListAlarm()
    {
        return formListAlarm;
    }

    public FormMailGroup getFormMailGroup()
    {
        return formMailGroup;
    }

    public FormConfig getFormConfig()
    {
        return formConfig;
    }

    public FormGroupName getFormGroupName()
    {
        return formGroupName;
    }

    public FormRetrieve getFormRetrieve()
    {
        return formRetrieve;
    }

    public FormInfo getFormInfo()
    {
        return formInfo;
    }

    /// <summary>
    /// Internal accessor for the shared ClassData through which every database read and write in
    /// this form passes.
    /// </summary>
    internal ClassData getClassData()
    {
        return classData;
    }

    // 新規・更新情報を表示するグリッドビューの初期化
    private void dataGridViewInit()
    {
        // 脆弱性情報のグリッドビューの設定
        dataGridViewVulCh.DefaultCellStyle.Font = new Font("Meiryo UI", 11, FontStyle.Regular);

        // 読み取り専用にする
        dataGridViewVulCh.ReadOnly = true;

        // デフォルトの行の高さを設定
        dataGridViewVulCh.RowTemplate.Height = 25;

        // 横列の数を設定
        dataGridViewVulCh.ColumnCount = 4;

        // 横列の名前を設定
        dataGridViewVulCh.Columns[0].HeaderText = "グループ";
        // Column 0 holds the group name, columns 1 to 3 hold count texts such as "2件", and column
        // 4, added below, is the button column.
        dataGridViewVulCh.Columns[1].HeaderText = "新規";
        dataGridViewVulCh.Columns[2].HeaderText = "更新";
        dataGridViewVulCh.Columns[3].HeaderText = "全体";

        // Only the new and update columns lose sorting; the group and total columns can still be
        // sorted by a header click.
        dataGridViewVulCh.Columns[1].SortMode = DataGridViewColumnSortMode.NotSortable;
        dataGridViewVulCh.Columns[2].SortMode = DataGridViewColumnSortMode.NotSortable;

        // Columns 1 and 2 are bottom-aligned so their captions sit under the shared caption that
        // dataGridViewVulCh_Paint draws in the top half of the header.
        for (var i = 0; i < 4; i++)
        {
            if (i == 1 || i == 2)
            {
                dataGridViewVulCh.Columns[i].HeaderCell.Style.Alignment = DataGridViewContentAlignment.BottomCenter;
            }
            else
            {
                dataGridViewVulCh.Columns[i].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            }

            dataGridViewVulCh.Columns[i].HeaderCell.Style.Font = new Font(
                "Meiryo UI",
                11,
                FontStyle.Regular);
        }

        // 横幅を設定
        // センタリングの際に使用
        dataGridViewVulCh.Columns[0].Width = 250;
        // The 80-pixel widths matter for the Paint handler, which doubles column 1's width to span
        // columns 1 and 2.
        dataGridViewVulCh.Columns[1].Width = 80;
        dataGridViewVulCh.Columns[2].Width = 80;
        dataGridViewVulCh.Columns[3].Width = 80;

        // ボタンカラムの作成
        var vulcbc = new DataGridViewButtonColumn();

        // ボタンの表示名を設定
        vulcbc.Text = "確認";

        // すべて同じ文字をボタンに表示する場合
        vulcbc.UseColumnTextForButtonValue = true;

        // 集成DataGridViewにボタン列を追加
        dataGridViewVulCh.Columns.Add(vulcbc);

        // ボタンカラムに幅を自動設定し埋める。
        dataGridViewVulCh.Columns[4].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

        // ユーザー側による行の追加を認めるかどうか
        dataGridViewVulCh.AllowUserToAddRows = false;

        // ユーザー側による行の削除を認めるかどうか
        dataGridViewVulCh.AllowUserToDeleteRows = false;

        // CellStyleプロパティの設定を有効にするかどうか。Trueにするとスタイル設定できない
        dataGridViewVulCh.EnableHeadersVisualStyles = false;

        // ヘッダーセルのデフォルトのスタイル設定
        dataGridViewVulCh.ColumnHeadersDefaultCellStyle.BackColor = Color.FromArgb(255, 222, 235, 247);

        // 表示する行にかかわらず常に行見出しを表示するかどうか
        dataGridViewVulCh.RowHeadersVisible = false;

        // 列見出しの表示をする
        dataGridViewVulCh.ColumnHeadersVisible = true;

        // 列ヘッダーの高さをサイズ変更不可にする
        dataGridViewVulCh.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;

        // 新規情報・更新情報のデータグリッドビューの行見出しに設定した書式設定のサイズ変更ができないようにしているだけ
        dataGridViewVulCh.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;

        // ヘッダーセルの高さを数字で指定。行間隔いじるのに必須
        dataGridViewVulCh.ColumnHeadersHeight = 50;

        // 一つの行しか選択できないようにする
        dataGridViewVulCh.MultiSelect = false;
        // Cell selection together with MultiSelect off lets only one cell be selected at a time.
        dataGridViewVulCh.SelectionMode = DataGridViewSelectionMode.CellSelect;

        // ユーザーによるボタンカラムの横幅変更を認める。
        // 表示の都合上必要なのでTrueで
        dataGridViewVulCh.AllowUserToResizeColumns = true;
        dataGridViewVulCh.AllowUserToResizeRows = true;

        // グループ名選択による初期化・初期状態ではグレーで表示されているため、初期化したいうえで必要
        dataGridViewVulCh.ClearSelection();

        // 注意警戒情報のグリッドビューの設定
        // 読み取り専用にする
        dataGridViewAlertCh.ReadOnly = true;

        // Alert grid: one summary row whose columns are new, update and total, plus a button
        // column added at index 3.
        dataGridViewAlertCh.RowTemplate.Height = 25;

        dataGridViewAlertCh.DefaultCellStyle.Font = new Font("Meiryo UI", 11, FontStyle.Regular);

        // 横列の数を設定
        dataGridViewAlertCh.ColumnCount = 3;

        // 横列の名前を設定
        dataGridViewAlertCh.Columns[0].HeaderText = "新規";
        dataGridViewAlertCh.Columns[1].HeaderText = "更新";
        dataGridViewAlertCh.Columns[2].HeaderText = "全体";

        // ユーザーがクリックしてもヘッダーセルの並べ替えを行わないようにする
        dataGridViewAlertCh.Columns[0].SortMode = DataGridViewColumnSortMode.NotSortable;
        dataGridViewAlertCh.Columns[1].SortMode = DataGridViewColumnSortMode.NotSortable;
        // All three count columns are unsortable, which keeps the single row's layout fixed.
        dataGridViewAlertCh.Columns[2].SortMode = DataGridViewColumnSortMode.NotSortable;

        // Columns 0 and 1 are bottom-aligned, leaving the top half of their header for the caption
        // drawn in dataGridViewAlertCh_Paint; the total column is centred.
        for (var i = 0; i < 3; i++)
        {
            if (i == 2)
            {
                dataGridViewAlertCh.Columns[i].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
                dataGridViewAlertCh.Columns[i].HeaderCell.Style.Font = new Font("Meiryo UI", 11, FontStyle.Regular);
            }
            else
            {
                dataGridViewAlertCh.Columns[i].HeaderCell.Style.Alignment = DataGridViewContentAlignment.BottomCenter;
                dataGridViewAlertCh.Columns[i].HeaderCell.Style.Font = new Font("Meiryo UI", 11, FontStyle.Regular);
            }
        }

        // ボタンカラムの追加
        var alertbc = new DataGridViewButtonColumn();

        // ボタンの表示名を設定
        alertbc.Text = "確認";

        // すべて同じ文字をボタンに表示する場合
        alertbc.UseColumnTextForButtonValue = true;

        // 通知情報DataGridViewにボタン列を追加
        dataGridViewAlertCh.Columns.Add(alertbc);

        // ユーザー側による行の追加を認めるかどうか
        dataGridViewAlertCh.AllowUserToAddRows = false;

        // ユーザー側による行の削除を認めるかどうか
        dataGridViewAlertCh.AllowUserToDeleteRows = false;

        // CellStyleプロパティの設定を有効にするかどうか
        dataGridViewAlertCh.EnableHeadersVisualStyles = false;

        // ヘッダーセルのデフォルトのスタイル設定
        dataGridViewAlertCh.ColumnHeadersDefaultCellStyle.BackColor = Color.FromArgb(255, 222, 235, 247);

        // 表示する行にかかわらず常に行見出しを表示するかどうか
        dataGridViewAlertCh.RowHeadersVisible = false;

        // 列見出しの表示をする
        dataGridViewAlertCh.ColumnHeadersVisible = true;

        // 列ヘッダーの高さをサイズ変更不可にする
        dataGridViewAlertCh.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;

        // 行ヘッダーの幅が自動サイズ変更モードに変更されないようにする
        dataGridViewAlertCh.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;

        // ヘッダーセルの高さを数字で指定。行間隔いじるのに必須
        dataGridViewAlertCh.ColumnHeadersHeight = 50;

        // 一つの行しか選択できないようにする
        dataGridViewAlertCh.MultiSelect = false;
        dataGridViewAlertCh.SelectionMode = DataGridViewSelectionMode.CellSelect;

        // ユーザーによるボタンカラムの横幅変更を認める
        dataGridViewAlertCh.AllowUserToResizeColumns = true;
        // Unlike the vulnerability grid, rows here cannot be resized by the user.
        dataGridViewAlertCh.AllowUserToResizeRows    = false;

        dataGridViewAlertCh.ClearSelection();
    }

    /// <summary>
    /// mjcheck起動時のJVN iPediaから情報取得を行う/Get information from JVN iPedia at mjcheck startup
    /// </summary>
    public void StartUpRetrieve()
    {
        // Any exception shows E002_L001, calls applicationExit and clears information.
        try
        {
            (int code, string message, string errorMessageHead) rs = formRetrieve.StartUpRetrieveAndReretrieve();

            // 返り値が0以外の場合はエラー処理か再起動かを確認する。
            if (!rs.code.Equals(0))
            {
                // Codes above 100 are fatal: 100 is subtracted and "_L00" is used, e.g. 103 gives
                // the title head + "_L003". Other non-zero codes keep "_S00", e.g. 5 gives
                // "_S005".
                var code = rs.code;
                var icon = "_S00";

                if (code > 100)
                {
                    code -= 100;
                    icon =  "_L00";
                    
                    MessageBox.Show(rs.message, rs.errorMessageHead + icon + code, MessageBoxButtons.OK);

                    applicationExit();
                    
                    information = "";
                }
                else
                {
                    // プロキシ設定の値を取得
                    var pcdb = classData.getTable("proxy");
                    // The proxy table is copied so the flags can be switched off and passed to
                    // setProxy as one table.
                    var proxycallTable = pcdb.table.Copy();

                    // プロキシが有効になっている場合プロキシを無効にしてリトライする処理
                    if (proxycallTable.AsEnumerable().Where(r => r["name"].ToString() == "DEFAULT").ToArray()[0]["proxy_enabled"].ToString().Equals("1"))
                    {
                        MessageBox.Show("プロキシ経由でサーバにアクセスできません。\r\nプロキシ設定を無効にして通信を試みます。", "通知", MessageBoxButtons.OK);
                        // Select is lazy, so ToList is what actually runs the assignments that set
                        // proxy_enabled, and next auth_enabled, to 0 on every row.
                        proxycallTable.AsEnumerable().Select(i => i["proxy_enabled"] = 0).ToList();
                        proxycallTable.AsEnumerable().Select(i => i["auth_enabled"] = 0).ToList();

                        classData.setProxy(proxycallTable);
                        // Retries by calling this method again with the proxy now disabled; each
                        // further failure adds another nested call.
                        StartUpRetrieve();
                    }
                    else
                    {
                        // A non-fatal failure without a proxy leaves the choice to the user: Yes
                        // retries through another nested call, No exits.
                        var result = MessageBox.Show(rs.message + "\r\nリトライしますか？\r\n「いいえ」でアプリケーションを終了します。", 
                            rs.errorMessageHead + icon + code, MessageBoxButtons.YesNo);

                        if (result == DialogResult.Yes)
                        {
                            // 「はい」ボタンが押されたら再取得する
                            StartUpRetrieve();
                        }
                        else if (result == DialogResult.No)
                        {
                            // 「いいえ」ボタンが押されたらアプリを終了する
                            applicationExit();
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            MessageBox.Show(e.Message, "E002_L001", MessageBoxButtons.OK);

            applicationExit();

            information = "";
        }
    }

    // JVN iPediaから通知情報を取得するための共通処理
    public void RetrieveNotification()
    {
        // Any exception shows E002_L001, exits and clears information.
        try
        {
            (int code, string message, string errorMessageHead, string infomation) rs = formRetrieve.RetrieveNotification();

            // 返り値が0以外の場合はエラー処理か再起動かを確認する。
            if (!rs.code.Equals(0))
            {
                // Same code mapping as StartUpRetrieve: above 100 is fatal and shown with "_L00",
                // e.g. 102 gives "_L002"; lower codes use "_S00".
                var code = rs.code;
                string icon = "_S00";

                if (code > 100) {
                    code -= 100;
                    icon = "_L00";
                    
                    MessageBox.Show(rs.message, rs.errorMessageHead + icon + code, MessageBoxButtons.OK);
                
                    applicationExit();
                
                    information = "";
                }
                else
                {
                    // A non-fatal failure only reports and clears information, so collectInfo
                    // shows nothing and the application keeps running.
                    MessageBox.Show(rs.message + "\r\nJVN iPediaからmjcheck4の情報を取得出来ませんでした。", rs.errorMessageHead + icon + code, MessageBoxButtons.OK);
                    
                    information = "";
                }
            }
            else
            {
                // 情報取得の成功時に情報のメッセージを格納
                information = rs.infomation;
            }
        }
        catch (Exception e)
        {
            MessageBox.Show(e.Message, "E002_L001", MessageBoxButtons.OK);

            applicationExit();

            information = "";
        }
    }

    
    // メニューから全データ再取得する場合
    public void updateAll()
    {
        // The order is menu groups, alert grid, vulnerability grid, then the list forms' mail,
        // filter and product data; any exception shows E002_L001 and exits.
        try
        {
            // フォームメニュー画面のGroup名一覧を取得
            addMenuInitSet();

            // 注意警戒情報初期化
            alertIniSet();

            // 脆弱性情報初期化
            vulInitSet();

            // 新規・更新情報一覧初期化
            formList.mailnfoDBGet();

            // 新規・更新情報一覧フィルタデータ取得
            getVulFilterDB();

            // 注意警戒情報一覧初期化
            formListAlarm.mailAddressDBGet();

            // 注意警戒情報一覧フィルタ初期化
            formListAlarm.filterDBGet();

            // 注意警戒情報製品フィルタ初期化
            formListAlarm.filterProductDBGet();
        }
        catch (Exception e)
        {
            MessageBox.Show(e.Message, "E002_L001", MessageBoxButtons.OK);

            applicationExit();

            information = "";
        }
    }

    // 注意警戒、脆弱性以外のデータ再取得する場合
    public void updateInit()
    {
        // Refreshes only the menu and the two summary grids, not the list forms' data.
        try
        {
            // フォームメニュー画面のGroup名一覧を取得
            addMenuInitSet();

            // 注意警戒情報初期化
            alertIniSet();

            // 脆弱性情報初期化
            vulInitSet();
        }
        catch (Exception e)
        {
            MessageBox.Show(e.Message, "E002_L001", MessageBoxButtons.OK);

            applicationExit();

            information = "";
        }
    }

    /// <summary>
    /// debugボタン押下時/debug button pressed
    /// </summary>
    /// <param name="sender">object</param>
    /// <param name="e">イベント/EventArgs</param>
    private void buttonDebug_Click(object sender, EventArgs e)
    {
        // The main form stays hidden while the modal debug form is open, and it is shown again
        // only when that dialog returns Cancel and this form is not disposed.
        Hide();

        // 取得データ確認フォームを表示
        if (formDebug.ShowDialog() == DialogResult.Cancel)
        {
            if (!IsDisposed)
            {
                Show();
            }
        }
    }

    /// <summary>
    /// 脆弱性一覧のDatagridviewのボタンを押下した際に起動/Activated when the button in the Datagridview of the vulnerability list is pressed
    /// </summary>
    /// <param name="sender">object</param>
    /// <param name="e">イベント/EventArgs</param>
    private void dataGridViewVulCh_CellContentClick(object sender, DataGridViewCellEventArgs e)
    {
        // args.RowIndex.ToString()。で引数の値が数字として変換される行位置と一致する。0スタート
        var x = e.RowIndex;

        getClassData().getTable("vul_group");

        // 記事一覧画面に、列のボタンを押したら、Datagridviewの0列(グループ列)の値をそのリストに記述して、ボタン列の場合は記述処理をスキップする
        if (e.ColumnIndex == 4)
        {
            // Column 4 is the button column, and the clicked row's group name in column 0 tells
            // the list form which group was chosen.
            formList.selectgname = dataGridViewVulCh[0, x].Value.ToString();

            // Selects the list form's tab whose caption equals the group name; if none matches,
            // the current tab stays selected.
            for (var i = 0; i < formList.ViewTabControl.TabPages.Count; i++)
            {
                // 0列(グループ列)の値と一致しているタブを特定し起動する前に
                // フォーム起動時に選択した中グループのフォームを選択する状態にする
                if (formList.ViewTabControl.TabPages[i].Text.Equals(formList.selectgname))
                {
                    formList.ViewTabControl.SelectedIndex = i;
                    break;
                }
            }

            // 脆弱性情報のボタンを押下したら起動
            formList.Show();
        }
    }

    /// <summary>
    /// 注意警戒情報のDatagridviewのボタンを押下した際に起動/Activated when the button in the Datagridview of the warning and alert information is pressed
    /// </summary>
    /// <param name="sender">object</param>
    /// <param name="e">イベント/EventArgs</param>
    private void dataGridViewAlertCh_CellContentClick(object sender, DataGridViewCellEventArgs e)
    {
        // args.RowIndex.ToString()。で引数の値が数字として変換される行位置と一致する。0スタート
        var x = e.RowIndex;

        // 記事一覧画面に、列のボタンを押したら、Datagridviewの0列(グループ列)の値をそのリストに記述して、ボタン列の場合は記述処理をスキップする
        if (e.ColumnIndex == 3)
        {
            // Column 3 is the alert button column; column 0 of that row holds the new count text,
            // e.g. "2件".
            formListAlarm.selectgname = dataGridViewAlertCh[0, x].Value.ToString();

            // 注意警戒情報のボタンを押下したら起動
            formListAlarm.Show();
        }
    }

    /// <summary>
    /// 終了ボタン押下時/Exit button pressed
    /// </summary>
    /// <param name="sender">object</param>
    /// <param name="e">イベント/EventArgs</param>
    private void buttonEnd_Click(object sender, EventArgs e)
    {
        Close();
    }

    /// <summary>
    /// 終了ボタン押下時/Exit button pressed
    /// </summary>
    /// <param name="sender">object</param>
    /// <param name="e">イベント/EventArgs</param>
    private void colorButtonEnd_Click(object sender, EventArgs e)
    {
        Close();
    }

    /// <summary>
    /// グループ設定ボタン押下時/Group setup button pressed
    /// </summary>
    /// <param name="sender">object</param>
    /// <param name="e">イベント/EventArgs</param>
    private void colorButtonGroup_Click(object sender, EventArgs e)
    {
        // フォームメニュー画面クラスのオブジェクトを設定する
        formAddMenu.classSet("Vul");

        // フォームメニュー画面
        Hide();

        // formAddMenu is shown modeless after classSet("Vul"), so this form stays hidden after the
        // call returns.
        formAddMenu.Show();
    }

    /// <summary>
    /// システム設定ボタン押下時/System setup button pressed
    /// </summary>
    /// <param name="sender">object</param>
    /// <param name="e">イベント/EventArgs</param>
    private void colorButtonSystem_Click(object sender, EventArgs e)
    {
        // 設定画面
        Hide();

        // Modal; the main form comes back only on Cancel and only if it has not been disposed
        // meanwhile.
        if (formConfig.ShowDialog() == DialogResult.Cancel)
        {
            if (!IsDisposed)
            {
                Show();
            }
        }
    }

    /// <summary>
    /// フォームロード時/When loading the form
    /// </summary>
    /// <param name="sender">object</param>
    /// <param name="e">イベント/EventArgs</param>
    private void MainForm_Load(object sender, EventArgs e)
    {
        // Publishes this instance through the static property once the form loads.
        MainFormInstance = this;
        
        // 脆弱情報を表示するDataGridViewが表示される際のCellPaintingメソッドの紐づけ/Associating CellPainting method when DataGridView to display vulnerability information is displayed
        dataGridViewVulCh.CellPainting += new DataGridViewCellPaintingEventHandler(dataGridViewVulCh_CellPainting);


        // 脆弱情報を表示するDataGridViewが表示される際のPaintingメソッドの紐づけ/Associating Painting method when DataGridView to display vulnerability information is displayed
        dataGridViewVulCh.Paint += new PaintEventHandler(dataGridViewVulCh_Paint);

        // 注意警戒情報を表示するDataGridViewが表示される際のCellPaintingメソッドの紐づけ/Associating CellPainting method when DataGridView to display alert information is displayed
        dataGridViewAlertCh.CellPainting += new DataGridViewCellPaintingEventHandler(dataGridViewAlertCh_CellPainting);

        // 注意警戒情報を表示するDataGridViewが表示される際のPaintingメソッドの紐づけ/Associating Painting method when DataGridView to display alert information is displayed
        dataGridViewAlertCh.Paint += new PaintEventHandler(dataGridViewAlertCh_Paint);
    }

    /// <summary>
    /// mjcheck起動時のformを表示した後に処理される/Processed after displaying the form at mjcheck startup
    /// </summary>
    /// <param name="sender">object</param>
    /// <param name="e">イベント/EventArgs</param>
    private void MainForm_Shown(object sender, EventArgs e)
    {
        labelNotify.Visible = false;
        // Handles pending messages so the form shows without the notice before the selections are
        // cleared.
        Application.DoEvents();

        // グループ名情報を選択による初期化・初期状態ではグレーで表示されているため、初期化したいうえで必要
        dataGridViewVulCh.ClearSelection();
        dataGridViewAlertCh.ClearSelection();
    }

    private void buttonAllCollect_Click(object sender, EventArgs e)
    {
        // Retrieval and grid refresh come first, then the notification message.
        AllCollect();
        collectInfo();
    }

    public void AllCollect()
    {
        // FormWaiting shows a waiting message while it runs StartUpRetrieve, and the using block
        // disposes it when the dialog closes.
        using (var frm = new FormWaiting(StartUpRetrieve, "新規・更新情報収集中です．．．"))
        {
            frm.ShowDialog();
        }

        // Reloads every screen from the data the retrieval just stored.
        var cs = UpdateScreen("新規・更新情報収集中です．．．");

        if (!cs.result.Equals(0))
        {
            MessageBox.Show(cs.message.ToString(), "E0002_L001", MessageBoxButtons.OK);
            applicationExit();
        }
    }

    public void collectInfo()
    {
        // JVN iPediaから通知情報を取得するための画面
        using (var frm = new FormWaiting(RetrieveNotification, "新規・更新情報収集中です．．．"))
        {
            // RetrieveNotification sets information, which the check below reads once the dialog
            // has closed.
            frm.ShowDialog();
        }

        // JVN iPediaから情報を取得した情報が途中で失敗している場合は情報通知しない。
        if (information != "" && !formInfo.IsDisposed)
        {
            // Shown only when a message was retrieved and formInfo has not been disposed, for
            // example by the user closing it earlier.
            formInfo.writeInfo(information);
            formInfo.Show();
        }
    }
    
    public (int result, string message) UpdateScreen(string Message)
    {
        // Runs updateAll behind a waiting dialog with the caller's message.
        using (var frm = new FormWaiting(updateAll, Message))
        {
            frm.ShowDialog();
        }
        // Returns 0 with an empty message once the dialog has closed.
        return (0, "");
    }

    public Point GetScreenCenterPosition(int formHeight, int formWidth)
    {
        // MainFormがどのディスプレイ内にあるかを取得する
        var screen = Screen.FromControl(this);

        // 現在の画面の作業スペースの高さ
        // プライマリスクリーンに作業スペースの高さ=画面の高さとは限らない。
        var screenHeight = screen.WorkingArea.Height;
        // 現在の画面の作業スペースの幅
        var screenWidth = screen.WorkingArea.Width;

        var ww = 0;
        var hh = 0;
        
        // 作業スペースの幅が指定したフォームの幅よりも大きい場合、中央位置を計算する
        if (screenWidth > formWidth)
        {
            // Halves are floored separately, e.g. a 1920-wide working area and a 284-wide form
            // give 960 - 142 = 818. If the form is not narrower than the working area, the offset
            // stays 0.
            ww = (int)Math.Floor(screenWidth / 2d) - (int)Math.Floor(formWidth / 2d);
        }
        
        // 作業スペースの高さが指定したフォームの高さよりも大きい場合、中央位置を計算する
        if (screenHeight > formHeight)
        {
            hh = (int)Math.Floor(screenHeight / 2d) - (int)Math.Floor(formHeight / 2d);
        }
        
        // Adding WorkingArea.X and Y places the point on the monitor that holds the form, not on
        // the primary screen's origin.
        return new Point(screen.WorkingArea.X + ww, screen.WorkingArea.Y + hh);
    }

    public (int resHeight, int resWidth) AdjustFormSize(int formHeight, int formWidth)
    {
        // MainFormがどのディスプレイ内にあるかを取得する
        var screen = Screen.FromControl(this);

        // 現在の画面の作業スペースの高さ
        var screenHeight = screen.WorkingArea.Height;
        // 現在の画面の作業スペースの幅
        var screenWidth = screen.WorkingArea.Width;

        // These locals shadow the form's Height and Width properties, so the form itself is not
        // resized here.
        var Height = formHeight;
        var Width  = formWidth;
        
        // フォームが指定した画面サイズよりも大きい場合は、画面サイズにセットする
        if (formHeight > screenHeight)
        {
            // Each dimension is clamped on its own, e.g. 411 high on a 400-high working area gives
            // 400 while the width is kept.
            Height = screenHeight;
        }

        // フォームが指定した画面サイズよりも大きい場合は、画面サイズにセットする
        if (formWidth > screenWidth)
        {
            Width = screenWidth;
        }
        
        return (Height, Width);
    }

    // 脆弱性の通知件数表示用DataGridViewのHeaderCellのRenderメソッドが起動する度に処理を走らせる/Triggers the process to run each time the Render method of the HeaderCell of the DataGridView for displaying the number of vulnerability notifications is started.
    private void dataGridViewVulCh_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
    {
    }

    // 脆弱性の通知件数表示用DataGridViewのPaintメソッドが起動する度に処理を走らせる/Triggers the process to run each time the Paint method of the DataGridView for displaying the number of vulnerability notifications is started.
    private void dataGridViewVulCh_Paint(object sender, PaintEventArgs e)
    {
        // 表示上の数値で列名を表示するためのハードコーディング
        for (var i = 1; i < 3; i += 2)
        {
            // The loop runs once, with i = 1. Row index -1 returns the header cell of column 1,
            // cut to its visible part.
            var r3 = dataGridViewVulCh.GetCellDisplayRectangle(i, -1, true);

            // 描画範囲のサイズを少し内側に変更する
            r3.X += 1;
            r3.Y += 1;
            // Doubling the width spans columns 1 and 2, e.g. 80 wide gives 158. Halving the height
            // uses the top half, e.g. a 50-high header gives 23.
            r3.Width = (r3.Width * 2) - 2;
            r3.Height = (r3.Height / 2) - 2;

            // Filling with the header background hides whatever the grid painted in that top half
            // before the caption is drawn.
            using (SolidBrush brush = new SolidBrush(this.dataGridViewVulCh.ColumnHeadersDefaultCellStyle.BackColor))
            {
                e.Graphics.FillRectangle(brush, r3);
            }

            var h2 = r3.Height / 2;

            // With h2 = 23 / 2 = 11, the text box starts 1 pixel below r3's top and is 21 high.
            var r4 = new Rectangle(r3.X,
                r3.Y + h2 - 10,
                r3.Width,
                h2 + 10);

            using (Font font = new Font("Meiryo UI", 11, FontStyle.Regular))
            {
                TextRenderer.DrawText(e.Graphics,
                    "今回収集",
                    font,
                    r4,
                    SystemColors.ControlText,
                    TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }

            // The line under the caption separates it from the per-column captions aligned to the
            // header's bottom.
            e.Graphics.DrawLine(Pens.DarkGray, new Point(r3.X, r3.Bottom), new Point(r3.X + r3.Width, r3.Bottom));
        }
    }

    // 注意警戒の通知件数表示用DataGridViewのHeaderCellのRenderメソッドが起動する度に処理を走らせる/Triggers the process to run each time the Render method of the HeaderCell of the DataGridView for displaying the number of notification notifications is started.
    private void dataGridViewAlertCh_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
    {
    }

    // 注意警戒の通知件数表示用DataGridViewのPaintメソッドが起動する度に処理を走らせる/Triggers the process to run each time the Paint method of the DataGridView for displaying the number of warning and alert notifications is started
    private void dataGridViewAlertCh_Paint(object sender, PaintEventArgs e)
    {
        // 表示上の数値で列名を表示するためのハードコーディング
        for (var i = 0; i < 2; i += 2)
        {
            // The loop runs once, with i = 0, so the caption spans the alert grid's new and update
            // columns (0 and 1).
            var r3 = dataGridViewAlertCh.GetCellDisplayRectangle(i, -1, true);

            // 描画範囲のサイズを少し内側に変更する
            r3.X += 1;
            r3.Y += 1;
            // Same geometry as the vulnerability header: double width across two columns, top half
            // of the header.
            r3.Width = (r3.Width * 2) - 2;
            r3.Height = (r3.Height / 2) - 2;

            using (SolidBrush brush = new SolidBrush(this.dataGridViewAlertCh.ColumnHeadersDefaultCellStyle.BackColor))
            {
                e.Graphics.FillRectangle(brush, r3);
            }

            var h2 = r3.Height / 2;

            // The text box uses the same offsets as the vulnerability grid, so both captions sit
            // at the same height.
            var r4 = new Rectangle(r3.X,
                r3.Y + h2 - 10,
                r3.Width,
                h2 + 10);

            using (Font font = new Font("Meiryo UI", 11, FontStyle.Regular))
            {
                TextRenderer.DrawText(e.Graphics,
                    "今回収集",
                    font,
                    r4,
                    SystemColors.ControlText,
                    TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }

            // Separator under the caption, matching the vulnerability grid's header.
            e.Graphics.DrawLine(Pens.DarkGray,
                new Point(r3.X, r3.Bottom),
                new Point(r3.X + r3.Width, r3.Bottom));
        }
    }
}
}
