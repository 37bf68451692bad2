/*
 * Shows a paged goods dispatch report in a list, with totals for gross weight, net weight and
 * quantity, using filters read from the static DispatchAbstractCondition. When GetData is set,
 * OnAppearing clears the list and loads the first rows and the totals. Later pages load when the
 * last row scrolls into view. Each network step is bracketed by Waiting and Ending, which set and
 * clear the isLoading flag that keeps page loads from overlapping.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using ReportApp.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ReportApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DispatchAbstractRep
    {
        /// <summary>
        /// OnAppearing reloads only while this is true, and resets it to false only after both
        /// loads succeed, so an exception leaves it true and the next appearance tries again.
        /// </summary>
        public static bool GetData { get; set; }
        /// <summary>
        /// Static, so it is shared by every instance; the constructor resets it to 1 and LoadItems
        /// requests this page and then advances it.
        /// </summary>
        public static int page { get; set; }

        /// <summary>
        /// Rows from all pages loaded so far, appended in order.
        /// </summary>
        ObservableCollection<GoodsReportViewModel> Items;
        private CancellationTokenSource throttleCts = new CancellationTokenSource();

        /// <summary>
        /// Set by Waiting and cleared by Ending; while true, ListItemAppearing ignores row
        /// appearances.
        /// </summary>
        private bool isLoading;

        public DispatchAbstractRep()
        {
            InitializeComponent();
            page = 1;
            Items = new ObservableCollection<GoodsReportViewModel>();
            wait.IsEnabled = true;
            wait.IsRunning = true;
            wait.IsVisible = true;
        }

        private void ListView_OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (!isConnected())
                return;

            // Uses the modal loading dialog rather than the inline indicator; Ending runs right
            // after PushAsync starts, since that call is not awaited.
            Waiting(false);
            var goods = e.Item as GoodsReportViewModel;
            Navigation.PushAsync(new DispatchAbstractRepDetails(goods));
            Ending();
        }

        private void SetCondition_onClicked(object sender, EventArgs e)
        {
            if (!isConnected())
                return;

            Navigation.PushAsync(new DispatchAbstractRepCondition());
        }

        async void ListItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            if (!isConnected())
                return;

            // An empty list has no last row to compare against, so paging waits until OnAppearing
            // has loaded data.
            if (isLoading || Items.Count == 0)
                return;

            Waiting(true);
            try
            {
                // Only the last row triggers a fetch, matched by reference: with 20 rows loaded,
                // the appearance of Items[19] requests the next page.
                if (e.Item as GoodsReportViewModel == Items[Items.Count - 1])
                    await LoadItems();
            }
            catch (Exception error)
            {
                await DisplayAlert("خطا", "خطا در برقراری ارتباط با سرور!" + error.Message, "تایید");
            }
            Ending();
        }

        async Task LoadItems()
        {
            foreach (var g in await new Models.Services.DispatchService().GetDispatchAbstractRepByPage(DispatchAbstractCondition.OwnerId,
                     DispatchAbstractCondition.FromGoodsCode, DispatchAbstractCondition.TillGoodsCode,
                     DispatchAbstractCondition.SelectedTillDate, DispatchAbstractCondition.SelectedFromDate, page))
                Items.Add(g);

            // Clearing the source and setting it again makes the list rebind to the same
            // collection object.
            replist.ItemsSource = null;
            replist.ItemsSource = Items;

            // Advanced only after the rows are added, so if the fetch throws, the same page is
            // requested again next time.
            page++;
        }

        private void Waiting(bool isShow = true)
        {
            if (isShow)
            {
                wait.IsEnabled = true;
                wait.IsRunning = true;
                wait.IsVisible = true;
            }
            else
            {
                Acr.UserDialogs.UserDialogs.Instance.ShowLoading("لطفا صبر کنید");
            }

            isLoading = true;
        }

        private void Ending()
        {
            Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            replist.IsEnabled = true;
            isLoading = false;
            wait.IsEnabled = false;
            wait.IsRunning = false;
            wait.IsVisible = false;
            con.IsEnabled = true;
        }

        protected override async void OnAppearing()
        {
            if (!isConnected())
                return;

            Waiting(true);
            GC.Collect();
            try
            {
                if (GetData)
                {
                    Items.Clear();
                    await LoadItems();

                    await LoadSumery();

                    GetData = false;
                }
            }
            catch (Exception error)
            {
                await DisplayAlert("خطا", "خطا در برقراری ارتباط با سرور!" + error.Message, "تایید");
            }

            // Assigned even when no reload happened, so the list always shows the current
            // collection.
            replist.ItemsSource = Items;
           
            Ending();
        }

        async Task LoadSumery()
        {
            SetReportSumery(await new Models.Services.DispatchService().GetDispatchAbstractRepSum(DispatchAbstractCondition.OwnerId,
                DispatchAbstractCondition.FromGoodsCode, DispatchAbstractCondition.TillGoodsCode,
                DispatchAbstractCondition.SelectedTillDate, DispatchAbstractCondition.SelectedFromDate));
        }

        void SetReportSumery(SummationReportViewModel sum)
        {
            lblSumGrossWeight.Text = sum.sumGrossWeight.ToString();
            lblSumNetWeight.Text = sum.sumNetWeight.ToString();
            lblSumQuantity.Text = sum.sumQuantity.ToString();
        }

        /// <summary>
        /// Every handler calls this first; the alert is shown without awaiting it, and the caller
        /// returns immediately.
        /// </summary>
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
