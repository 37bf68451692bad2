/*
 * Lets the user pick a date range, a from/till goods range and an owner for the dispatch abstract
 * report, and passes the choice back through static properties of DispatchAbstractCondition before
 * popping the page. OnAppearing loads the min/max dates, goods, owners and min/max goods codes
 * from the services. It then fills each control either from the stored earlier selection or from
 * those server bounds. The three TextChanged handlers rebuild each autosuggest list as the user
 * types. On submit, the typed names are matched against the loaded lists to recover ids and codes,
 * so a name that matches nothing stores null for that field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ReportApp.Class;
using ReportApp.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ReportApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DispatchAbstractRepCondition : ContentPage
    {
        /// <summary>
        /// Static, so the loaded lists and suggestion lists are shared by every instance of the
        /// page; the constructor replaces them with empty lists each time a new page is built.
        /// </summary>
        private static List<OwnerViewModel> owners;
        private static List<GoodsViewModel> goods;
        private static List<string> ownerSearch;
        private static List<string> fromGoodsSearch;
        private static List<string> tillGoodsSearch;

        /// <summary>
        /// Starts false; submit sets it true so a second tap before the pop returns early, and
        /// OnAppearing clears it only after all data has loaded.
        /// </summary>
        public static bool IsDisabled { get; set; }

        public DispatchAbstractRepCondition()
        {
            owners = new List<OwnerViewModel>();
            ownerSearch = new List<string>();
            goods = new List<GoodsViewModel>();
            fromGoodsSearch = new List<string>();
            tillGoodsSearch = new List<string>();
            InitializeComponent();
        }

        /// <summary>
        /// Stores the whole condition in DispatchAbstractCondition, where OnAppearing reads it back
        /// on the next visit, then pops back to the previous page.
        /// </summary>
        private async void SubmitCondition_onClickedAsync(object sender, EventArgs e)
        {
            if (IsDisabled)
            {
                return;
            }
            IsDisabled = true;

            string fromDateText = Tools.GenPersianDateString(fromDate.SelectedDate);
            string tillDateText = Tools.GenPersianDateString(tillDate.SelectedDate);

            // Tools.FixText of the picker text must equal a loaded name exactly; with duplicate
            // names the first in list order wins, and no match gives null.
            GoodsViewModel fromGoods = goods.Where(g => g.GoodsName == Tools.FixText(fromgoodpicker.Text)).FirstOrDefault();
            GoodsViewModel tillGoods = goods.Where(g => g.GoodsName == Tools.FixText(tillgoodpicker.Text)).FirstOrDefault();
            OwnerViewModel owner = owners.Where(o => o.Name == Tools.FixText(ownerpicker.Text)).FirstOrDefault();

            // The projection yields the id itself, so both an unmatched name and a matched item
            // whose id is null store null; OnAppearing then treats the field as unset and falls
            // back to the server bound or the null-id owner entry.
            DispatchAbstractCondition.SelectedFromGoods = goods.Where(g => g.GoodsName == Tools.FixText(fromgoodpicker.Text)).Select(g => g.GoodsId).FirstOrDefault();
            DispatchAbstractCondition.SelectedTillGoods = goods.Where(g => g.GoodsName == Tools.FixText(tillgoodpicker.Text)).Select(g => g.GoodsId).FirstOrDefault();
            DispatchAbstractCondition.SelectedOwner = owners.Where(o => o.Name == Tools.FixText(ownerpicker.Text)).Select(o => o.OwnerId).FirstOrDefault();
            DispatchAbstractCondition.SelectedFromDate = fromDateText;
            DispatchAbstractCondition.SelectedTillDate = tillDateText;
            // An unmatched goods name leaves that end of the code range open, as the default
            // range the page then shows.
            DispatchAbstractCondition.FromGoodsCode = fromGoods?.GoodsCode;
            DispatchAbstractCondition.TillGoodsCode = tillGoods?.GoodsCode;
            DispatchAbstractRep.GetData = true;
            // An unmatched owner clears OwnerId, so the report covers every owner, as the page
            // then shows.
            if (owner != null)
            {
                DispatchAbstractCondition.OwnerId = owner.OwnerId;
            }
            else
            {
                DispatchAbstractCondition.OwnerId = null;
            }
            // GetData and page are set on DispatchAbstractRep before PopAsync, so both are in
            // place by the time the previous page shows again.
            DispatchAbstractRep.page = 1;
            await Navigation.PopAsync();
        }

        /// <summary>
        /// Hides the grid and runs the spinner while the service calls are awaited one after
        /// another; the controls show only once all of them are done.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            wait.IsRunning = true;
            grid.IsVisible = false;

            DateViewModel dates = await new Models.Services.DispatchService().GetMaxMinDate();
            // A null stored date means no earlier submit, so the server's min date fills the
            // start; a stored one is turned back into a date with Tools.GenGreDate from the string
            // that GenPersianDateString produced.
            if (DispatchAbstractCondition.SelectedFromDate == null)
            {
                fromDate.SelectedDate = Tools.GenGreDate(dates.minDate);
            }
            else
            {
                fromDate.SelectedDate = Tools.GenGreDate(DispatchAbstractCondition.SelectedFromDate);
            }
            if (DispatchAbstractCondition.SelectedTillDate == null)
            {
                tillDate.SelectedDate = Tools.GenGreDate(dates.maxDate);
            }
            else
            {
                tillDate.SelectedDate = Tools.GenGreDate(DispatchAbstractCondition.SelectedTillDate);
            }

            goods = await new Services.GoodsService().GetGoods();
            owners = await new Services.OwnerService().GetOwners();
            fromgoodpicker.ItemsSource = goods;
            tillgoodpicker.ItemsSource = goods;

            GoodsCodeViewModel maxminGoodsCode = await new Models.Services.DispatchService().GetMaxMinGoodsCode();

            // Example: with nothing stored and a min goods code C, fromGoodsSearch becomes the
            // names of every goods whose code is C, and the first name becomes the picker text;
            // indexing [0] needs at least one such goods, as does the stored-id branch.
            if (!DispatchAbstractCondition.SelectedFromGoods.HasValue)
            {
                fromGoodsSearch.Clear();
                fromGoodsSearch.AddRange(goods.Where(x => x.GoodsCode == maxminGoodsCode.minGoodsCode).Select(x => x.GoodsName).ToList());
                fromgoodpicker.ItemsSource = fromGoodsSearch;
                fromgoodpicker.Text = fromGoodsSearch[0];
            }
            else
            {
                fromGoodsSearch.Clear();
                fromGoodsSearch.AddRange(goods.Where(x => x.GoodsId == DispatchAbstractCondition.SelectedFromGoods.Value).Select(x => x.GoodsName).ToList());
                fromgoodpicker.ItemsSource = fromGoodsSearch;
                fromgoodpicker.Text = fromGoodsSearch[0];
            }

            if (!DispatchAbstractCondition.SelectedTillGoods.HasValue)
            {
                tillGoodsSearch.Clear();
                tillGoodsSearch.AddRange(goods.Where(x => x.GoodsCode == maxminGoodsCode.maxGoodsCode).Select(x => x.GoodsName).ToList());
                tillgoodpicker.ItemsSource = tillGoodsSearch;
                tillgoodpicker.Text = tillGoodsSearch[0];
            }
            else
            {
                tillGoodsSearch.Clear();
                tillGoodsSearch.AddRange(goods.Where(x => x.GoodsId == DispatchAbstractCondition.SelectedTillGoods.Value).Select(x => x.GoodsName).ToList());
                tillgoodpicker.ItemsSource = tillGoodsSearch;
                tillgoodpicker.Text = tillGoodsSearch[0];
            }

            ownerSearch.AddRange(owners.Select(o => o.Name).ToList());
            ownerpicker.ItemsSource = ownerSearch;
            ownerpicker.ItemsSource = owners.ToList();
            // With no stored owner, the text is set to the entry whose OwnerId is null, the same
            // entry that stores null again on submit; otherwise it is set to the stored owner's
            // name.
            if (!DispatchAbstractCondition.SelectedOwner.HasValue)
            {
                ownerSearch.Clear();
                ownerSearch.AddRange(owners.Where(o => !o.OwnerId.HasValue).Select(o => o.Name));
                ownerpicker.Text = ownerSearch[0];
            }
            else
            {
                ownerSearch.Clear();
                ownerSearch.AddRange(owners.Where(o => o.OwnerId == DispatchAbstractCondition.SelectedOwner.Value).Select(o => o.Name));
                ownerpicker.Text = ownerSearch[0];
            }

            // Re-enables submit only after every control is filled, so a tap during loading cannot
            // store half-loaded values.
            wait.IsRunning = false;
            grid.IsVisible = true;
            IsDisabled = false;
        }

        /// <summary>
        /// Rebuilds the suggestions on each text change: non-empty text keeps the owner names
        /// containing Tools.FixText(text), so typing ab over abc, xab and d leaves abc and xab;
        /// empty text restores every name.
        /// </summary>
        private void Ownerpicker_TextChanged(object sender, dotMorten.Xamarin.Forms.AutoSuggestBoxTextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(ownerpicker.Text))
            {
                ownerSearch.Clear();
                // ItemsSource is detached while the shared list is cleared and refilled, then
                // attached again with the new contents.
                ownerpicker.ItemsSource = null;
                ownerSearch.AddRange(owners.Where(o => o.Name.Contains(Tools.FixText(ownerpicker.Text))).Select(o => o.Name).ToList());
                ownerpicker.ItemsSource = ownerSearch;
                return;
            }
            ownerSearch.Clear();
            ownerpicker.ItemsSource = null;
            ownerSearch.AddRange(owners.Select(o => o.Name).ToList());
            ownerpicker.ItemsSource = ownerSearch;
        }

        /// <summary>
        /// Same filtering as the owner handler, over goods names for the till picker;
        /// String.Contains makes the match case-sensitive.
        /// </summary>
        private void Tillgoodpicker_TextChanged(object sender, dotMorten.Xamarin.Forms.AutoSuggestBoxTextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(tillgoodpicker.Text))
            {
                tillGoodsSearch.Clear();
                tillgoodpicker.ItemsSource = null;
                tillGoodsSearch.AddRange(goods.Where(o => o.GoodsName.Contains(Tools.FixText(tillgoodpicker.Text))).Select(o => o.GoodsName).ToList());
                tillgoodpicker.ItemsSource = tillGoodsSearch;
                return;
            }
            tillGoodsSearch.Clear();
            tillgoodpicker.ItemsSource = null;
            tillGoodsSearch.AddRange(goods.Select(o => o.GoodsName).ToList());
            tillgoodpicker.ItemsSource = tillGoodsSearch;
        }

        /// <summary>
        /// Mirrors the till handler for the from picker, filling fromGoodsSearch instead.
        /// </summary>
        private void Fromgoodpicker_TextChanged(object sender, dotMorten.Xamarin.Forms.AutoSuggestBoxTextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(fromgoodpicker.Text))
            {
                fromGoodsSearch.Clear();
                fromgoodpicker.ItemsSource = null;
                fromGoodsSearch.AddRange(goods.Where(o => o.GoodsName.Contains(Tools.FixText(fromgoodpicker.Text))).Select(o => o.GoodsName).ToList());
                fromgoodpicker.ItemsSource = fromGoodsSearch;
                return;
            }
            fromGoodsSearch.Clear();
            fromgoodpicker.ItemsSource = null;
            fromGoodsSearch.AddRange(goods.Select(o => o.GoodsName).ToList());
            fromgoodpicker.ItemsSource = fromGoodsSearch;
        }
    }
}
