/*
 * Lets the user pick the date range, goods range and owner for the receipt-by-date report, and
 * keeps the choices in static members of ReceiptByDateCondition. OnAppearing loads dates, goods
 * and owners through the services. It fills each picker from the saved choice or, when none is
 * saved, from the min and max dates and goods codes the receipt service returns. The three
 * TextChanged handlers narrow each auto-suggest list to names containing the typed text, and
 * SubmitCondition_onClickedAsync maps the typed names back to ids and codes by exact name match,
 * stores them with the dates, flags ReceiptByDateRep and returns to the previous page.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using dotMorten.Xamarin.Forms;
using ReportApp.Class;
using ReportApp.Models;
using ReportApp.Services;


namespace ReportApp
{

    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
    public partial class ReceiptByDateRepCondition: ContentPage
    {

        /// <summary>
        /// Guard against running submit twice. It is set on the first click and cleared only when
        /// OnAppearing runs again, and being static it is shared by every instance of the page.
        /// </summary>
        public static bool IsDisabled { get; set; }

        /// <summary>
        /// These static lists are shared by all instances. The constructor replaces each with a new
        /// empty list, and OnAppearing replaces goods and owners with the service results.
        /// </summary>
        private static List<OwnerViewModel> owners;

        private static List<string> ownerSearch;

        private static List<GoodsViewModel> goods;

        /// <summary>
        /// Suggestion lists for the from and till goods pickers. Each starts as the one name chosen
        /// in OnAppearing and is refilled in place by its TextChanged handler.
        /// </summary>
        private static List<string> fromGoodsSearch;

        private static List<string> tillGoodsSearch;

        public ReceiptByDateRepCondition()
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
            // A second tap while the first is still popping returns here. IsDisabled stays true
            // after PopAsync until this page appears again.
            if (IsDisabled)
                return;
            IsDisabled = true;
            // Dates are stored as strings from Tools.GenPersianDateString, and OnAppearing turns
            // saved strings back into picker dates with Tools.GenGreDate.
            var fromDateText = Tools.GenPersianDateString(fromDate.SelectedDate);
            var tillDateText = Tools.GenPersianDateString(tillDate.SelectedDate);
            // Lookups use exact equality with the FixText form of the typed text, so a partly
            // typed name that only appears as a suggestion matches nothing.
            var fromGoods = goods.Where(g => g.GoodsName == Tools.FixText(fromgoodpicker.Text)).FirstOrDefault();
            var tillGoods = goods.Where(g => g.GoodsName == Tools.FixText(tillgoodpicker.Text)).FirstOrDefault();
            var owner = owners.Where(o => o.Name == Tools.FixText(ownerpicker.Text)).FirstOrDefault();

            ReceiptByDateCondition.SelectedFromGoods = goods.Where(g => g.GoodsName == Tools.FixText(fromgoodpicker.Text)).Select(g => g.GoodsId).FirstOrDefault();
            ReceiptByDateCondition.SelectedTillGoods = goods.Where(g => g.GoodsName == Tools.FixText(tillgoodpicker.Text)).Select(g => g.GoodsId).FirstOrDefault();
            ReceiptByDateCondition.SelectedOwner = owners.Where(o => o.Name == Tools.FixText(ownerpicker.Text)).Select(o => o.OwnerId).FirstOrDefault();

            ReceiptByDateCondition.SelectedFromDate = fromDateText;
            ReceiptByDateCondition.SelectedTillDate = tillDateText;
            // fromGoods and tillGoods come from the same name match as the ids above, so an
            // unmatched or edited name leaves them null and that end of the code range open.
            ReceiptByDateCondition.FromGoodsCode = fromGoods?.GoodsCode;
            ReceiptByDateCondition.TillGoodsCode = tillGoods?.GoodsCode;
            // GetData and page are set on ReceiptByDateRep before popping, so they are in place
            // when that page comes back. The page number goes back to 1 for every new condition.
            ReceiptByDateRep.GetData = true;

            // OwnerId is cleared when no owner name matches, so the report covers every owner, as
            // the page then shows.
            if (owner != null)
                ReceiptByDateCondition.OwnerId = owner.OwnerId;
            else
                ReceiptByDateCondition.OwnerId = null;

            ReceiptByDateRep.page = 1;
            await Navigation.PopAsync();

        }
        protected async override void OnAppearing()
        {


            // The grid stays hidden behind the spinner until the service calls below have finished
            // and the pickers are filled.
            base.OnAppearing();

            IsDisabled = false;
            wait.IsRunning = true;
            grid.IsVisible = false;

            var mmdates = await new ReceiptService().GetMaxMinDate();
            // A saved selection takes precedence over the service's dates. On the first visit
            // nothing is saved, so the range opens at the min and max dates returned.
            if (ReceiptByDateCondition.SelectedFromDate == null)
            {

                fromDate.SelectedDate = Tools.GenGreDate(mmdates.minDate);


            }
            else
            {

                fromDate.SelectedDate = Tools.GenGreDate(ReceiptByDateCondition.SelectedFromDate);
            }


            if (ReceiptByDateCondition.SelectedTillDate == null)
            {

                tillDate.SelectedDate = Tools.GenGreDate(mmdates.maxDate);

            }
            else
            {

                tillDate.SelectedDate = Tools.GenGreDate(ReceiptByDateCondition.SelectedTillDate);
            }

            // Both goods pickers first point at the full goods list, and then each is switched to
            // its own one-name list below.
            goods = await new GoodsService().GetGoods();

            owners = await new OwnerService().GetOwners();

            fromgoodpicker.ItemsSource = goods;
            tillgoodpicker.ItemsSource = goods;

            // With no saved goods, each end defaults to the goods whose code equals the returned
            // min or max code. A saved id instead selects by GoodsId: for example, a
            // SelectedFromGoods of 7 puts the name of the goods with id 7 in the from picker.
            var maxminGoodsCode = await new ReceiptService().GetMaxMinGoodsCode();

            if (ReceiptByDateCondition.SelectedFromGoods == null)
            {

                fromGoodsSearch.Clear();

                fromGoodsSearch.AddRange(goods.Where(x => x.GoodsCode == maxminGoodsCode.minGoodsCode).Select(x => x.GoodsName).ToList());
                fromgoodpicker.ItemsSource = fromGoodsSearch;
                // Indexing [0] needs the query above to find at least one name.
                fromgoodpicker.Text = fromGoodsSearch[0];

            }
            else
            {

                fromGoodsSearch.Clear();


                fromGoodsSearch.AddRange(goods.Where(x => x.GoodsId == ReceiptByDateCondition.SelectedFromGoods).Select(x => x.GoodsName).ToList());
                fromgoodpicker.ItemsSource = fromGoodsSearch;
                fromgoodpicker.Text = fromGoodsSearch[0];
            }

            if (ReceiptByDateCondition.SelectedTillGoods == null)
            {

                tillGoodsSearch.Clear();

                tillGoodsSearch.AddRange(goods.Where(x => x.GoodsCode == maxminGoodsCode.maxGoodsCode).Select(x => x.GoodsName).ToList());
                tillgoodpicker.ItemsSource = tillGoodsSearch;
                tillgoodpicker.Text = tillGoodsSearch[0];

            }
            else
            {

                tillGoodsSearch.Clear();


                tillGoodsSearch.AddRange(goods.Where(x => x.GoodsId == ReceiptByDateCondition.SelectedTillGoods).Select(x => x.GoodsName).ToList());
                tillgoodpicker.ItemsSource = tillGoodsSearch;
                tillgoodpicker.Text = tillGoodsSearch[0];

            }


            ownerSearch.AddRange(owners.Select(o => o.Name).ToList());
            ownerpicker.ItemsSource = ownerSearch;

            ownerpicker.ItemsSource = owners.ToList();

            // With no saved owner, the text shows the name of the entry whose OwnerId is null, and
            // submit turns that name back into a null OwnerId.
            if (ReceiptByDateCondition.SelectedOwner == null)
            {
                ownerSearch.Clear();

                ownerSearch.AddRange(owners.Where(o => o.OwnerId == null).Select(o => o.Name));
                ownerpicker.Text = ownerSearch[0];

            }
            else
            {
                ownerSearch.Clear();


                ownerSearch.AddRange(owners.Where(o => o.OwnerId == ReceiptByDateCondition.SelectedOwner).Select(o => o.Name));
                ownerpicker.Text = ownerSearch[0];
            }
            wait.IsRunning = false;
            grid.IsVisible = true;
        }

        private void Ownerpicker_TextChanged(object sender, AutoSuggestBoxTextChangedEventArgs e)
        {
            if (!String.IsNullOrEmpty(ownerpicker.Text))
            {
                ownerSearch.Clear();
                // Setting ItemsSource to null first makes the reassignment of the same list object
                // a change the control sees, so it reloads the refilled names.
                ownerpicker.ItemsSource = null;
                // Contains is an ordinal, case-sensitive substring test, so a name is kept if the
                // typed text appears anywhere in it. Empty text shows every owner.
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
        /// This uses the same filtering as the owner picker, over goods names for the till end of
        /// the range.
        /// </summary>
        private void Tillgoodpicker_TextChanged(object sender, AutoSuggestBoxTextChangedEventArgs e)
        {
            if (!String.IsNullOrEmpty(tillgoodpicker.Text))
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
        /// This uses the same filtering as the owner picker, over goods names for the from end of
        /// the range.
        /// </summary>
        private void Fromgoodpicker_TextChanged(object sender, AutoSuggestBoxTextChangedEventArgs e)
        {
            if (!String.IsNullOrEmpty(fromgoodpicker.Text))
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
