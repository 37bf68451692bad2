/*
 * Lets the user pick a date range, a from and till goods item and an owner, then stores those
 * choices in static members of ReceiptAbstractCondition and sets ReceiptAbstractRep to reload from
 * page 1 before popping back. OnAppearing fills the date pickers and the three suggest boxes from
 * earlier choices held in ReceiptAbstractCondition. Where no choice is stored, it uses the extreme
 * dates and goods codes from ReceiptService, or the owner whose OwnerId is null. The TextChanged
 * handlers narrow each box's suggestions as the user types, and the submit handler maps the final
 * text back to ids and codes by exact name.
 */
using dotMorten.Xamarin.Forms;
using Plugin.Share;
using Plugin.Share.Abstractions;
using ReportApp.Class;
using ReportApp.Models;
using ReportApp.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ReportApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReceiptAbstractRepCondition : ContentPage
    {
        /// <summary>
        /// Static, so every instance of the page shares these lists; OnAppearing swaps in the
        /// service results for owners and goods.
        /// </summary>
        private static List<OwnerViewModel> owners;
        private static List<GoodsViewModel> goods;
        /// <summary>
        /// Suggestion lists bound to the three boxes; the TextChanged handlers clear and refill
        /// each one in place rather than replacing it.
        /// </summary>
        private static List<string> ownerSearch;
        private static List<string> fromGoodsSearch;
        private static List<string> tillGoodsSearch;

        /// <summary>
        /// Guards the submit handler against a second tap while PopAsync is pending; it stays true
        /// after submit and is set back to false in OnAppearing.
        /// </summary>
        public static bool IsDisabled { get; set; }

        /// <summary>
        /// Resets the shared lists to empty ones for each new page, so lookups and suggestions find
        /// nothing until OnAppearing loads data.
        /// </summary>
        public ReceiptAbstractRepCondition()
        {
            owners = new List<OwnerViewModel>();
            ownerSearch = new List<string>();
            goods = new List<GoodsViewModel>();
            fromGoodsSearch = new List<string>();
            tillGoodsSearch = new List<string>();
            InitializeComponent();
        }

        private async void SubmitCondition_onClickedAsync(object sender, EventArgs e)
        {
            if (IsDisabled) return;
            IsDisabled = true;

            // Dates are stored as strings from Tools.GenPersianDateString, and OnAppearing turns
            // them back with Tools.GenGreDate, so the two conversions must stay in step.
            string fdate = Tools.GenPersianDateString(fromDate.SelectedDate);
            string tdate = Tools.GenPersianDateString(tillDate.SelectedDate);

            // Matches on the exact name after Tools.FixText, so the text in the box must equal a
            // full name from the list. A partial entry yields null here, which leaves that end of
            // the code range open.
            GoodsViewModel fromgood = goods.Where(g => g.GoodsName == Tools.FixText(fromgoodpicker.Text)).FirstOrDefault();
            GoodsViewModel tillgood = goods.Where(g => g.GoodsName == Tools.FixText(tillgoodpicker.Text)).FirstOrDefault();
            OwnerViewModel owner = owners.Where(o => o.Name == Tools.FixText(ownerpicker.Text)).FirstOrDefault();

            // GoodsId and OwnerId are compared with null in OnAppearing, so FirstOrDefault yields
            // null when the text matches no name, and the next visit then falls back to the
            // default item.
            ReceiptAbstractCondition.SelectedFromGoods = goods.Where(g => g.GoodsName == Tools.FixText(fromgoodpicker.Text))
                .Select(g => g.GoodsId).FirstOrDefault();
            ReceiptAbstractCondition.SelectedTillGoods = goods.Where(g => g.GoodsName == Tools.FixText(tillgoodpicker.Text))
                .Select(g => g.GoodsId).FirstOrDefault();
            ReceiptAbstractCondition.SelectedOwner = owners.Where(o => o.Name == Tools.FixText(ownerpicker.Text))
                .Select(o => o.OwnerId).FirstOrDefault();

            ReceiptAbstractCondition.SelectedFromDate = fdate;
            ReceiptAbstractCondition.SelectedTillDate = tdate;

            // The null-conditional passes null instead of throwing when the name matched no goods
            // item.
            ReceiptAbstractCondition.FromGoodsCode = fromgood?.GoodsCode;
            ReceiptAbstractCondition.TillGoodsCode = tillgood?.GoodsCode;

            // GetData and page are set before PopAsync, so they are in place by the time the
            // previous page shows again.
            ReceiptAbstractRep.GetData = true;
            // OwnerId is cleared when the typed name matches no owner, so the report covers every
            // owner, as the page then shows.
            if (owner != null)
                ReceiptAbstractCondition.OwnerId = owner.OwnerId;
            else
                ReceiptAbstractCondition.OwnerId = null;
            ReceiptAbstractRep.page = 1;
            await Navigation.PopAsync();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            IsDisabled = false;

            wait.IsRunning = true;
            grid.IsVisible = false;

            // The service date range is fetched on every appearance but used only for an end that
            // has no stored date.
            DateViewModel maxminDate = await new ReceiptService().GetMaxMinDate();
            if (ReceiptAbstractCondition.SelectedFromDate == null)
                fromDate.SelectedDate = Tools.GenGreDate(maxminDate.minDate);
            else
                fromDate.SelectedDate = Tools.GenGreDate(ReceiptAbstractCondition.SelectedFromDate);

            if (ReceiptAbstractCondition.SelectedTillDate == null)
                tillDate.SelectedDate = Tools.GenGreDate(maxminDate.maxDate);
            else
                tillDate.SelectedDate = Tools.GenGreDate(ReceiptAbstractCondition.SelectedTillDate);

            // Goods and owners are reloaded on every appearance and replace the static lists, so
            // later text handling and submit search the fresh data.
            goods = await new GoodsService().GetGoods();
            owners = await new OwnerService().GetOwners();

            fromgoodpicker.ItemsSource = goods;
            tillgoodpicker.ItemsSource = goods;

            GoodsCodeViewModel maxminGoodsCode = await new ReceiptService().GetMaxMinGoodsCode();

            // With no stored choice, the box shows the goods name whose code equals the lowest
            // code from GetMaxMinGoodsCode. Index [0] needs at least one such item, and if several
            // share that code, the first in list order wins.
            if (ReceiptAbstractCondition.SelectedFromGoods == null)
            {
                fromGoodsSearch.Clear();
                fromGoodsSearch.AddRange(goods.Where(x => x.GoodsCode == maxminGoodsCode.minGoodsCode)
                    .Select(x => x.GoodsName).ToList());
                fromgoodpicker.ItemsSource = fromGoodsSearch;
                fromgoodpicker.Text = fromGoodsSearch[0];
            }
            else
            {
                fromGoodsSearch.Clear();
                fromGoodsSearch.AddRange(goods.Where(x => x.GoodsId == ReceiptAbstractCondition.SelectedFromGoods.Value)
                    .Select(x => x.GoodsName).ToList());
                fromgoodpicker.ItemsSource = fromGoodsSearch;
                fromgoodpicker.Text = fromGoodsSearch[0];
            }

            // Mirrors the from side, but the default is the goods item carrying the highest code.
            if (ReceiptAbstractCondition.SelectedTillGoods == null)
            {
                tillGoodsSearch.Clear();
                tillGoodsSearch.AddRange(goods.Where(x => x.GoodsCode == maxminGoodsCode.maxGoodsCode)
                    .Select(x => x.GoodsName).ToList());
                tillgoodpicker.ItemsSource = tillGoodsSearch;
                tillgoodpicker.Text = tillGoodsSearch[0];
            }
            else
            {
                tillGoodsSearch.Clear();
                tillGoodsSearch.AddRange(goods.Where(x => x.GoodsId == ReceiptAbstractCondition.SelectedTillGoods.Value)
                    .Select(x => x.GoodsName).ToList());
                tillgoodpicker.ItemsSource = tillGoodsSearch;
                tillgoodpicker.Text = tillGoodsSearch[0];
            }

            ownerSearch.AddRange(owners.Select(o => o.Name).ToList());
            ownerpicker.ItemsSource = ownerSearch;
            ownerpicker.ItemsSource = owners.ToList();

            // With no stored owner, the entry whose OwnerId is null is shown, so the owners list
            // must hold such an entry for index [0]; submitting that name sets OwnerId to null.
            if (ReceiptAbstractCondition.SelectedOwner == null)
            {
                ownerSearch.Clear();
                ownerSearch.AddRange(owners.Where(o => o.OwnerId == null).Select(o => o.Name));
                ownerpicker.Text = ownerSearch[0];
            }
            else
            {
                ownerSearch.Clear();
                ownerSearch.AddRange(owners.Where(o => o.OwnerId == ReceiptAbstractCondition.SelectedOwner.Value)
                    .Select(o => o.Name));
                ownerpicker.Text = ownerSearch[0];
            }

            wait.IsRunning = false;
            grid.IsVisible = true;
        }

        /// <summary>
        /// Rebuilds the owner suggestions on each change. Non-empty text keeps the names that
        /// contain the FixText form of the input, using case-sensitive ordinal String.Contains,
        /// while an empty box lists every owner. ItemsSource is cleared before the refill and set
        /// again afterwards, so the box is handed the same list object as a fresh assignment.
        /// </summary>
        private void Ownerpicker_TextChanged(object sender, AutoSuggestBoxTextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(ownerpicker.Text))
            {
                ownerSearch.Clear();
                ownerpicker.ItemsSource = null;
                ownerSearch.AddRange(owners.Where(o => o.Name.Contains(Tools.FixText(ownerpicker.Text))).Select(o => o.Name).ToList());
                ownerpicker.ItemsSource = ownerSearch;
            }
            else
            {
                ownerSearch.Clear();
                ownerpicker.ItemsSource = null;
                ownerSearch.AddRange(owners.Select(o => o.Name).ToList());
                ownerpicker.ItemsSource = ownerSearch;
            }
        }

        /// <summary>
        /// Same pattern as the owner handler, filtering goods names into tillGoodsSearch.
        /// </summary>
        private void Tillgoodpicker_TextChanged(object sender, AutoSuggestBoxTextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(tillgoodpicker.Text))
            {
                tillGoodsSearch.Clear();
                tillgoodpicker.ItemsSource = null;
                tillGoodsSearch.AddRange(goods.Where(o => o.GoodsName.Contains(Tools.FixText(tillgoodpicker.Text)))
                    .Select(o => o.GoodsName).ToList());
                tillgoodpicker.ItemsSource = tillGoodsSearch;
            }
            else
            {
                tillGoodsSearch.Clear();
                tillgoodpicker.ItemsSource = null;
                tillGoodsSearch.AddRange(goods.Select(o => o.GoodsName).ToList());
                tillgoodpicker.ItemsSource = tillGoodsSearch;
            }
        }

        /// <summary>
        /// Same pattern as the owner handler, filtering goods names into fromGoodsSearch.
        /// </summary>
        private void Fromgoodpicker_TextChanged(object sender, AutoSuggestBoxTextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(fromgoodpicker.Text))
            {
                fromGoodsSearch.Clear();
                fromgoodpicker.ItemsSource = null;
                fromGoodsSearch.AddRange(goods.Where(o => o.GoodsName.Contains(Tools.FixText(fromgoodpicker.Text)))
                    .Select(o => o.GoodsName).ToList());
                fromgoodpicker.ItemsSource = fromGoodsSearch;
            }
            else
            {
                fromGoodsSearch.Clear();
                fromgoodpicker.ItemsSource = null;
                fromGoodsSearch.AddRange(goods.Select(o => o.GoodsName).ToList());
                fromgoodpicker.ItemsSource = fromGoodsSearch;
            }
        }
    }
}
