/*
 * Runs a point-of-sale screen that adds value to an existing customer voucher and takes the money
 * through an integrated card terminal. The operator types a voucher code. The code is looked up
 * through TelreVoClass, and after confirming the popup and passing the terminal-settings check the
 * operator enters an amount and starts the payment. Terminal callbacks from Paypoint, Baxi or Vim
 * collect receipt text into _bankAxept, reset the card flags and, on success, call
 * PaymentAccepted. That chain adds a card payment, saves the order with a PrefillVoucherVM through
 * SalesOrderModel, writes Z-report counters and journal entries, prints the receipt and returns to
 * the search screen. The view must first be delivered over the MvvmLight Messenger, because most
 * methods read the two text boxes captured in InitializeComponentExecute.
 */
using BBS.BAXI;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using RentaRa.Common;
using RentaRa.Common.Enums;
using RentaRa.Model;
using RentaRa.Model.VM;
using RentaRa.ViewModel.RestaurantSalesViewModel.Helpers;
using RentaRa.ViewModel.ViewModel;
using RentaRa.Views;
using RentaRa.Views.UserControls;
using TelreVo;
using TelreVo.DTO;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace RentaRa.ViewModel
{
    public partial class PrefillVoucherViewModel : ViewModelBase
    {
        #region Variable Declaration
        /// <summary>
        /// Supplies display text by key; every call in this class passes an English default text as
        /// the second argument.
        /// </summary>
        private LanguageDataViewModel _langDataVM = new LanguageDataViewModel();
        /// <summary>
        /// Client used by txtSearch_KeyDown to fetch voucher details (value, customer, expiry) for
        /// a code.
        /// </summary>
        private TelreVoClass _syncClass = new TelreVoClass();
        /// <summary>
        /// Set once the view is received through the Messenger; _txtAmount and _txtSearch point at
        /// controls inside this view.
        /// </summary>
        private PrefillVoucherView _prefillVoucherView;
        /// <summary>
        /// The amount text box is the only store of the prefill amount: AddPrefillVoucherProduct,
        /// InsertOrder and SavePrefillVoucher each parse its Text again at save time.
        /// </summary>
        private TextBox _txtAmount;
        private TextBox _txtSearch;
        /// <summary>
        /// Filled from a successful voucher lookup and reset by VisibleFirstScreen.
        /// </summary>
        private string _customerName = string.Empty;
        private double _voucherValue = 0;
        /// <summary>
        /// Guid.Empty means no customer is linked; InsertOrder and PrintReceipt look up the
        /// customer name only when it is set.
        /// </summary>
        private Guid customerUuid;
        /// <summary>
        /// Holds the order most recently built by InsertOrder; the receipt and the sales-receipt Z
        /// counter read it after the save.
        /// </summary>
        private OrderVM _orderVM = new OrderVM();
        /// <summary>
        /// Cart lines for the receipt; SavePrefillVoucher adds exactly one prefill line per save,
        /// and PrintReceipt prints nothing when this list is empty.
        /// </summary>
        internal List<TilesVM> _listTileProduct = new List<TilesVM>();
        private List<string> _listTempNumbers = new List<string>();
        /// <summary>
        /// Payments for the current save; PaymentAccepted adds the card payment, and InsertOrder
        /// replaces the list with its renumbered copies.
        /// </summary>
        private List<PaymentVM> _listPayment = new List<PaymentVM>();
        /// <summary>
        /// Card amount turned into a payment by PaymentAccepted, which sets it back to 0 after the
        /// save.
        /// </summary>
        private decimal _integratedCustomerPaidAmount;
        /// <summary>
        /// The three card flags below are cleared together by every terminal failure and reset
        /// path; InsertOrder sets done to true and begun to false.
        /// </summary>
        private bool _isCardPaymentDone;
        private bool _isCardPaymentBegun;
        private bool _isCardButtonPressed;
        private bool _isCartChanged = false;
        /// <summary>
        /// Set to true whenever a terminal flow is abandoned (duplicate purchase, failed result,
        /// cancelled display text).
        /// </summary>
        internal bool _isStopCheckout = false;
        /// <summary>
        /// Terminal receipt text, one entry per callback, with "\n" normalised to
        /// Environment.NewLine. InsertOrder concatenates it into the payment's TerminalText and
        /// scans it for the offline marker. The receipt prints it.
        /// </summary>
        private List<string> _bankAxept = new List<string>();
        private TerminalData _terminalData = new TerminalData();
        /// <summary>
        /// True only while the background PrintNGo loop in PrintReceipt is running.
        /// </summary>
        private bool _isPrintNGoInProcess;
        /// <summary>
        /// Last Baxi local-mode result; -1 before any result and after a Baxi error.
        /// </summary>
        private int baxiResult = -1;
        /// <summary>
        /// Last Baxi display text and printer text; both are emptied after each handled local-mode
        /// outcome.
        /// </summary>
        private string baxiDisplayValue = string.Empty, baxiOutput = string.Empty;
        /// <summary>
        /// Terminal display text that marks a duplicate purchase; both the Paypoint status handler
        /// and Baxi_OnLocalMode check for it.
        /// </summary>
        private const string baxiDuplicateTxt = "DUPLIKAT";
        /// <summary>
        /// Zero value formatted into the cart total strings by VisibleFirstScreen.
        /// </summary>
        private double _zeroDefault = 0;
        /// <summary>
        /// When true, the next number-pad key replaces the amount text instead of appending to it.
        /// </summary>
        private bool _firstEdit = true;
        /// <summary>
        /// Closes the voucher information popup automatically; its interval (10 seconds) and Tick
        /// handler are set in InitializeComponentExecute.
        /// </summary>
        private DispatcherTimer timerToCloseVoucherBalancePopup = new DispatcherTimer();
        AddCustomerModel _addCustomerModel;
        SalesOrderModel _salesOrderModel;
        #endregion

        #region Binding Declaration

        /// <summary>
        /// Commands bound by the view; all seven are created in the constructor.
        /// </summary>
        public ICommand CloseCommand { get; private set; }
        public ICommand NumberPadCommand { get; private set; }
        public ICommand ClearCommand { get; private set; }
        public ICommand SellerCommand { get; private set; }
        public ICommand PrefillVoucherBackCommand { get; private set; }
        public ICommand PrefillPaymentCommand { get; private set; }
        public ICommand PredefinedCommand { get; private set; }


        /// <summary>
        /// Every bindable property below follows the same pattern: the setter returns early on an
        /// equal value, so PropertyChanged fires only on a real change.
        /// </summary>
        public const string DecimalSeparatorPropertyName = "DecimalSeparator";
        private string _DecimalSeparatorProperty = ".";
        public string DecimalSeparator
        {
            get
            {
                return _DecimalSeparatorProperty;
            }
            set
            {
                if (_DecimalSeparatorProperty == value)
                {
                    return;
                }

                _DecimalSeparatorProperty = value;
                RaisePropertyChanged(DecimalSeparatorPropertyName);
            }
        }

        public const string TxtSearchPropertyName = "TxtSearch";
        private string _TxtSearchProperty = string.Empty;
        /// <summary>
        /// Voucher code typed by the operator; it is trimmed before lookup, saving and journalling,
        /// and cleared whenever the flow resets or the lookup fails.
        /// </summary>
        public string TxtSearch
        {
            get
            {
                return _TxtSearchProperty;
            }
            set
            {
                if (_TxtSearchProperty == value)
                {
                    return;
                }
                _TxtSearchProperty = value;
                RaisePropertyChanged(TxtSearchPropertyName);
            }
        }
        public const string IsCloseFormPropertyName = "IsCloseForm";
        private bool _IsCloseFormProperty = false;
        /// <summary>
        /// Read by SellerCommandExecute after the switch-users dialog closes; while it is false,
        /// the prefill window is closed.
        /// </summary>
        public bool IsCloseForm
        {
            get
            {
                return _IsCloseFormProperty;
            }
            set
            {
                if (_IsCloseFormProperty == value)
                {
                    return;
                }
                _IsCloseFormProperty = value;
                RaisePropertyChanged(IsCloseFormPropertyName);
            }
        }
        public const string GridFirstScreenVisibilityPropertyName = "GridFirstScreenVisibility";
        private string _GridFirstScreenVisibilityProperty = "Collapsed";
        /// <summary>
        /// Holds WPF Visibility names as strings ("Visible"/"Collapsed"); VisibleFirstScreen and
        /// VisiblePrefillScreen always set this and GridPrefillVoucherVisibility to opposite
        /// values.
        /// </summary>
        public string GridFirstScreenVisibility
        {
            get
            {
                return _GridFirstScreenVisibilityProperty;
            }
            set
            {
                if (_GridFirstScreenVisibilityProperty == value)
                {
                    return;
                }
                _GridFirstScreenVisibilityProperty = value;
                RaisePropertyChanged(GridFirstScreenVisibilityPropertyName);
            }
        }
        public const string GridPrefillVoucherVisibilityPropertyName = "GridPrefillVoucherVisibility";
        private string _GridPrefillVoucherVisibilityProperty = "Collapsed";
        public string GridPrefillVoucherVisibility
        {
            get
            {
                return _GridPrefillVoucherVisibilityProperty;
            }
            set
            {
                if (_GridPrefillVoucherVisibilityProperty == value)
                {
                    return;
                }
                _GridPrefillVoucherVisibilityProperty = value;
                RaisePropertyChanged(GridPrefillVoucherVisibilityPropertyName);
            }
        }
        public const string DebugTextPropertyName = "DebugText";
        private string _DebugTextProperty = string.Empty;
        /// <summary>
        /// Accumulates terminal display and error text from the Paypoint, Baxi and Vim handlers;
        /// the Vim connection handler clears it.
        /// </summary>
        public string DebugText
        {
            get
            {
                return _DebugTextProperty;
            }
            set
            {
                if (_DebugTextProperty == value)
                {
                    return;
                }
                _DebugTextProperty = value;
                RaisePropertyChanged(DebugTextPropertyName);
            }
        }
        public const string IsVisibleReturnProgressBarPropertyName = "IsVisibleReturnProgressBar";
        private string _IsVisibleReturnProgressBarProperty = "Collapsed";
        /// <summary>
        /// Set to "Visible" when a payment starts and back to "Collapsed" by every terminal outcome
        /// handler.
        /// </summary>
        public string IsVisibleReturnProgressBar
        {
            get
            {
                return _IsVisibleReturnProgressBarProperty;
            }
            set
            {
                if (_IsVisibleReturnProgressBarProperty == value)
                {
                    return;
                }
                _IsVisibleReturnProgressBarProperty = value;
                RaisePropertyChanged(IsVisibleReturnProgressBarPropertyName);
            }
        }
        public const string CartTotalPropertyName = "CartTotal";
        private string _CartTotalProperty = "0.00";
        /// <summary>
        /// Cart figures are kept as formatted strings; InsertOrder parses each one with
        /// CoreHelper.ConvertToDecimal to build the order totals.
        /// </summary>
        public string CartTotal
        {
            get
            {
                return _CartTotalProperty;
            }
            set
            {
                if (_CartTotalProperty == value)
                {
                    return;
                }
                _CartTotalProperty = value;
                RaisePropertyChanged(CartTotalPropertyName);
            }
        }

        public const string CartTotalPayPropertyName = "CartTotalPay";
        private string _CartTotalPayProperty = "0.00";
        /// <summary>
        /// Reset to "0" without decimals by VisibleFirstScreen, unlike the other totals, which use
        /// "0.00".
        /// </summary>
        public string CartTotalPay
        {
            get
            {
                return _CartTotalPayProperty;
            }
            set
            {
                if (_CartTotalPayProperty == value)
                {
                    return;
                }
                _CartTotalPayProperty = value;
                RaisePropertyChanged(CartTotalPayPropertyName);
            }
        }
        public const string CartVatPropertyName = "CartVat";
        private string _CartVatProperty = "0.00";
        public string CartVat
        {
            get
            {
                return _CartVatProperty;
            }
            set
            {
                if (_CartVatProperty == value)
                {
                    return;
                }
                _CartVatProperty = value;
                RaisePropertyChanged(CartVatPropertyName);
            }
        }
        public const string CartDiscountPropertyName = "CartDiscount";
        private string _CartDiscountProperty = "0.00";
        public string CartDiscount
        {
            get
            {
                return _CartDiscountProperty;
            }
            set
            {
                if (_CartDiscountProperty == value)
                {
                    return;
                }
                _CartDiscountProperty = value;
                RaisePropertyChanged(CartDiscountPropertyName);
            }
        }
        public const string CartRoundOffPropertyName = "CartRoundOff";
        private string _CartRoundOffProperty = "0.00";
        public string CartRoundOff
        {
            get
            {
                return _CartRoundOffProperty;
            }
            set
            {
                if (_CartRoundOffProperty == value)
                {
                    return;
                }
                _CartRoundOffProperty = value;
                RaisePropertyChanged(CartRoundOffPropertyName);
            }
        }
        public const string CartTotalExclVatPropertyName = "CartTotalExclVat";
        private string _CartTotalExclVatProperty = "0.00";
        public string CartTotalExclVat
        {
            get
            {
                return _CartTotalExclVatProperty;
            }
            set
            {
                if (_CartTotalExclVatProperty == value)
                {
                    return;
                }
                _CartTotalExclVatProperty = value;
                RaisePropertyChanged(CartTotalExclVatPropertyName);
            }
        }
        public const string AverageDiscountPercentagePropertyName = "AverageDiscountPercentage";
        private string _AverageDiscountPercentageProperty = "0";
        public string AverageDiscountPercentage
        {
            get
            {
                return _AverageDiscountPercentageProperty;
            }
            set
            {
                if (_AverageDiscountPercentageProperty == value)
                {
                    return;
                }
                _AverageDiscountPercentageProperty = value;
                RaisePropertyChanged(AverageDiscountPercentagePropertyName);
            }
        }
        /// <summary>
        /// Carries Paypoint terminal notifications to subscribers; the code sets the event to null
        /// to detach every handler at once after a failure or a reset.
        /// </summary>
        public delegate void PaypointEventHandler(object sender, PaypointEventArgs e);
        public event PaypointEventHandler m_PaypointEvent = null;
        #endregion

        #region Constructors
        /// <summary>
        /// Creates the commands and subscribes to the view message; InitializeComponentExecute runs
        /// only when a PrefillVoucherView is sent with the "PrefillVoucherViewModel" token.
        /// </summary>
        public PrefillVoucherViewModel()
        {
            try
            {
                // Until this message arrives, _txtAmount and _txtSearch are null and every method
                // that touches them throws into its own catch.
                Messenger.Default.Register<PrefillVoucherView>("PrefillVoucherViewModel", "PrefillVoucherViewModel", InitializeComponentExecute);
                this.CloseCommand = new RelayCommand<object>(e => CloseCommandExecute(e));
                this.NumberPadCommand = new RelayCommand<string>(e => NumberPadCommandExecute(e));
                this.ClearCommand = new RelayCommand<string>(e => ClearCommandExecute(e));
                this.SellerCommand = new RelayCommand(() => SellerCommandExecute());
                this.PrefillVoucherBackCommand = new RelayCommand(() => PrefillVoucherBackCommandExecute());
                this.PrefillPaymentCommand = new RelayCommand(() => PrefillPaymentCommandExecute());
                this.PredefinedCommand = new RelayCommand<string>(e => PredefinedCommandExecute(e));
                _addCustomerModel = new AddCustomerModel();
                _salesOrderModel = new SalesOrderModel();
                // Sets the shared MasterPageFooterHeight resource to a zero-pixel GridLength, so
                // elements sized from it collapse.
                GridLength height = new GridLength(0, GridUnitType.Pixel);
                Application.Current.Resources["MasterPageFooterHeight"] = height;
            }
            catch (Exception ex)
            {
                AppLog.Error("PrefillVoucherViewModel", "PrefillVoucherViewModel", ex.ToString(), "");
            }
        }
        #endregion

        #region timer event
        /// <summary>
        /// Closes the popup through its static instance; the timer keeps ticking until StopTimer
        /// runs after the popup dialog returns.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            ucPrefillInfoMessageBox.uc_PrefillInfoMessageBox.Close();
        }
        private void StopTimer()
        {
            try
            {
                timerToCloseVoucherBalancePopup.Stop();
            }
            catch (Exception ex)
            {
                AppLog.Error("PrefillVoucherViewModel", "StopTimer", ex.ToString(), "");
            }
        }
        #endregion

        #region Paypoint Event
        /// <summary>
        /// Paypoint status callback; forwards the status code as a STATUS event.
        /// </summary>
        private void PayPoint_OnStatus(short statusType)
        {
            OnPaypointEvent(new PaypointEventArgs(integrationEvents.STATUS, statusType));
        }
        /// <summary>
        /// Paypoint result callback; the result value itself is read later from
        /// ApplicationVariables.PointObject, so the event carries 0.
        /// </summary>
        private void PayPoint_OnReturn()
        {
            OnPaypointEvent(new PaypointEventArgs(integrationEvents.RESULT, 0));
        }
        /// <summary>
        /// Raises m_PaypointEvent one handler at a time: a handler whose target needs marshalling
        /// is invoked on its own thread and waited for (BeginInvoke followed by EndInvoke), and any
        /// other handler is invoked directly on the calling thread.
        /// </summary>
        protected virtual void OnPaypointEvent(PaypointEventArgs e)
        {
            try
            {
                if (m_PaypointEvent != null)
                {
                    // The catch sits outside the loop, so an exception in one handler skips all
                    // handlers after it.
                    foreach (System.Delegate d in m_PaypointEvent.GetInvocationList())
                    {
                        System.ComponentModel.ISynchronizeInvoke syncer = d.Target as System.ComponentModel.ISynchronizeInvoke;
                        if ((syncer != null) && syncer.InvokeRequired)
                        {
                            syncer.EndInvoke(syncer.BeginInvoke(d, new object[] { this, e }));
                        }
                        else
                        {
                            d.DynamicInvoke(new object[] { this, e });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("PrefillVoucherViewModel", "OnPaypointEvent", ex.ToString(), "");
            }
        }
        /// <summary>
        /// Handles Paypoint notifications. STATUS type 1 appends the terminal display text and
        /// checks it for the duplicate marker. RESULT 33 aborts with an error message and detaches
        /// the handlers. Every RESULT appends the terminal's normal and signature print text to
        /// _bankAxept. RESULT 32 then accepts the payment on the UI thread.
        /// </summary>
        private void MainPaypointEvent(object sender, PaypointEventArgs e)
        {
            try
            {
                // Sets the thread culture and lets the dispatcher finish queued higher-priority
                // work before the event is handled.
                DoEvents();
                switch (e.IntegrationEvent)
                {
                    case integrationEvents.STATUS:
                        if (e.StatusType == 1)
                        {
                            // The display text is read from the shared terminal object, not from
                            // the event arguments.
                            string display = ApplicationVariables.PointObject.display + Environment.NewLine;
                            if (!String.IsNullOrWhiteSpace(display))
                            {
                                DebugText += display;
                            }
                            // On a duplicate, the flags and progress bar are reset on the UI
                            // dispatcher, and the Paypoint handlers are dropped so no further
                            // result reaches this flow.
                            if (display.Contains(baxiDuplicateTxt))
                            {
                                UcErrorMessageBox uc_error_message = new UcErrorMessageBox(_langDataVM.GetLangDictValue("msgDuplicatePurchase", "This purchase is a duplicate!"), true);
                                uc_error_message.ShowDialog();
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    _isCardButtonPressed = false;
                                    _isCardPaymentBegun = false;
                                    _isCardPaymentDone = false;
                                    _isStopCheckout = true;
                                    IsVisibleReturnProgressBar = "Collapsed";
                                    m_PaypointEvent = null;
                                });
                            }
                        }
                        break;
                    case integrationEvents.RESULT:
                        int result = ApplicationVariables.PointObject.result;

                        // After this abort the code does not return: the terminal print text is
                        // still appended below, and _bankAxept is cleared later by
                        // VisibleFirstScreen or a failed save.
                        if (result.ToString() == "33" || result == 33)
                        {
                            _isCardButtonPressed = false;
                            _isCardPaymentBegun = false;
                            _isCardPaymentDone = false;
                            _isStopCheckout = true;
                            IsVisibleReturnProgressBar = "Collapsed";
                            UcErrorMessageBox uc_error_message = new UcErrorMessageBox(_langDataVM.GetLangDictValue("msgErrorPrefillVoucherWithTerminal", "Prefill voucher with integrated terminal is not successful. please try again."), true);
                            uc_error_message.ShowDialog();
                            m_PaypointEvent = null;
                        }
                        // Normal and signature text are joined into one entry, so the receipt
                        // shows them together.
                        _bankAxept.Add((ApplicationVariables.PointObject.printNormal + ApplicationVariables.PointObject.printSignature).Replace("\n", Environment.NewLine));
                        if (result == 32)
                        {
                            // Accepting runs on the UI dispatcher because the save shows dialogs
                            // and changes bound properties.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                PaymentAccepted();
                            });
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("PrefillVoucherViewModel", "MainPaypointEvent", ex.ToString(), "");
            }
        }
        /// <summary>
        /// Turns the approved card amount into one terminal payment whose Amount and PaidAmount are
        /// equal (no change due), then saves. For example, a 250 card payment adds one payment of
        /// 250/250 with the card payment type.
        /// </summary>
        private void PaymentAccepted()
        {
            try
            {
                IsVisibleReturnProgressBar = "Collapsed";
                PaymentVM objPaymentVM = new PaymentVM();
                objPaymentVM.Amount = _integratedCustomerPaidAmount;
                objPaymentVM.PaidAmount = _integratedCustomerPaidAmount;
                objPaymentVM.PaymentType = _langDataVM.GetLangDictValue("TerminalPaymentType", "TERMINAL");
                objPaymentVM.PaymentTypeId = PaymentTypesHandler.CardPaymentTypeId;
                _listPayment.Add(objPaymentVM);
                _isCardButtonPressed = false;
                SavePrefillVoucher();
                // Cleared only after SavePrefillVoucher returns, so the amount stays in place for
                // the whole save.
                _integratedCustomerPaidAmount = 0;
            }
            catch (Exception ex)
            {
                AppLog.Error("PrefillVoucherViewModel", "PaymentAccepted", ex.ToString(), "");
            }
        }
        /// <summary>
        /// Builds the single cart line for the prefill: quantity 1 at the typed amount, with the
        /// incl-VAT, excl-VAT and take-away prices all equal and a VAT multiplier of 1, so the line
        /// carries no VAT. For "250" every price field is 250, and the label is "1 * " plus 250 in
        /// N format.
        /// </summary>
        private void AddPrefillVoucherProduct()
        {
            try
            {
                decimal value = CoreHelper.ConvertToDecimal(_txtAmount.Text.Trim());
                TilesVM objTilesVM = new TilesVM();
                objTilesVM.Quantity = 1;
                objTilesVM.IsGiftCard = true;
                objTilesVM.IsPrefillVoucher = true;
                objTilesVM.ProductName = _langDataVM.GetLangDictValue("PrefillVoucher", "Prefill voucher");
                objTilesVM.CartProductQuantityPriceLabel = Convert.ToString(1) + " * " + value.ToString("N", CultureInfo.CurrentCulture);
                objTilesVM.CartTotalProductPriceInclVat = value;
                objTilesVM.CartTotalProductPriceExclVat = value;
                objTilesVM.ProductPriceExclVat = value;
                objTilesVM.ProductPriceInclVat = value;
                objTilesVM.BillUnitProductPriceInclVat = value;
                objTilesVM.BillUnitProductPriceExclVat = value;
                objTilesVM.ProductTakeAwayPriceExclVat = value;
                objTilesVM.ProductTakeAwayPriceInclVat = value;
                objTilesVM.ProductTakeAwayVatRateMultiplier = 1;
                objTilesVM.ProductVatRateMultiplier = 1;
                // The line number comes from the lines already in the cart, so it must be assigned
                // before the line is added.
                objTilesVM.LineNumber = TileHelper.GetNextLineNumber(objTilesVM, _listTileProduct);
                _listTileProduct.Add(objTilesVM);
            }
            catch (Exception ex)
            {
                AppLog.Error("PrefillVoucherViewModel", "AddPrefillVoucherProduct", ex.ToString(), "");
            }
        }
        /// <summary>
        /// Saves the prefill after a payment is accepted. The cart line is added first because
        /// PrintReceipt prints only when _listTileProduct is not empty. If InsertOrder returns 0,
        /// the payments and terminal text are discarded and the screen stays as it is. Otherwise
        /// the receipt counter is bumped and the receipt printed, and the finally block always
        /// journals the prefill, adds the prefill counter and resets to the search screen, even
        /// when printing failed.
        /// </summary>
        private void SavePrefillVoucher()
        {
            try
            {
                AddPrefillVoucherProduct();
                // InsertOrder returns 0 both when FinishTransaction reports failure and when it
                // throws; the error dialog here follows the one InsertOrder already showed for an
                // exception.
                if (InsertOrder() == 0)
                {
                    _listPayment.Clear();
                    _bankAxept.Clear();
                    // Dropping the Paypoint handlers stops later terminal callbacks from
                    // re-entering the save for this order.
                    m_PaypointEvent = null;
                    UcErrorMessageBox uc_error_message = new UcErrorMessageBox(_langDataVM.GetLangDictValue("msgErrorInSaveVoucherPrefill", "Error in save voucher prefill."), true);
                    uc_error_message.ShowDialog();
                    return;
                }
                else
                {
                    try
                    {
                        bool isConnectionToTermialForPrintNGo = false;
                        // The terminal connection for PrintNGo is checked only when PrintNGo is
                        // ready; otherwise the flag stays false and PrintReceipt uses the normal
                        // printer.
                        if (PosHandler.IsPrintNGoReadyToPrint)
                        {
                            isConnectionToTermialForPrintNGo = CoreHelper.IsConnectionToTermialForPrintNGo();
                        }
                        // Counts one sales receipt with the order's TotalPay from the _orderVM
                        // that InsertOrder just stored.
                        ApplicationVariables.ObjCashSettlementModel.InsertZReportCounters(EnumCounterCodes.NumberOfSalesReceiptsValue.ToString(), 1, UserInfoDTO.SellerId, _orderVM.TotalPay);
                        PrintReceipt(_listPayment, _bankAxept, 1, isConnectionToTermialForPrintNGo);
                    }
                    catch (Exception ex)
                    {
                        AppLog.Error("PrefillVoucherViewModel", "CloseOrderView(1)", ex.ToString(), "");
                        UcErrorMessageBox uc_error_message = new UcErrorMessageBox(_langDataVM.GetLangDictValue("msgErrorInPrintReceipt", "Error in print receipt.!"), true);
                        uc_error_message.ShowDialog();
                    }
                    finally
                    {
                        // The journal text includes the trimmed voucher code and the amount text
                        // re-parsed as a double in N format; this runs before VisibleFirstScreen
                        // clears both.
                        ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalPrefillOfCustomerVoucher.ToString(), "Customer voucher prefill is done.") + " " + _langDataVM.GetLangDictValue("VoucherCode", "Voucher code") + ": " + TxtSearch.Trim() + ", " + _langDataVM.GetLangDictValue("PrefillValue", "Prefill value") + ": " + Convert.ToDouble(_txtAmount.Text).ToString("N", CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
                        // Counts one prefill voucher worth the typed amount.
                        ApplicationVariables.ObjCashSettlementModel.InsertZReportCounters(EnumCounterCodes.NumberOfPrefillVouchersValue.ToString(), 1, UserInfoDTO.SellerId, CoreHelper.ConvertToDecimal(_txtAmount.Text.Trim()));
                        // Clears the cart, payments, terminal text and voucher details and returns
                        // to the code search.
                        VisibleFirstScreen();
                    }
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("PrefillVoucherViewModel", "SavePrefillVoucher", ex.ToString(), "");
            }
        }
        /// <summary>
        /// Builds a Receipt (id 1) from the cart, the stored order, the payments, the terminal text
        /// and the server voucher balance. It then prints through the terminal's PrintNGo when both
        /// the ready flag and the connection flag are true, or else on the normal printer. The
        /// PrintNGo branch runs on a background task, so this method can return before printing
        /// ends.
        /// </summary>
        private void PrintReceipt(List<PaymentVM> payments, List<string> bankAxept, int receiptId, bool isConnectionToTermialForPrintNGo = false)
        {
            try
            {
                Receipt receipt = new Receipt(this._listTileProduct, 1);
                receipt.AddOrder(_orderVM);
                receipt.AddPayments(_listPayment);
                receipt.AddBankAxept(_bankAxept);
                receipt.AddVoucherRestAmount(ApplicationVariables.ServerVoucherBalance);
                if (_listTileProduct.Count > 0)
                {
                    // Both sides are bools combined with &, so each side is evaluated and both
                    // must be true.
                    if (PosHandler.IsPrintNGoReadyToPrint & isConnectionToTermialForPrintNGo)
                    {
                        List<string> tempListDataToPrint = new List<string>();
                        tempListDataToPrint = receipt.PrintReceiptPrintNGo();
                        int res = 0;
                        // If PrintNGo yields no text, nothing is printed at all on this branch.
                        if (tempListDataToPrint != null && tempListDataToPrint.Count > 0)
                        {
                            Task.Run(() =>
                            {
                                try
                                {
                                    _isPrintNGoInProcess = true;
                                    if (customerUuid != System.Guid.Empty)
                                    {
                                        _salesOrderModel.GetCustomerName(customerUuid);
                                    }
                                    // Each chunk is sent only when the terminal reports
                                    // isInBankMode 0 at that moment; a chunk that meets the
                                    // terminal in bank mode is skipped.
                                    for (int cnt = 0; cnt < tempListDataToPrint.Count; cnt++)
                                    {
                                        if (ApplicationVariables.PointObject.isInBankMode == 0)
                                        {
                                            res = ApplicationVariables.PointObject.setAdminData(tempListDataToPrint[cnt], 49);
                                            res = ApplicationVariables.PointObject.startAdmin(12344);
                                            string value = ApplicationVariables.PointObject.display;
                                            // Polls every 100 ms until the terminal leaves bank
                                            // mode, which blocks only the background task.
                                            while (ApplicationVariables.PointObject.isInBankMode != 0)
                                            {
                                                System.Threading.Thread.Sleep(100);
                                            }
                                            // If the terminal shows the given text or result 33
                                            // after a chunk, the whole receipt is printed on the
                                            // normal printer instead, and the remaining chunks are
                                            // not sent.
                                            if (value == "PRINT'N GO IKKE AKTIVERT" || ApplicationVariables.PointObject.result.ToString() == "33")
                                            {
                                                AppLog.Info("print n go is not active. PrefillVoucherViewModel => PrintReceipt");
                                                isConnectionToTermialForPrintNGo = false;
                                                receipt.PrintReceiptLatest(true);
                                                break;
                                            }
                                        }
                                    }
                                    _isPrintNGoInProcess = false;
                                }
                                catch (System.Exception ex)
                                {
                                    _isPrintNGoInProcess = false;
                                    AppLog.Error("PrefillVoucherViewModel", "PrintReceipt", "Error in Print n Go: " + ex.ToString(), "");
                                }
                            });
                        }
                    }
                    else
                    {
                        receipt.PrintReceiptLatest(true);
                    }
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("PrefillVoucherViewModel", "PrintReceipt", ex.ToString(), "");
            }
        }
        /// <summary>
        /// Builds the order, payment copies, misc line and PrefillVoucherVM from the current state
        /// and hands them to FinishTransaction. On success it journals each payment by type and
        /// returns the new order id. It returns 0 when FinishTransaction reports failure or
        /// anything throws; the card flags are updated whenever the method reaches its end without
        /// an exception.
        /// </summary>
        private int InsertOrder(bool isReturnOrder = false)
        {
            int orderID = 0;
            try
            {
                OrderVM objOrderVM = new OrderVM();
                // Totals come from the bound cart strings, with RoundOff fixed at 0 and TotalPay
                // equal to the incl-VAT total.
                objOrderVM.TotalPriceInclVat = CoreHelper.ConvertToDecimal(CartTotal);
                objOrderVM.TotalPriceExclVat = CoreHelper.ConvertToDecimal(CartTotalExclVat);
                objOrderVM.TotalPay = CoreHelper.ConvertToDecimal(CartTotal);
                objOrderVM.RoundOff = 0;
                objOrderVM.TotalDiscount = CoreHelper.ConvertToDecimal(CartDiscount);
                objOrderVM.TotalVat = CoreHelper.ConvertToDecimal(CartVat);
                objOrderVM.AverageDiscountPercentage = CoreHelper.ConvertToDecimal(AverageDiscountPercentage);
                if (customerUuid != System.Guid.Empty)
                {
                    objOrderVM.CustomerUuid = customerUuid;
                    objOrderVM.CustomerName = _salesOrderModel.GetCustomerName(customerUuid);
                }
                objOrderVM.Comments = string.Empty;
                objOrderVM.OrderReference = string.Empty;
                objOrderVM.ReturnPaymentDescription = string.Empty;
                objOrderVM.PosId = PosHandler.PosId;
                objOrderVM.IsOrderTakeAway = false;
                objOrderVM.OrderDateTime = ApplicationVariables.ServerDateTime;
                objOrderVM.PlacedBy = _salesOrderModel.GetSellerFirstName(UserInfoDTO.SellerId);
                objOrderVM.ReceiptType = "print";
                objOrderVM.ReceiptTypeValue = string.Empty;
                string offLineTransactionTxt = string.Empty;
                // The marker text searched for in the terminal receipt depends on the configured
                // operator: one text for baxi and another for every other operator.
                if (PosHandler.TerminalOperator.Equals(EnumTerminalOperators.baxi.ToString()))
                {
                    offLineTransactionTxt = "KUNDE-EKSEMPLAR";
                }
                else
                {
                    offLineTransactionTxt = "KORTHOLDERS KOPI";
                }
                // Any terminal receipt entry containing the marker flags the order as an offline
                // transaction.
                if (_bankAxept != null && _bankAxept.Where(m => m.Contains(offLineTransactionTxt)).Count() > 0)
                {
                    objOrderVM.IsOfflineTransaction = true;
                }
                // The order is an invoice-payment order only if at least one payment uses the
                // invoice type.
                objOrderVM.IsInvoicePaymentOrder = (_listPayment.Where(m => m.PaymentTypeId == PaymentTypesHandler.InvoicePaymentTypeId).Count() > 0);
                // Stored before saving so the receipt and Z counter read this order, including the
                // receipt number and id copied back on success.
                _orderVM = objOrderVM;

                List<GiftCardsVM> _listGiftCardsVM = new List<GiftCardsVM>();
                List<CreditNotesVM> _listCreditNotesVM = new List<CreditNotesVM>();
                List<OrderVM> _listTempOrders = new List<OrderVM>();
                List<PaymentVM> objListPaymentVM = new List<PaymentVM>();
                if (_listPayment.Count > 0)
                {
                    // Each payment is copied to a new PaymentVM with a fresh line number; for
                    // integrated card payments the full concatenated terminal text is attached,
                    // and manual card payments are labelled with a fixed operator name instead.
                    foreach (PaymentVM objItemPaymentVM in _listPayment)
                    {
                        PaymentVM obj = new PaymentVM();
                        obj.LineNumber = TileHelper.GetNextLineNumber(obj, _listPayment);
                        obj.PaymentType = objItemPaymentVM.PaymentType;
                        obj.PaymentTypeId = objItemPaymentVM.PaymentTypeId;
                        obj.Amount = objItemPaymentVM.Amount;
                        obj.PaidAmount = objItemPaymentVM.PaidAmount;
                        obj.IsTerminalManual = objItemPaymentVM.IsTerminalManual;
                        if (!string.IsNullOrEmpty(objItemPaymentVM.ReferenceNumber))
                        {
                            obj.ReferenceNumber = objItemPaymentVM.ReferenceNumber;
                        }
                        // Check if the payment type is "Terminal" in Settings
                        if (objItemPaymentVM.PaymentTypeId == PaymentTypesHandler.CardPaymentTypeId)
                        {
                            if (!objItemPaymentVM.IsTerminalManual)
                            {
                                obj.TerminalOperator = PosHandler.TerminalOperator;
                                string offLineTransaction = string.Empty;
                                if (PosHandler.TerminalOperator.Equals(EnumTerminalOperators.baxi.ToString()))
                                {
                                    // The concatenated entries are joined with no separator, so
                                    // each entry's own line breaks are all that split them.
                                    foreach (var txtItem in _bankAxept)
                                    {
                                        offLineTransaction += txtItem;
                                    }
                                }
                                else
                                {
                                    foreach (var txtItem in _bankAxept)
                                    {
                                        offLineTransaction += txtItem;
                                    }
                                }
                                obj.TerminalText = offLineTransaction;
                            }
                            else
                            {
                                obj.TerminalOperator = "Terminal (Manual)";
                            }
                        }
                        objListPaymentVM.Add(obj);
                    }
                }

                // A single misc line records the prefill amount under the customer voucher code
                // type.
                List<OrderMiscVM> orderMiscVM = new List<OrderMiscVM>();
                OrderMiscVM objOrderMiscVM = new OrderMiscVM();
                objOrderMiscVM.Amount = CoreHelper.ConvertToDecimal(_txtAmount.Text);
                objOrderMiscVM.Type = ApplicationVariables.CustomerVoucherCode;
                orderMiscVM.Add(objOrderMiscVM);

                // The voucher code and value saved with the order identify which voucher receives
                // the prefill.
                PrefillVoucherVM prefillVoucherVM = new PrefillVoucherVM();
                prefillVoucherVM.VoucherCode = TxtSearch.Trim();
                prefillVoucherVM.PrefillValue = CoreHelper.ConvertToDecimal(_txtAmount.Text);
                prefillVoucherVM.CreatedDateTime = ApplicationVariables.ServerDateTime;
                prefillVoucherVM.CreatedBy = UserInfoDTO.SellerId;

                // The payment list is replaced by the copies before saving, so PrintReceipt later
                // prints the renumbered, terminal-annotated payments.
                _listPayment.Clear();
                _listPayment = objListPaymentVM;
                // The temporary orders, gift cards and credit notes lists are always empty here;
                // only the order, payments, misc line and prefill voucher carry data.
                if (_salesOrderModel.FinishTransaction(objOrderVM, _listTempOrders.OrderBy(m => m.LineNumber).ToList(), objListPaymentVM, _listGiftCardsVM, _listCreditNotesVM, orderMiscVM, null, null, string.Empty, false, 0, null, prefillVoucherVM))
                {
                    // One journal entry is written per payment, chosen by payment type; cash
                    // entries also show PaidAmount, and manual terminal payments are matched
                    // before the generic card type.
                    if (objListPaymentVM.Count > 0)
                    {
                        for (int i = 0; i < objListPaymentVM.Count; i++)
                        {
                            if (objListPaymentVM[i].PaymentTypeId == PaymentTypesHandler.CashPaymentTypeId)
                            {
                                ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalCashPayment.ToString(), "Cash payment method.") + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + ": " + objListPaymentVM[i].Amount.ToString("N", CultureInfo.CurrentCulture) + ", " + _langDataVM.GetLangDictValue("lblPaidAmount", "Paid Amount") + ": " + objListPaymentVM[i].PaidAmount.ToString("N", CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
                            }
                            else if (objListPaymentVM[i].IsTerminalManual)
                            {
                                ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalCardManualPayment.ToString(), "Card manual payment method.") + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + ": " + objListPaymentVM[i].Amount.ToString("N", CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
                            }
                            else if (objListPaymentVM[i].PaymentTypeId == PaymentTypesHandler.CardPaymentTypeId)
                            {
                                ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalCardPayment.ToString(), "Card payment method.") + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + ": " + objListPaymentVM[i].Amount.ToString("N", CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
                            }
                            else if (objListPaymentVM[i].PaymentTypeId == PaymentTypesHandler.GiftVoucherPaymentTypeId)
                            {
                                ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalGiftCardPayment.ToString(), "Gift card payment method.") + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + ": " + objListPaymentVM[i].Amount.ToString("N", CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
                            }
                            else if (objListPaymentVM[i].PaymentTypeId == PaymentTypesHandler.CreditNotePaymentTypeId)
                            {
                                ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalCreditNotesPayment.ToString(), "Credit notes payment method.") + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + ": " + objListPaymentVM[i].Amount.ToString("N", CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
                            }
                            else if (objListPaymentVM[i].PaymentTypeId == PaymentTypesHandler.CustomerVoucherPaymentTypeId)
                            {
                                ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalCustomerVoucherPayment.ToString(), "Customer voucher payment method.") + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + ": " + objListPaymentVM[i].Amount.ToString("N", CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
                            }
                            else if (objListPaymentVM[i].PaymentTypeId == PaymentTypesHandler.InvoicePaymentTypeId)
                            {
                                ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalInvoicePayment.ToString(), "Invoice payment method.") + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + ": " + objListPaymentVM[i].Amount.ToString("N", CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
                            }
                            else if (objListPaymentVM[i].PaymentTypeId == PaymentTypesHandler.TipsPaymentTypeId)
                            {
                                ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalTipsPayment.ToString(), "Tips payment method.") + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + ": " + objListPaymentVM[i].Amount.ToString("N", CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
                            }
                            else if (objListPaymentVM[i].PaymentTypeId == PaymentTypesHandler.TipsCashPaymentTypeId)
                            {
                                ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalTipsCashPayment.ToString(), "Tips (Cash) payment method.") + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + ": " + objListPaymentVM[i].Amount.ToString("N", CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
                            }
                            else if (objListPaymentVM[i].PaymentTypeId == PaymentTypesHandler.TipsManualTerminalPaymentTypeId)
                            {
                                ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalTipsManualTerminalPayment.ToString(), "Tips (Manual Terminal) payment method.") + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + ": " + objListPaymentVM[i].Amount.ToString("N", CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
                            }
                            else if (objListPaymentVM[i].PaymentTypeId == PaymentTypesHandler.TipsIntegratedTerminalPaymentTypeId)
                            {
                                ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalTipsIntegratedTerminalPayment.ToString(), "Tips (Integrated Terminal) payment method.") + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + ": " + objListPaymentVM[i].Amount.ToString("N", CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
                            }
                            else
                            {
                                // For a payment type not listed above, the method name is taken
                                // from staticListPaymentMethods and substituted into the "%CUSTOM
                                // PAYMENT METHOD NAME%" placeholder of the localised text.
                                ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalCustomPaymentMethod.ToString(), "Custom payment method.").Replace("%CUSTOM PAYMENT METHOD NAME%", ApplicationVariables.staticListPaymentMethods.Where(x => x.PaymentTypeId == objListPaymentVM[i].PaymentTypeId).SingleOrDefault().PaymentMethodName) + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + ": " + objListPaymentVM[i].Amount.ToString("N", CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
                            }
                        }
                    }
                    // OrderId and ReceiptNumber are read back from objOrderVM after
                    // FinishTransaction returns true.
                    orderID = objOrderVM.OrderId;
                    _orderVM.ReceiptNumber = objOrderVM.ReceiptNumber;
                    _orderVM.OrderId = objOrderVM.OrderId;
                }
                // Marks the card payment as done, which makes Baxi_OnLocalMode ignore any later
                // result 0 for this payment.
                _isCardPaymentDone = true;
                _isCardPaymentBegun = false;
            }
            catch (Exception ex)
            {
                AppLog.Error("PrefillVoucherViewModel", "InsertOrder", ex.ToString(), "");
                UcErrorMessageBox uc_error_message = new UcErrorMessageBox(_langDataVM.GetLangDictValue("msgErrorInSaveOrder", "Error in save order.!"), true);
                uc_error_message.ShowDialog();
            }
            return orderID;
        }

        /// <summary>
        /// Sets the calling thread's culture and UI culture to nb-NO, then synchronously dispatches
        /// an empty action at Background priority. The call returns only after the dispatcher has
        /// processed the work queued ahead of it at higher priority.
        /// </summary>
        public static void DoEvents()
        {
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("nb-NO");
                Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new System.Action(() => { }));
            }
            catch (Exception ex)
            {
                AppLog.Error("PrefillVoucherViewModel", "DoEvents", ex.ToString(), "");
            }
        }

        /// <summary>
        /// Starts a Paypoint transaction for the given amount and returns true only when the
        /// terminal returns 0. The amount is sent in hundredths: 125.50 becomes 12550. A negative
        /// value uses the first code (49) with the absolute amount, and a positive value uses 48.
        /// Nothing is started when the transaction type is 0 or the terminal is already in bank
        /// mode.
        /// </summary>
        private bool startTrans(transTypes p_TransType, decimal p_Value)
        {
            int result = 0;
            try
            {
                if ((short)p_TransType == 0 || ApplicationVariables.PointObject.isInBankMode != 0)
                {
                    return false;
                }
                if (p_Value < 0)
                {
                    result = ApplicationVariables.PointObject.startTransaction(49, -Convert.ToInt32(p_Value * 100), 0, 48, 0, 0);
                }
                else
                {
                    result = ApplicationVariables.PointObject.startTransaction(48, Convert.ToInt32(p_Value * 100), 0, 48, 0, 0);
                }
                // Any non-zero result is written to DebugText; 107 gets its own message text.
                if (result != 0)
                {
                    if (result == 107)
                        DebugText = "Brudd med terminalen. (Point error: " + result + ") " + Environment.NewLine;
                    else
                        DebugText = "Point error: " + result + Environment.NewLine;
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("PrefillVoucherViewModel", "startTrans", ex.ToString(), "");
            }
            return !System.Convert.ToBoolean(result);
        }
        /// <summary>
        /// Asks the Paypoint terminal to cancel the current request and clears the card flags so a
        /// new payment can begin.
        /// </summary>
        private void btnStopTerminal_Click(object sender, EventArgs e)
        {
            try
            {
                ApplicationVariables.PointObject.cancelRequest();
                _isCardButtonPressed = false;
                _isCardPaymentBegun = false;
                _isCardPaymentDone = false;
            }
            catch (Exception ex)
            {
                AppLog.Error("PrefillVoucherViewModel", "btnStopTerminal_Click", ex.ToString(), "");
            }
        }
        /// <summary>
        /// Handles the Baxi local-mode outcome in a fixed order. A duplicate marker in the last
        /// display text wins even over result 0. Result 0 is accepted only while the payment is
        /// neither done nor begun. Result 2 reports failure. Any other result is only stored.
        /// </summary>
        private void Baxi_OnLocalMode(object sender, BBS.BAXI.LocalModeEventArgs args)
        {
            try
            {
                baxiResult = args.Result;
                if (baxiDisplayValue.Contains(baxiDuplicateTxt))
                {
                    UcErrorMessageBox uc_error_message = new UcErrorMessageBox(_langDataVM.GetLangDictValue("msgDuplicatePurchase", "This purchase is a duplicate!"), true);
                    uc_error_message.ShowDialog();
                    UnlockTerminalVariableSet();
                    IsVisibleReturnProgressBar = "Collapsed";
                    baxiDisplayValue = string.Empty;
                    baxiOutput = string.Empty;
                }
                else if (baxiResult == 0 && !_isCardPaymentDone && !_isCardPaymentBegun)
                {
                    UnlockTerminalVariableSet();
                    PaymentAccepted();
                    _bankAxept.Clear();
                    baxiDisplayValue = string.Empty;
                    baxiOutput = string.Empty;
                }
                else if (baxiResult == 2)
                {
                    IsVisibleReturnProgressBar = "Collapsed";
                    UcErrorMessageBox uc_error_message = new UcErrorMessageBox(_langDataVM.GetLangDictValue("msgErrorPrefillVoucherWithTerminal", "Prefill voucher with integrated terminal is not successful. please try again."), true);
                    uc_error_message.ShowDialog();
                    UnlockTerminalVariableSet();
                    baxiDisplayValue = string.Empty;
                    baxiOutput = string.Empty;
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("PrefillVoucherViewModel", "Baxi_OnLocalMode", ex.ToString(), "");
            }
        }
        /// <summary>
        /// Records each Baxi display text. The listed terminal texts end the current attempt: they
        /// unlock the terminal state and are appended to DebugText. The first four are compared
        /// exactly, including trailing "\r" and spaces, and the rest by substring. An "ERROR" text
        /// is appended only once; any other text is just appended.
        /// </summary>
        private void Baxi_OnDisplayText(object sender, BBS.BAXI.DisplayTextEventArgs e)
        {
            try
            {
                AppLog.Info("\n========= Baxi Display Text ===========");
                AppLog.Info("Display Text: " + e.DisplayText);
                baxiDisplayValue = e.DisplayText;
                if (baxiDisplayValue.Equals("AVBRUTT AV OPERATØR"))
                {
                    DebugText += e.DisplayText;
                    UnlockTerminalVariableSet();
                }
                else if (baxiDisplayValue.Equals("Terminal er opptatt\r"))
                {
                    DebugText += e.DisplayText;
                    UnlockTerminalVariableSet();
                }
                else if (baxiDisplayValue.Equals("KORT ER FJERNET"))
                {
                    DebugText += e.DisplayText;
                    UnlockTerminalVariableSet();
                }
                else if (baxiDisplayValue.Equals("AVVIST          "))
                {
                    DebugText += e.DisplayText;
                    UnlockTerminalVariableSet();
                }
                else if (baxiDisplayValue.Contains("TA UT KORTET"))
                {
                    DebugText += e.DisplayText;
                    UnlockTerminalVariableSet();
                }
                else if (baxiDisplayValue.Contains("TERM. ER OPPTATT"))
                {
                    DebugText += e.DisplayText;
                    UnlockTerminalVariableSet();
                }
                else if (baxiDisplayValue.Contains("Avbrutt av kunde"))
                {
                    DebugText += e.DisplayText;
                    UnlockTerminalVariableSet();
                }
                else if (baxiDisplayValue.Contains("AVBRUTT AV\rOPERATØR\r"))
                {
                    DebugText += e.DisplayText;
                    UnlockTerminalVariableSet();
                }
                else if (baxiDisplayValue.Contains("ERROR"))
                {
                    if (!DebugText.Contains(baxiDisplayValue))
                    {
                        DebugText += e.DisplayText;
                    }
                    UnlockTerminalVariableSet();
                }
                else
                {
                    DebugText += e.DisplayText;
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("PrefillVoucherViewModel", "Baxi_OnDisplayText", ex.ToString(), "");
            }
        }
        /// <summary>
        /// Logs every Baxi error and resets baxiResult to -1; only error code 2011 also adds a
        /// DebugText note, logs a stack trace and detaches the Baxi handlers.
        /// </summary>
        private void Baxi_OnError(object sender, BBS.BAXI.BaxiErrorEventArgs args)
        {
            try
            {
                AppLog.Error("\n========= Baxi Error PrefillVoucher ===========");
                AppLog.Error("Error Code: " + args.ErrorCode);
                baxiResult = -1;
                if (args.ErrorCode == 2011)
                {
                    System.Diagnostics.StackTrace stacktrace = new System.Diagnostics.StackTrace(true);
                    DebugText += "Terminal problem: Error when sending message";
                    AppLog.Error("Baxi_Error_2011: " + args.ErrorCode + ", Message: " + args.ErrorString + ", Callstack: " + stacktrace);
                    UnSubscribtion();
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("PrefillVoucherViewModel", "Baxi_OnError", ex.ToString(), "");
            }
        }

        /// <summary>
        /// Detaches the four Baxi handlers attached by Subscription and always hides the wait
        /// cursor.
        /// </summary>
        private void UnSubscribtion()
        {
            try
            {
                ApplicationVariables.BaxiConnectionServer.OnLocalModeEvent -= Baxi_OnLocalMode;
                ApplicationVariables.BaxiConnectionServer.OnErrorEvent -= Baxi_OnError;
                ApplicationVariables.BaxiConnectionServer.OnDisplayText -= Baxi_OnDisplayText;
                ApplicationVariables.BaxiConnectionServer.OnPrinterText -= Baxi_OnPrinterText;
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "Unsubscription", ex.ToString(), "");
            }
            finally
            {
                PTWindowStack.HideWaitCursor();
            }
        }
        /// <summary>
        /// Appends each Baxi printer text to the terminal receipt text with "\n" normalised to
        /// Environment.NewLine.
        /// </summary>
        private void Baxi_OnPrinterText(object sender, BBS.BAXI.PrintTextEventArgs args)
        {
            try
            {
                baxiOutput = args.PrintText;
                _bankAxept.Add(baxiOutput.Replace("\n", Environment.NewLine));
            }
            catch (Exception ex)
            {
                AppLog.Error("PrefillVoucherViewModel", "Baxi_OnPrinterText", ex.ToString(), "");
            }
        }
        /// <summary>
        /// Attaches the Baxi handlers before starting the payment, so the terminal's callbacks for
        /// this payment reach this view model; returns the connection server's result.
        /// </summary>
        private bool BaxiPayment(decimal value)
        {
            Subscription();
            return ApplicationVariables.BaxiConnectionServer.BaxiPayment(value);
        }

        /// <summary>
        /// Removing each handler before adding it means repeated calls never attach a handler
        /// twice; the wait cursor is hidden in every case.
        /// </summary>
        private void Subscription()
        {
            try
            {
                ApplicationVariables.BaxiConnectionServer.OnLocalModeEvent -= Baxi_OnLocalMode;
                ApplicationVariables.BaxiConnectionServer.OnLocalModeEvent += Baxi_OnLocalMode;
                ApplicationVariables.BaxiConnectionServer.OnErrorEvent -= Baxi_OnError;
                ApplicationVariables.BaxiConnectionServer.OnErrorEvent += Baxi_OnError;
                ApplicationVariables.BaxiConnectionServer.OnDisplayText -= Baxi_OnDisplayText;
                ApplicationVariables.BaxiConnectionServer.OnDisplayText += Baxi_OnDisplayText;
                ApplicationVariables.BaxiConnectionServer.OnPrinterText -= Baxi_OnPrinterText;
                ApplicationVariables.BaxiConnectionServer.OnPrinterText += Baxi_OnPrinterText;
            }
            catch (Exception ex)
            {
                AppLog.Error("PrefillVoucherViewModel", "Subscription", ex.ToString(), "");
            }
            finally
            {
                PTWindowStack.HideWaitCursor();
            }
        }
        /// <summary>
        /// Clears the card flags, marks checkout as stopped and hides the progress bar, all on the
        /// UI dispatcher, so the bound property changes there whatever thread the terminal callback
        /// runs on.
        /// </summary>
        private void UnlockTerminalVariableSet()
        {
            try
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    _isCardButtonPressed = false;
                    _isCardPaymentBegun = false;
                    _isCardPaymentDone = false;
                    _isStopCheckout = true;
                    IsVisibleReturnProgressBar = "Collapsed";
                });
            }
            catch (Exception ex)
            {
                AppLog.Error("PrefillVoucherViewModel", "UnlockTerminalVariableSet", ex.ToString(), "");
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Opens the switch-users dialog modally; after it closes, the prefill window is closed
        /// through its static instance unless IsCloseForm has been set to true.
        /// </summary>
        private void SellerCommandExecute()
        {
            try
            {
                ViewModelLocator objViewModelLocator = new ViewModelLocator();
                objViewModelLocator.SwitchUsersViewModel.PageTitle = "PrefillVoucher";
                SwitchUsersFormView changePassword = new SwitchUsersFormView();
                changePassword.ShowDialog();
                if (!IsCloseForm)
                {
                    PrefillVoucherView.prefill_voucher.Close();
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("PrefillVoucherViewModel", "SellerCommandExecute", ex.ToString(), "");
            }
        }
        /// <summary>
        /// Receives the view over the Messenger and captures its two text boxes. Only digits are
        /// allowed in the amount box. The search screen is shown, and the Enter-key handler and
        /// popup timer are wired. VisibleFirstScreen needs both text boxes, so they are assigned
        /// first. Each call attaches the event handlers again, so one call per view instance is
        /// expected.
        /// </summary>
        private void InitializeComponentExecute(PrefillVoucherView objPrefillVoucherView)
        {
            try
            {
                _prefillVoucherView = objPrefillVoucherView;
                _txtAmount = objPrefillVoucherView.txtAmount;
                _txtAmount.PreviewTextInput += new TextCompositionEventHandler(CoreHelper.AllowOnlyNumbers);
                IsVisibleReturnProgressBar = "Collapsed";
                TxtSearch = string.Empty;
                _txtSearch = objPrefillVoucherView.txtSearch;
                VisibleFirstScreen();
                _txtSearch.KeyDown += new KeyEventHandler(txtSearch_KeyDown);
                _txtSearch.Focus();
                timerToCloseVoucherBalancePopup.Interval = TimeSpan.FromSeconds(10);
                timerToCloseVoucherBalancePopup.Tick += Timer_Tick;
            }
            catch (Exception ex)
            {
                AppLog.Error("PrefillVoucherViewModel", "InitializeComponentExecute", ex.ToString(), "");
            }
        }
        /// <summary>
        /// On Enter with a non-blank code: checks the internet connection, looks the voucher up and
        /// rejects expired vouchers. For a valid voucher it shows the customer name and value in a
        /// popup. Confirming moves to the amount screen if an integrated terminal with an operator
        /// is configured; cancelling clears the code. Any exception is reported as "No voucher
        /// exists" and the code is cleared.
        /// </summary>
        private void txtSearch_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Return && !String.IsNullOrWhiteSpace(TxtSearch.Trim()))
                {
                    if (!ApplicationVariables.IsInternetAvailable)
                    {
                        UcAlertMessageBox uc_alert_message = new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgInternetConnectionNotAvailable", "Internet connection is not available.!"), true);
                        uc_alert_message.ShowDialog();
                    }
                    else
                    {
                        CustomerVoucherInfoClass objCustomerVoucherInfoClass = new CustomerVoucherInfoClass();

                        // A token is fetched first only when none is stored yet.
                        if (String.IsNullOrEmpty(ApplicationVariables.AccessToken))
                        {
                            CommonSettings.GetAccessToken();
                        }

                        // Runs at most twice: if the first call reports unauthorized, the token is
                        // refreshed and the lookup repeated once, and the second result is used
                        // whatever it says.
                        for (int attempt = 0; ; attempt++)
                        {
                            objCustomerVoucherInfoClass = _syncClass.ReceiveCustomerVoucherInfo(TxtSearch.Trim(), System.Guid.Empty, ApplicationVariables.AccessToken, ApplicationVariables.ApiUrl, ApplicationVariables.ApiHeaderName, ApplicationVariables.ApiHeaderValuePrefix);
                            if (!objCustomerVoucherInfoClass.isUnauthorized || attempt > 0) break;
                            CommonSettings.GetAccessToken();
                        }

                        // Expiry is checked before status, so an expired voucher is rejected even
                        // when the lookup succeeded; a missing expiry date skips the check.
                        if (objCustomerVoucherInfoClass?.customer_info?.expiryDate != null && objCustomerVoucherInfoClass?.customer_info?.expiryDate < DateTime.Now)
                        {
                            UcErrorMessageBox uc_error_message = new UcErrorMessageBox(_langDataVM.GetLangDictValue("voucherExpired", "Voucher has expired."), true);
                            uc_error_message.ShowDialog();
                            return;
                        }

                        if (objCustomerVoucherInfoClass.status)
                        {
                            _voucherValue = Convert.ToDouble(objCustomerVoucherInfoClass.voucherValue);
                            _customerName = objCustomerVoucherInfoClass.customer_info.name;
                            customerUuid = objCustomerVoucherInfoClass.customer_info.customerUuid;
                            // The timer starts just before the popup; if it ticks first,
                            // Timer_Tick closes the popup, ShowDialog does not return true, and
                            // the code is cleared as on a cancel.
                            timerToCloseVoucherBalancePopup.Start();
                            ucPrefillInfoMessageBox uc_alert_message = new ucPrefillInfoMessageBox(_langDataVM.GetLangDictValue("ApplicationTitle", "SelviNix"), _customerName + Environment.NewLine + _langDataVM.GetLangDictValue("VoucherValue", "Voucher value") + ": " + _voucherValue, _langDataVM.GetLangDictValue("FillIt", "Fill it"), string.Empty, true, "FillIt");
                            if (uc_alert_message.ShowDialog() == true)
                            {
                                //chk terminalsetting
                                if (!PosHandler.IsIntegratedTerminal || String.IsNullOrWhiteSpace(PosHandler.TerminalOperator))
                                {
                                    UcErrorMessageBox uc_error_message = new UcErrorMessageBox(_langDataVM.GetLangDictValue("msgConfigureTerminal", "Please configure terminal from Settings first."), true);
                                    uc_error_message.ShowDialog();
                                }
                                else
                                {
                                    VisiblePrefillScreen();
                                }
                                StopTimer();
                            }
                            else
                            {
                                TxtSearch = string.Empty;
                                StopTimer();
                            }
                        }
                        else
                        {
                            UcErrorMessageBox uc_error_message = new UcErrorMessageBox(_langDataVM.GetLangDictValue("msgNoVoucherExists", "No voucher exists."), true);
                            uc_error_message.ShowDialog();
                            TxtSearch = string.Empty;
                        }
                        _txtSearch.Focus();
                    }
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("PrefillVoucherViewModel", "txtSearch_KeyDown", ex.ToString(), "");
                UcErrorMessageBox uc_error_message = new UcErrorMessageBox(_langDataVM.GetLangDictValue("msgNoVoucherExists", "No voucher exists."), true);
                uc_error_message.ShowDialog();
                TxtSearch = string.Empty;
                _txtSearch.Focus();
            }
        }
        /// <summary>
        /// The command parameter must be the Window to close; any other object fails the cast, and
        /// the error is only logged.
        /// </summary>
        private void CloseCommandExecute(object sender)
        {
            try
            {
                // Close the window that generated the close command
                this.CloseWindow((Window)sender);
            }
            catch (Exception ex)
            {
                AppLog.Error("PrefillVoucherViewModel", "CloseCommandExecute", ex.ToString(), "");
            }
        }
        /// <summary>
        /// Close a given Window
        /// </summary>
        /// <param name="window"></param>
        private void CloseWindow(Window window)
        {
            try
            {
                if (window != null)
                {
                    window.Close();
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("PrefillVoucherViewModel", "CloseWindow", ex.ToString(), "");
            }
        }
        /// <summary>
        /// The first key after a reset or a preset amount replaces the text; later keys append
        /// while the text is shorter than 8 characters, capping pad input at 8 digits. For example,
        /// keys 5, 0, 0 give "500"; after a preset of "1000", the key 2 gives "2".
        /// </summary>
        private void NumberPadCommandExecute(string keyValue)
        {
            try
            {
                if (_firstEdit)
                {
                    _firstEdit = false;
                    _txtAmount.Text = string.Empty;
                    _txtAmount.Text = keyValue;
                }
                else
                {
                    if (_txtAmount.Text.Length < 8)
                    {
                        _txtAmount.Text += keyValue;
                    }
                }
                _txtAmount.Focus();
                // Places the caret at the end of the text so typing continues after the digits.
                _txtAmount.SelectionStart = _txtAmount.Text.Length;
            }
            catch (Exception ex)
            {
                AppLog.Error("PrefillVoucherViewModel", "NumberPadCommandExecute", ex.ToString(), "");
            }
        }
        /// <summary>
        /// Loads a preset amount and sets _firstEdit, so the next number-pad key starts a new
        /// amount instead of extending the preset.
        /// </summary>
        private void PredefinedCommandExecute(string keyValue)
        {
            try
            {
                _firstEdit = true;
                _txtAmount.Text = string.Empty;
                _txtAmount.Text = keyValue;
                _txtAmount.Focus();
                _txtAmount.SelectionStart = _txtAmount.Text.Length;
            }
            catch (Exception ex)
            {
                AppLog.Error("PrefillVoucherViewModel", "PredefinedCommandExecute", ex.ToString(), "");
            }
        }
        /// <summary>
        /// Empties the amount and makes the next pad key start a new amount.
        /// </summary>
        private void ClearCommandExecute(string keyValue)
        {
            try
            {
                _txtAmount.Text = "";
                _firstEdit = true;
            }
            catch (Exception ex)
            {
                AppLog.Error("PrefillVoucherViewModel", "ClearCommandExecute", ex.ToString(), "");
            }
        }

        /// <summary>
        /// Performs the same reset as the back command, without its try/catch.
        /// </summary>
        private void CleanUpExecute(string e)
        {
            VisibleFirstScreen();
        }

        /// <summary>
        /// Returns to the code search and forgets everything from the previous attempt. It zeroes
        /// the cart totals, drops the Paypoint handlers, swaps grid visibility, clears the cart,
        /// payment, terminal-text and temp lists, empties the amount, voucher and customer data and
        /// focuses the search box. It has no try/catch of its own; callers catch a failure from the
        /// unset text boxes.
        /// </summary>
        private void VisibleFirstScreen()
        {
            CartTotal = _zeroDefault.ToString("0.00");
            CartTotalExclVat = _zeroDefault.ToString("0.00");
            CartTotalPay = _zeroDefault.ToString("0");
            CartVat = _zeroDefault.ToString("0.00");
            CartDiscount = _zeroDefault.ToString("0.00");
            CartRoundOff = _zeroDefault.ToString("0.00");
            AverageDiscountPercentage = _zeroDefault.ToString("0.00");
            m_PaypointEvent = null;
            GridFirstScreenVisibility = "Visible";
            GridPrefillVoucherVisibility = "Collapsed";
            _listTileProduct.Clear();
            _listPayment.Clear();
            _listTempNumbers.Clear();
            _bankAxept.Clear();
            _firstEdit = true;
            _txtAmount.Text = string.Empty;
            _voucherValue = 0;
            _customerName = string.Empty;
            customerUuid = Guid.Empty;
            TxtSearch = string.Empty;
            _txtSearch.Focus();
        }
        /// <summary>
        /// Shows the amount entry grid; the voucher details from the lookup stay in place for the
        /// save.
        /// </summary>
        private void VisiblePrefillScreen()
        {
            GridFirstScreenVisibility = "Collapsed";
            GridPrefillVoucherVisibility = "Visible";
        }
        /// <summary>
        /// Abandons the current prefill and returns to the code search.
        /// </summary>
        private void PrefillVoucherBackCommandExecute()
        {
            try
            {
                VisibleFirstScreen();
            }
            catch (Exception ex)
            {
                AppLog.Error("PrefillVoucherViewModel", "PrefillVoucherBackCommandExecute", ex.ToString(), "");
            }
        }
        /// <summary>
        /// Vim failure for this POS's terminal only (matched by serial): it hides the progress bar,
        /// reports the problem, clears the card flags and detaches all four Vim handlers so the
        /// next payment attaches them fresh. Events from other terminal ids are ignored.
        /// </summary>
        private void VimConnectionServer_TransactionFailure(object sender, Verifone.Vim.Api.Results.TransactionFailureResult result)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (result.TerminalId != ApplicationVariables.IntegratedEcrSerial) return;

                IsVisibleReturnProgressBar = "Collapsed";
                UcErrorMessageBox uc_error_message = new UcErrorMessageBox(_langDataVM.GetLangDictValue("ProblemInTerminal", "There seems problem with terminal. please try again."), true);
                uc_error_message.ShowDialog();
                _isCardButtonPressed = false;
                _isCardPaymentBegun = false;
                _isCardPaymentDone = false;

                ApplicationVariables.VimConnectionServer.TransactionSuccess -= VimConnectionServer_TransactionSuccess;
                ApplicationVariables.VimConnectionServer.TransactionFailure -= VimConnectionServer_TransactionFailure;
                ApplicationVariables.VimConnectionServer.DisplayRequest -= VimConnectionServer_DisplayRequest;
                ApplicationVariables.VimConnectionServer.ConnectionChanged -= VimConnectionServer_ConnectionChanged;
            });
        }
        /// <summary>
        /// Acts only on the two connection event types listed and only for this POS's terminal. It
        /// reports a connection problem, clears the card flags and DebugText and detaches all four
        /// Vim handlers.
        /// </summary>
        private void VimConnectionServer_ConnectionChanged(object sender, Verifone.Vim.Api.Events.ConnectionChangedEvent result)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (result.Type != Verifone.Vim.Api.Events.ConnectionChangedEventType.CONNECTION_ESTABLISHED && result.Type != Verifone.Vim.Api.Events.ConnectionChangedEventType.CONNECTION_LOST) return;
                if (result.TerminalId != ApplicationVariables.IntegratedEcrSerial) return;

                UcErrorMessageBox uc_error_message = new UcErrorMessageBox(_langDataVM.GetLangDictValue("ProblemInTerminalConnection", "There seems problem with terminal. Connection was lost."), true);
                uc_error_message.ShowDialog();
                _isCardButtonPressed = false;
                _isCardPaymentBegun = false;
                _isCardPaymentDone = false;
                DebugText = string.Empty;

                ApplicationVariables.VimConnectionServer.TransactionSuccess -= VimConnectionServer_TransactionSuccess;
                ApplicationVariables.VimConnectionServer.TransactionFailure -= VimConnectionServer_TransactionFailure;
                ApplicationVariables.VimConnectionServer.DisplayRequest -= VimConnectionServer_DisplayRequest;
                ApplicationVariables.VimConnectionServer.ConnectionChanged -= VimConnectionServer_ConnectionChanged;
            });
        }
        private void VimConnectionServer_TransactionSuccess(object sender, Verifone.Vim.Api.Results.TransactionResult result)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (result.TerminalId != ApplicationVariables.IntegratedEcrSerial) return;

                Common.Vim.PaymentCardInfo paymentCardInfo = new Common.Vim.PaymentCardInfo();
                paymentCardInfo.PaymentBrand = result.PaymentInstrumentData.CardData.PaymentBrand;
                paymentCardInfo.MaskedPan = result.PaymentInstrumentData.CardData.MaskedPan;

                var formattedTexts = result.Receipts?.FirstOrDefault()?.Content.Text.FormattedTexts;
                for (int i = 0; formattedTexts != null && i < formattedTexts.Count; i++)
                {
                    if (i > 5)
                        paymentCardInfo.ResultString += formattedTexts[i].Text;
                }
                _bankAxept.Add(paymentCardInfo.ResultString.Replace("\n", Environment.NewLine));
                IsVisibleReturnProgressBar = "Collapsed";
                // The flags are cleared before PaymentAccepted, so InsertOrder's setting of
                // _isCardPaymentDone to true is the state left afterwards.
                _isCardButtonPressed = false;
                _isCardPaymentBegun = false;
                _isCardPaymentDone = false;
                PaymentAccepted();

                ApplicationVariables.VimConnectionServer.TransactionSuccess -= VimConnectionServer_TransactionSuccess;
                ApplicationVariables.VimConnectionServer.TransactionFailure -= VimConnectionServer_TransactionFailure;
                ApplicationVariables.VimConnectionServer.DisplayRequest -= VimConnectionServer_DisplayRequest;
                ApplicationVariables.VimConnectionServer.ConnectionChanged -= VimConnectionServer_ConnectionChanged;
            });
        }
        /// <summary>
        /// Appends a Vim display text for this terminal unless DebugText already ends with the same
        /// text, so an identical repeated text is written once; each new text also runs
        /// UnlockTerminalVariableSet.
        /// </summary>
        private void VimConnectionServer_DisplayRequest(object sender, Verifone.Vim.Api.DeviceRequests.Display.DisplayRequestData displayRequestData, string plainTextDisplay)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (displayRequestData.TerminalId != ApplicationVariables.IntegratedEcrSerial) return;

                if (!DebugText.EndsWith(plainTextDisplay))
                {
                    DebugText += plainTextDisplay;
                    UnlockTerminalVariableSet();
                }
            });
        }
        /// <summary>
        /// Starts the terminal payment only for a whole number greater than 0: "250" passes, while
        /// "0", "250.50" and empty text show an alert. The same text is parsed again as a decimal
        /// when the order is saved.
        /// </summary>
        private void PrefillPaymentCommandExecute()
        {
            try
            {
                int pValue;
                if (!String.IsNullOrWhiteSpace(_txtAmount.Text) && Int32.TryParse(_txtAmount.Text, out pValue) && pValue > 0)
                {
                    // The progress bar shown here is hidden again by whichever terminal outcome
                    // handler runs.
                    IsVisibleReturnProgressBar = "Visible";
                    TerminalPaymentCommandExecute();
                }
                else
                {
                    UcAlertMessageBox uc_alert_message = new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgEnterProperAmount", "Please enter proper amount."), true);
                    uc_alert_message.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("PrefillVoucherViewModel", "PrefillPaymentCommandExecute", ex.ToString(), "");
            }
        }
        #endregion
    }
}
