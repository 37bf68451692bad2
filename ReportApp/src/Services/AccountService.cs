/*
 * Keeps the signed-in session in static state and calls the account endpoints under baseUrl. Token
 * is set by LoadToken or by any caller through its public setter, and SaveToken persists it as
 * JSON in a file in the user's documents folder. Every request method here reads it, and so do the
 * other services in this document; each one skips its call when the token is null or empty. A
 * search-type id is stored apart from the token, as plain text, in a file whose name each save or
 * load call supplies. A response that is empty or the literal "[]" leaves each method's default
 * result in place.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ReportApp.Class;
using ReportApp.Models;
using Xamarin.Forms;

namespace ReportApp.Services
{
    public static class AccountService
    {
        /// <summary>
        /// Shared by every service in the document and read at call time, so a new value takes
        /// effect on the next request everywhere.
        /// </summary>
        public static string Token { get; set; }
        public static string Token_FILE = "token.json";
        public static string SearchType_FILE;
        public static string CompanyTitle;

        public static string baseUrl = "http://api.storage-host.example/";
        /// <summary>
        /// Writes nothing when Token is null, so any earlier file stays as it was. Otherwise the
        /// token is serialized as a JSON string and replaces the whole file. The method has no
        /// await, so the write finishes before the returned task does.
        /// </summary>
        public static async Task SaveToken()
        {
            if (Token != null)
            {
                using (StreamWriter fs = new StreamWriter(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), Token_FILE)))
                using (JsonTextWriter sw = new JsonTextWriter(fs))
                {
                    JsonSerializer serializer = JsonSerializer.CreateDefault();
                    serializer.Serialize(sw, Token);
                }
            }
        }
        /// <summary>
        /// Returns false without a request when there is no token, and also when the response is
        /// empty or "[]". Only a reply that deserializes to true gives true. For index 2 the path
        /// is "api/UserGroup/CheckCSAccess?index=2".
        /// </summary>
        public static async Task<bool> CheckUserAccess(int index)
        {
            var token = Token;
            bool res = false;
            if (String.IsNullOrEmpty(token) == false)
            {
                string mydata = await JsonMethods.SendAuthHeaderAndGetData(baseUrl, "api/UserGroup/CheckCSAccess?index=" + index.ToString(), token);
                if (string.IsNullOrEmpty(mydata) == false && mydata != "[]")
                {
                    res = JsonConvert.DeserializeObject<bool>(mydata);
                }
            }
            return res;
        }


        /// <summary>
        /// Leaves Token unchanged when the file does not exist. A deserialization failure is
        /// rethrown to the caller, and the using blocks still dispose the reader and the stream.
        /// </summary>
        public static async Task LoadToken()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), Token_FILE);
            if (File.Exists(path))
            {
                using (StreamReader fs = new StreamReader(path))
                using (JsonTextReader sr = new JsonTextReader(fs))
                {
                    try
                    {
                        JsonSerializer serializer = JsonSerializer.CreateDefault();
                        Token = serializer.Deserialize<string>(sr);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Because it is async void, callers cannot await it or catch its exceptions. It also
        /// replaces the shared SearchType_FILE with the given name before writing the id as bare
        /// text.
        /// </summary>
        public static async void SaveSearchType(int searchTypeId, string folderTypeFile)
        {
            SearchType_FILE = folderTypeFile;
            using (StreamWriter fs = new StreamWriter(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), SearchType_FILE)))
            {
                fs.Write(searchTypeId.ToString());
            }
        }

        public static async Task<int> LoadSearchType(string folderTypeFile)
        {
            SearchType_FILE = folderTypeFile;
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), SearchType_FILE);
            // Returned unchanged when the file does not exist.
            var searchTypeId = 0;
            if (File.Exists(path))
            {
                using (StreamReader fs = new StreamReader(path))
                {
                    // On an empty file ReadLine returns null, which Convert.ToInt32 maps to 0.
                    // Text such as "7" gives 7, and non-numeric text throws FormatException.
                    searchTypeId = Convert.ToInt32(fs.ReadLine());
                }
            }
            return searchTypeId;
        }
        /// <summary>
        /// Removes only the stored file; the in-memory Token keeps its value until something sets
        /// it.
        /// </summary>
        public static void DeleteToken()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), Token_FILE);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
        public static async Task GetDataAfterlogin()
        {
            var token = Token;

            // With no braces, this condition governs the await below. The response is awaited and
            // then discarded.
            if (String.IsNullOrEmpty(token) == false)

                await JsonMethods.SendAuthHeaderAndGetData(baseUrl, "api/Account/Afterlogin", token);
        }
        /// <summary>
        /// Returns null when there is no token. Otherwise the raw response is deserialized directly
        /// as a JSON string.
        /// </summary>
        public static async Task<string> GetUserName()
        {
            var token = Token;
            if (String.IsNullOrEmpty(token) == false)
            {
                string userName = JsonConvert.DeserializeObject<string>(await JsonMethods.SendAuthHeaderAndGetData(baseUrl, "api/User/GetUserLogined", token));
                return userName;
            }

            return null;
        }

        /// <summary>
        /// Without a token, or on an empty or "[]" response, returns a new UserViewModel with
        /// default property values instead of null.
        /// </summary>
        public static async Task<UserViewModel> GetUserLogined()
        {
            var token = Token;
            var user = new UserViewModel();

            if (String.IsNullOrEmpty(token) == false)
            {
                string mydata = await JsonMethods.SendAuthHeaderAndGetData(baseUrl, "api/User/GetUserLogined?isUser=true", token);

                if (string.IsNullOrEmpty(mydata) == false && mydata != "[]")
                {
                    user = JsonConvert.DeserializeObject<UserViewModel>(mydata);
                }
            }

            return user;
        }
        /// <summary>
        /// Needs no token because it calls JsonMethods.GetData. Returns an empty string when the
        /// response is empty or "[]".
        /// </summary>
        public static async Task<string> GetCompanyTitle()
        {
            var companyTitle = "";
            string mydata = await JsonMethods.GetData(baseUrl, "api/Application/GetCompanyTitle");
            if (string.IsNullOrEmpty(mydata) == false && mydata != "[]")
            {
                companyTitle = JsonConvert.DeserializeObject<string>(mydata);
            }
            return companyTitle;
        }

    }


}
