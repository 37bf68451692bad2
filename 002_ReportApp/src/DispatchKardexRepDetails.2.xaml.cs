using ReportApp.Models;
using ReportApp.Models.API;
using ReportApp.Models.Services;
using System.Net.NetworkInformation;
using System.Timers;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.PlatformConfiguration.WindowsSpecific;
using Xamarin.Forms.Xaml;

namespace ReportApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DispatchKardexRepDetails : ContentPage
    {


        /// <summary>
        /// Page for the dispatch stock-card report details; only the XAML-defined layout is loaded
        /// here.
        /// </summary>
        public DispatchKardexRepDetails()
        {
            InitializeComponent();
         
        }
    }
}
