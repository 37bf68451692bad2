/*
 * Drives the report app's admin screens in the phone host against the in-process API. Each step is
 * a text command, such as a tap, typed text or a toggle, and the returned screen text is checked.
 * All tests share the collection's API fixture and its data file. A test that edits the file
 * restores it in finally, and the pull test also makes the API reload it, so later tests see the
 * original data.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using ReportApp.Services;
using Xamarin.Forms;
using Xunit;

namespace ReportApp.Tests
{
    [Collection("phone")]
    public class AdminTests : PhoneTest
    {
        public AdminTests(Api api) : base(api) { }

        /// <summary>The admin's menu is decided as the app starts with a saved sign-in.</summary>
        void AdminAfterRestart()
        {
            // SignIn deletes the token file and signs in, leaving the app's token saved. Start
            // then disposes that host and resets the app's statics, so the new host starts from
            // the saved token as a restarted app would.
            SignIn("admin", "admin123");
            Start();
        }

        [Fact]
        public void OwnerListSearchUsersAndTheirLinksAreSaved()
        {
            AdminAfterRestart();
            var owners = Page(Do("tap لیست صاحبان کالا"));
            Assert.Equal(3, Rows(owners));
            // The expected owner name is spelled with Arabic yeh, as the search result is shown.
            var found = Page(Do("type txtOwnerSearch شمال"));
            Assert.Equal(1, Rows(found));
            Assert.Contains("row 1: تعاوني ميوه شمال | 103", found);

            // Selects the first owner, then opens the users linked to it; U03 is expected linked
            // with its switch on.
            Do("row 1");
            var linked = Page(Do("tap btnShowUser"));
            Assert.Contains("== UserForOwnerList\n", linked);
            Assert.Contains("row 1: U03 | كارمند حسابداري | [switch] on", linked);
            // Switching U03 off and saving must show the success alert and leave the list with no
            // rows.
            Do("toggle 1");
            var saved = Do("tap btnChngeUserAccToOwner");
            Assert.Contains("[alert] هشدار: عملیات با موفقیت انجام شد", saved);
            Assert.Equal(0, Rows(saved));

            var all = Page(Do("tap btnAddUser"));
            Assert.Contains("== AddUserForOwner\n", all);
            Assert.Equal(3, Rows(all));
            // Picking users 1 and 2 on the full user list and tapping again must bring back the
            // linked list holding exactly those two.
            Do("toggle 1");
            Do("toggle 2");
            var reloaded = Page(Do("tap btnAddUser"));
            Assert.Contains("== UserForOwnerList\n", reloaded);
            Assert.Contains("row 1: U01 | مدير سامانه | [switch] on", reloaded);
            Assert.Contains("row 2: U02 | كاربر انبار | [switch] on", reloaded);
            Assert.Equal(2, Rows(reloaded));
        }

        [Fact]
        public void UserListShowsEveryUser()
        {
            AdminAfterRestart();
            var users = Page(Do("tap لیست کاربران"));
            Assert.Equal(3, Rows(users));
            Assert.Contains("row 2: كاربر انبار | user@example.com | 09120000002 | U02", users);
        }

        [Fact]
        public void AdminPanelOpensTheOwnerListAndTheUserList()
        {
            AdminAfterRestart();
            Assert.Contains("== AdminPanel\n", Do("tap پنل مدیریت"));
            Assert.Contains("== OwnerList\n", Do("tap شرکت ها"));
            // screen holds the text of the last Do, here the owner list just opened.
            Assert.Equal(3, Rows(screen));
            Do("back");
            Assert.Contains("== UserList\n", Do("tap لیست کاربران"));
            Assert.Equal(3, Rows(screen));
        }

        [Fact]
        public void DataPullReachesItsSuccessOrShowsTheServersError()
        {
            AdminAfterRestart();
            Do("tap دریافت اطلاعات");
            // Do runs on its own task so that the test can probe the main thread while the pull is
            // under way. After 1.5 seconds, a call posted to the main thread must run within one
            // second; the pull's screen text is read afterwards through Result.
            var pulling = Task.Run(() => Do("tap btnGetDataNoew"));
            Thread.Sleep(1500);
            var answered = new ManualResetEventSlim();
            Device.BeginInvokeOnMainThread(answered.Set);
            Assert.True(answered.Wait(TimeSpan.FromSeconds(1)), "the phone's main thread is blocked while the pull waits");
            Assert.Contains("عملیات با موفقیت انجام شد", Page(pulling.Result));

            var data = File.ReadAllText(api.DataFile);
            // A lone "{" is not valid JSON, so the pull must end in the error text and not the
            // success text.
            File.WriteAllText(api.DataFile, "{");
            try
            {
                var failed = Page(Do("tap btnGetDataNoew"));
                Assert.Contains("خطا در انجام عملیات:", failed);
                Assert.DoesNotContain("عملیات با موفقیت انجام شد", failed);
            }
            finally
            {
                File.WriteAllText(api.DataFile, data);
            }

            // a pull of data with no cold-storage application leaves none for the next pull
            File.WriteAllText(api.DataFile, data.Replace("dss.base.usergroup.coldstorage", "dss.base.usergroup.other"));
            try
            {
                Assert.Contains("عملیات با موفقیت انجام شد", Page(Do("tap btnGetDataNoew")));
                var none = Page(Do("tap btnGetDataNoew"));
                Assert.Contains("خطا در انجام عملیات:", none);
                // The button back at its start label shows that the page is ready for another pull
                // after the error.
                Assert.Contains("[button btnGetDataNoew] شروع انجام دریافت اطلاعات\n", none);
            }
            finally
            {
                // Restoring the file alone is not enough, because the API keeps the data it loaded
                // last. The test therefore requests a reload itself with the app's saved token. It
                // then polls until progress reads the JSON string "100".
                File.WriteAllText(api.DataFile, data);
                using var http = new HttpClient();
                http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", AccountService.Token);
                http.GetStringAsync(api.Url + "api/Account/GetCSData?appId=1").Wait();
                while (http.GetStringAsync(api.Url + "api/Account/GetProgressValue").Result != "\"100\"")
                    Thread.Sleep(100);
            }
        }

        [Fact]
        public void AboutShowsTheCompanyTitleAndTheVersion()
        {
            // No restart is needed here: the about page is opened from a plain user's fresh
            // sign-in.
            SignIn("user", "user123");
            var about = Page(Do("tap درباره"));
            Assert.Contains("== AbuotApp\n", about);
            Assert.Contains("نام سردخانه:\nسردخانه نمونه\n", about);
            Assert.Contains("نسخه:\n1.9.22\n", about);
        }
    }
}
