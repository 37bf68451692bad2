using ReportApp.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ReportApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        /// <summary>
        /// Loads the saved sign-in first, so MainPage skips Login when a token is kept.
        /// </summary>
        public App()
        {
            InitializeComponent();
            AccountService.LoadToken();
            MainPage = new MainPage();
        }
    }
}
