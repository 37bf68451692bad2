/*
 * Lets the user choose an owner and a till date for the owner party order report, then hands the
 * choice back to the report page. OnAppearing loads the date range and the owner list, and
 * prefills both controls from earlier choices kept in OrderModel. Typing in the owner box filters
 * the suggestions by substring. Submitting saves the choice in static OrderModel fields, tells
 * OwnerPartyOrderRep to reload from page 1, and closes this page.
 */
using Acr.UserDialogs;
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
    public partial class OwnerPartyOrderRepCondition : ContentPage
    {
        /// <summary>
        /// Static, so it is shared by every instance; the constructor empties it and OnAppearing
        /// replaces it with the service result.
        /// </summary>
        static List<OwnerViewModel> owners;
        /// <summary>
        /// The same list instance stays bound as the picker's ItemsSource, and the handlers clear
        /// and refill it.
        /// </summary>
        static List<string> ownerSearch;
        public static bool IsDisabled { get; set; }

        public OwnerPartyOrderRepCondition()
        {

            owners = new List<OwnerViewModel>();
            ownerSearch = new List<string>();
            InitializeComponent();

        }

        private async void SubmitCondition_onClickedAsync(object sender, EventArgs e)
        {
            // The flag is set before the first await, so a second tap while PopAsync runs returns
            // at once; OnAppearing clears it.
            if (IsDisabled)
                return;
            IsDisabled = true;
            // Stored as a Persian date string, which OnAppearing turns back with GenGreDate to
            // prefill the picker.
            var tillDateText = Tools.GenPersianDateString(tillDate.SelectedDate);

            var owner = owners.Where(x => x.Name == Tools.FixText(ownerpicker.Text)).FirstOrDefault();
            // Looked up by exact name after FixText, so a partly typed or unmatched name leaves
            // SelectedOwner null, and OwnerId the first owner with an id, which the page then
            // shows.
            OrderModel.SelectedOwner = owners.Where(x => x.Name == Tools.FixText(ownerpicker.Text)).Select(x => x.OwnerId).FirstOrDefault();
            OrderModel.SelectedTillDate = tillDateText;
            OwnerPartyOrderRep.GetData = true;
            // If no owner has an id, First throws InvalidOperationException.
            if (owner?.OwnerId != null)
                OrderModel.OwnerId = owner.OwnerId.Value;
            else
                OrderModel.OwnerId = owners.First(x => x.OwnerId != null).OwnerId.Value;

            // The report reloads from its first page with the new filter.
            OwnerPartyOrderRep.page = 1;
            await Navigation.PopAsync();

        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            IsDisabled = false;
            wait.IsRunning = true;
            grid.IsVisible = false;

            var serv = new OrderService();
            DateViewModel maxMinDate = await serv.GetMaxMinDate();
            // A previously chosen date wins; otherwise the latest date from the service is used.
            if (OrderModel.SelectedTillDate == null)
                tillDate.SelectedDate = Tools.GenGreDate(maxMinDate.maxDate);
            else
                tillDate.SelectedDate = Tools.GenGreDate(OrderModel.SelectedTillDate);

            owners = await (new OwnerService()).GetOwners();

            ownerSearch.Clear();
            ownerSearch.AddRange(owners.Where(x => x.OwnerId.HasValue).Select(x => x.Name).ToList());
            ownerpicker.ItemsSource = ownerSearch;
            // ownerSearch[0] throws when the filter matches nothing, such as a saved owner id that
            // is no longer listed.
            if (OrderModel.SelectedOwner == null)
            {

                ownerSearch.Clear();
                ownerSearch.AddRange(owners.Where(o => o.OwnerId.HasValue).Select(o => o.Name).ToList());
                ownerpicker.Text = ownerSearch[0];

            }
            else
            {

                ownerSearch.Clear();
                ownerSearch.AddRange(owners.Where(o => o.OwnerId == OrderModel.SelectedOwner).Select(o => o.Name).ToList());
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
                // Clearing ItemsSource before reassigning the same list makes the control rebind
                // to the refilled list.
                ownerpicker.ItemsSource = null;

                ownerSearch.AddRange(owners.Where(o => o.Name.Contains(Tools.FixText(ownerpicker.Text))).Select(o => o.Name).ToList());
                ownerpicker.ItemsSource = ownerSearch;

            }
            else
            {
                ownerSearch.Clear();
                ownerpicker.ItemsSource = null;
                // With empty text, every owner is suggested, including those without an id, which
                // OnAppearing leaves out.
                ownerSearch.AddRange(owners.Select(o => o.Name).ToList());
                ownerpicker.ItemsSource = ownerSearch;

            }
        }



    }
}
