/*
 * A detail page for one receipt kardex record, built entirely in code. InitializeComponent
 * registers the styles, adds a share toolbar item and stacks one bound title/value grid per field.
 * The constructor that takes a record assigns it to both item and BindingContext, so the page
 * shows one record and sharing sends the same one. ShareDetails_Clicked turns item into Persian
 * text for the share sheet.
 */
using System;
using System.Collections.Generic;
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
		/// This page's own record; sharing reads this rather than BindingContext.
		/// </summary>
		public ReceipKardexViewModel item {get;set;}

        /// <summary>
        /// The share toolbar item, created and wired to ShareDetails_Clicked inside
        /// InitializeComponent.
        /// </summary>
        private ToolbarItem con;
		public ReceiptKardexRepDetails()
		{
			// Leaves item unset, so sharing from this page throws.
			InitializeComponent();
		}
		public ReceiptKardexRepDetails(ReceipKardexViewModel target)
		{
			// The bindings made here have no source of their own, so the page's BindingContext,
			// set two lines below, flows down to every row and fills the value labels.
			InitializeComponent();
			item = target;
			BindingContext = target;
		}

        /// <summary>
        /// Builds the whole page in code. The styles must be in Resources before any AddRow call,
        /// because AddRow looks them up by key and throws if a key is missing.
        /// </summary>
        private void InitializeComponent()
        {
            var fontFamily = new OnPlatform<string>();
            fontFamily.Platforms.Add(new On { Platform = new List<string> { "Android" }, Value = "B Yekan.ttf#B Yekan" });

            var label1 = new Style(typeof(Label));
            label1.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 12d });
            label1.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = new Xamarin.Forms.Internals.DynamicResource("B Yekan") });

            var label2 = new Style(typeof(Label));
            label2.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 12d });
            label2.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Black });
            label2.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = new Xamarin.Forms.Internals.DynamicResource("B Yekan") });

            var stackLayout2 = new Style(typeof(StackLayout));
            stackLayout2.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.White });
            stackLayout2.Setters.Add(new Setter { Property = Xamarin.Forms.Layout.PaddingProperty, Value = new Thickness(10) });
            stackLayout2.Setters.Add(new Setter { Property = VisualElement.FlowDirectionProperty, Value = FlowDirection.RightToLeft });

            var resources = new ResourceDictionary();
            resources.Add("B Yekan", fontFamily);
            resources.Add("label1", label1);
            resources.Add("label2", label2);
            resources.Add("stackLayout2", stackLayout2);
            Resources = resources;

            var shareIcon = new OnPlatform<FileImageSource>();
            shareIcon.Platforms.Add(new On { Platform = new List<string> { "Android", "UWP" }, Value = (FileImageSource)"sharing.png" });
            con = new ToolbarItem { Text = "+", Icon = shareIcon };
            con.Clicked += ShareDetails_Clicked;
            ToolbarItems.Add(con);

            var details = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                BackgroundColor = Color.FromRgb(242, 242, 242)
            };

            AddRow(details, "عنوان صاحب کالا:", new Binding("OwnerName"), false);
            AddRow(details, "شماره ورودی:", new Binding("ReceiptNo"), true);
            AddRow(details, "تاریخ ورودی:", new Binding("ReceiptDate"), true);
            AddRow(details, "شماره خودرو:", new Binding("CarNo"), false);
            AddRow(details, "عنوان راننده:", new Binding("CarDriver"), false);
            AddRow(details, "عنوان کالا:", new Binding("GoodsName"), false);
            AddRow(details, "محل ارسال:", new Binding("SendPlace"), false);
            AddRow(details, "شماره بارنامه:", new Binding("BLNO"), true);
            AddRow(details, "نوع کالا:", new Binding("GoodsTypeName"), false);
            AddRow(details, "واحد:", new Binding("UnitName"), false);
            AddRow(details, "تاریخ تولید:", new Binding("ProductDate"), true);
            AddRow(details, "تاریخ انقضا:", new Binding("ExpireDate"), true);
            AddRow(details, "مقدار:", new Binding("Quantity"), true);
            AddRow(details, "وزن ناخالص:", new Binding("FixedGrossWeight", stringFormat: "{0}  کیلوگرم"), false);
            AddRow(details, "وزن خالص:", new Binding("FixedNetWeight", stringFormat: "{0}  کیلوگرم"), false);

            Content = new ScrollView { Content = details };
        }

        /// <summary>
        /// Adds one title/value row. The 4:5 star columns give the title 4/9 of the width, so a
        /// 360-unit row splits into 160 and 200.
        /// </summary>
        private void AddRow(StackLayout details, string title, BindingBase value, bool alignEnd)
        {
            var grid = new Grid();
            // An Auto height lets the row grow to fit whichever label wraps to more lines.
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });

            var titleLabel = new Label { Text = title, Style = (Style)Resources["label1"] };
            Grid.SetColumn(titleLabel, 0);
            grid.Children.Add(titleLabel);

            var valueLabel = new Label { Style = (Style)Resources["label2"] };
            // The binding resolves against the inherited BindingContext; the two weight bindings'
            // stringFormat appends the kilogram suffix, so 12.5 shows as "12.5  کیلوگرم".
            valueLabel.SetBinding(Label.TextProperty, value);
            Grid.SetColumn(valueLabel, 1);
            // The numeric and date rows pass true. End alignment follows the row's right-to-left
            // flow direction set by the stackLayout2 style.
            if (alignEnd)
                valueLabel.HorizontalTextAlignment = TextAlignment.End;
            grid.Children.Add(valueLabel);

            // Each grid is wrapped in its own styled StackLayout, which gives it a white
            // background, padding of 10 and right-to-left flow.
            var row = new StackLayout { Style = (Style)Resources["stackLayout2"] };
            row.Children.Add(grid);
            details.Children.Add(row);
        }

		private void ShareDetails_Clicked(object sender, EventArgs e)
		{
			Plugin.Share.Abstractions.IShare share = Plugin.Share.CrossShare.Current;
			var message = new Plugin.Share.Abstractions.ShareMessage();
			// The shared text includes the row number and goods code, which the page itself does
			// not show; null string fields come out as empty text.
			message.Title = "جزئیات کاردکس ورود ردیف " + item.Row.ToString();
			message.Text = "جزئیات گزارش کاردکس ورود کالا" +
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
			message.Url = null;
			// The returned task is not awaited, so the handler returns without waiting for the
			// share sheet.
			share.Share(message);
		}
	}
}
