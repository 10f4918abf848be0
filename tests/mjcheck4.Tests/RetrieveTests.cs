using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Xunit;

namespace mjcheck4.Tests
{
    public class RetrieveTests
    {
        /// <summary>
        /// Clone copies only the columns of the stored vul_group table, so the result holds just
        /// this one row and the stored table is not touched. The values are positional: the name,
        /// the start date, a fresh GUID and 0.
        /// </summary>
        private static DataTable Group(MainForm form, string name, DateTime start)
        {
            DataTable group = form.getClassData().getTable("vul_group").table.Clone();
            group.Rows.Add(name, start, Guid.NewGuid().ToString(), 0);
            return group;
        }

        /// <summary>
        /// The ids are sorted so that the checks compare against a fixed array whatever order the
        /// rows were stored in.
        /// </summary>
        private static List<string> Ids(MainForm form, string group) =>
            form.getClassData().getVul(group).table.AsEnumerable().Select(r => r["vulinfo_id"].ToString()).OrderBy(i => i).ToList();

        [Fact]
        public void GroupStoreRetrieveStoresTheGroupsMatchingVulnerabilitiesOnly() => TestEnv.Ui(() =>
        {
            using (MainForm form = TestEnv.NewMainForm())
            {
                // Uses a single cpe and a start date of 2023-01-01, so only this cpe's entries
                // from that date on are asked for.
                var rs = form.getFormRetrieve().GroupStoreRetrieve(Group(form, "web", new DateTime(2023, 1, 1)), new List<string> { "cpe:/a:example:web_server" });

                Assert.Equal(0, rs.returnValue);
                Assert.Equal(new[] { "JVNDB-2023-003456", "JVNDB-2025-002222", "JVNDB-2026-005050" }, Ids(form, "web"));
                Assert.Contains("JVNDB-2025-002222", File.ReadAllText(".\\Vlist.dat"));
                // The quoted id and group name appear side by side, which shows the entry is
                // stored together with the group it was retrieved for.
                Assert.Contains("JVNDB-2025-002222\",\"web", File.ReadAllText(".\\VBlist.dat"));
                // An empty last_time would mean the run never recorded when it retrieved.
                Assert.NotEqual("", form.getClassData().getTable("retrieved_time").table.Rows[0]["last_time"].ToString());
                // Item3 of the group's product data holds the cpe list the group was stored with.
                Assert.Equal("cpe:/a:example:web_server", form.getClassData().getProduct("web").Item3.Rows[0]["cpe"]);
            }
        });

        [Fact]
        public void ASecondRunLabelsAnUpdatedEntryAndANewOne() => TestEnv.Ui(() =>
        {
            // The stub's vulnerability elements live in this namespace, so every element lookup
            // below must be qualified with it.
            XNamespace v = "http://jvn.jp/vuldef/";
            using (MainForm form = TestEnv.NewMainForm())
            {
                form.getFormRetrieve().RetrieveProduct();
                form.getFormRetrieve().GroupStoreRetrieve(Group(form, "mail", new DateTime(2024, 1, 1)), new List<string> { "cpe:/a:sample:mail" });
                // The first run is moved two days back, then the service changes in between.
                DataRow times = form.getClassData().getTable("retrieved_time").table.Rows[0];
                times["last_time"] = DateTime.Now.AddDays(-2);
                // Yesterday is written in the stub's date shape, minute precision at +09:00, so it
                // falls after the moved-back last_time.
                string yesterday = DateTimeOffset.Now.AddDays(-1).ToOffset(TimeSpan.FromHours(9)).ToString("yyyy-MM-ddTHH:mmzzz");
                XElement updated, added;
                string before;
                // The stub answers requests from this document on its own threads, so every edit
                // is made under its lock.
                lock (TestEnv.Stub.Data)
                {
                    XElement vulns = TestEnv.Stub.Data.Root.Element("vulnerabilities");
                    // Moving the last-updated date of an existing entry into the new window makes
                    // the second run see it as changed.
                    updated = vulns.Elements().First(e => (string)e.Element(v + "VulinfoID") == "JVNDB-2024-000123").Descendants(v + "DateLastUpdated").First();
                    before = updated.Value;
                    updated.Value = yesterday;
                    // The copy gets a fresh id and both dates set to yesterday, so it looks like a
                    // newly published entry.
                    added = new XElement(vulns.Elements().First(e => (string)e.Element(v + "VulinfoID") == "JVNDB-2021-012345"));
                    added.Element(v + "VulinfoID").Value = "JVNDB-2026-009999";
                    foreach (string date in new[] { "DateFirstPublished", "DateLastUpdated" })
                    {
                        added.Descendants(v + date).First().Value = yesterday;
                    }
                    vulns.Add(added);
                }
                // The finally block puts the stub back even if the run fails, so later tests see
                // the original data.
                try
                {
                    Assert.Equal(0, form.getFormRetrieve().StartUpRetrieveAndReretrieve().returnValue);
                }
                finally
                {
                    lock (TestEnv.Stub.Data)
                    {
                        updated.Value = before;
                        added.Remove();
                    }
                }

                // The states come back in the same order as these ids, which lines up with the
                // expected array below.
                List<string> ids = new List<string> { "JVNDB-2024-000123", "JVNDB-2026-009999", "JVNDB-2021-012345" };
                // The changed entry is labelled 更新, the new one 新規, and the untouched entry gets
                // an empty string.
                Assert.Equal(new[] { "更新", "新規", "" }, form.getFormRetrieve().GetNewUpdateStateVul("mail", ids).newUpdateStates);
            }
        });

