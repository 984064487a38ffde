using System;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using RentaRa.ViewModel.Basket;
using RentaRa.Views;

namespace RentaRa.ViewModel
{
    /// <summary>
    /// The split of the total by persons: the sale (DefaultBasket) and the share paid now (SplitBasket), with the
    /// customer, voucher, gift card and tips of that share. "Clean" (sent when the screen opens) starts it from the sale's basket.
    /// </summary>
    public class SplitTotalViewModel : ViewModelBase
    {
        private string _customerName;
        private string _isAddCustomerVisible = "Visible";
        private string _isRemoveCustomerVisible = "Collapsed";

        public SplitTotalViewModel()
        {
            CloseCommand = new RelayCommand<object>(e => PTWindowStack.GoBackView());
            Messenger.Default.Register<string>(nameof(SplitTotalViewModel), nameof(SplitTotalViewModel), CleanUpExecute);
        }

        public ICommand CloseCommand { get; }

        public RestaurantSalesView _restaurantSalesView { get; set; }

        public BasketViewModel DefaultBasket { get; private set; } = new BasketViewModel();

        public BasketViewModel SplitBasket { get; private set; } = new BasketViewModel();

        public decimal TipsAmount { get; set; }

        public int SellerId { get; set; }

        public string SellerName { get; set; }

        public Guid CustomerUuid { get; set; }

        public string CustomerName
        {
            get => _customerName;
            set => Set(ref _customerName, value);
        }

        public string IsAddCustomerVisible
        {
            get => _isAddCustomerVisible;
            set => Set(ref _isAddCustomerVisible, value);
        }

        public string IsRemoveCustomerVisible
        {
            get => _isRemoveCustomerVisible;
            set => Set(ref _isRemoveCustomerVisible, value);
        }

        public decimal CustomerVoucherPaidAmount { get; set; }

        public decimal CustomerVoucherRestAmount { get; set; }

        public string UsedCustomerVoucherCode { get; set; }

        public decimal GiftCardRestAmount { get; set; }

        private void CleanUpExecute(string message)
        {
            var saleBasket = new ViewModelLocator().SelectedBasketsViewModel.SelectedBasket;
            DefaultBasket = new BasketViewModel();
            DefaultBasket.RefreshCurrentBasketTiles(saleBasket.ListTileProduct.ToList(), saleBasket.ListComboProduct.ToList());
            SplitBasket = new BasketViewModel();
            RaisePropertyChanged(nameof(DefaultBasket));
            RaisePropertyChanged(nameof(SplitBasket));

            TipsAmount = 0;
            CustomerVoucherPaidAmount = 0;
            CustomerVoucherRestAmount = 0;
            UsedCustomerVoucherCode = string.Empty;
            GiftCardRestAmount = 0;
            CustomerUuid = saleBasket.CustomerUuid;
            CustomerName = saleBasket.CustomerName;
            IsRemoveCustomerVisible = CustomerUuid == Guid.Empty ? "Collapsed" : "Visible";
            IsAddCustomerVisible = CustomerUuid == Guid.Empty ? "Visible" : "Collapsed";
        }
    }
}
