/*
 * Reads owner lists and owner-user links, and adds user access to an owner, using the shared
 * AccountService.Token. The GET methods skip the request when the token is null or empty. They
 * return an empty list when nothing usable comes back. The one write, AddUserForOwner, is
 * synchronous and reports its outcome as a string.
 */
using Newtonsoft.Json;
using ReportApp.Class;
using ReportApp.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ReportApp.Services
{
    public class OwnerService
    {
        public async Task<List<OwnerViewModel>> GetOwners()
        {
            var token = AccountService.Token;
            var list = new List<OwnerViewModel>();

            if (String.IsNullOrEmpty(token) == false)
            {
                string mydata = await JsonMethods.SendAuthHeaderAndGetData(AccountService.baseUrl, "api/Owner/GetOwners", token);

                if (string.IsNullOrEmpty(mydata) == false && mydata != "[]")
                {
                    list = JsonConvert.DeserializeObject<List<OwnerViewModel>>(mydata);
                }
            }

            return list;
        }
        /// <summary>
        /// The search key is URL-encoded, so "a b&amp;c" is sent as "a+b%26c". A null key encodes
        /// to null and becomes an empty query value.
        /// </summary>
        public async Task<List<OwnerViewModel>> SearchOwner(string searchKey)
        {
            var token = AccountService.Token;
            var list = new List<OwnerViewModel>();
            if (String.IsNullOrEmpty(token) == false)
            {
                string mydata = await JsonMethods.SendAuthHeaderAndGetData(AccountService.baseUrl, "api/Owner/SearchOwner?searchKey=" + System.Net.WebUtility.UrlEncode(searchKey), token);
                if (string.IsNullOrEmpty(mydata) == false && mydata != "[]")
                {
                    list = JsonConvert.DeserializeObject<List<OwnerViewModel>>(mydata);
                }
            }

            return list;
        }
        /// <summary>
        /// Calls "api/Owner/GetOwnerList", a different endpoint from the "api/Owner/GetOwners" used
        /// by GetOwners, and handles the reply the same way.
        /// </summary>
        public async Task<List<OwnerViewModel>> GetOwnersList()
        {
            var token = AccountService.Token;
            var list = new List<OwnerViewModel>();

            if (String.IsNullOrEmpty(token) == false)
            {
                string mydata = await JsonMethods.SendAuthHeaderAndGetData(AccountService.baseUrl, "api/Owner/GetOwnerList", token);

                if (string.IsNullOrEmpty(mydata) == false && mydata != "[]")
                {
                    list = JsonConvert.DeserializeObject<List<OwnerViewModel>>(mydata);
                }
            }

            return list;
        }
        /// <summary>
        /// The owner id is always sent, even 0, which gives "?id=0".
        /// </summary>
        public async Task<List<UserViewModel>> GetUserForOwner(int ownerId)
        {
            var token = AccountService.Token;
            var list = new List<UserViewModel>();

            if (String.IsNullOrEmpty(token) == false)
            {
                string mydata = await JsonMethods.SendAuthHeaderAndGetData(AccountService.baseUrl, "api/Owner/GetUserForOwner?id=" + ownerId.ToString(), token);

                if (string.IsNullOrEmpty(mydata) == false && mydata != "[]")
                {
                    list = JsonConvert.DeserializeObject<List<UserViewModel>>(mydata);
                }
            }

            return list;
        }

        /// <summary>
        /// The GET calls pass the base URL and path separately, but here the full address is built
        /// by concatenation and the model is handed to JsonMethods.SendAuthHeaderAndPostData.
        /// Returns an empty string without a token or on an empty or "[]" reply. Otherwise it
        /// returns the reply deserialized as a JSON string.
        /// </summary>
        public string AddUserForOwner(OwnerUserViewModel ownerUser)
        {
            var token = AccountService.Token;
            var result = "";

            if (String.IsNullOrEmpty(token) == false)
            {
                string mydata = JsonMethods.SendAuthHeaderAndPostData(ownerUser, AccountService.baseUrl + "api/Owner/AddUserAccessToOwner", token);

                if (string.IsNullOrEmpty(mydata) == false && mydata != "[]")
                {
                    result = JsonConvert.DeserializeObject<string>(mydata);
                }

                return result;
            }
            return result;
        }
    }
}
