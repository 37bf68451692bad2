/*
 * Lets the user pick a date range, a goods item and an owner for the dispatch kardex report, and
 * passes the choices back through static state. OnAppearing loads the date bounds, goods and
 * owners from services. It then fills both date pickers and both autosuggest boxes, preferring
 * values stored in DispatchKardexCondition over the defaults. The two TextChanged handlers narrow
 * the suggestions as the user types. On submit the choices are written to DispatchKardexCondition,
 * DispatchKardexRep gets GetData set and page reset to 1, and the page pops itself off the
 * navigation stack.
 */
using dotMorten.Xamarin.Forms;
using ReportApp.Class;
using ReportApp.Models;
using ReportApp.Models.Services;
using ReportApp.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ReportApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DispatchKardexRepCondition : ContentPage
    {
        /// <summary>
        /// These fields are static, so every instance of this page shares them. The constructor
        /// resets all four lists, and OnAppearing replaces Goods and owners with fresh service
        /// results.
        /// </summary>
        static List<OwnerViewModel> owners;
        static List<GoodsViewModel> Goods;
        static List<string> ownerSearch;
        static List<string> goodsSearch;
        /// <summary>
        /// Blocks a second submit while the first is still popping the page. Only OnAppearing
        /// clears it.
        /// </summary>
        public static bool IsDisabled { get; set; }

        public DispatchKardexRepCondition()
        {
            owners = new List<OwnerViewModel>();
            ownerSearch = new List<string>();
            Goods = new List<GoodsViewModel>();
            goodsSearch = new List<string>();

            InitializeComponent();
        }

        private async void SubmitCondition_onClickedAsync(object sender, EventArgs e)
        {
            if (IsDisabled)
                return;
            IsDisabled = true;

            // The pickers hold Gregorian dates, which are stored here as Persian date strings.
            // OnAppearing turns them back with GenGreDate.
            var fromdatevalue = Tools.GenPersianDateString(fromDate.SelectedDate);
            var tilldatevalue = Tools.GenPersianDateString(tillDate.SelectedDate);
            // Both pickers are matched by exact name after FixText; text that matches no list
            // entry leaves the selection null. The report then runs on every goods, or on the
            // first owner with an id, which is what the page shows next time.
            GoodsViewModel selectedGoods = Goods.Where(g => g.GoodsName == Tools.FixText(goodspicker.Text)).FirstOrDefault();

            var selectedOwner = owners.Where(o => o.Name == Tools.FixText(ownerpicker.Text)).FirstOrDefault();

            // SelectedGoods and SelectedOwner keep the matched ids, or null when nothing matches.
            // OnAppearing uses them to restore the text of both boxes.
            DispatchKardexCondition.SelectedGoods = Goods.Where(g => g.GoodsName == Tools.FixText(goodspicker.Text)).Select(g => g.GoodsId).FirstOrDefault();
            DispatchKardexCondition.SelectedOwner = owners.Where(o => o.Name == Tools.FixText(ownerpicker.Text)).Select(o => o.OwnerId).FirstOrDefault();
            DispatchKardexCondition.SelectedFromDate = fromdatevalue;
            DispatchKardexCondition.SelectedTillDate = tilldatevalue;
            DispatchKardexCondition.GoodsId = selectedGoods?.GoodsId;
            DispatchKardexRep.GetData = true;

            if (selectedOwner?.OwnerId != null)
            {
                DispatchKardexCondition.OwnerId = selectedOwner.OwnerId.Value;
            }
            else
            {
                // The kardex needs an owner: with none named, the first one with an id.
                DispatchKardexCondition.OwnerId = owners.First(o => o.OwnerId != null).OwnerId.Value;
            }

            DispatchKardexRep.page = 1;
            await this.Navigation.PopAsync();
        }




        protected override async void OnAppearing()
        {
            base.OnAppearing();

            IsDisabled = false;
            wait.IsRunning = true;
            grid.IsVisible = false;

            // The service's min and max dates are only defaults, used when no earlier submit has
            // stored a date.
            DateViewModel fromTillDate = await new DispatchService().GetMaxMinDate();

            if (DispatchKardexCondition.SelectedFromDate == null)
            {
                fromDate.SelectedDate = Tools.GenGreDate(fromTillDate.minDate);
            }
            else
            {
                fromDate.SelectedDate = Tools.GenGreDate(DispatchKardexCondition.SelectedFromDate);
            }

            if (DispatchKardexCondition.SelectedTillDate == null)
            {
                tillDate.SelectedDate = Tools.GenGreDate(fromTillDate.maxDate);
            }
            else
            {
                tillDate.SelectedDate = Tools.GenGreDate(DispatchKardexCondition.SelectedTillDate);
            }

            Goods = await new GoodsService().GetGoods();
            owners = await new OwnerService().GetOwners();

            goodsSearch.Clear();
            goodsSearch.AddRange(Goods.Select(x => x.GoodsName).ToList());
            goodspicker.ItemsSource = goodsSearch;
            // With no stored goods id, the goods entry whose id is null is shown. Submitting that
            // name matches the same entry and stores null again. If no such entry exists,
            // goodsSearch[0] throws ArgumentOutOfRangeException.
            if (DispatchKardexCondition.SelectedGoods == null)
            {
                goodsSearch.Clear();
                goodsSearch.AddRange(Goods.Where(x => x.GoodsId == null).Select(x => x.GoodsName).ToList());
                goodspicker.ItemsSource = goodsSearch;
                goodspicker.Text = goodsSearch[0];
            }
            else
            {
                goodsSearch.Clear();
                goodsSearch.AddRange(Goods.Where(x => x.GoodsId == DispatchKardexCondition.SelectedGoods).Select(x => x.GoodsName).ToList());
                goodspicker.ItemsSource = goodsSearch;
                goodspicker.Text = goodsSearch[0];
            }

            ownerSearch.Clear();
            ownerSearch.AddRange(owners.Where(x => x.OwnerId != null).Select(x => x.Name).ToList());
            ownerpicker.ItemsSource = ownerSearch;
            // This mirrors the submit fallback. With no stored owner, the first owner with an id
            // is shown; otherwise the box shows the owner whose id was stored.
            if (DispatchKardexCondition.SelectedOwner == null)
            {
                ownerSearch.Clear();
                ownerSearch.AddRange(owners.Where(o => o.OwnerId != null).Select(o => o.Name));
                ownerpicker.Text = ownerSearch[0];
            }
            else
            {
                ownerSearch.Clear();
                ownerSearch.AddRange(owners.Where(o => o.OwnerId == DispatchKardexCondition.SelectedOwner).Select(o => o.Name));
                ownerpicker.Text = ownerSearch[0];
            }

            wait.IsRunning = false;
            grid.IsVisible = true;
        }


        /// <summary>
        /// Rebuilds the suggestions by matching each owner name against the fixed-up text as a
        /// case-sensitive substring, so typing part of a name lists every owner that contains it.
        /// Empty text lists all names, including owners without an id, which OnAppearing leaves
        /// out.
        /// </summary>
        private void Ownerpicker_TextChanged(object sender, AutoSuggestBoxTextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(ownerpicker.Text))
            {
                ownerSearch.Clear();
                // ItemsSource is cleared and then reassigned around the refill, so the control is
                // handed the list again instead of only keeping the reference it already holds.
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
        /// Filters goods names the same way as the owner box. With empty text, every goods name is
        /// listed.
        /// </summary>
        private void Goodspicker_TextChanged(object sender, AutoSuggestBoxTextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(goodspicker.Text))
            {
                goodsSearch.Clear();
                goodspicker.ItemsSource = null;
                goodsSearch.AddRange(Goods.Where(o => o.GoodsName.Contains(Tools.FixText(goodspicker.Text))).Select(o => o.GoodsName).ToList());
                goodspicker.ItemsSource = goodsSearch;
            }
            else
            {
                goodsSearch.Clear();
                goodspicker.ItemsSource = null;
                goodsSearch.AddRange(Goods.Select(o => o.GoodsName).ToList());
                goodspicker.ItemsSource = goodsSearch;
            }
        }
    }
}
