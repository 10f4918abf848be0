// A stand-in for the MyJVN API of JVN iPedia (https://jvndb.jvn.jp), which these machines can't reach.
// It answers the calls mjcheck4 makes, computing each answer from the data set in data/myjvn.xml and the
// request: the vulnerability overview list and details, the yearly detail feed files, the alert list,
// the product list and the version-info file. Start it with the port to listen on (127.0.0.1 only),
// then point mjcheck4 at it with MJCHECK4_JVN_URL=http://127.0.0.1:PORT.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace MyJvnStub
{
    public class Server
    {
        static readonly XNamespace Vuldef = "http://jvn.jp/vuldef/";
        static readonly XNamespace Status = "http://jvndb.jvn.jp/myjvn/Status";
        static readonly XNamespace Sec = "http://jvn.jp/rss/mod_sec/3.0/";
        static readonly XNamespace Rdf = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
        static readonly XNamespace Rss = "http://purl.org/rss/1.0/";
        static readonly XNamespace Atom = "http://www.w3.org/2005/Atom";
        static readonly XNamespace Results = "http://jvndb.jvn.jp/myjvn/Results";

        readonly HttpListener listener = new HttpListener();

        /// <summary>The data set; tests may change it while the server runs (lock it first).</summary>
        public XDocument Data { get; }

        public Server(int port, string dataPath)
        {
            Data = XDocument.Load(dataPath);
            // "@-N HH:mm" stands for N days before today at that time in JST, so some entries are always recent.
            DateTime today = DateTime.UtcNow.AddHours(9).Date;
            foreach (XElement e in Data.Descendants().Where(e => !e.HasElements && e.Value.StartsWith("@")).ToList())
            {
                Match m = Regex.Match(e.Value, @"^@-(\d+) (\d\d:\d\d)$");
                e.Value = today.AddDays(-int.Parse(m.Groups[1].Value)).ToString("yyyy-MM-dd") + "T" + m.Groups[2].Value + "+09:00";
            }
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        }

        public void Start()
        {
            listener.Start();
            listener.BeginGetContext(OnRequest, null);
        }

        public void Stop() => listener.Close();

        void OnRequest(IAsyncResult ar)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(ar);
                listener.BeginGetContext(OnRequest, null);
            }
            catch (Exception)
            {
                return;
            }
            XDocument answer;
            lock (Data)
            {
                answer = Answer(context.Request.Url);
            }
            byte[] body = Encoding.UTF8.GetBytes(answer == null ? "Not Found" : answer.Declaration + answer.ToString());
            context.Response.StatusCode = answer == null ? 404 : 200;
            context.Response.ContentType = answer == null ? "text/plain; charset=utf-8" : "application/xml; charset=utf-8";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        XDocument Answer(Uri url)
        {
            Dictionary<string, string> query = url.Query.TrimStart('?').Split('&').Where(p => p.Contains("="))
                .GroupBy(p => p.Substring(0, p.IndexOf('='))).ToDictionary(g => g.Key, g => g.Last().Substring(g.Key.Length + 1));
            Match feed = Regex.Match(url.AbsolutePath, @"^/ja/feed/detail/jvndb_detail_(\d{4})\.rdf$");
            if (feed.Success)
            {
                List<XElement> entries = Vulinfos().Where(v => Date(v, "DateFirstPublished").Year == int.Parse(feed.Groups[1].Value)).ToList();
                return entries.Count == 0 ? null : VuldefDocument(entries, "getVulnDetailInfo");
            }
            if (url.AbsolutePath == "/apis/myjvn/versioninfo/mjcheck4_versioninfo.xml")
            {
                return new XDocument(new XDeclaration("1.0", "utf-8", null), new XElement(Data.Root.Element("versioninfo")));
            }
            if (url.AbsolutePath != "/myjvn" || !query.TryGetValue("method", out string method))
            {
                return null;
            }
            switch (method)
            {
                case "getVulnOverviewList":
                    return OverviewList(query);
                case "getVulnDetailInfo":
                    List<string> ids = Uri.UnescapeDataString(query["vulnId"]).Split('+').ToList();
                    return VuldefDocument(Vulinfos().Where(v => ids.Contains((string)v.Element(Vuldef + "VulinfoID"))).ToList(), method);
                case "getAlertList":
                    return AlertList(query);
                case "getProductList":
                    return ProductList(query);
            }
            return null;
        }

        IEnumerable<XElement> Vulinfos() => Data.Root.Element("vulnerabilities").Elements(Vuldef + "Vulinfo");

        static DateTimeOffset Date(XElement vulinfo, string name) =>
            DateTimeOffset.Parse((string)vulinfo.Descendants(Vuldef + name).First(), CultureInfo.InvariantCulture);

        static DateTime? QueryDate(Dictionary<string, string> query, string prefix)
        {
            if (!query.ContainsKey(prefix + "Y")) return null;
            return new DateTime(int.Parse(query[prefix + "Y"]), int.Parse(query[prefix + "M"]), int.Parse(query[prefix + "D"]));
        }

        static int Number(Dictionary<string, string> query, string name, int otherwise) =>
            query.TryGetValue(name, out string value) ? int.Parse(value) : otherwise;

        /// <summary>The entries of one page, from startItem (1-based) on, and the status element for the whole list.</summary>
        static (List<T> page, XElement status) Page<T>(List<T> all, Dictionary<string, string> query, string method, int max)
        {
            int start = Number(query, "startItem", 1);
            int count = Math.Min(Number(query, "maxCountItem", max), max);
            List<T> page = all.Skip(start - 1).Take(count).ToList();
            XElement status = new XElement(Status + "Status", new XAttribute("version", "3.3"), new XAttribute("method", method),
                new XAttribute("retCd", "0"), new XAttribute("retMax", count), new XAttribute("errCd", ""), new XAttribute("errMsg", ""),
                new XAttribute("totalRes", all.Count), new XAttribute("totalResRet", page.Count), new XAttribute("firstRes", start));
            return (page, status);
        }

        XDocument OverviewList(Dictionary<string, string> query)
        {
            // The client joins CPEs with '+', encodes '+' and '*' inside a CPE, then encodes every '%' again.
            List<string> cpes = query.TryGetValue("cpeName", out string cpeName)
                ? cpeName.Split('+').Select(c => Uri.UnescapeDataString(Uri.UnescapeDataString(c)).ToLowerInvariant()).ToList()
                : new List<string>();
            DateTime? start = QueryDate(query, "datePublishedStart");
            DateTime? end = QueryDate(query, "datePublishedEnd");
            DateTime? publicEnd = QueryDate(query, "datePublicEnd");
            List<XElement> matching = Vulinfos().Where(v =>
                    (cpes.Count == 0 || v.Descendants(Vuldef + "Cpe").Any(c => cpes.Any(q => ((string)c).ToLowerInvariant().StartsWith(q))))
                    && (start == null || Date(v, "DateLastUpdated").Date >= start)
                    && (end == null || Date(v, "DateLastUpdated").Date <= end)
                    && (publicEnd == null || Date(v, "DatePublic").Date <= publicEnd))
                .OrderByDescending(v => Date(v, "DateLastUpdated")).ToList();
            (List<XElement> page, XElement status) = Page(matching, query, "getVulnOverviewList", 50);
            return new XDocument(new XDeclaration("1.0", "utf-8", null),
                new XElement(Rdf + "RDF", new XAttribute(XNamespace.Xmlns + "rdf", Rdf), new XAttribute("xmlns", Rss),
                    new XAttribute(XNamespace.Xmlns + "sec", Sec), new XAttribute(XNamespace.Xmlns + "status", Status),
                    new XElement(Rss + "channel", new XElement(Rss + "title", "JVNDB Vulnerability Overview")),
                    page.Select(v =>
                    {
                        string id = (string)v.Element(Vuldef + "VulinfoID");
                        string link = $"https://jvndb.jvn.jp/ja/contents/{id.Split('-')[1]}/{id}.html";
                        return new XElement(Rss + "item", new XAttribute(Rdf + "about", link),
                            new XElement(Rss + "title", (string)v.Descendants(Vuldef + "Title").First()),
                            new XElement(Rss + "link", link),
                            new XElement(Sec + "identifier", id));
                    }),
                    status));
        }

        static XDocument VuldefDocument(List<XElement> entries, string method)
        {
            (List<XElement> page, XElement status) = Page(entries, new Dictionary<string, string>(), method, int.MaxValue);
            return new XDocument(new XDeclaration("1.0", "utf-8", null),
                new XElement(Vuldef + "VULDEF-Document", new XAttribute(XNamespace.Xmlns + "status", Status), page.Select(e => new XElement(e)), status));
        }

        XDocument AlertList(Dictionary<string, string> query)
        {
            List<XElement> matching = Data.Root.Element("alerts").Elements("alert").Where(a =>
                    (!query.ContainsKey("datePublished") || DateTimeOffset.Parse((string)a.Element("updated")).Year == int.Parse(query["datePublished"]))
                    && (!query.ContainsKey("dateFirstPublished") || DateTimeOffset.Parse((string)a.Element("published")).Year == int.Parse(query["dateFirstPublished"])))
                .OrderByDescending(a => DateTimeOffset.Parse((string)a.Element("updated"))).ToList();
            (List<XElement> page, XElement status) = Page(matching, query, "getAlertList", 50);
            return new XDocument(new XDeclaration("1.0", "utf-8", null),
                new XElement(Atom + "feed", new XAttribute(XNamespace.Xmlns + "sec", Sec), new XAttribute(XNamespace.Xmlns + "status", Status),
                    new XElement(Atom + "title", "JVN iPedia 注意警戒情報"),
                    page.Select(a => new XElement(Atom + "entry",
                        new XElement(Atom + "id", (string)a.Attribute("id")),
                        new XElement(Atom + "title", (string)a.Element("title")),
                        new XElement(Atom + "category", new XAttribute("term", (string)a.Attribute("level"))),
                        new XElement(Atom + "content", (string)a.Element("item")),
                        new XElement(Atom + "published", (string)a.Element("published")),
                        new XElement(Atom + "updated", (string)a.Element("updated")))),
                    status));
        }

        XDocument ProductList(Dictionary<string, string> query)
        {
            // This stub ignores filters such as keyword and always lists every product in the data
            // set. Each Vendor and Product carries only a name and a CPE, without the vid and pid
            // attributes that the MyJVN API adds.
            List<XElement> products = Data.Root.Element("products").Elements("vendor").SelectMany(v => v.Elements("product")).ToList();
            (List<XElement> page, XElement status) = Page(products, query, "getProductList", 10000);
            return new XDocument(new XDeclaration("1.0", "utf-8", null),
                new XElement(Results + "Result", new XAttribute(XNamespace.Xmlns + "status", Status),
                    new XElement(Results + "VendorInfo",
                        page.GroupBy(p => p.Parent).Select(g => new XElement(Results + "Vendor",
                            new XAttribute("vname", (string)g.Key.Attribute("name")), new XAttribute("cpe", (string)g.Key.Attribute("cpe")),
                            g.Select(p => new XElement(Results + "Product",
                                new XAttribute("pname", (string)p.Attribute("name")), new XAttribute("cpe", (string)p.Attribute("cpe"))))))),
                    status));
        }
    }

    static class Program
    {
        static void Main(string[] args)
        {
            string dataPath = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "myjvn.xml");
            Server server = new Server(int.Parse(args[0]), dataPath);
            server.Start();
            Console.WriteLine($"MyJVN stand-in listening on http://127.0.0.1:{args[0]}/");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }
    }
}
