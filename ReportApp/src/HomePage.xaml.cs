/*
 * Home menu of eight report tiles. Each tile is shown or hidden by the user's access rights.
 * Tapping a visible tile fetches default filter values from a service, writes them into that
 * report's static condition fields, sets the report page's static GetData flag and pushes the
 * report page. Two static flags are shared by every HomePage instance: getMenu makes the access
 * checks run only once, and IsDisabled blocks further taps from the moment a tile is tapped until
 * the page appears again or the load fails.
 */
using System;
using System.Linq;
using ReportApp.Models;
using ReportApp.Models.Services;
using ReportApp.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ReportApp
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HomePage : ContentPage
	{
		/// <summary>
		/// Static, so the tap lock is shared across instances; each tile handler sets it, and only
		/// OnAppearing and TileFailed clear it.
		/// </summary>
		public static bool IsDisabled { get; set; }
		/// <summary>
		/// Starts true; GetUserAccessForHome clears it after one complete pass, so later calls skip
		/// all access checks.
		/// </summary>
		public static bool getMenu = true;

		public HomePage()
		{
			InitializeComponent();
			
		}
		
		/// <summary>
		/// Awaits the access checks one after another, tiles 1 to 8, each setting its tile's
		/// IsVisible; getMenu is cleared only after the last check, so if an awaited check throws,
		/// the next call runs every check again.
		/// </summary>
		public async System.Threading.Tasks.Task GetUserAccessForHome()
		{
			if(!getMenu)
				return;
			
			// Tile 1 is goods remaining; the same show-or-hide pattern follows for stack2 to
			// stack8, each with its own access value.
			if (! await AccountService.CheckUserAccess((int) UserAccess.GoodsRemainRep))
				stack1.IsVisible = false;
			else
				stack1.IsVisible = true;
			
			
			if ( !await AccountService.CheckUserAccess((int) UserAccess.ReceiptKardex))
				stack2.IsVisible = false;
			else
				stack2.IsVisible = true;
			
			
			if (! await AccountService.CheckUserAccess((int) UserAccess.DispatchKardex))
				stack3.IsVisible = false;
			else
				stack3.IsVisible = true;
			
			
			if (! await AccountService.CheckUserAccess((int) UserAccess.ReceiptAbstract))
				stack4.IsVisible = false;
			else
				stack4.IsVisible = true;
			
			
			if (!await AccountService.CheckUserAccess((int) UserAccess.DispatchAbstract))
				stack5.IsVisible = false;
			else
				stack5.IsVisible = true;
			
			
			if (! await AccountService.CheckUserAccess((int) UserAccess.DispatchByDate))
				stack6.IsVisible = false;
			else
				stack6.IsVisible = true;
			
			
			if (!await AccountService.CheckUserAccess((int) UserAccess.ReceiptByDate))
				stack7.IsVisible = false;
			else
				stack7.IsVisible = true;
			
			if (!await AccountService.CheckUserAccess((int) UserAccess.OwnerPartyOrder))
				stack8.IsVisible = false;
			else
				stack8.IsVisible = true;

			getMenu = false;

		}
		/// <summary>
		/// Tile 2: fills the receipt kardex filter with the full receipt date range, no goods
		/// filter and the first owner that has an id. Unlike the other handlers, it stops the
		/// spinner and restores the icon only after PushAsync completes.
		/// </summary>
		private async void ReceiptKardex_OnClicked(object sender, EventArgs e)
		{
			if (IsDisabled)
				return;

			// Offline, the tap only shows an alert and leaves IsDisabled untouched, so any tile
			// can be tapped again.
			if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
				await DisplayAlert("خطا", ".عدم اتصال به اینترنت", "تایید");

			else
			{
				// Set before the first await, so a second tap during the service calls returns at
				// once.
				IsDisabled = true;
				
				stack2.Opacity = 0.5;
				img2.IsVisible = false;
				wait2.IsRunning = true;

				try
				{
					var date = await new ReceiptService().GetMaxMinDate();
					var owners = await new OwnerService().GetOwners();
					// If no owner has an OwnerId, owner is null and the cast below throws; the
					// catch then hands the tile to TileFailed and nothing is pushed.
					var owner = owners.FirstOrDefault(x=>x.OwnerId != null);
				

					ReceiptKardexCondition.SelectedFromDate = date.minDate;
					ReceiptKardexCondition.SelectedTillDate = date.maxDate;
					ReceiptKardexCondition.GoodsId = null;
					ReceiptKardexCondition.OwnerId = (int) owner.OwnerId;
				}
				catch (Exception error)
				{
					// Returning here skips GetData and navigation, so a report page is never
					// opened with a half-written filter.
					await TileFailed(stack2, img2, wait2, error);
					return;
				}

				// Raised only after every condition field has been written.
				ReceiptKardexRep.GetData = true;

				stack2.Opacity = 1;
				
	
				await Navigation.PushAsync(new ReceiptKardexRep());
				
				wait2.IsRunning = false;
				img2.IsVisible = true;
			}
		}

		/// <summary>
		/// Tile 3: same steps as the receipt kardex tile but with DispatchService and
		/// DispatchKardexCondition, and the tile is restored before the push.
		/// </summary>
		private async void DispatchKardex_OnClicked(object sender, EventArgs e)
		{
			if (IsDisabled)
				return;

			if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
				await DisplayAlert("خطا", ".عدم اتصال به اینترنت", "تایید");

			else
			{
				IsDisabled = true;
				
				img3.IsVisible = false;
				wait3.IsRunning = true;
				stack3.Opacity = 0.5;
				
				try
				{
					var date = await new DispatchService().GetMaxMinDate();
					var owners = await new OwnerService().GetOwners();
					var owner = owners.FirstOrDefault(x=>x.OwnerId != null);
				

					DispatchKardexCondition.SelectedFromDate = date.minDate;
					DispatchKardexCondition.SelectedTillDate = date.maxDate;
					DispatchKardexCondition.GoodsId = null;
					DispatchKardexCondition.OwnerId = (int) owner.OwnerId;
				}
				catch (Exception error)
				{
					await TileFailed(stack3, img3, wait3, error);
					return;
				}

				DispatchKardexRep.GetData = true;
				
				stack3.Opacity = 1;

				wait3.IsRunning = false;
				img3.IsVisible = true;
				
				await Navigation.PushAsync(new DispatchKardexRep());
			}
				
		}
		
		/// <summary>
		/// Tile 8: sets only the till date, taken from the latest order date, plus the first owner
		/// that has an id; no from date is written.
		/// </summary>
		private async void OwnerPartyOrder_OnClicked(object sender, EventArgs e)
		{
			if (IsDisabled)
				return;

			if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
				await DisplayAlert("خطا", ".عدم اتصال به اینترنت", "تایید");

			else
			{
				IsDisabled = true;
				
				img8.IsVisible = false;
				stack8.Opacity = 0.5;
				wait8.IsRunning = true;

				try
				{
					// The min date from the same call is not used.
					var date = await new OrderService().GetMaxMinDate();
					var owners = await new OwnerService().GetOwners();
					var owner = owners.FirstOrDefault(x=>x.OwnerId != null);


					OrderModel.SelectedTillDate = date.maxDate;
					OrderModel.OwnerId = (int) owner.OwnerId;
				}
				catch (Exception error)
				{
					await TileFailed(stack8, img8, wait8, error);
					return;
				}

				OwnerPartyOrderRep.GetData = true;
				
				stack8.Opacity = 1;
				
				wait8.IsRunning = false;
				img8.IsVisible = true;

				await Navigation.PushAsync(new OwnerPartyOrderRep());
			}
		}
		/// <summary>
		/// Tile 5: both the date range and the goods code range span all dispatches as reported by
		/// DispatchService, and OwnerId is cleared to null.
		/// </summary>
		private async void DispatchAbstract_OnClicked(object sender, EventArgs e)
		{
			if (IsDisabled)
				return;

			if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
				await DisplayAlert("خطا", ".عدم اتصال به اینترنت", "تایید");

			else
			{
				IsDisabled = true;
				
				img5.IsVisible = false;
				wait5.IsRunning = true;
				stack5.Opacity = 0.5;

				try
				{
					// One service instance serves both range queries.
					var dispatch = new DispatchService();
				
					var date = await dispatch.GetMaxMinDate();
					var codes = await dispatch.GetMaxMinGoodsCode();

				
			

					DispatchAbstractCondition.SelectedFromDate = date.minDate;
					DispatchAbstractCondition.SelectedTillDate = date.maxDate;
					DispatchAbstractCondition.FromGoodsCode = codes.minGoodsCode;
					DispatchAbstractCondition.TillGoodsCode = codes.maxGoodsCode;
					DispatchAbstractCondition.OwnerId = null;
				}
				catch (Exception error)
				{
					await TileFailed(stack5, img5, wait5, error);
					return;
				}

				DispatchAbstractRep.GetData = true;
				
				stack5.Opacity = 1;
				
				wait5.IsRunning = false;
				img5.IsVisible = true;
				
				await Navigation.PushAsync(new DispatchAbstractRep());
			}
		}
		/// <summary>
		/// Tile 4: receipt counterpart of the dispatch abstract tile, taking both ranges from
		/// ReceiptService and clearing OwnerId.
		/// </summary>
		private async void ReceiptAbstract_OnClicked(object sender, EventArgs e)
		{
			if (IsDisabled)
				return;

			if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
				await DisplayAlert("خطا", ".عدم اتصال به اینترنت", "تایید");

			else
			{
				IsDisabled = true;
				
				wait4.IsRunning = true;
				img4.IsVisible = false;
				stack4.Opacity = 0.5;

				try
				{
					var receipt = new ReceiptService();
				
					var date = await receipt.GetMaxMinDate();
					var codes = await receipt.GetMaxMinGoodsCode();


					ReceiptAbstractCondition.SelectedFromDate = date.minDate;
					ReceiptAbstractCondition.SelectedTillDate = date.maxDate;
					ReceiptAbstractCondition.FromGoodsCode = codes.minGoodsCode;
					ReceiptAbstractCondition.TillGoodsCode = codes.maxGoodsCode;
					ReceiptAbstractCondition.OwnerId = null;
				}
				catch (Exception error)
				{
					await TileFailed(stack4, img4, wait4, error);
					return;
				}

				ReceiptAbstractRep.GetData = true;
				
				stack4.Opacity = 1;

				wait4.IsRunning = false;
				img4.IsVisible = true;
				await Navigation.PushAsync(new ReceiptAbstractRep());
			}
		}
		
		/// <summary>
		/// Tile 6: same filter values as the dispatch abstract tile (full date and goods code
		/// ranges, OwnerId null), written into DispatchByDateCondition.
		/// </summary>
		private async void DispatchByDate_OnClicked(object sender, EventArgs e)
		{
			if (IsDisabled)
				return;

			if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
				await DisplayAlert("خطا", ".عدم اتصال به اینترنت", "تایید");

			else
			{
				IsDisabled = true;
				
				img6.IsVisible = false;
				wait6.IsRunning = true;
				stack6.Opacity = 0.5;

				try
				{
					var dispatch = new DispatchService();
				
					var date = await dispatch.GetMaxMinDate();
					var codes = await dispatch.GetMaxMinGoodsCode();

					// Owners are fetched here; if this call throws, the tile still goes to
					// TileFailed.
					var owners = await new OwnerService().GetOwners();
					var owner = owners.FirstOrDefault();


					DispatchByDateCondition.SelectedFromDate = date.minDate;
					DispatchByDateCondition.SelectedTillDate = date.maxDate;
					DispatchByDateCondition.FromGoodsCode = codes.minGoodsCode;
					DispatchByDateCondition.TillGoodsCode = codes.maxGoodsCode;
					DispatchByDateCondition.OwnerId = null;
				}
				catch (Exception error)
				{
					await TileFailed(stack6, img6, wait6, error);
					return;
				}

				DispatchByDateRep.GetData = true;
				
				stack6.Opacity = 1;
				wait6.IsRunning = false;
				img6.IsVisible = true;

				await Navigation.PushAsync(new DispatchByDateRep());
			}
		}
		
		
		/// <summary>
		/// Tile 7: receipt counterpart of tile 6, writing the full receipt date and goods code
		/// ranges into ReceiptByDateCondition with OwnerId null.
		/// </summary>
		private async void ReceiptByDate_OnClicked(object sender, EventArgs e)
		{
			if (IsDisabled)
				return;

			if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
				await DisplayAlert("خطا", ".عدم اتصال به اینترنت", "تایید");

			else
			{
				IsDisabled = true;
				
				img7.IsVisible = false;
				wait7.IsRunning = true;
				stack7.Opacity = 0.5;

				try
				{
					var receipt = new ReceiptService();
				
					var date = await receipt.GetMaxMinDate();
					var codes = await receipt.GetMaxMinGoodsCode();

					var owners = await new OwnerService().GetOwners();
					var owner = owners.FirstOrDefault();


					ReceiptByDateCondition.SelectedFromDate = date.minDate;
					ReceiptByDateCondition.SelectedTillDate = date.maxDate;
					ReceiptByDateCondition.FromGoodsCode = codes.minGoodsCode;
					ReceiptByDateCondition.TillGoodsCode = codes.maxGoodsCode;
					ReceiptByDateCondition.OwnerId = null;
				}
				catch (Exception error)
				{
					await TileFailed(stack7, img7, wait7, error);
					return;
				}

				ReceiptByDateRep.GetData = true;
				
				stack7.Opacity = 1;
				wait7.IsRunning = false;
				img7.IsVisible = true;
				await Navigation.PushAsync(new ReceiptByDateRep());
			}
		}
		
		/// <summary>
		/// Tile 1: needs only the latest goods date as the till date; goods and owner are cleared
		/// to null.
		/// </summary>
		private async void GoodsRemain_OnClicked(object sender, EventArgs e)
		{
			if (IsDisabled)
				return;

			if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
				await DisplayAlert("خطا", ".عدم اتصال به اینترنت", "تایید");

			else
			{
				IsDisabled = true;
			
				img1.IsVisible = false;
				wait1.IsRunning = true;
				stack1.Opacity = 0.5;

				try
				{
					var date = await new GoodsService().GetMaxMinDate();
			

					GoodsModel.SelectedTillDate = date.maxDate;
					GoodsModel.GoodsId = null;
					GoodsModel.OwnerId = null;
				}
				catch (Exception error)
				{
					await TileFailed(stack1, img1, wait1, error);
					return;
				}

				GoodsRemainRep.GetData = true;
				
				stack1.Opacity = 1;

				wait1.IsRunning = false;
				img1.IsVisible = true;
				
				await Navigation.PushAsync(new GoodsRemainRep());
			}
				
		}
		
		/// <summary>
		/// Runs each time the page is shown, including when a pushed report page is popped, which
		/// is what releases IsDisabled after a successful navigation. The loading dialog stays up
		/// while the access checks are awaited.
		/// </summary>
		protected override async void OnAppearing()
		{
			Waiting();
			// Cleared before the checks, so tiles are tappable as soon as they are made visible.
			IsDisabled = false;
			await GetUserAccessForHome();
			Ending();
		}
		
		

		/// <summary>
		/// Gives a tile back after its report could not be opened, and says why.
		/// </summary>
		private async System.Threading.Tasks.Task TileFailed(View stack, View img, ActivityIndicator wait, Exception error)
		{
			// Clearing the lock first lets any tile be tapped again after a failed load.
			IsDisabled = false;
			stack.Opacity = 1;
			wait.IsRunning = false;
			img.IsVisible = true;
			// The exception message is appended directly after the fixed alert text, with no
			// separator.
			await DisplayAlert("خطا", "خطا در برقراری ارتباط با سرور!" + error.Message, "تایید");
		}

		/// <summary>
		/// Shows a global modal loading dialog, used around the access checks in OnAppearing.
		/// </summary>
		private void Waiting()
		{
			Acr.UserDialogs.UserDialogs.Instance.ShowLoading("لطفا صبر کنید");
		}

		/// <summary>
		/// Hides the dialog opened by Waiting; OnAppearing calls it only after GetUserAccessForHome
		/// returns.
		/// </summary>
		private void Ending()
		{
			Acr.UserDialogs.UserDialogs.Instance.HideLoading();
		}
	}
}
