using System;
using System.Net.Http;

namespace mjcheck4
{
    /// <summary>
    /// JVN iPediaへのGETを1回行い、ステータスコードと本文を保持する/Performs one GET on JVN iPedia and
    /// keeps the status code and the body. The request runs in the constructor. The handler is
    /// not disposed, so one handler serves many requests.
    /// </summary>
    public class RetrieveInfo
    {
        /// <summary>
        /// 接続先の設定/The setting that replaces the JVN iPedia host of every URL, for example
        /// with a MyJVN stand-in on this machine.
        /// </summary>
        public static readonly string JvnUrlSetting = "MJCHECK4_JVN_URL";

        private static readonly string _jvnUrl = "https://jvndb.jvn.jp";

        public RetrieveInfo(string url, string kind, HttpClientHandler httpClientHandler, string version)
        {
            string host = Environment.GetEnvironmentVariable(JvnUrlSetting);
            if (!string.IsNullOrEmpty(host))
            {
                url = url.Replace(_jvnUrl, host.TrimEnd('/'));
            }

            using (HttpClient client = new HttpClient(httpClientHandler, false))
            {
                // データフィードファイルは大きいため待ち時間を長くする
                switch (kind)
                {
                    case "file":
                        client.Timeout = TimeSpan.FromMinutes(10);
                        break;
                    case "api_notification":
                        client.Timeout = TimeSpan.FromSeconds(30);
                        break;
                    default:
                        client.Timeout = TimeSpan.FromMinutes(2);
                        break;
                }
                client.DefaultRequestHeaders.UserAgent.ParseAdd("mjcheck4/" + version);

                try
                {
                    using (HttpResponseMessage response = client.GetAsync(url).ConfigureAwait(false).GetAwaiter().GetResult())
                    {
                        StatusCode = (int)response.StatusCode;
                        ResponseText = response.Content.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                    }
                }
                catch (Exception ex) when (ex is HttpRequestException || ex is OperationCanceledException || ex is System.Net.WebException)
                {
                    // 応答がない場合は再試行できるエラーとする
                    Exception noResponse = new Exception("JVN iPediaから応答がありません。\r\n" + ex.Message);
                    noResponse.Data.Add("returnCode", ex is OperationCanceledException ? 2 : 1);
                    throw noResponse;
                }
            }
        }

        public int StatusCode { get; private set; }

        public string ResponseText { get; private set; }
    }
}
