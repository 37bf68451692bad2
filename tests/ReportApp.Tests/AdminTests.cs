using System.IO;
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
            SignIn("admin", "admin123");
            Start();
        }

        [Fact]
        public void OwnerListSearchUsersAndTheirLinksAreSaved()
        {
            AdminAfterRestart();
            var owners = Page(Do("tap لیست صاحبان کالا"));
            Assert.Equal(3, Rows(owners));
            var found = Page(Do("type txtOwnerSearch شمال"));
            Assert.Equal(1, Rows(found));
            Assert.Contains("row 1: تعاوني ميوه شمال | 103", found);

            Do("row 1");
            var linked = Page(Do("tap btnShowUser"));
            Assert.Contains("== UserForOwnerList\n", linked);
            Assert.Contains("row 1: U03 | كارمند حسابداري | [switch] on", linked);
            Do("toggle 1");
            var saved = Do("tap btnChngeUserAccToOwner");
            Assert.Contains("[alert] هشدار: عملیات با موفقیت انجام شد", saved);
            Assert.Equal(0, Rows(saved));

            var all = Page(Do("tap btnAddUser"));
            Assert.Contains("== AddUserForOwner\n", all);
            Assert.Equal(3, Rows(all));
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
            var pulled = Page(Do("tap btnGetDataNoew"));
            Assert.Contains("عملیات با موفقیت انجام شد", pulled);

            var data = File.ReadAllText(api.DataFile);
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
        }

        [Fact]
        public void AboutShowsTheCompanyTitleAndTheVersion()
        {
            SignIn("user", "user123");
            var about = Page(Do("tap درباره"));
            Assert.Contains("== AbuotApp\n", about);
            Assert.Contains("نام سردخانه:\nسردخانه نمونه\n", about);
            Assert.Contains("نسخه:\n1.9.22\n", about);
        }
    }
}
