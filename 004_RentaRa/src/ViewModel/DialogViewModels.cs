using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using RentaRa.Common;
using RentaRa.Views;

namespace RentaRa.ViewModel
{
    /// <summary>
    /// The hold orders screen, opened over the sales screen (m_rsView), to which its close goes back.
    /// </summary>
    public class HoldOrdersViewModel : ViewModelBase
    {
        public HoldOrdersViewModel()
        {
            CloseCommand = new RelayCommand<object>(e => PTWindowStack.GoBackView());
        }

        public ICommand CloseCommand { get; }

        public RestaurantSalesView m_rsView { get; set; }
    }

    /// <summary>
    /// The stock of one product in the departments; the sales screen sets the product.
    /// </summary>
    public class DepartmentStockViewModel : ViewModelBase
    {
        private string _productName;

        public DepartmentStockViewModel()
        {
            CloseCommand = new RelayCommand<Window>(w => w?.Close());
        }

        public ICommand CloseCommand { get; }

        public int ProductId { get; set; }

        public string ProductName
        {
            get => _productName;
            set => Set(ref _productName, value);
        }
    }

    /// <summary>
    /// Payment with a gift card (UseGiftCardsViewModel) or a credit note (UseCreditNotesViewModel): the amount to pay,
    /// the screen it is opened from and the card numbers already used in this sale.
    /// </summary>
    public class UseGiftCardsViewModel : ViewModelBase
    {
        private decimal _orderPayAmount;

        public UseGiftCardsViewModel()
        {
            CloseCommand = new RelayCommand<Window>(w => w?.Close());
        }

        public ICommand CloseCommand { get; }

        public decimal OrderPayAmount
        {
            get => _orderPayAmount;
            set => Set(ref _orderPayAmount, value);
        }

        public string PaymentPageTitle { get; set; }

        public List<string> ListTempNumbers { get; set; } = new List<string>();
    }

    public class UseCreditNotesViewModel : UseGiftCardsViewModel
    {
    }

    /// <summary>
    /// Adds or edits a customer (CustomerUuid; empty for a new one), also for an invoice payment; IsCancelClick tells the caller it was cancelled.
    /// </summary>
    public class AddCustomersViewModel : ViewModelBase
    {
        public AddCustomersViewModel()
        {
            CancelCommand = new RelayCommand<Window>(w =>
            {
                IsCancelClick = true;
                w?.Close();
            });
            Messenger.Default.Register<string>(nameof(AddCustomersViewModel), nameof(AddCustomersViewModel), e => IsCancelClick = false);
        }

        public ICommand CancelCommand { get; }

        public Guid CustomerUuid { get; set; }

        public bool IsInvoicePayment { get; set; }

        public bool IsCancelClick { get; set; }
    }

    /// <summary>
    /// The customer search; IsEditCustAllow ("Visible"/"Collapsed") shows or hides its edit button.
    /// </summary>
    public class SearchCustomersViewModel : ViewModelBase
    {
        private string _isEditCustAllow = "Visible";

        public SearchCustomersViewModel()
        {
            CloseCommand = new RelayCommand<Window>(w => w?.Close());
        }

        public ICommand CloseCommand { get; }

        public string IsEditCustAllow
        {
            get => _isEditCustAllow;
            set => Set(ref _isEditCustAllow, value);
        }
    }

    /// <summary>
    /// The switch of the seller; PageTitle names the screen it is opened from.
    /// </summary>
    public class SwitchUsersViewModel : ViewModelBase
    {
        private string _pageTitle;

        public SwitchUsersViewModel()
        {
            CloseCommand = new RelayCommand<Window>(w => w?.Close());
        }

        public ICommand CloseCommand { get; }

        public string PageTitle
        {
            get => _pageTitle;
            set => Set(ref _pageTitle, value);
        }
    }
}
