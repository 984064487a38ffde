using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using RentaRa.BoardManagement;
using RentaRa.Common;
using RentaRa.Model;
using RentaRa.ViewModel.Basket;
using RentaRa.ViewModel.RestaurantSalesViewModel.Helpers;
using RentaRa.Views;

namespace RentaRa.ViewModel
{
    /// <summary>
    /// The split bill screen: the products of the sale (LeftBasket) and the part paid now (RightBasket), with the
    /// customer, voucher, gift card and tips of that part. "Clean" (sent when the screen opens) starts it from the sale's basket.
    /// The right basket is paid on the sales screen, whose basket takes its lines; once that sale is saved, the rest goes back
    /// to the table it came from, or else to the sales screen's basket. When its payment is left, the sale gets back the lines it had before.
    /// </summary>
    public partial class SplitBillViewModel
    {
        private string _customerName;
        private string _isAddCustomerVisible = "Visible";
        private string _isRemoveCustomerVisible = "Collapsed";
        private bool _isPayingPart;
        private bool _isSaleFromTable;
        private BasketViewModel _saleBeforePay;

        public SplitBillViewModel()
        {
            _salesOrderModel = new SalesOrderModel();
            CloseCommand = new RelayCommand<object>(e => PTWindowStack.GoBackView());
            MoveProductsToTableCommand = new RelayCommand<Window>(MoveProductsToTable);
            MoveRightCommand = new RelayCommand<object>(e => MoveSelectedTile(LeftBasket, RightBasket));
            MoveLeftCommand = new RelayCommand<object>(e => MoveSelectedTile(RightBasket, LeftBasket));
            PayCommand = new RelayCommand<object>(e => PayRightBasket());
            Messenger.Default.Register<string>(nameof(SplitBillViewModel), nameof(SplitBillViewModel), CleanUpExecute);
        }

        public ICommand CloseCommand { get; }

        /// <summary>
        /// Moves the products of the right basket to another board: opens the board plan, which then waits for the target board.
        /// </summary>
        public ICommand MoveProductsToTableCommand { get; }

        /// <summary>
        /// Moves a unit of the line selected in the left basket (with its condiments) to the right basket.
        /// </summary>
        public ICommand MoveRightCommand { get; }

        /// <summary>
        /// Moves a unit of the line selected in the right basket back to the left basket.
        /// </summary>
        public ICommand MoveLeftCommand { get; }

        /// <summary>
        /// Pays the right basket on the sales screen.
        /// </summary>
        public ICommand PayCommand { get; }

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

        /// <summary>
        /// A sale saved on the sales screen, before its basket is cleared: the table it came from is told that its order,
        /// or the part of the split, is paid.
        /// </summary>
        public void SaleSaved(BasketViewModel sale)
        {
            try
            {
                var isPart = IsPart(sale);
                new ViewModelLocator().SplitTotalViewModel.PersonsLeft = 0;
                new ViewModelLocator().BoardManagementViewModel.SaleSaved(sale, isPart ? RightBasket : null, LeftBasket);
            }
            catch (Exception ex)
            {
                AppLog.Error("SplitBillViewModel", "SaleSaved", ex.ToString(), "");
            }
        }

        /// <summary>
        /// A sale sent to a multipayment terminal, before the sales screen is cleared: when it is the part of the split, the payment
        /// keeps the split's baskets, so that once the terminal accepts it the table it came from is told of that part only and gets
        /// the rest back. Once the screen is cleared, ReturnRestToSale brings the rest of a sale from no table back at once.
        /// </summary>
        public void SaleSentToTerminal(BasketViewModel sale, SilentPaymentInfo payment)
        {
            if (IsPart(sale))
            {
                payment.SplitPart = RightBasket;
                payment.SplitRest = LeftBasket;
            }
        }

        /// <summary>
        /// The payment of the part was left (Back to tiles): the sale holds again the lines it had before Pay, and no part is paid.
        /// </summary>
        public void PaymentLeft()
        {
            if (!_isPayingPart)
            {
                return;
            }

            _isPayingPart = false;
            var baskets = new ViewModelLocator().SelectedBasketsViewModel;
            baskets.SelectedBasket.TakeLinesOf(_saleBeforePay);
            baskets.RiseBasketChanged();
        }

