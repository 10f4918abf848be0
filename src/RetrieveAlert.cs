/*
 * Downloads alert entries from the MyJVN getAlertList API as Atom XML, one year and one page at a
 * time, and appends the new ones to the DataTable passed in. All the work runs inside the
 * constructor: Execute fetches the pages, ExtractAlert parses each one, and the filled table is
 * then trimmed by FormRetrieve.CheckDatetimeRange and exposed through alert. A row whose alert_id
 * is already present is skipped, so overlapping pages or years never add it twice.
 */
using System;
using System.Data;
using System.Net.Http;
using System.Xml;

namespace mjcheck4
{
    /// <summary>
    /// Fills the alert table with the alerts (注意警戒情報) whose last update lies in the date range.
    /// getAlertList is asked for each year of last update in the range, page by page.
    /// </summary>
    public class RetrieveAlert
    {
        public RetrieveAlert(DateTime startDatetime, DateTime endDatetime, DataTable alert, HttpClientHandler httpClientHandler, string version)
        {
            _startDatetime = startDatetime;
            _endDatetime = endDatetime;
            _httpClientHandler = httpClientHandler;
            _version = version;
            this.alert = alert;
            // Execute must finish before the range check, because it fills the table that the
            // check trims.
            Execute();
            this.alert = FormRetrieve.CheckDatetimeRange(this.alert, _startDatetime, _endDatetime);
        }

        public DataTable alert { get; private set; }

        private DateTime _startDatetime { get; }
        private DateTime _endDatetime { get; }
        private HttpClientHandler _httpClientHandler { get; }
        private string _version { get; }
        //1ページあたりのアラート件数(API)
        private static readonly int _alertResultsPerPage = 50;

        private void Execute()
        {
            //更新年ごとに取得する
            for (int year = _startDatetime.Year; year <= _endDatetime.Year; year++)
            {
                // resultNum starts at 1 so the first page is always requested, and the total from
                // that response then bounds the loop; a total of 120 requests startItem 1, 51 and
                // 101.
                int resultNum = 1;
                for (int startItem = 1; startItem <= resultNum; startItem += _alertResultsPerPage)
                {
                    // datePublished carries only the year, so each request covers a whole year,
                    // and entries outside the exact range are removed later by CheckDatetimeRange.
                    string url = @"https://jvndb.jvn.jp/myjvn?method=getAlertList&feed=hnd"
                        + $"&startItem={startItem}&maxCountItem={_alertResultsPerPage}&datePublished={year}";
                    RetrieveInfo retrieve = new RetrieveInfo(url, "api", _httpClientHandler, _version);
                    if (!FormRetrieve.CheckResponse(retrieve.ResponseText, retrieve.StatusCode))
                    {
                        // A bad response ends only the current year; the next year is still
                        // requested.
                        break;
                    }
                    resultNum = FormRetrieve.ResultNum(retrieve.ResponseText);
                    ExtractAlert(retrieve.ResponseText);
                }
            }
        }

        public void ExtractAlert(string alertXml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(alertXml);
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
            nsmgr.AddNamespace("ns0", "http://www.w3.org/2005/Atom");

            foreach (XmlNode node in doc.DocumentElement.SelectNodes(".//ns0:entry", nsmgr))
            {
                string alert_id = FormRetrieve.GetInnerText(".//ns0:id", node, nsmgr);
                // 既に取得済みのアラートは追加しない
                if (alert_id == null || alert.Select("alert_id='" + alert_id.Replace("'", "''") + "'").Length > 0) continue;

                DataRow row = alert.NewRow();
                row["alert_id"] = alert_id;
                row["title"] = FormRetrieve.GetInnerText(".//ns0:title", node, nsmgr);
                // The level comes from the term attribute of the entry's category element.
                row["level"] = FormRetrieve.GetAttributeXML(".//ns0:category", node, nsmgr, "term");
                row["item"] = FormRetrieve.GetInnerText(".//ns0:content", node, nsmgr);

                //初回公開日
                if (DateTime.TryParse(FormRetrieve.GetInnerText(".//ns0:published", node, nsmgr), out DateTime datetime_first_pub))
                {
                    row["datetime_first_published"] = datetime_first_pub;
                    // The date column holds midnight of the same day, while the datetime column
                    // keeps the full time.
                    row["date_first_published"] = datetime_first_pub.Date;
                }

                //更新日
                if (DateTime.TryParse(FormRetrieve.GetInnerText(".//ns0:updated", node, nsmgr), out DateTime datetime_last_update))
                {
                    row["datetime_last_updated"] = datetime_last_update;
                    row["date_last_updated"] = datetime_last_update.Date;
                }

                alert.Rows.Add(row);
                // AcceptChanges after each row marks it as unchanged, so the table shows no
                // pending additions to later code.
                alert.AcceptChanges();
            }
        }
    }
}
