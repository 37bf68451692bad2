/*
 * Shows one goods-report row on a compiled XAML page and lets the user share that row's fields as
 * plain text through the Plugin.Share CrossShare service.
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
    public partial class GoodsRemainDetails : ContentPage
    {
        /// <summary>
        /// This page's own row, given to its constructor; the parameterless constructor leaves it
        /// unset, and sharing reads it.
        /// </summary>
        public GoodsReportViewModel item { get; set; }
        public GoodsRemainDetails()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Keeps the row both as item, which the share handler reads, and as BindingContext, which
        /// feeds the XAML bindings.
        /// </summary>
        public GoodsRemainDetails(GoodsReportViewModel target)
        {
            InitializeComponent();
            item = target;
            BindingContext = target;
        }

        private void ShareDetails_Clicked(object sender, EventArgs e)
        {
            var shareInstance = CrossShare.Current;
            ShareMessage sm = new ShareMessage();

            // The title carries the row number so separate shares can be told apart.
            sm.Title = "جزئیات گزارش موجودی کالا ردیف " + item.Row;

            // Each field sits on its own line after a fixed label, and both weights get a kilogram
            // suffix.
            sm.Text = "جزییات گزارش موجودی کالا\n" +
                              "ردیف:" + item.Row +
                            "\nعنوان صاحب کالا:" + item.OwnerName +
                            "\nعنوان کالا: " + item.GoodsName +
                            "\nکد کالا: " + item.GoodsCode +
                            "\nنوع کالا: " + item.GoodsTypeName +
                            "\nواحد: " + item.UnitName +
                            "\nمقدار: " + item.Quantity +
                            "\nوزن خالص: " + item.FixedNetWeight + " کیلوگرم" +
                            "\nوزن ناخالص: " + item.FixedGrossWeight + " کیلوگرم"
                            ;

            // Only text is shared, with no link attached.
            sm.Url = null;

            shareInstance.Share(sm, null);
        }

    }
}
