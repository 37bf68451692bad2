/*
 * Drives each report screen through a phone-test harness by text commands ("tap", "type", "more",
 * "row", "back") and checks the screen text for page headers, row counts and totals. The shared
 * Report method runs one script per report: open its tile, page once, filter, open and share the
 * first row's details, optionally refilter, then reopen from the menu. Each Fact supplies that
 * report's labels and expected numbers. The remaining tests force failed fetches by pointing the
 * static AccountService.baseUrl at a closed loopback port or setting an unusable token, restoring
 * the live URL after each. One test pushes a second details page directly to check which row a
 * share reports.
 */
using System.Net;
using System.Net.Sockets;
using ReportApp.Models;
using ReportApp.Services;
using Xamarin.Forms;
using Xunit;

namespace ReportApp.Tests
{
    /// <summary>
    /// Each report as a user runs it: its tile with the default range, the next page, a narrowing
    /// filter, a row's details and their share, then its menu item. The numbers are what the data
    /// file gives (stubs/ReportApi/data.json, 5 rows a page).
    /// </summary>
    [Collection("phone")]
    public class ReportTests : PhoneTest
    {
        /// <summary>
        /// The Api fixture is passed on to the PhoneTest base, and the "phone" collection keeps
        /// these tests from running in parallel with the others that share it.
        /// </summary>
        public ReportTests(Api api) : base(api) { }

        /// <param name="refilter">filter pages opened from the narrowed report with names that match nothing or the owner
        /// without an id: the report runs on the defaults the filter page then shows, giving refilteredTotal</param>
        void Report(string tile, string menuItem, string page, string total, int allRows, string[] filter, int narrowedRows, string narrowedTotal, string details, string[] shared,
            string[] refilter = null, string refilteredTotal = null)
        {
            // tile and menuItem are the tap labels on the home page and in the menu, page is the
            // header after "== ", total the unfiltered sum line, allRows the count after one
            // "more", filter the commands run on the filter page, details the details header and
            // shared the texts the share output must hold.
            SignIn("admin", "admin123");
            var opened = Page(Do("tap " + tile));
            Assert.Contains("== " + page + "\n", opened);
            // The first fetch shows one page of 5 rows, and one "more" then gives allRows, e.g. 10
            // for GoodsRemain or 7 for ReceiptKardex.
            Assert.Equal(5, Rows(opened));
            Assert.Contains("\n" + total + "\n", opened);
            Assert.Equal(allRows, Rows(Do("more")));

            // "tap con" opens the filter page from a report, and the header only has to end in
            // "Condition" so one script fits every report; on the details page below, the same
            // command gives the share output.
            Assert.Matches("== \\w+Condition\n", Page(Do("tap con")));
            foreach (var step in filter)
                Do(step);
            // Applying the filter returns to the same report with fewer rows, e.g. GoodsRemain
            // narrowed by owner and till date goes from 1845 to 2 rows totalling 350.
            var narrowed = Page(Do("tap اعمال فیلتر"));
            Assert.Contains("== " + page + "\n", narrowed);
            Assert.Equal(narrowedRows, Rows(narrowed));
            Assert.Contains("\n" + narrowedTotal + "\n", narrowed);

            // The shared owner names use the Arabic yeh and kaf (ي, ك), unlike the spelling typed
            // into the picker.
            Assert.Contains("== " + details + "\n", Do("row 1"));
            var share = Do("tap con");
            foreach (var text in shared)
                Assert.Contains(text, share);

            // Back returns to the narrowed report, where the refilter steps start.
            Do("back");
            if (refilter != null)
            {
                // The outputs of all refilter steps are joined so one check catches a crash at any
                // step.
                var output = "";
                foreach (var step in refilter)
                    output += Do(step);
                Assert.DoesNotContain("[crash]", output);
                // screen holds the harness's latest screen text, which is the report again after
                // the last refilter step.
                Assert.Contains("== " + page + "\n", screen);
                Assert.Contains("\n" + refilteredTotal + "\n", Page(screen));
            }
            // Opening from the menu starts the report afresh, so the unfiltered total comes back.
            var fromMenu = Page(Do("tap " + menuItem));
            Assert.Contains("== " + page + "\n", fromMenu);
            Assert.Contains("\n" + total + "\n", fromMenu);
        }

