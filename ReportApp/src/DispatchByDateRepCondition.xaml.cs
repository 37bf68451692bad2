/*
 * Lets the user choose a date range, a from/till product range and an owner for a dispatch-by-date
 * report, and passes that choice on through static fields. On appearing it loads date and
 * product-code bounds plus the goods and owner lists from services, then fills the controls from
 * the values saved by the last submit or, where none are saved, from those bounds. Typing in any
 * of the three suggestion boxes refilters its list by substring. Submitting matches the typed
 * names back to goods and owners, writes ids, codes and Persian date strings into
 * DispatchByDateCondition, sets DispatchByDateRep to reload from page 1, and pops the page.
 */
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
    public partial class DispatchByDateRepCondition : ContentPage
    {
        /// <summary>
        /// These lists are static, so every instance of the page shares them, and each instance's
        /// constructor replaces them.
        /// </summary>
        static List<OwnerViewModel> owners;
        static List<GoodsViewModel> goods;
        static List<string> ownerSearch;
        static List<string> fromGoodsSearch, tillGoodsSearch;
        /// <summary>
        /// Submit sets this flag, and only the end of OnAppearing clears it, so a second tap is
        /// ignored until the next load has finished.
        /// </summary>
        public static bool IsDisabled {  get; set; }
        /// <summary>
        /// Resets the shared lists before InitializeComponent, dropping whatever an earlier
        /// instance of the page left in them.
        /// </summary>
        public DispatchByDateRepCondition()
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
            if (IsDisabled)
                return;
            IsDisabled = true;
            // Dates leave this page as Persian date strings, and OnAppearing turns them back into
            // dates with Tools.GenGreDate.
            string fromDateConverted = Tools.GenPersianDateString(fromDate.SelectedDate);
            string tillDateConverted = Tools.GenPersianDateString(tillDate.SelectedDate);
            // Matching is by exact name after Tools.FixText. Text that names no product leaves
            // fromGoods null, and that end of the code range open.
            var fromGoods = goods.Where(g => g.GoodsName == Tools.FixText(fromgoodpicker.Text)).FirstOrDefault();
            var tillGoods = goods.Where(g => g.GoodsName == Tools.FixText(tillgoodpicker.Text)).FirstOrDefault();
            var owner = owners.Where(o => o.Name == Tools.FixText(ownerpicker.Text)).FirstOrDefault();

            // When no name matches, FirstOrDefault yields the id type's default, and OnAppearing
            // checks the stored id against null to choose between the saved item and the bound.
            DispatchByDateCondition.SelectedFromGoods = goods.Where(g => g.GoodsName == Tools.FixText(fromgoodpicker.Text)).Select(g => g.GoodsId).FirstOrDefault();
            DispatchByDateCondition.SelectedTillGoods = goods.Where(g => g.GoodsName == Tools.FixText(tillgoodpicker.Text)).Select(g => g.GoodsId).FirstOrDefault();
            DispatchByDateCondition.SelectedOwner = owners.Where(o => o.Name == Tools.FixText(ownerpicker.Text)).Select(o => o.OwnerId).FirstOrDefault();

            DispatchByDateCondition.SelectedFromDate = fromDateConverted;
            DispatchByDateCondition.SelectedTillDate = tillDateConverted;
            DispatchByDateCondition.FromGoodsCode = fromGoods?.GoodsCode;
            DispatchByDateCondition.TillGoodsCode = tillGoods?.GoodsCode;
            // This and page = 1 are set before PopAsync, so they are already in place when
            // navigation returns to the previous page.
            DispatchByDateRep.GetData = true;
            // When no owner matches the typed text, OwnerId is cleared like SelectedOwner, so the
            // report covers every owner, as the page then shows.
            if (owner != null)
                DispatchByDateCondition.OwnerId = owner.OwnerId;
            else
                DispatchByDateCondition.OwnerId = null;

            DispatchByDateRep.page = 1;
            await Navigation.PopAsync();
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The spinner shows and the grid stays hidden until every service call below has
            // returned.
            wait.IsRunning = true;
            grid.IsVisible = false;
            var maxmindate = await new DispatchService().GetMaxMinDate();
            // A date saved by an earlier submit wins; otherwise the range defaults to the earliest
            // and latest dates from GetMaxMinDate.
            if (DispatchByDateCondition.SelectedFromDate == null)
                fromDate.SelectedDate = Tools.GenGreDate(maxmindate.minDate);
            else fromDate.SelectedDate = Tools.GenGreDate(DispatchByDateCondition.SelectedFromDate);
            if (DispatchByDateCondition.SelectedTillDate == null)
                tillDate.SelectedDate = Tools.GenGreDate(maxmindate.maxDate);
            else tillDate.SelectedDate = Tools.GenGreDate(DispatchByDateCondition.SelectedTillDate);


            goods = await new GoodsService().GetGoods();
            owners = await new OwnerService().GetOwners();
            // These full goods sources are replaced below by the one-name search lists.
            fromgoodpicker.ItemsSource = goods;

            tillgoodpicker.ItemsSource = goods;
            var maxminGoodsCode = await new DispatchService().GetMaxMinGoodsCode();
            // With no saved product, the product whose code equals minGoodsCode is preselected.
            // Indexing [0] needs at least one such product, and when several match, the first name
            // is shown.
            if (DispatchByDateCondition.SelectedFromGoods == null)
            {
                fromGoodsSearch.Clear();
                fromGoodsSearch.AddRange(goods.Where(x => x.GoodsCode == maxminGoodsCode.minGoodsCode).Select(x => x.GoodsName).ToList());
                fromgoodpicker.ItemsSource = fromGoodsSearch;
                fromgoodpicker.Text = fromGoodsSearch[0];
            }
            else
            {

                fromGoodsSearch.Clear();
                fromGoodsSearch.AddRange(goods.Where(x => x.GoodsId == DispatchByDateCondition.SelectedFromGoods).Select(x => x.GoodsName).ToList());
                fromgoodpicker.ItemsSource = fromGoodsSearch;
                fromgoodpicker.Text = fromGoodsSearch[0];
            }
            // This mirrors the lower end, using maxGoodsCode or the saved till id.
            if (DispatchByDateCondition.SelectedTillGoods == null)
            {
                tillGoodsSearch.Clear();
                tillGoodsSearch.AddRange(goods.Where(x => x.GoodsCode == maxminGoodsCode.maxGoodsCode).Select(x => x.GoodsName).ToList());
                tillgoodpicker.ItemsSource = tillGoodsSearch;
                tillgoodpicker.Text = tillGoodsSearch[0];
            }
            else
            {
                tillGoodsSearch.Clear();
                tillGoodsSearch.AddRange(goods.Where(x => x.GoodsId == DispatchByDateCondition.SelectedTillGoods).Select(x => x.GoodsName).ToList());
                tillgoodpicker.ItemsSource = tillGoodsSearch;
                tillgoodpicker.Text = tillGoodsSearch[0];
            }
            // The picker keeps this list object as its source, so the Clear and AddRange in the
            // branches below change its suggestions without reassigning ItemsSource.
            ownerSearch.AddRange(owners.Select(o => o.Name).ToList());
            ownerpicker.ItemsSource = ownerSearch;
            
            if (DispatchByDateCondition.SelectedOwner == null)
            {
                ownerSearch.Clear();
                // With no saved owner, the owner whose OwnerId is null is preselected, and [0]
                // requires such an entry to exist.
                ownerSearch.AddRange(owners.Where(o => o.OwnerId == null).Select(o => o.Name).ToList());
                ownerpicker.Text = ownerSearch[0];
            }
            else
            {
                ownerSearch.Clear();
                ownerSearch.AddRange(owners.Where(o => o.OwnerId == DispatchByDateCondition.SelectedOwner).Select(o => o.Name).ToList());
                ownerpicker.Text = ownerSearch[0];
            }
            wait.IsRunning = false;
            // Submitting is re-enabled only after every list and control has been filled.
            IsDisabled = false;
            grid.IsVisible = true;
        }

        /// <summary>
        /// Refilters owner names by case-sensitive substring of the fixed text: typing "ab" keeps
        /// "Slab" but not "Abacus". Empty text restores every name. ItemsSource is set to null and
        /// back so the box rereads the refilled List&lt;string&gt;, which reports no changes of its
        /// own.
        /// </summary>
        private void Ownerpicker_TextChanged(object sender, dotMorten.Xamarin.Forms.AutoSuggestBoxTextChangedEventArgs e)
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
        /// This applies the owner box's filtering to goods names, for the upper end of the product
        /// range.
        /// </summary>
        private void Tillgoodpicker_TextChanged(object sender, dotMorten.Xamarin.Forms.AutoSuggestBoxTextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(tillgoodpicker.Text))
            {
                tillGoodsSearch.Clear();
                tillgoodpicker.ItemsSource = null;
                tillGoodsSearch.AddRange(goods.Where(o => o.GoodsName.Contains(Tools.FixText(tillgoodpicker.Text))).Select(o => o.GoodsName).ToList());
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
        /// This applies the same filtering for the lower end of the product range.
        /// </summary>
        private void Fromgoodpicker_TextChanged(object sender, dotMorten.Xamarin.Forms.AutoSuggestBoxTextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(fromgoodpicker.Text))
            {
                fromGoodsSearch.Clear();
                fromgoodpicker.ItemsSource = null;
                fromGoodsSearch.AddRange(goods.Where(o => o.GoodsName.Contains(Tools.FixText(fromgoodpicker.Text))).Select(o => o.GoodsName).ToList());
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
