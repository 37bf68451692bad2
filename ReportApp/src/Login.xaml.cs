/*
 * Login page: it checks connectivity, sends the typed email and password to the account service's
 * token endpoint, and shows the loading dialog while waiting. On success it stores the token, sets
 * the main page's user name, closes itself as a modal and has the home page reload its access. The
 * back button is blocked, so leaving the page requires a successful login.
 */
using Acr.UserDialogs;
using ReportApp.Class;
using ReportApp.Models;
using ReportApp.Services;
using System;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ReportApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Login : ContentPage
    {
        /// <summary>
        /// The token endpoint is built per page instance from AccountService.baseUrl with "token"
        /// appended.
        /// </summary>
        public string BaseUrl = AccountService.baseUrl + "token";
        HomePage homepage;
        /// <summary>
        /// The home page instance is kept so that the same page reloads its menu access after
        /// login.
        /// </summary>
        public Login(HomePage homepage)
        {
            InitializeComponent();
            this.homepage = homepage;
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            NavigationPage.SetHasNavigationBar(this, false);
            // This runs on every appearance, so the company title is fetched again each time the
            // page is shown.
            lblCompanyName.Text = await AccountService.GetCompanyTitle();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the back press.
            return true;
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
            // Connectivity is checked only when the button is clicked, not while the page is open.
            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected == false)
            {
                // The alert is not awaited, so the method returns false at once.
                DisplayAlert("خطا", ".عدم اتصال به اینترنت", "تایید");
                return false;
            }
            return true;
        }

        private async void OnLoginButtonClicked(object sender, EventArgs e)
        {
            if (isConnected() == false)
                return;
            Waiting();
            var loginModel = new LoginViewModel
            {
                Email = email.Text,
                Password = password.Text
            };

            try
            {
                var rest = await JsonMethods.GetAuthToken(BaseUrl, loginModel.Email, loginModel.Password);
                if (rest.error != null)
                {
                    // The loading is hidden first, so it does not cover the alert. Only these two
                    // error codes get a message; any other error string leaves the user with no
                    // alert.
                    Ending();
                    if (rest.error.Contains("invalid_grant"))
                    {
                        await DisplayAlert("خطا", "آدرس ایمیل یا کلمه عبور اشتباه است.", "تایید");
                    }
                    else if (rest.error.Contains("invalid_CT"))
                    {
                        await DisplayAlert("خطا", ".متاسفانه در حال حاضر ورود به سایت امکان پذیر نمی باشد", "تایید");

                    }
                }

                else
                {
                    // The token is saved before the user name is fetched. HomePage.getMenu is set
                    // before the home page reloads its access.
                    AccountService.Token = rest.access_Token;
                    await AccountService.SaveToken();
                    MainPage.Username = await AccountService.GetUserName();
                    await Navigation.PopModalAsync(true);
                    HomePage.getMenu = true;
                    await homepage.GetUserAccessForHome();
                }
            }
            catch (Exception error)
            {
                Ending();
                // The exception message is appended to the alert text shown to the user.
                await DisplayAlert("خطا", "خطا در برقراری ارتباط با سرور!" + error.Message, "تایید");
            }
            // Runs after both the success and failure paths, because every exception is caught
            // above; the failure paths have hidden the loading already, before their alert.
            Ending();

        }
    }
}
