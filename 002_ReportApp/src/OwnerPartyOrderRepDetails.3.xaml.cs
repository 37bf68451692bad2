using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ReportApp.Models;
using ReportApp.ViewModels.OwnerFollowups;
using ReportApp.ViewModels.TeleCaller;
using ReportApp.DataServices;
using ReportApp.Views.Common;
using ReportApp.Views.Common.CommonReports;
using ReportApp.ViewModels.Common;
using Plugin.Share;
using ReportApp.ViewModels.TeleSales;
using static ReportApp.Models.Enums;

namespace ReportApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OwnerPartyOrderRepDetails : ContentPage
    {
        /// <summary>
        /// Code-behind for the XAML page; all layout, bindings and the toolbar action are declared
        /// in markup, so this class only builds it.
        /// </summary>
        public OwnerPartyOrderRepDetails()
        {
            // Must run before any named XAML element is touched, since it creates them.
            InitializeComponent();
        }
        
    }
}
