/*
 * Builds the restaurant sales screen's view model: declares its bindable commands and its default
 * UI state, then wires everything up in the constructor. Construction resolves the button icon
 * paths, creates the data models and a scales response timer, and registers two messenger
 * handlers, one for view initialization and one for cleanup. It then binds every command to its
 * execute method and subscribes to display, power and basket-change events. Some commands route to
 * one of two handlers depending on an open dialog or on stored receipt data. The static power
 * handler reacts only to resume and suspend.
 */
using Adyen;
using Adyen.Model;
using Adyen.Service;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using RentaRa.Common;
using RentaRa.Common.Enums;
using RentaRa.Model;
using RentaRa.Model.VM;
using RentaRa.SmartWaves;
using RentaRa.ViewModel.Basket;
using RentaRa.ViewModel.ViewModel;
using RentaRa.Views;
using TelreVo;
using BriraDor;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Printing;
using System.Security.Cryptography;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Button = System.Windows.Controls.Button;
using DataFormats = System.Windows.DataFormats;
using Task = System.Threading.Tasks.Task;
using System.IO.Ports;
using System.Threading;

namespace RentaRa.ViewModel.RestaurantSalesViewModel
{
    public partial class RestaurantSalesViewModel : ViewModelBase
    {
        #region Declerations..

        // Excutable Commands
        public ICommand OkChangePriceCommand { get; }
        public ICommand CloseChangePriceCommand { get; }
        public ICommand PlaceAtTableCommand { get; }
        public ICommand ViewTablesCommand { get; }
        public ICommand PrintTempBillCommand { get; }
        public ICommand DepartmentStockCommand { get; }
        public ICommand InvoicePaymentCommand { get; }
        public ICommand GoToMenuCommand { get; }
        public ICommand PlaceOnHoldCommand { get; }
        public ICommand ViewOnHoldCommand { get; }
        public ICommand QuickPayCommand { get; }
        public ICommand OrderHandlingCommand { get; }
        public ICommand CustomPaymentCommand { get; }
        public ICommand CustomerVoucherPaymentCommand { get; }
        public ICommand PrefillVoucherCommand { get; }
        /// <summary>
        /// Every other command here is get-only, so it can be assigned only in the constructor;
        /// this one has a public setter and can be replaced after construction.
        /// </summary>
        public ICommand SwitchMultipaymantPanelVisibilityCommand { get; set; }
        public ICommand BtnLabelPrintingCommand { get; }
        public ICommand VippsPaymentCommand { get; }
        public ICommand AbortVippsPaymentCommand { get; }
        public ICommand ViewBoardManagementCommand { get; }
        public ICommand SortSearchResultsCommand { get; }

        /// <summary>
        /// Each read constructs a new ViewModelLocator and returns its SelectedBasketsViewModel; it
        /// does not go through the locator field below, so callers get whatever instance the
        /// locator hands out at that moment.
        /// </summary>
        public SelectedBasketsViewModel SelectedBasketsViewModel
        {
            get
            {
                return new ViewModelLocator().SelectedBasketsViewModel;
            }
        }
        public SmartWavesBase SmartWavesClass { get; set; }

        #region Private Declarations

        // Observable Collectionds
        private ObservableCollection<TilesVM> _GetSearchProductsProperty = new ObservableCollection<TilesVM>();

