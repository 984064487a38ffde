/*
 * Runs a dialog that lets a payment screen pay part of an order from a customer voucher. The
 * voucher is found either by typing its code or by opening the dialog for a customer who is
 * already known. Messenger messages set which of these two modes is active and reset the form. In
 * voucher-code mode, each text change starts a lookup that runs in the background after a short
 * delay and fills in the balance and a suggested amount. On OK the amount is checked against
 * OrderPayAmount and the balance, then written to the view model that PaymentPageTitle selects.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using RentaRa.Common;
using RentaRa.Model.VM;
using RentaRa.Model;
using RentaRa.ViewModel.ViewModel;
using RentaRa.Views;
using RentaRa.Views.UserControls;
using TelreVo;
using TelreVo.DAO;
using TelreVo.DTO;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RentaRa.ViewModel
{
    public class UseCustomerVoucherViewModel : ViewModelBase
    {
        #region Fields
        /// <summary>
        /// Holds the token source of the lookup currently waiting to run. Each new non-empty
        /// voucher text cancels it and replaces it, so only the last keystroke within the delay
        /// window reaches the server.
        /// </summary>
        CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Mode flags set by the two initialisation messages. isPaymentFromVoucherCode decides on
        /// OK whether the voucher's customer is also pushed to the target screen.
        /// </summary>
        private bool isPaymentFromVoucherCode = false;
        private bool isPaymentFromCustomerName = false;
        /// <summary>
        /// Provides ReceiveCustomerVoucherInfo, which SearchCustomerVoucher calls for the voucher
        /// lookup.
        /// </summary>
        TelreVoClass _syncClass = new TelreVoClass();
        /// <summary>
        /// Supplies localized messages by key; the second argument of each GetLangDictValue call is
        /// the fallback text.
        /// </summary>
        LanguageDataViewModel _languageDictionary = new LanguageDataViewModel();
        /// <summary>
        /// Used only to turn the customer id from a found voucher into the CustomerName shown and
        /// passed on.
        /// </summary>
        SalesOrderModel _salesOrderModel = new SalesOrderModel();
        #endregion

        #region Properties
        private decimal _voucherBalance;
        /// <summary>
        /// Set by a successful SearchCustomerVoucher and read afterwards, both for the expiry check
        /// in the same lookup and for the customer written to the target screen on OK.
        /// </summary>
        private Guid CustomerUuid { get; set; }
        private string _howMuchToUseText = string.Empty;
        private string _customerVoucherMessageText = string.Empty;
        private string _voucherCodeText = string.Empty;
        private string _appliedVoucherCode = string.Empty;
        private string _customerName = string.Empty;
        /// <summary>
        /// Backing value of the amount the user wants to take from the voucher. It is kept apart
        /// from HowMuchToUseText so that the typed text can stay as entered while validation uses a
        /// number.
        /// </summary>
        private decimal _howMuchToUse;
        private bool _isHowMuchToUseEnabled = true;
        private string _paymentPageTitle = string.Empty;
        private decimal _orderPayAmount;
        private List<string> _listTempNumbers = new List<string>();

        public ICommand CloseCommand { get; }
        public ICommand OkCommand { get; }
        public ICommand CustomerVoucherTextChangedCommand { get; private set; }
        public ICommand HowMuchToUseChangedCommand { get; private set; }
        #endregion

        #region Constructors
        public UseCustomerVoucherViewModel()
        {
            try
            {
                // All three registrations use the same recipient and token string, so senders must
                // use that token. The message type picks the handler: the voucher-code view, the
                // customer view, or a string that triggers cleanup.
                Messenger.Default.Register<UseCustomerVoucherView>("UseCustomerVoucherViewModel", "UseCustomerVoucherViewModel", InitializeComponentExecute);
                Messenger.Default.Register<UseCustomerVoucherIfCustomerView>("UseCustomerVoucherViewModel", "UseCustomerVoucherViewModel", InitializeComponentExecute2);
                Messenger.Default.Register<string>("UseCustomerVoucherViewModel", "UseCustomerVoucherViewModel", CleanUpExecute);

                // The command parameter is passed on as an object, because OkCommandExecute
                // accepts either a mode string or a Window.
                this.CloseCommand = new RelayCommand<object>(e =>
                {
                    this.CloseCommandExecute(e);
                });
                this.OkCommand = new RelayCommand<object>(e =>
                {
                    this.OkCommandExecute(e);
                });
                this.CustomerVoucherTextChangedCommand = new RelayCommand<string>((e) =>
                {
                    this.CustomerVoucherTextChanged(e);
                });
                // Bound to the amount field's change event. It re-parses HowMuchToUseText into
                // HowMuchToUse, because the text property does not do this itself.
                this.HowMuchToUseChangedCommand = new RelayCommand(this.HowMuchToUseChanged);

                // Sets the application-wide MasterPageFooterHeight resource to zero pixels while
                // this view model is created, which affects every element that uses that resource.
                GridLength gridLegth = new GridLength(0, GridUnitType.Pixel);
                App.Current.Resources["MasterPageFooterHeight"] = gridLegth;
            }
            catch (Exception ex)
            {
                AppLog.Error(nameof(UseGiftCardsViewModel), nameof(UseGiftCardsViewModel), ex.ToString(), "");
            }
        }
        #endregion

        #region WPF Methods
        /// <summary>
        /// Handles the voucher-code view's message by selecting voucher-code mode. The balance and
        /// amount are filled in later by the lookups that CustomerVoucherTextChanged starts.
        /// </summary>
        private void InitializeComponentExecute(UseCustomerVoucherView objUseCustomerVoucherView)
        {
            try
            {
                isPaymentFromCustomerName = false;
                isPaymentFromVoucherCode = true;
            }
            catch (Exception ex)
            {
                AppLog.Error(nameof(UseGiftCardsViewModel), nameof(InitializeComponentExecute), ex.ToString(), "");
            }
        }
        /// <summary>
        /// Handles the customer view's message. It reads OrderPayAmount and VoucherOriginalAmount,
        /// so both must already be set when the message arrives. It suggests the smaller of the two
        /// as the amount, or the whole voucher when no order amount is set, and disables input when
        /// the voucher is empty.
        /// </summary>
        private void InitializeComponentExecute2(UseCustomerVoucherIfCustomerView objUseCustomerVoucherIfCustomerView)
        {
            try
            {
                isPaymentFromCustomerName = true;
                isPaymentFromVoucherCode = false;
                CustomerVoucherMessageText = string.Empty;
                IsHowMuchToUseEnabled = true;

                if (OrderPayAmount > 0)
                {
                    if (OrderPayAmount < VoucherOriginalAmount)
                    {
                        // The "N" format adds two decimals and group separators. For example, an
                        // order amount of 1500 becomes "1,500.00", which Convert.ToDecimal with
                        // the invariant culture reads back as 1500 further down.
                        HowMuchToUseText = OrderPayAmount.ToString("N", CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        HowMuchToUseText = VoucherOriginalAmount.ToString("N", CultureInfo.InvariantCulture);
                    }
                }
                else
                {
                    HowMuchToUseText = VoucherOriginalAmount.ToString("N", CultureInfo.InvariantCulture);
                }

                IsHowMuchToUseEnabled = true;
                // A zero or negative original amount shows the no-balance message and locks the
                // amount field. This check comes after the amount text is filled, so the text
                // still shows the original amount.
                if (VoucherOriginalAmount <= 0)
                {
                    CustomerVoucherMessageText = _languageDictionary.GetLangDictValue("NoVoucherBalance", "No voucher balance");
                    IsHowMuchToUseEnabled = false;
                }
                else
                {
                    CustomerVoucherMessageText = string.Empty;
                }

                // Example: with a voucher of 200 and an order of 150, VoucherBalance is 200 and
                // HowMuchToUse is 150, so the rest shown after applying is 50.
                VoucherBalance = VoucherOriginalAmount;
                HowMuchToUse = Convert.ToDecimal(HowMuchToUseText, System.Globalization.CultureInfo.InvariantCulture);

                // VoucherRestBalanceAfterApply is computed and has no notifying setter, so it has
                // to be raised by hand after its inputs change.
                this.RaisePropertyChanged("VoucherRestBalanceAfterApply");
            }
            catch (Exception ex)
            {
                AppLog.Error(nameof(UseGiftCardsViewModel), nameof(InitializeComponentExecute), ex.ToString(), "");
            }
        }
        /// <summary>
        /// Turns the typed text into HowMuchToUse, rounded to two decimals. Math.Round uses
        /// banker's rounding here, so "12.345" becomes 12.34 and "12.355" becomes 12.36.
        /// </summary>
        private void HowMuchToUseChanged()
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(HowMuchToUseText))
                {
                    // NumberStyles.Any accepts signs, group separators, currency symbols and
                    // exponents. If the text does not parse, for example "abc", HowMuchToUse keeps
                    // its previous value, and the rest balance is still refreshed.
                    if (decimal.TryParse(HowMuchToUseText, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out decimal parsedValue))
                    {
                        HowMuchToUse = Math.Round(parsedValue, 2);
                    }
                }
                else
                {
                    // A blank field counts as zero, which OkCommandExecute rejects as a withdrawal
                    // value.
                    HowMuchToUse = 0.0m;
                }
                this.RaisePropertyChanged("VoucherRestBalanceAfterApply");
            }
            catch (Exception ex)
            {
                AppLog.Error(nameof(UseGiftCardsViewModel), nameof(HowMuchToUseChanged), ex.ToString(), "");
            }
        }
        /// <summary>
        /// Debounces voucher lookups. Each non-empty text cancels the previous pending lookup and
        /// schedules a new one 100 ms later on a thread-pool task. Empty text clears the result at
        /// once, without a message.
        /// </summary>
        private void CustomerVoucherTextChanged(string changedVoucherText)
        {
            try
            {
                if (!string.IsNullOrEmpty(changedVoucherText))
                {
                    if (_cancellationTokenSource == null) { _cancellationTokenSource = new CancellationTokenSource(); }
                    else
                    {
                        // The previous source is cancelled before it is disposed, so a lookup
                        // still waiting in its delay sees the cancellation. Example: typing "A"
                        // and then "B" within 100 ms runs only the lookup for "AB".
                        _cancellationTokenSource.Cancel();
                        _cancellationTokenSource.Dispose();
                        _cancellationTokenSource = new CancellationTokenSource();
                    }

                    var token = _cancellationTokenSource.Token;

                    // The task is discarded, so exceptions thrown inside it are not caught by the
                    // surrounding try block. A cancelled Task.Delay throws there, and that ends
                    // the stale lookup before any search.
                    _ = Task.Run(async () =>
                    {
                        await Task.Delay(100, token);

                        if (!token.IsCancellationRequested)
                        {
                            // Fetches a token first if none is held yet, because
                            // SearchCustomerVoucher passes ApplicationVariables.AccessToken to the
                            // request.
                            if (string.IsNullOrEmpty(ApplicationVariables.AccessToken))
                            {
                                CommonSettings.GetAccessToken("", "");
                            }

                            CustomerVoucherVM foundVoucher = SearchCustomerVoucher(changedVoucherText);
                            // Runs after SearchCustomerVoucher, because a successful search sets
                            // CustomerUuid. The customer record fetched with it supplies the
                            // expiry date that the check below uses.
                            CustomerDTO customerDTO = new CustomerDAO().GetCustomer(CustomerUuid);

                            if (foundVoucher == null)
                            {
                                VoucherNotFound(false);
                            }
                            else
                            {
                                // An expiry date earlier than now marks the voucher as expired,
                                // even when the lookup found it. A missing customer or a missing
                                // date counts as valid.
                                if (customerDTO != null && customerDTO.expiryDate != null && customerDTO?.expiryDate < DateTime.Now)
                                {
                                    VoucherExpired(false);
                                }
                                else
                                {
                                    VoucherFound(foundVoucher);
                                }
                            }
                        }
                    });
                }
                else
                {
                    VoucherNotFound(true);
                }
            }
            catch (Exception ex)
            {
                AppLog.Error(nameof(UseGiftCardsViewModel), nameof(CustomerVoucherTextChanged), ex.ToString(), "");
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Looks the voucher code up remotely. If the first reply is unauthorized, it refreshes the
        /// token and retries once. It returns null when the reply is still unauthorized or its
        /// status is false. On success it also sets CustomerUuid and CustomerName from the
        /// voucher's customer information.
        /// </summary>
        private CustomerVoucherVM SearchCustomerVoucher(string voucherText)
        {
            CustomerVoucherInfoClass customerVoucherDTO = _syncClass.ReceiveCustomerVoucherInfo(voucherText, new Guid(), ApplicationVariables.AccessToken, ApplicationVariables.ApiUrl, ApplicationVariables.ApiHeaderName, ApplicationVariables.ApiHeaderValuePrefix, false);
            if (customerVoucherDTO.isUnauthorized)
            {
                CommonSettings.GetAccessToken("", "");
                customerVoucherDTO = _syncClass.ReceiveCustomerVoucherInfo(voucherText, new Guid(), ApplicationVariables.AccessToken, ApplicationVariables.ApiUrl, ApplicationVariables.ApiHeaderName, ApplicationVariables.ApiHeaderValuePrefix, false);
            }
            if (customerVoucherDTO.isUnauthorized)
            {
                return null;
            }
            else
            {
                if (customerVoucherDTO.status)
                {
                    CustomerVoucherVM foundVoucher = new CustomerVoucherVM();
                    foundVoucher.VoucherCode = voucherText;
                    // The voucher's current value from the reply becomes RestAmount, which
                    // VoucherFound uses as the balance and as the limit for the suggested amount.
                    foundVoucher.RestAmount = customerVoucherDTO.voucherValue;
                    CustomerUuid = customerVoucherDTO.customer_info.customerUuid;
                    CustomerName = _salesOrderModel.GetCustomerName(customerVoucherDTO.customer_info.customerUuid);
                    return foundVoucher;
                }

                return null;
            }
        }
        /// <summary>
        /// Resets the balance, the amount and the applied code, and disables input. The expired
        /// message is shown only for a non-empty search text.
        /// </summary>
        private void VoucherExpired(bool isSearchTextEmpty)
        {
            IsHowMuchToUseEnabled = false;
            CustomerVoucherMessageText = !isSearchTextEmpty ? _languageDictionary.GetLangDictValue("voucherExpired", "Kortet er utlopt.") : string.Empty;
            AppliedVoucherCode = string.Empty;
            VoucherBalance = 0;
            HowMuchToUse = 0;
        }
        /// <summary>
        /// Same reset as VoucherExpired but with the not-found message. It is called with true for
        /// empty text, so clearing the field leaves no message.
        /// </summary>
        private void VoucherNotFound(bool isSearchTextEmpty)
        {
            IsHowMuchToUseEnabled = false;
            CustomerVoucherMessageText = !isSearchTextEmpty ? _languageDictionary.GetLangDictValue("msgNoVoucherExists", "No voucher exists.") : string.Empty;
            AppliedVoucherCode = string.Empty;
            VoucherBalance = 0;
            HowMuchToUse = 0;
        }
        /// <summary>
        /// Fills the form from a found voucher. It suggests the smaller of OrderPayAmount and the
        /// voucher's rest amount, or the whole rest when no order amount is set. Example: an order
        /// of 80 and a rest of 100 suggest 80, which leaves 20.
        /// </summary>
        private void VoucherFound(CustomerVoucherVM foundVoucher)
        {
            CustomerVoucherMessageText = string.Empty;
            IsHowMuchToUseEnabled = true;

            if (OrderPayAmount > 0)
            {
                if (OrderPayAmount < foundVoucher.RestAmount)
                {
                    HowMuchToUse = OrderPayAmount;
                    // Uses plain invariant ToString rather than "N", so 1500 is shown as "1500"
                    // here, with no group separator.
                    HowMuchToUseText = OrderPayAmount.ToString(CultureInfo.InvariantCulture).Trim();
                }
                else
                {
                    HowMuchToUse = foundVoucher.RestAmount;
                    HowMuchToUseText = foundVoucher.RestAmount.ToString(CultureInfo.InvariantCulture).Trim();
                }
            }
            else
            {
                HowMuchToUse = foundVoucher.RestAmount;
                HowMuchToUseText = foundVoucher.RestAmount.ToString(CultureInfo.InvariantCulture).Trim();
            }


            IsHowMuchToUseEnabled = true;
            // A voucher with no rest value keeps its suggested amount text but locks the field and
            // shows a message. OkCommandExecute later rejects it because the amount or the balance
            // is not above zero.
            if (foundVoucher.RestAmount <= 0)
            {
                CustomerVoucherMessageText = _languageDictionary.GetLangDictValue("GiftCardNoValue", "Gift Card has no rest value");
                IsHowMuchToUseEnabled = false;
            }
            else
            {
                CustomerVoucherMessageText = string.Empty;
            }

            AppliedVoucherCode = foundVoucher.VoucherCode;
            // VoucherOriginalAmount is updated as well, so the customer-mode initialisation later
            // prefills from this voucher's amount.
            VoucherOriginalAmount = foundVoucher.RestAmount;
            VoucherBalance = foundVoucher.RestAmount;
        }
        /// <summary>
        /// Resets the input fields and leaves the field disabled until a voucher is found or the
        /// customer view initialises again. CustomerName, the message, OrderPayAmount,
        /// PaymentPageTitle and VoucherOriginalAmount are not reset here.
        /// </summary>
        private void ClearForm()
        {
            try
            {
                CustomerUuid = new Guid();
                VoucherBalance = 0;
                HowMuchToUse = 0;
                HowMuchToUseText = string.Empty;
                AppliedVoucherCode = string.Empty;
                VoucherCodeText = string.Empty;
                IsHowMuchToUseEnabled = false;
            }
            catch (Exception ex)
            {
                AppLog.Error(nameof(UseGiftCardsViewModel), nameof(ClearForm), ex.ToString(), "");
            }
        }
        /// <summary>
        /// Cancelling clears CustomerVoucherPaidAmount on the view model that PaymentPageTitle
        /// selects, then closes the window passed as the command parameter.
        /// </summary>
        private void CloseCommandExecute(object sender)
        {
            try
            {
                // PaymentPageTitle decides which of the three payment screens is updated. Any
                // other value updates none of them.
                if (PaymentPageTitle == "MainSalesScreen")
                {
                    new ViewModelLocator().RestaurantSalesViewModel.CustomerVoucherPaidAmount = 0;
                }

                if (PaymentPageTitle == "SplitBillScreen")
                {
                    new ViewModelLocator().SplitBillViewModel.CustomerVoucherPaidAmount = 0;
                }

                if (PaymentPageTitle == "SplitTotalScreen")
                {
                    new ViewModelLocator().SplitTotalViewModel.CustomerVoucherPaidAmount = 0;
                }
                CloseWindow((Window)sender);
            }
            catch (Exception ex)
            {
                AppLog.Error(nameof(UseGiftCardsViewModel), nameof(CloseCommandExecute), ex.ToString(), "");
            }
        }
        /// <summary>
        /// Checks run in this order: empty text, no order amount, more than the order, zero or
        /// negative amount, rest below zero, and no balance. The first failure shows an alert and
        /// keeps the dialog open. The checks use HowMuchToUse, so they depend on
        /// HowMuchToUseChanged having parsed the latest text.
        /// </summary>
        private void OkCommandExecute(object sender)
        {
            try
            {
                ViewModelLocator viewModelLocator = new ViewModelLocator();
                if (string.IsNullOrEmpty(HowMuchToUseText))
                {
                    UcAlertMessageBox alert = new UcAlertMessageBox(_languageDictionary.GetLangDictValue("InvalidVoucherAmount", "Invalid voucher amount"), true, "");
                    alert.ShowDialog();
                }
                else
                {
                    if (OrderPayAmount > 0)
                    {
                        // Example: with an order of 150, an amount of 160 is rejected here. An
                        // amount of 150 against a balance of 100 passes this check and fails the
                        // rest-balance check, because the rest would be -50.
                        if (HowMuchToUse > OrderPayAmount)
                        {
                            UcAlertMessageBox alert = new UcAlertMessageBox(_languageDictionary.GetLangDictValue("IncorrectPaymentMoreThenRestOfTheOrder", "Incorrect amount. You can't pay more then the rest of the order"), true, "");
                            alert.ShowDialog();
                        }
                        else
                        {
                            if (HowMuchToUse <= 0)
                            {
                                UcAlertMessageBox alert = new UcAlertMessageBox(_languageDictionary.GetLangDictValue("IncorrectTotalToWithdraw", "Withdraw value is not correct."), true, "");
                                alert.ShowDialog();
                            }
                            else if (VoucherRestBalanceAfterApply < 0)
                            {
                                UcAlertMessageBox alert = new UcAlertMessageBox(_languageDictionary.GetLangDictValue("IncorrectRestAfterTransaction", "Not enough balance to make customer card payment"), true, "");
                                alert.ShowDialog();
                            }
                            else
                            {
                                if (VoucherBalance <= 0)
                                {
                                    UcAlertMessageBox alert = new UcAlertMessageBox(_languageDictionary.GetLangDictValue("NoVoucherBalance", "Voucher has no balance."), true, "");
                                    alert.ShowDialog();
                                }
                                else
                                {
                                    // A rest above zero and a rest of exactly zero lead to the
                                    // same writes and the same closing steps in both branches.
                                    if(VoucherRestBalanceAfterApply > 0)
                                    {
                                        if (!string.IsNullOrEmpty(PaymentPageTitle))
                                        {
                                            if (PaymentPageTitle == "MainSalesScreen")
                                            {
                                                // Passes the paid amount, the voucher's remaining
                                                // balance and the applied code to the main sales
                                                // screen. GiftCardRestAmount gets the same remaining
                                                // balance.
                                                viewModelLocator.RestaurantSalesViewModel.CustomerVoucherPaidAmount = HowMuchToUse;
                                                viewModelLocator.RestaurantSalesViewModel.CustomerVoucherRestAmount = VoucherRestBalanceAfterApply;
                                                viewModelLocator.RestaurantSalesViewModel.UsedCustomerVoucherCode = AppliedVoucherCode;

                                                // Only in voucher-code mode is the voucher's
                                                // customer attached to the basket, with the
                                                // remove-customer control shown and the add-customer
                                                // control hidden.
                                                if (isPaymentFromVoucherCode)
                                                {
                                                    viewModelLocator.SelectedBasketsViewModel.SetCustomerToCurrent(CustomerUuid, CustomerName, null);
                                                    viewModelLocator.RestaurantSalesViewModel.IsRemoveCustomerVisible = Visibility.Visible;
                                                    viewModelLocator.RestaurantSalesViewModel.IsAddCustomerVisible = Visibility.Collapsed;
                                                }
                                                viewModelLocator.RestaurantSalesViewModel.GiftCardRestAmount = VoucherRestBalanceAfterApply;
                                            }
                                            else if (PaymentPageTitle == "SplitTotalScreen")
                                            {
                                                viewModelLocator.SplitTotalViewModel.CustomerVoucherPaidAmount = HowMuchToUse;
                                                viewModelLocator.SplitTotalViewModel.CustomerVoucherRestAmount = VoucherRestBalanceAfterApply;
                                                viewModelLocator.SplitTotalViewModel.UsedCustomerVoucherCode = AppliedVoucherCode;

                                                if (isPaymentFromVoucherCode)
                                                {                                                   
                                                    viewModelLocator.SplitTotalViewModel.CustomerUuid = CustomerUuid;
                                                    viewModelLocator.SplitTotalViewModel.CustomerName = CustomerName;
                                                    // The split screens take visibility as strings, so
                                                    // they receive "Visible" and "Collapsed" from
                                                    // ToString, while the main sales screen takes the
                                                    // Visibility values.
                                                    viewModelLocator.SplitTotalViewModel.IsRemoveCustomerVisible = Visibility.Visible.ToString();
                                                    viewModelLocator.SplitTotalViewModel.IsAddCustomerVisible = Visibility.Collapsed.ToString();
                                                }
                                                viewModelLocator.SplitTotalViewModel.GiftCardRestAmount = VoucherRestBalanceAfterApply;
                                            }
                                            else if (PaymentPageTitle == "SplitBillScreen")
                                            {
                                                viewModelLocator.SplitBillViewModel.CustomerVoucherPaidAmount = HowMuchToUse;
                                                viewModelLocator.SplitBillViewModel.CustomerVoucherRestAmount = VoucherRestBalanceAfterApply;
                                                viewModelLocator.SplitBillViewModel.UsedCustomerVoucherCode = AppliedVoucherCode;

                                                if (isPaymentFromVoucherCode)
                                                {
                                                    viewModelLocator.SplitBillViewModel.CustomerUuid = CustomerUuid;
                                                    viewModelLocator.SplitBillViewModel.CustomerName = CustomerName;
                                                    viewModelLocator.SplitBillViewModel.IsRemoveCustomerVisible = Visibility.Visible.ToString();
                                                    viewModelLocator.SplitBillViewModel.IsAddCustomerVisible = Visibility.Collapsed.ToString();
                                                }
                                                viewModelLocator.SplitBillViewModel.GiftCardRestAmount = VoucherRestBalanceAfterApply;
                                            }
                                        }
                                        // The command parameter selects how the dialog closes. The
                                        // two mode strings close the matching view's static
                                        // instance. Anything else is cast to a Window, closed, and
                                        // followed by ClearForm; only this path clears the form.
                                        if(sender == "vouchercode")
                                        {
                                            UseCustomerVoucherView.use_customer_voucher_view.Close();
                                        }
                                        else if(sender == "customer")
                                        {
                                            UseCustomerVoucherIfCustomerView.use_customer_voucher_if_customer_view.Close();
                                        }
                                        else
                                        {
                                            CloseWindow((Window)sender);
                                            ClearForm();
                                        }
                                    }
                                    else
                                    {
                                        if (!string.IsNullOrEmpty(PaymentPageTitle))
                                        {
                                            if (PaymentPageTitle == "MainSalesScreen")
                                            {
                                                viewModelLocator.RestaurantSalesViewModel.CustomerVoucherPaidAmount = HowMuchToUse;
                                                viewModelLocator.RestaurantSalesViewModel.CustomerVoucherRestAmount = VoucherRestBalanceAfterApply;
                                                viewModelLocator.RestaurantSalesViewModel.UsedCustomerVoucherCode = AppliedVoucherCode;

                                                if (isPaymentFromVoucherCode)
                                                {
                                                    viewModelLocator.SelectedBasketsViewModel.SetCustomerToCurrent(CustomerUuid, CustomerName, null);
                                                    viewModelLocator.RestaurantSalesViewModel.IsRemoveCustomerVisible = Visibility.Visible;
                                                    viewModelLocator.RestaurantSalesViewModel.IsAddCustomerVisible = Visibility.Collapsed;
                                                }
                                                viewModelLocator.RestaurantSalesViewModel.GiftCardRestAmount = VoucherRestBalanceAfterApply;
                                            }
                                            else if (PaymentPageTitle == "SplitTotalScreen")
                                            {
                                                viewModelLocator.SplitTotalViewModel.CustomerVoucherPaidAmount = HowMuchToUse;
                                                viewModelLocator.SplitTotalViewModel.CustomerVoucherRestAmount = VoucherRestBalanceAfterApply;
                                                viewModelLocator.SplitTotalViewModel.UsedCustomerVoucherCode = AppliedVoucherCode;

                                                if (isPaymentFromVoucherCode)
                                                {                                                   
                                                    viewModelLocator.SplitTotalViewModel.CustomerUuid = CustomerUuid;
                                                    viewModelLocator.SplitTotalViewModel.CustomerName = CustomerName;
                                                    viewModelLocator.SplitTotalViewModel.IsRemoveCustomerVisible = Visibility.Visible.ToString();
                                                    viewModelLocator.SplitTotalViewModel.IsAddCustomerVisible = Visibility.Collapsed.ToString();
                                                }
                                                viewModelLocator.SplitTotalViewModel.GiftCardRestAmount = VoucherRestBalanceAfterApply;
                                            }
                                            else if (PaymentPageTitle == "SplitBillScreen")
                                            {
                                                viewModelLocator.SplitBillViewModel.CustomerVoucherPaidAmount = HowMuchToUse;
                                                viewModelLocator.SplitBillViewModel.CustomerVoucherRestAmount = VoucherRestBalanceAfterApply;
                                                viewModelLocator.SplitBillViewModel.UsedCustomerVoucherCode = AppliedVoucherCode;

                                                if (isPaymentFromVoucherCode)
                                                {
                                                    viewModelLocator.SplitBillViewModel.CustomerUuid = CustomerUuid;
                                                    viewModelLocator.SplitBillViewModel.CustomerName = CustomerName;
                                                    viewModelLocator.SplitBillViewModel.IsRemoveCustomerVisible = Visibility.Visible.ToString();
                                                    viewModelLocator.SplitBillViewModel.IsAddCustomerVisible = Visibility.Collapsed.ToString();
                                                }
                                                viewModelLocator.SplitBillViewModel.GiftCardRestAmount = VoucherRestBalanceAfterApply;
                                            }
                                        }
                                        if(sender == "vouchercode")
                                        {
                                            UseCustomerVoucherView.use_customer_voucher_view.Close();
                                        }
                                        else if(sender == "customer")
                                        {
                                            UseCustomerVoucherIfCustomerView.use_customer_voucher_if_customer_view.Close();
                                        }
                                        else
                                        {
                                            CloseWindow((Window)sender);
                                            ClearForm();
                                        }
                                    }
                                    
                                }
                            }
                        }
                    }
                    else
                    {
                        // Reached when OrderPayAmount is zero or negative. Without an order amount
                        // to pay against, no voucher amount is accepted.
                        UcAlertMessageBox alert = new UcAlertMessageBox(_languageDictionary.GetLangDictValue("InvalidVoucherAmount", "Invalid voucher amount"), true, "");
                        alert.ShowDialog();
                    }
                }
            }
            catch (Exception ex)
            {
                AppLog.Error(nameof(UseGiftCardsViewModel), nameof(OkCommandExecute), ex.ToString(), "");
            }
        }
        /// <summary>
        /// Closes the object as a Window and does nothing when it is null. A non-Window argument
        /// throws, and the caller's catch block logs it.
        /// </summary>
        private void CloseWindow(object window)
        {
            if (window != null)
            {
                ((Window)window).Close();
            }
        }
        /// <summary>
        /// Handles the string cleanup message and ignores its content. ClearForm runs after the
        /// flag is set to true, so the field ends up disabled.
        /// </summary>
        private void CleanUpExecute(string e)
        {
            try
            {
                IsHowMuchToUseEnabled = true;
                ClearForm();
            }
            catch (Exception ex)
            {
                AppLog.Error(nameof(UseGiftCardsViewModel), nameof(CleanUpExecute), ex.ToString(), "");
            }
        }
        #endregion

        #region Calculated Properties

        /// <summary>
        /// Derived only from VoucherBalance and HowMuchToUse and rounded to two decimals, for
        /// example 200 - 150.25 = 49.75. A negative value means the amount is larger than the
        /// balance.
        /// </summary>
        public decimal VoucherRestBalanceAfterApply { get { return Math.Round((VoucherBalance - HowMuchToUse), 2); } }
        public decimal VoucherBalance
        {
            // The getter rounds to two decimals, but the setter compares the raw stored value, so
            // only a change in that raw value raises a notification.
            get { return System.Math.Round(_voucherBalance, 2); }
            set
            {
                if (this._voucherBalance == value)
                {
                    return;
                }

                this._voucherBalance = value;
                this.RaisePropertyChanged("VoucherBalance");
            }
        }
        public string HowMuchToUseText
        {
            get { return _howMuchToUseText; }
            // Setting the text raises only its own notification. HowMuchToUse follows it only when
            // HowMuchToUseChangedCommand runs.
            set
            {
                if (this._howMuchToUseText == value)
                {
                    return;
                }

                this._howMuchToUseText = value;
                this.RaisePropertyChanged("HowMuchToUseText");
            }
        }
        public decimal HowMuchToUse
        {
            // Read rounded to two decimals. Assigning an equal raw value raises no notification,
            // which also means VoucherRestBalanceAfterApply is not refreshed through this setter.
            get { return System.Math.Round(_howMuchToUse, 2); }
            set
            {
                if (this._howMuchToUse == value)
                {
                    return;
                }

                this._howMuchToUse = value;
                this.RaisePropertyChanged("HowMuchToUse");
            }
        }
        public string CustomerVoucherMessageText
        {
            get { return _customerVoucherMessageText; }
            set
            {
                if (this._customerVoucherMessageText == value)
                {
                    return;
                }

                this._customerVoucherMessageText = value;
                this.RaisePropertyChanged("CustomerVoucherMessageText");
            }
        }
        /// <summary>
        /// The remaining amount of the order to pay. When above zero, it caps the suggested amount
        /// and the accepted amount. At zero or below, OK is refused.
        /// </summary>
        public decimal OrderPayAmount
        {
            get { return _orderPayAmount; }
            set
            {
                if (this._orderPayAmount == value)
                {
                    return;
                }

                this._orderPayAmount = value;
                this.RaisePropertyChanged("OrderPayAmount");
            }
        }
        public string VoucherCodeText
        {
            get { return _voucherCodeText; }
            set
            {
                if (this._voucherCodeText == value)
                {
                    return;
                }

                this._voucherCodeText = value;
                this.RaisePropertyChanged("VoucherCodeText");
            }
        }
        /// <summary>
        /// The code of the voucher from the last successful lookup. It is written to the target
        /// screen as UsedCustomerVoucherCode and is cleared when a lookup fails or expires.
        /// </summary>
        public string AppliedVoucherCode
        {
            get { return _appliedVoucherCode; }
            set
            {
                if (this._appliedVoucherCode == value)
                {
                    return;
                }

                this._appliedVoucherCode = value;
                this.RaisePropertyChanged("AppliedVoucherCode");
            }
        }
        public string CustomerName
        {
            get { return _customerName; }
            set
            {
                if (this._customerName == value)
                {
                    return;
                }

                this._customerName = value;
                this.RaisePropertyChanged("CustomerName");
            }
        }
        /// <summary>
        /// Bound to the amount field's enabled state. Failed, expired or empty vouchers turn it
        /// off, and ClearForm leaves it off.
        /// </summary>
        public bool IsHowMuchToUseEnabled
        {
            get { return _isHowMuchToUseEnabled; }
            set
            {
                if (this._isHowMuchToUseEnabled == value)
                {
                    return;
                }

                this._isHowMuchToUseEnabled = value;
                this.RaisePropertyChanged("IsHowMuchToUseEnabled");
            }
        }

        /// <summary>
        /// Holds one of "MainSalesScreen", "SplitBillScreen" or "SplitTotalScreen" when set by the
        /// calling screen. The comparisons are exact and case-sensitive.
        /// </summary>
        public string PaymentPageTitle
        {
            get { return _paymentPageTitle; }
            set
            {
                if (this._paymentPageTitle == value)
                {
                    return;
                }

                this._paymentPageTitle = value;
                this.RaisePropertyChanged("PaymentPageTitle");
            }
        }

        public List<string> ListTempNumbers
        {
            get { return _listTempNumbers; }
            set
            {
                // Compared by reference, so assigning a different list with the same items still
                // notifies, while changing the current list in place does not.
                if (this._listTempNumbers == value)
                {
                    return;
                }

                this._listTempNumbers = value;
                this.RaisePropertyChanged("ListTempNumbers");
            }
        }

        private decimal _voucherOriginalAmount;
        /// <summary>
        /// Voucher amount that the customer-mode initialisation prefills from. VoucherFound
        /// overwrites it with each found voucher's rest amount.
        /// </summary>
        public decimal VoucherOriginalAmount
        {
            get { return _voucherOriginalAmount; }
            set
            {
                if (this._voucherOriginalAmount == value)
                {
                    return;
                }

                this._voucherOriginalAmount = value;
                this.RaisePropertyChanged("VoucherOriginalAmount");
            }
        }
        #endregion
    }
}
