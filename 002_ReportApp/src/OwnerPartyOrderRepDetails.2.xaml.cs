using Acr.UserDialogs;
using Plugin.Share;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace ReportApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OwnerPartyOrderRepDetails : ContentPage
    {
        public OwnerPartyOrderRepDetails()
        {
            InitializeComponent();
        }
        private void ShareDetails_Clicked(object sender, System.EventArgs e)
        {
            // The share runs in a continuation of the confirmation dialog, so nothing is captured
            // or shared until the user answers.
            UserDialogs.Instance.ConfirmAsync("READY TO SHARE", "Ready to Share ?", "Let's Go! ", "Not Now!").ContinueWith(t =>
            {
                if (t.Result)
                {
                    var x = (this.Content.FindByName<StackLayout>("stackLayout2"));
                    // The platform ISaveAsImage service writes the capture to share_img.png, and
                    // that file path is handed to the share sheet.
                    CrossShare.Current.ShareLocalFile(DependencyService.Get<ISaveAsImage>().SaveScreenshot(x, "share_img.png"), "Report Image : " + Resources["label2"] + "\n" + Resources["label3"]);
                }
                else
                {
                    // Declining leaves the page unchanged and shares nothing.
                    return;
                }

            });

        }

    }
}
