/*
 * Loads the complete JVN iPedia product list into the table it is given, using the MyJVN
 * getProductList call one page at a time. The constructor stores the handler and version and then
 * runs Execute at once, so the table has been filled, or paging has stopped, by the time
 * construction returns. Execute requests pages of 10000 products. Each response sets the count
 * that bounds the loop and is then parsed by ExtractProduct, which adds one row per product. A
 * network failure raised by RetrieveInfo is not caught here, so it leaves the constructor as an
 * exception.
 */
using System.Data;
using System.Net.Http;
using System.Xml;

namespace mjcheck4
{
    /// <summary>
    /// Fills the jvn_ipedia_product table with the whole JVN iPedia product list, page by page.
    /// Each product row carries its CPE, its vendor's name and its own name.
    /// </summary>
    public class RetrieveProduct
    {
        public RetrieveProduct(DataTable jvn_ipedia_product, HttpClientHandler httpClientHandler, string version)
        {
            _httpClientHandler = httpClientHandler;
            _version = version;
            // The table is set before Execute runs, because ExtractProduct writes into it by the
            // column names cpe, vendor_name and product_name, and these columns must already
            // exist.
            this.jvn_ipedia_product = jvn_ipedia_product;
            Execute();
        }

        public DataTable jvn_ipedia_product { get; private set; }

        private HttpClientHandler _httpClientHandler { get; }
        private string _version { get; }
        //1ページあたりの製品件数(API)
        private static readonly int _productResultsPerPage = 10000;

        private void Execute()
        {
            // Starting at 1 makes the first request run. After that, resultNum holds what
            // FormRetrieve.ResultNum reads from each page. If that value is 25000, requests go out
            // at startItem 1, 10001 and 20001, and the loop ends at 30001.
            int resultNum = 1;
            for (int startItem = 1; startItem <= resultNum; startItem += _productResultsPerPage)
            {
                // RetrieveInfo swaps this host for the MJCHECK4_JVN_URL setting when that setting
                // is set. The "api" kind falls to its two-minute timeout.
                string url = @"https://jvndb.jvn.jp/myjvn?method=getProductList&feed=hnd"
                    + $"&startItem={startItem}&maxCountItem={_productResultsPerPage}";
                RetrieveInfo retrieve = new RetrieveInfo(url, "api", _httpClientHandler, _version);
                // A rejected page ends paging quietly, and the table keeps the rows that earlier
                // pages added.
                if (!FormRetrieve.CheckResponse(retrieve.ResponseText, retrieve.StatusCode))
                {
                    break;
                }
                resultNum = FormRetrieve.ResultNum(retrieve.ResponseText);
                ExtractProduct(retrieve.ResponseText);
            }
        }

        public void ExtractProduct(string productXml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(productXml);
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
            nsmgr.AddNamespace("ns0", "http://jvndb.jvn.jp/myjvn/Results");

            // ".//" finds Vendor elements at any depth in the Results namespace. The vendor name
            // is read once and copied into every product row under it.
            foreach (XmlNode vendorNode in doc.DocumentElement.SelectNodes(".//ns0:Vendor", nsmgr))
            {
                string vendorName = FormRetrieve.GetAttributeXML(null, vendorNode, nsmgr, "vname");
                foreach (XmlNode productNode in vendorNode.SelectNodes(".//ns0:Product", nsmgr))
                {
                    DataRow row = jvn_ipedia_product.NewRow();
                    row["cpe"] = FormRetrieve.GetAttributeXML(null, productNode, nsmgr, "cpe");
                    row["vendor_name"] = vendorName;
                    row["product_name"] = FormRetrieve.GetAttributeXML(null, productNode, nsmgr, "pname");
                    jvn_ipedia_product.Rows.Add(row);
                }
            }
            // AcceptChanges marks the new rows Unchanged, so later code that looks at row states
            // does not see them as added.
            jvn_ipedia_product.AcceptChanges();
        }
    }
}
