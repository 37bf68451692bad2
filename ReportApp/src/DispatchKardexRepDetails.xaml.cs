/*
 * Shows the details of one dispatch kardex record and lets the user share it as text. The
 * record-taking constructor makes it both the page's binding source and the item field, and the
 * share handler builds a message from item alone. The parameterless constructor sets neither.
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
	public partial class DispatchKardexRepDetails : ContentPage
	{
		/// <summary>
		/// This page's own record, given to its constructor.
		/// </summary>
		public DispatchKardexViewModel item { get; set; }
		/// <summary>
		/// Leaves both item and BindingContext unset.
		/// </summary>
		public DispatchKardexRepDetails()
		{
			InitializeComponent();
		}
		public DispatchKardexRepDetails(DispatchKardexViewModel target)
		{
			// Assigned before InitializeComponent, so the bindings built from the XAML resolve
			// against the record from the start.
			BindingContext = target;
			item = target;
			InitializeComponent();
		}
		/// <summary>
		/// Reads item rather than BindingContext, so item must already be set when the
		/// button is clicked. Null string fields are concatenated as empty text.
		/// </summary>
		private void ShareDetails_Clicked(object sender, EventArgs e)
		{
			var share = CrossShare.Current;
			// The title carries only the row number. The text has a heading line, then one
			// labelled field per line, with both weights followed by a kilogram unit. Url is null,
			// so only text is offered.
			ShareMessage message = new ShareMessage
			{
				Title = "جزئیات کاردکس ردیف " + item.Row.ToString(),
				Text = "جزئیات گزارش کاردکس خروج کالا\n" +
				"ردیف:" + item.Row.ToString() +
				"\nعنوان صاحب کالا:" + item.OwnerName +
				"\nشماره خروجی: " + item.DispatchNo.ToString() +
				"\nتاریخ خروجی: " + item.DispatchDate +
				"\nشماره حواله: " + item.OrderNo +
				"\nتاریخ حواله: " + item.OrderDate +
				"\nاعتبار حواله: " + item.CreditDate +
				"\nشماره خودرو: " + item.CarNo +
				"\nعنوان راننده: " + item.CarDriver +
				"\nعنوان کالا: " + item.GoodsName +
				"\nکد کالا: " + item.GoodsCode +
				"\nنوع کالا: " + item.GoodsTypeName +
				"\nواحد: " + item.UnitName +
				"\nمقدار: " + item.Quantity.ToString() +
				"\nمحل ارسال: " + item.SendPlace +
				"\nذینفع خروج/تحویل گیرنده: " + item.BelongName +
				"\nتاریخ تولید: " + item.ProductDate +
				"\nتاریخ انقضا: " + item.ExpireDate +
				"\nوزن خالص: " + item.FixedNetWeight + " کیلوگرم" +
				"\nوزن ناخالص: " + item.FixedGrossWeight + " کیلوگرم",
				Url = null
			};
			// Passes the message to the platform share dialog. The returned task is not awaited,
			// so the handler returns without waiting for the user's choice.
			share.Share(message);
		}
	}
}
