/*
 * Lets the user pick a date range, a goods item and an owner for the receipt kardex report, and
 * hands them to the report through static fields. Each time the page appears, it fetches the
 * server's min and max dates and the goods and owner lists. It then fills the date pickers and the
 * two auto-suggest boxes from the stored condition, or from defaults when nothing is stored.
 * Typing in a suggest box filters its suggestion list by substring. Submitting maps the typed
 * names back to ids, writes them and the Persian date strings into ReceiptKardexCondition, tells
 * ReceiptKardexRep to reload from page 1, and pops back.
 */
using ReportApp.Class;
using ReportApp.Models;
using ReportApp.Services;
using System;
using System.Linq;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ReportApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReceiptKardexRepCondition : ContentPage
    {
        /// <summary>
        /// These lists are static, so every instance of the page shares them; the constructor
        /// resets all four and OnAppearing refills them.
        /// </summary>
        private static List<OwnerViewModel> owners;
        private static List<GoodsViewModel> Goods;
        private static List<string> ownerSearch;
        private static List<string> goodsSearch;
        public ReceiptKardexRepCondition()
        {
            owners = new List<OwnerViewModel>();
            ownerSearch = new List<string>();
            Goods = new List<GoodsViewModel>();
            goodsSearch = new List<string>();
            InitializeComponent();
        }

        /// <summary>
        /// Blocks repeated submits: the flag is set on the first tap and cleared only when the page
        /// appears again.
        /// </summary>
        public static bool IsDisabled { get; set; }
        private async void SubmitCondition_onClickedAsync(object sender, EventArgs e)
        {
            if (IsDisabled)
            {
                return;
            }
            IsDisabled = true;

            // Dates are stored as Persian date strings; OnAppearing turns them back with
            // Tools.GenGreDate to restore the pickers.
            var fromDatestring = Tools.GenPersianDateString(fromDate.SelectedDate);
            var tillDatestring = Tools.GenPersianDateString(tillDate.SelectedDate);
            var SelectedGoods = Goods.Where(g => g.GoodsName == Tools.FixText(goodspicker.Text)).FirstOrDefault();
            var SelectedOwner = owners.Where(a => a.Name == Tools.FixText(ownerpicker.Text)).FirstOrDefault();
            // Matching is on the exact name after Tools.FixText. With no match the stored id gets
            // its type's default, so a typed name that is not in the list clears the goods choice.
            ReceiptKardexCondition.SelectedGoods = (Goods.Where(g => g.GoodsName == Tools.FixText(goodspicker.Text))).Select(g => g.GoodsId).FirstOrDefault();
            ReceiptKardexCondition.SelectedOwner = (owners.Where(o => o.Name == Tools.FixText(ownerpicker.Text))).Select(o => o.OwnerId).FirstOrDefault();
            ReceiptKardexCondition.SelectedFromDate = fromDatestring;
            ReceiptKardexCondition.SelectedTillDate = tillDatestring;
            ReceiptKardexCondition.GoodsId = SelectedGoods?.GoodsId;
            // Tells the report page to fetch again; together with page = 1 below, the report
            // restarts from its first page.
            ReceiptKardexRep.GetData = true;
            // The kardex needs an owner: when the typed owner has no id or is not found, the first
            // one with an id, which is what the page shows next time.
            if (SelectedOwner?.OwnerId != null)
            {
                ReceiptKardexCondition.OwnerId = (int)SelectedOwner.OwnerId;
            }
            else
            {
                ReceiptKardexCondition.OwnerId = owners.First(o => o.OwnerId != null).OwnerId.Value;
            }
            ReceiptKardexRep.page = 1;
            await Navigation.PopAsync();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            IsDisabled = false;

            wait.IsRunning = true;
            grid.IsVisible = false;
           
            var MaxMinDate = await new ReceiptService().GetMaxMinDate();

            // A null stored date means no condition has been submitted yet, so the server's min
            // date becomes the start (and its max date the end, below).
            if (ReportApp.Models.ReceiptKardexCondition.SelectedFromDate == null)
            {
                fromDate.SelectedDate = Tools.GenGreDate(MaxMinDate.minDate);
            }
            else
            {
                fromDate.SelectedDate = Tools.GenGreDate(Models.ReceiptKardexCondition.SelectedFromDate);
            }
            if (ReportApp.Models.ReceiptKardexCondition.SelectedTillDate == null)
            {
                tillDate.SelectedDate = Tools.GenGreDate(MaxMinDate.maxDate);
            }
            else
            {
                tillDate.SelectedDate = Tools.GenGreDate(Models.ReceiptKardexCondition.SelectedTillDate);
            }
            Goods = await new GoodsService().GetGoods();
            owners = await new OwnerService().GetOwners();
            goodsSearch.Clear();
            goodsSearch.AddRange(Goods.Select(x => x.GoodsName).ToList());
            goodspicker.ItemsSource = goodsSearch;

            // With no stored goods id, the suggestion list is cut to the entries whose GoodsId is
            // null and the first of them is typed in; otherwise the name of the stored goods is
            // restored.
            if (ReportApp.Models.ReceiptKardexCondition.SelectedGoods == null)
            {
                goodsSearch.Clear();
                goodsSearch.AddRange(Goods.Where(x => x.GoodsId == null).Select(x => x.GoodsName).ToList());
                goodspicker.ItemsSource = goodsSearch;
                goodspicker.Text = goodsSearch[0];
            }
            else
            {
                goodsSearch.Clear();
                goodsSearch.AddRange(Goods.Where(x => x.GoodsId == Models.ReceiptKardexCondition.SelectedGoods).Select(x => x.GoodsName).ToList());
                goodspicker.ItemsSource = goodsSearch;
                goodspicker.Text = goodsSearch[0];
            }

            ownerSearch.Clear();
            // Owners without an id are left out here, unlike goods, so the default owner typed in
            // is the first one with an id, matching the fallback in the submit handler.
            ownerSearch.AddRange(owners.Where(x => x.OwnerId != null).Select(x => x.Name).ToList());
            ownerpicker.ItemsSource = ownerSearch;
            if (ReportApp.Models.ReceiptKardexCondition.SelectedOwner == null)
            {
                ownerSearch.Clear();
                ownerSearch.AddRange(owners.Where(o => o.OwnerId != null).Select(o => o.Name).ToList());
                ownerpicker.Text = ownerSearch[0];
            }
            else
            {
                ownerSearch.Clear();
                ownerSearch.AddRange(owners.Where(o => o.OwnerId == Models.ReceiptKardexCondition.SelectedOwner).Select(o => o.Name).ToList());
                ownerpicker.Text = ownerSearch[0];
            }

            wait.IsRunning = false;
            grid.IsVisible = true;
        }


        private void Ownerpicker_TextChanged(object sender, dotMorten.Xamarin.Forms.AutoSuggestBoxTextChangedEventArgs e)
        {
            if (!String.IsNullOrEmpty(ownerpicker.Text))
            {
                ownerSearch.Clear();
                // ItemsSource is cleared before the same list object is set again, so the box sees
                // a new value and refreshes its suggestions.
                ownerpicker.ItemsSource = null;
                ownerSearch.AddRange(owners.Where(o => o.Name.Contains(Tools.FixText(ownerpicker.Text))).Select(o => o.Name).ToList());
                ownerpicker.ItemsSource = ownerSearch;
            }
            else
            {
                ownerSearch.Clear();
                ownerpicker.ItemsSource = null;
                // An empty box lists every owner, including those without an id, which OnAppearing
                // leaves out.
                ownerSearch.AddRange(owners.Select(o => o.Name).ToList());
                ownerpicker.ItemsSource = ownerSearch;
            };
        }
        private void Goodspicker_TextChanged(object sender, dotMorten.Xamarin.Forms.AutoSuggestBoxTextChangedEventArgs e)
        {
            if (!String.IsNullOrEmpty(goodspicker.Text))
            {
                goodsSearch.Clear();
                goodspicker.ItemsSource = null;
                // Suggestions are the goods whose name contains the typed text after
                // Tools.FixText; an empty box lists all goods.
                goodsSearch.AddRange(Goods.Where(o => o.GoodsName.Contains(Tools.FixText(goodspicker.Text))).Select(o => o.GoodsName).ToList());
                goodspicker.ItemsSource = goodsSearch;
            }
            else
            {
                goodsSearch.Clear();
                goodspicker.ItemsSource = null;
                goodsSearch.AddRange(Goods.Select(o => o.GoodsName).ToList());
                goodspicker.ItemsSource = goodsSearch;
            };
        }
    };

}
