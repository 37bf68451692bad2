using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ReportApp.Models;
using Plugin;
using Plugin.Share.Abstractions;

namespace ReportApp
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ReceiptKardexRepDetails : ContentPage
	{
		/// <summary>
		/// Static, so it holds the record last passed to any instance, and sharing on every page
		/// reads this rather than BindingContext.
		/// </summary>
		public static ReceipKardexViewModel item {get;set;}
		public ReceiptKardexRepDetails()
		{
			// Leaves item unchanged, so sharing from this page sends the previously set record, or
			// throws if none was ever set.
			InitializeComponent();
		}
		public ReceiptKardexRepDetails(ReceipKardexViewModel target)
		{
			InitializeComponent();
			item = target;
			BindingContext = target;
		}

		private void ShareDetails_Clicked(object sender, EventArgs e)
		{
			Plugin.Share.Abstractions.IShare p = Plugin.Share.CrossShare.Current;
			var b = new Plugin.Share.Abstractions.ShareMessage();
			b.Title = "جزئیات کاردکس ورود ردیف " + item.Row.ToString();
			b.Text = "جزئیات گزارش کاردکس ورود کالا" +
				"\nردیف:" + item.Row.ToString() +
				"\nعنوان صاحب کالا:" + item.OwnerName +
				"\nشماره ورودی: " + item.ReceiptNo.ToString() +
				"\nتاریخ ورودی: " + item.ReceiptDate +
				"\nشماره خودرو: " + item.CarNo +
				"\nعنوان راننده: " + item.CarDriver +
				"\nعنوان کالا: " + item.GoodsName +
				"\nکد کالا: " + item.GoodsCode +
				"\nنوع کالا: " + item.GoodsTypeName +
				"\nواحد: " + item.UnitName +
				"\nمقدار: " + item.Quantity.ToString() +
                "\nمحل ارسال: " + item.SendPlace +
				"\nشماره بارنامه: " + item.BLNO +
				"\nتاریخ تولید: " + item.ProductDate +
				"\nتاریخ انقضا: " + item.ExpireDate +
				"\nوزن خالص: " + item.FixedNetWeight + " کیلوگرم" +
				"\nوزن ناخالص: " + item.FixedGrossWeight + " کیلوگرم";
			// No link is attached, so only the title and text are shared.
			b.Url = null;
			p.Share(b);
		}
	}
}