        // String
        private string _FolderNameProperty = string.Empty;
        private string _folderColor = string.Empty;
        private string TotalPaidProperty = string.Empty;
        private string _ToPayProperty = string.Empty;
        /// <summary>
        /// Most visibility state in this block is held as strings naming Visibility values
        /// ("Visible", "Hidden", "Collapsed"), which WPF's enum type converter can turn into
        /// Visibility when bound.
        /// </summary>
        private string _EmptyMessageVisibilityProperty = "hidden";
        private string _ProductPercentageDiscountProperty = string.Empty;
        private string _IsVisibleSearchNavigationButtonProperty = "Collapsed";
        /// <summary>
        /// Starts at "No", one of the two entries the constructor puts into GetReturnValues.
        /// </summary>
        private string _ReturnSwitchValueProperty = "No";
        private string _DebugTextProperty = string.Empty;
        private string _DebugVisibilityProperty = "Collapsed";
        private string _IsVisibleSplitMenuProperty = "Collapsed";
        private string _sellerName = string.Empty;
        private string _IsVisibleFolderBackButtonProperty = "Hidden";
        private string _IsVisibleLabelFolderTitleProperty = "Hidden";
        private string _FolderTitleContentProperty = string.Empty;
        private string _IsVisibleTilesFooterProperty = "Visible";
        /// <summary>
        /// A period is the default decimal separator until something else sets it.
        /// </summary>
        private string _DecimalSeparatorProperty = ".";
        private string _IsVisibleTakeAwayButtonProperty = "Collapsed";
        private string _IsVisibleTakeAwayLabelsProperty = "Collapsed";
        private string _roundOffVisibility = "Collapsed";
        private string _RemarksTextProperty = string.Empty;
        private string _OrderReferenceProperty = string.Empty;
        private string _UsedGiftCardNumberProperty = string.Empty;
        private string _UsedCreditNoteNumberProperty = string.Empty;
        private string _IsVisibleDiscountSectionProperty = "Visible";
        private string _IsVisibleChangeQuantitySectionProperty = "Visible";
        private string _VisibilityToPayButtonProperty = "Collapsed";
        private string _MenuButtonVisibilityProperty = "Visible";
        private string _takeAwayButtonSource = string.Empty;
        private string _returnButtonSource = string.Empty;
        private string _orderHandlingButtonText = string.Empty;
        private string _orderHandlingButtonSource = string.Empty;
        private string _returnButtonText = string.Empty;
        private string _takeAwayButtonText = string.Empty;
        private string _CancelPaymentVisibilityProperty = "Collapsed";
        private string _IsAddCustAllowProperty = "Collapsed";
        private string _IsVisibleChangePriceSectionProperty = "Visible";
        private string _IsVisibleDiscountPercentageProperty = "Visible";
        private string _PlaceTableButtonSourceProperty = string.Empty;
        private string _IsVisibleSOHProperty = "Collapsed";
        private string _IsVisibleViewTablesProperty = "Collapsed";
        private string _GridPaymentVisibilityProperty = "Collapsed";
        private string _GridEditProductVisibilityProperty = "Collapsed";
        private string _GridDiscountVisibilityProperty = "Collapsed";
        private string _GridPercentDiscountVisibilityProperty = "Collapsed";
        private string _GridChangePriceVisibilityProperty = "Collapsed";
        private string _EditProductNameProperty = string.Empty;
        private string _EditProductCodeProperty = string.Empty;
        private string _TxtChangedPriceProperty = string.Empty;
        private string _LblNormalPriceProperty = string.Empty;
        private string _LblNewPriceProperty = string.Empty;
        private string _LblDiscountProperty = string.Empty;
        private string _LblPriceProperty = string.Empty;
        private string _TxtChangedPriceValueProperty = string.Empty;
        private string _CommentsTextProperty = string.Empty;
        private string _TxtQuantityProperty = string.Empty;
        private string _TxtSearchProperty = string.Empty;
        private string _GridSearchResultsVisibilityProperty = "Collapsed";
        private string _LblPreviousFolderIdProperty = string.Empty;
        private string _BtnBackToTilesVisibilityProperty = "Collapsed";
        private string _TxtDiscountProperty = string.Empty;
        private string _TxtDiscountValueProperty = string.Empty;
        private string _TxtPercentageDiscountProperty = string.Empty;
        private string _GroupFileNameBackgroundProperty = string.Empty;
        private string _GroupFileNameBackgroundSelectedProperty = string.Empty;
        private string _FolderFileNameBackgroundProperty = string.Empty;
        private string _LblCostPriceProperty = string.Empty;
        private string _LblBfProperty = string.Empty;
        private string _IsVisibleDepartmentStockButtonProperty = "Visible";
        private string _IsVisibleCostPriceProperty = "Collapsed";
        private string _IsVisiblePOSProgressBarProperty = "Collapsed";
        private string _IsVisibleReturnProgressBarProperty = "Collapsed";
        private string _IsVisibleCampaign = "Collapsed";
        private string _IsVisibleStockDetailsProperty = "Visible";
        private string _StringHoldOrderUuidProperty = string.Empty;
        private string _TotalHoldOrdersProperty = string.Empty;
        private string _ViewOnHoldVisibility = "Collapsed";
        private string _IsVisibleOnHoldProperty = "Collapsed";
        private string _GiftCardCommentProperty = string.Empty;
        private string _VisibilityQuickPayButtonProperty = "Collapsed";
        private string _IsVisiblePaymentMenu = "Collapsed";
        private string _ReceiptTypeTxt = string.Empty;
        private string _IsVisibleWasteButton = "Collapsed";
        private string _SwitchIsByttelappProperty = string.Empty;
        private string _ReturnPaymentDescriptionProperty = string.Empty;
        private string _SwitchClientsButtonVisibilityProperty = "Collapsed";
        private string _IsVisibleOrderHandlingButtonProperty = "Collapsed";
        private string _LblVatPercentProperty = string.Empty;
        private string _LblTAPriceExclVatProperty = string.Empty;
        private string _LblTAPriceInclVatProperty = string.Empty;
        private string _LblTAVatPercentProperty = string.Empty;
        private string _UsedCustomerVoucherCodeProperty = string.Empty;
        public string ReceiptTypeValue = string.Empty;
        public string ReceiptTypeDBTxt = string.Empty;

