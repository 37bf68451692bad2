/*
 * Lists receipt report rows filtered by the static values in ReceiptByDateCondition, fetching them
 * page by page from ReceiptService. OnAppearing refetches only when the static GetData flag is
 * set: it clears the rows, loads a page, loads the summary totals and then clears the flag.
 * Scrolling to the last row loads the next page, numbered by the static page counter. Waiting and
 * Ending wrap each load, showing then hiding the indicators and setting then clearing isLoading.
 * Tapping a row opens its details, and the condition button opens the filter page.
 */
using System;
using System.Collections.ObjectModel;
using ReportApp.Models;
using ReportApp.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using System.Threading;
using Acr.UserDialogs;
using Plugin.Connectivity;

namespace ReportApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReceiptByDateRep : ContentPage
    {
        /// <summary>
        /// Holds the rows from every page loaded so far and is bound to replist.
        /// </summary>
        ObservableCollection<GoodsReportViewModel> Items;
        /// <summary>
        /// ListItemAppearing returns early while this is true, so scrolling cannot start a second
        /// fetch while one is still running.
        /// </summary>
        bool isLoading;
        /// <summary>
        /// Another page can set this; when it is true, the next OnAppearing refetches and then
        /// resets it to false.
        /// </summary>
        public static bool GetData { get; set; }
        /// <summary>
        /// Page number sent to the service. The constructor starts it at 1, and LoadItems
        /// increments it after each fetch: 1, then 2, then 3.
        /// </summary>
        public static int page { get; set; }
        private readonly CancellationTokenSource throttleCts = new CancellationTokenSource();

        public ReceiptByDateRep()
        {
            InitializeComponent();
            page = 1;
            Items = new ObservableCollection<GoodsReportViewModel>();
            // The inline spinner starts visible; Ending in OnAppearing hides it.
            wait.IsEnabled = true;
            wait.IsRunning = true;
            wait.IsVisible = true;
        }

        void ListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Waiting(false) shows the modal loading dialog instead of the spinner. Ending hides
            // it as soon as the push has started, because PushAsync is not awaited.
            Waiting(false);
            var goods = e.Item as GoodsReportViewModel;
            Navigation.PushAsync(new ReceiptByDateRepDetails(goods));
            Ending();
        }

        private void SetCondition_onClicked(object sender, EventArgs e)
        {
           Navigation.PushAsync(new ReceiptByDateRepCondition());
        }

        async void ListItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // An empty list has no last row to compare against, so nothing is fetched.
            if (isLoading || Items.Count == 0)
            {
                return;
            }
            Waiting(true);
            try
            {
                // A fetch starts only when the appearing row is the same object as the last row in
                // Items.
                if (e.Item as GoodsReportViewModel == this.Items[this.Items.Count - 1])
                {
                        await LoadItems();
                }
            }
            catch (Exception error)
            {
                await DisplayAlert("خطا", "خطا در برقراری ارتباط با سرور!" + error.Message, "تایید");
            }
            // Runs after both success and a caught error, so isLoading is always cleared.
            Ending();
        }

        private async Task LoadItems()
        {
            var goods = await new ReceiptService().GetReceiptAbstractRepByDateByPage(ReceiptByDateCondition.OwnerId,
                                                                                    ReceiptByDateCondition.FromGoodsCode,
                                                                                    ReceiptByDateCondition.TillGoodsCode,
                                                                                    ReceiptByDateCondition.SelectedFromDate,
                                                                                    ReceiptByDateCondition.SelectedTillDate, page);
            foreach (var g in goods)
                Items.Add(g);
            // Setting the source to null first makes the list rebind to the same collection after
            // new rows are added.
            this.replist.ItemsSource = null;
            this.replist.ItemsSource = this.Items;
            // The counter advances even when the service returns no rows.
            page++;
        }

        protected async override void OnAppearing()
        {
            GC.Collect();
            Waiting(true);
            try
            {
                // When GetData is false, returning to this page keeps the existing rows and only
                // rebinds them.
                if (GetData)
                {
                    Items.Clear();
                    await LoadItems();
                    // The totals use the same filters as the rows but take no page number.
                    await LoadSumery();
                    GetData = false;
                }
            }
            catch (Exception error)
            {
                await DisplayAlert("خطا", "خطا در برقراری ارتباط با سرور!" + error.Message, "تایید");
            }
            this.replist.ItemsSource = this.Items;
            Ending();
        }

        private async Task LoadSumery()
        {
            this.SetReportSumery(await new ReceiptService().GetReceiptAbstractRepSum(ReceiptByDateCondition.OwnerId, ReceiptByDateCondition.FromGoodsCode, 
                                                                                     ReceiptByDateCondition.TillGoodsCode, ReceiptByDateCondition.SelectedFromDate, 
                                                                                     ReceiptByDateCondition.SelectedTillDate));
        }

        void SetReportSumery(SummationReportViewModel sum)
        {
            lblSumGrossWeight.Text = sum.sumGrossWeight.ToString();
            lblSumNetWeight.Text = sum.sumNetWeight.ToString();
            lblSumQuantity.Text = sum.sumQuantity.ToString();
        }
#region Loading
        void Waiting(bool isShow)
        {
            // True shows the inline spinner and false shows the modal dialog; both paths set
            // isLoading.
            if (isShow)
            {
                wait.IsEnabled = true;
                wait.IsRunning = true;
                wait.IsVisible = true;
            }
            else
                UserDialogs.Instance.ShowLoading("لطفا صبر کنید");
            isLoading = true;
        }

        void Ending()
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


        bool isConnected()
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                DisplayAlert("خطا", "عدم اتصال به اینترنت", "تایید");
                return false;
            }
            return true;
        }
#endregion
    }
}
