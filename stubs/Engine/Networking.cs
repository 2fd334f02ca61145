// Stand-in of the Unity engine: UnityWebRequest, a real HTTP GET through .NET's HttpClient, done when Send returns.
using System;
using System.Net;
using System.Net.Http;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; } = Array.Empty<byte>();
    }

    public class UnityWebRequest
    {
        public string url { get; set; }
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();

        public static UnityWebRequest Get(string uri) => new UnityWebRequest { url = uri };

        // HTTP_PROXY is read at each request; 10 s timeout; error stays null only on a 2xx answer.
        public AsyncOperation Send()
        {
            downloadHandler.data = Array.Empty<byte>();
            try
            {
                HttpClientHandler handler = new HttpClientHandler();
                string proxy = Environment.GetEnvironmentVariable("HTTP_PROXY");
                handler.UseProxy = !string.IsNullOrEmpty(proxy);
                if (handler.UseProxy) handler.Proxy = new WebProxy(proxy);
                using HttpClient client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) };
                using HttpResponseMessage response = client.GetAsync(url).GetAwaiter().GetResult();
                byte[] body = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                // A body sent with a non-2xx status is dropped and data stays empty, unlike Unity,
                // where the download handler still holds that body.
                if (response.IsSuccessStatusCode)
                {
                    error = null;
                    downloadHandler.data = body;
                }
                else
                    error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            return new AsyncOperation();
        }
    }
}
