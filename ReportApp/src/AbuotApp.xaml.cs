/*
 * Backs an about page. The constructor copies the company title from AccountService onto the page.
 * Three tap handlers dial the number shown in a label, dial a fixed number, or open a website in
 * the system browser. Each handler catches its own errors and shows an alert instead of letting
 * them leave the event.
 */
using Acr.UserDialogs;
using ReportApp.Services;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ReportApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AbuotApp : ContentPage
    {
        public static int versionCode { get; set; }
        public static string versionName { get; set; }
        public static string companyName { get; set; }

        public AbuotApp()
        {
            InitializeComponent();
            // Read only once, at construction, so a title set on AccountService afterwards is not
            // shown until the page is created again.
            CompanyTitle.Text = AccountService.CompanyTitle;
        }

        private void TapGestureRecognizer_Tapped(System.Object sender, EventArgs e)
        {
            try
            {
                // Null or empty label text goes straight to the warning alert, so PhoneDialer is
                // only called with some text.
                if (!string.IsNullOrEmpty(lblPhoneNumber.Text))
                {
                    PhoneDialer.Open(lblPhoneNumber.Text);
                }
                else
                {
                    DisplayAlert("هشدار", "شماره تلفن این سرد خانه موجود نیست", "ok");
                }
            }
            catch (ArgumentNullException)
            {
                // An ArgumentNullException from the dialer gets the same message as an empty
                // label.
                DisplayAlert("هشدار", "شماره تلفن این سرد خانه موجود نیست", "ok");
            }
            catch (FeatureNotSupportedException)
            {
                // Phone Dialer is not supported on this device.
            }
            catch (Exception)
            {
                // Other error has occurred.
                DisplayAlert("هشدار", "خطایی رخ داده", "ok");
            }
        }

        private async void Openzalvimex(System.Object sender, EventArgs e)
        {
            try
            {
                // Awaited so that a launch failure is raised inside this try and reaches the catch
                // below.
                await Browser.OpenAsync("http://zalvimex.ir/");
            }
            catch (Exception)
            {
                // Other error has occurred.
                DisplayAlert("هشدار", "خطایی رخ داده", "ok");
            }
        }

        private void CallMe(System.Object sender, EventArgs e)
        {
            try
            {
                // The number is fixed here, so unlike the label handler there is no empty check
                // first.
                PhoneDialer.Open("02100000001");
            }
            catch (ArgumentNullException)
            {
                DisplayAlert("هشدار", "شماره تلفن این سرد خانه موجود نیست", "ok");
            }
            catch (FeatureNotSupportedException)
            {
                // Phone Dialer is not supported on this device.
            }
            catch (Exception)
            {
                // Other error has occurred.
                DisplayAlert("هشدار", "خطایی رخ داده", "ok");
            }
        }
    }
}
