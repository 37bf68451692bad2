/*
 * Drives the filter page for a goods-remaining report. On appearing, it loads goods and owners
 * from their services and restores the previous date, goods and owner from static GoodsModel
 * fields into a date picker and two auto-suggest boxes. Typing in either box narrows its
 * suggestions to names containing the typed text. Submitting maps the typed names back to records
 * by exact name, writes ids and date to GoodsModel, tells GoodsRemainRep to refetch from page 1,
 * and returns. All lists and IsDisabled are static, so every instance of the page shares them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ReportApp.Class;
using ReportApp.Models;
using ReportApp.Services;

namespace ReportApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GoodRemainRepCondition : ContentPage
    {
        private static List<OwnerViewModel> owners;
        private static List<GoodsViewModel> Goods;
        /// <summary>
        /// Bound as the owner box's ItemsSource and rewritten in place by OnAppearing and the text
        /// handler.
        /// </summary>
        private static List<string> ownerSearch;
        private static List<string> goodsSearch;
        /// <summary>
        /// Blocks a second submit while the first is still popping the page; OnAppearing sets it
        /// back to false.
        /// </summary>
        public static bool IsDisabled { get; set; }
        public GoodRemainRepCondition()
        {
            // Each new page replaces the shared lists with empty ones, so nothing from a previous
            // instance carries over before OnAppearing reloads them.
            owners = new List<OwnerViewModel>();
            ownerSearch = new List<string>();
            Goods = new List<GoodsViewModel>();
            goodsSearch = new List<string>();
            InitializeComponent();
        }

        private async void SubmitCondition_onClickedAsync(object sender, EventArgs e)
        {
            if (IsDisabled)
            {
                return;
            }
            IsDisabled = true;
            // Stored as a Persian date string; OnAppearing turns it back with GenGreDate to
            // restore the picker.
            var selectedTillDate = Tools.GenPersianDateString(tillDate.SelectedDate);
            // Matching is by exact name after FixText, so partial text such as a half-typed name
            // finds nothing and leaves selectedGoods null.
            var selectedGoods = Goods.Where(g => g.GoodsName == Tools.FixText(goodspicker.Text)).FirstOrDefault();
            var selectedOwner = owners.Where(o => o.Name == Tools.FixText(ownerpicker.Text)).FirstOrDefault();
            // These ids are stored on GoodsModel, and OnAppearing reads them back from there to
            // preselect the lists.
            GoodsModel.SelectedGoods = Goods.Where(g => g.GoodsName == Tools.FixText(goodspicker.Text)).Select(g => g.GoodsId).FirstOrDefault();
            GoodsModel.SelectedOwner = owners.Where(o => o.Name == Tools.FixText(ownerpicker.Text)).Select(o => o.OwnerId).FirstOrDefault();
            GoodsModel.SelectedTillDate = selectedTillDate;
            GoodsModel.GoodsId = selectedGoods?.GoodsId;
            // Together with page = 1 below, this makes the report load fresh data from its first
            // page.
            GoodsRemainRep.GetData = true;
            // With no owner match, GoodsModel.OwnerId is cleared, so the report covers every
            // owner, as the page then shows.
            if (selectedOwner != null)
            {
                GoodsModel.OwnerId = selectedOwner.OwnerId;
            }
            else
            {
                GoodsModel.OwnerId = null;
            }
            GoodsRemainRep.page = 1;
            await Navigation.PopAsync();
        }
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            IsDisabled = false;
            wait.IsRunning = true;
            grid.IsVisible = false;
            tillDate.SelectedDate = Tools.GenGreDate(GoodsModel.SelectedTillDate);
            GoodsService goodsService = new GoodsService();
            Goods = await goodsService.GetGoods();
            OwnerService ownerService = new OwnerService();
            owners = await ownerService.GetOwners();
            goodsSearch.Clear();
            goodsSearch.AddRange(Goods.Select(x => x.GoodsName).ToList());
            // The full name list is bound first, then replaced below by the entry matching the
            // stored selection.
            goodspicker.ItemsSource = goodsSearch;
            // goodsSearch[0] throws if no goods name matches.
            if (GoodsModel.SelectedGoods == null)
            {
                goodsSearch.Clear();
                // With no stored goods id, the box starts on the first goods entry whose GoodsId
                // is null.
                goodsSearch.AddRange(Goods.Where(x => x.GoodsId == null).Select(x => x.GoodsName).ToList());
                goodspicker.ItemsSource = goodsSearch;
                goodspicker.Text = goodsSearch[0];
            }
            else
            {
                goodsSearch.Clear();
                // For example, a stored SelectedGoods of 5 keeps only names of goods with id 5 and
                // shows the first.
                goodsSearch.AddRange(Goods.Where(x => x.GoodsId == GoodsModel.SelectedGoods.Value).Select(x => x.GoodsName).ToList());
                goodspicker.ItemsSource = goodsSearch;
                goodspicker.Text = goodsSearch[0];
            }
            ownerSearch.Clear();
            ownerSearch.AddRange(owners.Select(x => x.Name).ToList());
            ownerpicker.ItemsSource = ownerSearch;
            // Same pattern as the goods list: an empty result makes ownerSearch[0] throw.
            if (GoodsModel.SelectedOwner == null)
            {
                ownerSearch.Clear();
                ownerSearch.AddRange(owners.Select(o => o.Name));
                // With no stored owner, the box starts on the first owner in the order the service
                // returned.
                ownerpicker.Text = ownerSearch[0];
            }
            else
            {
                ownerSearch.Clear();
                ownerSearch.AddRange(owners.Where(o => o.OwnerId == GoodsModel.SelectedOwner.Value).Select(o => o.Name));
                ownerpicker.Text = ownerSearch[0];
            }
            wait.IsRunning = false;
            grid.IsVisible = true;
        }

        /// <summary>
        /// Empty text restores every owner name. Otherwise, it keeps names containing the FixText
        /// form of the text, using a case-sensitive substring test. ItemsSource is detached while
        /// the shared list is rewritten and then attached again.
        /// </summary>
        private void Ownerpicker_TextChanged(object sender, dotMorten.Xamarin.Forms.AutoSuggestBoxTextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(ownerpicker.Text))
            {
                ownerSearch.Clear();
                ownerpicker.ItemsSource = null;
                ownerSearch.AddRange(owners.Where(o => o.Name.Contains(Tools.FixText(ownerpicker.Text))).Select(o => o.Name).ToList());
                ownerpicker.ItemsSource = ownerSearch;
            }
            else
            {
                ownerSearch.Clear();
                ownerpicker.ItemsSource = null;
                ownerSearch.AddRange(owners.Select(o => o.Name).ToList());
                ownerpicker.ItemsSource = ownerSearch;
            }
        }

        /// <summary>
        /// Mirrors the owner handler for goods names. For example, typing part of a name lists
        /// every goods name containing that part, and clearing the box lists all goods again.
        /// </summary>
        private void Goodspicker_TextChanged(object sender, dotMorten.Xamarin.Forms.AutoSuggestBoxTextChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(goodspicker.Text))
            {
                goodsSearch.Clear();
                goodspicker.ItemsSource = null;
                goodsSearch.AddRange(Goods.Where(o => o.GoodsName.Contains(Tools.FixText(goodspicker.Text))).Select(o => o.GoodsName).ToList());
                goodspicker.ItemsSource = goodsSearch;
            }
            else
            {
                goodsSearch.Clear();
                goodspicker.ItemsSource = null;
                goodsSearch.AddRange(Goods.Select(o => o.GoodsName).ToList());
                goodspicker.ItemsSource = goodsSearch;
            }
        }
    }
}
