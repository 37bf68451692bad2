/*
 * Shows the details of one goods receipt report row and lets the user share them: the constructor
 * that takes a row binds the XAML view to it and keeps it, and the share button builds a text
 * message from its fields.
 */
using ReportApp.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ReportApp
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ReceiptByDateRepDetails : ContentPage
	{
		/// <summary>
		/// This page's own target, which the share handler reads.
		/// </summary>
		public GoodsReportViewModel item { get; set; }
		/// <summary>
		/// Leaves item unset, so only the other constructor gives the share handler a row.
		/// </summary>
		public ReceiptByDateRepDetails()
		{
			InitializeComponent();
		}

		public ReceiptByDateRepDetails(GoodsReportViewModel target)
		{
			BindingContext = target;
			InitializeComponent();
			item = target;
		}

		private void ShareDetails_Clicked(object sender, EventArgs e)
		{
			var share = Plugin.Share.CrossShare.Current;
			var message = new Plugin.Share.Abstractions.ShareMessage();
			message.Title = "جزئیات تاریخ " + item.ReceiptDate;
			// Puts each field on its own labelled line, and both weights get a kilogram unit
			// suffix.
			message.Text = "جزئیات گزارش خلاصه ورود کالا بر اساس تاریخ" +
				"\nردیف:" + item.Row.ToString() +
			"\nعنوان صاحب کالا:" + item.OwnerName +
			"\nعنوان کالا: " + item.GoodsName +
			"\nکد کالا: " + item.GoodsCode +
			"\nتاریخ ورود: " + item.ReceiptDate +
			"\nنوع کالا: " + item.GoodsTypeName +
			"\nواحد: " + item.UnitName +
			"\nمقدار: " + item.Quantity.ToString() +
			"\nوزن خالص: " + item.FixedNetWeight.ToString() +" کیلوگرم" +
			"\nوزن ناخالص: " + item.FixedGrossWeight.ToString() + " کیلوگرم";
			// With no URL set, only the title and text are shared.
			message.Url = null;
			share.Share(message);

		}
	}
}