        /// <summary>Answers 404 to the requests whose URL holds one of the given parts and sends the others on.</summary>
        private class NotFoundFor : HttpClientHandler
        {
            /// <summary>
            /// These are substrings matched against the whole request URL, query string included.
            /// </summary>
            private readonly string[] parts;

            public NotFoundFor(params string[] parts) => this.parts = parts;

            /// <summary>
            /// A match gets a 404 without any network call; any other request goes on to the stub
            /// as usual.
            /// </summary>
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) =>
                parts.Any(p => request.RequestUri.ToString().Contains(p))
                    ? Task.FromResult(new HttpResponseMessage(HttpStatusCode.NotFound) { Content = new StringContent("Not Found") })
                    : base.SendAsync(request, cancellationToken);
        }

        [Fact]
        public void AFailedPageOrDetailAnswerLeavesTheOtherEntries() => TestEnv.Ui(() =>
        {
            XNamespace v = "http://jvn.jp/vuldef/";
            using (MainForm form = TestEnv.NewMainForm())
            {
                // 55 copies of a recent entry make a second overview page.
                List<XElement> copies;
                lock (TestEnv.Stub.Data)
                {
                    XElement vulns = TestEnv.Stub.Data.Root.Element("vulnerabilities");
                    XElement recent = vulns.Elements().First(e => (string)e.Element(v + "VulinfoID") == "JVNDB-2026-005050");
                    // Each copy is an independent deep copy, so changing its id leaves the
                    // original entry alone.
                    copies = Enumerable.Range(1, 55).Select(i => new XElement(recent)).ToList();
                    for (int i = 0; i < copies.Count; i++)
                    {
                        // The ids run from JVNDB-2026-100000 (i = 0) to JVNDB-2026-100054, so none
                        // of them clashes with a stub entry.
                        copies[i].Element(v + "VulinfoID").Value = $"JVNDB-2026-1{i:D5}";
                    }
                    // With the copies added, the recent matches no longer fit on one 50-entry
                    // page, and the overview needs a second page starting at item 51.
                    vulns.Add(copies);
                }
                try
                {
                    // The second page and the detail request holding the first ten entries fail.
                    FormRetrieve retrieve = form.getFormRetrieve();
                    // The window covers the last five days and a single cpe. The handler fails the
                    // page-two request and the one detail request whose URL contains
                    // JVNDB-2026-005050.
                    RetrieveVul vul = new RetrieveVul(DateTime.Now.AddDays(-5), DateTime.Now, new List<string> { "cpe:/a:example:web_server" },
                        retrieve.GetDataTable("vul", true), new NotFoundFor("startItem=51", "JVNDB-2026-005050"), retrieve.GetVersion());

                    // The first page yields 50 entries; losing the ten in the failed detail
                    // request leaves 40.
                    Assert.Equal(40, vul.vul.Rows.Count);
                    Assert.DoesNotContain(vul.vul.AsEnumerable(), r => r["vulinfo_id"].ToString() == "JVNDB-2026-005050");
                }
                finally
                {
                    lock (TestEnv.Stub.Data)
                    {
                        copies.ForEach(c => c.Remove());
                    }
                }
            }
        });

