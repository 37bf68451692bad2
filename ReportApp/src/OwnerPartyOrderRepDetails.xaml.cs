/*
 * A Xamarin.Forms page that shows one order-remain row and shares it as text. The constructor's
 * target is both the binding source for the XAML and the row the share handler formats, so both
 * always describe the same row. Sharing goes through the cross-platform share plugin.
 */
using Acr.UserDialogs;
using Newtonsoft.Json.Linq;
using Plugin.Share;
using Plugin.Share.Abstractions;
using ReportApp.Models;
using System;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ReportApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OwnerPartyOrderRepDetails : ContentPage
    {
        /// <summary>
        /// This page's own target; the share button reads it.
        /// </summary>
        public OwnerPartyOrderGoodsRemainViewModel item { get; set; }
        /// <summary>
        /// Leaves item unset, so sharing from a page built this way has no row.
        /// </summary>
        public OwnerPartyOrderRepDetails()
        {
            InitializeComponent();
        }
        public OwnerPartyOrderRepDetails(OwnerPartyOrderGoodsRemainViewModel target)
        {
            // Set before InitializeComponent, so the elements it creates inherit this context as
            // they are added.
            BindingContext = target;
            item = target;
            InitializeComponent();
        }
        /// <summary>
        /// Reads item with no null check, so this needs a page built with a target; with the
        /// parameterless constructor the first item.Row access throws.
        /// </summary>
        private void ShareDetails_Clicked(object sender, EventArgs e)
        {
            // Passing null options leaves the share sheet to the plugin's defaults. Quantities are
            // appended through ToString, and each weight text gets a kilogram suffix.
            CrossShare.Current.Share(new ShareMessage
            {
                Title = "جزئیات گزارش وضعیت حواله ها ردیف " + item.Row.ToString(),
                Text = "جزئیات گزارش خلاصه وضعیت حواله ها\nردیف:" + item.Row.ToString() + "\nعنوان صاحب کالا:" + item.OwnerName + "\nشماره حواله: " + item.OrderNo +
                "\nتاریخ حواله: " + item.OrderDate + "\nاعتبار حواله: " + item.CreditDate + "\nذینفع خروج/تحویل گیرنده: " + item.BelongName + "\nعنوان کالا: " + item.GoodsName +
                "\nکد کالا: " + item.GoodsCode + "\nمقدار ورود: " + item.OrderQuantity.ToString() + "\nناخالص ورود: " + item.FOrderGrossWeight + " کیلوگرم" +
                "\nخالص ورود: " + item.FOrderNetWeight + " کیلوگرم\nمقدار خروج: " + item.DispatchQuantity.ToString() + "\nناخالص خروج: " + item.FDispatchGrossWeight + " کیلوگرم\nخالص خروج: " + item.FDispatchNetWeight +
                " کیلوگرم\nمانده مقدار: " + item.QuantityRemain.ToString() + "\nمانده وزن خالص: " + item.FRemainNetWeight + " کیلوگرم\nمانده وزن ناخالص: " + item.FGrossWeightRemain + " کیلوگرم"
            }, null);
        }
    }
}
