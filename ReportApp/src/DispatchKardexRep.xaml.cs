/*
 * Shows a paged dispatch kardex report, filtered by the static values in DispatchKardexCondition.
 * OnAppearing reloads the rows and totals only when the static GetData flag is set, then clears
 * it. Scrolling to the last row fetches the next page using the shared page counter. Waiting and
 * Ending bracket each fetch and toggle isLoading, so overlapping scroll-triggered fetches are
 * skipped. Tapping a row opens its detail page, and the condition button opens the filter page.
 */
using Acr.UserDialogs;
using Plugin.Connectivity;
using ReportApp.Models;
using ReportApp.Models.Services;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ReportApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DispatchKardexRep : ContentPage
    {
        /// <summary>
        /// Static, so it keeps its value across navigation; when true, the next OnAppearing
        /// discards Items and reloads rows and totals.
        /// </summary>
        public static bool GetData { get; set; }
        /// <summary>
        /// Next page number to request: set to 1 by the constructor and increased after each
        /// successful fetch.
        /// </summary>
        public static int page { get; set; }

        private ObservableCollection<DispatchKardexViewModel> Items;
        /// <summary>
        /// Set by Waiting and cleared by Ending or LoadSumery; ListItemAppearing skips fetching
        /// while it is true.
        /// </summary>
        private bool isLoading;
        private CancellationTokenSource throttleCts = new CancellationTokenSource();

        public DispatchKardexRep()
        {
            InitializeComponent();

            page = 1;
            Items = new ObservableCollection<DispatchKardexViewModel>();
            wait.IsEnabled = true;
            wait.IsRunning = true;
            wait.IsVisible = true;
        }

        private void ListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            Waiting(false);

            var item = e.Item as DispatchKardexViewModel;

            // PushAsync is not awaited, so Ending runs at once and hides the dialog shown by
            // Waiting(false).
            Navigation.PushAsync(new DispatchKardexRepDetails(item));

            Ending();
        }

        private void SetCondition_onClicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new DispatchKardexRepCondition());
        }

        private async void ListItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // Also returns before the first page arrives, since Items[Items.Count - 1] would throw
            // on an empty list.
            if (isLoading || Items.Count == 0)
            {
                return;
            }

            Waiting(true);

            try
            {
                // Only the last row triggers a fetch: with 20 rows loaded, row 20 appearing
                // requests the current page.
                if ((e.Item as DispatchKardexViewModel) == Items[Items.Count - 1])
                {
                    await LoadItems();
                }
            }
            catch (Exception error)
            {
                await DisplayAlert("خطا", "خطا در برقراری ارتباط با سرور!" + error.Message, "تایید");
            }

            Ending();
        }

        private async Task LoadItems()
        {
            var repLoad = await new DispatchService().GetDispatchKardexRepByPage(DispatchKardexCondition.OwnerId, DispatchKardexCondition.GoodsId, DispatchKardexCondition.SelectedTillDate, DispatchKardexCondition.SelectedFromDate, page);

            foreach (var res in repLoad)
            {
                Items.Add(res);
            }

            // Clearing ItemsSource before reassigning the same collection makes the ListView bind
            // to it again.
            replist.ItemsSource = null;

            replist.ItemsSource = Items;
            // Advanced only after the fetch returns; if it throws, page is unchanged and the next
            // scroll requests the same page again.
            page++;
        }

        protected async override void OnAppearing()
        {
            // When offline, isConnected shows an alert and no loading indicator is started.
            if (!isConnected()) { return; }

            Waiting(true);

            GC.Collect();

            try
            {
                if (GetData)
                {
                    Items.Clear();
                    await LoadItems();
                    await LoadSumery();

                    // Cleared only after both fetches succeed; an exception skips this line, so
                    // the next appearance retries.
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

        private async Task LoadSumery()
        {
            var sum = await new DispatchService().GetDispatchKardexRepSum(DispatchKardexCondition.OwnerId, DispatchKardexCondition.GoodsId, DispatchKardexCondition.SelectedTillDate, DispatchKardexCondition.SelectedFromDate);

            SetReportSumery(sum);

            isLoading = false;
        }

        private void Waiting(bool isShow)
        {
            if (isShow)
            {
                wait.IsEnabled = true;
                wait.IsRunning = true;
                wait.IsVisible = true;
            }
            else
            {
                // False shows a modal dialog instead of the inline indicator; both branches mark
                // loading.
                UserDialogs.Instance.ShowLoading("لطفا صبر کنید");
            }

            isLoading = true;
        }

        private void Ending()
        {
            // Hides both indicators, whichever one Waiting showed.
            UserDialogs.Instance.HideLoading();
            replist.IsEnabled = true;
            isLoading = false;

            wait.IsEnabled = false;
            wait.IsRunning = false;
            wait.IsVisible = false;

            con.IsEnabled = true;
        }

        private void SetReportSumery(SummationReportViewModel sum)
        {
            lblSumGrossWeight.Text = sum.sumGrossWeight.ToString();
            lblSumNetWeight.Text = sum.sumNetWeight.ToString();
            lblSumQuantity.Text = sum.sumQuantity.ToString();
        }

        private bool isConnected()
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                DisplayAlert("خطا", "عدم اتصال به اینترنت", "تایید");
                return false;
            }
            else
            {
                return true;
            }
        }
    }
}
