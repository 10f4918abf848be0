/*
 * Checks the vulnerability list tab, the alert list, their filter rows and mail groups, full
 * collection, the SQL debug screen and exit. All checks except exit run on a form built by
 * WithGroup, which stores one group through FormRetrieve rather than the group screens and then
 * refreshes with updateInit. Filtered rewrites that group's filter row, writes it back, reapplies
 * it with getVulFilterDB and reads the tab's vulnerability ids sorted. Rows sorts what it reads,
 * so checks don't depend on grid order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace mjcheck4.Tests
{
    public class ListTests
    {
        /// <summary>
        /// The program with one group (Sample Mail and Test OS, collected from 2023-06-01) saved
        /// as FormAddVulMain saves it, and the screens refreshed as after a save.
        /// </summary>
        private static MainForm WithGroup()
        {
            // Fills the product list first so that the group's CPEs can be matched when it is
            // stored.
            MainForm form = TestEnv.NewMainForm();
            form.getFormRetrieve().RetrieveProduct();
            // Clone copies the schema without rows, so the new row's values must follow the column
            // order: name, start date, a fresh GUID and 1, the value the debug test reads back
            // from "new".
            DataTable group = form.getClassData().getTable("vul_group").table.Clone();
            group.Rows.Add("g", new DateTime(2023, 6, 1), Guid.NewGuid().ToString(), 1);
            form.getFormRetrieve().GroupStoreRetrieve(group, new List<string> { "cpe:/a:sample:mail", "cpe:/o:testsys:test_os" });
            form.updateInit();
            return form;
        }

        /// <summary>
        /// Assumes the first tab page's first control is a UControlList; any other layout throws
        /// InvalidCastException.
        /// </summary>
        private static UControlList Tab(MainForm form) => (UControlList)form.getFormList().ViewTabControl.TabPages[0].Controls[0];

        /// <summary>
        /// Column 1 holds the vulnerability id by default; sorting with the default string comparer
        /// makes the expected lists order-free.
        /// </summary>
        private static List<string> Rows(DataGridView grid, int column = 1) =>
            grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[column].Value.ToString()).OrderBy(i => i).ToList();

        private static List<string> Filtered(MainForm form, string[] columns, params string[] values)
        {
            // Rows[0] must already exist in the group's filter table.
            DataTable filter = form.getClassData().getFilterVul("g").Item3;
            // Every column except group_name is cleared so that values set by an earlier call in
            // the same test don't narrow this one.
            foreach (DataColumn column in filter.Columns.Cast<DataColumn>().Where(c => c.ColumnName != "group_name"))
            {
                filter.Rows[0][column] = DBNull.Value;
            }
            // Columns and values are paired by index; fewer values than columns throws
            // IndexOutOfRangeException.
            for (int i = 0; i < columns.Length; i++)
            {
                filter.Rows[0][columns[i]] = values[i];
            }
            form.getClassData().setFilterVul("g", filter);
            // The filter only takes effect once getVulFilterDB rebuilds the tab from the stored
            // row.
            form.getVulFilterDB();
            return Rows(Tab(form).dataGridViewList);
        }

        [Fact]
        public void AGroupsTabListsItsEntriesWithTheirStateAndOpensFromTheMainGrid() => TestEnv.Ui(() =>
        {
            using (MainForm form = WithGroup())
            {
                form.Show();
                Assert.Equal(new[] { "JVNDB-2023-003456", "JVNDB-2024-000123", "JVNDB-2024-004567", "JVNDB-2026-001010", "JVNDB-2026-005151" },
                    Rows(Tab(form).dataGridViewList));
                // Only this entry shows that state in column 0, and it is the one the
                // new_update_new "0" filter later keeps.
                Assert.Equal("更新", Tab(form).dataGridViewList.Rows.Cast<DataGridViewRow>().First(r => r.Cells[1].Value.ToString() == "JVNDB-2023-003456").Cells[0].Value);
                DataGridViewRow main = TestEnv.Field<DataGridView>(form, "dataGridViewVulCh").Rows[0];
                // Cells 1 to 3 of the group's main-grid row are counts, and the first two add to
                // the third (4 + 1 = 5), the five entries the tab lists.
                Assert.Equal(new object[] { "g", "4件", "1件", "5件" }, new[] { main.Cells[0].Value, main.Cells[1].Value, main.Cells[2].Value, main.Cells[3].Value });

                // The non-public click handler is invoked directly with a null sender on column 4,
                // row 0, which opens the list screen on group "g".
                TestEnv.Call(form, "dataGridViewVulCh_CellContentClick", null, new DataGridViewCellEventArgs(4, 0));
                Assert.True(form.getFormList().Visible);
                Assert.Equal("g", form.getFormList().selectgname);
            }
        });

        [Fact]
        public void TheGroupsFilterRowNarrowsTheList() => TestEnv.Ui(() =>
        {
            using (MainForm form = WithGroup())
            {
                // With nothing set, only group_name remains and all five entries are listed.
                Assert.Equal(5, Filtered(form, new string[0]).Count);
                Assert.Equal(new[] { "JVNDB-2026-001010" }, Filtered(form, new[] { "title" }, "sql"));
                Assert.Equal(new[] { "JVNDB-2024-000123", "JVNDB-2024-004567" },
                    Filtered(form, new[] { "date_first_published", "date_first_published_end" }, "2024-01-01", "2024-12-31"));
                Assert.Equal(new[] { "JVNDB-2023-003456" }, Filtered(form, new[] { "new_update_new" }, "0"));
                Assert.Equal(new[] { "JVNDB-2024-004567", "JVNDB-2026-005151" },
                    Filtered(form, new[] { "cvssv3_baseseverity_critical", "cvssv3_baseseverity_high" }, "0", "0"));
            }
        });

        [Fact]
        public void TheAlertListIsNarrowedByItsFilters() => TestEnv.Ui(() =>
        {
            using (MainForm form = WithGroup())
            {
                FormListAlarm alarm = form.getFormListAlarm();
                Assert.Equal(new[] { "JVNDB-ALERT-2025-0001", "JVNDB-ALERT-2026-0002", "JVNDB-ALERT-2026-0003" }, Rows(alarm.dataGridViewAlert));
                Assert.Equal(new[] { "新規", "新規", "新規" }, Rows(alarm.dataGridViewAlert, 0));

                // Copy keeps the rows, unlike Clone, so Rows[0] exists and can be edited.
                DataTable filter = form.getClassData().getTable("filter_alert").table.Copy();
                filter.Rows[0]["level_info"] = "0";
                filter.Rows[0]["date_last_updated"] = "2026-01-01";
                form.getClassData().setFilterAlert(filter);
                // Two filter values together leave one of the three alerts.
                alarm.filterDBGet();
                Assert.Equal(new[] { "JVNDB-ALERT-2026-0002" }, Rows(alarm.dataGridViewAlert));

                // level_info is cleared but date_last_updated stays, so the product filter below
                // works together with the date.
                filter.Rows[0]["level_info"] = DBNull.Value;
                form.getClassData().setFilterAlert(filter);
                // Rows follow the column order: CPE, product name and a "1" or "0" flag, one row
                // per product.
                DataTable products = form.getClassData().getTable("filter_alert_product").table.Clone();
                products.Rows.Add("cpe:/o:testsys:test_os", "Test OS", "1");
                products.Rows.Add("cpe:/a:sample:mail", "Sample Mail", "0");
                form.getClassData().setFilterAlertProduct(products);
                alarm.filterDBGet();
                // filterDBGet and then filterProductDBGet are both needed for the product rows to
                // narrow the list to one alert.
                alarm.filterProductDBGet();
                Assert.Equal(new[] { "JVNDB-ALERT-2026-0003" }, Rows(alarm.dataGridViewAlert));

                // The alert grid's non-public handler on column 3, row 0 opens the alert list
                // screen.
                TestEnv.Call(form, "dataGridViewAlertCh_CellContentClick", null, new DataGridViewCellEventArgs(3, 0));
                Assert.True(alarm.Visible);
            }
        });

        [Fact]
        public void TheMailGroupsOfTheListsFollowTheFilterRows() => TestEnv.Ui(() =>
        {
            using (MainForm form = WithGroup())
            {
                form.getClassData().setMailGroup("m1", new[] { "a@example.com" });
                form.getClassData().setMailFilterVul("g", "m1");
                form.getClassData().setMailFilterAlert("DEFAULT", "m1");
                // The labels change only after UpdateScreen; each shows the mail group's name with
                // its addresses in full-width parentheses.
                form.UpdateScreen("更新中");

                Assert.Contains("m1（a@example.com）", Tab(form).labelMail.Text);
                Assert.Contains("m1（a@example.com）", form.getFormListAlarm().labelMail.Text);
                // A fresh ClassData reads the assignment from the group's filter row.
                Assert.Equal("m1", new ClassData(form).getFilterVul("g").Item3.Rows[0]["mail_group_name"]);
            }
        });

        [Fact]
        public void FullCollectionFillsTheMainGridsAndTimesAndTheNoticeIsShown() => TestEnv.Ui(() =>
        {
            using (MainForm form = WithGroup())
            {
                form.Show();
                form.AllCollect();
                DataGridViewRow alerts = TestEnv.Field<DataGridView>(form, "dataGridViewAlertCh").Rows[0];
                // The alert count cell shows three, the same three alerts the alert list holds.
                Assert.Equal("3件", alerts.Cells[2].Value);
                Assert.Equal("g", TestEnv.Field<DataGridView>(form, "dataGridViewVulCh").Rows[0].Cells[0].Value);
                // After collection the time label no longer holds " -".
                Assert.DoesNotContain(" -", TestEnv.Field<Label>(form, "labelTime").Text);

                form.collectInfo();
                Assert.True(form.getFormInfo().Visible);
                Assert.Contains("4.0.0.0", TestEnv.Field<RichTextBox>(form.getFormInfo(), "richTextBoxInfo").Text);
            }
        });

        [Fact]
        public void TheDataCheckShowsTheRowsOfItsSql() => TestEnv.Ui(() =>
        {
            using (MainForm form = WithGroup())
            {
                form.Show();
                TestEnv.Field<Button>(form, "buttonDebug").Visible = true;
                FormDebug debug = TestEnv.Field<FormDebug>(form, "formDebug");
                string result = null;
                // The debug screen is driven in the callback passed to WhenShown, and the result
                // is captured there and checked after the screen has been left through its back
                // button.
                using (new WhenShown(debug, () =>
                {
                    debug.textBoxSQL.Text = "select group_name, new from vul_group";
                    TestEnv.Click(debug, "colorButtonExecute");
                    result = debug.textBoxResult.Text;
                    TestEnv.Click(debug, "colorButtonBack");
                }))
                {
                    TestEnv.Click(form, "buttonDebug");
                }
                // The output joins the columns with ", " and ends each row with CRLF; one group
                // gives one line.
                Assert.Equal("g, 1\r\n", result);
                // Leaving the debug screen must bring the main form back visible and enabled.
                Assert.True(form.Visible && form.Enabled);
            }
        });

        [Fact]
        public void ExitEndsTheProgram() => TestEnv.Ui(() =>
        {
            // Not wrapped in using, because the exit click itself disposes the form.
            MainForm form = TestEnv.NewMainForm();
            form.Show();
            TestEnv.Click(form, "colorButtonEnd");
            Assert.True(form.IsDisposed);
        });
    }
}
