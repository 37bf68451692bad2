/*
 * Shows one goods dispatch report row and lets the user share it as plain text. The constructor
 * that takes a target binds the page to it and stores it in item, which the share handler reads
 * when the user taps share.
 */
using Plugin.Share;
using Plugin.Share.Abstractions;
using ReportApp.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ReportApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DispatchAbstractRepDetails : ContentPage
    {
        /// <summary>
        /// This page's own target; the share handler reads this, not BindingContext.
        /// </summary>
        public GoodsReportViewModel item { get; set; }

        /// <summary>
        /// Leaves item unset.
        /// </summary>
        public DispatchAbstractRepDetails()
        {
            InitializeComponent();
        }
        public DispatchAbstractRepDetails(GoodsReportViewModel target)
        {
            // Both assignments come before InitializeComponent, so the XAML bindings already have
            // their source when the page's elements are created.
            BindingContext = target;
            item = target;
            InitializeComponent();
        }

        /// <summary>
        /// The title carries the row number, and the text puts one labelled field on each line.
        /// Both weights get a kilogram suffix, and any null string field is added as empty text.
        /// Url is null, so only the title and text are shared.
        /// </summary>
        private void ShareDetails_Clicked(object sender, EventArgs e)
        {
            IShare share = CrossShare.Current;
            ShareMessage shareMessage = new ShareMessage
            {
                Title = "جزئیات گزارش خلاصه خروج ردیف " + item.Row.ToString(),
                Text = "جزئیات گزارش خلاصه خروج کالا" + "\nردیف:" + item.Row.ToString() + "\nعنوان صاحب کالا:" + item.OwnerName + "\nعنوان کالا: " + item.GoodsName + "\nکد کالا: " + item.GoodsCode + "\nنوع کالا: " + item.GoodsTypeName + "\nواحد: " + item.UnitName + "\nمقدار: " + item.Quantity.ToString() + "\nوزن خالص: " + item.FixedNetWeight.ToString() + " کیلوگرم" + "\nوزن ناخالص: " + item.FixedGrossWeight.ToString() + " کیلوگرم",
                Url = null
            };

            // Passes the message to the Plugin.Share share service for the current platform.
            share.Share(shareMessage);
        }
    }
}
