/*
 * Fills the vul DataTable with vulnerability details for a set of CPEs published within a date
 * range, doing all the work from the constructor. Execute picks a path. For short ranges or small
 * hit counts, each CPE group goes through API, which pages the overview list, collects
 * vulnerability IDs and fetches details in batches. Otherwise DataFeed combines recent API results
 * with yearly detail feed files, cached as zips under the working directory. Every path ends in
 * ExtractDetail, which parses detail XML into new rows of the shared table and skips IDs already
 * present; the constructor then passes the table through FormRetrieve.CheckDatetimeRange.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Xml;

namespace mjcheck4
{
    /// <summary>
    /// The vul table passed in is modified in place and exposed again through vul, so its rows must
    /// carry every column that ExtractDetail writes, such as vulinfo_id, link, cvss and solution.
    /// </summary>
    public class RetrieveVul
    {
        /// <summary>
        /// Rows already in the table act as the set of IDs not to add again. cpesBelongsToVulGroup
        /// drives both request grouping and, on the data-feed path, row filtering, so its entries
        /// should be lowercase to match.
        /// </summary>
        public RetrieveVul(DateTime startDatetime, DateTime endDatetime,
            List<string> cpesBelongsToVulGroup, DataTable vul, HttpClientHandler httpClientHandler, string version)
        {
            _startDatetime = startDatetime;
            _endDatetime = endDatetime;
            _cpesBelongsToVulGroup = cpesBelongsToVulGroup;
            _httpClientHandler = httpClientHandler;
            _version = version;
            this.vul = vul;
            Execute();
            // The range filter runs after Execute, so rows from every path go through it,
            // including rows from whole-year feed files that reach well beyond the requested
            // range.
            this.vul = FormRetrieve.CheckDatetimeRange(this.vul, _startDatetime, _endDatetime);
        }

        /// <summary>
        /// Shared output table: ExtractDetail appends to it during Execute, and the constructor
        /// then replaces it with the table CheckDatetimeRange returns.
        /// </summary>
        public DataTable vul { get; private set; }

        private DateTime _startDatetime { get; }
        public DateTime _endDatetime { get; }
        public List<string> _cpesBelongsToVulGroup { get; }
        private HttpClientHandler _httpClientHandler { get; }
        private string _version { get; }
        //データフィードファイルを取得する公開年の始点
        private static readonly int _datafeedPublishStartYear = 1998;
        //積極的にデータフィードファイルを利用する拡張機能のしきい値
        private static readonly int _datafeedUseThreasholdDays = 10;
        /// <summary>
        /// Summed hit count across all CPE groups at or below which the API alone is used; the
        /// comparison in Execute is inclusive, so exactly 1000 hits stays on the API path.
        /// </summary>
        private static readonly int _datafeedUseThreasholdTotalResult = 1000;
        //1ページあたりの脆弱性件数(API)
        private static readonly int _overviewResultsPerPage = 50;
        /// <summary>
        /// Number of vulnerability IDs sent per getVulnDetailInfo request in APIDetail.
        /// </summary>
        private static readonly int _detailResultsPerPage = 10;
        /// <summary>
        /// Exclusive upper bound on the summed CPE string lengths in one group in SplitCpes; the
        /// '+' separators and the later escaping are not counted.
        /// </summary>
        private static readonly int _cpesPerRequestLength = 3500;
        /// <summary>
        /// Age in calendar days at which GetStoredDataFeedFile deletes a cached feed zip.
        /// </summary>
        private static readonly int _datafeedCreationInterval = 7;

        private void Execute()
        {
            // Each group becomes a separate overview query, so results from different groups are
            // merged only through the shared table.
            List<List<string>> cpesGroups = SplitCpes(_cpesBelongsToVulGroup);
            //取得の範囲が指定より短い場合
            string url;
            // The span is counted on dates only, so times of day are ignored: 1 May 23:00 to 11
            // May 01:00 counts as 10 days and stays on the API path.
            if ((_endDatetime.Date - _startDatetime.Date).Days <= _datafeedUseThreasholdDays)
            {
                foreach (List<string> cpes in cpesGroups)
                {
                    url = MakeGetOverViewListUrl(_startDatetime, _endDatetime, cpes);
                    API(url);
                }
                return;
            }
            //結果数が指定より少ない場合
            int resultNum = 0;
            // Counting pass: one overview request per group, adding the total hit count of each
            // valid response; a group whose response fails adds zero.
            foreach (List<string> cpes in cpesGroups)
            {
                url = MakeGetOverViewListUrl(_startDatetime, _endDatetime, cpes);
                RetrieveInfo retrieve = new RetrieveInfo(url, "api", _httpClientHandler, _version);
                if (FormRetrieve.CheckResponse(retrieve.ResponseText, retrieve.StatusCode))
                {
                    resultNum += FormRetrieve.ResultNum(retrieve.ResponseText);
                }
            }
            // These first pages are requested again inside API; the counting responses are not
            // reused.
            if (resultNum <= _datafeedUseThreasholdTotalResult)
            {
                foreach (List<string> cpes in cpesGroups)
                {
                    url = MakeGetOverViewListUrl(_startDatetime, _endDatetime, cpes);
                    API(url);
                }
                return;
            }
            //データフィードファイルを使う
            DataFeed(_startDatetime, _endDatetime);
        }

        //指定された期間が10日超やヒット件数が1000超の場合，データフィードファイルを用いて情報を取得する
        public void DataFeed(DateTime startDatetime, DateTime endDatetime)
        {
            string url; int startPublishYear; int endPublishYear;

            List<List<string>> cpesGroups = SplitCpes(_cpesBelongsToVulGroup);
            // The range is split ten days before its end. The API covers boundary through end,
            // feed files cover whole publication years from the start year through the boundary's
            // year, and a last overview query covers the earlier part. Example: start 2020-03-01
            // and end 2023-05-20 give boundary 2023-05-10 and four feed files, 2020 to 2023.
            DateTime boundary = endDatetime.AddDays(-_datafeedUseThreasholdDays);
            //指定期間末尾から10日前までの情報をオンラインから取得する
            foreach (List<string> cpes in cpesGroups)
            {
                url = MakeGetOverViewListUrl(boundary, endDatetime, cpes);
                API(url);
            }

            startPublishYear = startDatetime.Year;
            endPublishYear = boundary.Year;
            // Feed files are requested no earlier than 1998, so a start year of 1990 becomes 1998.
            if (startPublishYear < _datafeedPublishStartYear) { startPublishYear = _datafeedPublishStartYear; }

            //y年公開の脆弱性情報について
            for (int i = 0; i < endPublishYear - startPublishYear + 1; i++)
            {
                int year = startPublishYear + i;
                url = MakeDataFeedFileDownloadUrl(year);
                // A cached copy replaces the download when it is present, fresh and parsable; null
                // covers absent, expired and broken copies alike.
                string storedData = GetStoredDataFeedFile(url);
                if (storedData != null)
                {
                    // A feed file holds every vulnerability of its year, so the CPE list goes to
                    // ExtractDetail for filtering, unlike the API path, where the query itself
                    // carries the CPEs.
                    ExtractDetail(storedData, _cpesBelongsToVulGroup);
                }
                else
                {
                    RetrieveInfo retrieve = new RetrieveInfo(url, "file", _httpClientHandler, _version);
                    if (FormRetrieve.CheckResponse(retrieve.ResponseText, retrieve.StatusCode))
                    {
                        // Extraction runs before storing, so an exception while parsing leaves no
                        // cache entry behind.
                        ExtractDetail(retrieve.ResponseText, _cpesBelongsToVulGroup);
                        /*1週間保存する*/
                        StoreDataFeedFile(retrieve.ResponseText, url);
                    }
                }
            }
            foreach (List<string> cpes in cpesGroups)
            {
                // The earlier part uses MakeGetOverViewListUrlPublic from start to boundary and is
                // fetched through API, which applies no CPE filter to rows.
                url = MakeGetOverViewListUrlPublic(startDatetime, boundary, cpes);
                API(url);
            }
        }

        /// <summary>
        /// Greedy grouping in input order: a CPE joins the current group while the running length
        /// stays below 3500, otherwise it starts a new group. Example with lengths 2000, 1000 and
        /// 600: the first two sum to 3000 and share a group, 3600 is not below the limit, so 600
        /// starts a second group. An empty list yields no groups and so no requests.
        /// </summary>
        private List<List<string>> SplitCpes(List<string> cpes)
        {
            List<List<string>> cpesGroups = new List<List<string>>();
            List<string> group = new List<string>();
            int count = 0;
            foreach (string cpe in cpes)
            {
                if (count + cpe.Length < _cpesPerRequestLength)
                {
                    group.Add(cpe);
                    count += cpe.Length;
                }
                else
                {
                    cpesGroups.Add(group);
                    count = cpe.Length;
                    group = new List<string>() { cpe };
                }
            }
            if (group.Count() > 0)
            {
                cpesGroups.Add(group);
            }
            return cpesGroups;
        }

        /// <summary>
        /// Writes the downloaded text as a single zip entry named after the last URL segment, so
        /// jvndb_detail_2021.rdf is stored as data_feed\jvndb_detail_2021.zip under the current
        /// working directory, the path GetStoredDataFeedFile looks for.
        /// </summary>
        private void StoreDataFeedFile(string text, string url)
        {
            string[] urlElements = url.Split('/');
            string fileName = urlElements[urlElements.Length - 1];

            string dataFeedFolderPath = Directory.GetCurrentDirectory() + @"\data_feed";
            string filePath = Directory.GetCurrentDirectory() + @"\data_feed" + @"\" + fileName;

            if (!Directory.Exists(dataFeedFolderPath))
            {
                Directory.CreateDirectory(dataFeedFolderPath);
            }
            string zipFilePath = filePath.Replace(".rdf", ".zip");

            // FileMode.CreateNew throws if the zip already exists; DataFeed calls this only after
            // GetStoredDataFeedFile returned null, and on each null path that method has either
            // found no file or deleted it.
            using (FileStream zipToOpen = new FileStream(zipFilePath, FileMode.CreateNew))
            {
                using (ZipArchive archive = new ZipArchive(zipToOpen, ZipArchiveMode.Update))
                {
                    ZipArchiveEntry xmlEntry = archive.CreateEntry(fileName);
                    using (StreamWriter streamWriter = new StreamWriter(xmlEntry.Open()))
                    {
                        streamWriter.Write(text);
                    }
                }
            }
            // GetStoredDataFeedFile ages the cache by this creation time, so it is set to now
            // explicitly; a failure to set it is ignored and the file keeps the time the file
            // system gave it.
            try
            {
                //更新タイムスタンプ
                File.SetCreationTime(zipFilePath, DateTime.Now);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns the feed XML from the cached zip for the URL, or null. A missing folder or file
        /// gives null. An existing zip is deleted, and null returned, when it is at least seven
        /// calendar days old, when a Sunday lies strictly between its creation day and today, or
        /// when its content is not well-formed XML.
        /// </summary>
        private string GetStoredDataFeedFile(string url)
        {
            /*1. 一旦全ファイルを取得 2.urlと比較して一致するものを採用 */

            /*最終更新が7日以上前の場合，削除する．ファイルがない場合このメソッドはnullを返す*/

            List<String> fileNames = new List<string>();
            /*ファイル格納パス　data_feed*/
            string dataFeedFolderPath = Directory.GetCurrentDirectory() + @"\data_feed";
            if (!Directory.Exists(dataFeedFolderPath)) { return null; }

            DirectoryInfo dataFeedFolder = new DirectoryInfo(dataFeedFolderPath);

            // 指定したディレクトリ以下に含まれるすべてのファイル名を取得
            foreach (FileInfo file in dataFeedFolder.GetFiles())
            {
                fileNames.Add(file.FullName);
            }
            string[] urlElements = url.Split('/');
            string fileName = urlElements[urlElements.Length - 1];

            string storedFilePath = (Directory.GetCurrentDirectory() + @"\data_feed" + @"\" + fileName).Replace(".rdf", ".zip");

            // Membership is an exact full-path string match against the directory listing.
            if (fileNames.Contains(storedFilePath))
            {
                DateTime createdDate = File.GetCreationTime(storedFilePath);
                DateTime now = DateTime.Now;
                // Age counts calendar days, so a file created at 23:59 is one day old a minute
                // later and is dropped from the seventh day on.
                int diffDays = (now.Date - createdDate.Date).Days;
                if (diffDays >= _datafeedCreationInterval)
                {
                    File.Delete(storedFilePath); return null;
                }

                List<string> weekdays = new List<string>();
                // The loop covers only the days strictly between creation and today. Example:
                // created Friday and checked Monday gives diffDays 3, and i runs 1 to 2 giving
                // Saturday and Sunday, so the cache is dropped. Created Saturday and checked
                // Sunday gives diffDays 1, an empty loop, and the cache is kept.
                for (int i = 1; i < diffDays; i++)
                {
                    // The abbreviated day name is taken in Japanese, so 日 matches under any culture.
                    weekdays.Add(createdDate.AddDays(i).ToString("ddd", System.Globalization.CultureInfo.GetCultureInfo("ja-JP")));
                }
                if (weekdays.Contains("日"))
                {
                    File.Delete(storedFilePath);
                    return null;
                }

                // The entry name is the .rdf file name written by StoreDataFeedFile, and its text
                // is read as UTF-8.
                using (ZipArchive archive = ZipFile.OpenRead(storedFilePath))
                {
                    using (StreamReader reader = new StreamReader(archive.GetEntry(fileName).Open(), Encoding.GetEncoding("utf-8")))
                    {
                        string wholeDetailXml = reader.ReadToEnd();
                        if (CheckDataFeed(wholeDetailXml))
                        {
                            return wholeDetailXml;
                        }
                    }
                }
                // Reached only when the content failed CheckDataFeed; the zip is removed so the
                // caller downloads the file again.
                File.Delete(storedFilePath);
            }
            return null;
        }
        
        /// <summary>
        /// Returns true exactly when the text parses as a well-formed XML document; structure and
        /// element names are not checked.
        /// </summary>
        public bool CheckDataFeed(string detailXml)
        {
            //致命的なデータ形式崩れ・他形式のファイルでないかを確認する
            try
            {
                XmlDocument detailDoc = new XmlDocument();
                detailDoc.LoadXml(detailXml);
            }
            catch (XmlException)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs the overview-then-detail chain for one query URL; overviewXmls actually holds
        /// vulnerability IDs, since APIOverview returns ExtractVulinfoIds' output. The empty target
        /// list makes ExtractDetail keep every returned vulnerability.
        /// </summary>
        public void API(string url)
        {
            List<string> overviewXmls = APIOverview(url);
            List<string> cpes = new List<string>();
            APIDetail(overviewXmls, cpes);
        }

        /// <summary>
        /// Fetches the first page, reads its total hit count, then requests the remaining pages by
        /// startItem offset; a failed first page yields an empty list and no further requests.
        /// </summary>
        private List<string> APIOverview(string url)
        {
            List<string> overviewXmls = new List<string>();

            RetrieveInfo retrieve = new RetrieveInfo(url, "api", _httpClientHandler, _version);
            if (!FormRetrieve.CheckResponse(retrieve.ResponseText, retrieve.StatusCode))
            {
                return overviewXmls;
            }
            overviewXmls.Add(retrieve.ResponseText);

            int resultNum = FormRetrieve.ResultNum(retrieve.ResponseText);

            if (resultNum > _overviewResultsPerPage)
            {
                // The number of extra pages is the ceiling of hits over 50, minus the first page.
                // Example: 120 hits give 2 remainder 20, so 3 pages, 2 of them additional,
                // starting at items 51 and 101.
                int additionalPageQuotient = Math.DivRem(resultNum, _overviewResultsPerPage, out int additionalPageRemainder);
                if (additionalPageRemainder > 0)
                {
                    additionalPageQuotient += 1;
                }
                additionalPageQuotient -= 1;
                for (int pageCount = 0; pageCount < additionalPageQuotient; pageCount++)
                {                  
                    // startItem is 1-based, so additional page 0 starts at item 51.
                    int startItem = _overviewResultsPerPage * (pageCount + 1) + 1;
                    RetrieveInfo nextRetrieve = new RetrieveInfo(url + $"&startItem={startItem}", "api", _httpClientHandler, _version);
                    // A failed page is left out, as a failed first page is.
                    if (FormRetrieve.CheckResponse(nextRetrieve.ResponseText, nextRetrieve.StatusCode))
                    {
                        overviewXmls.Add(nextRetrieve.ResponseText);
                    }
                }
            }
            return ExtractVulinfoIds(overviewXmls);
        }

        /// <summary>
        /// Parses each overview page and takes the text of the last child of every identifier
        /// element in the mod_sec namespace, in page order; duplicates across pages are kept.
        /// </summary>
        public List<string> ExtractVulinfoIds(List<string> overviewXmls)
        {
            List<string> vulinfo_ids = new List<string>();
            foreach (string overviewXml in overviewXmls)
            {
                XmlDocument xml = new XmlDocument();
                xml.LoadXml(overviewXml);
                XmlNamespaceManager nsmgr = new XmlNamespaceManager(xml.NameTable);
                nsmgr.AddNamespace("ns0", "http://jvn.jp/rss/mod_sec/3.0/");
                foreach (XmlNode node in xml.DocumentElement.SelectNodes(".//ns0:identifier", nsmgr))
                {
                    string vulinfo_id = node.LastChild.InnerText;
                    vulinfo_ids.Add(vulinfo_id);
                }
            }
            return vulinfo_ids;
        }

        /// <summary>
        /// Sends the IDs to getVulnDetailInfo in batches of ten joined with '+' and passes each
        /// valid response, with cpes_target, to ExtractDetail. Example: 23 IDs give 2 remainder 3,
        /// so three requests of 10, 10 and 3 IDs; zero IDs give no request.
        /// </summary>
        private void APIDetail(List<string> vulinfo_ids, List<string> cpes_target)
        {
            string apiUrl = @"https://jvndb.jvn.jp/myjvn?method=getVulnDetailInfo&feed=hnd&vulnId=";

            int numOfVul = vulinfo_ids.Count;
            int mod;
            int iteration = Math.DivRem(numOfVul, _detailResultsPerPage, out mod);
            if (mod > 0)
            {
                iteration += 1;
            }
            for (int count = 0; count < iteration; count++)
            {
                int startIndex = _detailResultsPerPage * count;
                List<string> queries = new List<string>();
                for (int i = 0; i < _detailResultsPerPage; i++)
                {
                    // Ends the last, shorter batch at the end of the list.
                    if (startIndex + i >= numOfVul)
                    {
                        break;
                    }
                    queries.Add(vulinfo_ids[startIndex + i]);
                }
                RetrieveInfo retrieve = new RetrieveInfo(apiUrl + string.Join("+", queries), "api", _httpClientHandler, _version);

                if (FormRetrieve.CheckResponse(retrieve.ResponseText, retrieve.StatusCode))
                {
                    ExtractDetail(retrieve.ResponseText, cpes_target);
                }
            }
        }

        /// <summary>
        /// Parses one detail document in the vuldef namespace and appends one row per Vulinfo
        /// element whose ID is not already in vul. A column is filled only where its source element
        /// exists and parses, so missing data leaves the column unset. When cpesTarget is
        /// non-empty, a vulnerability is kept only if one of its lowercased affected CPEs is in the
        /// list.
        /// </summary>
        public void ExtractDetail(string detailXml, List<string> cpesTarget)
        {            
            string root = "http://jvn.jp/vuldef/";

            XmlDocument detailDoc = new XmlDocument();
            detailDoc.LoadXml(detailXml);

            XmlNamespaceManager nsmgr = new XmlNamespaceManager(detailDoc.NameTable);
            nsmgr.AddNamespace("ns0", root);

            //データ取得開始 vulinfodataを大きく分けたところに相当し，細かい要素を含む vuldata=延べ脆弱性情報
            XmlNodeList detailXmlList = detailDoc.DocumentElement.SelectNodes(".//ns0:Vulinfo", nsmgr);

            // The snapshot of IDs is taken once per call; rows added during this call are not in
            // it.
            List<string> existingIds = vul.AsEnumerable().Select(r => r["vulinfo_id"].ToString()).ToList();

            foreach (XmlNode node in detailXmlList)
            {
                // The row reaches the table only through Rows.Add at the end of the loop, so rows
                // for skipped vulnerabilities are discarded.
                DataRow row = vul.NewRow();
                string vulinfo_id = node.SelectSingleNode(".//ns0:VulinfoID", nsmgr).InnerText;
                if (vulinfo_id == null | existingIds.Contains(vulinfo_id)) continue;
                row["vulinfo_id"] = vulinfo_id;
                // The link path uses the second '-'-separated part of the ID; for an ID shaped
                // X-2023-000001 that part is 2023.
                string vulinfoIdSuffix = vulinfo_id.Split('-')[1];
                string link = $"https://jvndb.jvn.jp/ja/contents/{vulinfoIdSuffix}/{vulinfo_id}.html";
                row["link"] = link;

                //初回公開日
                string date_first_pub_str = FormRetrieve.GetInnerText($".//ns0:DateFirstPublished", node, nsmgr);
                // A null or unparsable date string leaves both the timestamp column and the
                // date-only column unset; the date-only column takes the same value truncated to
                // midnight.
                if (DateTime.TryParse(date_first_pub_str, out DateTime datetime_first_pub))
                {
                    row["datetime_first_published"] = datetime_first_pub;
                    row["date_first_published"] = datetime_first_pub.Date;
                }

                //更新日
                string date_last_update_str = FormRetrieve.GetInnerText($".//ns0:DateLastUpdated", node, nsmgr);
                if (DateTime.TryParse(date_last_update_str, out DateTime datetime_last_update))
                {
                    row["datetime_last_updated"] = datetime_last_update;
                    row["date_last_updated"] = datetime_last_update.Date;
                }

                //公開日
                string date_disclosure_str = FormRetrieve.GetInnerText($".//ns0:DatePublic", node, nsmgr);
                if (DateTime.TryParse(date_disclosure_str, out DateTime datetime_disclosure))
                {
                    row["datetime_public"] = datetime_disclosure;
                    row["date_public"] = datetime_disclosure.Date;
                }

                //影響を受けるシステム
                XmlNode affectedNode = node.SelectSingleNode(".//ns0:VulinfoData/ns0:Affected", nsmgr);                

                //cpeを提示している脆弱性で，cpeの対象に含まれているものを拡張の対象に含める.
                if (cpesTarget.Count != 0)
                {
                    // Matching is exact string equality against the lowercased CPEs of the
                    // document, so target entries must already be lowercase. On this path a
                    // vulnerability with no Affected node or no CPE entries is skipped.
                    bool isTarget = false;
                    List<string> cpesInVul = new List<string>();
                    if (affectedNode == null) { continue; }
                    foreach (XmlNode affectedItemNode in affectedNode.SelectNodes(".//ns0:AffectedItem", nsmgr))
                    {
                        string cpe = FormRetrieve.GetInnerText(".//ns0:Cpe", affectedItemNode, nsmgr);
                        if (cpe != null) cpesInVul.Add(cpe.ToLower());
                    }
                    if (cpesInVul.Count != 0)
                    {
                        foreach (string cpe in cpesInVul)
                        {
                            if (cpesTarget.Contains(cpe))
                            {
                                isTarget = true;
                                break;
                            }
                        }
                    }
                    if (!isTarget) continue;
                }

                //更新履歴
                List<string> updateHistoryInfo = new List<string>();
                // Each HistoryItem that has a description adds one entry in document order; items
                // without one are left out.
                foreach (XmlNode historyItemNode in node.SelectNodes(".//ns0:HistoryItem", nsmgr))
                {
                    string historyDesc = FormRetrieve.GetInnerText($".//ns0:Description", historyItemNode, nsmgr);
                    if (historyDesc != null)
                    {
                        //改行コードをエスケープ解除する
                        updateHistoryInfo.Add(historyDesc.Replace(@"\n", "\n"));
                    }
                }
                if (updateHistoryInfo.Count > 0)
                {
                    row["update_history"] = string.Join("\n", updateHistoryInfo);
                }

                //ベンダーが表示しているタイトル
                string title = FormRetrieve.GetInnerText($".//ns0:VulinfoData/ns0:Title", node, nsmgr);
                if (title != null)
                {
                    row["title"] = title;
                }

                //概要を取得する
                string vendorInfoOverView = FormRetrieve.GetInnerText($".//ns0:VulinfoData/ns0:VulinfoDescription/ns0:Overview", node, nsmgr);
                if (vendorInfoOverView != null)
                {
                    row["description"] = vendorInfoOverView;
                }

                //影響を受ける製品名を取得する
                Dictionary<string, List<string>> affectedInfoDict = new Dictionary<string, List<string>>();
                if (affectedNode != null)
                {
                    foreach (XmlNode affectedItemNode in affectedNode.SelectNodes(".//ns0:AffectedItem", nsmgr))
                    {
                        string vendorName = FormRetrieve.GetInnerText($".//ns0:Name", affectedItemNode, nsmgr);
                        string productName = FormRetrieve.GetInnerText($".//ns0:ProductName", affectedItemNode, nsmgr);
                        string versionNumber = FormRetrieve.GetInnerText($".//ns0:VersionNumber", affectedItemNode, nsmgr);

                        string affectedInfo = $"　・{productName}";
                        if (versionNumber != null)
                        {
                            affectedInfo += $" {versionNumber}";
                        }

                        if (affectedInfoDict.Keys.Contains(vendorName))
                        {
                            affectedInfoDict[vendorName].Add(affectedInfo);
                        }
                        else
                        {
                            affectedInfoDict.Add(vendorName, new List<string>() { affectedInfo });
                        }
                    }
                    if (affectedInfoDict.Count != 0)
                    {
                        List<string> affectedInfos = new List<string>();
                        foreach (KeyValuePair<string, List<string>> pair in affectedInfoDict)
                        {
                            string aff = pair.Key + "\n" + string.Join("\n", pair.Value);
                            affectedInfos.Add(aff);
                        }
                        row["affected"] = string.Join("\n", affectedInfos);
                    }
                }

                //参考情報
                List<string> cveInfo = new List<string>();
                // The advisory RelatedItem set is read twice. CVE entries go to cve as ID and URL
                // lines, and every other advisory that has name, ID and URL goes to reference as
                // 'name: ID' followed by the URL.
                XmlNodeList relatedItemNodes = node.SelectNodes(".//ns0:VulinfoData/ns0:Related/ns0:RelatedItem[@type='advisory']", nsmgr);
                if (relatedItemNodes != null)
                {
                    foreach (XmlNode relatedItemNode in relatedItemNodes)
                    {
                        string relatedName = FormRetrieve.GetInnerText($".//ns0:Name", relatedItemNode, nsmgr);
                        string relatedId = FormRetrieve.GetInnerText($".//ns0:VulinfoID", relatedItemNode, nsmgr);
                        string url = FormRetrieve.GetInnerText($".//ns0:URL", relatedItemNode, nsmgr);
                        if (relatedId != null && relatedName == "Common Vulnerabilities and Exposures (CVE)")
                        {
                            cveInfo.Add(relatedId + "\n" + url);
                        }
                    }
                    if (cveInfo.Count != 0)
                    {
                        row["cve"] = string.Join("\n", cveInfo);
                    }
                }

                List<string> sourceInfo = new List<string>();
                if (relatedItemNodes != null)
                {
                    foreach (XmlNode relatedItemNode in relatedItemNodes)
                    {
                        string relatedName = FormRetrieve.GetInnerText($".//ns0:Name", relatedItemNode, nsmgr);
                        string relatedId = FormRetrieve.GetInnerText($".//ns0:VulinfoID", relatedItemNode, nsmgr);
                        string url = FormRetrieve.GetInnerText($".//ns0:URL", relatedItemNode, nsmgr);
                        if (relatedName != "Common Vulnerabilities and Exposures (CVE)" && relatedName != null & relatedId != null & url != null)
                            sourceInfo.Add(relatedName + ": " + relatedId + "\n" + url);
                    }
                    if (sourceInfo.Count != 0)
                    {
                        row["reference"] = string.Join("\n", sourceInfo);
                    }
                }

                // A CWE entry needs name, ID, URL and title all present and is written as 'ID:
                // title' followed by the URL.
                XmlNodeList cweNodes = node.SelectNodes(".//ns0:VulinfoData/ns0:Related/ns0:RelatedItem[@type='cwe']", nsmgr);
                List<string> cweInfo = new List<string>();
                if (cweNodes != null)
                {
                    foreach (XmlNode relatedItemNode in cweNodes)
                    {
                        string relatedName = FormRetrieve.GetInnerText($".//ns0:Name", relatedItemNode, nsmgr);
                        string relatedId = FormRetrieve.GetInnerText($".//ns0:VulinfoID", relatedItemNode, nsmgr);
                        string url = FormRetrieve.GetInnerText($".//ns0:URL", relatedItemNode, nsmgr);
                        string vulnerabilityTitle = FormRetrieve.GetInnerText($".//ns0:Title", relatedItemNode, nsmgr);
                        if (relatedName != null & relatedId != null & url != null & vulnerabilityTitle != null)
                        {
                            cweInfo.Add(relatedId + ": " + vulnerabilityTitle + "\n" + url);
                        }
                    }
                    if (cweInfo.Count != 0)
                    {
                        row["cwe"] = string.Join("\n", cweInfo);
                    }
                }

                //ベンダー情報
                XmlNodeList vendorInfoNodes = node.SelectNodes(".//ns0:VulinfoData/ns0:Related/ns0:RelatedItem[@type='vendor']", nsmgr);
                // Vendor advisories are grouped by their Name, and each group lists its IDs and
                // URLs as indented lines under the name.
                Dictionary<string, List<string>> vendorInfoDict = new Dictionary<string, List<string>>();
                if (vendorInfoNodes != null)
                {
                    foreach (XmlNode relatedItemNode in vendorInfoNodes)
                    {
                        string relatedName = FormRetrieve.GetInnerText($".//ns0:Name", relatedItemNode, nsmgr);
                        string relatedId = FormRetrieve.GetInnerText($".//ns0:VulinfoID", relatedItemNode, nsmgr);
                        string url = FormRetrieve.GetInnerText($".//ns0:URL", relatedItemNode, nsmgr);
                        if (relatedName != null & relatedId != null & url != null)
                        {
                            string vendor = $"　・{relatedId}\n　　{url}";
                            if (vendorInfoDict.Keys.Contains(relatedName))
                            {
                                vendorInfoDict[relatedName].Add(vendor);
                            }
                            else
                            {
                                vendorInfoDict.Add(relatedName, new List<string>() { vendor });
                            }
                        }
                    }
                    if (vendorInfoDict.Count != 0)
                    {
                        List<string> vendorInfos = new List<string>();
                        foreach (KeyValuePair<string, List<string>> pair in vendorInfoDict)
                        {
                            string vendor = pair.Key + "\n" + string.Join("\n", pair.Value);
                            vendorInfos.Add(vendor);
                        }
                        row["vendor"] = string.Join("\n", vendorInfos);
                    }
                }

                //深刻度 v3 とv2で見る場所のインデックスが変わるため，v3 v2とそれぞれStringから取得していく
                List<string> cvss = new List<string>();
                /*v3深刻度*/
                List<string> v3Values = new List<string>() { "", "", "" };
                // v3 fields come from the version 3.0 Cvss element. The base score is stored as a
                // decimal column only if it parses, while the summary text uses the raw strings.
                string v3BaseScore = FormRetrieve.GetInnerText($".//ns0:VulinfoData/ns0:Impact/ns0:Cvss[@version='3.0']/ns0:Base", node, nsmgr);
                if (v3BaseScore != null)
                {
                    if (decimal.TryParse(v3BaseScore, out decimal dec))
                    {
                        row["cvssv3_basescore"] = dec;
                        v3Values[0] = v3BaseScore;
                    }
                }
                string v3Severity = FormRetrieve.GetInnerText($".//ns0:VulinfoData/ns0:Impact/ns0:Cvss[@version='3.0']/ns0:Severity[@type='Base']", node, nsmgr);
                if (v3Severity != null)
                {
                    // The severity columns are set only for the five labels
                    // TranslateSeverityToJapanese knows; any other label stays out of the columns
                    // but is still printed in the summary.
                    string v3SeverityJa = TranslateSeverityToJapanese(v3Severity);
                    if (v3SeverityJa != null)
                    {
                        row["cvssv3_baseseverity"] = v3Severity;
                        row["cvssv3_baseseverity_ja"] = v3SeverityJa;
                        v3Values[1] = v3SeverityJa;
                    }
                }
                string v3Vector = FormRetrieve.GetInnerText($".//ns0:VulinfoData/ns0:Impact/ns0:Cvss[@version='3.0']/ns0:Vector", node, nsmgr);
                if (v3Vector != null)
                {
                    row["cvssv3_vector"] = v3Vector;
                    v3Values[2] = v3Vector;
                }
                // The summary is built when at least one of score, known severity or vector was
                // found, that is, when at most two of the three slots are blank. Example: with
                // only a vector present two slots are blank, so the block is added with empty
                // score and severity.
                if (CountBlank(v3Values) <= 2)
                {
                    string v3 = $"CVSS v3による深刻度\n　・基本値: {v3BaseScore} ({v3Severity})\n　・{v3Vector}";
                    cvss.Add(v3);
                }

                /*v2深刻度*/
                List<string> v2Values = new List<string>() { "", "", "" };
                // The v2 block mirrors v3 using the version 2.0 element; when both exist, cvss
                // holds v3 first and then v2, separated by a newline.
                string v2BaseScore = FormRetrieve.GetInnerText($".//ns0:VulinfoData/ns0:Impact/ns0:Cvss[@version='2.0']/ns0:Base", node, nsmgr);
                if (v2BaseScore != null)
                {
                    if (decimal.TryParse(v2BaseScore, out decimal dec))
                    {
                        row["cvssv2_basescore"] = dec;
                        v2Values[0] = v2BaseScore;
                    }
                }           
                string v2Severity = FormRetrieve.GetInnerText($".//ns0:VulinfoData/ns0:Impact/ns0:Cvss[@version='2.0']/ns0:Severity[@type='Base']", node, nsmgr);
                if (v2Severity != null)
                {
                    string v2SeverityJa = TranslateSeverityToJapanese(v2Severity);
                    if (v2SeverityJa != null)
                    {
                        row["cvssv2_baseseverity"] = v2Severity;
                        row["cvssv2_baseseverity_ja"] = v2SeverityJa;
                        v2Values[1] = v2SeverityJa;
                    }
                }
                string v2Vector = FormRetrieve.GetInnerText($".//ns0:VulinfoData/ns0:Impact/ns0:Cvss[@version='2.0']/ns0:Vector", node, nsmgr);
                if (v2Vector != null)
                {
                    row["cvssv2_vector"] = v2Vector;
                    v2Values[2] = v2Vector;
                }

                if (CountBlank(v2Values) <= 2)
                {
                    //version 3.0があるときもversionをつける
                    string v2 = $"CVSS v2による深刻度\n　・基本値: {v2BaseScore} ({v2Severity})\n　・{v2Vector}";
                    cvss.Add(v2);
                }
                if (cvss.Count > 0)
                {
                    string allCvss = string.Join("\n", cvss);
                    row["cvss"] = allCvss;
                }

                //脅威
                string threats = FormRetrieve.GetInnerText($".//ns0:VulinfoData/ns0:Impact/ns0:ImpactItem/ns0:Description", node, nsmgr);
                if (threats != null)
                {
                    row["impact"] = threats;
                }

                //対策
                string countermeasure = FormRetrieve.GetInnerText($".//ns0:VulinfoData/ns0:Solution/ns0:SolutionItem/ns0:Description", node, nsmgr);
                /*一部の脆弱性は，DetailにもOverviewにも対策欄が存在しない*/
                if (countermeasure != null)
                {
                    row["solution"] = countermeasure;
                }

                //受け取った脆弱性情報をテーブルに加える
                vul.Rows.Add(row);
                // AcceptChanges after each add marks the new row as unchanged, so the table
                // reports no pending additions once ExtractDetail returns.
                vul.AcceptChanges();
            }
        }

        /// <summary>
        /// Counts entries equal to the empty string; the callers fill each slot with either an
        /// empty string or a value that was found.
        /// </summary>
        private int CountBlank(List<string> l)
        {
            int count = 0;
            foreach(string s in l)
            {
                if (s == "")
                {
                    count += 1;
                }
            }
            return count;
        }

        /// <summary>
        /// Maps the five CVSS severity labels, matching case exactly, to Japanese terms, and
        /// returns null for anything else, which callers treat as an unknown severity.
        /// </summary>
        private string TranslateSeverityToJapanese(string severity)
        {
            string severityJa = null;
            if (severity == "Critical") { severityJa = "緊急"; }
            else if (severity == "High") { severityJa = "重要"; }
            else if (severity == "Medium") { severityJa = "警告"; }
            else if (severity == "Low") { severityJa = "注意"; }
            else if (severity == "None") { severityJa = "なし"; }
            return severityJa;
        }

        /// <summary>
        /// Builds a getVulnOverviewList query over published dates from the start date through the
        /// end date for the given CPEs, asking for 50 items per page to match the paging in
        /// APIOverview.
        /// </summary>
        private string MakeGetOverViewListUrl(DateTime startDatetime, DateTime endDatetime, List<string> cpes)
        {
            //終わりの日を含む
            int startYear = startDatetime.Year; int startMonth = startDatetime.Month; int startDay = startDatetime.Day;
            int endYear = endDatetime.Year; int endMonth = endDatetime.Month; int endDay = endDatetime.Day;

            List<string> cpesEscaped = new List<string>();
            foreach (string cpe in cpes)
            {
                // '+' and '*' inside a CPE are percent-encoded first, then every '%' in the joined
                // query becomes %25. A CPE containing b+c therefore ends up as b%252bc, while the
                // '+' that joins CPEs stays a separator.
                if (cpe.Contains(@"+") | cpe.Contains(@"*"))
                {
                    string escapedCpe = cpe.Replace(@"+", @"%2b").Replace(@"*", @"%2a");
                    cpesEscaped.Add(escapedCpe);
                }
                else
                {
                    cpesEscaped.Add(cpe);
                }
            }
            string cpeQuery = string.Join("+", cpesEscaped);
            cpeQuery = cpeQuery.Replace(@"%", @"%25");

            return @"https://jvndb.jvn.jp/myjvn?method=getVulnOverviewList&feed=hnd" + string.Format
                (@"&datePublishedStartY={0}&datePublishedStartM={1}&datePublishedStartD={2}", startYear, startMonth, startDay) + string.Format
                (@"&datePublishedEndY={0}&datePublishedEndM={1}&datePublishedEndD={2}", endYear, endMonth, endDay)
                + @"&rangeDatePublic=n&rangeDatePublished=n&rangeDateFirstPublished=n" + @"&cpeName=" + cpeQuery + @"&maxCountItem=" + _overviewResultsPerPage;
        }

        /// <summary>
        /// Yearly detail feed URL; its last path segment becomes the cache file name in
        /// StoreDataFeedFile and GetStoredDataFeedFile.
        /// </summary>
        private string MakeDataFeedFileDownloadUrl(int year)
        {
            return string.Format(@"https://jvndb.jvn.jp/ja/feed/detail/jvndb_detail_{0}.rdf", year);
        }

        /// <summary>
        /// Builds the overview query for the earlier part of a data-feed run. Published dates run
        /// from 1 January of the start year, clamped to 1998, through endDatetime, and the public
        /// date ends on 31 December of the year before. Example: start 2020-03-01 and end
        /// 2023-05-10 give published 2020-01-01 to 2023-05-10 and a public end of 2019-12-31.
        /// </summary>
        private string MakeGetOverViewListUrlPublic(DateTime startDatetime, DateTime endDatetime, List<string> cpes)
        {
            //_datafeedPublishStartYear年からendDatetimeの日まで
            int startYear = startDatetime.Year;
            if (startYear < _datafeedPublishStartYear) { startYear = _datafeedPublishStartYear; }
            int endYear = endDatetime.Year; int endMonth = endDatetime.Month; int endDay = endDatetime.Day;

            int prevYear = startYear - 1;

            List<string> cpesEscaped = new List<string>();
            foreach (string cpe in cpes)
            {
                // The CPEs are encoded the same way as in MakeGetOverViewListUrl, so a '+' inside
                // a CPE becomes %252b and the joining '+' stays a separator.
                if (cpe.Contains(@"+") | cpe.Contains(@"*"))
                {
                    string escapedCpe = cpe.Replace(@"+", @"%2b").Replace(@"*", @"%2a");
                    cpesEscaped.Add(escapedCpe);
                }
                else
                {
                    cpesEscaped.Add(cpe);
                }
            }
            string cpeQuery = string.Join("+", cpesEscaped);
            cpeQuery = cpeQuery.Replace(@"%", @"%25");

            return @"https://jvndb.jvn.jp/myjvn?method=getVulnOverviewList&feed=hnd" + string.Format
                (@"&datePublishedStartY={0}&datePublishedStartM=1&datePublishedStartD=1", startYear) + string.Format
                (@"&datePublishedEndY={0}&datePublishedEndM={1}&datePublishedEndD={2}", endYear, endMonth, endDay) + string.Format
                (@"&datePublicEndY={0}&datePublicEndM=12&datePublicEndD=31", prevYear)
                + @"&rangeDatePublic=n&rangeDatePublished=n&rangeDateFirstPublished=n" + @"&cpeName=" + cpeQuery + @"&maxCountItem=" + _overviewResultsPerPage;
        }
    }
}