        /// <summary>
        /// After the sale of the right basket is saved and the sales screen cleared: the rest of a sale that came from no table
        /// comes back into the sales screen's basket; the left basket keeps it and the right basket is empty.
        /// </summary>
        public void ReturnRestToSale()
        {
            if (!_isPayingPart)
            {
                return;
            }

            _isPayingPart = false;
            var baskets = new ViewModelLocator().SelectedBasketsViewModel;
            if (!_isSaleFromTable)
            {
                baskets.SelectedBasket.TakeLinesOf(LeftBasket);
                baskets.RiseBasketChanged();
            }

            RightBasket = new BasketViewModel();
            RaisePropertyChanged(nameof(RightBasket));
        }

        /// <summary>
        /// Whether the sale saved or sent to a terminal is the part of the split (it holds the right basket's lines); notes whether it came from a table.
        /// </summary>
        private bool IsPart(BasketViewModel sale)
        {
            _isPayingPart = _isPayingPart && sale.Total == RightBasket.Total && sale.ListTileProduct.Count == RightBasket.ListTileProduct.Count; // else the part's payment was left
            _isSaleFromTable = sale.CartTableObject != null;
            return _isPayingPart;
        }

        private void MoveSelectedTile(BasketViewModel from, BasketViewModel to)
        {
            try
            {
                var tile = from.SelectedTile;
                if (tile == null)
                {
                    return;
                }

                from.MoveTile(to, tile, 1);
                from.SelectedTile = from.ListTileProduct.Contains(tile) ? tile : null;
                foreach (var line in to.ListTileProduct.Where(t => !t.IsCondiment).ToList())
                {
                    UpdateTileCondimentsValue(line, to.ListTileProduct);
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("SplitBillViewModel", "MoveSelectedTile", ex.ToString(), "");
            }
        }

        private void PayRightBasket()
        {
            if (RightBasket.ListTileProduct.Count == 0)
            {
                return;
            }

            var locator = new ViewModelLocator();
            _isPayingPart = true;
            _saleBeforePay = new BasketViewModel();
            _saleBeforePay.TakeLinesOf(locator.SelectedBasketsViewModel.SelectedBasket);
            locator.SelectedBasketsViewModel.SelectedBasket.TakeLinesOf(RightBasket);
            locator.SelectedBasketsViewModel.RiseBasketChanged();
            PTWindowStack.GoBackView();
            if (boardManagementView != null)
            {
                PTWindowStack.GoBackView();
            }

            locator.RestaurantSalesViewModel.PaymentCommand.Execute(null);
        }

        private void MoveProductsToTable(Window splitBillWindow)
        {
            if (new ViewModelLocator().SelectedBasketsViewModel.SelectedBasket.CartTableObject == null)
            {
                return;
            }

            PTWindowStack.OpenAnotherWindowAndHideOld(new BoardManagementView(), splitBillWindow);
            Messenger.Default.Send(BoardManagementConstants.MoveProductsToTableMessage, "BoardManagementViewModel");
        }

        private void CleanUpExecute(string message)
        {
            var saleBasket = new ViewModelLocator().SelectedBasketsViewModel.SelectedBasket;
            LeftBasket = new BasketViewModel();
            LeftBasket.TakeLinesOf(saleBasket);
            RightBasket = new BasketViewModel();
            RightBasket.ChangeTakeAwayMode(saleBasket.IsActiveTakeAwayMode);
            RightBasket.SetCustomer(saleBasket.CustomerUuid, saleBasket.CustomerName, saleBasket.CustomerVoucherCode);
            RaisePropertyChanged(nameof(LeftBasket));
            RaisePropertyChanged(nameof(RightBasket));

            _isPayingPart = false;
            IsActiveTakeAwayMode = saleBasket.IsActiveTakeAwayMode;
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