        // Visibility
        private Visibility _isRemoveCustomerVisibleProperty = Visibility.Collapsed;
        /// <summary>
        /// Unlike the string visibility fields above, these hold the Visibility enum directly, and
        /// all of them start collapsed.
        /// </summary>
        private Visibility _isAddCustomerVisibleProperty = Visibility.Collapsed;
        private Visibility _GridTilesVisibility = Visibility.Collapsed;
        private Visibility _isVisibleByttelappButtonProperty = Visibility.Collapsed;
        private Visibility _IsVisibleCondimentButton = Visibility.Collapsed;
        private Visibility _LikePopupsVisibility = Visibility.Collapsed;

        // DateTime
        private DateTime _GiftCardExpiryDateProperty = Convert.ToDateTime("2000-01-01");
        /// <summary>
        /// Both expiry dates start at 2000-01-01, parsed by Convert.ToDateTime with the current
        /// culture, which accepts the year-month-day form.
        /// </summary>
        private DateTime _CreditNoteExpiryDateProperty = Convert.ToDateTime("2000-01-01");
        /// <summary>
        /// Picked once per instance from the theme name: if PosHandler.PosTheme equals "DarkTheme"
        /// (EnumPosTheme.DarkTheme.ToString()), the text color is #E6E1DC; any other theme string
        /// gives #434343.
        /// </summary>
        public readonly System.Windows.Media.Color SearchBoxTextColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(PosHandler.PosTheme == EnumPosTheme.DarkTheme.ToString() ? "#E6E1DC" : "#434343");
        /// <summary>
        /// Created with the instance, but the SelectedBasketsViewModel property above builds its
        /// own locator on each read rather than using this one.
        /// </summary>
        private readonly ViewModelLocator locator = new ViewModelLocator();

