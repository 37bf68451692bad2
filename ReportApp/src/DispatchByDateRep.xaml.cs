/*
 * Code-behind for a page that shows a date-filtered dispatch report as a paged list with totals,
 * using filter values read from static DispatchByDateCondition properties. OnAppearing reloads the
 * first page and the summary only when the static GetData flag is set, then clears it. Scrolling
 * to the last row fetches the next page through LoadItems, which advances the static page counter.
 * Waiting and Ending bracket each load and share the isLoading flag, which keeps overlapping
 * scroll loads from starting.
 */
using Acr.UserDialogs;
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
    public partial class DispatchByDateRep : ContentPage
    {
        ObservableCollection<GoodsReportViewModel> Items;
        public static bool GetData { get; set; }
        /// <summary>
        /// Next page number to request; it is static, so its value is shared by every instance of
        /// this page.
        /// </summary>
        public static int page { get; set; }
        private CancellationTokenSource throttleCts = new CancellationTokenSource();
        /// <summary>
        /// Set by Waiting and cleared by Ending; while it is true, ListItemAppearing ignores new
        /// rows.
        /// </summary>
        bool isLoading;


        public DispatchByDateRep()
        {
            InitializeComponent();
            page = 1;
            Items = new ObservableCollection<GoodsReportViewModel>();
            // The inline spinner is on from construction until the first Ending call.
            wait.IsEnabled = true;
            wait.IsRunning = true;
            wait.IsVisible = true;

        }

        void ListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            Waiting(false);
            GoodsReportViewModel thisRow = e.Item as GoodsReportViewModel;
            // PushAsync is not awaited, so Ending hides the loading dialog as soon as navigation
            // starts.
            Navigation.PushAsync(new DispatchByDateRepDetails(thisRow));
            Ending();

        }
        void SetCondition_onClicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new DispatchByDateRepCondition());
        }
        async void ListItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            if (isLoading)
            {
                return;
            }
            // An empty list means the first load has not filled it yet, so scrolling must not
            // start paging.
            if (Items.Count == 0)
            {
                return;
            }
            Waiting(true);
            var item = e.Item as GoodsReportViewModel;
            try
            {
                // Only the last loaded row triggers a fetch, which gives incremental loading as
                // the user scrolls down.
                if (item == Items[Items.Count - 1])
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
            var dispatchData = await new DispatchService().GetDispatchAbstractRepByDateByPage(DispatchByDateCondition.OwnerId, DispatchByDateCondition.FromGoodsCode, DispatchByDateCondition.TillGoodsCode, DispatchByDateCondition.SelectedTillDate, DispatchByDateCondition.SelectedFromDate, page);
            foreach (var item in dispatchData)
            {
                Items.Add(item);
            }
            // Setting ItemsSource to null and then back to Items makes the list rebind to the
            // grown collection.
            replist.ItemsSource = null;
            replist.ItemsSource = Items;
            // The counter advances only after the fetch succeeds, so an exception leaves it
            // unchanged and the next scroll asks for the same page again.
            page = page + 1;
        }
        protected async override void OnAppearing()
        {
            Waiting(true);
            GC.Collect();

            try
            {
                if (GetData)
                {
                    Items.Clear();
                    await LoadItems();
                    await LoadSumery();
                    // The flag is cleared only on success; if a call throws, the next appearance
                    // tries the reload again.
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
        /// <summary>
        /// A value of true shows the inline spinner and false shows a modal loading dialog; both
        /// set isLoading.
        /// </summary>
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
                UserDialogs.Instance.ShowLoading("لطفا صبر کنید");
            }
            isLoading = true;
        }
        /// <summary>
        /// Undoes either form of Waiting and turns the list and the con control back on.
        /// </summary>
        private void Ending()
        {
            UserDialogs.Instance.HideLoading();
            replist.IsEnabled = true;
            isLoading = false;
            wait.IsEnabled = false;
            wait.IsRunning = false;
            wait.IsVisible = false;
            con.IsEnabled = true;
        }
        private async Task LoadSumery()
        {
            var sumData = await new DispatchService().GetDispatchAbstractRepSum(DispatchByDateCondition.OwnerId, DispatchByDateCondition.FromGoodsCode, DispatchByDateCondition.TillGoodsCode, DispatchByDateCondition.SelectedTillDate, DispatchByDateCondition.SelectedFromDate);
            SetReportSumery(sumData);
        }
        private void SetReportSumery(SummationReportViewModel sum)
        {
            lblSumGrossWeight.Text = sum.sumGrossWeight.ToString();
            lblSumNetWeight.Text = sum.sumNetWeight.ToString();
            lblSumQuantity.Text = sum.sumQuantity.ToString();
        }
        private bool isConnected()
        {
            if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                DisplayAlert("خطا", "عدم اتصال به اینترنت", "تایید");
                return false;
            }
            return true;
        }
    }
}
