/*
 * Shows a list of owners fetched from OwnerService, filtered by the search box text. The list
 * loads when the page appears, reloads once typing pauses for two seconds, and a button opens a
 * page of the selected owner's users. Each of these paths checks connectivity first, then brackets
 * the fetch between Waiting and Ending, which disable the list while a progress indicator shows.
 */
using Acr.UserDialogs;
using ReportApp.Models;
using ReportApp.Services;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;

namespace ReportApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OwnerList : ContentPage
    {
        /// <summary>
        /// Replaced on every keystroke so that only the most recent delay can survive to run a
        /// search.
        /// </summary>
        CancellationTokenSource throttleCts = new CancellationTokenSource();
        public OwnerList()
        {
            InitializeComponent();
        }


        protected override async void OnAppearing()
        {
            if (!isConnected())
                return;
            Waiting(true);
            await GetOwnerListNow();
            Ending();
        }

        /// <summary>
        /// Clears the list and selection first, so a failed or null fetch leaves the list empty
        /// rather than stale. With no search text it loads every owner; otherwise it defers to the
        /// search overload.
        /// </summary>
        private async Task GetOwnerListNow()
        {
            RepOwnerList.ItemsSource = null;
            RepOwnerList.SelectedItem = null;
            if (string.IsNullOrEmpty(txtOwnerSearch.Text))
            {
                var repOwners = await new OwnerService().GetOwnersList();
                RepOwnerList.ItemsSource = repOwners;
            }
            else
            {
                await GetOwnerListNow(txtOwnerSearch.Text);
            }

        }
        private async Task GetOwnerListNow(string searchKey)
        {
            RepOwnerList.ItemsSource = null;
            RepOwnerList.SelectedItem = null;
            var repOwners = await new OwnerService().SearchOwner(searchKey);
            // A null result leaves ItemsSource null, so the list stays empty.
            if (repOwners != null)
                RepOwnerList.ItemsSource = repOwners;
        }

        /// <summary>
        /// True turns on the inline spinner, and false shows the modal loading dialog. Either way
        /// the list is disabled until Ending runs.
        /// </summary>
        private void Waiting(bool isShow)
        {
            if (isShow)
            {
                wait.IsEnabled = true;
                wait.IsRunning = true;
            }
            else
            {
                UserDialogs.Instance.ShowLoading("لطفا صبر کنید");
            }
            RepOwnerList.IsEnabled = false;
        }
        /// <summary>
        /// Turns off both indicators whichever one Waiting showed, so every caller can end the same
        /// way.
        /// </summary>
        private void Ending()
        {
            UserDialogs.Instance.HideLoading();
            RepOwnerList.IsEnabled = true;
            wait.IsEnabled = false;
            wait.IsRunning = false;
        }

        private bool isConnected()
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                // The alert is not awaited, so the caller returns at once while it is still
                // showing.
                DisplayAlert("خطا", "عدم اتصال به اینترنت", "تایید");
                return false;
            }
            return true;
        }

        private async void BtnShowUser_Clicked(object sender, EventArgs e)
        {
            if (!isConnected())
                return;
            Waiting(false);

            OwnerViewModel selectedItem = RepOwnerList.SelectedItem as OwnerViewModel;
            // With no selection nothing is fetched, but Ending still runs and re-enables the list.
            if (selectedItem != null)
            {
                var lstUser = await new OwnerService().GetUserForOwner(selectedItem.OwnerId.Value);
                await Navigation.PushAsync(new UserForOwnerList(lstUser, selectedItem.OwnerId.Value));

            }
            Ending();
        }

        private void TxtOwnerSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Swapping in the new source and cancelling the old one stops the previous keystroke's
            // pending search.
            Interlocked.Exchange(ref throttleCts, new CancellationTokenSource()).Cancel();
            // OnlyOnRanToCompletion skips delays that were cancelled. The UI scheduler lets the
            // search touch controls safely.
            Task.Delay(TimeSpan.FromMilliseconds(2000), throttleCts.Token)
                .ContinueWith(_ =>
                {
                    SearchOwner(txtOwnerSearch.Text);
                },
                CancellationToken.None,
                TaskContinuationOptions.OnlyOnRanToCompletion,
                TaskScheduler.FromCurrentSynchronizationContext());


        }
        private async void SearchOwner(string searchKey)
        {
            if (!isConnected())
                return;
            Waiting(false);
            if (string.IsNullOrEmpty(searchKey))
            {
                GC.Collect();
                await GetOwnerListNow();
            }
            else
            {
                GC.Collect();
                await GetOwnerListNow(searchKey);
            }

            Ending();
        }

    }

}
