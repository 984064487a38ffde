using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using RentaRa.ViewModel.Basket;
using RentaRa.ViewModel.RestaurantSalesViewModel.Helpers;
using RentaRa.Views;

namespace RentaRa.ViewModel
{
    /// <summary>
    /// The split of the total by persons: the sale (DefaultBasket) and the share paid now (SplitBasket), with the
    /// customer, voucher, gift card and tips of that share. "Clean" (sent when the screen opens) starts it from the sale's basket.
    /// The total is divided into the number of persons given; Pay opens the sales screen's payment with the first part, and after
    /// each payment the sales screen offers the next part of what is left (NextPart) until the sale is paid.
    /// </summary>
    public class SplitTotalViewModel : ViewModelBase
    {
        private string _customerName;
        private string _isAddCustomerVisible = "Visible";
        private string _isRemoveCustomerVisible = "Collapsed";
        private int _persons = 2;
        private List<decimal> _parts = new List<decimal>();

        public SplitTotalViewModel()
        {
            CloseCommand = new RelayCommand<object>(e => PTWindowStack.GoBackView());
            BtnDivideCommand = new RelayCommand<object>(e => Parts = BasketHelper.DivideTotal(DefaultBasket.Total, Math.Max(Persons, 1)));
            PayCommand = new RelayCommand<object>(e => PayByPersons());
            Messenger.Default.Register<string>(nameof(SplitTotalViewModel), nameof(SplitTotalViewModel), CleanUpExecute);
        }

        public ICommand CloseCommand { get; }

        /// <summary>
        /// Divides the total into the number of persons.
        /// </summary>
        public ICommand BtnDivideCommand { get; }

        /// <summary>
        /// Pays the sale part by part on the sales screen.
        /// </summary>
        public ICommand PayCommand { get; }

        public int Persons
        {
            get => _persons;
            set => Set(ref _persons, value);
        }

        public List<decimal> Parts
        {
            get => _parts;
            set => Set(ref _parts, value);
        }

        /// <summary>
        /// The persons who have not paid their part yet; none when the sale is not paid by persons.
        /// </summary>
        public int PersonsLeft { get; set; }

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

        /// <summary>
        /// What the sales screen offers to pay next: the part of what is left for the next person, or all that is left.
        /// </summary>
        public decimal NextPart(decimal leftToPay)
        {
            return PersonsLeft > 0 ? BasketHelper.DivideTotal(leftToPay, PersonsLeft--)[0] : leftToPay;
        }

        private void PayByPersons()
        {
            if (Persons < 2)
            {
                return;
            }

            var sales = new ViewModelLocator().RestaurantSalesViewModel;
            PTWindowStack.GoBackView();
            sales.PaymentCommand.Execute(null);
            PersonsLeft = Persons;
            sales.TxtAmount = NextPart(sales.SelectedBasketsViewModel.SelectedBasket.Total);
        }

        private void CleanUpExecute(string message)
        {
            PersonsLeft = 0;
            Parts = new List<decimal>();
            var saleBasket = new ViewModelLocator().SelectedBasketsViewModel.SelectedBasket;
            DefaultBasket = new BasketViewModel();
            DefaultBasket.TakeLinesOf(saleBasket);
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
