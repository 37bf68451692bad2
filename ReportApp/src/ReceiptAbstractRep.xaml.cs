/*
 * Shows a paged receipt report whose filter values are read from static fields of
 * ReceiptAbstractCondition. OnAppearing reloads only while the static GetData flag is set: it
 * clears the rows, fetches one page and the totals, then clears the flag. Scrolling to the last
 * shown row fetches the next page and appends it. Waiting and Ending bracket each load, and the
 * isLoading flag they share stops a scroll from starting a second load while one is running.
 */
using Acr.UserDialogs;
using Plugin.Connectivity;
using ReportApp.Models;
using ReportApp.Services;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ReportApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReceiptAbstractRep : ContentPage
    {
        System.Collections.ObjectModel.ObservableCollection<GoodsReportViewModel> Items;
        public static bool GetData { get; set; }
        /// <summary>
        /// Page number sent with the next fetch; LoadItems advances it after each page is appended.
        /// </summary>
        public static int page { get; set; }
        bool isLoading;
        CancellationTokenSource throttleCts = new CancellationTokenSource();

        /// <summary>
        /// The spinner starts visible and stays visible until the first Ending call hides it.
        /// </summary>
        public ReceiptAbstractRep()
        {
            InitializeComponent();
            page = 1;
            Items = new System.Collections.ObjectModel.ObservableCollection<GoodsReportViewModel>();
            this.wait.IsEnabled = true;
            this.wait.IsRunning = true;
            this.wait.IsVisible = true;
        }

        private void ListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Passing false shows the modal loading dialog instead of the inline spinner.
            Waiting(false);

            var item = e.Item as GoodsReportViewModel;
            Navigation.PushAsync(new ReceiptAbstractRepDetails(item));
            Ending();
        }

        void SetCondition_onClicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new ReceiptAbstractRepCondition());
        }

        async void ListItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // An empty list is skipped, so only OnAppearing can load the first page.
            if (isLoading || Items.Count == 0)
                return;

            Waiting(true);

            try
            {
                // Reference comparison: a load happens only when the row coming into view is the
                // last one held.
                if (e.Item as GoodsReportViewModel == Items[Items.Count - 1])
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

        async Task LoadItems()
        {
            ReceiptService receiptService = new ReceiptService();
            // Filters are read from static ReceiptAbstractCondition fields, so they must be set
            // before GetData is raised.
            List<GoodsReportViewModel> goods = await receiptService.GetReceiptAbstractRepByPage(
            ReceiptAbstractCondition.OwnerId, ReceiptAbstractCondition.FromGoodsCode,
            ReceiptAbstractCondition.TillGoodsCode, ReceiptAbstractCondition.SelectedFromDate, ReceiptAbstractCondition.SelectedTillDate, page);
            foreach (var g in goods)
                Items.Add(g);
            // Clearing ItemsSource before reassigning the same collection makes the list take it
            // up again rather than see an unchanged value.
            replist.ItemsSource = null;
            replist.ItemsSource = Items;
            // Runs only after a successful fetch, so a failed page is requested again on the next
            // scroll.
            page += 1;
        }
        protected async override void OnAppearing()
        {
            System.GC.Collect();
            Waiting(true);
            try
            {
                if (GetData)
                {
                    Items.Clear();
                    await LoadItems();
                    await LoadSumery();
                    // Left true when either load throws, so the next appearance retries the whole
                    // reload.
                    GetData = false;
                }
            }
            catch (Exception error)
            {
                await DisplayAlert("خطا", "خطا در برقراری ارتباط با سرور!" + error.Message, "تایید");
            }
            // Rebinds even after a failed load, so rows fetched earlier still show.
            replist.ItemsSource = Items;
            Ending();
        }

        async Task LoadSumery()
        {
            ReceiptService receiptService = new ReceiptService();
            SummationReportViewModel sum = await receiptService.GetReceiptAbstractRepSum(
                  ReceiptAbstractCondition.OwnerId, ReceiptAbstractCondition.FromGoodsCode,
                  ReceiptAbstractCondition.TillGoodsCode, ReceiptAbstractCondition.SelectedFromDate, ReceiptAbstractCondition.SelectedTillDate);
            SetReportSumery(sum);

        }

        /// <summary>
        /// Each total is shown with its default ToString formatting.
        /// </summary>
        void SetReportSumery(SummationReportViewModel sum)
        {
            this.lblSumGrossWeight.Text = sum.sumGrossWeight.ToString();
            this.lblSumNetWeight.Text = sum.sumNetWeight.ToString();
            this.lblSumQuantity.Text = sum.sumQuantity.ToString();
        }
        /// <summary>
        /// True shows the inline spinner and false shows the modal dialog; both set isLoading,
        /// which Ending clears.
        /// </summary>
        void Waiting(bool isShow)
        {
            if (isShow)
            {
                this.wait.IsEnabled = true;
                this.wait.IsRunning = true;
                this.wait.IsVisible = true;
            }
            else
            {
                UserDialogs.Instance.ShowLoading("لطفا صبر کنید");
            }
            isLoading = true;
        }

        /// <summary>
        /// Hides both kinds of indicator whichever was shown, and re-enables the list and the con
        /// control.
        /// </summary>
        void Ending()
        {
            UserDialogs.Instance.HideLoading();
            replist.IsEnabled = true;
            isLoading = false;
            this.wait.IsEnabled = false;
            this.wait.IsRunning = false;
            this.wait.IsVisible = false;
            con.IsEnabled = true;
        }

        private bool isConnected()
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                // The alert is not awaited, so the method returns false at once.
                DisplayAlert("خطا", "عدم اتصال به اینترنت", "تایید");
                return false;
            }
            return true;
        }
    }

}
