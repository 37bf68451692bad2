/*
 * A Xamarin.Forms page shows a paged list of owner-party order rows with summary totals, fetched
 * from OrderService using OrderModel.OwnerId and OrderModel.SelectedTillDate. OnAppearing reloads
 * only while the static GetData flag is true: it clears Items, fetches one page, then the totals,
 * and clears the flag. Scrolling to the last row fetches the next page and appends it. The
 * isLoading flag is shared by the load paths so a scroll cannot start a second fetch while one is
 * running. Tapping a row opens its details page, and the condition button opens the condition
 * page.
 */
using Acr.UserDialogs;
using dotMorten.Xamarin.Forms;
using ReportApp.Models;
using ReportApp.Models.Services;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ReportApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OwnerPartyOrderRep : ContentPage
    {
        /// <summary>
        /// Backing collection for the list; rows from every fetched page accumulate here until
        /// OnAppearing clears it.
        /// </summary>
        ObservableCollection<OwnerPartyOrderGoodsRemainViewModel> Items;
        /// <summary>
        /// While true, the next OnAppearing discards the current rows and reloads from the service.
        /// </summary>
        public static bool GetData { get; set; }
        /// <summary>
        /// Next page number to request; it is static, so it is shared by all instances, and each
        /// constructor resets it to 1.
        /// </summary>
        public static int page { get; set; }
        bool isLoading;

        public OwnerPartyOrderRep()
        {
            InitializeComponent();
            page = 1;
            this.Items = new ObservableCollection<OwnerPartyOrderGoodsRemainViewModel>();
            wait.IsEnabled = true;
            wait.IsRunning = true;
            wait.IsVisible = true;
        }

        private void ListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = e.Item as OwnerPartyOrderGoodsRemainViewModel;
            Navigation.PushAsync(new OwnerPartyOrderRepDetails(item));
        }


        void SetCondition_onClicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new OwnerPartyOrderRepCondition());
        }
        async void ListItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // An empty list means the first page has not arrived yet, so scrolling does not fetch
            // anything.
            if (isLoading || Items.Count == 0)
                return;
            Waiting(true);

            var item = e.Item as OwnerPartyOrderGoodsRemainViewModel;
            try
            {
                // The next page is fetched only when the row that appeared is the same object as
                // the last row held.
                if (item == Items[Items.Count - 1])
                {
                    await LoadItems();
                }
            }
            catch (Exception error)
            {
                await DisplayAlert("خطا", "خطا در برقراری ارتباط با سرور!" + error.Message, "تایید");
            }

            // Runs after both success and error, so isLoading is cleared and later scrolls can
            // load again.
            Ending();
        }
        void Waiting(bool isShow)
        {
            if (isShow)
            {
                wait.IsEnabled = true;
                wait.IsRunning = true;
                wait.IsVisible = true;

            }
            else
            {
                UserDialogs.Instance.ShowLoading("لطفا صبر کنید");
            }
            // Set in both branches, which blocks ListItemAppearing until Ending clears it.
            isLoading = true;

        }

        void Ending()
        {
            UserDialogs.Instance.HideLoading();
            replist.IsEnabled = true;
            isLoading = false;
            wait.IsEnabled = false;
            wait.IsRunning = false;
            wait.IsVisible = false;
            con.IsEnabled = true;
        }
        async Task LoadItems()
        {
            var modelList = await new OrderService().GetOwnerPartyOrderRepByPage(OrderModel.OwnerId, OrderModel.SelectedTillDate, page);
            foreach (var item in modelList)
            {
                Items.Add(item);
            }
            // Assigning null first makes the ListView take the collection again instead of seeing
            // the same reference.
            replist.ItemsSource = null;
            replist.ItemsSource = Items;
            // Advanced only after a successful fetch; if the service throws, the same page is
            // requested on the next attempt.
            page += 1;
        }

        bool isConnected()
        {
            if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                DisplayAlert("خطا", "عدم اتصال به اینترنت", "تایید");
                return false;
            }
            return true;
        }
        protected async override void OnAppearing()
        {
            // With no connection the alert is shown without awaiting it, and nothing is loaded.
            if (!isConnected()) return;
            GC.Collect();
            Waiting(true);
            try
            {
                if (GetData)
                {
                    Items.Clear();
                    await LoadItems();
                    await LoadSumery();
                    // Reached only if both loads succeed; after an exception GetData stays true,
                    // so the next appearance tries again.
                    GetData = false;
                }
            }
            catch (Exception error)
            {
                await DisplayAlert("خطا", "خطا در برقراری ارتباط با سرور!" + error.Message, "تایید");
            }
            replist.ItemsSource = Items;
            Ending();

        }

        async Task LoadSumery()
        {
            wait.IsEnabled = true;
            wait.IsRunning = true;
            wait.IsVisible = true;
            // When called from OnAppearing, isLoading is already true; it is set false here before
            // Ending runs.
            isLoading = true;


            var sum = await new OrderService().GetOwnerPartyOrderRepSum(OrderModel.OwnerId, OrderModel.SelectedTillDate);
            SetReportSumery(sum);
            isLoading = false;

            wait.IsEnabled = false;
            wait.IsRunning = false;
            wait.IsVisible = false;
            con.IsEnabled = true;
        }
        private void SetReportSumery(OwnerPartyOrderGoodsRemainViewModel sum)
        {
            // Each total is shown using its default ToString format, so the text follows the
            // current culture.
            lblOrderQuantity.Text = sum.OrderQuantity.ToString();
            lblOrderNetWeight.Text = sum.OrderNetWeight.ToString();
            lblOrderGrossWeight.Text = sum.OrderGrossWeight.ToString();
            lblDispatchQuantity.Text = sum.DispatchQuantity.ToString();
            lblDispatchNetWeight.Text = sum.DispatchNetWeight.ToString();
            lblDispatchGrossWeight.Text = sum.DispatchGrossWeight.ToString();
            lblQuantityRemain.Text = sum.QuantityRemain.ToString();
            lblRemainNetWeight.Text = sum.RemainNetWeight.ToString();
            lblRemainGrossWeight.Text = sum.GrossWeightRemain.ToString();
        }
    }
}
