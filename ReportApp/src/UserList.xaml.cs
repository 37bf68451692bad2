/*
 * Page that, on each appearance with a connection, fetches the user list from the admin service
 * and binds it to the list view, showing a busy indicator meanwhile.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity;
using ReportApp.Models.Services;

namespace ReportApp
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class UserList : ContentPage
	{
		public UserList()
		{
			InitializeComponent();
		}
		protected override async void OnAppearing()
		{
			// When offline, an alert is shown and the list keeps whatever items it already had.
			if (!isConnected())
				return;
			Waiting();
			var Userlist = await new AdminPanelServices().GetUserList();
			RepUserList.ItemsSource = Userlist;
			Ending();
		}
		private void Waiting()
		{
			RepUserList.IsEnabled = false;
			wait.IsEnabled = true;
			wait.IsRunning = true;
		}
		private void Ending()
		{
			RepUserList.IsEnabled = true;
			wait.IsEnabled = false;
			wait.IsRunning = false;
		}
		private bool isConnected()
		{
			if (!CrossConnectivity.Current.IsConnected)
			{
				// The alert is not awaited, so false is returned while it is still on screen.
				DisplayAlert("خطا", "عدم اتصال به اینترنت", "تایید");
				return false;
			}
			return true;
		}
	}
}