        //Boolean
        private bool _IsEnableTerminalPaymentProperty = true;
        /// <summary>
        /// All payment and input toggles in this group start enabled, so every payment method is
        /// available until code switches one off.
        /// </summary>
        private bool _IsEnableCashPaymentProperty = true;
        private bool _IsEnableGiftCardPaymentProperty = true;
        private bool _IsEnableCreditNotePaymentProperty = true;
        private bool _IsEnableTxtAmountProperty = true;
        private bool _IsEnableInvoicePaymentProperty = true;
        private bool _isEnabledVippsPayments = true;
        /// <summary>
        /// Starts true, so the cart counts as changed from the outset.
        /// </summary>
        private bool _CartProductChangedProperty = true;
        private bool _IsEnableCustomerBoxProperty = true;
        private bool _IsEnableKRDiscountButtonProperty = true;
        private bool _IsEnableCustomerVoucherPaymentProperty = true;
        private bool _IsEnableCondimentButton = true;

        // Lists
        private List<string> _listTempNumbersProperty = new List<string>();
        /// <summary>
        /// Each list starts empty rather than null, so code can add to it or enumerate it without a
        /// null check.
        /// </summary>
        private List<PaymentVM> _listPayment = new List<PaymentVM>();
        private List<TilesVM> _listSearchProducts = new List<TilesVM>();
        private List<GiftCardsVM> _listGiftCards = new List<GiftCardsVM>();
        private List<string> _listTempNumbers = new List<string>();
        private List<CreditNotesVM> _listCreditNotes = new List<CreditNotesVM>();
        private List<TilesVM> _listGroups = new List<TilesVM>();
        private List<TilesVM> _listFoldersMain = new List<TilesVM>();
        private List<TilesVM> _listProductTilesMain = new List<TilesVM>();
        private List<TilesVM> _listProductTileProductsMain = new List<TilesVM>();
        private List<TilesVM> _productsToAddFromTile = new List<TilesVM>();
        /// <summary>
        /// Internal rather than private, so other code in the same assembly can read and change it.
        /// </summary>
        internal List<TilesVM> _listBongChangeProduct = new List<TilesVM>();
        private List<Categories> _CategoriesListProperty = new List<Categories>();
        private List<string> _bankAxept = new List<string>();
        private List<Button> CustomPaymentButtonList = new List<Button>();
        /// <summary>
        /// Readonly fixes only the list reference; its items can still be added and removed.
        /// </summary>
        private readonly List<SilentPaymentInfo> _silentPaymentList = new List<SilentPaymentInfo>();

        public double GroupDefaultFontSize = 12.5;

        private LanguageDataViewModel _langDataVM = new LanguageDataViewModel();

        private LoginModel _loginModel = new LoginModel();

        private SwitchUsersModel _searchUsersModel = new SwitchUsersModel();

        /// <summary>
        /// Last-in-first-out storage, so a Pop returns the most recently pushed folder id first.
        /// </summary>
        private Stack<int> _stackFolderId = new Stack<int>();

        private TilesVM _staticTilesVM = new TilesVM();

        private OrderVM _orderVM = new OrderVM();

        private TelreVoClass _syncClass = new TelreVoClass();

        private TerminalData _terminalData = new TerminalData();

        private ConnectedProductModel connectedProductModel = new ConnectedProductModel();

        private WasteModel wasteModel = new WasteModel();

        /// <summary>
        /// Both first-edit flags start true, meaning no edit has yet happened in the related entry
        /// fields.
        /// </summary>
        private bool _isFirstEdit = true;

        private bool _isPercentDiscountFirstEdit = true;

        private string _strDiscount = string.Empty;

        private string _strEditProductPrice = string.Empty;

        /// <summary>
        /// Created with the SerialPort defaults and not opened here; opening and configuring the
        /// port happens elsewhere.
        /// </summary>
        private SerialPort serialPort1 = new SerialPort();

        /// <summary>
        /// Constructed unsignaled, so a Wait on it blocks until some code calls Set.
        /// </summary>
        private ManualResetEventSlim _onSerialPortDataReceivedManualResetEvent = new ManualResetEventSlim(false);

        /// <summary>
        /// Search results use sort-by-price until another mode is selected.
        /// </summary>
        private EnumSearchModes _lastSelectedSearchMode = EnumSearchModes.ByPrice;

        private object terminalLockObject = new object();

        #endregion Private Declarations

        #endregion Declerations..

