/*
 * xUnit tests that write vulnerability groups and mail groups through the ClassData of a new main
 * form. Each test then builds a second ClassData on the same form and reads the data back, so the
 * checks cover what a newly built instance loads rather than what the first instance holds. Every
 * test runs its body through TestEnv.Ui.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Xunit;

namespace mjcheck4.Tests
{
    public class ClassDataTests
    {
        private static void AddGroup(ClassData data, string name, params string[] cpes)
        {
            // Clone copies the vul_group columns without rows, so setVulGroup receives only the
            // new group. The values follow the column order seen in the system file: group name,
            // start date, a fresh uuid and 1.
            DataTable group = data.getTable("vul_group").table.Clone();
            group.Rows.Add(name, new DateTime(2024, 1, 1), Guid.NewGuid().ToString(), 1);
            Assert.Equal(0, data.setVulGroup(group, cpes.ToList()).returnValue);
        }

        [Fact]
        public void GroupsAndMailGroupsComeBackFromTheDatabase() => TestEnv.Ui(() =>
        {
            using (MainForm form = TestEnv.NewMainForm())
            {
                AddGroup(form.getClassData(), "g1", "cpe:/a:example:web_server", "cpe:/a:sample:mail");
                form.getClassData().setMailGroup("m1", new[] { "a@example.com", "b@example.com" });

                ClassData reloaded = new ClassData(form);
                Assert.Equal(new[] { "cpe:/a:example:web_server", "cpe:/a:sample:mail" },
                    reloaded.getProduct("g1").Item3.AsEnumerable().Select(r => r["cpe"].ToString()).OrderBy(c => c));
                Assert.Equal(new[] { "a@example.com", "b@example.com" },
                    reloaded.getMailAddress("m1").Item3.AsEnumerable().Select(r => r["mail_address"].ToString()).OrderBy(a => a));
                // The group's filter_vul row exists right after setVulGroup, with no separate call
                // to create it.
                Assert.Equal("g1", reloaded.getFilterVul("g1").Item3.Rows[0]["group_name"]);
            }
        });

        [Fact]
        public void DeletingAGroupKeepsTheProductsAnotherGroupUses() => TestEnv.Ui(() =>
        {
            using (MainForm form = TestEnv.NewMainForm())
            {
                AddGroup(form.getClassData(), "g1", "cpe:/a:example:web_server", "cpe:/a:sample:mail");
                AddGroup(form.getClassData(), "g2", "cpe:/a:sample:mail");

                // web_server is listed only by g1, so it must go. sample:mail must stay because g2
                // also lists it. Item1 of 0 is the success code.
                Assert.Equal(0, form.getClassData().deleteVulGroup("g1").Item1);

                ClassData reloaded = new ClassData(form);
                Assert.Equal(new[] { "cpe:/a:sample:mail" }, reloaded.getTable("product").table.AsEnumerable().Select(r => r["cpe"].ToString()));
                Assert.Equal(new[] { "g2" }, reloaded.getTable("vul_group").table.AsEnumerable().Select(r => r["group_name"].ToString()));
            }
        });
    }
}
