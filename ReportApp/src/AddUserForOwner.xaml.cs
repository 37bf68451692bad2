/*
 * Assigns a chosen set of users to one owner: the constructor stores the owner id and binds the
 * user list, and the add button gathers each ticked user's id into one OwnerUserViewModel, hands
 * it to OwnerService, sets the flag on UserForOwnerList and closes the page.
 */
using Acr.UserDialogs;
using Plugin.Connectivity;
using ReportApp.Models;
using ReportApp.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ReportApp
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddUserForOwner : ContentPage
    {
        /// <summary>
        /// This field is static, so all instances share it, and the parameterless constructor keeps
        /// the last stored id.
        /// </summary>
        private static int _ownerId;
        public AddUserForOwner()
        {
            this.InitializeComponent();
        }

        public AddUserForOwner(List<UserViewModel> users, int ownerId)
        {
            _ownerId = ownerId;
            InitializeComponent();
            AddUserForOwnerList.ItemsSource = users;
        }

        private void Waiting() => UserDialogs.Instance.ShowLoading("لطفا صبر کنید");
        private void Ending() => UserDialogs.Instance.HideLoading();
        /// <summary>
        /// When offline it shows an alert and returns false, so callers only return.
        /// </summary>
        private bool isConnected()
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                this.DisplayAlert("خطا", ".عدم اتصال به اینترنت", "تایید");
                return false;
            }
            return true;
        }


        private async void BtnAddUser_Clicked(object sender, EventArgs e)
        {
            if (!isConnected())
            {
                return;
            }

            Waiting();
            // The cast yields null for any other list type; nothing is sent then, but the loading
            // dialog is still hidden.
            var users = AddUserForOwnerList.ItemsSource as List<UserViewModel>;
            if (users != null)
            {
                // For example, three users with only the second ticked send just that UserId, and
                // no ticks send an empty list.
                var selectedUsers = users.Where(u => u.UserForOwner == true).ToList();

                var owneruser = new OwnerUserViewModel
                {
                    OwnerId = _ownerId,
                    UserID = new List<int>(),
                };

                foreach (var user in selectedUsers)
                {
                    owneruser.UserID.Add(user.UserId);
                }

                var ownerService = new OwnerService();
                ownerService.AddUserForOwner(owneruser);

                await DisplayAlert("هشدار", "عملیات با موفقیت انجام شد", "تایید");
                UserForOwnerList.GetData = true;
                await Navigation.PopAsync();
            }
            Ending();
        }
    }
}
