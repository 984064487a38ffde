/*
 * Holds the view models for the dialogs of the restaurant sales screen: orders on hold, a
 * product's department stock, gift card and credit note payment, adding or editing a customer,
 * customer search, and switching the seller. Most of them reset their fields when a string message
 * arrives on MvvmLight's Messenger under their own token, so the opener sends that message before
 * showing the dialog. They reach the sales screen, the baskets and one another through a new
 * ViewModelLocator, and write their results into those view models. The customer dialogs call each
 * other: the search opens the add dialog modally, reads its IsCancelClick afterwards, and both end
 * in SearchCustomersViewModel.PutOnSale.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using RentaRa.Common;
using RentaRa.Model;
using RentaRa.Model.VM;
using RentaRa.ViewModel.ViewModel;
using RentaRa.Views;

namespace RentaRa.ViewModel
{
    /// <summary>
    /// The hold orders screen, opened over the sales screen (m_rsView), to which its close goes back. It lists the orders on hold
    /// (read again each time the screen opens) and takes the one chosen back into the sale.
    /// </summary>
    public class HoldOrdersViewModel : ViewModelBase
    {
        private readonly HoldOrdersModel _holdOrdersModel = new HoldOrdersModel();
        private List<HoldOrderVM> _listHoldOrders = new List<HoldOrderVM>();
        private HoldOrderVM _selectedHoldOrder;

        public HoldOrdersViewModel()
        {
            // Close goes back through PTWindowStack instead of closing a Window, unlike the other
            // dialogs in this file.
            CloseCommand = new RelayCommand<object>(e => PTWindowStack.GoBackView());
            FetchHoldOrderCommand = new RelayCommand<object>(e => FetchHoldOrderCommandExecute());
            // Only the token matters here: any string sent with it reloads the list from the
            // model, and the message text is not used.
            Messenger.Default.Register<string>(this, nameof(HoldOrdersViewModel), e => ListHoldOrders = _holdOrdersModel.GetHoldOrders());
        }

        public ICommand CloseCommand { get; }

        public ICommand FetchHoldOrderCommand { get; }

        public RestaurantSalesView m_rsView { get; set; }

        public List<HoldOrderVM> ListHoldOrders
        {
            get => _listHoldOrders;
            set => Set(ref _listHoldOrders, value);
        }

        public HoldOrderVM SelectedHoldOrder
        {
            get => _selectedHoldOrder;
            set => Set(ref _selectedHoldOrder, value);
        }

        /// <summary>
        /// With nothing selected it returns and the screen stays open.
        /// </summary>
        private void FetchHoldOrderCommandExecute()
        {
            try
            {
                if (SelectedHoldOrder == null)
                {
                    return;
                }

                var salesViewModel = new ViewModelLocator().RestaurantSalesViewModel;
                // The uuid is set on the sales view model before the view goes back and is
                // refreshed, so the refresh runs with it already in place.
                salesViewModel.StringHoldOrderUuid = SelectedHoldOrder.HoldOrderUuid.ToString();
                PTWindowStack.GoBackView();
                salesViewModel.ClearAndRefreshRestaurantView(true, true);
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so a failure before GoBackView leaves this
                // screen open.
                AppLog.Error("HoldOrdersViewModel", "FetchHoldOrderCommandExecute", ex.ToString(), "");
            }
        }
    }

    /// <summary>
    /// The stock of one product in the departments; the sales screen sets the product, whose stock is then read from the database.
    /// </summary>
    public class DepartmentStockViewModel : ViewModelBase
    {
        private string _productName;
        private int _productId;
        private decimal _stock;

        public DepartmentStockViewModel()
        {
            CloseCommand = new RelayCommand<Window>(w => w?.Close());
        }

        public ICommand CloseCommand { get; }

        /// <summary>
        /// Only Stock raises a change notification here; ProductId itself does not.
        /// </summary>
        public int ProductId
        {
            get => _productId;
            set
            {
                _productId = value;
                // Setting the id reads the product details at once, and a product that is not
                // found shows a stock of 0.
                Stock = new SalesOrderModel().GetProductDetails(value)?.Stock ?? 0;
            }
        }

        public string ProductName
        {
            get => _productName;
            set => Set(ref _productName, value);
        }

        public decimal Stock
        {
            get => _stock;
            set => Set(ref _stock, value);
        }
    }

    /// <summary>
    /// Payment with a gift card (UseGiftCardsViewModel) or a credit note (UseCreditNotesViewModel): the amount to pay,
    /// the screen it is opened from and the card numbers already used in this sale. The number typed is looked up; a card
    /// that can pay hands its values to the screen named by PaymentPageTitle ("MainSalesScreen"); "GiftCardValueCheck" only shows its rest.
    /// </summary>
    public class UseGiftCardsViewModel : ViewModelBase
    {
        private readonly SalesOrderModel _salesOrderModel = new SalesOrderModel();
        private decimal _orderPayAmount;
        private string _cardNumber;
        private string _messageText;
        private GiftCardsVM _card;
        private bool _isGiveCash;

        public UseGiftCardsViewModel()
        {
            CloseCommand = new RelayCommand<Window>(w => w?.Close());
            OkCommand = new RelayCommand<Window>(OkCommandExecute);
            // The token is the runtime type name, so a UseCreditNotesViewModel listens under
            // "UseCreditNotesViewModel" and the base class under "UseGiftCardsViewModel", and each
            // dialog is reset on its own.
            Messenger.Default.Register<string>(this, GetType().Name, e => CleanUpExecute());
        }

        public ICommand CloseCommand { get; }

        public ICommand OkCommand { get; }

        public decimal OrderPayAmount
        {
            get => _orderPayAmount;
            set => Set(ref _orderPayAmount, value);
        }

        public string PaymentPageTitle { get; set; }

        public List<string> ListTempNumbers { get; set; } = new List<string>();

        public string CardNumber
        {
            get => _cardNumber;
            set => Set(ref _cardNumber, value);
        }

        public string MessageText
        {
            get => _messageText;
            set => Set(ref _messageText, value);
        }

        /// <summary>
        /// The card found: GiftCardPaidAmount what it pays of OrderPayAmount, RestAmount what it keeps.
        /// </summary>
        public GiftCardsVM Card
        {
            get => _card;
            set => Set(ref _card, value);
        }

        /// <summary>
        /// The rest of the card is given to the customer as cash.
        /// </summary>
        public bool IsGiveCash
        {
            get => _isGiveCash;
            set => Set(ref _isGiveCash, value);
        }

        /// <summary>
        /// Chooses both the kind of card looked up and which set of fields on the sales view model
        /// is filled.
        /// </summary>
        protected virtual bool IsCreditNote => false;

        /// <summary>
        /// Called when the dialog is reset before it is shown.
        /// </summary>
        private void CleanUpExecute()
        {
            CardNumber = string.Empty;
            MessageText = string.Empty;
            Card = null;
            IsGiveCash = false;
            // In payment mode the reset clears both the gift card and the credit note number and
            // paid amount on the sales screen, whichever of the two dialogs is reset; their
            // original amount, rest and expiry date are left as they were.
            if (PaymentPageTitle == "MainSalesScreen")
            {
                var salesViewModel = new ViewModelLocator().RestaurantSalesViewModel;
                salesViewModel.UsedGiftCardNumber = string.Empty;
                salesViewModel.GiftCardPaidAmount = 0;
                salesViewModel.UsedCreditNoteNumber = string.Empty;
                salesViewModel.CreditNotePaidAmount = 0;
            }
        }

        private void OkCommandExecute(Window window)
        {
            try
            {
                // Outside payment mode the lookup gets an amount of 0 and no list of numbers
                // already used, so the card is only checked and shown.
                bool isPayment = PaymentPageTitle == "MainSalesScreen";
                Card = _salesOrderModel.GetCardForPayment(CardNumber, IsCreditNote, isPayment ? OrderPayAmount : 0, isPayment ? ListTempNumbers : null, out string refusal);
                // The model's refusal text is shown as given, whether or not a card came back.
                MessageText = refusal;
                // If no card is found, or this is only a value check, the dialog stays open with
                // the card and the message showing.
                if (Card == null || !isPayment)
                {
                    return;
                }

                var salesViewModel = new ViewModelLocator().RestaurantSalesViewModel;
                // Cash is given only when it was asked for and the card has something left: a card
                // with a RestAmount of 0 never gives cash, even with the box ticked.
                salesViewModel.IsGiveCash = IsGiveCash && Card.RestAmount > 0;
                if (IsCreditNote)
                {
                    salesViewModel.UsedCreditNoteNumber = Card.GiftCardNumber;
                    salesViewModel.CreditNotePaidAmount = Card.GiftCardPaidAmount;
                    salesViewModel.CreditNoteOriginalAmount = Card.OriginalAmount;
                    salesViewModel.CreditNoteRestAmount = Card.RestAmount;
                    // A card without an expiry date is passed on as DateTime.MinValue.
                    salesViewModel.CreditNoteExpiryDate = Card.ExpiryDate ?? DateTime.MinValue;
                    // A new credit note for the rest is made only if the rest is not paid out. A
                    // rest of 200 with cash gives false, a rest of 200 without cash gives true,
                    // and a rest of 0 gives false.
                    salesViewModel.IsNewCreditNote = Card.RestAmount > 0 && !salesViewModel.IsGiveCash;
                }
                else
                {
                    salesViewModel.UsedGiftCardNumber = Card.GiftCardNumber;
                    salesViewModel.GiftCardPaidAmount = Card.GiftCardPaidAmount;
                    salesViewModel.GiftCardOriginalAmount = Card.OriginalAmount;
                    salesViewModel.GiftCardRestAmount = Card.RestAmount;
                    salesViewModel.GiftCardExpiryDate = Card.ExpiryDate ?? DateTime.MinValue;
                    salesViewModel.GiftCardComment = Card.Comment;
                    // Paying with a gift card never issues a new gift card here.
                    salesViewModel.IsNewGiftCard = false;
                }

                // The window closes only after a payment has been handed over.
                window?.Close();
            }
            catch (Exception ex)
            {
                AppLog.Error("UseGiftCardsViewModel", "OkCommandExecute", ex.ToString(), "");
            }
        }
    }

    public class UseCreditNotesViewModel : UseGiftCardsViewModel
    {
        protected override bool IsCreditNote => true;
    }

    /// <summary>
    /// Adds or edits a customer (CustomerUuid; empty for a new one), also for an invoice payment, which needs the e-mail and address;
    /// the customer saved goes on the sale. IsCancelClick tells the caller it was cancelled in this opening.
    /// </summary>
    public class AddCustomersViewModel : ViewModelBase
    {
        private readonly LanguageDataViewModel _langDataVM = new LanguageDataViewModel();
        private CustomersVM _customer = new CustomersVM();
        private string _messageText;
        private Guid _customerUuid;

        public AddCustomersViewModel()
        {
            // Cancel marks the opening as cancelled, so OpenAddCustomers in the search leaves the
            // search window open.
            CancelCommand = new RelayCommand<Window>(w =>
            {
                IsCancelClick = true;
                w?.Close();
            });
            SaveCommand = new RelayCommand<Window>(SaveCommandExecute);
            // The recipient is the type name string, not this instance; any message under the
            // token reloads the customer.
            Messenger.Default.Register<string>(nameof(AddCustomersViewModel), nameof(AddCustomersViewModel), e => CleanUpExecute());
        }

        public ICommand CancelCommand { get; }

        public ICommand SaveCommand { get; }

        /// <summary>
        /// The customer to edit, set by the caller before each opening (which starts as not cancelled).
        /// </summary>
        public Guid CustomerUuid
        {
            get => _customerUuid;
            // Setting the id also clears IsCancelClick. SaveCommandExecute sets it again after a
            // save, so a saved customer always leaves IsCancelClick false.
            set
            {
                _customerUuid = value;
                IsCancelClick = false;
            }
        }

        public bool IsInvoicePayment { get; set; }

        public bool IsCancelClick { get; set; }

        public CustomersVM Customer
        {
            get => _customer;
            set => Set(ref _customer, value);
        }

        public string MessageText
        {
            get => _messageText;
            set => Set(ref _messageText, value);
        }

        private void CleanUpExecute()
        {
            IsCancelClick = false;
            MessageText = string.Empty;
            // An empty id, or a customer that cannot be found, gives an empty CustomersVM to fill
            // in.
            Customer = (CustomerUuid != Guid.Empty ? new TilesModel().GetCustomerDetails(CustomerUuid) : null) ?? new CustomersVM();
        }

        private void SaveCommandExecute(Window window)
        {
            // The checks run in order and stop at the first one that fails. Its message is shown
            // and the dialog stays open. An invoice payment needs an e-mail, an address and a
            // location as well as the name.
            try
            {
                if (string.IsNullOrWhiteSpace(Customer.CustomerName))
                {
                    MessageText = _langDataVM.GetLangDictValue("msgEnterCustomerName", "Please enter the customer's name.");
                    return;
                }

                if (IsInvoicePayment && string.IsNullOrWhiteSpace(Customer.Email))
                {
                    MessageText = _langDataVM.GetLangDictValue("CustomerEmailRequiredForInvoice", "Customer email is required for invoice payment.");
                    return;
                }

                if (IsInvoicePayment && (string.IsNullOrWhiteSpace(Customer.Address) || string.IsNullOrWhiteSpace(Customer.Location)))
                {
                    MessageText = _langDataVM.GetLangDictValue("CustomerAddressRequiredForInvoice", "Customer address required for invoice payment. please enter it.");
                    return;
                }

                Guid customerUuid = new AddCustomerModel().SaveCustomer(Customer);
                // The model returns Guid.Empty when the save failed.
                if (customerUuid == Guid.Empty)
                {
                    MessageText = _langDataVM.GetLangDictValue("msgSomethingWentWrong", "Something went wrong.");
                    return;
                }

                // The saved uuid goes on the customer and on this dialog, so a later edit reopens
                // the same record.
                Customer.CustomerUuid = customerUuid;
                CustomerUuid = customerUuid;
                SearchCustomersViewModel.PutOnSale(Customer);
                window?.Close();
            }
            catch (Exception ex)
            {
                AppLog.Error("AddCustomersViewModel", "SaveCommandExecute", ex.ToString(), "");
            }
        }
    }

    /// <summary>
    /// The customer search by name or phone; the customer chosen goes on the sale. IsEditCustAllow ("Visible"/"Collapsed") shows
    /// or hides its edit button. It keeps the sale's customer (SearchCustomersViewModel_SetCustomer) and hands its e-mail and phone
    /// to the receipt (SearchCustomersViewModel_GetCustomer).
    /// </summary>
    public class SearchCustomersViewModel : ViewModelBase
    {
        private readonly SearchCustomersModel _searchCustomersModel = new SearchCustomersModel();
        /// <summary>
        /// Visibility names as strings, which the view binds to. IsAddCustAllow is read again from
        /// the model on each reset, but IsEditCustAllow is never reset here.
        /// </summary>
        private string _isEditCustAllow = "Visible";
        private string _isAddCustAllow = "Visible";
        private string _searchText;
        private List<CustomersVM> _listCustomers = new List<CustomersVM>();
        private CustomersVM _selectedCustomer;

        public SearchCustomersViewModel()
        {
            CloseCommand = new RelayCommand<Window>(w => w?.Close());
            // Replaces the list with the model's result for the text as typed, including empty
            // text.
            SearchCommand = new RelayCommand(() => ListCustomers = _searchCustomersModel.SearchCustomers(SearchText));
            SelectCustomerCommand = new RelayCommand<Window>(SelectCustomerCommandExecute);
            AddCustomerCommand = new RelayCommand<Window>(w => OpenAddCustomers(w, Guid.Empty));
            EditCustomerCommand = new RelayCommand<Window>(w =>
            {
                if (SelectedCustomer != null)
                {
                    OpenAddCustomers(w, SelectedCustomer.CustomerUuid);
                }
            });
            Messenger.Default.Register<string>(this, nameof(SearchCustomersViewModel), e => CleanUpExecute());
            // A null customer becomes an empty CustomersVM, so CurrentCustomer is never null.
            Messenger.Default.Register<CustomersVM>(this, "SearchCustomersViewModel_SetCustomer", c => CurrentCustomer = c ?? new CustomersVM());
            // The sender passes an object for this handler to fill in, because a message gets no
            // return value.
            Messenger.Default.Register<CustomersVM>(this, "SearchCustomersViewModel_GetCustomer", GetCustomerExecute);
        }

        public ICommand CloseCommand { get; }

        public ICommand SearchCommand { get; }

        public ICommand SelectCustomerCommand { get; }

        public ICommand AddCustomerCommand { get; }

        public ICommand EditCustomerCommand { get; }

        public string IsEditCustAllow
        {
            get => _isEditCustAllow;
            set => Set(ref _isEditCustAllow, value);
        }

        public string IsAddCustAllow
        {
            get => _isAddCustAllow;
            set => Set(ref _isAddCustAllow, value);
        }

        public string SearchText
        {
            get => _searchText;
            set => Set(ref _searchText, value);
        }

        public List<CustomersVM> ListCustomers
        {
            get => _listCustomers;
            set => Set(ref _listCustomers, value);
        }

        public CustomersVM SelectedCustomer
        {
            get => _selectedCustomer;
            set => Set(ref _selectedCustomer, value);
        }

        /// <summary>
        /// The customer of the sale, as the sales screen last set it.
        /// </summary>
        public CustomersVM CurrentCustomer { get; private set; } = new CustomersVM();

        /// <summary>
        /// Puts the customer on the sale: the basket shown, the sales screen's customer buttons and this search's current customer.
        /// </summary>
        public static void PutOnSale(CustomersVM customer)
        {
            var locator = new ViewModelLocator();
            // Sets the customer on the current basket, passing null as the third argument.
            locator.SelectedBasketsViewModel.SetCustomerToCurrent(customer.CustomerUuid, customer.CustomerName, null);
            // Shows the remove customer button and hides the add button, since the sale now has a
            // customer.
            locator.RestaurantSalesViewModel.IsRemoveCustomerVisible = Visibility.Visible;
            locator.RestaurantSalesViewModel.IsAddCustomerVisible = Visibility.Collapsed;
            // Keeps this search's cached customer in step, so GetCustomerExecute need not reload
            // it.
            locator.SearchCustomersViewModel.CurrentCustomer = customer;
        }

        private void CleanUpExecute()
        {
            IsAddCustAllow = _searchCustomersModel.isAddCustAllowed();
            SearchText = string.Empty;
            ListCustomers = new List<CustomersVM>();
            SelectedCustomer = null;
        }

        private void SelectCustomerCommandExecute(Window window)
        {
            try
            {
                if (SelectedCustomer == null)
                {
                    return;
                }

                var locator = new ViewModelLocator();
                PutOnSale(SelectedCustomer);
                // Tells the sales screen that the customer was chosen from the search.
                locator.RestaurantSalesViewModel._isCustomerAddedFromSearchCustomer = true;
                // Points the add dialog at the chosen customer, which also clears its
                // IsCancelClick.
                locator.AddCustomersViewModel.CustomerUuid = SelectedCustomer.CustomerUuid;
                window?.Close();
            }
            catch (Exception ex)
            {
                AppLog.Error("SearchCustomersViewModel", "SelectCustomerCommandExecute", ex.ToString(), "");
            }
        }

        private void OpenAddCustomers(Window window, Guid customerUuid)
        {
            try
            {
                var locator = new ViewModelLocator();
                // The id has to be set before ShowDialog, because that setter starts the opening
                // as not cancelled.
                locator.AddCustomersViewModel.CustomerUuid = customerUuid;
                new AddCustomersView().ShowDialog();
                // ShowDialog blocks until the add dialog closes. IsCancelClick is true only after
                // Cancel, so a save, or closing the dialog another way, also closes the search
                // window.
                if (!locator.AddCustomersViewModel.IsCancelClick)
                {
                    window?.Close();
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("SearchCustomersViewModel", "OpenAddCustomers", ex.ToString(), "");
            }
        }

        private void GetCustomerExecute(CustomersVM message)
        {
            if (message == null)
            {
                return;
            }

            // With no basket selected, the sale's customer counts as Guid.Empty.
            Guid saleCustomerUuid = new ViewModelLocator().SelectedBasketsViewModel.SelectedBasket?.CustomerUuid ?? Guid.Empty;
            // The details are reloaded only when the basket's customer differs from the cached
            // one. If A is cached and the basket holds B, B is loaded; if the basket has no
            // customer, the cache becomes an empty CustomersVM.
            if (saleCustomerUuid != CurrentCustomer.CustomerUuid)
            {
                CurrentCustomer = (saleCustomerUuid != Guid.Empty ? new TilesModel().GetCustomerDetails(saleCustomerUuid) : null) ?? new CustomersVM();
            }

            // The message object is filled in place, and an empty customer leaves its fields
            // empty.
            message.CustomerUuid = CurrentCustomer.CustomerUuid;
            message.CustomerName = CurrentCustomer.CustomerName;
            message.Email = CurrentCustomer.Email;
            message.PhoneNumber = CurrentCustomer.PhoneNumber;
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

        /// <summary>
        /// Set by the opener to the screen the switch is opened from.
        /// </summary>
        public string PageTitle
        {
            get => _pageTitle;
            set => Set(ref _pageTitle, value);
        }
    }
}
