/*
 * Displays one goods report record on a Xamarin.Forms page and shares its fields as text. The
 * constructor that takes a record keeps it in item and sets it as BindingContext before loading
 * the markup. The share handler later reads only item, building a Persian title from the dispatch
 * date and a one-line-per-field body for the Share plugin.
 */
using System;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;



using Plugin.Share;
using Plugin.Share.Abstractions;
using ReportApp.Models;

 namespace ReportApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReceiptAbstractRepDetails : ContentPage
    {
        /// <summary>
        /// This page's own target; the share button reads this rather than BindingContext.
        /// </summary>
        public GoodsReportViewModel item { get; set; }

        /// <summary>
        /// Leaves BindingContext and item unset.
        /// </summary>
        public ReceiptAbstractRepDetails()
        {
            InitializeComponent();
        }


        public ReceiptAbstractRepDetails(GoodsReportViewModel target)
        {
            item = target;

            // Set before InitializeComponent so the bindings declared in markup find their source
            // as soon as they are created.
            BindingContext = target;

            InitializeComponent();
        }

        #region  '   ^   Poster   ^   '

        /// <summary>
        /// Needs item to be set; after the parameterless constructor it is null, and building the
        /// message fails.
        /// </summary>
        private void ShareDetails_Clicked(object sender, EventArgs e)
        {
            // Each numeric field uses its default ToString, and Url stays null so only the title
            // and text are sent.
            IShare share = CrossShare.Current;
            // The shared text lists net weight before gross, the reverse of the page order; both
            // are in kilograms.
            share.Share(new ShareMessage
            {
                Title = "جزئیات تاریخ "
                              + item.DispatchDate,
                Text = "جزئییات گزارش خلاصه ورود کالا\n" +
                                "ردیف:" + item.Row.ToString() + "\n" +
                                "عنوان صاحب کالا:" + item.OwnerName + "\n" +
                                "عنوان کالا: " + item.GoodsName + "\n" +
                                "کد کالا: " + item.GoodsCode + "\n" +
                                "نوع کالا: " + item.GoodsTypeName + "\n" +
                                "واحد: " + item.UnitName + "\n" +
                                "مقدار: " + item.Quantity.ToString() + "\n" +
                                "وزن خالص: " + item.FixedNetWeight.ToString() + " کیلوگرم\n" +
                                "وزن ناخالص: " + item.FixedGrossWeight.ToString() + " کیلوگرم",
                Url = null
            });
        }

        #endregion  '   v   Poster   v   '

    }

}
