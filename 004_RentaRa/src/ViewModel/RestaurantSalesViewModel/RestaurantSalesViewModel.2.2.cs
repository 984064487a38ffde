using System.Collections.Generic;

using RentaRa.Common;
using RentaRa.Model;
using RentaRa.ViewModel.ViewModel;

namespace RentaRa.ViewModel.RestaurantSalesViewModel
{
    public partial class RestaurantSalesViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        public SalesOrderModel _salesOrderModel; // Sales model, used for finishing an order
        protected TilesModel _tilesModel;

        internal CampaignsModel _campaignsModel;

        public int SellerId { get; set; }
        public string StringHoldOrderUuid { get; set; }
        public string ProductName { get; set; }
        public Basket.SelectedBasketsViewModel SelectedBasketsViewModel { get; }

        private readonly List<SilentPaymentInfo> _silentPaymentList;
        private readonly ViewModelLocator locator;
        private LanguageDataViewModel _langDataVM;
    }
}
