using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace ReportApp.Class
{
    /// <summary>
    /// The web API calls every service makes: the password sign-in, and GET or POST with the
    /// Bearer token. A refused call gives an empty body.
    /// </summary>
    public static class JsonMethods
    {
        private static readonly HttpClient client = new HttpClient();

        /// <summary>
        /// The body is read whatever the status, so a refused sign-in arrives with its error.
        /// </summary>
        public static async Task<Token> GetAuthToken(string url, string userName, string password)
        {
            var form = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "grant_type", "password" },
                { "username", userName },
                { "password", password }
            });
            var response = await client.PostAsync(url, form);
            return JsonConvert.DeserializeObject<Token>(await response.Content.ReadAsStringAsync());
        }

        public static Task<string> GetData(string baseUrl, string path)
        {
            return Send(new HttpRequestMessage(HttpMethod.Get, baseUrl + path));
        }

        public static Task<string> SendAuthHeaderAndGetData(string baseUrl, string path, string token)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, baseUrl + path);
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            return Send(request);
        }

        /// <summary>
        /// Synchronous, as its callers use it; the request runs off the calling thread.
        /// </summary>
        public static string SendAuthHeaderAndPostData(object data, string url, string token)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, url)
            {
                Content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json")
            };
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            return Task.Run(() => Send(request)).GetAwaiter().GetResult();
        }

        private static async Task<string> Send(HttpRequestMessage request)
        {
            using (var response = await client.SendAsync(request).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                    return "";
                return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
        }
    }
}
