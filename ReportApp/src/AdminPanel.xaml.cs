/*
 * Admin page whose two buttons each push a list page, OwnerList or UserList, onto the navigation
 * stack, but only while the device reports a network connection. Otherwise an alert is shown and
 * no page is opened.
 */
using System;
using Plugin.Connectivity;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ReportApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdminPanel : ContentPage
    {
        public AdminPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Connectivity is checked again on every click, so going offline after the page opens
        /// still blocks navigation.
        /// </summary>
        private async void OwnerList_OnClicked(object sender, EventArgs e)
        {
            if (CrossConnectivity.Current.IsConnected == false)
            {
                await DisplayAlert("خطا", ".عدم اتصال به اینترنت", "تایید");
            }

            else
                await Navigation.PushAsync(new OwnerList());
        }

        private async void UserList_OnClicked(object sender, EventArgs e)
        {
            if (CrossConnectivity.Current.IsConnected == false)
            {
                await DisplayAlert("خطا", ".عدم اتصال به اینترنت", "تایید");
            }

            else
                await Navigation.PushAsync(new UserList());
        }
    }
}
