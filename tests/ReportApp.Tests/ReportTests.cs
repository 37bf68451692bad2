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
        public ReportTests(Api api) : base(api) { }

        void Report(string tile, string menuItem, string page, string total, int allRows, string[] filter, int narrowedRows, string narrowedTotal, string details, string[] shared)
        {
            SignIn("admin", "admin123");
            var opened = Page(Do("tap " + tile));
            Assert.Contains("== " + page + "\n", opened);
            Assert.Equal(5, Rows(opened));
            Assert.Contains("\n" + total + "\n", opened);
            Assert.Equal(allRows, Rows(Do("more")));

            Assert.Matches("== \\w+Condition\n", Page(Do("tap con")));
            foreach (var step in filter)
                Do(step);
            var narrowed = Page(Do("tap اعمال فیلتر"));
            Assert.Contains("== " + page + "\n", narrowed);
            Assert.Equal(narrowedRows, Rows(narrowed));
            Assert.Contains("\n" + narrowedTotal + "\n", narrowed);

            Assert.Contains("== " + details + "\n", Do("row 1"));
            var share = Do("tap con");
            foreach (var text in shared)
                Assert.Contains(text, share);

            Do("back");
            var fromMenu = Page(Do("tap " + menuItem));
            Assert.Contains("== " + page + "\n", fromMenu);
            Assert.Contains("\n" + total + "\n", fromMenu);
        }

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

        [Fact]
        public void DispatchKardex() =>
            Report("کاردکس خروج کالا", "کاردکس خروج کالا", "DispatchKardexRep", "165", 8,
                new[] { "date tillDate 1402/01/31" }, 3, "45",
                "DispatchKardexRepDetails", new[] { "[share] جزئیات کاردکس ردیف 1", "شماره حواله: H001", "تاریخ خروجی: 1402/01/18" });

        [Fact]
        public void ReceiptAbstract() =>
            Report("خلاصه ورود کالا", "خلاصه ورود کالا", "ReceiptAbstractRep", "2080", 10,
                new[] { "type ownerpicker تعاونی میوه شمال" }, 3, "630",
                "ReceiptAbstractRepDetails", new[] { "جزئییات گزارش خلاصه ورود کالا", "عنوان صاحب کالا:تعاوني ميوه شمال", "مقدار: 210" });

        [Fact]
        public void DispatchAbstract() =>
            Report("خلاصه خروج کالا", "خلاصه خروج کالا", "DispatchAbstractRep", "235", 6,
                new[] { "type ownerpicker بازرگانی البرز" }, 1, "30",
                "DispatchAbstractRepDetails", new[] { "[share] جزئیات گزارش خلاصه خروج ردیف 1", "عنوان صاحب کالا:بازرگاني البرز", "مقدار: 30" });

        [Fact]
        public void ReceiptByDate() =>
            Report("خلاصه ورود کالا براساس تاریخ", "خلاصه ورود کالا بر اساس تاریخ", "ReceiptByDateRep", "2080", 10,
                new[] { "type ownerpicker بازرگانی البرز" }, 3, "540",
                "ReceiptByDateRepDetails", new[] { "[share] جزئیات تاریخ 1402/01/07", "تاریخ ورود: 1402/01/07" });

        [Fact]
        public void DispatchByDate() =>
            Report("خلاصه خروج کالا براساس تاریخ", "خلاصه خروج کالا بر اساس تاریخ", "DispatchByDateRep", "235", 10,
                new[] { "type ownerpicker تعاونی میوه شمال" }, 1, "40",
                "DispatchByDateRepDetails", new[] { "[share] جزئیات تاریخ 1402/02/20", "مقدار: 40" });

        [Fact]
        public void OrderBalance() =>
            Report("خلاصه وضعیت حواله‌ها", "خلاصه وضعیت حواله ها", "OwnerPartyOrderRep", "315", 6,
                new[] { "type ownerpicker بازرگانی البرز" }, 1, "70",
                "OwnerPartyOrderRepDetails", new[] { "[share] جزئیات گزارش وضعیت حواله ها ردیف 1", "شماره حواله: H007", "مقدار خروج: 30", "مانده مقدار: 40" });
    }
}