        /// <summary>
        /// One owner plus a till date narrows 10 rows totalling 1845 to 2 rows totalling 350, and
        /// the first row's quantity is 170.
        /// </summary>
        [Fact]
        public void GoodsRemain() =>
            Report("موجودی کالا", "موجودی کالا", "GoodsRemainRep", "1845", 10,
                new[] { "type ownerpicker بازرگانی البرز", "date tillDate 1402/02/01" }, 2, "350",
                "GoodsRemainDetails", new[] { "[share] جزئیات گزارش موجودی کالا ردیف 1", "عنوان صاحب کالا:بازرگاني البرز", "مقدار: 170" });

        [Fact]
        public void ReceiptKardex() =>
            Report("کاردکس ورود کالا", "کاردکس ورود کالا", "ReceiptKardexRep", "910", 7,
                new[] { "type goodspicker پرتقال" }, 2, "260",
                "ReceiptKardexRepDetails", new[] { "[share] جزئیات کاردکس ورود ردیف 1", "شماره ورودی: 1002", "تاریخ ورودی: 1402/01/12" });

        /// <summary>
        /// Choosing one owner and then the all-owners entry must leave the report at 45, the same
        /// total the till-date filter alone gave.
        /// </summary>
        [Fact]
        public void DispatchKardex() =>
            Report("کاردکس خروج کالا", "کاردکس خروج کالا", "DispatchKardexRep", "165", 8,
                new[] { "date tillDate 1402/01/31" }, 3, "45",
                "DispatchKardexRepDetails", new[] { "[share] جزئیات کاردکس ردیف 1", "شماره حواله: H001", "تاریخ خروجی: 1402/01/18" },
                new[] { "tap con", "type ownerpicker تعاونی میوه شمال", "tap اعمال فیلتر", "tap con", "type ownerpicker همه صاحبان كالا", "tap اعمال فیلتر" }, "45");

        /// <summary>
        /// A from-good plus an owner name that matches nothing falls back to the filter page's
        /// defaults, so the total is the full 2080 again.
        /// </summary>
        [Fact]
        public void ReceiptAbstract() =>
            Report("خلاصه ورود کالا", "خلاصه ورود کالا", "ReceiptAbstractRep", "2080", 10,
                new[] { "type ownerpicker تعاونی میوه شمال" }, 3, "630",
                "ReceiptAbstractRepDetails", new[] { "جزئییات گزارش خلاصه ورود کالا", "عنوان صاحب کالا:تعاوني ميوه شمال", "مقدار: 210" },
                new[] { "tap con", "type fromgoodpicker سیب", "type ownerpicker xyz", "tap اعمال فیلتر" }, "2080");

        [Fact]
        public void DispatchAbstract() =>
            Report("خلاصه خروج کالا", "خلاصه خروج کالا", "DispatchAbstractRep", "235", 6,
                new[] { "type ownerpicker بازرگانی البرز" }, 1, "30",
                "DispatchAbstractRepDetails", new[] { "[share] جزئیات گزارش خلاصه خروج ردیف 1", "عنوان صاحب کالا:بازرگاني البرز", "مقدار: 30" },
                new[] { "tap con", "type tillgoodpicker مرغ", "type ownerpicker xyz", "tap اعمال فیلتر" }, "235");

        /// <summary>
        /// The tile says "براساس" and the menu "بر اساس", which is why tile and menu labels are
        /// passed separately.
        /// </summary>
        [Fact]
        public void ReceiptByDate() =>
            Report("خلاصه ورود کالا براساس تاریخ", "خلاصه ورود کالا بر اساس تاریخ", "ReceiptByDateRep", "2080", 10,
                new[] { "type ownerpicker بازرگانی البرز" }, 3, "540",
                "ReceiptByDateRepDetails", new[] { "[share] جزئیات تاریخ 1402/01/07", "تاریخ ورود: 1402/01/07" },
                new[] { "tap con", "type tillgoodpicker مرغ", "type ownerpicker xyz", "tap اعمال فیلتر" }, "2080");