        [Fact]
        public void TheStartRunStoresTheProductListAndTheAlerts() => TestEnv.Ui(() =>
        {
            using (MainForm form = TestEnv.NewMainForm())
            {
                // A return value of 0 means the startup run finished without error.
                Assert.Equal(0, form.getFormRetrieve().StartUpRetrieveAndReretrieve().returnValue);

                DataTable products = form.getClassData().getTable("jvn_ipedia_product").table;
                // Five is the number of products the stub serves; the next line checks one of them
                // field by field.
                Assert.Equal(5, products.Rows.Count);
                Assert.Contains(products.AsEnumerable(), r => r["cpe"].ToString() == "cpe:/a:sample:mail" && r["vendor_name"].ToString() == "Sample Soft" && r["product_name"].ToString() == "Sample Mail");
                Assert.True(File.Exists(".\\Plist.dat"));
                List<string> alerts = form.getClassData().getTable("alert").table.AsEnumerable().Select(r => r["alert_id"].ToString()).ToList();
                Assert.Equal(3, alerts.Count);
                // In a fresh database each of the three alerts has never been seen before, so
                // every one is labelled 新規.
                Assert.Equal(new[] { "新規", "新規", "新規" }, form.getFormRetrieve().GetNewUpdateStateAlert(alerts).newUpdateStates);
            }
        });

        [Fact]
        public void TheNoticeIsReadForThisVersionOnly() => TestEnv.Ui(() =>
        {
            _ = TestEnv.Stub;
            Assert.Contains("4.0.0.0", new RetrieveNotification(new System.Net.Http.HttpClientHandler(), "4.0.0.0").notification);
            // For any other version the notice comes back empty instead of holding a different
            // version's text.
            Assert.Equal("", new RetrieveNotification(new System.Net.Http.HttpClientHandler(), "4.1.0.0").notification);
        });

        [Fact]
        public void DataFeedReadsAYearsFeedForTheGroupsCpes() => TestEnv.Ui(() =>
        {
            using (MainForm form = TestEnv.NewMainForm())
            {
                FormRetrieve retrieve = form.getFormRetrieve();
                // A one-day window in early 2019 matches nothing through the regular query, which
                // the next assertion shows.
                RetrieveVul vul = new RetrieveVul(new DateTime(2019, 1, 1), new DateTime(2019, 1, 2), new List<string> { "cpe:/a:example:web_server" },
                    retrieve.GetDataTable("vul", true), retrieve.GetProxySetting(), retrieve.GetVersion());
                Assert.Equal(0, vul.vul.Rows.Count);

                // DataFeed reads the feed for the whole year and adds to the same vul table.
                vul.DataFeed(new DateTime(2019, 1, 1), new DateTime(2019, 12, 31));

                Assert.Equal(new[] { "JVNDB-2019-004211" }, vul.vul.AsEnumerable().Select(r => r["vulinfo_id"].ToString()));
                // The severity text is stored in Japanese as the feed gives it.
                Assert.Equal("重要", vul.vul.Rows[0]["cvssv3_baseseverity_ja"]);
            }
        });

        [Fact]
        public void NotFoundAndZeroCountMeanNoData() => TestEnv.Ui(() =>
        {
            using (MainForm form = TestEnv.NewMainForm())
            {
                RetrieveInfo missing = new RetrieveInfo("https://jvndb.jvn.jp/ja/feed/detail/jvndb_detail_2000.rdf", "file", new System.Net.Http.HttpClientHandler(), "4.0.0.0");
                // The stub has no 2000 detail feed, so its not-found answer must count as having
                // no data.
                Assert.False(FormRetrieve.CheckResponse(missing.ResponseText, missing.StatusCode));

                RetrieveInfo none = new RetrieveInfo("https://jvndb.jvn.jp/myjvn?method=getVulnOverviewList&feed=hnd&cpeName=cpe:/a:nobody:nothing", "api", new System.Net.Http.HttpClientHandler(), "4.0.0.0");
                // A cpe that matches nothing gives a result count of 0, which must also count as
                // having no data.
                Assert.Equal(0, FormRetrieve.ResultNum(none.ResponseText));
                Assert.False(FormRetrieve.CheckResponse(none.ResponseText, none.StatusCode));
            }
        });

        [Fact]
        public void AnUnreachableServiceGivesARetryableCode() => TestEnv.Ui(() =>
        {
            using (MainForm form = TestEnv.NewMainForm())
            {
                // The current service URL is saved so the finally block can restore it and later
                // tests can reach the stub again.
                string url = Environment.GetEnvironmentVariable(RetrieveInfo.JvnUrlSetting);
                // Nothing listens on port 1 of the loopback address, so every connection fails at
                // once.
                Environment.SetEnvironmentVariable(RetrieveInfo.JvnUrlSetting, "http://127.0.0.1:1");
                try
                {
                    var rs = form.getFormRetrieve().StartUpRetrieveAndReretrieve();
                    // Any code from 1 to 100 is accepted, together with FN_003, which names where
                    // the run failed.
                    Assert.InRange(rs.returnValue, 1, 100);
                    Assert.Equal("FN_003", rs.functionCode);
                }
                finally
                {
                    Environment.SetEnvironmentVariable(RetrieveInfo.JvnUrlSetting, url);
                }
            }
        });
    }
}
