using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Plugin.Connectivity;
using ReportApp.Models;
using ReportApp.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ReportApp
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GoodsRemainRep : ContentPage
	{
		private ObservableCollection<GoodsReportViewModel> Items;
		private bool isLoading;

		public GoodsRemainRep()
		{
			InitializeComponent();
			// page is static, so it keeps its value across page instances; it starts from 1 each
			// time this page is built.
			page = 1;
			Items = new ObservableCollection<GoodsReportViewModel>();
			wait.IsEnabled = true;
			wait.IsRunning = true;
			wait.IsVisible = true;
		}


		//bool To Know Its Comming From That Page To PopUo And Get New Data Or Not
		public static bool GetData { get; set; }

		//برای لود کردن قسمت اسکرول شونده وقتی به آخر لیست می رسیم
		public static int page { get; set; }

		private void ListView_OnItemTapped(object sender, ItemTappedEventArgs e)
		{
			var item = e.Item as GoodsReportViewModel;
			Navigation.PushAsync(new GoodsRemainDetails(item));
		}

		private void SetCondition_onClicked(object sender, EventArgs e)
		{
			Navigation.PushAsync(new GoodRemainRepCondition());
		}


		//بارگذاری داده های جدید در استک با اسکرول به پایین
		private async void ListItemAppearing(object sender, ItemVisibilityEventArgs e)
		{
			// An empty list never pages, so the first page must come from OnAppearing when GetData
			// is set.
			if (isLoading || Items.Count == 0)
				return;
			Waiting(true);
			// Only the last row loaded so far triggers the next page fetch; the reference
			// comparison means an equal but different item will not. Waiting runs before this
			// check, so every appearing row flips isLoading and the spinner even when nothing is
			// fetched.
			try
			{
				if (e.Item as GoodsReportViewModel == Items[Items.Count - 1])
				{
					await LoadItems();
				}
			}
			catch (Exception ex)
			{
				await DisplayAlert("خط", (ex.InnerException ?? ex).ToString(), "ok");
			}
			Ending();
		}


		private async Task LoadItems()
		{
			//پشت هم Add می کند و باید بهش نیاز داشتیم 
			var goods = await new GoodsService().GetGoodsRemainRepByPage(GoodsModel.OwnerId, GoodsModel.GoodsId, GoodsModel.SelectedTillDate, page);
			foreach (var g in goods)
			{
				Items.Add(g);
			}

			//اینو اضافه کردم نو شدگی رو نشون بده
			replist.ItemsSource = null;
			replist.ItemsSource = Items;
			// page advances only after a fetch succeeds, so a failed call retries the same page on
			// the next scroll.
			page++;
		}

		private void Waiting(bool isShow)
		{
			if (isShow)
			{
				wait.IsEnabled = true;
				wait.IsRunning = true;
				wait.IsVisible = true;
			}
			else
				UserDialogs.Instance.ShowLoading("لطفا صبر کنید");

			isLoading = true;
		}

		private void Ending()
		{
			UserDialogs.Instance.HideLoading();
			replist.IsEnabled = true;
			isLoading = false;
			wait.IsEnabled = false;
			wait.IsRunning = false;
			wait.IsVisible = false;
			con.IsEnabled = true;
		}

		private bool isConnected()
		{
			if (!CrossConnectivity.Current.IsConnected)
			{
				DisplayAlert("خطا", "عدم اتصال به اینترنت", "تایید");
				return false;
			}

			return true;
		}

		protected override async void OnAppearing()
		{
			try
			{
				if (!isConnected())
					return;
				//برای پاکسازی حافظه
				GC.Collect();
				Waiting(true);

				//این کد در بازگشت به این صفحه از اکشن و مشخصات کالا کار می کند
				if (GetData)
				{
					Items.Clear();
					await LoadItems();
					await LoadSumery();
					// GetData is cleared only after both loads finish; an exception leaves it set,
					// so the next appearance reloads.
					GetData = false;
				}

				replist.ItemsSource = Items;
				Ending();
			}
			catch (Exception e)
			{
				Ending();
				await DisplayAlert("خط", (e.InnerException ?? e).ToString(), "ok");
			}
		}

		private async Task LoadSumery()
		{
			var sum = await new GoodsService()
				.GetGoodsRemainRepSum(GoodsModel.OwnerId, GoodsModel.GoodsId, GoodsModel.SelectedTillDate);
			SetReportSumery(sum);
		}

		private void SetReportSumery(SummationReportViewModel sum)
		{
			// sum must be non-null here, or these lines throw.
			lblSumGrossWeight.Text = sum.sumGrossWeight.ToString();
			lblSumNetWeight.Text = sum.sumNetWeight.ToString();
			lblSumQuantity.Text = sum.sumQuantity.ToString();
		}
	}
}
