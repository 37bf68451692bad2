/*
 * Shows the users who have access to one owner and lets the user change that list. The constructor
 * fills the list from the caller's users and stores the owner id in a static field. That field is
 * shared by every instance, so the parameterless constructor keeps the last id. OnAppearing
 * reloads from OwnerService only when the static GetData flag is set, then clears it. Each handler
 * checks connectivity first and wraps its work in a loading dialog.
 */
using Plugin.Connectivity;
using ReportApp.Models;
using ReportApp.Models.Services;
using ReportApp.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;

namespace ReportApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserForOwnerList : ContentPage
    {
        private static int _ownerId;
        /// <summary>
        /// Set outside this page to make the next OnAppearing fetch fresh data; it is cleared after
        /// each appearance, whether or not it was set.
        /// </summary>
        public static bool GetData;
        public UserForOwnerList()
        {
            InitializeComponent();
        }
        public UserForOwnerList(List<UserViewModel> users, int ownerId)
        {
            _ownerId = ownerId;
            InitializeComponent();
            foreach (var item in users)
            {
                // Every passed-in user is flagged, since this list holds only users who already
                // have access.
                item.UserForOwner = true;
            }
            RepUserForOwernList.ItemsSource = users;
        }
        protected async override void OnAppearing()
        {
            if (!isConnected())
                return;
            Waiting();
            if (GetData)
            {
                await GetUserAccessToOwner();
            }
            GetData = false;
            Ending();
        }
        private async void BtnAddUser_Clicked(object sender, EventArgs e)
        {
            if (!isConnected())
                return;
            Waiting();
            OwnerService ownerService = new OwnerService();
            AdminPanelServices adminPanel = new AdminPanelServices();
            var userList = await adminPanel.GetUserList();
            var userForOwerList = await ownerService.GetUserForOwner(_ownerId);
            // Users already assigned are flagged, then removed and re-added, so they move to the
            // end of the full list. SingleOrDefault throws if two entries share a UserId.
            foreach (var item in userForOwerList)
            {
                if (userList.Any(u => u.UserId == item.UserId))
                {
                    var user = userList.SingleOrDefault(u => u.UserId == item.UserId);
                    userList.Remove(user);
                    user.UserForOwner = true;
                    userList.Add(user);
                }
            }
            // Assigned users get key 0 and the rest key 1. Descending order puts unassigned users
            // first, for example keys 0,1,1 become 1,1,0.
            userList = userList.OrderByDescending(x => x.UserForOwner ? 0 : 1).ToList();
            await Navigation.PushAsync(new AddUserForOwner(userList, _ownerId));
            Ending();
        }
        private async Task GetUserAccessToOwner()
        {
            // Clearing the source first makes the bound view rebind when the new list is assigned.
            RepUserForOwernList.ItemsSource = null;
            OwnerService ownerService = new OwnerService();
            var userList = await ownerService.GetUserForOwner(_ownerId);
            foreach (var item in userList)
            {
                item.UserForOwner = true;
            }
            RepUserForOwernList.ItemsSource = userList;
        }
        private void Waiting()
        {
            UserDialogs.Instance.ShowLoading("لطفا صبر کنید");
        }
        private void Ending()
        {
            UserDialogs.Instance.HideLoading();
        }
        private bool isConnected()
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                DisplayAlert("خطا", ".عدم اتصال به اینترنت", "تایید");
                return false;
            }
            return true;
        }

        private async void BtnChngeUserAccToOwner_Clicked(object sender, EventArgs e)
        {
            if (!isConnected())
                return;
            Waiting();
            // This block is skipped when the source is null or not a List, and the loading dialog
            // is then just hidden.
            if (RepUserForOwernList.ItemsSource is List<UserViewModel> lists)
            {
                // Only the IDs of users still flagged are sent, so the submitted set replaces the
                // owner's access list with this selection.
                List<UserViewModel> users = lists.Where(u => u.UserForOwner == true).ToList();
                OwnerUserViewModel ownerUser = new OwnerUserViewModel();
                ownerUser.OwnerId = _ownerId;
                ownerUser.UserID = new List<int>();
                foreach (var user in users)
                {
                    ownerUser.UserID.Add(user.UserId);
                }
                OwnerService ownerService = new OwnerService();
                ownerService.AddUserForOwner(ownerUser);
                await DisplayAlert("هشدار", "عملیات با موفقیت انجام شد", "تایید");
                await GetUserAccessToOwner();
            }

            Ending();
        }
    }
}
