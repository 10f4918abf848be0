/*
 * Checks that a freshly started main window shows its versioned title and its setup, system and
 * exit buttons, and that a proxy row named DEFAULT has been stored.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace mjcheck4.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainWindowStartsWithItsTitleButtonsAndData() => TestEnv.Ui(() =>
        {
            using (MainForm form = TestEnv.NewMainForm())
            {
                form.Show();
                // DoEvents lets the queued show and load messages run before anything is read from
                // the window.
                Application.DoEvents();
                Assert.Equal("mjcheck4Setup (version : 4.0.0.0)", form.Text);
                // Only visible controls directly inside panelFrom are counted, so a hidden button
                // with the same text would not make the check pass.
                string[] shown = form.Controls.Find("panelFrom", false)[0].Controls.Cast<Control>().Where(c => c.Visible).Select(c => c.Text).ToArray();
                Assert.Contains("グループ設定", shown);
                Assert.Contains("システム設定", shown);
                Assert.Contains("終了", shown);
                Assert.Equal("DEFAULT", form.getClassData().getTable("proxy").table.Rows[0]["name"]);
            }
        });
    }
}
