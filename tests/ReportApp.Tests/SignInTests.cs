/*
 * Covers sign-in through the phone harness. A wrong password alerts with no loading indicator left
 * up. A right one shows only the tiles and menu items the user's codes allow and writes the token
 * file. A restart with that file skips login, and signing out deletes it. The offline test turns
 * off the connectivity plugin's flag and restores it in a finally block, so later tests are not
 * left offline.
 */
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace ReportApp.Tests
{
    [Collection("phone")]
    public class SignInTests : PhoneTest
    {
        public SignInTests(Api api) : base(api) { }

        [Fact]
        public void WrongPasswordAlertsAndRightOneShowsTheTilesTheUserMayUse()
        {
            // Without the token file, Start shows the login page instead of resuming a session.
            File.Delete(api.TokenFile);
            Assert.StartsWith("== Login", Start());
            Assert.Contains("سردخانه نمونه", screen);

            string loadingUnderAlert = "not asked";
            // The alert message handler records what UserDialogs.Instance.Loading holds when the
            // alert is raised, and the test expects null there.
            MessagingCenter.Subscribe<Xamarin.Forms.Page, AlertArguments>(this, Xamarin.Forms.Page.AlertSignalName, (page, alert) => loadingUnderAlert = Acr.UserDialogs.UserDialogs.Instance.Loading);
            var wrong = SignIn("user", "wrong");
            // Unsubscribing straight away keeps the handler from firing in later tests.
            MessagingCenter.Unsubscribe<Xamarin.Forms.Page, AlertArguments>(this, Xamarin.Forms.Page.AlertSignalName);
            Assert.Contains("[alert] خطا: آدرس ایمیل یا کلمه عبور اشتباه است.", wrong);
            Assert.Null(loadingUnderAlert);
            Assert.Contains("== Login\n", wrong);

            // Only the password is retyped, while the email from the failed attempt stays in its
            // field.
            Do("type password user123");
            var home = Page(Do("tap ورود"));
            Assert.StartsWith("== HomePage", home);
            // user holds codes 0, 3 and 6
            Assert.Contains("[tap stack1] موجودی کالا", home);
            Assert.Contains("[tap stack2] کاردکس ورود کالا", home);
            Assert.Contains("[tap stack5] خلاصه خروج کالا", home);
            // Tiles outside the user's codes, such as the dispatch kardex and order status, must
            // be absent.
            Assert.DoesNotContain("کاردکس خروج کالا", home);
            Assert.DoesNotContain("[tap stack4]", home);
            Assert.DoesNotContain("حواله", home);
            var menu = Menu(screen);
            Assert.Contains("user", menu);
            Assert.Contains("سردخانه نمونه", menu);
            Assert.Contains("[tap stack2] کاردکس ورود کالا", menu);
            Assert.DoesNotContain("[tap stack3]", menu);
            // Successful sign-in writes the token file that the next start relies on.
            Assert.True(File.Exists(api.TokenFile));
        }

        [Fact]
        public void RestartSkipsLoginWithTheSavedTokenAndSignOutBringsLoginBack()
        {
            SignIn("admin", "admin123");
            // The admin's menu lacks the owner list right after sign-in, yet shows it after a
            // restart with the saved token.
            Assert.DoesNotContain("لیست صاحبان کالا", Menu(screen));

            var restarted = Start();
            Assert.StartsWith("== HomePage", restarted);
            var menu = Menu(restarted);
            Assert.Contains("admin", menu);
            Assert.Contains("[tap ownerListMenu] لیست صاحبان کالا", menu);
            Assert.Contains("[tap adminPanelMenu] پنل مدیریت", menu);
            Assert.Contains("[tap stack8] خلاصه وضعیت حواله ها", menu);

            // Signing out from inside a report page returns to login and removes the token file.
            Do("tap خلاصه وضعیت حواله ها");
            var signedOut = Do("tap خروج");
            Assert.Contains("== Login\n", signedOut);
            Assert.False(File.Exists(api.TokenFile));
            Do("type email user");
            Do("type password user123");
            Assert.StartsWith("== HomePage\n", Do("tap ورود"));
            menu = Menu(screen);
            Assert.Contains("[tap stack2] کاردکس ورود کالا", menu);
            Assert.DoesNotContain("[tap stack3]", menu);
            Assert.DoesNotContain("لیست صاحبان کالا", menu);
            Do("tap خروج");
            // With no token file left, a fresh start shows login again.
            Assert.StartsWith("== Login", Start());
        }

        [Fact]
        public void OfflineTheTileShowsTheAlertAndOpensNothing()
        {
            SignIn("admin", "admin123");
            // The flag is set on the plugin's current instance, and both the tile and the about
            // item must alert while the home page stays shown.
            Plugin.Connectivity.CrossConnectivity.Current.IsConnected = false;
            try
            {
                var tapped = Do("tap موجودی کالا");
                Assert.Contains("[alert] خطا: .عدم اتصال به اینترنت", tapped);
                Assert.Contains("== HomePage\n", tapped);
                Assert.Contains("[alert] خطا: .عدم اتصال به اینترنت", Do("tap درباره"));
                Assert.Contains("== HomePage\n", screen);
            }
            finally
            {
                Plugin.Connectivity.CrossConnectivity.Current.IsConnected = true;
            }
        }
    }
}
