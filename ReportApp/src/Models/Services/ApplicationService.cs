/*
 * Fetches all applications from the API using the stored token and deserializes the reply into a
 * list.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using ReportApp.Class;
using ReportApp.Services;

namespace ReportApp.Models.Services
{
    internal class ApplicationService
    {
        public async System.Threading.Tasks.Task<List<ApplicationViewModel>> GetApplicationList()
        {
            var _token = AccountService.Token;
            List<ApplicationViewModel> ApplicationList = new List<ApplicationViewModel>();
            // With no token the request is skipped and an empty list comes back; otherwise the
            // list is replaced by the deserialized reply as it is.
            if (!string.IsNullOrEmpty(_token))
            {
                var result = await JsonMethods.SendAuthHeaderAndGetData(AccountService.baseUrl, "api/Application/GetAll", _token);
                ApplicationList = JsonConvert.DeserializeObject<List<ApplicationViewModel>>(result);
            }

            return ApplicationList;
        }
    }
}