        /// <summary>
        /// Construction order matters: icon paths first, then models and the timer, then messenger
        /// and command bindings, then system and basket event subscriptions. Any exception is
        /// logged by the outer catch, which skips every step after the one that failed.
        /// </summary>
        public RestaurantSalesViewModel()
        {
            try
            {
                // Icon path failures are caught on their own, so a bad images folder leaves only
                // these icon fields unset and construction carries on with the models and
                // commands.
                try
                {
                    _returnButtonGreen = Path.Combine(ApplicationVariables.AppPathImagesIcons, "return_button_blue.png");
                    _returnButtonRed = Path.Combine(ApplicationVariables.AppPathImagesIcons, "return_button_gray.png");
                    _takeAwayButtonGreen = Path.Combine(ApplicationVariables.AppPathImagesIcons, "take_away_button_blue.png");
                    _takeAwayButtonRed = Path.Combine(ApplicationVariables.AppPathImagesIcons, "take_away_button_gray.png");
                    _placeTableButtonGray = Path.Combine(ApplicationVariables.AppPathImagesIcons, "table_without_number.png");
                    _placeTableButtonBlue = Path.Combine(ApplicationVariables.AppPathImagesIcons, "table_number.png");
                    _orderHandlingButtonBlue = Path.Combine(ApplicationVariables.AppPathImagesIcons, "order_handling_button_blue.png");
                    _orderHandlingButtonGray = Path.Combine(ApplicationVariables.AppPathImagesIcons, "order_handling_button_gray.png");
                }
                catch (Exception ex)
                {
                    // Logs the folder value together with the error message, which shows which
                    // path made Path.Combine fail.
                    AppLog.Error("RestaurantSalesViewModel", " RestaurantSalesViewModel (1)", "ApplicationVariables.AppPathImagesIcons: " + ApplicationVariables.AppPathImagesIcons + ", " + ex.Message, "");
                }

                // Fresh model instances per view model, so each instance works on its own order,
                // customer, campaign, hold-order, settings, price-rule and group-discount state.
                _salesOrderModel = new SalesOrderModel();
                _searchCustomersModel = new SearchCustomersModel();
                _campaignsModel = new CampaignsModel();
                _holdOrdersModel = new HoldOrdersModel();
                _settingsModel = new SettingsModel();
                _priceRulesModel = new PriceRulesModel();
                _customerGroupDiscountModel = new CustomerGroupDiscountModel();
                // Interval of 500 ms; a System.Timers.Timer is not started by construction, and
                // once enabled it repeats by default and raises Elapsed on a thread-pool thread,
                // not the UI thread.
                _scalesResponseTimer = new System.Timers.Timer(500);
                // When the timer elapses, ResponseFromScalesNotFound runs; any UI work it does
                // must be marshalled to the dispatcher.
                _scalesResponseTimer.Elapsed += ResponseFromScalesNotFound;

                // The recipient and the token are both the literal "RestaurantSalesViewModel"; a
                // sender must use that same token for a RestaurantSalesView message to reach
                // InitializeComponentExecute.
                Messenger.Default.Register<RestaurantSalesView>("RestaurantSalesViewModel", "RestaurantSalesViewModel", new Action<RestaurantSalesView>(InitializeComponentExecute));
                // String messages sent under the same token go to CleanUpExecute, so the view can
                // set up and tear down this view model through the one channel.
                Messenger.Default.Register<string>("RestaurantSalesViewModel", "RestaurantSalesViewModel", new Action<string>(CleanUpExecute));
                // From here on, each command wraps an execute method; the parameterless lambda
                // forms just call their method.
                OrderDiscountCommand = new RelayCommand<TilesVM>(OrderDiscountCommandExecute);
                SplitBillCommand = new RelayCommand(SplitBillCommandExecute);
                ReturnProductCommand = new RelayCommand(ReturnProductCommandExecute);
                BtnBackCommand = new RelayCommand(BtnBackCommandExecute);
                BtnHomeCommand = new RelayCommand(BtnHomeCommandExecute);
                CustomerCommand = new RelayCommand(CustomerCommandExecute);
                CancelCommand = new RelayCommand(() => CancelCommandExecute());
                PaymentCommand = new RelayCommand(() => PaymentCommandExecute());
                MinusFiveProductQuantityCommand = new RelayCommand(MinusFiveProductQuantityCommandExecute);
                PlusFiveProductQuantityCommand = new RelayCommand(PlusFiveProductQuantityCommandExecute);
                MinusProductQuantityCommand = new RelayCommand(MinusProductQuantityCommandExecute);
                PlusProductQuantityCommand = new RelayCommand(PlusProductQuantityCommandExecute);
                NumberPadCommand = new RelayCommand<string>(NumberPadCommandExecute);
                PercentNumberPadCommand = new RelayCommand<string>(PercentNumberPadCommandExecute);
                DiscountPercentageCommand = new RelayCommand<string>(DiscountPercentageCommandExecute);
                ClearCommand = new RelayCommand<string>(ClearCommandExecute);
                PercentClearCommand = new RelayCommand<string>(PercentClearCommandExecute);
                KrButtonCommand = new RelayCommand<string>(KrButtonCommandExecute);
                DeleteEditProductCommand = new RelayCommand(DeleteEditProductCommandExecute);
                CloseEditProductCommand = new RelayCommand(CloseEditProductCommandExecute);
                // The product edit dialog serves two cases, decided by whether the tile being
                // edited (_staticTilesVM) is among the products queued from a tile.
                OkEditProductCommand = new RelayCommand(() =>
                {
                    // For example, with one queued product equal to _staticTilesVM, the
                    // tile-adding path runs; with an empty queue or a different tile, the normal
                    // edit commit runs.
                    if (_productsToAddFromTile.Count > 0 && _productsToAddFromTile.Contains(_staticTilesVM))
                    {
                        OkEditProductForAddingTile();
                    }
                    else
                    {
                        OkEditProductCommandExecute();
                    }

                    // Runs after either branch, so the selected basket shows the edited product
                    // whatever path committed it.
                    SelectedBasketsViewModel.SelectedBasket.RefreshBasket();
                });
                CloseDiscountCommand = new RelayCommand(CloseDiscountCommandExecute);
                SelectionChangedCommand = new RelayCommand<object>(SelectionChangedCommandExecute);
                SearchSelectionChangedCommand = new RelayCommand<object>(SearchSelectionChangedCommandExecute);
                NumberPadPaymentCommand = new RelayCommand<string>(NumberPadPaymentCommandExecute);
                BackToTilesCommand = new RelayCommand(BackToTilesCommandExecute);
                TerminalPaymentCommand = new RelayCommand(TerminalPaymentCommandExecute);
                CashPaymentCommand = new RelayCommand(CashPaymentCommandExecute);
                GiftCardPaymentCommand = new RelayCommand(GiftCardPaymentCommandExecute);
                CreditNotePaymentCommand = new RelayCommand(CreditNotePaymentCommandExecute);
                ClosePercentDiscountCommand = new RelayCommand(ClosePercentDiscountCommandExecute);
                ConfirmPercentDiscountCommand = new RelayCommand(ConfirmPercentDiscountCommandExecute);
                CloseSearchResultsCommand = new RelayCommand(CloseSearchResultsCommandExecute);
                UpSearchProductCommand = new RelayCommand(UpSearchProductCommandExecute);
                DownSearchProductCommand = new RelayCommand(DownSearchProductCommandExecute);
                TakeAwayCommand = new RelayCommand(TakeAwayCommandExecute);
                SplitBillByProductsCommand = new RelayCommand(() => SplitBillByProductsCommandExecute());
                SplitBillByPersonsCommand = new RelayCommand(SplitBillByPersonsCommandExecute);
                SplitCloseCommand = new RelayCommand(SplitCloseCommandExecute);
                RemoveCustomer = new RelayCommand(RemoveCustomerExecute);
                GiftCardCommand = new RelayCommand(GiftCardCommandExecute);
                GiftCardValueCheckCommand = new RelayCommand(GiftCardValueCheckCommandExecute);
                TerminalManualPaymentCommand = new RelayCommand(TerminalManualPaymentCommandExecute);
                CancelPaymentCommand = new RelayCommand(CancelPaymentCommandExecute);
                OpenDrawerCommand = new RelayCommand(OpenDrawerCommandExecute);
                AddCustomer = new RelayCommand(AddCustomerCommandExecute);
                CalculatorCommand = new RelayCommand(CalculatorCommandExecute);
                CategorySelectionChangedCommand = new RelayCommand<object>(CategorySelectionChangedCommandExecute);
                ChangePriceNumberPadCommand = new RelayCommand<string>(ChangePriceNumberPadCommandExecute);
                ChangePriceClearCommand = new RelayCommand<string>(ChangePriceClearCommandExecute);
                // The price dialog is shared: while IsEnterPriceOrWeightOpen is true, OK applies
                // the price or weight entry; otherwise it applies a normal price change. The
                // string parameter is ignored.
                OkChangePriceCommand = new RelayCommand<string>((string e) =>
                {
                    if (IsEnterPriceOrWeightOpen)
                    {
                        ChangePriceOrWeight();
                    }
                    else
                    {
                        OkChangePriceCommandExecute();
                    }
                });
                // Closing follows the same flag as OK, so the close action matches whichever mode
                // the dialog is in.
                CloseChangePriceCommand = new RelayCommand<string>((string e) =>
                {
                    if (IsEnterPriceOrWeightOpen)
                    {
                        CloseChangePriceOrWeight();
                    }
                    else
                    {
                        CloseChangePriceCommandExecute();
                    }
                });
                // Typed as RelayCommand<string> so the view can pass a CommandParameter, but the
                // value is discarded; the same holds for the hold, view-hold, quick-pay and
                // order-handling commands below.
                PlaceAtTableCommand = new RelayCommand<string>((string e) =>
                {
                    PlaceAtTableCommandExecute();
                });
                // The button reprints in a fixed order of priority: a stored Verifone receipt
                // comes first, then a non-empty terminal receipt string, and only when neither
                // exists is a temporary bill printed.
                PrintTempBillCommand = new RelayCommand<string>((string e) =>
                {
                    // A non-null Verifone receipt is queued on the Verifone printing service and
                    // no other printing happens, even if a terminal receipt string is also stored.
                    if (ApplicationVariables.LastVerifoneReceipt != null)
                    {
                        PosHandler.VerifonePrintingService.AddToPrint(ApplicationVariables.LastVerifoneReceipt);
                    }
                    else if (!string.IsNullOrEmpty(ApplicationVariables.LastTerminalReceipt))
                    {
                        // Reached only when there is no Verifone receipt but LastTerminalReceipt
                        // holds text; an empty string falls through to the temporary bill.
                        PrintLastReceipt();
                    }
                    else
                    {
                        PrintTempBillCommandExecute();
                    }
                });
                DepartmentStockCommand = new RelayCommand(DepartmentStockCommandExecute);
                // Unlike the other commands, this one wraps the call in a statement lambda; the
                // effect is the same as passing the method directly.
                InvoicePaymentCommand = new RelayCommand(() => { InvoicePaymentCommandExecute(); });
                GoToMenuCommand = new RelayCommand(GoToMenuCommandExecute);
                PlaceOnHoldCommand = new RelayCommand<string>((string e) =>
                {
                    PlaceOnHoldCommandExecute();
                });
                ViewOnHoldCommand = new RelayCommand<string>((string e) =>
                {
                    ViewOnHoldCommandExecute();
                });
                QuickPayCommand = new RelayCommand<string>((string e) =>
                {
                    QuickPayCommandExecute();
                });
                OrderHandlingCommand = new RelayCommand<string>((string e) =>
                {
                    OrderHandlingCommandExecute();
                });
                // PaymentTypeCommand takes no parameter, while PaymentTypeSelectedCommand receives
                // the selected item as an object.
                PaymentTypeCommand = new RelayCommand(PaymentTypeCommandExecute);
                PaymentTypeSelectedCommand = new RelayCommand<object>(PaymentTypeSelectedExecute);
                ShowWasteDialogCommand = new RelayCommand<object>(ShowWasteDialogCommandExecute);
                CustomPaymentCommand = new RelayCommand<string>(CustomPaymentCommandExecute);
                BtnDivideCommand = new RelayCommand<object>(BtnDivideCommandExecute);
                ShowCondimentDialogCommand = new RelayCommand<object>(ShowCondimentDialogCommandExecute);
                CustomerVoucherPaymentCommand = new RelayCommand(CustomerVoucherPaymentCommandExecute);
                PrefillVoucherCommand = new RelayCommand(PrefillVoucherCommandExecute);
                VippsPaymentCommand = new RelayCommand(VippsPaymentCommandExecute);
                SwitchMultipaymantPanelVisibilityCommand = new RelayCommand(SwitchMultipaymantPanelVisibilityCommandExecute);
                BtnLabelPrintingCommand = new RelayCommand(LabelPrintingCommandExecute);
                AbortVippsPaymentCommand = new RelayCommand(AbortVippsPaymentCommandExecute);
                ViewBoardManagementCommand = new RelayCommand(ViewBoardManagementCommandExecute);
                // The parameter is typed as EnumSearchModes, so the view must pass a value that
                // can be treated as that enum.
                SortSearchResultsCommand = new RelayCommand<EnumSearchModes>(SortSearchResultsCommandExecute);
                // The two choices offered for the return switch; the "No" entry matches the
                // switch's initial value.
                GetReturnValues = new List<string>
                {
                    "Yes",
                    "No"
                };
                // SystemEvents events are static, so these subscriptions are process-wide and stay
                // in place until removed with -=.
                Microsoft.Win32.SystemEvents.DisplaySettingsChanged += new EventHandler(SystemEvents_DisplaySettingsChanged);
                Microsoft.Win32.SystemEvents.PowerModeChanged += new Microsoft.Win32.PowerModeChangedEventHandler(OnPowerChange);
                // The property builds a fresh locator, so this is a one-time subscription to
                // whatever basket view model the locator returns now; if it returns null, basket
                // changes are not tracked.
                if (SelectedBasketsViewModel != null)
                {
                    SelectedBasketsViewModel.OnBasketChanged += OnSelectedBasketChanged;
                }

            }
            catch (Exception ex)
            {
                // Logs the full exception text, stack trace included, and leaves the instance with
                // whatever construction had finished before the failure.
                AppLog.Error("RestaurantSalesViewModel", "RestaurantSalesViewModel (2)", ex.ToString(), "");
            }
        }

        /// <summary>
        /// Static, so it can use only static state such as ApplicationVariables and cannot touch
        /// this instance's fields.
        /// </summary>
        private static void OnPowerChange(object s, Microsoft.Win32.PowerModeChangedEventArgs e)
        {
            switch (e.Mode)
            {
                case Microsoft.Win32.PowerModes.Resume:
                    // Resume is the only mode that triggers work, handing off to
                    // OnApplicationResume.
                    OnApplicationResume();
                    break;

                case Microsoft.Win32.PowerModes.Suspend:
                    // On suspend, nothing is changed; the handler only logs the server-time check
                    // value and the stored server date-time as they were before sleep.
                    AppLog.Info($"PowerModes.Suspend...{ApplicationVariables.TimeToCheckServerTime}::{ApplicationVariables.ServerDateTime}");
                    break;

                // Status changes, such as switching between battery and mains power, and any other
                // mode are ignored.
                case Microsoft.Win32.PowerModes.StatusChange:
                    break;

                default:
                    break;
            }
        }
    }
}
