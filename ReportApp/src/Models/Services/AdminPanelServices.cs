/*
 * Fetches the user list from the API with the stored token, returning an empty list when there is
 * no token or no data.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using ReportApp.Class;
using ReportApp.Services;

namespace ReportApp.Models.Services
{
    internal class AdminPanelServices
    {
        public async System.Threading.Tasks.Task<List<UserViewModel>> GetUserList()
        {
            var _token = AccountService.Token;
            List<UserViewModel> userList = new List<UserViewModel>();
            // Without a token no request is made and the empty list is returned.
            if (!(string.IsNullOrEmpty(_token)))
            {
                var _result = await JsonMethods.SendAuthHeaderAndGetData(AccountService.baseUrl, "api/User/GetUserList", _token);
                // A null, empty or "[]" reply skips deserializing, so the caller gets the empty
                // list created above.
                if ((!(string.IsNullOrEmpty(_result))) && (_result != "[]"))
                {
                    userList = JsonConvert.DeserializeObject<List<UserViewModel>>(_result);
                }

                return userList;
            }

            return userList;
        }
    }
}
