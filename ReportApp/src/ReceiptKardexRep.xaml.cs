/*
 * Shows a paged receipt kardex report in a list, with totals shown in labels. The filters are read
 * from the static ReceiptKardexCondition members for every request. OnAppearing rebuilds the list
 * and totals only when the static GetData flag is set. Scrolling to the last row fetches the next
 * page. Waiting and Ending wrap each load, and the isLoading flag they toggle stops loads from
 * overlapping.
 */
using ReportApp.Models;
using ReportApp.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ReportApp
{
    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
    public partial class ReceiptKardexRep : ContentPage
    {
        /// <summary>
        /// Holds every page fetched so far. LoadItems appends to it, and OnAppearing clears it
        /// before reloading.
        /// </summary>
        ObservableCollection<ReceipKardexViewModel> Items;
        /// <summary>
        /// While this is true, ListItemAppearing returns early, so fast scrolling cannot request
        /// the same page twice.
        /// </summary>
        bool isLoading;
        /// <summary>
        /// Static flag checked in OnAppearing. It is reset to false only after a successful reload,
        /// so coming back to the page otherwise keeps the rows already loaded.
        /// </summary>
        public static bool GetData { get; set; }
        /// <summary>
        /// Next page to request. It starts at 1 in the constructor and LoadItems adds one after
        /// each fetch, so after two loads it is 3.
        /// </summary>
        public static int page { get; set; }
        private readonly System.Threading.CancellationTokenSource throttleCts = new System.Threading.CancellationTokenSource();
        public ReceiptKardexRep()
        {
            InitializeComponent();
            page = 1;
            Items = new ObservableCollection<ReceipKardexViewModel>();
            // The inline spinner shows until the first OnAppearing reaches Ending.
            wait.IsEnabled = true;
            wait.IsRunning = true;
            wait.IsVisible = true;

        }
        public ReceiptKardexRep(List<ReceipKardexViewModel> target)
        {
            InitializeComponent();
            BindingContext = target;
        }
        void ListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Passing false shows the blocking dialog instead of the spinner. PushAsync is not
            // awaited, so Ending hides the dialog as soon as navigation starts.
            Waiting(false);
            var item = e.Item as ReceipKardexViewModel;
            this.Navigation.PushAsync(new ReceiptKardexRepDetails(item));
            Ending();
        }
        private void SetCondition_onClicked(object sender, EventArgs e)
        {
            this.Navigation.PushAsync(new ReceiptKardexRepCondition());
        }
        async void ListItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // Because of the empty-list check, scrolling never loads the first page; only
            // OnAppearing does.
            if (isLoading || Items.Count == 0)
            {
                return;
            }

            Waiting(true);
            try
            {
                // Only the last row's appearance triggers a fetch, matched by reference against
                // the collection.
                if (e.Item as ReceipKardexViewModel == Items[Items.Count - 1])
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
            foreach (ReceipKardexViewModel item in await new ReceiptService().GetReceiptKardexRepByPage(ReceiptKardexCondition.OwnerId, ReceiptKardexCondition.GoodsId, ReceiptKardexCondition.SelectedFromDate, ReceiptKardexCondition.SelectedTillDate, page))
            {
                Items.Add(item);

            }
            // Clearing ItemsSource before assigning it again makes the ListView rebind to the
            // whole collection.
            replist.ItemsSource = null;
            replist.ItemsSource = Items;

            // This runs only after the fetch succeeds. If the call throws, page is unchanged and
            // the next attempt asks for the same page.
            page += 1;
        }
        protected override async void OnAppearing()
        {
            GC.Collect();
            Waiting(true);



            try
            {
                if (GetData)
                {
                    Items.Clear();
                   await  LoadItems();
                    await LoadSumery();
                    GetData = false;
                }
            }
            catch (Exception error)
            {
                await DisplayAlert("خطا", "خطا در برقراری ارتباط با سرور!" + error.Message, "تایید");
            }
            // Assigned even when nothing was reloaded or the load failed, so the list shows
            // whatever Items currently holds.
            replist.ItemsSource = Items;

            Ending();
        }
        async Task LoadSumery()
        {
            SetReportSumery(await new ReceiptService().GetReceiptKardexSum(ReceiptKardexCondition.OwnerId, ReceiptKardexCondition.GoodsId, ReceiptKardexCondition.SelectedFromDate, ReceiptKardexCondition.SelectedTillDate));
        }
        void SetReportSumery(SummationReportViewModel sum)
        {
            lblSumGrossWeight.Text = sum.sumGrossWeight.ToString();
            lblSumNetWeight.Text = sum.sumNetWeight.ToString();
            lblSumQuantity.Text = sum.sumQuantity.ToString();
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
                // Both branches set isLoading, so either mode blocks further paging until Ending
                // runs.
                Acr.UserDialogs.UserDialogs.Instance.ShowLoading("لطفا صبر کنید");
            }
            isLoading = true;
        }
        void Ending()
        {
            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            replist.IsEnabled = true;
            isLoading = false;
            wait.IsEnabled = false;
            wait.IsRunning = false;
            wait.IsVisible = false;
            con.IsEnabled = true;

        }
        bool isConnected()
        {
            // The alert is not awaited, so the method returns false while the message is still
            // showing.
            if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                this.DisplayAlert("خطا", "عدم اتصال به اینترنت", "تایید");

                return false;
            }
            else
                return true;
        }
    }
}
