/*
 * Fetches the version-info XML with RetrieveInfo as soon as it is constructed and stores in
 * notification the description texts published for the running version. notification stays an
 * empty string when the request fails, no product element exists or nothing matches. Matching
 * entries are bulleted and separated by blank lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Windows.Forms;
using System.Xml;

namespace mjcheck4
{
    public class RetrieveNotification
    {
        public RetrieveNotification(HttpClientHandler httpClientHandler, string version)
        {
            _httpClientHandler = httpClientHandler;
            _version = version;
            notification = "";
            // Execute runs inside the constructor, so the request is made here and notification is
            // final once construction returns.
            Execute();
        }
        public string notification { get; private set; }

        private HttpClientHandler _httpClientHandler { get; }
        private string _version { get; }

        private void Execute()
        {
            List<string> notifications = new List<string>();
            RetrieveInfo retrieve = new RetrieveInfo(
                "https://jvndb.jvn.jp/apis/myjvn/versioninfo/mjcheck4_versioninfo.xml", "api_notification", _httpClientHandler, _version);
            if (retrieve.StatusCode != (int)HttpStatusCode.OK) return;
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(retrieve.ResponseText);
            XmlNode root = doc.DocumentElement;
            XmlNode productNode = root.SelectSingleNode(".//product");
            string versionInfoType = "";
            if (productNode == null) return;
            if ((productNode as XmlElement).GetAttribute("pname") != null)
            {
                versionInfoType = (productNode as XmlElement).GetAttribute("pname");
            }
            foreach (XmlNode versionNode in root.SelectNodes(".//version"))
            {
                // Only version elements whose ver attribute equals the given version string
                // exactly contribute.
                if ((versionNode as XmlElement).GetAttribute("ver") != _version) continue;
                string notificationText = "";
                string publishedDate = "";
                foreach (XmlNode descNode in versionNode.SelectNodes(".//description"))
                {
                    if (descNode.InnerText != null)
                    {
                        notificationText = descNode.InnerText;
                    }
                    if ((descNode as XmlElement).GetAttribute("date") != null)
                    {
                        publishedDate = (descNode as XmlElement).GetAttribute("date");
                    }
                    // A description counts only when the product is named mjcheck4 and both its
                    // text and its date attribute are non-empty.
                    if (versionInfoType == "mjcheck4" & notificationText.Count() > 0 & publishedDate.Count() > 0)
                    {
                        // Literal backslash-n sequences in the text become real line breaks.
                        notifications.Add($"・{notificationText.Replace("\\n", "\n")}");
                    }
                }
            }
            if (notifications.Count > 0)
            {
                notification = string.Join("\n\n", notifications);
            }
        }
    }
}