        [Fact]
        public void DispatchByDate() =>
            Report("خلاصه خروج کالا براساس تاریخ", "خلاصه خروج کالا بر اساس تاریخ", "DispatchByDateRep", "235", 10,
                new[] { "type ownerpicker تعاونی میوه شمال" }, 1, "40",
                "DispatchByDateRepDetails", new[] { "[share] جزئیات تاریخ 1402/02/20", "مقدار: 40" },
                new[] { "tap con", "type fromgoodpicker سیب", "type ownerpicker xyz", "tap اعمال فیلتر" }, "235");

        [Fact]
        public void OrderBalance() =>
            Report("خلاصه وضعیت حواله‌ها", "خلاصه وضعیت حواله ها", "OwnerPartyOrderRep", "315", 6,
                new[] { "type ownerpicker بازرگانی البرز" }, 1, "70",
                "OwnerPartyOrderRepDetails", new[] { "[share] جزئیات گزارش وضعیت حواله ها ردیف 1", "شماره حواله: H007", "مقدار خروج: 30", "مانده مقدار: 40" },
                new[] { "tap con", "type ownerpicker همه صاحبان كالا", "tap اعمال فیلتر" }, "315");

        /// <summary>A server that does not answer: a port on this machine that nothing listens on.</summary>
        static string Unreachable()
        {
            // Port 0 lets the OS pick a free port, and stopping the listener releases it, so a
            // request to the returned URL finds nothing listening.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return "http://127.0.0.1:" + port + "/";
        }

        [Fact]
        public void AFailedFetchAlertsAndTheTileTheMenuAndTheNextPageStillWork()
        {
            SignIn("admin", "admin123");
            // The live URL is kept so it can be restored after each forced failure, and the failed
            // tap must leave the home page shown.
            var live = AccountService.baseUrl;
            AccountService.baseUrl = Unreachable();
            var tapped = Do("tap خلاصه وضعیت حواله‌ها");
            Assert.Contains("[alert] خطا: خطا در برقراری ارتباط با سرور!", tapped);
            Assert.Contains("== HomePage\n", tapped);
            AccountService.baseUrl = live;
            // Once the URL is restored the same tile opens the report, so the failure left nothing
            // that blocks it.
            Assert.Contains("== OwnerPartyOrderRep\n", Do("tap خلاصه وضعیت حواله‌ها"));

            AccountService.baseUrl = Unreachable();
            var scrolled = Do("more");
            Assert.Contains("[alert] خطا: خطا در برقراری ارتباط با سرور!", scrolled);
            AccountService.baseUrl = live;
            // The failed "more" added no rows: the next successful one reaches 6, this report's
            // full count.
            Assert.Equal(6, Rows(Do("more")));

            // The same check on the stock report, whose full count is 10.
            Do("tap موجودی کالا");
            AccountService.baseUrl = Unreachable();
            var remain = Do("more");
            Assert.Contains("[alert] خط: ", remain);
            AccountService.baseUrl = live;
            Assert.Equal(10, Rows(Do("more")));

            // a refused sign-in gives no owners, and the kardex has none to open with
            AccountService.Token = "expired";
            // The tap is made from the stock report, so finding that page still shown means the
            // kardex page was not pushed.
            var menu = Do("tap کاردکس خروج کالا");
            Assert.Contains("[alert] خطا: خطا در برقراری ارتباط با سرور!", menu);
            Assert.Contains("== GoodsRemainRep\n", menu);
            // All outputs gathered above are checked together for a crash marker.
            Assert.DoesNotContain("[crash]", tapped + scrolled + remain + menu);
        }

        [Fact]
        public void DetailsShareTheirOwnRowWhenASecondTapOpensAnotherOverThem()
        {
            SignIn("admin", "admin123");
            Do("tap کاردکس ورود کالا");
            Do("row 1");
            // A details page for row 2 is pushed onto the detail navigation stack on the UI
            // thread, over the row 1 page, and "back" pops it.
            Device.BeginInvokeOnMainThread(() =>
                ((MasterDetailPage)host.App.MainPage).Detail.Navigation.PushAsync(new ReceiptKardexRepDetails(new ReceipKardexViewModel { Row = 2 })));
            Do("back");
            // The page left on top must share its own row 1, not the row of the page created last.
            Assert.Contains("[share] جزئیات کاردکس ورود ردیف 1\n", Do("tap con"));
        }
    }
}
