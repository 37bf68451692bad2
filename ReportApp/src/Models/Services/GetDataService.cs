/*
 * Asks the server to pull data for an app and reads back a progress value as text, both against
 * AccountService.baseUrl.
 */
using System;
using System.Threading.Tasks;
using ReportApp.Class;
using ReportApp.Services;
using Newtonsoft.Json;

namespace ReportApp.Models.Services
{
    public class GetDataService
    {
        /// <summary>
        /// Completes when the server has taken the request, so progress read after it belongs to
        /// this pull.
        /// </summary>
        public async Task GetCSDataFromRemot(int appId)
        {
            string token = AccountService.Token;
            if (!String.IsNullOrEmpty(token))
            {
                // The reply is discarded; with no token the method completes without sending
                // anything.
                await JsonMethods.SendAuthHeaderAndGetData(AccountService.baseUrl, "api/Account/GetCSData?appId=" + appId, token);
            }
        }

        public async Task<String> GetProgressValue()
        {
            String res ="";
            // Sent without the token; the reply is read as a JSON string, so a quoted "45" yields
            // 45 as text, and an empty or "[]" reply gives "".
            var data = await JsonMethods.GetData(AccountService.baseUrl, "api/Account/GetProgressValue");
            if (!String.IsNullOrEmpty(data) && data != "[]")
            {
                res = JsonConvert.DeserializeObject<string>(data);
            }
            return res;
        }
    }
}
