using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using RentaRa.BoardManagement;
using RentaRa.Model;
using RentaRa.ViewModel.Basket;
using RentaRa.Views;

namespace RentaRa.ViewModel
{
    /// <summary>
    /// The split bill screen: the products of the sale (LeftBasket) and the part paid now (RightBasket), with the
    /// customer, voucher, gift card and tips of that part. "Clean" (sent when the screen opens) starts it from the sale's basket.
    /// </summary>
    public partial class SplitBillViewModel
    {
        private string _customerName;
        private string _isAddCustomerVisible = "Visible";
        private string _isRemoveCustomerVisible = "Collapsed";

        public SplitBillViewModel()
        {
            _salesOrderModel = new SalesOrderModel();
            CloseCommand = new RelayCommand<object>(e => PTWindowStack.GoBackView());
            MoveProductsToTableCommand = new RelayCommand<Window>(MoveProductsToTable);
            Messenger.Default.Register<string>(nameof(SplitBillViewModel), nameof(SplitBillViewModel), CleanUpExecute);
        }

        public ICommand CloseCommand { get; }

        /// <summary>
        /// Moves the products of the right basket to another board: opens the board plan, which then waits for the target board.
        /// </summary>
        public ICommand MoveProductsToTableCommand { get; }

        public RestaurantSalesView m_rsView { get; set; }

        public BoardManagementView boardManagementView { get; set; }

        public BasketViewModel LeftBasket { get; private set; } = new BasketViewModel();

        public BasketViewModel RightBasket { get; private set; } = new BasketViewModel();

        public decimal TipsAmount { get; set; }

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

        private void MoveProductsToTable(Window splitBillWindow)
        {
            PTWindowStack.OpenAnotherWindowAndHideOld(new BoardManagementView(), splitBillWindow);
            Messenger.Default.Send(BoardManagementConstants.MoveProductsToTableMessage, "BoardManagementViewModel");
        }

        private void CleanUpExecute(string message)
        {
            var saleBasket = new ViewModelLocator().SelectedBasketsViewModel.SelectedBasket;
            LeftBasket = new BasketViewModel();
            LeftBasket.RefreshCurrentBasketTiles(saleBasket.ListTileProduct.ToList(), saleBasket.ListComboProduct.ToList());
            RightBasket = new BasketViewModel();
            RaisePropertyChanged(nameof(LeftBasket));
            RaisePropertyChanged(nameof(RightBasket));

            IsActiveTakeAwayMode = false;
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
