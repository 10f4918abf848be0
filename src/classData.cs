/*
 * Keeps an in-memory DataTable for each table of the SQLite database JVNinfo.db and hands these
 * tables to the main form. For vulnerabilities, alerts, vulnerability-group links and the product
 * catalog, CSV .dat files in the working directory replace the database as the store once they
 * exist. Methods that change data first change the in-memory table. They then persist it by
 * targeted parameterized SQL, by deleting and re-inserting the whole table in one multi-row
 * INSERT, or by rewriting the CSV file. Most public methods return a tuple whose first item is a
 * returnCode cast to int, where 0 means success; failures the callers treat as fatal go to
 * errorDialog instead.
 */
using Microsoft.VisualBasic.FileIO;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace mjcheck4
{
    /// <summary>
    /// An instance is usable only after its constructor runs, because every field is filled there.
    /// The mainForm passed in must provide getFormRetrieve for the import path and applicationExit
    /// for the error paths.
    /// </summary>
    class ClassData
    {
        /// <summary>
        /// Every method builds its own short-lived SQLiteConnection from this string instead of
        /// sharing one. The file name has no directory part, just like the .dat paths used below.
        /// </summary>
        private string ConnectStringJVNinfo { get; set; } = "Data Source = JVNinfo.db";

        // データベースのメモリ内データ
        private DataTable dtvul = new DataTable();
        /// <summary>
        /// Alerts keyed by alert_id, loaded from the alert table or from Alist.dat. setAlertDB
        /// replaces this field with a new table object each time it deduplicates.
        /// </summary>
        private DataTable dtalert = new DataTable();
        /// <summary>
        /// Vulnerability groups, always read from the database. UpdateVulGroup writes back the
        /// columns group_name, start_datetime, uuid and new in that order, and the new flag is set
        /// to 0 by setExistingVulGroup.
        /// </summary>
        private DataTable dtvul_group = new DataTable();
        /// <summary>
        /// Product catalog keyed by cpe, loaded from jvn_ipedia_product or from Plist.dat.
        /// getCPEtoProduct looks names up here, and setProductListDB swaps its rows while keeping
        /// the same table object.
        /// </summary>
        private DataTable dtjvn_ipedia_product = new DataTable();
        /// <summary>
        /// Products registered for groups, one row per cpe. jvn_ipedia_registered holds "O" while
        /// the cpe is in the catalog and "-" otherwise. addProduct and UpdateProduct rely on the
        /// column order cpe, vendor_name, product_name, jvn_ipedia_registered.
        /// </summary>
        private DataTable dtproduct = new DataTable();
        /// <summary>
        /// Notification addresses. addMail checks this table before adding, so an address is stored
        /// once however many groups use it.
        /// </summary>
        private DataTable dtmail_address = new DataTable();
        /// <summary>
        /// Mail groups keyed by mail_group_name. setMailGroup and deleteMailGroup test membership
        /// here before touching addresses.
        /// </summary>
        private DataTable dtmail_group = new DataTable();
        /// <summary>
        /// Links between vulinfo_id and group_name, persisted in VBlist.dat once that file exists.
        /// deleteVul counts how often a vulinfo_id appears here to decide whether another group
        /// still needs the vulnerability.
        /// </summary>
        private DataTable dtvul_belongs_to_vul_group = new DataTable();
        /// <summary>
        /// Links between cpe and group_name. deleteProduct deletes a product only when its cpe has
        /// exactly one row here.
        /// </summary>
        private DataTable dtproduct_belongs_to_vul_group = new DataTable();
        /// <summary>
        /// Links between mail_address and mail_group_name. deleteMail uses the same exactly-one-row
        /// rule as deleteProduct.
        /// </summary>
        private DataTable dtmail_address_belongs_to_mail_group = new DataTable();
        /// <summary>
        /// Retrieval times. setRetrievedTimeDB replaces this table and writes its first row to the
        /// database.
        /// </summary>
        private DataTable dtretrieved_time = new DataTable();
        /// <summary>
        /// Full-text filter settings, one row per vulnerability group keyed by group_name.
        /// mail_group_name names the mail group to notify.
        /// </summary>
        private DataTable dtfilter_vul = new DataTable();
        /// <summary>
        /// Alert filter settings keyed by name, with a mail_group_name that deleteMailGroup and
        /// setMailGroupName keep in step with the mail groups.
        /// </summary>
        private DataTable dtfilter_alert = new DataTable();
        /// <summary>
        /// Alert filter flags per product, keyed by product_name, with filter_enabled as the value
        /// setFilterAlertProduct changes.
        /// </summary>
        private DataTable dtfilter_alert_product = new DataTable();
        /// <summary>
        /// Proxy settings keyed by name. setProxy only updates rows that already exist here.
        /// </summary>
        private DataTable dtproxy = new DataTable();
        /// <summary>
        /// Built by systemFileImport as one tuple per imported group: a one-row table with
        /// dtvul_group's columns plus the group's cpes. The tuples are handed to the retrieve form
        /// by SystemFileImportRetrieve.
        /// </summary>
        private List<Tuple<DataTable, List<string>>> groupList = new List<Tuple<DataTable, List<string>>>();

        /// <summary>
        /// Owner form, used to reach the retrieve form and to end the application after a fatal
        /// error.
        /// </summary>
        private MainForm mainForm;

        // メソッドの返却コードenum
        private enum returnCode
        {
            /// <summary>
            /// Value 0. Every method here that returns success uses this value or the literal 0, so
            /// callers can compare with either.
            /// </summary>
            normal,
            /// <summary>
            /// Returned for database failures and passed through when a nested call fails.
            /// </summary>
            errorRDB = 4,
            /// <summary>
            /// Follows errorRDB without an explicit value, so it equals 5. getTable and
            /// getFilterVul return it with a null table.
            /// </summary>
            notExit,
        }

        // コンストラクタ
        public ClassData(MainForm mainForm)
        {
            // The form is stored before anything else because errorDialog in the catch below needs
            // it to exit the application.
            this.mainForm = mainForm;

            // メインフォームにメモリ内データを格納する
            try
            {
                // The connection is never opened here. SQLiteDataAdapter.Fill opens a closed
                // connection itself and closes it again after each fill.
                using (SQLiteConnection cn = new SQLiteConnection(ConnectStringJVNinfo))
                {
                    // keyテーブルを普通に読み込んじゃう
                    SQLiteDataAdapter daKey = new SQLiteDataAdapter("select * from vul_group", cn);
                    // vul_group has no CSV counterpart, so it is always read from the database.
                    daKey.Fill(dtvul_group);

                    // Vlistがなければデータベースから読み込む
                    if (!System.IO.File.Exists(".\\Vlist.dat"))
                    {
                        // vul is read from the database only while Vlist.dat is absent. When the
                        // file exists, dtvul stays without columns, which ReadCSV needs below
                        // because it adds one column per header field.
                        SQLiteDataAdapter daImport = new SQLiteDataAdapter("select * from vul", cn);
                        daImport.Fill(dtvul);
                    }

                    // Alistがなければデータベースから読み込む
                    if (!System.IO.File.Exists(".\\Alist.dat"))
                    {
                        // This uses the same file-or-database choice as dtvul. Once Alist.dat
                        // exists, the alert table in the database is no longer read at start-up.
                        SQLiteDataAdapter daImport = new SQLiteDataAdapter("select * from alert", cn);
                        daImport.Fill(dtalert);
                    }

                    // Plistがなければデータベースから読み込む
                    if (!System.IO.File.Exists(".\\Plist.dat"))
                    {
                        // The catalog follows the same rule with Plist.dat. setProductListDB
                        // creates that file whenever it refreshes the catalog.
                        SQLiteDataAdapter daImport = new SQLiteDataAdapter("select * from jvn_ipedia_product", cn);
                        daImport.Fill(dtjvn_ipedia_product);
                    }

                    // From here on, tables without a CSV counterpart are loaded from the database
                    // unconditionally.
                    SQLiteDataAdapter importProduct = new SQLiteDataAdapter("select * from product", cn);
                    importProduct.Fill(dtproduct);

                    SQLiteDataAdapter importMailAddress = new SQLiteDataAdapter("select * from mail_address", cn);
                    importMailAddress.Fill(dtmail_address);

                    SQLiteDataAdapter importMailGroup = new SQLiteDataAdapter("select * from mail_group", cn);
                    importMailGroup.Fill(dtmail_group);

                    // VBlistがなければデータベースから読み込む
                    if (!System.IO.File.Exists(".\\VBlist.dat"))
                    {
                        // Vulnerability links use VBlist.dat. setVulBelongsVulGroupDB, deleteVul
                        // and setVulGroupName all rewrite that file.
                        SQLiteDataAdapter daImport = new SQLiteDataAdapter("select * from vul_belongs_to_vul_group", cn);
                        daImport.Fill(dtvul_belongs_to_vul_group);
                    }

                    SQLiteDataAdapter importPBVG = new SQLiteDataAdapter("select * from product_belongs_to_vul_group", cn);
                    importPBVG.Fill(dtproduct_belongs_to_vul_group);

                    SQLiteDataAdapter importMABMG = new SQLiteDataAdapter("select * from mail_address_belongs_to_mail_group", cn);
                    importMABMG.Fill(dtmail_address_belongs_to_mail_group);

                    // Retrieval times are read into memory. setRetrievedTimeDB and
                    // systemFileImport are the methods that rewrite them.
                    SQLiteDataAdapter importVRT = new SQLiteDataAdapter("select * from retrieved_time", cn);
                    importVRT.Fill(dtretrieved_time);

                    SQLiteDataAdapter importFPname = new SQLiteDataAdapter("select * from filter_vul", cn);
                    importFPname.Fill(dtfilter_vul);

                    SQLiteDataAdapter importFPtype = new SQLiteDataAdapter("select * from filter_alert", cn);
                    importFPtype.Fill(dtfilter_alert);

                    SQLiteDataAdapter importFApsystem = new SQLiteDataAdapter("select * from filter_alert_product", cn);
                    importFApsystem.Fill(dtfilter_alert_product);

                    // Proxy settings are the last table loaded. setProxy later updates both this
                    // table and the database.
                    SQLiteDataAdapter importProxy = new SQLiteDataAdapter("select * from proxy", cn);
                    importProxy.Fill(dtproxy);
                }

                // Vlistがあれば外付け
                if (System.IO.File.Exists(".\\Vlist.dat"))
                {
                    // Columns come from the file's header line and every value is read as a
                    // string. After this, dtvul's columns are string-typed even where a database
                    // load would give other types, and a DBNull written by SaveToCSV comes back as
                    // an empty string.
                    ReadCSV(dtvul, true, ".\\Vlist.dat", ",", true, System.Text.Encoding.GetEncoding("utf-8"));
                }

                // VBlistがあれば外付け
                if (System.IO.File.Exists(".\\VBlist.dat"))
                {
                    // The files are read after the connection is disposed. Each file fills its own
                    // table, so the order of these four reads has no effect on the result.
                    ReadCSV(dtvul_belongs_to_vul_group, true, ".\\VBlist.dat", ",", true, System.Text.Encoding.GetEncoding("utf-8"));
                }

                // Alistがあれば外付け
                if (System.IO.File.Exists(".\\Alist.dat"))
                {
                    // Alerts read from Alist.dat have string-typed alert_id values, which the
                    // Field<string> grouping in setAlertDB expects.
                    ReadCSV(dtalert, true, ".\\Alist.dat", ",", true, System.Text.Encoding.GetEncoding("utf-8"));
                }

                // Plistがあれば外付け
                if (System.IO.File.Exists(".\\Plist.dat"))
                {
                    // The catalog read from Plist.dat likewise has string-typed cpe values,
                    // matching Field<string>("cpe") in setProductListDB.
                    ReadCSV(dtjvn_ipedia_product, true, ".\\Plist.dat", ",", true, System.Text.Encoding.GetEncoding("utf-8"));
                }
            }
            catch (Exception ex)
            {
                // Any failure while loading is treated as fatal: errorDialog shows the message and
                // asks the main form to exit.
                errorDialog("E001_L001", ex.Message + "\r\nアプリケーションを終了します。");
            }
        }


        /// <summary>
        /// システムファイルをインポートするメソッド
        /// </summary>
        /// <returns></returns>
        private void SystemFileImportRetrieve()
        {
            // Runs as the work delegate of the waiting dialog opened by systemFileImport. It
            // passes groupList to the retrieve form and turns a non-zero result code into a
            // dialog.
            try
            {
                // 脆弱性システムファイルインポート関数をコール
                var resultTupleImport = this.mainForm.getFormRetrieve().SystemFileImportRetrieve(groupList);

                // 返却値がエラーだったら処理中断
                if (!resultTupleImport.Item1.Equals((int)returnCode.normal))
                {
                    // Codes above 100 cannot be retried. For these, 100 is removed and "_L00" is
                    // used, so code 104 becomes the caption Item3 + "_L004", and the application
                    // is asked to exit.
                    int code = resultTupleImport.Item1;
                    string errorPlace = "_S00";
                    if (code > 100)
                    {
                        code -= 100;
                        errorPlace = "_L00";
                        MessageBox.Show(resultTupleImport.Item2, resultTupleImport.Item3 + errorPlace + code.ToString(), MessageBoxButtons.OK);
                        this.mainForm.applicationExit();
                    }
                    else
                    {
                        // Lower codes offer a retry; with code 4 the caption ends in "_S004". Yes
                        // calls this method again with the same groupList, No exits, and any other
                        // dialog result leaves without retrying.
                        DialogResult result = MessageBox.Show(resultTupleImport.Item2 + "\r\nリトライしますか？\r\n「いいえ」でアプリケーションを終了します。",
                                        resultTupleImport.Item3 + errorPlace + code.ToString(), MessageBoxButtons.YesNo);
                        if (result == DialogResult.Yes)
                        {
                            // リトライ
                            this.SystemFileImportRetrieve();
                        }
                        else if (result == DialogResult.No)
                        {
                            // アプリケーションを終了する
                            this.mainForm.applicationExit();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception from the retrieve form is also fatal, reported under its own code.
                errorDialog("E002_L001", ex.Message);
            }
            return;
        }

        /// <summary>
        /// 正常バージョンを取得する関数
        /// </summary>
        /// <returns>バージョン</returns>
        public (int, string, string) getVersion()
        {
            // Reads the version of the executing assembly. The tuple always reports success, with
            // the version's text form (four dot-separated numbers) as its third item.
            Version ver = Assembly.GetExecutingAssembly().GetName().Version;
            return ((int)returnCode.normal, "", ver.ToString());
        }

        /// <summary>
        /// テーブルを取得する関数
        /// </summary>
        /// <param name="tableName">テーブル名</param>
        /// <returns>テーブル</returns>
        public (int result, string message, DataTable table) getTable(string tableName)
        {
            // Returns the field itself, not a copy. A caller that edits the returned table edits
            // the shared in-memory data that the Update methods later persist.
            switch (tableName)
            {
                case "vul":
                    return ((int)returnCode.normal, "", dtvul);
                case "alert":
                    return ((int)returnCode.normal, "", dtalert);
                case "vul_group":
                    return ((int)returnCode.normal, "", dtvul_group);
                case "jvn_ipedia_product":
                    return ((int)returnCode.normal, "", dtjvn_ipedia_product);
                case "product":
                    return ((int)returnCode.normal, "", dtproduct);
                case "mail_address":
                    return ((int)returnCode.normal, "", dtmail_address);
                case "mail_group":
                    return ((int)returnCode.normal, "", dtmail_group);
                case "vul_belongs_to_vul_group":
                    return ((int)returnCode.normal, "", dtvul_belongs_to_vul_group);
                case "product_belongs_to_vul_group":
                    return ((int)returnCode.normal, "", dtproduct_belongs_to_vul_group);
                case "mail_address_belongs_to_mail_group":
                    return ((int)returnCode.normal, "", dtmail_address_belongs_to_mail_group);
                case "retrieved_time":
                    return ((int)returnCode.normal, "", dtretrieved_time);
                case "filter_vul":
                    return ((int)returnCode.normal, "", dtfilter_vul);
                case "filter_alert":
                    return ((int)returnCode.normal, "", dtfilter_alert);
                case "filter_alert_product":
                    return ((int)returnCode.normal, "", dtfilter_alert_product);
                case "proxy":
                    return ((int)returnCode.normal, "", dtproxy);
                default:
                    // An unknown name returns notExit with a null table, so callers must check the
                    // code before using the table.
                    return ((int)returnCode.notExit, "テーブルが存在しません", null);
            }
        }

        /// <summary>
        /// vulを取得する関数
        /// </summary>
        /// <param name="groupName">グループ名</param>
        /// <returns>vul</returns>
        public (int result, string message, DataTable table) getVul(string groupName)
        {
            // Copy followed by Clear gives an empty table with dtvul's columns. This is the result
            // when the group has no links or no linked vulnerability is present, and it still
            // reports success.
            DataTable dt = new DataTable();
            dt = dtvul.Copy();
            dt.Clear();
            DataTable dtbelong = new DataTable();

            // The Any checks here and below guard CopyToDataTable, which throws on an empty
            // sequence.
            if (dtvul_belongs_to_vul_group.AsEnumerable().Any(r => r["group_name"].ToString() == groupName))
            {
                dtbelong = dtvul_belongs_to_vul_group.AsEnumerable().
                                                                Where(r => r["group_name"].ToString() == groupName).
                                                                CopyToDataTable();

                // Collects the vulinfo_ids linked to the group as strings, so the comparison below
                // works whether the ids were read as numbers or as text.
                var drbelong = dtbelong.AsEnumerable().
                                            Select(i => i["vulinfo_id"].ToString()).ToList();

                // Example: group A is linked to ids 1 and 2, and dtvul holds ids 2 and 3. The
                // result then contains only row 2, and a link to a missing id is silently skipped.
                if (dtvul.AsEnumerable().Any(j => drbelong.Contains(j["vulinfo_id"].ToString())))
                {
                    dt = dtvul.AsEnumerable().
                                        Where(j => drbelong.Contains(j["vulinfo_id"].ToString())).
                                                                CopyToDataTable();
                }
            }
            return ((int)returnCode.normal, "", dt);
        }

        /// <summary>
        /// productを取得する関数
        /// </summary>
        /// <param name="groupName">グループ名</param>
        /// <returns>product</returns>
        public (int, string, DataTable) getProduct(string groupName)
        {
            // This is the same pattern as getVul, but keyed by cpe through the product links. An
            // unknown group gives an empty table with dtproduct's columns and a success code.
            DataTable dt = new DataTable();
            dt = dtproduct.Copy();
            dt.Clear();
            DataTable dtbelong = new DataTable();

            if (dtproduct_belongs_to_vul_group.AsEnumerable().Any(r => r["group_name"].ToString() == groupName))
            {
                dtbelong = dtproduct_belongs_to_vul_group.AsEnumerable().
                                                                Where(r => r["group_name"].ToString() == groupName).
                                                                CopyToDataTable();

                var drbelong = dtbelong.AsEnumerable().
                                            Select(i => i["cpe"].ToString()).ToList();

                // Example: the group links cpes x and y, and dtproduct has only x. The result
                // holds the x row, and deleteProduct then only considers x for deletion.
                if (dtproduct.AsEnumerable().Any(j => drbelong.Contains(j["cpe"].ToString())))
                {
                    dt = dtproduct.AsEnumerable().
                                        Where(j => drbelong.Contains(j["cpe"].ToString())).
                                                                CopyToDataTable();
                }
            }
            return ((int)returnCode.normal, "", dt);
        }
        
        /// <summary>
        /// メールアドレスを取得する関数
        /// </summary>
        /// <param name="groupName">グループ名</param>
        /// <returns>メールアドレス</returns>
        public (int, string, DataTable) getMailAddress(string groupName)
        {
            // The result starts as an empty table with dtmail_address's columns. The address rows
            // are added one by one below, rather than through a single filter.
            DataTable dt = new DataTable();
            dt = dtmail_address.Copy();
            dt.Clear();
            DataTable dtmailaddressbelong = new DataTable();
            DataTable dtmailaddress = new DataTable();

            // Links are matched on mail_group_name, so a group with no links returns an empty
            // table and success.
            if (dtmail_address_belongs_to_mail_group.AsEnumerable().Any(r => r["mail_group_name"].ToString() == groupName))
            {
                dtmailaddressbelong = dtmail_address_belongs_to_mail_group.AsEnumerable().
                                                                Where(r => r["mail_group_name"].ToString() == groupName).
                                                                CopyToDataTable();

                foreach (DataRow row in dtmailaddressbelong.Rows)
                {
                    // Only the first matching address row is imported for each link. A link listed
                    // twice yields the address twice, and a link whose address is missing from
                    // dtmail_address adds nothing.
                    if (dtmail_address.AsEnumerable().Any(r => r["mail_address"].ToString() == row["mail_address"].ToString()))
                    {
                        dtmailaddress = dtmail_address.AsEnumerable().
                                                                Where(r => r["mail_address"].ToString() == row["mail_address"].ToString()).
                                                                CopyToDataTable();
                        dt.ImportRow(dtmailaddress.Rows[0]);
                    }
                }
            }
            return ((int)returnCode.normal, "", dt);
        }

        /// <summary>
        /// 脆弱性の全文検索を取得する関数
        /// </summary>
        /// <param name="groupName">グループ名</param>
        /// <returns>脆弱性の全文検索</returns>
        public (int, string, DataTable) getFilterVul(string groupName)
        {
            // Unlike getVul, this method reports a missing group as notExit with a null table
            // instead of an empty one.
            DataTable dt = new DataTable();
            dt = dtfilter_vul.Copy();
            dt.Clear();
            if (dtfilter_vul.AsEnumerable().Any(r => r["group_name"].ToString() == groupName))
            {
                // Returns every filter row for the group. setVulGroup keeps exactly one such row
                // for a newly created group.
                dt = dtfilter_vul.AsEnumerable().
                                                                Where(r => r["group_name"].ToString() == groupName).
                                                                CopyToDataTable();
            }
            else
            {
                return ((int)returnCode.notExit, "グループ名が存在しません。", null);
            }
            return ((int)returnCode.normal, "", dt);
        }

        /// <summary>
        /// CPEを名前に変換する関数
        /// </summary>
        /// <param name="cpe">リスト型CPE</param>
        /// <returns>企業名と製品名</returns>
        public (int, string, DataTable) getCPEtoProduct(List<string> cpe)
        {
            // Builds a new four-column table in the same order as dtproduct, so addProduct can
            // copy each row into dtproduct by position.
            DataTable resutJVNipediaProduct = new DataTable();
            resutJVNipediaProduct.Columns.Add("cpe", typeof(string));
            resutJVNipediaProduct.Columns.Add("vendor_name", typeof(string));
            resutJVNipediaProduct.Columns.Add("product_name", typeof(string));
            resutJVNipediaProduct.Columns.Add("jvn_ipedia_registered", typeof(string));
            // Produces one output row for each input element, in input order. Duplicate cpes in
            // the list give duplicate rows here; addProduct later drops the duplicates.
            foreach (string row in cpe)
            {
                if (dtjvn_ipedia_product.AsEnumerable().Any(i => i["cpe"].ToString() == row))
                {
                    DataTable jvnipedia = dtjvn_ipedia_product.AsEnumerable().
                                                                Where(i => i["cpe"].ToString() == row).
                                                                CopyToDataTable();
                    // A cpe found in the catalog takes its names from the first matching catalog
                    // row and is marked "O". For inputs x and y where only x is catalogued, the
                    // result is (x, vendor, product, "O") and (y, "-", "-", "-").
                    resutJVNipediaProduct.Rows.Add(jvnipedia.Rows[0]["cpe"], jvnipedia.Rows[0]["vendor_name"],
                                                    jvnipedia.Rows[0]["product_name"], "O");
                }
                else
                {
                    resutJVNipediaProduct.Rows.Add(row, "-", "-", "-");
                }
            }
            return ((int)returnCode.normal, "", resutJVNipediaProduct);
        }

        /// <summary>
        /// 製品の登録を行う関数
        /// </summary>
        /// <param name="groupName">グループ名</param>
        /// <param name="cpe">リスト型CPE</param>
        /// <returns></returns>
        public (int, string) addProduct(string groupName, List<string> cpe)
        {
            DataTable JVNipediaProduct = new DataTable();
            // Resolves names and registration marks for the requested cpes before dtproduct is
            // touched.
            var resultTupleCPEtoProduct = getCPEtoProduct(cpe);
            if (resultTupleCPEtoProduct.Item1.Equals((int)returnCode.normal))
            {
                JVNipediaProduct = resultTupleCPEtoProduct.Item3.Copy();
            }
            else
            {
                return ((int)returnCode.errorRDB, resultTupleCPEtoProduct.Item2);
            }

            // Products already in dtproduct keep their stored names. A link row is added only when
            // the (cpe, groupName) pair is new, so calling again with the same list changes
            // nothing in memory.
            foreach (DataRow row in JVNipediaProduct.Rows)
            {
                if (!dtproduct.AsEnumerable().Any(i => i["cpe"].ToString() == row["cpe"].ToString()))
                {
                    // Positional Rows.Add relies on dtproduct's column order cpe, vendor_name,
                    // product_name, jvn_ipedia_registered.
                    dtproduct.Rows.Add(row["cpe"].ToString(), row["vendor_name"].ToString(),
                                                                    row["product_name"].ToString(), row["jvn_ipedia_registered"].ToString());
                }

                if (!dtproduct_belongs_to_vul_group.AsEnumerable().Any(r => r["cpe"].ToString() == row["cpe"].ToString()
                                                                    && r["group_name"].ToString() == groupName))
                {
                    // Positional Rows.Add relies on the link table's column order cpe, group_name.
                    dtproduct_belongs_to_vul_group.Rows.Add(row["cpe"].ToString(), groupName);
                }
            }

            // Both database tables are emptied outside the try below, so an exception from
            // ExecuteSQL reaches the caller instead of becoming an errorRDB tuple. The full
            // in-memory tables, not only the new rows, are then written back.
            ExecuteSQL("DELETE FROM product;");
            ExecuteSQL("DELETE FROM product_belongs_to_vul_group;");

            try
            {
                using (SQLiteConnection cn = new SQLiteConnection(ConnectStringJVNinfo))
                {
                    cn.Open();
                    // The first transaction covers only the product insert, so its commit stands
                    // even if the link insert later fails.
                    SQLiteTransaction tran = cn.BeginTransaction();
                    try
                    {
                        using (SQLiteCommand cmd = cn.CreateCommand())
                        {
                            // 指定された行数で一度にインサートするSQLを作成する
                            string commandText = "INSERT INTO product (cpe, vendor_name, product_name, jvn_ipedia_registered) VALUES ";
                            // Each row gets its own numbered set of placeholders. With two rows
                            // the text becomes VALUES (@cpe1, @vendor_name1, @product_name1,
                            // @jvn_ipedia_registered1),(@cpe2, @vendor_name2, ...).
                            int i = 0;
                            foreach (DataRow dr in dtproduct.Rows)
                            {
                                i++;
                                commandText = commandText + "(@cpe" + i + ", @vendor_name" + i + ", @product_name" + i + ", @jvn_ipedia_registered" + i + "),";
                            }
                            // Removes the comma that follows the last row's tuple.
                            commandText = commandText.Remove(commandText.Length - 1);
                            cmd.CommandText = commandText;

                            // 一度にインサートする行数分のパラメータを設定する
                            string strParm = "";
                            // The counter restarts so the parameter names match one-to-one the
                            // placeholders generated in the first loop; both loops must walk the
                            // rows in the same order.
                            i = 0;
                            foreach (DataRow dr in dtproduct.Rows)
                            {
                                i++;
                                strParm = "cpe" + i;
                                cmd.Parameters.Add(new SQLiteParameter(strParm, dr["cpe"]));
                                strParm = "vendor_name" + i;
                                cmd.Parameters.Add(new SQLiteParameter(strParm, dr["vendor_name"]));
                                strParm = "product_name" + i;
                                cmd.Parameters.Add(new SQLiteParameter(strParm, dr["product_name"]));
                                strParm = "jvn_ipedia_registered" + i;
                                cmd.Parameters.Add(new SQLiteParameter(strParm, dr["jvn_ipedia_registered"]));
                            }
                            cmd.ExecuteNonQuery();
                        }
                        tran.Commit();
                    }
                    catch (Exception ex)
                    {
                        tran.Rollback();
                        return ((int)returnCode.errorRDB, ex.Message);
                    }

                    // A second transaction is opened on the same connection for the links. Rolling
                    // it back leaves the product rows committed above in place.
                    tran = cn.BeginTransaction();
                    try
                    {
                        using (SQLiteCommand cmd = cn.CreateCommand())
                        {
                            // 指定された行数で一度にインサートするSQLを作成する
                            string commandText = "INSERT INTO product_belongs_to_vul_group (cpe, group_name) VALUES ";
                            int i = 0;
                            foreach (DataRow dr in dtproduct_belongs_to_vul_group.Rows)
                            {
                                i++;
                                // Two placeholders per link row: row 3 contributes (@cpe3,
                                // @group_name3).
                                commandText = commandText + "(@cpe" + i + ", @group_name" + i + "),";
                            }
                            commandText = commandText.Remove(commandText.Length - 1);
                            cmd.CommandText = commandText;

                            // 一度にインサートする行数分のパラメータを設定する
                            string strParm = "";
                            i = 0;
                            foreach (DataRow dr in dtproduct_belongs_to_vul_group.Rows)
                            {
                                i++;
                                strParm = "cpe" + i;
                                cmd.Parameters.Add(new SQLiteParameter(strParm, dr["cpe"]));
                                strParm = "group_name" + i;
                                cmd.Parameters.Add(new SQLiteParameter(strParm, dr["group_name"]));
                            }
                            cmd.ExecuteNonQuery();
                        }
                        tran.Commit();
                    }
                    catch (Exception ex)
                    {
                        tran.Rollback();
                        return ((int)returnCode.errorRDB, ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                return ((int)returnCode.errorRDB, ex.Message);
            }
            // The literal 0 equals returnCode.normal.
            return (0, "");
        }

        /// <summary>
        /// メールの登録を行う関数
        /// </summary>
        /// <param name="groupName">グループ名</param>
        /// <param name="mailAddress">メールアドレス</param>
        /// <returns></returns>
        public (int, string) addMail(string groupName, string[] mailAddress)
        {
            // Collects only the addresses that are new to dtmail_address, so the database insert
            // below never re-inserts a known address.
            List<string> addmailaddress = new List<string>();

            foreach (string mailA in mailAddress)
            {
                // An address that is already known, or repeated earlier in the same array, is not
                // added again, because the row added on its first appearance makes Any return
                // true.
                if (!dtmail_address.AsEnumerable().Any(r => r["mail_address"].ToString() == mailA))
                {
                    addmailaddress.Add(mailA);
                    // After this branch, a link row is added for every element of the array,
                    // duplicates included.
                    dtmail_address.Rows.Add(mailA);
                }

                // 通知先メールアドレス紐付先設定
                dtmail_address_belongs_to_mail_group.Rows.Add(mailA, groupName);
            }

            try
            {
                // Skipped when every address already existed, so only new addresses are inserted
                // into mail_address.
                if (addmailaddress.Count > 0)
                {
                    using (SQLiteConnection cn = new SQLiteConnection(ConnectStringJVNinfo))
                    {
                        cn.Open();
                        SQLiteTransaction tran = cn.BeginTransaction();
                        try
                        {
                            using (SQLiteCommand cmd = cn.CreateCommand())
                            {
                                // 指定された行数で一度にインサートするSQLを作成する
                                string commandText = "INSERT INTO mail_address (mail_address) VALUES ";
                                int i = 0;
                                foreach (string mailA in addmailaddress)
                                {
                                    i++;
                                    // Example: two new addresses produce
                                    // (@mail_address1),(@mail_address2), bound below in the same
                                    // order.
                                    commandText = commandText + "(@mail_address" + i + "),";
                                }
                                commandText = commandText.Remove(commandText.Length - 1);
                                cmd.CommandText = commandText;

                                // 一度にインサートする行数分のパラメータを設定する
                                string strParm = "";
                                i = 0;
                                foreach (string mailA in addmailaddress)
                                {
                                    i++;
                                    strParm = "mail_address" + i;
                                    cmd.Parameters.Add(new SQLiteParameter(strParm, mailA));
                                }
                                cmd.ExecuteNonQuery();
                            }
                            tran.Commit();
                        }
                        catch (Exception ex)
                        {
                            tran.Rollback();
                            return ((int)returnCode.errorRDB, ex.Message);
                        }
                    }
                }


                // 通知先メールアドレス紐付先にインサートするSQLを作成
                using (SQLiteConnection cn = new SQLiteConnection(ConnectStringJVNinfo))
                {
                    // Link rows are inserted for every element of mailAddress, duplicates
                    // included, mirroring the in-memory link table. Existing links in the database
                    // are left as they are, which is why setMailGroup calls deleteMail first.
                    cn.Open();
                    SQLiteTransaction tran = cn.BeginTransaction();
                    try
                    {
                        using (SQLiteCommand cmd = cn.CreateCommand())
                        {
                            // 指定された行数で一度にインサートするSQLを作成する
                            string commandText = "INSERT INTO mail_address_belongs_to_mail_group (mail_address, mail_group_name) VALUES ";
                            int i = 0;
                            foreach (string mailA in mailAddress)
                            {
                                i++;
                                commandText = commandText + "(@mail_address" + i + ", @mail_group_name" + i + "),";
                            }
                            commandText = commandText.Remove(commandText.Length - 1);
                            cmd.CommandText = commandText;

                            // 一度にインサートする行数分のパラメータを設定する
                            string strParm = "";
                            i = 0;
                            foreach (string mailA in mailAddress)
                            {
                                i++;
                                strParm = "mail_address" + i;
                                cmd.Parameters.Add(new SQLiteParameter(strParm, mailA));
                                strParm = "mail_group_name" + i;
                                // Every tuple binds the same groupName, each under its own
                                // numbered name.
                                cmd.Parameters.Add(new SQLiteParameter(strParm, groupName));
                            }
                            cmd.ExecuteNonQuery();
                        }
                        tran.Commit();
                    }
                    catch (Exception ex)
                    {
                        tran.Rollback();
                        return ((int)returnCode.errorRDB, ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                return ((int)returnCode.errorRDB, ex.Message);
            }
            return (0, "");
        }


        /// <summary>
        /// 製品を削除する関数
        /// </summary>
        /// <param name="groupName">グループ名</param>
        public (int, string) deleteProduct(string groupName)
        {
            DataTable dt = new DataTable();
            string delList = "";
            string deleteList = "";
            List<SQLiteParameter> delParams = new List<SQLiteParameter>();
            // The candidates are the group's products as returned by getProduct, so only cpes that
            // are both linked and present in dtproduct are considered.
            var resultgetProduct = getProduct(groupName);
            if (resultgetProduct.Item1.Equals((int)returnCode.normal))
            {
                dt = resultgetProduct.Item3.Copy();
            }
            else
            {
                return ((int)returnCode.errorRDB, resultgetProduct.Item2);
            }

            foreach (DataRow row in dt.Rows)
            {
                // 他のグループに紐付いていない製品かを判定
                if (dtproduct_belongs_to_vul_group.AsEnumerable().Where(i => i["cpe"].ToString() == row["cpe"].ToString()).Count() == 1)
                {
                    // Reached only when the cpe has exactly one link, which is the group being
                    // cleared; a cpe linked to groups A and B has two links and stays. Parameter
                    // names run cpe1, cpe2, and so on from the list size, and delList collects
                    // "@cpe1,@cpe2,".
                    string strParm = "cpe" + (delParams.Count + 1);
                    delList = delList + "@" + strParm + ",";
                    delParams.Add(new SQLiteParameter(strParm, row["cpe"].ToString()));
                    // The product row leaves memory immediately. The matching database delete
                    // happens after the loop, in a single statement.
                    dtproduct.AsEnumerable().
                                                                Where(j => j["cpe"].ToString() == row["cpe"].ToString()).
                                                                ToList().ForEach(j => dtproduct.Rows.Remove(j));
                }
            }
            if (delList.Length > 0)
            {
                // Removes the trailing comma, turning "@cpe1,@cpe2," into "@cpe1,@cpe2" for the IN
                // list.
                deleteList = delList.Remove(delList.Length - 1);
            }
            
            // Links are removed only after the loop, because the exactly-one test above must still
            // see this group's links when it counts.
            dtproduct_belongs_to_vul_group.AsEnumerable().
                                            Where(j => j["group_name"].ToString() == groupName).
                                            ToList().ForEach(j => dtproduct_belongs_to_vul_group.Rows.Remove(j));

            // The two deletes run in separate transactions through ExecuteSQLParameter, which
            // rethrows after a rollback. An exception therefore reaches the caller instead of an
            // error tuple.
            ExecuteSQLParameter("DELETE FROM product WHERE cpe in (" + deleteList + ");", delParams.ToArray());
            ExecuteSQLParameter("DELETE FROM product_belongs_to_vul_group WHERE group_name in (@group_name);",
                                new SQLiteParameter("group_name", groupName));
            return (0, "");
        }

        /// <summary>
        /// メールを削除する関数
        /// </summary>
        /// <param name="groupName">グループ名</param>
        public (int, string) deleteMail(string groupName)
        {
            DataTable dt = new DataTable();
            string delList = "";
            string deleteList = "";
            List<SQLiteParameter> delParams = new List<SQLiteParameter>();
            // Starts from the group's addresses as returned by getMailAddress, which may list an
            // address twice if its link was duplicated.
            var resultgetMailAddress = getMailAddress(groupName);
            if (resultgetMailAddress.Item1.Equals((int)returnCode.normal))
            {
                dt = resultgetMailAddress.Item3.Copy();
            }
            else
            {
                return ((int)returnCode.errorRDB, resultgetMailAddress.Item2);
            }

            foreach (DataRow row in dt.Rows)
            {
                // 他のグループに紐付いていないメールアドレスかを判定
                if (dtmail_address_belongs_to_mail_group.AsEnumerable().Where(i => i["mail_address"].ToString() == row["mail_address"].ToString()).Count() == 1)
                {
                    // An address whose only link is to this group is deleted; one shared with
                    // another mail group stays. The names mail_address1, mail_address2, and so on
                    // are built from the list size, as in deleteProduct.
                    string strParm = "mail_address" + (delParams.Count + 1);
                    delList = delList + "@" + strParm + ",";
                    delParams.Add(new SQLiteParameter(strParm, row["mail_address"].ToString()));
                    dtmail_address.AsEnumerable().
                                                                Where(j => j["mail_address"].ToString() == row["mail_address"].ToString()).
                                                                ToList().ForEach(j => dtmail_address.Rows.Remove(j));
                }
            }
            if (delList.Length > 0)
            {
                deleteList = delList.Remove(delList.Length - 1);
            }

            // Link removal comes after the loop for the same reason as in deleteProduct: the
            // counts above must include this group.
            dtmail_address_belongs_to_mail_group.AsEnumerable().
                                        Where(j => j["mail_group_name"].ToString() == groupName).
                                        ToList().ForEach(j => dtmail_address_belongs_to_mail_group.Rows.Remove(j));

            // The address delete uses the IN list collected above, and the link delete removes
            // every link of the group.
            ExecuteSQLParameter("DELETE FROM mail_address WHERE mail_address in (" + deleteList + ");", delParams.ToArray());
            ExecuteSQLParameter("DELETE FROM mail_address_belongs_to_mail_group WHERE mail_group_name in (@mail_group_name);",
                                new SQLiteParameter("mail_group_name", groupName));

            return (0, "");
        }


        /// <summary>
        /// 脆弱性を削除する関数
        /// </summary>
        /// <param name="groupName">グループ名</param>
        public (int, string) deleteVul(string groupName)
        {
            DataTable dt = new DataTable();
            List<string> listDeleteVul = new List<string>();

            // Only vulnerabilities that actually exist in dtvul are considered, so links to
            // missing ids are removed below without further checks.
            var resultgetVul = getVul(groupName);
            if (resultgetVul.Item1.Equals((int)returnCode.normal))
            {
                dt = resultgetVul.Item3.Copy();
            }
            else
            {
                return ((int)returnCode.errorRDB, resultgetVul.Item2);
            }

            // The group's vulnerability ids. The name reflects that an id can also be linked to
            // other groups.
            List<string> duplicationVulKeyList = dt.AsEnumerable().Select(i => i["vulinfo_id"].ToString()).ToList();
            // All link ids across every group, with repeats. A count of one means only this group
            // refers to the id.
            List<string> belongVulKeyList = dtvul_belongs_to_vul_group.AsEnumerable().Select(i => i["vulinfo_id"].ToString()).ToList();
            
            foreach (string vulID in duplicationVulKeyList)
            {
                // Example: id 1 is linked to groups A and B, so it appears twice and is kept. Id 2
                // is linked only to A, so it appears once and is queued for deletion.
                if (belongVulKeyList.Where(i => i == vulID).ToList().Count == 1)
                {
                    listDeleteVul.Add(vulID);
                }
            }

            // CopyToDataTable throws on an empty sequence, so when no row would survive the table
            // is cleared instead. Otherwise dtvul becomes a new table object, and references
            // obtained earlier through getTable("vul") still point at the old one.
            if (dtvul.AsEnumerable().Any(j => !listDeleteVul.Contains(j["vulinfo_id"].ToString())))
            {
                dtvul = dtvul.AsEnumerable().
                                    Where(j => !listDeleteVul.Contains(j["vulinfo_id"].ToString())).
                                    CopyToDataTable();
            }
            else
            {
                dtvul.Clear();
            }

            // Every link of the group is dropped, including links to vulnerabilities kept because
            // another group still uses them.
            dtvul_belongs_to_vul_group.AsEnumerable().
                                                Where(j => j["group_name"].ToString() == groupName).
                                                ToList().ForEach(j => dtvul_belongs_to_vul_group.Rows.Remove(j));

            // Vulnerability data is stored in the CSV files rather than the database, so the
            // deletion is persisted by rewriting both files.
            SaveToCSV(dtvul, ".\\Vlist.dat", true, ",", "\"", "\"\"");
            SaveToCSV(dtvul_belongs_to_vul_group, ".\\VBlist.dat", true, ",", "\"", "\"\"");
            return (0, "");
        }
        
        /// <summary>
        /// 指定したSQLを実行し結果を返す関数
        /// </summary>
        /// <param name="SQL">実行するSQL</param>
        /// <returns>結果</returns>
        public bool ExecuteSQL(string SQL)
        {
            // Runs one statement on its own connection and transaction. On any error the
            // transaction is rolled back and the exception rethrown, so callers see either true or
            // an exception.
            bool result = true;
            using (SQLiteConnection cn = new SQLiteConnection(ConnectStringJVNinfo))
            {
                cn.Open();
                SQLiteTransaction tran = cn.BeginTransaction();
                try
                {
                    using (SQLiteCommand cmd = cn.CreateCommand())
                    {
                        // The command is enlisted in the transaction explicitly, so the commit or
                        // rollback below covers the statement.
                        cmd.Transaction = tran;
                        cmd.CommandText = SQL;
                        cmd.ExecuteNonQuery();
                        cmd.Dispose();
                    }
                    tran.Commit();
                }
                catch
                {
                    // エラー時にロールバック   
                    tran.Rollback();
                    result = false;
                    throw;
                }
                cn.Close();
            }
            return result;
        }

        /// <summary>
        /// 指定したSQLをパラメータ付きで実行し結果を返す関数
        /// </summary>
        /// <param name="SQL">実行するSQL</param>
        /// <param name="parameters">パラメータ</param>
        /// <returns>結果</returns>
        private bool ExecuteSQLParameter(string SQL, params SQLiteParameter[] parameters)
        {
            // This is the parameterized twin of ExecuteSQL, with the same rollback-and-rethrow
            // behaviour. Callers create parameters by name without the @ used in the SQL text, for
            // example "group_name" for @group_name.
            bool result = true;
            using (SQLiteConnection cn = new SQLiteConnection(ConnectStringJVNinfo))
            {
                cn.Open();
                SQLiteTransaction tran = cn.BeginTransaction();
                try
                {
                    using (SQLiteCommand cmd = cn.CreateCommand())
                    {
                        cmd.Transaction = tran;
                        cmd.CommandText = SQL;
                        // AddRange takes the caller's array as given. A call with no parameters,
                        // as deleteProduct makes when nothing is deleted, adds none.
                        cmd.Parameters.AddRange(parameters);
                        cmd.ExecuteNonQuery();
                    }
                    tran.Commit();
                }
                catch
                {
                    // エラー時にロールバック
                    tran.Rollback();
                    result = false;
                    throw;
                }
                cn.Close();
            }
            return result;
        }

        /// <summary>
        /// 指定したSQLを実行し結果を返す関数
        /// </summary>
        /// <param name="SQL">実行するSQL</param>
        /// <returns>結果</returns>
        public string ExecuteList(string SQL)
        {
            // Reads every row the query returns and joins its column values with ", ", ending each
            // row with a newline. Rows (1, abc) and (2, def) give "1, abc\n2, def\n", and no rows
            // give an empty string.
            string resultList = "";
            using (SQLiteConnection cn = new SQLiteConnection(ConnectStringJVNinfo))
            {
                cn.Open();
                using (SQLiteCommand cmd = cn.CreateCommand())
                {
                    cmd.CommandText = SQL;
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Values are read as objects, so a NULL appears as empty text in the
                            // joined line.
                            var values = Enumerable.Range(0, reader.FieldCount).Select(i => reader[i]).ToArray();
                            resultList = resultList + string.Join(", ", values) + "\n";
                        }
                    }
                }
            }
            return resultList;
        }
        
        /// <summary>
        /// JVN iPediaの製品リストをインポートしてルールデータベースに反映する関数
        /// </summary>
        /// <param name="jvn_ipedia_product">JVN iPedia製品テーブル</param>
        /// <returns></returns>
        public (int returnValue, string exceptionMessage) setProductListDB(DataTable jvn_ipedia_product)
        {
            string NotifyMessage;

            // JVN iPediaから取得した製品情報JVN iPedia製品テーブル
            DataTable dtJVNipedia = new DataTable();
            // Keeps the first row for each cpe from the retrieved list. For example, three rows
            // with cpes x, x, y give two rows, and the x row is the first one. Field<string>
            // requires the cpe column to hold strings.
            dtJVNipedia = jvn_ipedia_product.AsEnumerable().
                                    GroupBy(r => r.Field<string>("cpe")).
                                    Select(g => g.First()).
                                    CopyToDataTable();

            // 今の製品情報からCPEを抽出してコピー
            DataView viewCurrent = new DataView(dtjvn_ipedia_product);
            DataTable dtCPEcurrent = new DataTable();
            // The current and retrieved cpes are projected into single-column tables.
            // DataRowComparer compares rows field by field, so full rows that differ only in names
            // would not count as the same cpe.
            dtCPEcurrent = viewCurrent.ToTable(false, new string[] { "cpe" });

            // 新しい製品情報からCPEを抽出してコピー
            DataView viewRetrieved = new DataView(dtJVNipedia);
            DataTable dtCPERetrieved = new DataTable();
            // The comparison below runs only while dtproduct has rows. With no registered
            // products, the catalog is still replaced and saved.
            dtCPERetrieved = viewRetrieved.ToTable(false, new string[] { "cpe" });

            //製品にデータが入っているかどうかを判断する
            if (dtproduct.Rows.Count > 0)
            {
                // 通知したか判定を行う変数
                bool existRemove = false;

                // 更新前にCPEマイナス製品
                DataTable subremoveDtproduct = new DataTable();

                // 通知メッセージ変数
                NotifyMessage = "";

                //何か製品情報からCPEが消えていないか比較
                var subremove = dtCPEcurrent.AsEnumerable().Except(dtCPERetrieved.AsEnumerable(), DataRowComparer.Default);
                // subremove holds the cpes present in the current catalog but missing from the
                // retrieved one. Products with such a cpe are flagged, and their cpes are added to
                // the message.
                if (subremove.Any())
                {
                    //CPEマイナス製品
                    subremoveDtproduct = subremove.CopyToDataTable();

                    // The closing sentence below is appended whenever any cpe vanished, but the
                    // message is shown later only if at least one product matched.
                    foreach (DataRow row in subremoveDtproduct.Rows)
                    {
                        // Matching lowercases both sides, so a product registered as CPE:X still
                        // matches a catalog entry cpe:x.
                        if (dtproduct.AsEnumerable().
                        Any(s => s["cpe"].ToString().ToLower() == row["cpe"].ToString().ToLower()))
                        {
                            //通知判定
                            existRemove = true;

                            //追加
                            NotifyMessage = NotifyMessage + " " + row["cpe"].ToString();

                            // 消えた場合はJVN iPedia未登録状態にしとく
                            dtproduct.AsEnumerable().
                            Where(t => t["cpe"].ToString().ToLower() == row["cpe"].ToString().ToLower()).
                            ToList().ForEach(t => t["jvn_ipedia_registered"] = "-");
                        }
                    }
                    // 通知追加
                    NotifyMessage = NotifyMessage + "\r\nがJVN iPedia未登録状態になりました。\r\n";
                }


                //何か増えていないか比較
                var subadd = dtCPERetrieved.AsEnumerable().Except(dtCPEcurrent.AsEnumerable(), DataRowComparer.Default);
                // CPEs that are new in the retrieved list. As in the removal pass, the match
                // against dtproduct ignores case.
                if (subadd.Any())
                {
                    // The same variable is reused to hold the newly added cpes, so the removed set
                    // is no longer needed after the loop above.
                    subremoveDtproduct = subadd.CopyToDataTable();
                    foreach (DataRow row in subremoveDtproduct.Rows)
                    {
                        // For each product that matches an added cpe, vendor and product names are
                        // copied from the first retrieved row that DataTable.Select finds for the
                        // cpe, and the product is marked "O".
                        if (dtproduct.AsEnumerable().
                        Any(s => s["cpe"].ToString().ToLower() == row["cpe"].ToString().ToLower()))
                        {
                            //通知判定
                            existRemove = true;

                            //追加
                            NotifyMessage = NotifyMessage + " " + row["cpe"].ToString();

                            // 増えた場合はJVN iPedia登録状態にしとく
                            dtproduct.AsEnumerable().
                            Where(t => t["cpe"].ToString().ToLower() == row["cpe"].ToString().ToLower()).
                            ToList().ForEach(t => t["vendor_name"] = dtJVNipedia.Select("cpe='" + row["cpe"].ToString() + "'")[0]["vendor_name"].ToString());

                            dtproduct.AsEnumerable().
                            Where(t => t["cpe"].ToString().ToLower() == row["cpe"].ToString().ToLower()).
                            ToList().ForEach(t => t["product_name"] = dtJVNipedia.Select("cpe='" + row["cpe"].ToString() + "'")[0]["product_name"].ToString());

                            dtproduct.AsEnumerable().
                            Where(t => t["cpe"].ToString().ToLower() == row["cpe"].ToString().ToLower()).
                            ToList().ForEach(t => t["jvn_ipedia_registered"] = "O");
                        }
                    }
                    // 通知追加
                    NotifyMessage = NotifyMessage + "\r\nがJVN iPedia登録状態になりました。\r\n";
                }


                //通知判定による通知処理
                if (existRemove)
                {
                    // 通知メッセージを表示し、OKが押されるまで待つ
                    MessageBox.Show(NotifyMessage, "通知", MessageBoxButtons.OK);

                    //製品テーブルを書き換え
                    var resultUpdateProduct = UpdateProduct();
                    // UpdateProduct rewrites the whole product table from dtproduct. If it fails,
                    // the method returns before the catalog in memory and Plist.dat are replaced.
                    if (!resultUpdateProduct.Item1.Equals((int)returnCode.normal))
                    {
                        return ((int)returnCode.errorRDB, resultUpdateProduct.Item2);
                    }
                }
            }


            // メモリ上のデータを入れ替え
            dtjvn_ipedia_product.Clear();
            // Clear followed by ImportRow keeps the same dtjvn_ipedia_product object and its
            // columns, so tables handed out earlier by getTable stay current.
            foreach (DataRow row in dtJVNipedia.Rows)
            {
                // ImportRow copies each deduplicated row, so the catalog ends up with one row per
                // cpe in the retrieved order.
                dtjvn_ipedia_product.ImportRow(row);
            }

            // 製品情報をCSVに書き込み
            SaveToCSV(dtjvn_ipedia_product, ".\\Plist.dat", true, ",", "\"", "\"\"");

            return (0, "");
        }

        /// <summary>
        /// RSSに含まれるアラート情報からアラートテーブルにデータを追加する関数
        /// </summary>
        /// <param name="alert">アラートDB待機テーブル</param>
        /// <returns>エラー判定とメッセージ</returns>
        public (int returnValue, string exceptionMessage) setAlertDB(DataTable alert)
        {
            // Upserts by alert_id, compared as text. A known id has the listed fields overwritten,
            // and an unknown id is imported as a new row.
            foreach (DataRow row in alert.Rows)
            {
                // アラートIDが存在するかを検索
                if (dtalert.AsEnumerable().
                                        Any(r => r["alert_id"].ToString() == row["alert_id"].ToString()))
                {
                    // 既存の場合は更新
                    dtalert.AsEnumerable().
                    Where(r => r["alert_id"].ToString() == row["alert_id"].ToString())
                    .ToList().ForEach(r => {
                        // Only these seven fields are refreshed; any other column of an existing
                        // alert keeps its stored value.
                        r["title"] = row["title"];
                        r["level"] = row["level"];
                        r["item"] = row["item"];
                        r["date_first_published"] = row["date_first_published"];
                        r["date_last_updated"] = row["date_last_updated"];
                        r["datetime_first_published"] = row["datetime_first_published"];
                        r["datetime_last_updated"] = row["datetime_last_updated"];
                    });
                }
                else
                {
                    // 新規の場合DBに登録
                    dtalert.ImportRow(row);
                }
            }

            // Drops later duplicates of an alert_id and keeps the first. Field<string> needs
            // alert_id values to be strings, as they are when loaded by ReadCSV. dtalert becomes a
            // new table object.
            dtalert = dtalert.AsEnumerable()
                        .GroupBy(r => r.Field<string>("alert_id"))
                        .Select(g => g.First())
                        .CopyToDataTable();

            // アラート情報をCSVに書き込み
            SaveToCSV(dtalert, ".\\Alist.dat", true, ",", "\"", "\"\"");

            return (0, "");
        }

        /// <summary>
        /// RSSに含まれる脆弱性情報から脆弱性テーブルにデータを追加する関数
        /// </summary>
        /// <param name="vul">脆弱性DB待機テーブル</param>
        /// <returns>エラー判定とメッセージ</returns>
        public (int returnValue, string exceptionMessage) setVulDB(DataTable vul)
        {
            // Upserts by vulinfo_id in the same way as setAlertDB, with the larger set of
            // vulnerability fields copied for known ids.
            foreach (DataRow row in vul.Rows)
            {
                // 脆弱性IDが存在するかを検索
                if (dtvul.AsEnumerable().
                                        Any(r => r["vulinfo_id"].ToString() == row["vulinfo_id"].ToString()))
                {
                    // 既存の場合は更新
                    dtvul.AsEnumerable().
                    Where(r => r["vulinfo_id"].ToString() == row["vulinfo_id"].ToString())
                    .ToList().ForEach(r => {
                        // Only these fields are overwritten; an existing row keeps any other
                        // column it has.
                        r["link"] = row["link"];
                        r["title"] = row["title"];
                        r["description"] = row["description"];
                        r["affected"] = row["affected"];
                        r["impact"] = row["impact"];
                        r["solution"] = row["solution"];
                        r["vendor"] = row["vendor"];
                        r["cwe"] = row["cwe"];
                        r["cve"] = row["cve"];
                        r["reference"] = row["reference"];
                        r["update_history"] = row["update_history"];
                        r["date_first_published"] = row["date_first_published"];
                        r["date_last_updated"] = row["date_last_updated"];
                        r["date_public"] = row["date_public"];
                        r["cvssv3_baseseverity"] = row["cvssv3_baseseverity"];
                        r["cvssv3_baseseverity_ja"] = row["cvssv3_baseseverity_ja"];
                        r["cvssv3_vector"] = row["cvssv3_vector"];
                        r["cvssv3_basescore"] = row["cvssv3_basescore"];
                        r["cvssv2_baseseverity"] = row["cvssv2_baseseverity"];
                        r["cvssv2_baseseverity_ja"] = row["cvssv2_baseseverity_ja"];
                        r["cvssv2_vector"] = row["cvssv2_vector"];
                        r["cvssv2_basescore"] = row["cvssv2_basescore"];
                        r["datetime_first_published"] = row["datetime_first_published"];
                        r["datetime_last_updated"] = row["datetime_last_updated"];
                        r["datetime_public"] = row["datetime_public"];
                    });
                }
                else
                {
                    // 新規の場合DBに登録
                    dtvul.ImportRow(row);
                }
            }

            // The deduplication keeps the first row per vulinfo_id and replaces dtvul with a new
            // table before the file is rewritten.
            dtvul = dtvul.AsEnumerable()
                        .GroupBy(r => r.Field<string>("vulinfo_id"))
                        .Select(g => g.First())
                        .CopyToDataTable();

            // 脆弱性情報をCSVに書き込み
            SaveToCSV(dtvul, ".\\Vlist.dat", true, ",", "\"", "\"\"");

            return (0, "");
        }

        /// <summary>
        /// RSSに含まれる追加脆弱性情報から紐付先テーブルにデータを追加する関数
        /// </summary>
        /// <param name="vul_belongs_to_vul_group">脆弱性DB待機テーブル</param>
        /// <returns>エラー判定とメッセージ</returns>
        public (int returnValue, string exceptionMessage) setVulBelongsVulGroupDB(DataTable vul_belongs_to_vul_group)
        {
            // Adds only (vulinfo_id, group_name) pairs not yet present, so repeated feeds do not
            // duplicate links. The deleteVul count rule relies on that uniqueness.
            foreach (DataRow row in vul_belongs_to_vul_group.Rows)
            {
                // 脆弱性IDが存在するかを検索
                if (!dtvul_belongs_to_vul_group.AsEnumerable().
                                        Any(r => r["vulinfo_id"].ToString() == row["vulinfo_id"].ToString()
                                        && r["group_name"].ToString() == row["group_name"].ToString()))
                {
                    // ImportRow copies the incoming row into the link table, matching its columns
                    // by name.
                    dtvul_belongs_to_vul_group.ImportRow(row);
                }
            }

            // 脆弱性情報をCSVに書き込み
            SaveToCSV(dtvul_belongs_to_vul_group, ".\\VBlist.dat", true, ",", "\"", "\"\"");

            return (0, "");
        }

        /// <summary>
        /// RSSを受信した時刻を記録するメソッド
        /// </summary>
        /// <param name="retrieved_time">受信時刻</param>
        /// <returns></returns>
        public (int returnValue, string exceptionMessage) setRetrievedTimeDB(DataTable retrieved_time)
        {
            // The in-memory table takes every row of the argument, but only the first row is
            // written to the database.
            dtretrieved_time = retrieved_time.Copy();
            ExecuteSQL("DELETE FROM retrieved_time;");

            // The parameters are named without a number because exactly one row is inserted.
            string commandText = "INSERT INTO retrieved_time (name, last_time, time_before_last) VALUES ";
            commandText = commandText + "(@name, @last_time, @time_before_last);";
            ExecuteSQLParameter(commandText,
                                new SQLiteParameter("name", dtretrieved_time.Rows[0]["name"].ToString()),
                                new SQLiteParameter("last_time", dtretrieved_time.Rows[0]["last_time"].ToString()),
                                new SQLiteParameter("time_before_last", dtretrieved_time.Rows[0]["time_before_last"].ToString()));
            return (0, "");
        }

        /// <summary>
        /// 脆弱性グループを既存グループとして設定する
        /// </summary>
        /// <param name="groupName">グループ名</param>
        /// <returns>エラー判定とメッセージ</returns>
        public (int returnValue, string exceptionMessage) setExistingVulGroup(string groupName)
        {
            // 脆弱性グループの新規フラグを0に設定
            dtvul_group.AsEnumerable().
                        Where(r => r["group_name"].ToString() == groupName).
                        ToList().ForEach(r => r["new"] = 0);

            // 脆弱性グループテーブル削除
            ExecuteSQL("DELETE FROM vul_group;");

            // Sets new to 0 on every row of the named group, then rewrites the whole vul_group
            // table. UpdateVulGroup runs its own DELETE again before inserting.
            var resultupdate = UpdateVulGroup();
            if (!resultupdate.Item1.Equals((int)returnCode.normal))
            {
                return ((int)returnCode.errorRDB, resultupdate.Item2);
            }
            return (0, "");
        }

        /// <summary>
        /// 脆弱性グループを設定する
        /// </summary>
        /// <param name="vul_group">グループ設定テーブル</param>
        /// <param name="cpe">リスト型CPE</param>
        /// <returns>エラー判定とメッセージ</returns>
        public (int returnValue, string exceptionMessage) setVulGroup(DataTable vul_group, List<string> cpe)
        {
            // グループの存在を判定
            if (dtvul_group.AsEnumerable().Any(r => r["group_name"].ToString() == vul_group.Rows[0]["group_name"].ToString()))
            {
                // Only the first row of vul_group is read. For an existing group, its
                // start_datetime, uuid and new are overwritten in memory before the products are
                // handled.
                dtvul_group.AsEnumerable().
                                                        Where(r => r["group_name"].ToString() == vul_group.Rows[0]["group_name"].ToString()).
                                                        ToList().ForEach(r => { 
                                                            r["start_datetime"] = vul_group.Rows[0]["start_datetime"];
                                                            r["uuid"] = vul_group.Rows[0]["uuid"];
                                                            r["new"] = vul_group.Rows[0]["new"];
                                                        });

                string groupName = vul_group.Rows[0]["group_name"].ToString();
                // The group's products are removed and then re-added from cpe, so the product set
                // is replaced rather than merged. addProduct runs only if the delete succeeded.
                var resultDelete = deleteProduct(groupName);
                if (resultDelete.Item1.Equals((int)returnCode.normal))
                {
                    var resultAdd = addProduct(groupName, cpe);
                    if (!resultAdd.Item1.Equals((int)returnCode.normal))
                    {
                        return ((int)returnCode.errorRDB, resultAdd.Item2);
                    }
                }
                else
                {
                    return ((int)returnCode.errorRDB, resultDelete.Item2);
                }

                // 脆弱性グループをUPDATE
                var resultupdate = UpdateVulGroup();
                // The group row is persisted last, after the product changes have succeeded.
                if (!resultupdate.Item1.Equals((int)returnCode.normal))
                {
                    return ((int)returnCode.errorRDB, resultupdate.Item2);
                }
            }
            else
            {
                // 登録グループにアラートグループを追加インサート
                dtvul_group.ImportRow(vul_group.Rows[0]);

                // 脆弱性グループテーブルを削除後インサート
                var resultupdate = UpdateVulGroup();
                if (!resultupdate.Item1.Equals((int)returnCode.normal))
                {
                    return ((int)returnCode.errorRDB, resultupdate.Item2);
                }

                // For a new group, the group row is written before its products are added. A
                // failure in addProduct therefore leaves the group row in the database.
                var resultAdd = addProduct(vul_group.Rows[0]["group_name"].ToString(), cpe);
                if (!resultAdd.Item1.Equals((int)returnCode.normal))
                {
                    return ((int)returnCode.errorRDB, resultAdd.Item2);
                }

                // 新規登録になるため全文検索設定の情報だけは登録しておく
                string commandText = "DELETE FROM filter_vul WHERE group_name = @group_name;";
                // Any leftover filter row with this name is removed first, so the new group starts
                // with exactly one filter row. That row holds only group_name, and the database
                // decides its other columns.
                ExecuteSQLParameter(commandText, new SQLiteParameter("group_name", vul_group.Rows[0]["group_name"].ToString()));

                commandText = "INSERT INTO filter_vul (group_name) VALUES (@group_name);";
                ExecuteSQLParameter(commandText, new SQLiteParameter("group_name", vul_group.Rows[0]["group_name"].ToString()));
                
                try
                {
                    // もう一度テーブルを作り直す
                    dtfilter_vul.Clear();
                    // dtfilter_vul is reloaded from the database so memory matches the row just
                    // inserted. A load failure ends the application through errorDialog.
                    using (SQLiteConnection cn = new SQLiteConnection(ConnectStringJVNinfo))
                    {
                        SQLiteDataAdapter importFPname = new SQLiteDataAdapter("select * from filter_vul", cn);
                        importFPname.Fill(dtfilter_vul);
                    }
                }
                catch (Exception ex)
                {
                    errorDialog("E010_L001", ex.Message + "\r\nアプリケーションを終了します。");
                }
            }
            return (0, "");
        }

        /// <summary>
        /// メールグループを設定する
        /// </summary>
        /// <param name="groupName">グループ名</param>
        /// <param name="mailAddress">メールアドレス</param>
        /// <returns>エラー判定とメッセージ</returns>
        public (int, string) setMailGroup(string groupName, string[] mailAddress)
        {
            // グループの存在を判定
            if (dtmail_group.AsEnumerable().Any(r => r["mail_group_name"].ToString() == groupName))
            {
                // An existing group has its addresses replaced. deleteMail removes the group's
                // links and any address no other group uses, then addMail adds the new list.
                var resultDelete = deleteMail(groupName);
                if (resultDelete.Item1.Equals((int)returnCode.normal))
                {
                    var resultAdd = addMail(groupName, mailAddress);
                    if (!resultAdd.Item1.Equals((int)returnCode.normal))
                    {
                        return ((int)returnCode.errorRDB, resultAdd.Item2);
                    }
                }
                else
                {
                    return ((int)returnCode.errorRDB, resultDelete.Item2);
                }
            }
            else
            {
                // 登録グループにグループを追加インサート
                dtmail_group.Rows.Add(groupName);

                // メールグループテーブルをインサート
                string commandText = "INSERT INTO mail_group (mail_group_name) VALUES (@mail_group_name);";
                // For a new group, the in-memory row added just above has the single column
                // mail_group_name, and the same name is inserted into the database before the
                // addresses.
                ExecuteSQLParameter(commandText, new SQLiteParameter("mail_group_name", groupName));

                // addMail then inserts the addresses not yet known and one link per array element.
                var resultAdd = addMail(groupName, mailAddress);
                if (!resultAdd.Item1.Equals((int)returnCode.normal))
                {
                    return ((int)returnCode.errorRDB, resultAdd.Item2);
                }
            }
            return (0, "");
        }

        /// <summary>
        /// 脆弱性グループを削除する メソッド
        /// </summary>
        /// <param name="groupName">グループ名</param>
        /// <returns>エラー判定とメッセージ</returns>
        public (int, string) deleteVulGroup(string groupName)
        {
            try
            {
                using (SQLiteConnection cn = new SQLiteConnection(ConnectStringJVNinfo))
                {
                    cn.Open();
                    try
                    {
                        // Product----------------------------------------------------------
                        if (dtvul_group.AsEnumerable().Any(r => r["group_name"].ToString() == groupName))
                        {
                            // Names not in dtvul_group fall through and still return success. The
                            // order is products, then vulnerabilities and their links, then the
                            // group row and its filter row. A failure in either delete step
                            // returns before the group row is touched.
                            var resultDelete = deleteProduct(groupName);
                            if (resultDelete.Item1.Equals((int)returnCode.normal))
                            {
                                var resultField = deleteVul(groupName);
                                if (resultField.Item1.Equals((int)returnCode.normal))
                                {
                                    dtvul_group.AsEnumerable().
                                    Where(j => j["group_name"].ToString() == groupName).
                                    ToList().ForEach(j => dtvul_group.Rows.Remove(j));

                                    // The group row and the filter row are removed from memory and
                                    // from the database, each in a separate transaction.
                                    ExecuteSQLParameter("DELETE FROM vul_group WHERE group_name in (@group_name);",
                                                        new SQLiteParameter("group_name", groupName));

                                    dtfilter_vul.AsEnumerable().
                                    Where(j => j["group_name"].ToString() == groupName).
                                    ToList().ForEach(j => dtfilter_vul.Rows.Remove(j));

                                    ExecuteSQLParameter("DELETE FROM filter_vul WHERE group_name in (@group_name);",
                                                        new SQLiteParameter("group_name", groupName));
                                }
                                else
                                {
                                    return ((int)returnCode.errorRDB, resultField.Item2);
                                }
                            }
                            else
                            {
                                return ((int)returnCode.errorRDB, resultDelete.Item2);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        return ((int)returnCode.errorRDB, ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                return ((int)returnCode.errorRDB, ex.Message);
            }
            return (0, "");
        }

        /// <summary>
        /// メールグループを削除する メソッド
        /// </summary>
        /// <param name="groupName">グループ名</param>
        /// <returns>エラー判定とメッセージ</returns>
        public (int, string) deleteMailGroup(string groupName)
        {
            try
            {
                using (SQLiteConnection cn = new SQLiteConnection(ConnectStringJVNinfo))
                {
                    cn.Open();
                    try
                    {
                        // Product----------------------------------------------------------
                        if (dtmail_group.AsEnumerable().Any(r => r["mail_group_name"].ToString() == groupName))
                        {
                            // Filters that notified this group are kept, but their mail_group_name
                            // is blanked in memory and in the database before the group row is
                            // removed.
                            var resultDelete = deleteMail(groupName);
                            if (resultDelete.Item1.Equals((int)returnCode.normal))
                            {
                                if (dtfilter_vul.AsEnumerable().Any(r => r["mail_group_name"].ToString() == groupName))
                                {
                                    dtfilter_vul.AsEnumerable().
                                    Where(r => r["mail_group_name"].ToString() == groupName).
                                    ToList().ForEach(r => r["mail_group_name"] = "");
                                    string commandText = "UPDATE filter_vul SET mail_group_name = \"\" WHERE mail_group_name = @mail_group_name;";
                                    ExecuteSQLParameter(commandText, new SQLiteParameter("mail_group_name", groupName));
                                }

                                if (dtfilter_alert.AsEnumerable().Any(r => r["mail_group_name"].ToString() == groupName))
                                {
                                    dtfilter_alert.AsEnumerable().
                                    Where(r => r["mail_group_name"].ToString() == groupName).
                                    ToList().ForEach(r => r["mail_group_name"] = "");
                                    string commandText = "UPDATE filter_alert SET mail_group_name = \"\" WHERE mail_group_name = @mail_group_name;";
                                    ExecuteSQLParameter(commandText, new SQLiteParameter("mail_group_name", groupName));
                                }


                                // The group row goes last, after its addresses and the filter
                                // references are gone.
                                dtmail_group.AsEnumerable().
                                Where(j => j["mail_group_name"].ToString() == groupName).
                                ToList().ForEach(j => dtmail_group.Rows.Remove(j));

                                ExecuteSQLParameter("DELETE FROM mail_group WHERE mail_group_name in (@mail_group_name);",
                                                    new SQLiteParameter("mail_group_name", groupName));
                            }
                            else
                            {
                                return ((int)returnCode.errorRDB, resultDelete.Item2);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        return ((int)returnCode.errorRDB, ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                return ((int)returnCode.errorRDB, ex.Message);
            }
            return (0, "");
        }

        /// <summary>
        /// 脆弱性グループ名を変更する メソッド
        /// </summary>
        /// <param name="oldName">変更前名前</param>
        /// <param name="newName">変更後名前</param>
        /// <returns>エラー判定とメッセージ</returns>
        public (int, string) setVulGroupName(string oldName, string newName)
        {
            try
            {
                using (SQLiteConnection cn = new SQLiteConnection(ConnectStringJVNinfo))
                {
                    cn.Open();
                    try
                    {
                        // グループ名変更ここから-------------------------------------------------------------------
                        if (dtvul_group.AsEnumerable().Any(r => r["group_name"].ToString() == oldName))
                        {
                            // グループテーブル
                            dtvul_group.AsEnumerable().
                                                Where(r => r["group_name"].ToString() == oldName).
                                                ToList().ForEach(r => r["group_name"] = newName);

                            // Renames the group row in memory and in the database together, each
                            // only when the old name is found in that table.
                            string commandText = "UPDATE vul_group SET group_name = @new_name WHERE group_name = @old_name;";
                            ExecuteSQLParameter(commandText, new SQLiteParameter("new_name", newName), new SQLiteParameter("old_name", oldName));
                        }

                        // 脆弱性紐付グループ
                        if (dtvul_belongs_to_vul_group.AsEnumerable().Any(r => r["group_name"].ToString() == oldName))
                        {
                            // グループに紐づく脆弱性
                            dtvul_belongs_to_vul_group.AsEnumerable().
                                                Where(r => r["group_name"].ToString() == oldName).
                                                ToList().ForEach(r => r["group_name"] = newName);
                        }
                        // The vulnerability links live in VBlist.dat, so the rename is saved by
                        // rewriting the file. This happens even when no link matched oldName.
                        SaveToCSV(dtvul_belongs_to_vul_group, ".\\VBlist.dat", true, ",", "\"", "\"\"");

                        // 製品紐付グループ
                        if (dtproduct_belongs_to_vul_group.AsEnumerable().Any(r => r["group_name"].ToString() == oldName))
                        {
                            // グループに紐づく製品
                            dtproduct_belongs_to_vul_group.AsEnumerable().
                                                Where(r => r["group_name"].ToString() == oldName).
                                                ToList().ForEach(r => r["group_name"] = newName);

                            // Product links are renamed in memory and in the database together.
                            // Each table here is handled on its own, so a table without oldName is
                            // simply skipped.
                            string commandText = "UPDATE product_belongs_to_vul_group SET group_name = @new_name WHERE group_name = @old_name;";
                            ExecuteSQLParameter(commandText, new SQLiteParameter("new_name", newName), new SQLiteParameter("old_name", oldName));
                        }

                        // 脆弱性全文検索
                        if (dtfilter_vul.AsEnumerable().Any(r => r["group_name"].ToString() == oldName))
                        {
                            // 全文検索設定
                            dtfilter_vul.AsEnumerable().
                                                Where(r => r["group_name"].ToString() == oldName).
                                                ToList().ForEach(r => r["group_name"] = newName);

                            // The group's filter row follows the new name, so getFilterVul finds
                            // it under newName afterwards.
                            string commandText = "UPDATE filter_vul SET group_name = @new_name WHERE group_name = @old_name;";
                            ExecuteSQLParameter(commandText, new SQLiteParameter("new_name", newName), new SQLiteParameter("old_name", oldName));
                        }
                    }
                    catch (Exception ex)
                    {
                        return ((int)returnCode.errorRDB, ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                return ((int)returnCode.errorRDB, ex.Message);
            }
            return (0, "");
        }

        /// <summary>
        /// メールグループ名を変更する メソッド
        /// </summary>
        /// <param name="oldName">変更前名前</param>
        /// <param name="newName">変更後名前</param>
        /// <returns>エラー判定とメッセージ</returns>
        public (int, string) setMailGroupName(string oldName, string newName)
        {
            try
            {
                using (SQLiteConnection cn = new SQLiteConnection(ConnectStringJVNinfo))
                {
                    cn.Open();
                    try
                    {
                        // グループ名変更ここから-------------------------------------------------------------------
                        if (dtmail_group.AsEnumerable().Any(r => r["mail_group_name"].ToString() == oldName))
                        {
                            // グループテーブル
                            dtmail_group.AsEnumerable().
                                                Where(r => r["mail_group_name"].ToString() == oldName).
                                                ToList().ForEach(r => r["mail_group_name"] = newName);

                            // The rename covers the mail group row, its address links and the
                            // mail_group_name references in both filter tables, each table handled
                            // on its own.
                            string commandText = "UPDATE mail_group SET mail_group_name = @new_name WHERE mail_group_name = @old_name;";
                            ExecuteSQLParameter(commandText, new SQLiteParameter("new_name", newName), new SQLiteParameter("old_name", oldName));
                        }

                        // メールアドレス紐付グループ
                        if (dtmail_address_belongs_to_mail_group.AsEnumerable().Any(r => r["mail_group_name"].ToString() == oldName))
                        {
                            // グループに紐づくメールアドレス
                            dtmail_address_belongs_to_mail_group.AsEnumerable().
                                                Where(r => r["mail_group_name"].ToString() == oldName).
                                                ToList().ForEach(r => r["mail_group_name"] = newName);

                            string commandText = "UPDATE mail_address_belongs_to_mail_group SET mail_group_name = @new_name WHERE mail_group_name = @old_name;";
                            ExecuteSQLParameter(commandText, new SQLiteParameter("new_name", newName), new SQLiteParameter("old_name", oldName));
                        }

                        // 脆弱性全文検索
                        if (dtfilter_vul.AsEnumerable().Any(r => r["mail_group_name"].ToString() == oldName))
                        {
                            dtfilter_vul.AsEnumerable().
                                                Where(r => r["mail_group_name"].ToString() == oldName).
                                                ToList().ForEach(r => r["mail_group_name"] = newName);

                            // Vulnerability filters that notify the renamed group keep pointing at
                            // it under the new name.
                            string commandText = "UPDATE filter_vul SET mail_group_name = @new_name WHERE mail_group_name = @old_name;";
                            ExecuteSQLParameter(commandText, new SQLiteParameter("new_name", newName), new SQLiteParameter("old_name", oldName));
                        }

                        // アラート全文検索
                        if (dtfilter_alert.AsEnumerable().Any(r => r["mail_group_name"].ToString() == oldName))
                        {
                            dtfilter_alert.AsEnumerable().
                                                Where(r => r["mail_group_name"].ToString() == oldName).
                                                ToList().ForEach(r => r["mail_group_name"] = newName);

                            // Alert filters are updated in the same way as the vulnerability
                            // filters just above.
                            string commandText = "UPDATE filter_alert SET mail_group_name = @new_name WHERE mail_group_name = @old_name;";
                            ExecuteSQLParameter(commandText, new SQLiteParameter("new_name", newName), new SQLiteParameter("old_name", oldName));
                        }
                    }
                    catch (Exception ex)
                    {
                        return ((int)returnCode.errorRDB, ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                return ((int)returnCode.errorRDB, ex.Message);
            }
            return (0, "");
        }

        /// <summary>
        /// 脆弱性全文検索を設定する
        /// </summary>
        /// <param name="groupName">グループ名</param>
        /// <param name="filterVul">全文検索設定テーブル</param>
        /// <returns>エラー判定とメッセージ</returns>
        public (int, string) setFilterVul(string groupName, DataTable filterVul)
        {
            // グループの存在を判定
            if (dtfilter_vul.AsEnumerable().Any(r => r["group_name"].ToString() == filterVul.Rows[0]["group_name"].ToString()))
            {
                // Only the first row of filterVul is read. Rows of dtfilter_vul with that row's
                // group_name receive all listed columns, and no row is added when none matches.
                dtfilter_vul.AsEnumerable().
                                                        Where(r => r["group_name"].ToString() == filterVul.Rows[0]["group_name"].ToString()).
                                                        ToList().ForEach(r => {
                                                            r["title"] = filterVul.Rows[0]["title"];
                                                            r["description"] = filterVul.Rows[0]["description"];
                                                            r["affected"] = filterVul.Rows[0]["affected"];
                                                            r["date_first_published"] = filterVul.Rows[0]["date_first_published"];
                                                            r["date_last_updated"] = filterVul.Rows[0]["date_last_updated"];
                                                            r["date_public"] = filterVul.Rows[0]["date_public"];
                                                            r["date_first_published_end"] = filterVul.Rows[0]["date_first_published_end"];
                                                            r["date_last_updated_end"] = filterVul.Rows[0]["date_last_updated_end"];
                                                            r["date_public_end"] = filterVul.Rows[0]["date_public_end"];
                                                            r["new_update_new"] = filterVul.Rows[0]["new_update_new"];
                                                            r["new_update_update"] = filterVul.Rows[0]["new_update_update"];
                                                            r["new_update_other"] = filterVul.Rows[0]["new_update_other"];
                                                            r["cvssv3_baseseverity_critical"] = filterVul.Rows[0]["cvssv3_baseseverity_critical"];
                                                            r["cvssv3_baseseverity_high"] = filterVul.Rows[0]["cvssv3_baseseverity_high"];
                                                            r["cvssv3_baseseverity_medium"] = filterVul.Rows[0]["cvssv3_baseseverity_medium"];
                                                            r["cvssv3_baseseverity_low"] = filterVul.Rows[0]["cvssv3_baseseverity_low"];
                                                            r["cvssv3_baseseverity_none"] = filterVul.Rows[0]["cvssv3_baseseverity_none"];
                                                            r["cvssv3_baseseverity_yet"] = filterVul.Rows[0]["cvssv3_baseseverity_yet"];
                                                            r["mail_group_name"] = filterVul.Rows[0]["mail_group_name"];
                                                        });
            }

            // The whole filter_vul table is rewritten even if no row matched. A failure ends the
            // application, so the tuple returned here always reports success.
            var resultupdate = UpdateFilterVul();
            if (!resultupdate.Item1.Equals((int)returnCode.normal))
            {
                errorDialog("E017_L001", resultupdate.Item2 + "\r\nアプリケーションを終了します。");
            }
            return (0, "");
        }

        /// <summary>
        /// アラート全文検索を設定する
        /// </summary>
        /// <param name="filterVul">アラート設定テーブル</param>
        /// <returns>エラー判定とメッセージ</returns>
        public (int, string) setFilterAlert(DataTable filterVul)
        {
            // グループの存在を判定
            if (dtfilter_alert.AsEnumerable().Any(r => r["name"].ToString() == filterVul.Rows[0]["name"].ToString()))
            {
                // Matches on name rather than group_name. As in setFilterVul, only the first input
                // row is read and no row is inserted for an unknown name.
                dtfilter_alert.AsEnumerable().
                                                        Where(r => r["name"].ToString() == filterVul.Rows[0]["name"].ToString()).
                                                        ToList().ForEach(r => {
                                                            r["new_update_new"] = filterVul.Rows[0]["new_update_new"];
                                                            r["new_update_update"] = filterVul.Rows[0]["new_update_update"];
                                                            r["new_update_other"] = filterVul.Rows[0]["new_update_other"];
                                                            r["level_critical"] = filterVul.Rows[0]["level_critical"];
                                                            r["level_low"] = filterVul.Rows[0]["level_low"];
                                                            r["level_info"] = filterVul.Rows[0]["level_info"];
                                                            r["date_last_updated"] = filterVul.Rows[0]["date_last_updated"];
                                                            r["date_last_updated_end"] = filterVul.Rows[0]["date_last_updated_end"];
                                                            r["mail_group_name"] = filterVul.Rows[0]["mail_group_name"];
                                                        });
            }

            // Rewrites the whole filter_alert table from memory; a failure is treated as fatal.
            var resultupdate = UpdateFilterAlert();
            if (!resultupdate.Item1.Equals((int)returnCode.normal))
            {
                errorDialog("E022_L001", resultupdate.Item2 + "\r\nアプリケーションを終了します。");
            }
            return (0, "");
        }


        /// <summary>
        /// アラート製品全文検索を設定する
        /// </summary>
        /// <param name="filterVulProduct">アラート製品設定テーブル</param>
        /// <returns>エラー判定とメッセージ</returns>
        public (int, string) setFilterAlertProduct(DataTable filterVulProduct)
        {
            // グループの存在を判定
            foreach (DataRow row in filterVulProduct.Rows)
            {
                // Upserts by product_name. An existing row changes only filter_enabled, while an
                // unknown name is imported as a whole row.
                if (dtfilter_alert_product.AsEnumerable().Any(r => r["product_name"].ToString() == row["product_name"].ToString()))
                {
                    dtfilter_alert_product.AsEnumerable().
                                                        Where(r => r["product_name"].ToString() == row["product_name"].ToString()).
                                                        ToList().ForEach(r => {
                                                            r["filter_enabled"] = row["filter_enabled"];
                                                        });
                }
                else
                {
                    dtfilter_alert_product.ImportRow(row);
                }
            }

            // The full filter_alert_product table is then replaced from memory; a failure here is
            // fatal.
            var resultupdate = UpdateFilterAlertProduct();
            if (!resultupdate.Item1.Equals((int)returnCode.normal))
            {
                errorDialog("E022_L001", resultupdate.Item2 + "\r\nアプリケーションを終了します。");
            }
            return (0, "");
        }

        /// <summary>
        /// 脆弱性フィルター設定でメールのグループ名だけ変更する
        /// </summary>
        /// <param name="groupName">グループ名</param>
        /// <param name="mailGroupName">メールグループ名</param>
        /// <returns>エラー判定とメッセージ</returns>
        public (int, string) setMailFilterVul(string groupName, string mailGroupName)
        {
            // グループの存在を判定
            if (dtfilter_vul.AsEnumerable().Any(r => r["group_name"].ToString() == groupName))
            {
                // Changes only the notified mail group of the vulnerability filter and leaves its
                // other settings alone. An unknown group does nothing and still reports success.
                dtfilter_vul.AsEnumerable().
                                                        Where(r => r["group_name"].ToString() == groupName).
                                                        ToList().ForEach(r => { r["mail_group_name"] = mailGroupName; });

                string commandText = "UPDATE filter_vul SET mail_group_name = @mail_group_name WHERE group_name = @group_name;";
                ExecuteSQLParameter(commandText, new SQLiteParameter("mail_group_name", mailGroupName), new SQLiteParameter("group_name", groupName));
            }
            return (0, "");
        }

        /// <summary>
        /// アラートフィルター設定でメールのグループ名だけ変更する
        /// </summary>
        /// <param name="groupName">グループ名</param>
        /// <param name="mailGroupName">メールグループ名</param>
        /// <returns>エラー判定とメッセージ</returns>
        public (int, string) setMailFilterAlert(string groupName, string mailGroupName)
        {
            // グループの存在を判定
            if (dtfilter_alert.AsEnumerable().Any(r => r["name"].ToString() == groupName))
            {
                // This is the alert counterpart of setMailFilterVul, keyed by name in
                // filter_alert.
                dtfilter_alert.AsEnumerable().
                                                        Where(r => r["name"].ToString() == groupName).
                                                        ToList().ForEach(r => { r["mail_group_name"] = mailGroupName; });

                string commandText = "UPDATE filter_alert SET mail_group_name = @mail_group_name WHERE name = @name;";
                ExecuteSQLParameter(commandText, new SQLiteParameter("mail_group_name", mailGroupName), new SQLiteParameter("name", groupName));
            }
            return (0, "");
        }

        /// <summary>
        /// プロキシーを設定する
        /// </summary>
        /// <param name="proxy">プロキシー</param>
        /// <returns>返却コードとエラーメッセージ</returns>
        public (int, string) setProxy(DataTable proxy)
        {
            string SQLString = "";
            // Input rows whose name is not already in dtproxy are ignored, and nothing is
            // inserted.
            foreach (DataRow row in proxy.Rows)
            {
                // グループの存在を判定
                if (dtproxy.AsEnumerable().Any(r => r["name"].ToString() == row["name"].ToString()))
                {
                    dtproxy.AsEnumerable().
                        Where(r => r["name"].ToString() == row["name"].ToString()).
                        ToList().ForEach(r => {
                            r["proxy_enabled"] = row["proxy_enabled"];
                            r["address"] = row["address"];
                            r["port"] = row["port"];
                            r["auth_enabled"] = row["auth_enabled"];
                            r["user"] = row["user"];
                            r["password"] = row["password"];
                            // The statement is built and run inside ForEach, once per matching
                            // in-memory row. It has no WHERE clause, so it sets these columns on
                            // every row of the proxy table.
                            SQLString = "UPDATE proxy SET proxy_enabled = @proxy_enabled" +
                                                    ",address = @address" +
                                                    ",port = @port" +
                                                    ",auth_enabled = @auth_enabled" +
                                                    ",user = @user" +
                                                    ",password = @password;";
                            ExecuteSQLParameter(SQLString,
                                                new SQLiteParameter("proxy_enabled", row["proxy_enabled"]),
                                                new SQLiteParameter("address", row["address"]),
                                                new SQLiteParameter("port", row["port"]),
                                                new SQLiteParameter("auth_enabled", row["auth_enabled"]),
                                                new SQLiteParameter("user", row["user"]),
                                                new SQLiteParameter("password", row["password"]));
                        });
                }
            }
            return (0, "");
        }

        /// <summary>
        /// システムファイルのインポートを行う関数
        /// </summary>
        /// <param name="listDT">データテーブルのリスト</param>
        /// <returns></returns>
        public (int, string) systemFileImport(List<DataTable> listDT)
        {
            // ノーマルなアラートリストが存在していたら削除
            // エラーならスルー
            try
            {
                // 脆弱性DB
                FileInfo fi = new FileInfo(".\\Vlist.dat");
                // Deleting these three .dat files makes the next start read vulnerabilities,
                // alerts and the catalog from the database again. Read-only files are set to
                // normal first because FileInfo.Delete refuses read-only files.
                if (File.Exists(".\\Vlist.dat"))
                {
                    if ((fi.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        fi.Attributes = FileAttributes.Normal;
                    }
                    // The empty catch below means a failure on one file skips the remaining
                    // deletions without any report.
                    fi.Delete();
                }

                // アラートDB
                fi = new FileInfo(".\\Alist.dat");
                if (File.Exists(".\\Alist.dat"))
                {
                    if ((fi.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        fi.Attributes = FileAttributes.Normal;
                    }
                    fi.Delete();
                }

                // Plist
                fi = new FileInfo(".\\Plist.dat");
                if (File.Exists(".\\Plist.dat"))
                {
                    if ((fi.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        fi.Attributes = FileAttributes.Normal;
                    }
                    fi.Delete();
                }
            }
            catch
            {
            }

            // 各テーブルをクリア
            dtvul.Clear();
            // Clear keeps each table's columns. The later ImportRow calls into dtfilter_vul and
            // dtfilter_alert rely on this, because ImportRow matches columns by name.
            dtalert.Clear();
            dtvul_group.Clear();
            dtjvn_ipedia_product.Clear();
            dtproduct.Clear();
            dtmail_address.Clear();
            dtmail_group.Clear();
            dtvul_belongs_to_vul_group.Clear();
            dtproduct_belongs_to_vul_group.Clear();
            dtmail_address_belongs_to_mail_group.Clear();
            dtfilter_vul.Clear();
            dtfilter_alert.Clear();
            dtfilter_alert_product.Clear();

            // インポートされたテーブルをコピー
            dtmail_address = listDT[2].Copy();
            // listDT is read by position: 0 groups, 1 products, 2 mail addresses, 3 mail groups, 5
            // vulnerability filters, 6 alert filters, 7 alert product filters, 8 product-group
            // links and 9 mail links.
            dtmail_group = listDT[3].Copy();

            // 全テーブルをクリア
            ExecuteSQL("DELETE FROM retrieved_time;");
            // retrieved_time is reset to a single row named DEFAULT, with its other columns left
            // to the database. The table is then reloaded so memory shows the same row.
            ExecuteSQL("INSERT INTO retrieved_time (name) VALUES('DEFAULT');");
            dtretrieved_time.Clear();
            using (SQLiteConnection cn = new SQLiteConnection(ConnectStringJVNinfo))
            {
                SQLiteDataAdapter daKey = new SQLiteDataAdapter("select * from retrieved_time", cn);
                daKey.Fill(dtretrieved_time);
            }
            // The product links, groups and products are emptied in the database before the
            // retrieve step receives groupList.
            ExecuteSQL("DELETE FROM product_belongs_to_vul_group;");
            ExecuteSQL("DELETE FROM vul_group;");
            ExecuteSQL("DELETE FROM product;");

            // groupList is rebuilt from scratch, so tuples from an earlier import are not passed
            // on again.
            groupList.Clear();
            DataTable dt = new DataTable();
            DataTable dt1 = new DataTable();
            // dt1 is an empty table with dtvul_group's columns, cleared above, and is used as a
            // one-row template for each group.
            dt1 = dtvul_group.Copy();
            List<string> listCPE = new List<string>();

            // rssの脆弱性テーブルを総舐め
            foreach (DataRow row in listDT[0].Rows)
            {
                // dt1 and listCPE are reused for every group, which is why each tuple stores
                // dt1.Copy() and a new list. Each tuple pairs one group row with that group's
                // cpes.
                dt1.Clear();
                listCPE.Clear();

                // 紐付のうち、今行のグループ名と同じなテーブルを作る
                if (listDT[8].AsEnumerable().Any(r => r["group_name"].ToString() == row["group_name"].ToString()))
                {
                    // Takes the links of this row's group from listDT[8]. When there are none, dt
                    // is cleared so the previous group's links are not reused.
                    dt = listDT[8].AsEnumerable().
                                                Where(r => r["group_name"].ToString() == row["group_name"].ToString()).
                                                CopyToDataTable();
                }
                else
                {
                    dt.Clear();
                }
                foreach (DataRow row2 in dt.Rows)
                {
                    // Keeps only cpes that also appear in listDT[1]. Each matching product row
                    // adds one entry, so a cpe listed twice there is added twice.
                    if (listDT[1].AsEnumerable().Any(r => r["cpe"].ToString() == row2["cpe"].ToString()))
                    {
                        listDT[1].AsEnumerable().
                                                        Where(r => r["cpe"].ToString() == row2["cpe"].ToString()).
                                                        ToList().ForEach(r => { listCPE.Add(r["cpe"].ToString()); });
                    }
                }

                // グループ名が同じな情報はrssから取り出して追加
                dt1.ImportRow(row);

                // 書き込み実行
                groupList.Add(Tuple.Create(dt1.Copy(), new List<string>(listCPE)));
            }

            // FormWaiting receives SystemFileImportRetrieve as a delegate and is shown as a modal
            // dialog. The filter and mail steps below therefore run only after it closes, and
            // groupList must be complete before this point.
            using (FormWaiting fw = new FormWaiting(this.SystemFileImportRetrieve, "システムファイルのインポート中です．．．"))
            {
                fw.ShowDialog();
            }



            // 全文検索用の置換テーブルはこっち
            dtfilter_vul.Clear();
            // Empty strings in the date columns become DBNull, so the database receives NULL
            // instead of empty text. The change is made on listDT[5]'s own rows before they are
            // imported.
            foreach (DataRow row in listDT[5].Rows)
            {
                if (row["date_first_published"].ToString() == "")
                {
                    row["date_first_published"] = DBNull.Value;
                }
                if (row["date_last_updated"].ToString() == "")
                {
                    row["date_last_updated"] = DBNull.Value;
                }
                if (row["date_public"].ToString() == "")
                {
                    row["date_public"] = DBNull.Value;
                }
                if (row["date_first_published_end"].ToString() == "")
                {
                    row["date_first_published_end"] = DBNull.Value;
                }
                if (row["date_last_updated_end"].ToString() == "")
                {
                    row["date_last_updated_end"] = DBNull.Value;
                }
                if (row["date_public_end"].ToString() == "")
                {
                    row["date_public_end"] = DBNull.Value;
                }

                dtfilter_vul.ImportRow(row);
            }

            // アラートの置換テーブルはこっち
            foreach (DataRow row in listDT[6].Rows)
            {
                // The alert filter date range gets the same empty-to-DBNull treatment before
                // ImportRow.
                if (row["date_last_updated"].ToString() == "")
                {
                    row["date_last_updated"] = DBNull.Value;
                }
                if (row["date_last_updated_end"].ToString() == "")
                {
                    row["date_last_updated_end"] = DBNull.Value;
                }

                dtfilter_alert.ImportRow(row);
            }

            // 製品のアラートフィルター設定はこっち
            dtfilter_alert_product = listDT[7].Copy();

            // メール紐付グループはこっち
            dtmail_address_belongs_to_mail_group = listDT[9].Copy();


            // 製品のアラートフィルター設定のインポート（DBに書き込み）
            var resultToDBupdate = this.UpdateFilterAlertProduct();
            // Alert product filters are written to the database first and unconditionally, from
            // the copy of listDT[7].
            if (!resultToDBupdate.Item1.Equals((int)returnCode.normal))
            {
                return ((int)returnCode.errorRDB, resultToDBupdate.Item2);
            }

            // 空のグループは終了
            if (dtmail_group.Rows.Count > 0)
            {
                // 通知情報のインポート（DBに書き込み）
                resultToDBupdate = this.UpdateMailGroup();
                // Mail groups, addresses and links are written only when at least one mail group
                // was imported. Each of their tables is replaced as a whole, and the first failure
                // stops the import.
                if (!resultToDBupdate.Item1.Equals((int)returnCode.normal))
                {
                    return ((int)returnCode.errorRDB, resultToDBupdate.Item2);
                }
                // メールアドレスのインポート（DBに書き込み）
                resultToDBupdate = this.UpdateMailAddress();
                if (!resultToDBupdate.Item1.Equals((int)returnCode.normal))
                {
                    return ((int)returnCode.errorRDB, resultToDBupdate.Item2);
                }
                // メール紐付きグループのインポート（DBに書き込み）
                resultToDBupdate = this.UpdateMailBelong();
                if (!resultToDBupdate.Item1.Equals((int)returnCode.normal))
                {
                    return ((int)returnCode.errorRDB, resultToDBupdate.Item2);
                }
            }

            // アラートの全文検索フィルター設定はこっち（DBに書き込み）
            resultToDBupdate = this.UpdateFilterAlert();
            // Alert filters are written unconditionally from the rows imported above.
            if (!resultToDBupdate.Item1.Equals((int)returnCode.normal))
            {
                return ((int)returnCode.errorRDB, resultToDBupdate.Item2);
            }

            // 空のグループは終了
            if (dtvul_group.Rows.Count > 0)
            {
                // 脆弱性の全文検索フィルター設定はこっち（DBに書き込み）
                resultToDBupdate = this.UpdateFilterVul();
                // Vulnerability filters are written only when dtvul_group has rows at this point.
                if (!resultToDBupdate.Item1.Equals((int)returnCode.normal))
                {
                    return ((int)returnCode.errorRDB, resultToDBupdate.Item2);
                }
            }
            return (0, "");
        }

        /// <summary>
        /// エラーダイアログの表示を行い復帰不能エラーならアプリケーションを終了するメソッド
        /// </summary>
        /// <param name="code">エラーコード</param>
        /// <param name="msg">エラーメッセージ</param>
        private void errorDialog(string code, string msg)
        {
            // Shows the message with the code as caption, for example E001_L001, then asks the
            // main form to exit. Callers use it for failures they treat as fatal.
            MessageBox.Show(msg, code, MessageBoxButtons.OK);
            this.mainForm.applicationExit();
        }

        /// <summary>
        /// 脆弱性グループテーブルからDB書き込みを行うメソッド
        /// </summary>
        /// <returns></returns>
        private (int, string) UpdateVulGroup()
        {
            // The table is cleared in its own committed transaction before the insert transaction
            // starts, so a rollback below does not bring the deleted rows back.
            ExecuteSQL("DELETE FROM vul_group;");

            using (SQLiteConnection cn = new SQLiteConnection(ConnectStringJVNinfo))
            {
                cn.Open();
                SQLiteTransaction tran = cn.BeginTransaction();
                try
                {
                    using (SQLiteCommand cmd = cn.CreateCommand())
                    {
                        // 指定された行数で一度にインサートするSQLを作成する
                        string commandText = "INSERT INTO vul_group (group_name, start_datetime, uuid, new) VALUES ";
                        // Writes every row of dtvul_group in a single INSERT with four numbered
                        // placeholders per row, for example (@group_name1, @start_datetime1,
                        // @uuid1, @new1).
                        int i = 0;
                        foreach (DataRow dr in dtvul_group.Rows)
                        {
                            i++;
                            commandText = commandText + "(@group_name" + i + ", @start_datetime" + i + ", @uuid" + i + ", @new" + i + "),";
                        }
                        // Removes the comma that follows the last row's tuple.
                        commandText = commandText.Remove(commandText.Length - 1);
                        cmd.CommandText = commandText;

                        // 一度にインサートする行数分のパラメータを設定する
                        string strParm = "";
                        i = 0;
                        // The second pass binds values in the same row order, so @group_name2 gets
                        // the second row's group_name.
                        foreach (DataRow dr in dtvul_group.Rows)
                        {
                            i++;
                            strParm = "group_name" + i;
                            cmd.Parameters.Add(new SQLiteParameter(strParm, dr["group_name"]));
                            strParm = "start_datetime" + i;
                            cmd.Parameters.Add(new SQLiteParameter(strParm, dr["start_datetime"]));
                            strParm = "uuid" + i;
                            cmd.Parameters.Add(new SQLiteParameter(strParm, dr["uuid"]));
                            strParm = "new" + i;
                            cmd.Parameters.Add(new SQLiteParameter(strParm, dr["new"]));
                        }
                        cmd.ExecuteNonQuery();
                    }
                    tran.Commit();
                }
                catch (Exception ex)
                {
                    tran.Rollback();
                    return ((int)returnCode.errorRDB, ex.Message);
                }
            }
            return (0, "");
        }


        /// <summary>
        /// 製品テーブルからDB書き込みを行うメソッド
        /// </summary>
        /// <returns></returns>
        private (int, string) UpdateProduct()
        {
            // Replaces the product table with dtproduct's rows, using the same delete-then-insert
            // pattern as UpdateVulGroup. setProductListDB calls it after changing names or
            // registration marks.
            ExecuteSQL("DELETE FROM product;");

            using (SQLiteConnection cn = new SQLiteConnection(ConnectStringJVNinfo))
            {
                cn.Open();
                SQLiteTransaction tran = cn.BeginTransaction();
                try
                {
                    using (SQLiteCommand cmd = cn.CreateCommand())
                    {
                        // 指定された行数で一度にインサートするSQLを作成する
                        string commandText = "INSERT INTO product (cpe, vendor_name, product_name, jvn_ipedia_registered) VALUES ";
                        int i = 0;
                        foreach (DataRow dr in dtproduct.Rows)
                        {
                            i++;
                            // Four placeholders per product row, in the column order cpe,
                            // vendor_name, product_name, jvn_ipedia_registered.
                            commandText = commandText + "(@cpe" + i + ", @vendor_name" + i + ", @product_name" + i + ", @jvn_ipedia_registered" + i + "),";
                        }
                        commandText = commandText.Remove(commandText.Length - 1);
                        cmd.CommandText = commandText;

                        // 一度にインサートする行数分のパラメータを設定する
                        string strParm = "";
                        i = 0;
                        foreach (DataRow dr in dtproduct.Rows)
                        {
                            i++;
                            strParm = "cpe" + i;
                            cmd.Parameters.Add(new SQLiteParameter(strParm, dr["cpe"]));
                            strParm = "vendor_name" + i;
                            cmd.Parameters.Add(new SQLiteParameter(strParm, dr["vendor_name"]));
                            strParm = "product_name" + i;
                            cmd.Parameters.Add(new SQLiteParameter(strParm, dr["product_name"]));
                            strParm = "jvn_ipedia_registered" + i;
                            cmd.Parameters.Add(new SQLiteParameter(strParm, dr["jvn_ipedia_registered"]));
                        }
                        cmd.ExecuteNonQuery();
                    }
                    tran.Commit();
                }
                catch (Exception ex)
                {
                    tran.Rollback();
                    return ((int)returnCode.errorRDB, ex.Message);
                }
            }
            return (0, "");
        }

        /// <summary>
        /// メールグループテーブルからDB書き込みを行うメソッド
        /// </summary>
        /// <returns></returns>
        private (int, string) UpdateMailGroup()
        {
            // Replaces the mail_group table with dtmail_group's rows, one placeholder per row.
            ExecuteSQL("DELETE FROM mail_group;");

            using (SQLiteConnection cn = new SQLiteConnection(ConnectStringJVNinfo))
            {
                cn.Open();
                SQLiteTransaction tran = cn.BeginTransaction();
                try
                {
                    using (SQLiteCommand cmd = cn.CreateCommand())
                    {
                        // 指定された行数で一度にインサートするSQLを作成する
                        string commandText = "INSERT INTO mail_group (mail_group_name) VALUES ";
                        int i = 0;
                        foreach (DataRow dr in dtmail_group.Rows)
                        {
                            i++;
                            commandText = commandText + "(@mail_group_name" + i + "),";
                        }
                        commandText = commandText.Remove(commandText.Length - 1);
                        cmd.CommandText = commandText;

                        // 一度にインサートする行数分のパラメータを設定する
                        string strParm = "";
                        i = 0;
                        foreach (DataRow dr in dtmail_group.Rows)
                        {
                            i++;
                            strParm = "mail_group_name" + i;
                            cmd.Parameters.Add(new SQLiteParameter(strParm, dr["mail_group_name"]));
                        }
                        cmd.ExecuteNonQuery();
                    }
                    tran.Commit();
                }
                catch (Exception ex)
                {
                    tran.Rollback();
                    return ((int)returnCode.errorRDB, ex.Message);
                }
            }
            return (0, "");
        }

        /// <summary>
        /// メールアドレステーブルからDB書き込みを行うメソッド
        /// </summary>
        /// <returns></returns>
        private (int, string) UpdateMailAddress()
        {
            // Replaces the mail_address table with dtmail_address's rows, in the same way as
            // UpdateMailGroup.
            ExecuteSQL("DELETE FROM mail_address;");

            using (SQLiteConnection cn = new SQLiteConnection(ConnectStringJVNinfo))
            {
                cn.Open();
                SQLiteTransaction tran = cn.BeginTransaction();
                try
                {
                    using (SQLiteCommand cmd = cn.CreateCommand())
                    {
                        // 指定された行数で一度にインサートするSQLを作成する
                        string commandText = "INSERT INTO mail_address (mail_address) VALUES ";
                        int i = 0;
                        foreach (DataRow dr in dtmail_address.Rows)
                        {
                            i++;
                            commandText = commandText + "(@mail_address" + i + "),";
                        }
                        commandText = commandText.Remove(commandText.Length - 1);
                        cmd.CommandText = commandText;

                        // 一度にインサートする行数分のパラメータを設定する
                        string strParm = "";
                        i = 0;
                        foreach (DataRow dr in dtmail_address.Rows)
                        {
                            i++;
                            strParm = "mail_address" + i;
                            cmd.Parameters.Add(new SQLiteParameter(strParm, dr["mail_address"]));
                        }
                        cmd.ExecuteNonQuery();
                    }
                    tran.Commit();
                }
                catch (Exception ex)
                {
                    tran.Rollback();
                    return ((int)returnCode.errorRDB, ex.Message);
                }
            }
            return (0, "");
        }


        /// <summary>
        /// 脆弱性全文検索テーブルからDB書き込みを行うメソッド
        /// </summary>
        private (int, string) UpdateFilterVul()
        {
            // Replaces filter_vul with dtfilter_vul's rows, binding twenty columns per row. Dates
            // set to DBNull by systemFileImport are written as NULL.
            ExecuteSQL("DELETE FROM filter_vul;");

            using (SQLiteConnection cn = new SQLiteConnection(ConnectStringJVNinfo))
            {
                cn.Open();
                SQLiteTransaction tran = cn.BeginTransaction();
                try
                {
                    using (SQLiteCommand cmd = cn.CreateCommand())
                    {
                        // 指定された行数で一度にインサートするSQLを作成する
                        string commandText = "INSERT INTO filter_vul (group_name, title, description, affected, " +
                                                                                                "date_first_published, date_last_updated, date_public, " +
                                                                                                "date_first_published_end, date_last_updated_end, date_public_end, " +
                                                                                                "new_update_new, new_update_update, new_update_other, " +
                                                                                                "cvssv3_baseseverity_critical, cvssv3_baseseverity_high, " +
                                                                                                "cvssv3_baseseverity_medium, cvssv3_baseseverity_low, " +
                                                                                                "cvssv3_baseseverity_none, cvssv3_baseseverity_yet, mail_group_name) VALUES ";
                        int i = 0;
                        foreach (DataRow dr in dtfilter_vul.Rows)
                        {
                            i++;
                            // Row 2 contributes @group_name2 through @mail_group_name2, in the
                            // same order as the column list above.
                            commandText = commandText + "(@group_name" + i + ", @title" + i + ", @description" + i + ", @affected" + i + ", " +
                                                                                                "@date_first_published" + i + ", @date_last_updated" + i + ", @date_public" + i + ", " +
                                                                                                "@date_first_published_end" + i + ", @date_last_updated_end" + i + ", @date_public_end" + i + ", " +
                                                                                                "@new_update_new" + i + ", @new_update_update" + i + ", @new_update_other" + i + ", " +
                                                                                                "@cvssv3_baseseverity_critical" + i + ", @cvssv3_baseseverity_high" + i + ", " +
                                                                                                "@cvssv3_baseseverity_medium" + i + ", @cvssv3_baseseverity_low" + i + ", " +
                                                                                                "@cvssv3_baseseverity_none" + i + ", @cvssv3_baseseverity_yet" + i + ", @mail_group_name" + i + "),";
                        }
                        commandText = commandText.Remove(commandText.Length - 1);
                        cmd.CommandText = commandText;

                        // 一度にインサートする行数分のパラメータを設定する
                        string strParm = "";
                        i = 0;
                        foreach (DataRow dr in dtfilter_vul.Rows)
                        {
                            i++;
                            strParm = "group_name" + i;
                            cmd.Parameters.Add(new SQLiteParameter(strParm, dr["group_name"]));
                            strParm = "title" + i;
                            cmd.Parameters.Add(new SQLiteParameter(strParm, dr["title"]));
                            strParm = "description" + i;
                            cmd.Parameters.Add(new SQLiteParameter(strParm, dr["description"]));
                            strParm = "affected" + i;
                            cmd.Parameters.Add(new SQLiteParameter(strParm, dr["affected"]));
                            strParm = "date_first_published" + i;
                            cmd.Parameters.Add(new SQLiteParameter(strParm, dr["date_first_published"]));
                            strParm = "date_last_updated" + i;
                            cmd.Parameters.Add(new SQLiteParameter(strParm, dr["date_last_updated"]));
                            strParm = "date_public" + i;
                            cmd.Parameters.Add(new SQLiteParameter(strParm, dr["date_public"]));
                            strParm = "date_first_published_end" + i;
                            cmd.Parameters.Add(new SQLiteParameter(strParm, dr["date_first_published_end"]));
                            strParm = "date_last_updated_end" + i;
                            cmd.Parameters.Add(new SQLiteParameter(strParm, dr["date_last_updated_end"]));
                            strParm = "date_public_end" + i;
                            cmd.Parameters.Add(new SQLiteParameter(strParm, dr["date_public_end"]));
                            strParm = "new_update_new" + i;
                            cmd.Parameters.Add(new SQLiteParameter(strParm, dr["new_update_new"]));
                            strParm = "new_update_update" + i;
                            cmd.Parameters.Add(new SQLiteParameter(strParm, dr["new_update_update"]));
                            strParm = "new_update_other" + i;
                            cmd.Parameters.Add(new SQLiteParameter(strParm, dr["new_update_other"]));
                            strParm = "cvssv3_baseseverity_critical" + i;
                            cmd.Parameters.Add(new SQLiteParameter(strParm, dr["cvssv3_baseseverity_critical"]));
                            strParm = "cvssv3_baseseverity_high" + i;
                            cmd.Parameters.Add(new SQLiteParameter(strParm, dr["cvssv3_baseseverity_high"]));
                            strParm = "cvssv3_baseseverity_medium" + i;
                            cmd.Parameters.Add(new SQLiteParameter(strParm, dr["cvssv3_baseseverity_medium"]));
                            strParm = "cvssv3_baseseverity_low" + i;
                            cmd.Parameters.Add(new SQLiteParameter(strParm, dr["cvssv3_baseseverity_low"]));
                            strParm = "cvssv3_baseseverity_none" + i;
                            cmd.Parameters.Add(new SQLiteParameter(strParm, dr["cvssv3_baseseverity_none"]));
                            strParm = "cvssv3_baseseverity_yet" + i;
                            cmd.Parameters.Add(new SQLiteParameter(strParm, dr["cvssv3_baseseverity_yet"]));
                            strParm = "mail_group_name" + i;
                            cmd.Parameters.Add(new SQLiteParameter(strParm, dr["mail_group_name"]));
                        }
                        cmd.ExecuteNonQuery();
                    }
                    tran.Commit();
                }
                catch (Exception ex)
                {
                    tran.Rollback();
                    return ((int)returnCode.errorRDB, ex.Message);
                }
            }
            return (0, "");
        }

        /// <summary>
        /// アラート全文検索テーブルからDB書き込みを行うメソッド
        /// </summary>
        private (int, string) UpdateFilterAlert()
        {
            // Replaces filter_alert with dtfilter_alert's rows, binding ten columns per row.
            ExecuteSQL("DELETE FROM filter_alert;");

            using (SQLiteConnection cn = new SQLiteConnection(ConnectStringJVNinfo))
            {
                cn.Open();
                SQLiteTransaction tran = cn.BeginTransaction();
                try
                {
                    using (SQLiteCommand cmd = cn.CreateCommand())
                    {
                        // 指定された行数で一度にインサートするSQLを作成する
                        string commandText = "INSERT INTO filter_alert (name, new_update_new, new_update_update, new_update_other, " +
                                                                                                "level_critical, level_low, level_info, " +
                                                                                                "date_last_updated, date_last_updated_end, " +
                                                                                                "mail_group_name) VALUES ";
                        int i = 0;
                        foreach (DataRow dr in dtfilter_alert.Rows)
                        {
                            i++;
                            commandText = commandText +
                                                                                                "(@name" + i + ", @new_update_new" + i + ", @new_update_update" + i + ", @new_update_other" + i + ", " +
                                                                                                "@level_critical" + i + ", @level_low" + i + ", @level_info" + i + ", " +
                                                                                                "@date_last_updated" + i + ", @date_last_updated_end" + i + ", " +
                                                                                                "@mail_group_name" + i + "),";
                        }
                        commandText = commandText.Remove(commandText.Length - 1);
                        cmd.CommandText = commandText;

                        // 一度にインサートする行数分のパラメータを設定する
                        string strParm = "";
                        i = 0;
                        foreach (DataRow dr in dtfilter_alert.Rows)
                        {
                            i++;
                            strParm = "name" + i;
                            cmd.Parameters.Add(new SQLiteParameter(strParm, dr["name"]));
                            strParm = "new_update_new" + i;
                            cmd.Parameters.Add(new SQLiteParameter(strParm, dr["new_update_new"]));
                            strParm = "new_update_update" + i;
                            cmd.Parameters.Add(new SQLiteParameter(strParm, dr["new_update_update"]));
                            strParm = "new_update_other" + i;
                            cmd.Parameters.Add(new SQLiteParameter(strParm, dr["new_update_other"]));
                            strParm = "level_critical" + i;
                            cmd.Parameters.Add(new SQLiteParameter(strParm, dr["level_critical"]));
                            strParm = "level_low" + i;
                            cmd.Parameters.Add(new SQLiteParameter(strParm, dr["level_low"]));
                            strParm = "level_info" + i;
                            cmd.Parameters.Add(new SQLiteParameter(strParm, dr["level_info"]));
                            strParm = "date_last_updated" + i;
                            cmd.Parameters.Add(new SQLiteParameter(strParm, dr["date_last_updated"]));
                            strParm = "date_last_updated_end" + i;
                            cmd.Parameters.Add(new SQLiteParameter(strParm, dr["date_last_updated_end"]));
                            strParm = "mail_group_name" + i;
                            cmd.Parameters.Add(new SQLiteParameter(strParm, dr["mail_group_name"]));
                        }
                        cmd.ExecuteNonQuery();
                    }
                    tran.Commit();
                }
                catch (Exception ex)
                {
                    tran.Rollback();
                    return ((int)returnCode.errorRDB, ex.Message);
                }
            }
            return (0, "");
        }

        /// <summary>
        /// アラート製品全文検索テーブルからDB書き込みを行うメソッド
        /// </summary>
        private (int, string) UpdateFilterAlertProduct()
        {
            // Replaces filter_alert_product with its in-memory rows, binding three columns per
            // row: cpe, product_name and filter_enabled.
            ExecuteSQL("DELETE FROM filter_alert_product;");

            using (SQLiteConnection cn = new SQLiteConnection(ConnectStringJVNinfo))
            {
                cn.Open();
                SQLiteTransaction tran = cn.BeginTransaction();
                try
                {
                    using (SQLiteCommand cmd = cn.CreateCommand())
                    {
                        // 指定された行数で一度にインサートするSQLを作成する
                        string commandText = "INSERT INTO filter_alert_product (cpe, product_name, filter_enabled) VALUES ";
                        int i = 0;
                        foreach (DataRow dr in dtfilter_alert_product.Rows)
                        {
                            i++;
                            commandText = commandText +
                                                                                                "(@cpe" + i + ", @product_name" + i + ", @filter_enabled" + i + "),";
                        }
                        commandText = commandText.Remove(commandText.Length - 1);
                        cmd.CommandText = commandText;

                        // 一度にインサートする行数分のパラメータを設定する
                        string strParm = "";
                        i = 0;
                        foreach (DataRow dr in dtfilter_alert_product.Rows)
                        {
                            i++;
                            strParm = "cpe" + i;
                            cmd.Parameters.Add(new SQLiteParameter(strParm, dr["cpe"]));
                            strParm = "product_name" + i;
                            cmd.Parameters.Add(new SQLiteParameter(strParm, dr["product_name"]));
                            strParm = "filter_enabled" + i;
                            cmd.Parameters.Add(new SQLiteParameter(strParm, dr["filter_enabled"]));
                        }
                        cmd.ExecuteNonQuery();
                    }
                    tran.Commit();
                }
                catch (Exception ex)
                {
                    tran.Rollback();
                    return ((int)returnCode.errorRDB, ex.Message);
                }
            }
            return (0, "");
        }


        /// <summary>
        /// 製品紐付グループテーブルからDB書き込みを行うメソッド
        /// </summary>
        /// <returns></returns>
        private (int, string) UpdateProductBelong()
        {
            // Replaces the product link table with dtproduct_belongs_to_vul_group's rows, binding
            // cpe and group_name for each row.
            ExecuteSQL("DELETE FROM product_belongs_to_vul_group;");

            using (SQLiteConnection cn = new SQLiteConnection(ConnectStringJVNinfo))
            {
                cn.Open();
                SQLiteTransaction tran = cn.BeginTransaction();
                try
                {
                    using (SQLiteCommand cmd = cn.CreateCommand())
                    {
                        // 指定された行数で一度にインサートするSQLを作成する
                        string commandText = "INSERT INTO product_belongs_to_vul_group (cpe, group_name) VALUES ";
                        int i = 0;
                        foreach (DataRow dr in dtproduct_belongs_to_vul_group.Rows)
                        {
                            i++;
                            commandText = commandText + "(@cpe" + i + ", @group_name" + i + "),";
                        }
                        commandText = commandText.Remove(commandText.Length - 1);
                        cmd.CommandText = commandText;

                        // 一度にインサートする行数分のパラメータを設定する
                        string strParm = "";
                        i = 0;
                        foreach (DataRow dr in dtproduct_belongs_to_vul_group.Rows)
                        {
                            i++;
                            strParm = "cpe" + i;
                            cmd.Parameters.Add(new SQLiteParameter(strParm, dr["cpe"]));
                            strParm = "group_name" + i;
                            cmd.Parameters.Add(new SQLiteParameter(strParm, dr["group_name"]));
                        }
                        cmd.ExecuteNonQuery();
                    }
                    tran.Commit();
                }
                catch (Exception ex)
                {
                    tran.Rollback();
                    return ((int)returnCode.errorRDB, ex.Message);
                }
            }
            return (0, "");
        }

        /// <summary>
        /// メール紐付グループテーブルからDB書き込みを行うメソッド
        /// </summary>
        /// <returns></returns>
        private (int, string) UpdateMailBelong()
        {
            // Replaces the mail link table with dtmail_address_belongs_to_mail_group's rows.
            // systemFileImport calls it after the groups and addresses have been written.
            ExecuteSQL("DELETE FROM mail_address_belongs_to_mail_group;");

            using (SQLiteConnection cn = new SQLiteConnection(ConnectStringJVNinfo))
            {
                cn.Open();
                SQLiteTransaction tran = cn.BeginTransaction();
                try
                {
                    using (SQLiteCommand cmd = cn.CreateCommand())
                    {
                        // 指定された行数で一度にインサートするSQLを作成する
                        string commandText = "INSERT INTO mail_address_belongs_to_mail_group (mail_address, mail_group_name) VALUES ";
                        int i = 0;
                        foreach (DataRow dr in dtmail_address_belongs_to_mail_group.Rows)
                        {
                            i++;
                            commandText = commandText + "(@mail_address" + i + ", @mail_group_name" + i + "),";
                        }
                        commandText = commandText.Remove(commandText.Length - 1);
                        cmd.CommandText = commandText;

                        // 一度にインサートする行数分のパラメータを設定する
                        string strParm = "";
                        i = 0;
                        foreach (DataRow dr in dtmail_address_belongs_to_mail_group.Rows)
                        {
                            i++;
                            strParm = "mail_address" + i;
                            cmd.Parameters.Add(new SQLiteParameter(strParm, dr["mail_address"]));
                            strParm = "mail_group_name" + i;
                            cmd.Parameters.Add(new SQLiteParameter(strParm, dr["mail_group_name"]));
                        }
                        cmd.ExecuteNonQuery();
                    }
                    tran.Commit();
                }
                catch (Exception ex)
                {
                    tran.Rollback();
                    return ((int)returnCode.errorRDB, ex.Message);
                }
            }
            return (0, "");
        }

        /// <summary>
        /// データテーブルをCSVとして保存するメソッド
        /// </summary>
        /// <param name="dt">CSVにしたいデータテーブル</param>
        /// <param name="fileName">保存ファイル名</param>
        /// <param name="hasHeader">ヘッダ出力の有無</param>
        /// <param name="separator">区切り文字</param>
        /// <param name="quote">引用符</param>
        /// <param name="replace">引用符が含まれていた場合の置き換え</param>
        private void SaveToCSV(DataTable dt, string fileName, bool hasHeader, string separator, string quote, String replace)
        {
            //行数
            int rowCount = dt.Rows.Count;
            //列数
            int colCount = dt.Columns.Count;

            // Holds each field's escaped text. The writer opened next overwrites the file instead
            // of appending to it.
            string elem;

            //ストリーム
            StreamWriter writer = new StreamWriter(fileName, false, Encoding.GetEncoding("utf-8"));

            if (hasHeader)
            {
                //列の名称行
                for (int i = 0; i < colCount; i++)
                {
                    if (quote != "")
                    {
                        // Header names are escaped the same way as values, so a quote inside a
                        // column name is doubled.
                        elem = dt.Columns[i].ColumnName.Replace(quote, replace);
                    }
                    else
                    {
                        elem = dt.Columns[i].ColumnName;
                    }

                    // Fields are joined with the separator, and a line break follows only the last
                    // column of each line.
                    if (i != colCount - 1)
                    {
                        writer.Write(quote + elem + quote + separator);
                    }
                    else
                    {
                        writer.WriteLine(quote + elem + quote);
                    }
                }
            }

            //本体
            for (int i = 0; i < rowCount; i++)
            {
                for (int j = 0; j < colCount; j++)
                {
                    if (quote != "")
                    {
                        // Each value goes through ToString, so DBNull becomes an empty field. With
                        // quote set to a double quote and replace set to two double quotes, a
                        // value a"b is written as "a""b".
                        elem = dt.Rows[i][j].ToString().Replace(quote, replace);
                    }
                    else
                    {
                        elem = dt.Rows[i][j].ToString();
                    }
    
                    if (j != colCount - 1)
                    {
                        writer.Write(quote + elem + quote + separator);
                    }
                    else
                    {
                        writer.WriteLine(quote + elem + quote);
                    }
                }
            }
            // The file is complete only after Close flushes the writer.
            writer.Close();
        }

        /// <summary>
        /// CSVをデータテーブルとして読み込むメソッド
        /// </summary>
        /// <param name="dt">データを格納するデータテーブル</param>
        /// <param name="hasHeader">先頭行をヘッダとして使うかどうか</param>
        /// <param name="fileName">ファイルパス</param>
        /// <param name="separator">区切り文字</param>
        /// <param name="quote">引用符の有無</param>
        /// <param name="ed">文字コード</param>
        private void ReadCSV(System.Data.DataTable dt, bool hasHeader, string fileName, string separator, bool quote, Encoding ed)
        {
            // TextFieldParser splits each line on the separator. With quote true it honours quoted
            // fields and doubled quotes, which reverses SaveToCSV's escaping.
            TextFieldParser parser = new Microsoft.VisualBasic.FileIO.TextFieldParser(fileName, ed);

            parser.TextFieldType = FieldType.Delimited;
            parser.SetDelimiters(separator);
            parser.HasFieldsEnclosedInQuotes = quote;

            if (!parser.EndOfData)
            {
                // The first line fixes the column count. With hasHeader its fields name the
                // columns; otherwise unnamed columns are added and the line is also stored as a
                // data row.
                string[] header_fields = parser.ReadFields();
                int fieldCount = header_fields.Length;

                if (hasHeader)
                {
                    for (int i = 0; i < fieldCount; i++)
                    {
                        // Adding a column whose name the table already has throws. dt must
                        // therefore arrive without these columns, which the constructor's
                        // file-or-database choice ensures.
                        dt.Columns.Add(new DataColumn(header_fields[i]));
                    }
                }
                else
                {
                    for (int i = 0; i < fieldCount; i++)
                    {
                        dt.Columns.Add(new DataColumn());
                    }

                    DataRow dr = dt.NewRow();

                    for (int i = 0; i < fieldCount; i++)
                    {
                        dr[i] = header_fields[i];
                    }
                    dt.Rows.Add(dr);
                }

                // Each later line fills the columns by position. Fields beyond the column count
                // are ignored, and a line with fewer fields than columns throws.
                while (!parser.EndOfData)
                {
                    header_fields = parser.ReadFields();

                    DataRow dr = dt.NewRow();

                    for (int i = 0; i < dt.Columns.Count; i++)
                    {
                        // Every value is stored as the parsed string, so numbers and dates keep
                        // their text form from the file.
                        dr[i] = header_fields[i];
                    }
                    dt.Rows.Add(dr);
                }
            }
            // Releases the file after the last line has been read.
            parser.Close();
        }
    }
}
