/*
 * Shows the details of one goods dispatch report row and lets the user share them as text. The
 * constructor that takes a row uses it as the binding context for the XAML bindings and also keeps
 * it in item. The share handler reads item to build the message.
 */
using ReportApp.Models;
using ReportApp.Services;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ReportApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DispatchByDateRepDetails : ContentPage
    {
        /// <summary>
        /// This page's own target, from its DispatchByDateRepDetails(target) call.
        /// </summary>
        public GoodsReportViewModel item { get; set; }

        /// <summary>
        /// Used when no row is given, so item and the binding context stay unset.
        /// </summary>
        public DispatchByDateRepDetails()
        {
            InitializeComponent();
        }
        public DispatchByDateRepDetails(GoodsReportViewModel target)
        {
            BindingContext = target;
            InitializeComponent();
            // The share handler reads this reference.
            item = target;
        }

        /// <summary>
        /// Builds the shared text from item rather than this page's BindingContext.
        /// </summary>
        private void ShareDetails_Clicked(object sender, EventArgs e)
        {
            Plugin.Share.Abstractions.IShare share = Plugin.Share.CrossShare.Current;
            Plugin.Share.Abstractions.ShareMessage message = new Plugin.Share.Abstractions.ShareMessage();
            message.Title = "جزئیات تاریخ " + item.DispatchDate;
            // Each field is put on its own line with "\n", and both weights end with a unit label.
            message.Text = "جزئیات گزارش خلاصه خروج کالا بر اساس تاریخ" + 
                "\nردیف:" + item.Row.ToString() + 
                "\nعنوان صاحب کالا:" + item.OwnerName + 
                "\nعنوان کالا: " + item.GoodsName + 
                "\nکد کالا: " + item.GoodsCode + 
                "\nتاریخ خروج: " + item.DispatchDate + 
                "\nنوع کالا: " + item.GoodsTypeName + 
                "\nواحد: " + item.UnitName + 
                "\nمقدار: " + item.Quantity.ToString() + 
                "\nوزن خالص: " + item.FixedNetWeight.ToString() + " کیلوگرم" + 
                "\nوزن ناخالص: " + item.FixedGrossWeight.ToString() + " کیلوگرم";
            // No link is attached, so only the title and text are shared.
            message.Url = null;
            share.Share(message);
        }
    }
}
