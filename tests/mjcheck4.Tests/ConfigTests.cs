/*
 * UI tests of the system settings window, reached from the main form. They cover opening it and
 * returning, creating, renaming and deleting mail groups, editing addresses, saving and testing
 * proxy settings, and importing a system XML file. Buttons are pressed by control name through
 * TestEnv.Click. A WhenShown block takes the form to wait for and a body to run, and the click
 * inside its using opens that form. Message boxes are checked against the Captions list of
 * Dialogs, and stored data is checked through a newly built ClassData.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace mjcheck4.Tests
{
    public class ConfigTests
    {
        private static void SelectMailGroup(MainForm form, string name)
        {
            DataGridView grid = form.getFormConfig().dataGridViewMailGroup;
            // Rows are matched on their first cell. First throws when the name is not listed,
            // which fails the test. Setting CurrentCell selects the row that the next button works
            // on.
            grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().First(r => r.Cells[0].Value.ToString() == name).Cells[0];
        }

        [Fact]
        public void SystemSettingsOpenFromTheMainWindowAndCloseBackToIt() => TestEnv.Ui(() =>
        {
            using (MainForm form = TestEnv.NewMainForm())
            {
                form.Show();
                using (new WhenShown(form.getFormConfig(), () =>
                {
                    // The main window is hidden while the settings window is open. After Back it
                    // must be visible and enabled again, and the settings window hidden.
                    Assert.False(form.Visible);
                    TestEnv.Click(form.getFormConfig(), "colorButtonBack");
                }))
                {
                    TestEnv.Click(form, "colorButtonSystem");
                }
                Assert.True(form.Visible);
                Assert.True(form.Enabled);
                Assert.False(form.getFormConfig().Visible);
            }
        });

        [Fact]
        public void MailGroupsAreCreatedRenamedAndDeleted() => TestEnv.Ui(() =>
        {
            using (MainForm form = TestEnv.NewMainForm())
            using (Dialogs dialogs = new Dialogs { Answer = DialogResult.Yes })
            {
                form.Show();
                form.getFormConfig().Show();
                TestEnv.Click(form.getFormConfig(), "colorButtonNew");
                form.getFormGroupName().richTextBoxGroupName.Text = "m1";
                RichTextBox addresses = TestEnv.Field<RichTextBox>(form.getFormMailGroup(), "richTextBoxMail");
                using (new WhenShown(form.getFormMailGroup(), () =>
                {
                    // The second line is not an address, so the first Set must leave the dialog
                    // open. E026_I002 is the only caption in this part of the test. The second
                    // Set, with two valid addresses, closes the dialog.
                    addresses.Text = "a@example.com\nnot an address";
                    TestEnv.Click(form.getFormMailGroup(), "colorButtonSet");
                    Assert.True(form.getFormMailGroup().Visible);
                    addresses.Text = "a@example.com\nb@example.com";
                    TestEnv.Click(form.getFormMailGroup(), "colorButtonSet");
                }))
                {
                    TestEnv.Click(form.getFormGroupName(), "colorButtonNewSet");
                }
                Assert.Equal(new[] { "E026_I002" }, dialogs.Captions);
                // The grid shows a group's addresses joined with ", ".
                Assert.Equal("a@example.com, b@example.com", form.getFormConfig().dataGridViewMailGroup.Rows[0].Cells[1].Value);

                // Linking m1 to the DEFAULT alert filter before the rename lets the test check
                // that filter_alert follows the new name.
                form.getClassData().setMailFilterAlert("DEFAULT", "m1");
                SelectMailGroup(form, "m1");
                TestEnv.Click(form.getFormConfig(), "colorButtonChange");
                form.getFormGroupName().richTextBoxGroupName.Text = "m2";
                TestEnv.Click(form.getFormGroupName(), "colorButtonNewSet");
                ClassData reloaded = new ClassData(form);
                Assert.Equal("m2", reloaded.getTable("mail_group").table.Rows[0]["mail_group_name"]);
                Assert.Equal(2, reloaded.getMailAddress("m2").Item3.Rows.Count);
                Assert.Equal("m2", reloaded.getTable("filter_alert").table.Rows[0]["mail_group_name"]);

                SelectMailGroup(form, "m2");
                TestEnv.Click(form.getFormConfig(), "colorButtonDelete");
                reloaded = new ClassData(form);
                Assert.Empty(reloaded.getTable("mail_group").table.Rows);
                Assert.Empty(reloaded.getTable("mail_address").table.Rows);
                // Deleting a mail group that is in use empties the filter row's mail group name
                // and keeps the row itself. It also removes the addresses and clears the grid.
                Assert.Equal("", reloaded.getTable("filter_alert").table.Rows[0]["mail_group_name"]);
                Assert.Empty(form.getFormConfig().dataGridViewMailGroup.Rows);
            }
        });

        [Fact]
        public void EditedAddressesAreSavedAsTheScreenShowsThem() => TestEnv.Ui(() =>
        {
            using (MainForm form = TestEnv.NewMainForm())
            using (Dialogs dialogs = new Dialogs())
            {
                form.getClassData().setMailGroup("Ops", new[] { "ops@corp.example", "sec@corp.example" });
                form.getFormConfig().mailGroupInfoDBGet();
                form.getFormConfig().Show();
                SelectMailGroup(form, "Ops");
                RichTextBox addresses = TestEnv.Field<RichTextBox>(form.getFormMailGroup(), "richTextBoxMail");
                using (new WhenShown(form.getFormMailGroup(), () =>
                {
                    // An added third address must save without any message box and close the
                    // dialog. The new ClassData then reads three rows.
                    addresses.Text += "\nnoc@corp.example";
                    TestEnv.Click(form.getFormMailGroup(), "colorButtonSet");
                    Assert.False(form.getFormMailGroup().Visible);
                }))
                {
                    TestEnv.Click(form.getFormConfig(), "colorButtonEdit");
                }
                Assert.Empty(dialogs.Captions);
                Assert.Equal(3, new ClassData(form).getMailAddress("Ops").Item3.Rows.Count);
            }
        });

        /// <summary>グループ設定 first, then システム設定 as the main window opens it: its dialogs take input, and an import follows a rename.</summary>
        [Fact]
        public void MailGroupDialogsOpenEnabledAndAnImportFollowsARename() => TestEnv.Ui(() =>
        {
            using (MainForm form = TestEnv.NewMainForm())
            using (Dialogs dialogs = new Dialogs())
            {
                // The test goes through the group settings menu and backs out before opening
                // system settings. The rename and the import then run inside the system settings
                // window, and the only caption expected is "通知".
                form.Show();
                TestEnv.Click(form, "colorButtonGroup");
                TestEnv.Click(form.getFormAddMenu(), "colorButtonNew");
                TestEnv.Click(form.getFormGroupName(), "colorButtonBack");
                TestEnv.Click(form.getFormAddMenu(), "colorButtonBack");
                form.getClassData().setMailGroup("Ops", new[] { "ops@corp.example" });
                form.getFormConfig().mailGroupInfoDBGet();
                // The relative name writes into the current directory, and GetFullPath turns it
                // into the absolute path that the import receives.
                File.WriteAllText("system.xml", SystemFile);
                using (new WhenShown(form.getFormConfig(), () =>
                {
                    SelectMailGroup(form, "Ops");
                    TestEnv.Click(form.getFormConfig(), "colorButtonChange");
                    Assert.True(form.getFormGroupName().Enabled);
                    form.getFormGroupName().richTextBoxGroupName.Text = "Ops2";
                    TestEnv.Click(form.getFormGroupName(), "colorButtonNewSet");
                    form.getFormConfig().systemFileImport(Path.GetFullPath("system.xml"));
                    TestEnv.Click(form.getFormConfig(), "colorButtonBack");
                }))
                {
                    TestEnv.Click(form, "colorButtonSystem");
                }
                Assert.Equal(new[] { "通知" }, dialogs.Captions);
                Assert.True(form.Visible);
            }
        });

        [Fact]
        public void ProxySettingsAreSavedAndTested() => TestEnv.Ui(() =>
        {
            using (MainForm form = TestEnv.NewMainForm())
            using (Dialogs dialogs = new Dialogs())
            {
                FormConfig config = form.getFormConfig();
                config.Show();
                // The captions below line up with the four clicks in order: this test, the save
                // with port "eighty", the save with port 1, and the test through the proxy.
                TestEnv.Click(config, "colorButtonProxyTest");
                config.checkBoxProxy.Checked = true;
                config.textBoxAddress.Text = "127.0.0.1";
                config.textBoxPort.Text = "eighty";
                TestEnv.Click(config, "colorButtonProxySave");
                config.textBoxPort.Text = "1";
                config.checkBoxAuth.Checked = true;
                config.textBoxUser.Text = "user";
                config.textBoxPassword.Text = "secret";
                TestEnv.Click(config, "colorButtonProxySave");
                // The proxy is used for a host that is not this machine; nothing listens at its port.
                string url = Environment.GetEnvironmentVariable(RetrieveInfo.JvnUrlSetting);
                Environment.SetEnvironmentVariable(RetrieveInfo.JvnUrlSetting, "http://mjcheck4.invalid");
                try
                {
                    TestEnv.Click(config, "colorButtonProxyTest");
                }
                finally
                {
                    // Restoring the setting in finally brings back the earlier host even when the
                    // click throws.
                    Environment.SetEnvironmentVariable(RetrieveInfo.JvnUrlSetting, url);
                }

                Assert.Equal("通知", dialogs.Captions[0]);
                Assert.Equal("E007_I001", dialogs.Captions[1]);
                Assert.Equal("通知", dialogs.Captions[2]);
                Assert.StartsWith("FN_029_S00", dialogs.Captions[3]);
                DataRow proxy = new ClassData(form).getTable("proxy").table.Rows[0];
                // The numeric columns read back as long, so the flags and the port are stored as
                // integers. Port 1 replaced the "eighty" that failed to save.
                Assert.Equal(new object[] { 1L, "127.0.0.1", 1L, 1L, "user", "secret" },
                    new[] { proxy["proxy_enabled"], proxy["address"], proxy["port"], proxy["auth_enabled"], proxy["user"], proxy["password"] });
            }
        });

        private const string SystemFile = @"<?xml version=""1.0"" standalone=""yes""?>
<system>
  <vul_group><group_name>g1</group_name><start_datetime>2020-01-01</start_datetime><uuid>0f8fad5b-d9cb-469f-a165-70867728950e</uuid><new>0</new></vul_group>
  <product><cpe>cpe:/o:testsys:test_os</cpe><vendor_name>Test Systems</vendor_name><product_name>Test OS</product_name><jvn_ipedia_registered>O</jvn_ipedia_registered></product>
  <product_belongs_to_vul_group><cpe>cpe:/o:testsys:test_os</cpe><group_name>g1</group_name></product_belongs_to_vul_group>
  <mail_address><mail_address>a@example.com</mail_address></mail_address>
  <mail_group><mail_group_name>m1</mail_group_name></mail_group>
  <mail_address_belongs_to_mail_group><mail_address>a@example.com</mail_address><mail_group_name>m1</mail_group_name></mail_address_belongs_to_mail_group>
  <filter_vul><group_name>g1</group_name><title>Test</title><mail_group_name>m1</mail_group_name></filter_vul>
  <filter_alert><name>DEFAULT</name><mail_group_name>m1</mail_group_name></filter_alert>
  <filter_alert_product><cpe>cpe:/o:testsys:test_os</cpe><product_name>Test OS</product_name><filter_enabled>1</filter_enabled></filter_alert_product>
</system>";

        [Fact]
        public void ASystemFileImportsItsGroupAndMailGroup() => TestEnv.Ui(() =>
        {
            using (MainForm form = TestEnv.NewMainForm())
            using (Dialogs dialogs = new Dialogs())
            {
                form.Show();
                File.WriteAllText("system.xml", SystemFile);
                form.getFormConfig().systemFileImport(Path.GetFullPath("system.xml"));

                Assert.Equal(new[] { "通知" }, dialogs.Captions);
                ClassData reloaded = new ClassData(form);
                Assert.Equal("g1", reloaded.getTable("vul_group").table.Rows[0]["group_name"]);
                Assert.Equal("m1", reloaded.getTable("mail_group").table.Rows[0]["mail_group_name"]);
                Assert.Equal("Test", reloaded.getFilterVul("g1").Item3.Rows[0]["title"]);
                // Once the import returns, the imported group's vulnerabilities must already
                // include this ID.
                Assert.Contains(reloaded.getVul("g1").table.AsEnumerable(), r => r["vulinfo_id"].ToString() == "JVNDB-2026-005151");
                Assert.Equal(new object[] { "m1", "a@example.com" }, new[] { form.getFormConfig().dataGridViewMailGroup.Rows[0].Cells[0].Value, form.getFormConfig().dataGridViewMailGroup.Rows[0].Cells[1].Value });
                Assert.Equal(new object[] { "a@example.com" }, reloaded.getTable("mail_address").table.AsEnumerable().Select(r => r["mail_address"]));
                Assert.Contains("g1", form.getFormAddMenu().dataGridViewMenu.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value.ToString()));
            }
        });

        [Fact]
        public void ASystemFileMissingATableChangesNothing() => TestEnv.Ui(() =>
        {
            using (MainForm form = TestEnv.NewMainForm())
            using (Dialogs dialogs = new Dialogs())
            {
                form.getClassData().setMailGroup("kept", new[] { "k@example.com" });
                // Without its mail_group element the file must be refused with E007_I002. The mail
                // group that was already there is kept, and no vulnerability group is added.
                File.WriteAllText("system.xml", SystemFile.Replace("<mail_group><mail_group_name>m1</mail_group_name></mail_group>", ""));
                form.getFormConfig().systemFileImport(Path.GetFullPath("system.xml"));

                Assert.Equal(new[] { "E007_I002" }, dialogs.Captions);
                ClassData reloaded = new ClassData(form);
                Assert.Equal("kept", reloaded.getTable("mail_group").table.Rows[0]["mail_group_name"]);
                Assert.Empty(reloaded.getTable("vul_group").table.Rows);
            }
        });
    }
}
