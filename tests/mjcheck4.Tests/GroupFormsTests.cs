/*
 * Drives the group screens of MainForm through button clicks and then checks their grids, the
 * captions of the dialogs shown, and what a fresh ClassData reads back. NewGroup walks from the
 * main form's group button to the product screen of a named new group. SavedGroup goes on to set a
 * start date, inject products and save. SelectGroup moves the menu grid's current cell so that the
 * menu's edit, change and delete buttons act on that row. Each test runs inside TestEnv.Ui on its
 * own form, and a Dialogs instance collects dialog captions in the order they appear.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace mjcheck4.Tests
{
    public class GroupFormsTests
    {
        /// <summary>
        /// Reads column 3 of every product row in grid order, unsorted; a row whose cell 3 is null
        /// makes ToString throw.
        /// </summary>
        private static List<string> GridCpes(MainForm form) =>
            form.getFormAddVulMain().dataGridViewMain.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[3].Value.ToString()).ToList();

        /// <summary>
        /// Builds a table with a single "cpe" column, one row per argument in argument order; with
        /// no arguments it still has the column but no rows.
        /// </summary>
        private static DataTable CpeTable(params string[] cpes)
        {
            DataTable table = new DataTable();
            table.Columns.Add("cpe");
            foreach (string cpe in cpes)
            {
                table.Rows.Add(cpe);
            }
            return table;
        }

        /// <summary>グループ設定 → 新規作成 → a good name: FormAddVulMain opens for it.</summary>
        private static void NewGroup(MainForm form, string name)
        {
            TestEnv.Click(form, "colorButtonGroup");
            TestEnv.Click(form.getFormAddMenu(), "colorButtonNew");
            // The name goes straight into the text box; a rejected name leaves FormAddVulMain
            // hidden, so callers that go on to the product screen must pass a valid, unused name.
            form.getFormGroupName().richTextBoxGroupName.Text = name;
            TestEnv.Click(form.getFormGroupName(), "colorButtonNewSet");
        }

        /// <summary>A new group with these products, saved as the save button saves it.</summary>
        private static void SavedGroup(MainForm form, string name, params string[] cpes)
        {
            NewGroup(form, name);
            // A fixed start date makes every saved group start from the same point whenever the
            // tests run.
            TestEnv.Field<DateTimePicker>(form.getFormAddVulMain(), "dateTimePickerStart").Value = new DateTime(2020, 1, 1);
            // Products go in through productAddSBOM, so no search screen, file or dialog is
            // involved before the save.
            form.getFormAddVulMain().productAddSBOM(CpeTable(cpes));
            TestEnv.Click(form.getFormAddVulMain(), "colorButtonSave");
        }

        private static void SelectGroup(MainForm form, string name)
        {
            DataGridView grid = form.getFormAddMenu().dataGridViewMenu;
            // First throws InvalidOperationException when no row in column 0 matches the name;
            // setting CurrentCell is what the menu buttons read as the chosen group.
            grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().First(r => r.Cells[0].Value.ToString() == name).Cells[0];
        }

        /// <summary>
        /// dataGridViewVulCh is a non-public field of the main form, so it is reached through
        /// TestEnv.Field; column 0 holds the group names.
        /// </summary>
        private static List<string> MainGridGroups(MainForm form) =>
            TestEnv.Field<DataGridView>(form, "dataGridViewVulCh").Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value.ToString()).ToList();

        /// <summary>
        /// Saves a group on one form and then lists it from a second form, so the menu's list can't
        /// come from the first form's in-memory state.
        /// </summary>
        [Fact]
        public void TheMenuListsTheStoredGroupsAndGoesBack() => TestEnv.Ui(() =>
        {
            using (MainForm form = TestEnv.NewMainForm())
            {
                form.Show();
                SavedGroup(form, "web", "cpe:/a:example:web_server");
                // Built with the plain constructor rather than TestEnv.NewMainForm, so it reads
                // what the first form has already stored.
                using (MainForm again = new MainForm())
                {
                    again.Show();
                    TestEnv.Click(again, "colorButtonGroup");
                    // Opening the menu hides the main form, and the back button reverses both
                    // visibilities.
                    Assert.True(again.getFormAddMenu().Visible);
                    Assert.False(again.Visible);
                    Assert.Equal(new[] { "web" }, again.getFormAddMenu().dataGridViewMenu.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value.ToString()));

                    TestEnv.Click(again.getFormAddMenu(), "colorButtonBack");
                    Assert.True(again.Visible);
                    Assert.False(again.getFormAddMenu().Visible);
                }
            }
        });

        /// <summary>
        /// Each bad name must be refused on the name screen, before FormAddVulMain is shown.
        /// </summary>
        [Fact]
        public void NewGroupNamesAreCheckedBeforeTheProductScreenOpens() => TestEnv.Ui(() =>
        {
            using (MainForm form = TestEnv.NewMainForm())
            using (Dialogs dialogs = new Dialogs())
            {
                form.Show();
                SavedGroup(form, "web", "cpe:/a:example:web_server");
                // Three refused cases: a name containing '|', a duplicate of the saved "web", and
                // a name of spaces only.
                foreach (string name in new[] { "a|b", "web", "   " })
                {
                    NewGroup(form, name);
                    Assert.False(form.getFormAddVulMain().Visible);
                    // The name screen is left before the next attempt, so each NewGroup starts
                    // over from the group button.
                    TestEnv.Click(form.getFormGroupName(), "colorButtonBack");
                }
                // The '|' name and the blank name give the same caption, and the duplicate gives
                // its own; the caption order follows the loop order.
                Assert.Equal(new[] { "E008_I001", "E008_I004", "E008_I001" }, dialogs.Captions);

                // A valid name opens the product screen with the name in its label and no
                // products.
                NewGroup(form, "mail");
                Assert.True(form.getFormAddVulMain().Visible);
                Assert.Equal("mail", form.getFormAddVulMain().labelGroupName.Text);
                Assert.Empty(GridCpes(form));
            }
        });

        /// <summary>
        /// Covers both ways products enter a group: picking from the search screen and injecting a
        /// CPE table.
        /// </summary>
        [Fact]
        public void ProductsFoundByNameAreAddedWithTheirNamesAndMark() => TestEnv.Ui(() =>
        {
            using (MainForm form = TestEnv.NewMainForm())
            {
                form.Show();
                NewGroup(form, "g");
                TestEnv.Click(form.getFormAddVulMain(), "colorButtonAddProduct");
                FormAddProduct search = form.getFormAddProduct();
                // Before any search the product list shows all five products.
                Assert.Equal(5, search.dataGridViewProduct.Rows.Count);

                // The upper-case term still finds exactly one row, so the search ignores case.
                search.textBoxSearch.Text = "MAIL";
                TestEnv.Click(search, "colorButtonSearch");
                Assert.Single(search.dataGridViewProduct.Rows.Cast<DataGridViewRow>());
                // Column 0 of the search grid is the tick box that colorButtonAdd reads.
                search.dataGridViewProduct.Rows[0].Cells[0].Value = true;
                TestEnv.Click(search, "colorButtonAdd");

                DataGridViewRow row = form.getFormAddVulMain().dataGridViewMain.Rows[0];
                // Cells 1 to 4 of a product row are vendor, product name, CPE and a mark, and a
                // product from the search gets "O".
                Assert.Equal(new object[] { "Sample Soft", "Sample Mail", "cpe:/a:sample:mail", "O" }, new[] { row.Cells[1].Value, row.Cells[2].Value, row.Cells[3].Value, row.Cells[4].Value });
                Assert.True(form.getFormAddVulMain().Visible);

                // The mail CPE is already in the grid and is not added twice; the unknown CPE is
                // appended, giving two rows, and gets "-" in column 4 instead of "O".
                form.getFormAddVulMain().productAddSBOM(CpeTable("cpe:/a:sample:mail", "cpe:/a:other:thing"));
                Assert.Equal(new[] { "cpe:/a:sample:mail", "cpe:/a:other:thing" }, GridCpes(form));
                Assert.Equal("-", form.getFormAddVulMain().dataGridViewMain.Rows[1].Cells[4].Value);
            }
        });

        /// <summary>
        /// Once group "S" is stored, pressing add-product on a new group shows exactly one dialog
        /// first, and the search screen still opens with all five products.
        /// </summary>
        [Fact]
        public void TheRegistrationNoticeIsAnsweredAndTheProductSearchOpens() => TestEnv.Ui(() =>
        {
            using (MainForm form = TestEnv.NewMainForm())
            using (Dialogs dialogs = new Dialogs())
            {
                form.Show();
                SavedGroup(form, "S", "cpe:/a:sample:mail", "cpe:/a:sample:calendar");
                NewGroup(form, "T");
                TestEnv.Click(form.getFormAddVulMain(), "colorButtonAddProduct");

                Assert.Equal(new[] { "通知" }, dialogs.Captions);
                Assert.True(form.getFormAddProduct().Visible);
                Assert.Equal(5, form.getFormAddProduct().dataGridViewProduct.Rows.Count);
            }
        });

        /// <summary>
        /// textBoxFileName is non-public and is set directly, so the import reads that path without
        /// a file picker.
        /// </summary>
        private static void ImportSbom(MainForm form, string file)
        {
            TestEnv.Click(form.getFormAddVulMain(), "colorButtonAddSBOM");
            TestEnv.Field<TextBox>(form.getFormAddSBOM(), "textBoxFileName").Text = file;
            TestEnv.Click(form.getFormAddSBOM(), "colorButtonRegistSBOM");
        }

        /// <summary>
        /// A SWID tag template; {0} receives the Link elements, and it has no other braces that
        /// string.Format would read.
        /// </summary>
        private const string Tag = "<SoftwareIdentity xmlns=\"http://standards.iso.org/iso/19770/-2/2015/schema.xsd\" name=\"x\" tagId=\"t\" version=\"1.0\">\n{0}\n</SoftwareIdentity>";

        /// <summary>
        /// Imports four files in order, and each one adds its own caption: a missing file,
        /// truncated XML, a Link without href, and a file with one good and one malformed CPE.
        /// </summary>
        [Fact]
        public void SbomImportAddsItsCpesAndReportsBadFiles() => TestEnv.Ui(() =>
        {
            using (MainForm form = TestEnv.NewMainForm())
            using (Dialogs dialogs = new Dialogs())
            {
                form.Show();
                NewGroup(form, "g");
                // The files use relative names, so they are written to and read from the process's
                // current directory.
                File.WriteAllText("broken.swidtag", "<SoftwareIdentity");
                File.WriteAllText("links.swidtag", string.Format(Tag,
                    "<Link rel=\"component\" href=\"cpe:2.3:a:example:web_server:2.0:*:*:*:*:*:*:*\"/>\n<Link rel=\"component\" href=\"cpe:/a::\"/>"));

                File.WriteAllText("nohref.swidtag", string.Format(Tag, "<Link rel=\"component\"/>"));

                ImportSbom(form, "missing.swidtag");
                ImportSbom(form, "broken.swidtag");
                ImportSbom(form, "nohref.swidtag");
                ImportSbom(form, "links.swidtag");

                // Even the good file reports a caption, because of its malformed "cpe:/a::" link.
                Assert.Equal(new[] { "E014_F004", "E014_F001", "E014_F002", "E014_F003" }, dialogs.Captions);
                // The CPE 2.3 string is added in URI form with its version dropped, and the
                // malformed link adds nothing.
                Assert.Equal(new[] { "cpe:/a:example:web_server" }, GridCpes(form));
                Assert.True(form.getFormAddVulMain().Visible);
            }
        });

        /// <summary>
        /// Round trip: export a group's CPEs to a SWID tag, then import that file into another
        /// group and get the same CPEs in the same order.
        /// </summary>
        [Fact]
        public void AnExportedSbomImportsBackToTheSameCpes() => TestEnv.Ui(() =>
        {
            using (MainForm form = TestEnv.NewMainForm())
            {
                form.Show();
                NewGroup(form, "g");
                form.getFormAddVulMain().productAddSBOM(CpeTable("cpe:/a:example:web_server", "cpe:/o:testsys:test_os"));
                string uuid = form.getFormAddVulMain().UUID;
                // exportXML is invoked by name through TestEnv.Call with an absolute path,
                // bypassing any save dialog.
                TestEnv.Call(form.getFormOutputSBOM(), "exportXML", Path.GetFullPath("out.swidtag"));
                string text = File.ReadAllText("out.swidtag");
                Assert.Contains("name=\"g\"", text);
                // The exported tagId is the product screen's UUID.
                Assert.Contains("tagId=\"" + uuid + "\"", text);
                // A destination that can't be written (here a folder) gets the message, not a crash.
                Directory.CreateDirectory("folder.swidtag");
                using (Dialogs dialogs = new Dialogs())
                {
                    TestEnv.Call(form.getFormOutputSBOM(), "exportXML", Path.GetFullPath("folder.swidtag"));
                    Assert.Equal(new[] { "E013_L002" }, dialogs.Captions);
                }

                // A second group is used so that the import starts from an empty grid rather than
                // merging with the exported rows.
                TestEnv.Click(form.getFormAddVulMain(), "colorButtonBack");
                NewGroup(form, "h");
                ImportSbom(form, Path.GetFullPath("out.swidtag"));
                Assert.Equal(new[] { "cpe:/a:example:web_server", "cpe:/o:testsys:test_os" }, GridCpes(form));
            }
        });

        /// <summary>
        /// A save with no products is refused: one caption and no vul_group row. A real save adds
        /// no caption and refreshes the menu, the main grid and the list tabs.
        /// </summary>
        [Fact]
        public void SavingStoresTheGroupItsProductsAndVulnerabilities() => TestEnv.Ui(() =>
        {
            using (MainForm form = TestEnv.NewMainForm())
            using (Dialogs dialogs = new Dialogs())
            {
                form.Show();
                NewGroup(form, "empty");
                TestEnv.Click(form.getFormAddVulMain(), "colorButtonSave");
                Assert.Equal(new[] { "E004_I001" }, dialogs.Captions);
                Assert.Empty(form.getClassData().getTable("vul_group").table.Rows);

                TestEnv.Click(form.getFormAddVulMain(), "colorButtonBack");
                SavedGroup(form, "two", "cpe:/a:sample:mail", "cpe:/o:testsys:test_os");

                Assert.Single(dialogs.Captions);
                Assert.True(form.getFormAddMenu().Visible);
                // A fresh ClassData is used so the check reads what the save stored rather than
                // the form's own instance.
                Assert.Equal("two", new ClassData(form).getTable("vul_group").table.Rows[0]["group_name"]);
                Assert.Equal(2, new ClassData(form).getProduct("two").Item3.Rows.Count);
                // The relative Windows path points at Vlist.dat in the current directory, which
                // must list a vulnerability of the saved products after the save.
                Assert.Contains("JVNDB-2026-005151", File.ReadAllText(".\\Vlist.dat"));
                Assert.Equal(new[] { "two" }, MainGridGroups(form));
                Assert.Equal("two", form.getFormList().ViewTabControl.TabPages[0].Text);
            }
        });

        [Fact]
        public void EditingReplacesTheStoredProducts() => TestEnv.Ui(() =>
        {
            using (MainForm form = TestEnv.NewMainForm())
            {
                form.Show();
                SavedGroup(form, "g", "cpe:/a:sample:mail", "cpe:/o:testsys:test_os");
                SelectGroup(form, "g");
                TestEnv.Click(form.getFormAddMenu(), "colorButtonEdit");
                // The edit screen's row order isn't relied on, so the CPEs are sorted before
                // comparing.
                Assert.Equal(new[] { "cpe:/a:sample:mail", "cpe:/o:testsys:test_os" }, GridCpes(form).OrderBy(c => c));

                // Ticking column 0 marks the row that colorButtonDelete removes from the grid.
                form.getFormAddVulMain().dataGridViewMain.Rows.Cast<DataGridViewRow>().First(r => r.Cells[3].Value.ToString() == "cpe:/a:sample:mail").Cells[0].Value = true;
                TestEnv.Click(form.getFormAddVulMain(), "colorButtonDelete");
                TestEnv.Click(form.getFormAddVulMain(), "colorButtonSave");

                // After the save only the remaining CPE is stored, so the save replaces the
                // group's products instead of adding to them.
                Assert.Equal(new[] { "cpe:/o:testsys:test_os" }, new ClassData(form).getProduct("g").Item3.AsEnumerable().Select(r => r["cpe"].ToString()));
            }
        });

        /// <summary>
        /// Renaming happens on the name screen alone, with no save, and must carry the group's
        /// products and vulnerabilities over to the new name.
        /// </summary>
        [Fact]
        public void RenamingReachesTheDatabaseAndTheGridsAndRefusesDuplicates() => TestEnv.Ui(() =>
        {
            using (MainForm form = TestEnv.NewMainForm())
            using (Dialogs dialogs = new Dialogs())
            {
                form.Show();
                SavedGroup(form, "old", "cpe:/a:sample:mail");
                SavedGroup(form, "other", "cpe:/o:testsys:test_os");
                SelectGroup(form, "old");
                TestEnv.Click(form.getFormAddMenu(), "colorButtonChange");
                // The change button opens the name screen filled with the selected group's current
                // name.
                Assert.Equal("old", form.getFormGroupName().richTextBoxGroupName.Text);
                form.getFormGroupName().richTextBoxGroupName.Text = "other";
                TestEnv.Click(form.getFormGroupName(), "colorButtonNewSet");
                // A rename to an existing name gives the same caption as a duplicate new-group
                // name and leaves the screen open for another try.
                Assert.Equal(new[] { "E008_I004" }, dialogs.Captions);

                form.getFormGroupName().richTextBoxGroupName.Text = "new";
                TestEnv.Click(form.getFormGroupName(), "colorButtonNewSet");

                ClassData reloaded = new ClassData(form);
                Assert.Equal(new[] { "new", "other" }, reloaded.getTable("vul_group").table.AsEnumerable().Select(r => r["group_name"].ToString()).OrderBy(n => n));
                Assert.Equal("cpe:/a:sample:mail", reloaded.getProduct("new").Item3.Rows[0]["cpe"]);
                Assert.NotEmpty(reloaded.getVul("new").table.Rows);
                Assert.Contains("new", MainGridGroups(form));
                Assert.Contains("new", form.getFormAddMenu().dataGridViewMenu.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value.ToString()));
            }
        });

        /// <summary>
        /// Answer = DialogResult.Yes accepts the confirmation, whose caption is the only one
        /// recorded.
        /// </summary>
        [Fact]
        public void DeletingRemovesTheGroupAndWhatOnlyItUsed() => TestEnv.Ui(() =>
        {
            using (MainForm form = TestEnv.NewMainForm())
            using (Dialogs dialogs = new Dialogs { Answer = DialogResult.Yes })
            {
                form.Show();
                SavedGroup(form, "web", "cpe:/a:example:web_server");
                SavedGroup(form, "mail", "cpe:/a:sample:mail");
                SelectGroup(form, "web");
                TestEnv.Click(form.getFormAddMenu(), "colorButtonDelete");

                Assert.Equal(new[] { "確認" }, dialogs.Captions);
                ClassData reloaded = new ClassData(form);
                Assert.Equal(new[] { "mail" }, reloaded.getTable("vul_group").table.AsEnumerable().Select(r => r["group_name"].ToString()));
                // The product table keeps only the CPE that "mail" still uses.
                Assert.Equal(new[] { "cpe:/a:sample:mail" }, reloaded.getTable("product").table.AsEnumerable().Select(r => r["cpe"].ToString()));
                List<string> ids = reloaded.getTable("vul").table.AsEnumerable().Select(r => r["vulinfo_id"].ToString()).ToList();
                // The vulnerability reached only through "web" is gone, while the one for "mail"
                // stays.
                Assert.DoesNotContain("JVNDB-2025-002222", ids);
                Assert.Contains("JVNDB-2023-003456", ids);
                Assert.Equal(new[] { "mail" }, MainGridGroups(form));
            }
        });
    }
}
