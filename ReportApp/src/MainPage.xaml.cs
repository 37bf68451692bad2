/*
 * Builds the app's master-detail shell. The side menu works out who is signed in, shows only the
 * report entries each user may open, and swaps the detail pane to the chosen report. On appearing
 * it gets the user name from AccountService and shows Login when none is stored; otherwise it sets
 * the admin menus and each report's visibility from access checks. Each report handler checks
 * connectivity, fills that report's static condition object with defaults from the server, raises
 * the report's static GetData flag, and only then puts a new report page in Detail. Username, the
 * condition objects and the menu flags are static, so their values outlive any one page instance.
 */
using Acr.UserDialogs;
using Plugin.Connectivity;
using ReportApp.Models;
using ReportApp.Services;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ReportApp
{
    /// <summary>
    /// Menu Class
    /// </summary>
    public partial class MainPage : MasterDetailPage
    {
        /// <summary>
        /// Static, so the signed-in name survives new MainPage instances. OnAppearing treats null
        /// or empty as no session in memory, and Logout sets it to empty.
        /// </summary>
        public static string Username { get; set; }



        /// <summary>
        /// Flags for the home page, filled by GetUserAccessForHome. Only menu1 to menu8 are written
        /// in this class.
        /// </summary>
        public static bool menu1;
        public static bool menu2;
        public static bool menu3;
        public static bool menu4;
        public static bool menu5;
        public static bool menu6;
        public static bool menu7;
        public static bool menu8;
        public static bool menu9;
        public static bool menu10;
        public static bool menu11;
        public static bool menu12;

        /// <summary>
        /// The HomePage shown in Detail. The same instance is handed to Login, so Login gets the
        /// page that is actually on screen.
        /// </summary>
        HomePage homepage;

        public MainPage()
        {
            InitializeComponent();
            // On a first start Username may still be null here. OnAppearing writes the label again
            // once the name is known.
            username.Text = Username;
            
            homepage = new HomePage(); 
            
            // Detail is wrapped in a NavigationPage so pushed pages get a navigation stack.
            // IsPresented false starts with the side menu closed.
            Detail = new NavigationPage(homepage);
            IsPresented = false;
            
        }
        /// <summary>
        /// This is an async void override, so the framework does not wait for it. The page is
        /// already visible while the steps below run, and the loading dialog covers that time.
        /// </summary>
        protected async override void OnAppearing( )
        {
            Waiting();

          

            // HomePage.IsDisabled is static and is true for the whole span of the user and access
            // lookups. It is set back to false only near the end of this method.
            HomePage.IsDisabled = true;
            if (string.IsNullOrEmpty(Username))
            {
                // An empty static name means nothing is in memory, so the stored name is requested
                // from AccountService.
                var username = await AccountService.GetUserName();

                if (string.IsNullOrEmpty(username))
                {
                    // No stored name: Login is shown modally, and this pass makes no access
                    // checks.
                    await Navigation.PushModalAsync(new Login(homepage));
                }
                else
                {
                    Username = username;

                    // Admin status decides the three admin menus. Both branches set them, so a
                    // change from an admin to a non-admin user is reflected.
                    var user = await AccountService.GetUserLogined();
                    if (user.IsAdmin)
                    {
                        userListMenu.IsVisible = true;
                        ownerListMenu.IsVisible = true;
                        adminPanelMenu.IsVisible = true;
                    }
                    else
                    {
                        userListMenu.IsVisible = false;
                        ownerListMenu.IsVisible = false;
                        adminPanelMenu.IsVisible = false;
                    }
                    await GetUserAccess();
                }
            }
            else
            {
                // The name is already in memory, so only the access checks are refreshed.
                await GetUserAccess();
            }
            this.username.Text = Username;
            // The company title is fetched on each appearance and kept in
            // AccountService.CompanyTitle, which AbuotApp_OnClicked later passes to the about
            // page.
            this.CompanyTitle.Text = await AccountService.GetCompanyTitle();
            AccountService.CompanyTitle = this.CompanyTitle.Text;
            HomePage.IsDisabled = false;

            // Ending closes the dialog opened by Waiting at the top of this method. The two calls
            // are paired, or the loading overlay would stay on screen.
            Ending();

        }

        /// <summary>
        /// Each menu item is shown only if its access code is granted. Codes map to items as 6 to
        /// stack1, 0 to 2, 1 to 3, 2 to 4, 3 to 5, 4 to 6, 5 to 7 and 7 to 8, which is not in
        /// numeric order. Every item is hidden first, so the rights of a user who signed out do not
        /// stay with the next one.
        /// </summary>
        private async Task GetUserAccess()
        {
            stack1.IsVisible = stack2.IsVisible = stack3.IsVisible = stack4.IsVisible = false;
            stack5.IsVisible = stack6.IsVisible = stack7.IsVisible = stack8.IsVisible = false;
            // Each check is awaited in turn, so the eight lookups run one after another. An item
            // appears once its own check passes.
            if (await AccountService.CheckUserAccess((int) UserAccess.GoodsRemainRep))
            {
                stack1.IsEnabled = true;
                stack1.IsVisible = true;
            }
            if (await AccountService.CheckUserAccess((int) UserAccess.ReceiptKardex))
            {
                stack2.IsEnabled = true;
                stack2.IsVisible = true;
            }
            if (await AccountService.CheckUserAccess((int) UserAccess.DispatchKardex))
            {
                stack3.IsEnabled = true;
                stack3.IsVisible = true;
            }
            if (await AccountService.CheckUserAccess((int) UserAccess.ReceiptAbstract))
            {
                stack4.IsEnabled = true;
                stack4.IsVisible = true;
            }
            if (await AccountService.CheckUserAccess((int) UserAccess.DispatchAbstract))
            {
                stack5.IsEnabled = true;
                stack5.IsVisible = true;
            }
            if (await AccountService.CheckUserAccess((int) UserAccess.ReceiptByDate))
            {
                stack6.IsEnabled = true;
                stack6.IsVisible = true;
            }
            if (await AccountService.CheckUserAccess((int) UserAccess.DispatchByDate))
            {
                stack7.IsEnabled = true;
                stack7.IsVisible = true;
            }
            if (await AccountService.CheckUserAccess((int) UserAccess.OwnerPartyOrder))
            {
                stack8.IsEnabled = true;
                stack8.IsVisible = true;
            }
        }

        /// <summary>
        /// Waiting and Ending wrap the start-up work in OnAppearing with a modal loading dialog
        /// from Acr.UserDialogs.
        /// </summary>
        private void Waiting()
        {
            UserDialogs.Instance.ShowLoading("لطفا صبر کنید");
        }
        private void Ending()
        {
            UserDialogs.Instance.HideLoading();
        }



        /// <summary>
        /// opens ReceiptKardexRepDetails for the tapped row of the receipt kardex list
        /// it`s an event
        /// </summary>
        /// <param name="sender">list view</param>
        /// <param name="e">tapped item</param>
        /// <returns></returns>
        private async Task ListView_OnItemTappedAsync(object sender, ItemTappedEventArgs e)
        {
            // The as cast gives null when the tapped item is not a ReceipKardexViewModel, and that
            // null is passed on to ReceiptKardexRepDetails.
            var disList = e.Item as ReceipKardexViewModel;
            await Navigation.PushAsync(new ReceiptKardexRepDetails(disList));
        }      
        private async void RecieptKardex_OnClicked(object sender, System.EventArgs e)
        {
            // Each report handler starts with this check and returns before touching its menu item
            // or Detail when the device is offline.
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert("خطا", ".عدم اتصال به اینترنت", "تایید");
                return;
            }
            // Opacity dims the tapped item while the defaults are fetched; if a call throws, the
            // item is restored and the error shown.
            stack2.Opacity = 0.5;
            try
            {
                // The minimum and maximum dates become the default range, so the report opens
                // covering the whole span the server returns.
                var dates = await new ReceiptService().GetMaxMinDate();
                // The first owner with a non-null id becomes the default. If there is none,
                // FirstOrDefault returns null and the dereference below throws to the alert.
                var owner = (await new OwnerService().GetOwners()).FirstOrDefault(x => x.OwnerId != null);

                ReceiptKardexCondition.SelectedFromDate = dates.minDate;
                ReceiptKardexCondition.SelectedTillDate = dates.maxDate;
                // GoodsId is cleared because the condition object is static, and a goods filter
                // from an earlier visit would otherwise carry over.
                ReceiptKardexCondition.GoodsId = null;
                // OwnerId is nullable on the owner, but the filter above guarantees a value
                // whenever an owner was found.
                ReceiptKardexCondition.OwnerId = owner.OwnerId.Value;
            }
            catch (Exception error)
            {
                stack2.Opacity = 1;
                await DisplayAlert("خطا", "خطا در برقراری ارتباط با سرور!" + error.Message, "تایید");
                return;
            }
            // GetData is raised only after the defaults are stored and before the report page is
            // built, so the new page is constructed with both in place. The catch path returns
            // before this, leaving Detail unchanged.
            ReceiptKardexRep.GetData = true;
            stack2.Opacity = 1;
            Detail = new NavigationPage(new ReceiptKardexRep());
            // Closes the side menu so the new report is visible.
            IsPresented = false;

        }

        private async void DispatchKardex_OnClicked(object sender, System.EventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert("خطا", ".عدم اتصال به اینترنت", "تایید");
                return;
            }
            // Same steps as the receipt kardex handler, using DispatchService and
            // DispatchKardexCondition with stack3 as the dimmed item.
            stack3.Opacity = 0.5;
            try
            {
                var dates = await new Models.Services.DispatchService().GetMaxMinDate();
                // For owners with ids null, 12 and 15, the default is 12. A list with no id at all
                // leaves owner null, and the next use throws into the catch.
                var owner = (await new OwnerService().GetOwners()).FirstOrDefault(x=> x.OwnerId != null);

                DispatchKardexCondition.SelectedFromDate = dates.minDate;
                DispatchKardexCondition.SelectedTillDate = dates.maxDate;
                DispatchKardexCondition.GoodsId = null;
                DispatchKardexCondition.OwnerId = owner.OwnerId.Value;
            }
            catch (Exception error)
            {
                stack3.Opacity = 1;
                await DisplayAlert("خطا", "خطا در برقراری ارتباط با سرور!" + error.Message, "تایید");
                return;
            }
            DispatchKardexRep.GetData = true;
            stack3.Opacity = 1;
            Detail = new NavigationPage(new DispatchKardexRep());
            IsPresented = false;
            
        }

        private async void GoodsRemain_OnClicked(object sender, System.EventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert("خطا", ".عدم اتصال به اینترنت", "تایید");
                return;
            }
            stack1.Opacity = 0.5;
            try
            {
                // Only the maximum date is used, because this report takes a single till date. The
                // goods and owner filters are both left null.
                var dates = await new GoodsService().GetMaxMinDate();
                var owners = await new OwnerService().GetOwners();

                GoodsModel.SelectedTillDate = dates.maxDate;
                GoodsModel.GoodsId = null;
                GoodsModel.OwnerId = null;
            }
            catch (Exception error)
            {
                stack1.Opacity = 1;
                await DisplayAlert("خطا", "خطا در برقراری ارتباط با سرور!" + error.Message, "تایید");
                return;
            }
            // Same order as the other handlers: flag, restore opacity, then replace Detail.
            GoodsRemainRep.GetData = true;
            stack1.Opacity = 1;
            Detail = new NavigationPage(new GoodsRemainRep());
            IsPresented = false;
        }



        private async void OwnerPartyOrder_OnClicked(object sender, System.EventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert("خطا", ".عدم اتصال به اینترنت", "تایید");
                return;
            }
            stack8.Opacity = 0.5;
            try
            {
                // The order report needs a till date and an owner. The first owner with an id is
                // taken, as in the kardex handlers.
                var dateResult = await new Models.Services.OrderService().GetMaxMinDate();
                var owner = (await new OwnerService().GetOwners()).FirstOrDefault(x => x.OwnerId != null);
                OrderModel.SelectedTillDate = dateResult.maxDate;
                // If no owner has an id, owner is null here and the exception lands in the catch,
                // which restores stack8 and shows the server error.
                OrderModel.OwnerId = owner.OwnerId.Value;
            }
            catch (Exception error)
            {
                stack8.Opacity = 1;
                await DisplayAlert("خطا", "خطا در برقراری ارتباط با سرور!" + error.Message, "تایید");
                return;
            }
            OwnerPartyOrderRep.GetData = true;
            stack8.Opacity = 1;
            Detail = new NavigationPage(new OwnerPartyOrderRep());
            IsPresented = false;

        }

        private async void DispatchAbstract_OnClicked(object sender, System.EventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert("خطا", ".عدم اتصال به اینترنت", "تایید");
                return;
            }
            stack5.Opacity = 0.5;
            try
            {
                // One DispatchService instance serves both calls. Dates and goods codes each give
                // a from–till pair: codes with min 100 and max 950 yield FromGoodsCode 100 and
                // TillGoodsCode 950.
                var service = new Models.Services.DispatchService();
                var date = await service.GetMaxMinDate();
                var code = await service.GetMaxMinGoodsCode();
                DispatchAbstractCondition.SelectedFromDate = date.minDate;
                DispatchAbstractCondition.SelectedTillDate = date.maxDate;
                DispatchAbstractCondition.FromGoodsCode = code.minGoodsCode;
                DispatchAbstractCondition.TillGoodsCode = code.maxGoodsCode;
                // OwnerId is set to null, so the abstract starts with no owner default, unlike the
                // kardex reports.
                DispatchAbstractCondition.OwnerId = null;
            }
            catch (Exception error)
            {
                stack5.Opacity = 1;
                await DisplayAlert("خطا", "خطا در برقراری ارتباط با سرور!" + error.Message, "تایید");
                return;
            }
            DispatchAbstractRep.GetData = true;
            stack5.Opacity=1;
            Detail = new NavigationPage(new DispatchAbstractRep());
            IsPresented = false;
        }

        private async void ReceiptAbstract_OnClicked(object sender, System.EventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert("خطا", ".عدم اتصال به اینترنت", "تایید");
                return;
            }
            stack4.Opacity = 0.5;
            try
            {
                // Mirror of DispatchAbstract_OnClicked for receipts, writing
                // ReceiptAbstractCondition and dimming stack4.
                var service = new Services.ReceiptService();
                var date = await service.GetMaxMinDate();
                var code = await service.GetMaxMinGoodsCode();
                ReceiptAbstractCondition.SelectedFromDate = date.minDate;
                ReceiptAbstractCondition.SelectedTillDate = date.maxDate;
                ReceiptAbstractCondition.FromGoodsCode = code.minGoodsCode;
                ReceiptAbstractCondition.TillGoodsCode = code.maxGoodsCode;
                ReceiptAbstractCondition.OwnerId = null;
            }
            catch (Exception error)
            {
                stack4.Opacity = 1;
                await DisplayAlert("خطا", "خطا در برقراری ارتباط با سرور!" + error.Message, "تایید");
                return;
            }
            // The flag is set only when both server calls succeeded. After a failure the catch has
            // already returned.
            ReceiptAbstractRep.GetData = true;
            stack4.Opacity=1;
            Detail = new NavigationPage(new ReceiptAbstractRep());
            IsPresented = false;

        }

        private async void DispatchByDate_OnClicked(object sender, System.EventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert("خطا", ".عدم اتصال به اینترنت", "تایید");
                return;
            }
            stack7.Opacity = 0.5;
            try
            {
                // Dates and goods codes set the full default range for dispatches by date. OwnerId
                // is written as null.
                var service = new Models.Services.DispatchService();
                var date = await service.GetMaxMinDate();
                var codes = await service.GetMaxMinGoodsCode();
                var owners =await new OwnerService().GetOwners();
                var owner = owners.FirstOrDefault();

                DispatchByDateCondition.SelectedFromDate = date.minDate;
                DispatchByDateCondition.SelectedTillDate = date.maxDate;
                DispatchByDateCondition.FromGoodsCode = codes.minGoodsCode;
                DispatchByDateCondition.TillGoodsCode = codes.maxGoodsCode;
                DispatchByDateCondition.OwnerId = null;
            }
            catch (Exception error)
            {
                stack7.Opacity = 1;
                await DisplayAlert("خطا", "خطا در برقراری ارتباط با سرور!" + error.Message, "تایید");
                return;
            }
            DispatchByDateRep.GetData = true;
            stack7.Opacity = 1;
            Detail = new NavigationPage(new DispatchByDateRep());
            IsPresented = false;
        }

        private async void ReceiptByDate_OnClicked(object sender, System.EventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert("خطا", ".عدم اتصال به اینترنت", "تایید");
                return;
            }
            stack6.Opacity = 0.5;
            try
            {
                // Same sequence for receipts by date, writing ReceiptByDateCondition and dimming
                // stack6.
                var service = new Services.ReceiptService();
                var date = await service.GetMaxMinDate();
                var codes = await service.GetMaxMinGoodsCode();
                var owners =await new OwnerService().GetOwners();
                var owner = owners.FirstOrDefault();


                ReceiptByDateCondition.SelectedFromDate = date.minDate;
                ReceiptByDateCondition.SelectedTillDate = date.maxDate;
                ReceiptByDateCondition.FromGoodsCode = codes.minGoodsCode;
                ReceiptByDateCondition.TillGoodsCode = codes.maxGoodsCode;
                ReceiptByDateCondition.OwnerId = null;
            }
            catch (Exception error)
            {
                stack6.Opacity = 1;
                await DisplayAlert("خطا", "خطا در برقراری ارتباط با سرور!" + error.Message, "تایید");
                return;
            }
            ReceiptByDateRep.GetData = true;
            stack6.Opacity = 1;
            Detail = new NavigationPage(new ReceiptByDateRep());
            IsPresented = false;
        }
        /// <summary>
        /// DELETE JWT TOKEN FROM APP(LOGOUT)
        /// </summary>
        /// <param name="sender">logout menu item</param>
        /// <param name="e">event args</param>
        private async void Logout_OnClicked(object sender, System.EventArgs e)
        {
            // The token is removed from storage and from memory. Clearing Username makes the next
            // OnAppearing look up the stored name again instead of going straight to the access
            // checks.
            AccountService.DeleteToken();
            AccountService.Token = "";
            Username = "";
            // The admin menus go with the admin; they are decided again when the app starts.
            ownerListMenu.IsVisible = false;
            adminPanelMenu.IsVisible = false;
            // A fresh HomePage is made for the login page and shown in Detail, so no page of the
            // user who signed out stays open.
            homepage = new HomePage(); 
            Detail = new NavigationPage(homepage);
            // Login is modal over the fresh home page, so the menu cannot be reached until Login
            // is dismissed.
            await Navigation.PushModalAsync(new Login(homepage));
        }

        /// <summary>
        /// opens AbuotApp
        /// </summary>
        /// <param name="sender">Menu label</param>
        /// <param name="e">Menu label</param>
        private async void AbuotApp_OnClicked(object sender, System.EventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert("خطا", ".عدم اتصال به اینترنت", "تایید");
                return;
            }
            // The about page is given these values through static fields, so they are set before
            // it is created. The company name is the value OnAppearing stored.
            AbuotApp.versionCode = 4;
            AbuotApp.versionName = "1.9.22";
            AbuotApp.companyName = AccountService.CompanyTitle;
            // Unlike the report entries, the about page is pushed modally rather than placed in
            // Detail.
            await Navigation.PushModalAsync(new AbuotApp());
        }

        private async void OwnerList_OnClicked(object sender, System.EventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert("خطا", ".عدم اتصال به اینترنت", "تایید");
                return;
            }
            // The owner list entry is visible only when OnAppearing found an admin user. The list
            // replaces Detail and the menu closes.
            ownerListMenu.Opacity = 0.5;

            ownerListMenu.Opacity = 1;
            Detail = new NavigationPage(new OwnerList());
            IsPresented = false;
        }

        private async void AdminPanel_OnClicked(object sender, System.EventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert("خطا", ".عدم اتصال به اینترنت", "تایید");
                return;
            }
            // The admin panel is an admin-only entry. Like the owner list, it replaces Detail with
            // a new page and closes the menu.
            adminPanelMenu.Opacity = 0.5;

            adminPanelMenu.Opacity = 1;
            Detail = new NavigationPage(new AdminPanel());
            IsPresented = false;
        }

        private async void UserList_OnClicked(object sender, System.EventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert("خطا", ".عدم اتصال به اینترنت", "تایید");
                return;
            }
            // The user list is also made visible only for admins, and it opens in Detail like the
            // other admin pages.
            ownerListMenu.Opacity = 0.5;

            ownerListMenu.Opacity = 1;
            Detail = new NavigationPage(new UserList());
            IsPresented = false;

        }

        private void GetData_OnClicked(object sender, System.EventArgs e)
        {
            // Puts GetDataFromRemote in a new NavigationPage as the detail pane.
            Detail = new NavigationPage(new GetDataFromRemote());
        }

        /// <summary>
        /// Mirrors GetUserAccess, but stores the results in the static menu flags for the home page
        /// instead of changing menu items. A flag is only ever set to true here, so a failed check
        /// leaves its earlier value in place.
        /// </summary>
        public async Task GetUserAccessForHome()
        {
            if (await AccountService.CheckUserAccess((int) UserAccess.GoodsRemainRep))
            {
                menu1 = true;
            }
            if (await AccountService.CheckUserAccess((int) UserAccess.ReceiptKardex))
            {
                menu2 = true;
            }
            if (await AccountService.CheckUserAccess((int) UserAccess.DispatchKardex))
            {
                menu3 = true;
            }
            if (await AccountService.CheckUserAccess((int) UserAccess.ReceiptAbstract))
            {
                menu4 = true;
            }
            if (await AccountService.CheckUserAccess((int) UserAccess.DispatchAbstract))
            {
                menu5 = true;
            }
            if (await AccountService.CheckUserAccess((int) UserAccess.DispatchByDate))
            {
                menu6 = true;
            }
            if (await AccountService.CheckUserAccess((int) UserAccess.ReceiptByDate))
            {
                menu7 = true;
            }
            if (await AccountService.CheckUserAccess((int) UserAccess.OwnerPartyOrder))
            {
                menu8 = true;
            }
        }
    }
}
