/*
 * Handles the payment step of a restaurant sale in this partial sales view model: paying part or
 * all of an order with an existing credit note, routing the payment button to a positive sale, a
 * sales return or a zero-total order, and drawing random credit note numbers. Both command methods
 * add records to lists shared across the class (_listPayment, _listCreditNotes, _listGiftCards,
 * _listTempNumbers) rather than saving anything directly, and later steps such as UpdateOrderView
 * and CloseOrderView pick those lists up. The credit note flow also moves the running totals
 * _leftToPay and _totalPaid and appends a summary block to _spPaymentSummary.
 * NextCreditNoteSequence feeds both places that create a credit note number, and each caller loops
 * until the number is unused both in storage and in _listTempNumbers.
 */
using System;
using RentaRa.BoardManagement;
using RentaRa.BoardManagement.Enums;
using RentaRa.BoardManagement.Models;
using RentaRa.Common;
using RentaRa.Common.Enums;
using RentaRa.Model;
using RentaRa.Model.VM;
using RentaRa.Services;
using RentaRa.Utils;
using RentaRa.ViewModel.Basket;
using RentaRa.ViewModel.DialogProviders;
using RentaRa.ViewModel.ViewModel;
using RentaRa.Views;
using RentaRa.Views.UserControls;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using Adyen;
using Newtonsoft.Json.Serialization;
using RentaRa.SmartWaves;
using TelreVo.DTO;
using RentaRa.VippsIntegration;
using RentaRa.VippsIntegration.Models;

namespace RentaRa.ViewModel.RestaurantSalesViewModel
{
    public partial class RestaurantSalesViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        #region Command Methods

        /// <summary>
        /// Opens the credit note picker, then turns what it leaves behind into payment records,
        /// credit note records, a summary block and updated totals. UsedCreditNoteNumber,
        /// CreditNotePaidAmount, CreditNoteRestAmount, IsGiveCash and the expiry and original
        /// values are read after the dialog closes, so they must already hold that dialog's
        /// outcome. Any exception is only logged, and the user sees no message.
        /// </summary>
        private void CreditNotePaymentCommandExecute()
        {
            try
            {
                // The condition reduces to "customer not required, or the selected basket has a
                // customer name". When PosHandler requires customers, an empty name falls through
                // to the mandatory-customer alert at the bottom.
                if (!PosHandler.IsAllowAddCustomer || PosHandler.IsAllowAddCustomer && !string.IsNullOrEmpty(SelectedBasketsViewModel.SelectedBasket.CustomerName))
                {
                    // The network check must pass before the picker opens. Otherwise the
                    // connection alert is shown and nothing changes.
                    if (CoreHelper.IsInternetAccessAvailable(true))
                    {
                        // The debug and cancel-payment panels are hidden before the dialog, and
                        // only a non-zero TxtAmount continues. Zero leads to the "enter proper
                        // amount" alert in the matching else.
                        DebugText = string.Empty;
                        DebugVisibility = "Collapsed";
                        CancelPaymentVisibility = "Collapsed";
                        // if user has come without enter any value simply close it
                        if (TxtAmount != 0)
                        {
                            // Call popup for Credit note
                            try
                            {
                                // Only an exception from this call changes the flow: the amount
                                // alert is shown, the error is logged and the method returns
                                // before the picker opens.
                                Math.Abs(TxtAmount);
                            }
                            catch (Exception e)
                            {
                                var ucMessageBox = new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgEnterProperAmount", "Please enter proper amount."), true);
                                ucMessageBox.ShowDialog();
                                AppLog.Error("RestaurantSalesViewModel", "CreditNotePaymentCommandExecute", e.ToString(), "");
                                return;
                            }

                            // A fresh ViewModelLocator gives access to the credit note view model.
                            // That view model receives the outstanding amount parsed from the
                            // ToPay string, a page title marker and _listTempNumbers, so numbers
                            // already used in this payment session are known to it.
                            // Convert.ToDecimal throws on a non-numeric ToPay, and the outer catch
                            // logs it.
                            var viewModelLocator = new ViewModelLocator();
                            viewModelLocator.UseCreditNotesViewModel.OrderPayAmount = Convert.ToDecimal(ToPay);
                            viewModelLocator.UseCreditNotesViewModel.PaymentPageTitle = "MainSalesScreen";
                            viewModelLocator.UseCreditNotesViewModel.ListTempNumbers = _listTempNumbers;
                            var paymentView = new UseCreditNotesView();
                            // ShowDialog blocks until the picker closes, and everything below runs
                            // afterwards on the properties left set on this view model.
                            paymentView.ShowDialog();

                            {
                                // Only a non-empty note number with a positive paid amount counts
                                // as a use. An empty number or a paid amount of zero or less
                                // records nothing and leaves the totals as they were.
                                if (!string.IsNullOrEmpty(UsedCreditNoteNumber) && (CreditNotePaidAmount > 0))
                                {
                                    // Adding the used number to _listTempNumbers makes later
                                    // checks in this session, including the new-number loop below,
                                    // treat it as taken.
                                    _listTempNumbers.Add(UsedCreditNoteNumber);
                                    // fCreditNotePayment holds the full amount taken from the
                                    // note. The summary shows it and _leftToPay is reduced by it,
                                    // even when it exceeds the amount due.
                                    var fCreditNotePayment = CreditNotePaidAmount;
                                    // A positive remaining balance that is not paid out as cash is
                                    // carried over to a new credit note. Otherwise only the used
                                    // note is recorded.
                                    if (this.CreditNoteRestAmount > 0 && this.IsGiveCash == false)
                                    {
                                        #region Create a credit note

                                        string newCreditNoteNumber = string.Empty;
                                        do
                                        {
                                            // A candidate number is "2", then PosHandler.PosNumber
                                            // as text, then the sequence padded with zeros to 8
                                            // digits. For PosNumber 3 and sequence 42 the result
                                            // is "2300000042". The loop draws again while the
                                            // number exists in the sales order store or is already
                                            // in _listTempNumbers.
                                            int creditNoteNumber = NextCreditNoteSequence(1, 99999999);
                                            newCreditNoteNumber = "2" + PosHandler.PosNumber
                                                                      + creditNoteNumber.ToString().PadLeft(8, '0');
                                        } while (_salesOrderModel.IsCreditNoteNumberExists(newCreditNoteNumber.Trim()) || _listTempNumbers.Contains(newCreditNoteNumber));

                                        // Reserving the new number in _listTempNumbers stops
                                        // another credit note in the same session from drawing it
                                        // before anything is saved.
                                        _listTempNumbers.Add(newCreditNoteNumber);

                                        #region make old credit note order case

                                        // The used note is recorded with the amount paid from it
                                        // and its remaining balance, and is marked as a credit
                                        // note payment.
                                        CreditNotesVM creditOld = new CreditNotesVM();
                                        creditOld.CreditNoteNumber = UsedCreditNoteNumber;
                                        creditOld.CreditNotePaidAmount = CreditNotePaidAmount;
                                        creditOld.RestAmount = CreditNoteRestAmount;
                                        creditOld.IsGiveCash = IsGiveCash;
                                        creditOld.IsCreditNotePayment = true;
                                        creditOld.ExpiryDate = CreditNoteExpiryDate;
                                        creditOld.OriginalAmount = CreditNoteOriginalAmount;
                                        _listCreditNotes.Add(creditOld);

                                        #endregion

                                        #region make new credit note

                                        // The new note starts with both its original and its
                                        // remaining amount equal to the old note's remaining
                                        // balance, and it keeps the old note's expiry date. For
                                        // example, a 500 note paying 300 leaves 200, so a new 200
                                        // note is created.
                                        CreditNotesVM creditNotesVM = new CreditNotesVM();
                                        creditNotesVM.CreditNoteNumber = newCreditNoteNumber;
                                        creditNotesVM.OriginalAmount = CreditNoteRestAmount;
                                        creditNotesVM.RestAmount = CreditNoteRestAmount;
                                        creditNotesVM.ExpiryDate = this.CreditNoteExpiryDate;
                                        creditNotesVM.IsCreditNotePayment = true;
                                        creditNotesVM.IsGiveCash = IsGiveCash;
                                        creditNotesVM.IsNewCreditNote = IsNewCreditNote;
                                        _listCreditNotes.Add(creditNotesVM);

                                        #endregion
                                        #endregion
                                    }
                                    else
                                    {
                                        #region no new credit note necessary

                                        // With no carried-over balance, only the used note is
                                        // recorded, and this record also carries IsNewCreditNote.
                                        CreditNotesVM creditOld = new CreditNotesVM();
                                        creditOld.CreditNoteNumber = UsedCreditNoteNumber;
                                        creditOld.CreditNotePaidAmount = CreditNotePaidAmount;
                                        creditOld.RestAmount = CreditNoteRestAmount;
                                        creditOld.IsGiveCash = IsGiveCash;
                                        creditOld.IsCreditNotePayment = true;
                                        creditOld.ExpiryDate = CreditNoteExpiryDate;
                                        creditOld.IsNewCreditNote = IsNewCreditNote;
                                        creditOld.OriginalAmount = CreditNoteOriginalAmount;
                                        _listCreditNotes.Add(creditOld);

                                        #endregion
                                    }


                                    // The summary block is a three-column grid with star widths
                                    // 2:3:4 and two equal rows. Row 0 holds the caption across
                                    // columns 0–1 and the amount right-aligned in column 2, and
                                    // row 1 holds a dashed separator across all three columns. The
                                    // block is appended to _spPaymentSummary, so each credit note
                                    // use adds one more block.
                                    Grid gridCreditNote = new Grid();

                                    #region Define Credit note Summary
                                    gridCreditNote.ColumnDefinitions.Add(new ColumnDefinition()
                                    {
                                        Width = new GridLength(2.0, GridUnitType.Star)
                                    });

                                    gridCreditNote.ColumnDefinitions.Add(new ColumnDefinition()
                                    {
                                        Width = new GridLength(3.0, GridUnitType.Star)
                                    });

                                    gridCreditNote.ColumnDefinitions.Add(new ColumnDefinition()
                                    {
                                        Width = new GridLength(4.0, GridUnitType.Star)
                                    });
                                    gridCreditNote.RowDefinitions.Add(new RowDefinition()
                                    {
                                        Height = new GridLength(2.0, GridUnitType.Star)
                                    });
                                    gridCreditNote.RowDefinitions.Add(new RowDefinition()
                                    {
                                        Height = new GridLength(2.0, GridUnitType.Star)
                                    });

                                    // Credit note
                                    Label creditNote = new Label();
                                    creditNote.SetValue(ContentControl.ContentProperty, _langDataVM.GetLangDictValue("CreditNotePaymentType", "CREDIT NOTE") + " :");
                                    creditNote.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Left);
                                    creditNote.SetValue(Grid.ColumnProperty, 0);
                                    creditNote.SetValue(Grid.ColumnSpanProperty, 2);
                                    creditNote.SetValue(Grid.RowProperty, 0);
                                    creditNote.Foreground = new SolidColorBrush(SearchBoxTextColor);
                                    gridCreditNote.Children.Add(creditNote);

                                    //// Amount
                                    Label amount = new Label();
                                    // The amount shown is the full amount taken from the note,
                                    // formatted with the current culture's "N" format: group
                                    // separators and the culture's default number of decimals.
                                    amount.SetValue(ContentControl.ContentProperty, fCreditNotePayment.ToString("N", CultureInfo.CurrentCulture));
                                    amount.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Right);
                                    amount.SetValue(Grid.ColumnProperty, 2);
                                    amount.SetValue(Grid.RowProperty, 0);
                                    amount.Foreground = new SolidColorBrush(SearchBoxTextColor);

                                    gridCreditNote.Children.Add(amount);

                                    Rectangle horizontalLine = new Rectangle();
                                    // Define the brush
                                    SolidColorBrush cellBorderColour = new SolidColorBrush(Colors.Gray);
                                    horizontalLine.Margin = new Thickness(5, 0, 0, 0);
                                    horizontalLine.Stroke = cellBorderColour;
                                    horizontalLine.StrokeThickness = 1; ;
                                    horizontalLine.Height = 1;
                                    // A dash array of 2 and 4 is measured in stroke widths. With
                                    // StrokeThickness 1 this draws 2-unit dashes with 4-unit gaps.
                                    horizontalLine.StrokeDashArray = new DoubleCollection() { 2, 4 };
                                    horizontalLine.SetValue(Grid.RowProperty, 1);
                                    horizontalLine.SetValue(Grid.ColumnProperty, 0);
                                    horizontalLine.SetValue(Grid.ColumnSpanProperty, 3);
                                    gridCreditNote.Children.Add(horizontalLine);
                                    _spPaymentSummary.Children.Add(gridCreditNote);

                                    #endregion

                                    // When the note pays more than is left, the payment's Amount
                                    // is capped at _leftToPay while PaidAmount keeps the full note
                                    // amount. For example, 150 left and a note paying 200 gives
                                    // Amount 150 and PaidAmount 200. Otherwise both fields equal
                                    // the note amount.
                                    if (fCreditNotePayment > _leftToPay)
                                    {
                                        #region credit note is more than pay

                                        PaymentVM newAmount = new PaymentVM();
                                        newAmount.PaymentType = _langDataVM.GetLangDictValue("CreditNotePaymentType", "CREDIT NOTE");
                                        newAmount.PaymentTypeId = PaymentTypesHandler.CreditNotePaymentTypeId;
                                        newAmount.Amount = _leftToPay;
                                        newAmount.PaidAmount = fCreditNotePayment;
                                        newAmount.ReferenceNumber = UsedCreditNoteNumber;

                                        _listPayment.Add(newAmount);

                                        // The journal event records the payment's Amount, which is
                                        // the capped value, under the current seller.
                                        ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalCreditNotesPayment.ToString(), "Credit note payment method.") + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + " " + newAmount.Amount.ToString("N", CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
                                        #endregion
                                    }
                                    else
                                    {
                                        #region credit note isn't more than pay

                                        PaymentVM paymentVM = new PaymentVM();
                                        paymentVM.Amount = fCreditNotePayment;
                                        paymentVM.PaidAmount = fCreditNotePayment;
                                        paymentVM.PaymentType = _langDataVM.GetLangDictValue("CreditNotePaymentType", "CREDIT NOTE");
                                        paymentVM.PaymentTypeId = PaymentTypesHandler.CreditNotePaymentTypeId;
                                        paymentVM.ReferenceNumber = UsedCreditNoteNumber;
                                        _listPayment.Add(paymentVM);

                                        ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalCreditNotesPayment.ToString(), "Credit note payment method.") + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + " " + paymentVM.Amount.ToString("N", CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
                                        #endregion
                                    }

                                    // The full note amount is subtracted here, not the capped one,
                                    // so _leftToPay can go negative. In the 150/200 example it
                                    // becomes -50 while _totalPaid rises by 200. TotalPaid is the
                                    // display string for _totalPaid.
                                    _leftToPay = _leftToPay - fCreditNotePayment;
                                    _totalPaid = _totalPaid + fCreditNotePayment;

                                    TotalPaid = _totalPaid.ToString("N");

                                    // For give-cash, the alert shows the note's remaining balance
                                    // as an absolute value rounded to a whole number and then
                                    // formatted with "N". For example, -49.6 becomes 50, shown as
                                    // "50.00" in a culture with two decimals. The message text
                                    // comes from the language dictionary, with remAmount as its
                                    // parameter.
                                    if (IsGiveCash)
                                    {
                                        // Return the balance of the credit note to the customer as cash
                                        // Show pop up for the credit note balance 
                                        string remAmount = Math.Round(Math.Abs(CreditNoteRestAmount), 0).ToString("N", CultureInfo.CurrentCulture);

                                        UcAlertMessageBox creditNoteBalanceAsCash = new UcAlertMessageBox(_langDataVM.GetLangDictValueWithParameters("msgReturnCreditNoteBalanceAsCash", String.Format("Return the balance of the credit note to the customer: {0}", 0), remAmount), true);
                                        creditNoteBalanceAsCash.ShowDialog();
                                    }

                                    // UpdateOrderView runs only after the lists and totals are
                                    // updated, so the screen reflects the new payment.
                                    UpdateOrderView();
                                }
                            }
                        }
                        else
                        {
                            UcAlertMessageBox ucMessageBox = new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgEnterProperAmount", "Please enter proper amount."), true);
                            ucMessageBox.ShowDialog();
                        }
                    }
                    else
                    {
                        UcAlertMessageBox ucMessageBox = new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgInternetConnectionNotAvailable", "Internet connection is not available.!"), true);
                        ucMessageBox.ShowDialog();
                    }
                }
                else
                {
                    UcAlertMessageBox ucMessageBox = new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgOrderWithoutCustNotAllowed", "Customer name is mandatory to create an order!"), true);
                    ucMessageBox.ShowDialog();
                }
            }
            catch (Exception excp)
            {
                AppLog.Error("RestaurantSalesViewModel", "CreditNotePaymentCommandExecute", excp.ToString(), "");
            }
        }

        /// <summary>
        /// Any exception from SplitBillByProductsCommandExecute is logged here instead of reaching
        /// the caller.
        /// </summary>
        private void OpenSplitBillByProducts()
        {
            try
            {
                SplitBillByProductsCommandExecute();
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "OpenSplitBillByProducts", ex.ToString());
            }
        }

        /// <summary>
		///  Navigate to Regular Payment screen
		/// </summary>
        private void PaymentCommandExecute(bool isQuickPayment = false)
        {
            try
            {
                // The journal entry for opening the regular payment screen is written first, so it
                // is recorded even when validation or the checks below stop the method. The ??
                // turns a null dictionary value into an empty text.
                ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalRegularPaymentScreen.ToString(), "Regular payment screen") ?? string.Empty, UserInfoDTO.SellerId);


                // PaymentValidation and the print-and-go flag are checked before the customer
                // rule. A running print job shows a wait message and aborts.
                if (!PaymentValidation())
                {
                    return;
                }

                if (_isPrintNGoInProcess)
                {
                    new UcAlertMessageBox(_langDataVM.GetLangDictValue("PrintNGoInProcess", "Please wait until printing is completed."), true).ShowDialog();
                    return;
                }

                // This is the same customer rule as in the credit note flow. When it fails, the
                // mandatory-customer alert at the end is shown.
                if (!PosHandler.IsAllowAddCustomer || PosHandler.IsAllowAddCustomer && !string.IsNullOrEmpty(SelectedBasketsViewModel.SelectedBasket.CustomerName))
                {
                    // The clear-cart timer is stopped and the modified and card-pressed flags are
                    // reset before the TotalPay branch, so this happens for sales, returns and
                    // zero-total orders alike.
                    StopTimerClearCart();
                    _isModifiedValue = false;
                    _isCardButtonPressed = false;
                    // TotalPay chooses the path. A positive value opens payment, a negative value
                    // runs a sales return, and zero with a non-empty basket closes the order with
                    // a zero cash payment. Zero with an empty basket does nothing further.
                    if (SelectedBasketsViewModel.SelectedBasket.TotalPay > 0)
                    {
                        // For a basket tied to a table with a board option, the table must accept
                        // interaction and take the immutable lock. If either check fails, the
                        // method returns before anything below changes. After locking, the table's
                        // option is set to RegularSales.
                        if (SelectedBasketsViewModel.SelectedBasket.CartTableObject?.BoardOption != null)
                        {
                            var boardManagementViewModel = new ViewModelLocator().BoardManagementViewModel;
                            if (!boardManagementViewModel
                                .IsBoardInteractionCanBeDone(SelectedBasketsViewModel.SelectedBasket.CartTableObject
                                    .TableId))
                            {
                                return;
                            }

                            if (!boardManagementViewModel.TrySetImmutableLockForTable(
                                SelectedBasketsViewModel.SelectedBasket.CartTableObject.TableId, true, false))
                            {
                                return;
                            }

                            // for the immutablelock which  is globally set when the board open we override it as a specific table option 
                            SelectedBasketsViewModel.SelectedBasket.CartTableObject.BoardOption = BoardOptions.RegularSales;
                        }

                        //smartwaves
                        if (ModulesHandler.IsActiveSmartWaves && !isQuickPayment)
                        {
                            // With SmartWaves active and not a quick payment, SmartWaves logic
                            // runs for the basket's customer, with ApplySmartWavesDiscount passed
                            // in as its callback. When it yields a phone number, the customer with
                            // that number is looked up and made the basket's current customer, and
                            // the seller info is refreshed.
                            SmartWavesClass = new SmartWavesBase(ApplySmartWavesDiscount, SelectedBasketsViewModel.SelectedBasket.ListTileProduct);
                            SmartWavesClass.SmartWavesLogic(SelectedBasketsViewModel.SelectedBasket.CustomerUuid, "");
                            string phoneNumber = SmartWavesClass.CustomerPhoneNumber;
                            if (!string.IsNullOrEmpty(phoneNumber))
                            {
                                var customerInfo = _salesOrderModel.GetCustomerDetails(phoneNumber);

                                SelectedBasketsViewModel.SetCustomerToCurrent(customerInfo.CustomerUuid, customerInfo.CustomerName);
                                UpdateSellerInfo();
                            }
                        }

                        // The customer display receives TotalPay for both of its amount arguments.
                        if (PosHandler.UseCustomerDisplay)
                        {
                            var openCustomerDisplay = CustomerDisplayHandler.SendToDisplay(SelectedBasketsViewModel.SelectedBasket.TotalPay, SelectedBasketsViewModel.SelectedBasket.TotalPay, false);
                        }

                        // One line with a negative quantity is enough to switch the basket into
                        // return mode, and the loop stops at the first such line.
                        foreach (var i in SelectedBasketsViewModel.SelectedBasket.ListTileProduct)
                        {
                            if (i.Quantity < 0)
                            {
                                SelectedBasketsViewModel.SelectedBasket.ChangeReturnMode(true);
                                break;
                            }
                        }

                        // ToPay holds the total as a two-decimal string and TxtAmount holds the
                        // decimal total. CreditNotePaymentCommandExecute later reads both.
                        ToPay = SelectedBasketsViewModel.SelectedBasket.Total.ToString("N2");
                        TxtAmount = SelectedBasketsViewModel.SelectedBasket.Total;

                        // Gift card and credit note handling, payment type visibility and the
                        // payment grid are set up in that order, after the totals are in place.
                        ManageGiftCardsAndCreditNotes();

                        PaymentTypesVisibilitySetup();

                        VisibleGridPayment();

                        // Customer voucher payment is switched off for baskets with prefilled
                        // vouchers, and Vipps payments are switched off when there is no internet.
                        // Each line can only turn its flag off, never on.
                        IsEnableCustomerVoucherPayment = IsEnableCustomerVoucherPayment && !SelectedBasketsViewModel.SelectedBasket.IsHavePrefillVouchers;
                        IsEnabledVippsPayments = IsEnabledVippsPayments && ApplicationVariables.IsInternetAvailable;

                    }
                    else if (SelectedBasketsViewModel.SelectedBasket.TotalPay < 0)
                    {
                        #region Sales Return

                        // The original order for the return may be null, and ReturnIsValid decides
                        // whether that is acceptable.
                        OrderDTO returnOrder = GetReturnOrderInfo()?.order_info;
                        if (!ReturnIsValid(returnOrder))
                        {
                            return;
                        }

                        // When the basket has a customer and an original order was found, the two
                        // customers must match. If the original order has no customer_info, the
                        // null-conditional gives null and the comparison is true, so the return is
                        // rejected.
                        if (SelectedBasketsViewModel.SelectedBasket.CustomerUuid != default(Guid) && returnOrder != null
                            && SelectedBasketsViewModel.SelectedBasket.CustomerUuid != returnOrder.customer_info
                            ?.customerUuid)
                        {
                            MessageBoxManager.ShowAlertDialog("invalidCustomer", "The customer is not valid.");
                            return;
                        }


                        // The return payment dialog lists the types from GetListOfPaymentTypes for
                        // the original order. Only a true dialog result continues, and false or
                        // null leave the basket as it is.
                        ReturnPaymentMethodsView paymentMethodsView
                            = new ReturnPaymentMethodsView(GetListOfPaymentTypes(returnOrder));
                        var res = paymentMethodsView.ShowDialog();
                        if (res == true)
                        {
                            // The dialog's result string is split on '~'. Element 0 is parsed as
                            // the payment type id, and element 1 is the type text. A non-numeric
                            // first element throws, as does a missing second element in branches
                            // that read it, and the outer catch logs both.
                            string[] result
                                = paymentMethodsView.strReturnPaymentMethodDetails.Split(new[] { '~' });
                            // The amount allowed for the chosen type is checked against the
                            // original order before any branch runs.
                            if (!ReturnAmountByTypeValidate(returnOrder, Convert.ToInt32(result[0])))
                            {
                                return;
                            }

                            // A cash refund records TotalPay, negative on this path, as both
                            // Amount and PaidAmount. It then switches to return mode linked to the
                            // original receipt, opens the cash drawer and closes the order as a
                            // return.
                            if (Convert.ToInt32(result[0]) == PaymentTypesHandler.CashPaymentTypeId)
                            {
                                var paymentVM = new PaymentVM
                                {
                                    PaymentType = _langDataVM.GetLangDictValue("CashPaymentType", "CASH"),
                                    PaymentTypeId = PaymentTypesHandler.CashPaymentTypeId,
                                    Amount = SelectedBasketsViewModel.SelectedBasket.TotalPay,
                                    PaidAmount = SelectedBasketsViewModel.SelectedBasket.TotalPay
                                };
                                _listPayment.Add(paymentVM);

                                SelectedBasketsViewModel.SelectedBasket.ChangeReturnMode(true, returnOrder?.receiptNumber);
                                var drawerOpenResult = CoreHelper.OpenCashDrawer();

                                CloseOrderView(isReturn: true);
                            }
                            else if (Convert.ToInt32(result[0]) == PaymentTypesHandler.GiftVoucherPaymentTypeId)
                            {
                                // A gift voucher refund issues a new gift card for the negated
                                // basket Total, flagged as a return-to-gift-card and made global
                                // according to PosHandler. The order is then closed, and a journal
                                // event records the card's value.
                                string giftCardNumber = NewRandomGiftCardNumberString();
                                var giftCardsVM = new GiftCardsVM
                                {
                                    OriginalAmount = -SelectedBasketsViewModel.SelectedBasket.Total,
                                    RestAmount = -SelectedBasketsViewModel.SelectedBasket.Total,
                                    GiftCardNumber = giftCardNumber,
                                    IsNewGiftCard = false,
                                    IsGiveCash = false,
                                    IsProductGiftCard = false,
                                    IsGlobal = PosHandler.GiftCardIsGlobal,
                                    IsReturnToGiftCard = true
                                };
                                _listGiftCards.Add(giftCardsVM);
                                SelectedBasketsViewModel.SelectedBasket.ChangeReturnMode(true, returnOrder?.receiptNumber);
                                CloseOrderView(isReturn: true);
                                ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalGiftCardAddedToCart.ToString(), "Gift card is added to cart.") + " " + _langDataVM.GetLangDictValue("GiftCardValue", "Gift card value") + ": " + giftCardsVM.OriginalAmount.ToString("N", CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
                            }
                            else if (Convert.ToInt32(result[0]) == PaymentTypesHandler.CreditNotePaymentTypeId)
                            {
                                // This uses the same number scheme and uniqueness loop as the
                                // credit note payment. The note is created with both its original
                                // and its remaining amount equal to the negated basket Total.
                                string newCreditNoteNumber = string.Empty;
                                do
                                {
                                    int creditNoteNumber = NextCreditNoteSequence(1, 99999999);
                                    newCreditNoteNumber = "2" + PosHandler.PosNumber
                                                              + creditNoteNumber.ToString().PadLeft(8, '0');
                                } while (_salesOrderModel.IsCreditNoteNumberExists(newCreditNoteNumber.Trim()) || _listTempNumbers.Contains(newCreditNoteNumber));

                                CreditNotesVM creditNotesVM = new CreditNotesVM();
                                creditNotesVM.CreditNoteNumber = newCreditNoteNumber;
                                creditNotesVM.OriginalAmount = -SelectedBasketsViewModel.SelectedBasket.Total;
                                creditNotesVM.RestAmount = -SelectedBasketsViewModel.SelectedBasket.Total;
                                _listCreditNotes.Add(creditNotesVM);
                                SelectedBasketsViewModel.SelectedBasket.ChangeReturnMode(true, returnOrder?.receiptNumber);
                                CloseOrderView(isReturn: true);
                                ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalCreditNotesGenerated.ToString(), "Credit note is generated.") + " " + _langDataVM.GetLangDictValue("CreditNoteValue", "Credit Note value") + ": " + creditNotesVM.OriginalAmount.ToString("N", CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
                            }
                            else if (Convert.ToInt32(result[0]) == PaymentTypesHandler.CardPaymentTypeId)
                            {
                                //IDB ->  TERMINAL/Terminal (Manual)
                                if (result[1].Equals("Terminal (Manual)"))
                                {
                                    // A manual terminal refund is matched on the exact text
                                    // "Terminal (Manual)" in result[1]. It is recorded with
                                    // IsTerminalManual and closes the order at once, without
                                    // contacting a terminal.
                                    PaymentVM paymentVM = new PaymentVM();
                                    paymentVM.PaymentType = _langDataVM.GetLangDictValue("TerminalPaymentType", "TERMINAL");
                                    paymentVM.PaymentTypeId = PaymentTypesHandler.CardPaymentTypeId;
                                    paymentVM.Amount = SelectedBasketsViewModel.SelectedBasket.Total;
                                    paymentVM.PaidAmount = SelectedBasketsViewModel.SelectedBasket.Total;
                                    paymentVM.IsTerminalManual = true;
                                    _listPayment.Add(paymentVM);
                                    SelectedBasketsViewModel.SelectedBasket.ChangeReturnMode(true, returnOrder?.receiptNumber);
                                    CloseOrderView(isReturn: true);
                                    return;
                                }
                                else
                                {
                                    // An integrated terminal refund clears _bankAxept, resolves
                                    // the server for the configured operator and subscribes the
                                    // service events, then sends ReturnOrderTransaction with the
                                    // basket Total as both amounts. Verifone sends only when
                                    // CheckCardBrandAndMask passes. An unlisted operator, or a POS
                                    // without an integrated terminal, sends nothing. This branch
                                    // adds no payment and does not close the order view.
                                    if (PosHandler.IsIntegratedTerminal)
                                    {

                                        _bankAxept.Clear();

                                        var terminalSever = this.GetTerminalConnectionServerByOperator(PosHandler.TerminalOperator);
                                        SubscribePOSOnTerminalPaymentServiceEvents(terminalPaymentService);

                                        if (PosHandler.TerminalOperator == EnumTerminalOperators.baxi.ToString())
                                        {
                                            // Send Card Details and Initialize the Return Transaction 
						                    terminalPaymentService.ReturnOrderTransaction(terminalSever,SelectedBasketsViewModel.SelectedBasket.Total,SelectedBasketsViewModel.SelectedBasket.Total);
                                        }
                                        else if (PosHandler.TerminalOperator == EnumTerminalOperators.paypoint.ToString())
                                        {
                                            terminalPaymentService.ReturnOrderTransaction(terminalSever,SelectedBasketsViewModel.SelectedBasket.Total,SelectedBasketsViewModel.SelectedBasket.Total);
                                        }
                                        else if (PosHandler.TerminalOperator == EnumTerminalOperators.adyen.ToString())
                                        {
                                            // Send Card Details and Initialize the Return Transaction 
						                    terminalPaymentService.ReturnOrderTransaction(terminalSever, SelectedBasketsViewModel.SelectedBasket.Total, SelectedBasketsViewModel.SelectedBasket.Total);
                                        }
                                        else if (PosHandler.TerminalOperator == EnumTerminalOperators.verifone.ToString())
                                        {
                                            if (CheckCardBrandAndMask(returnOrder))
                                                terminalPaymentService.ReturnOrderTransaction(terminalSever, SelectedBasketsViewModel.SelectedBasket.Total, SelectedBasketsViewModel.SelectedBasket.Total);
                                        }
                                    }
                                }
                            }
                            else if (Convert.ToInt32(result[0]) == PaymentTypesHandler.InvoicePaymentTypeId)
                            {
                                if (returnOrder != null)
                                {
                                    // An invoice refund passes the original order's customer info
                                    // when an original order is known.
                                    InvoicePaymentCommandExecute(true, returnOrder.customer_info);
                                }
                                else
                                {
                                    InvoicePaymentCommandExecute(true);
                                }
                            }
                            else if (Convert.ToInt32(result[0]) == PaymentTypesHandler.VippsIntegratedPaymentTypeId)
                            {
                                // A Vipps refund needs internet access and a Vipps merchant serial
                                // number. If either is missing, an error is shown and the method
                                // stops.
                                if (!ApplicationVariables.IsInternetAvailable)
                                {
                                    new UcErrorMessageBox(_langDataVM.GetLangDictValue("msgInternetConnectionNotAvailable", "Internet connection is not available"), false).ShowDialog();
                                    return;
                                }

                                if (string.IsNullOrEmpty(ApplicationVariables.MerchantSerialNumberForVipps))
                                {
                                    new UcErrorMessageBox(_langDataVM.GetLangDictValue("VippsMsnNotEntered", "Merchant serial number for Vipps payments is not entered on BO"), false).ShowDialog();
                                    return;
                                }


                                // The refund targets the original order's integrated Vipps
                                // payment, found by payment type id. Without one, or with a blank
                                // reference number, the return cannot go through Vipps.
                                var vippsPayment = returnOrder?.payment_details?.FirstOrDefault(x => x.paymentMethodId == PaymentTypesHandler.VippsIntegratedPaymentTypeId);
                                if (string.IsNullOrWhiteSpace(vippsPayment?.referenceNumber))
                                {
                                    new UcErrorMessageBox(_langDataVM.GetLangDictValue("NullVippsOrderId", "You can't return this Order via Vipps. Vipps payment order id is empty"), false).ShowDialog();
                                    return;
                                }


                                // The amount goes to Vipps in minor units: the negated Total times
                                // 100, as an int. For example, a Total of -125.50 sends 12550.
                                var vippsResp = VippsIntegration.Vipps.RefundTransaction(
                                    vippsPayment?.referenceNumber,
                                    Convert.ToInt32(-SelectedBasketsViewModel.SelectedBasket.Total * 100)
                                );
                                if (vippsResp is VippsRefundTransactionResponse successResp)
                                {
                                    // On success the refunded amount is converted back from minor
                                    // units, so 12550 becomes 125.50, and recorded negated with
                                    // the Vipps order id as reference. A null TransactionInfo
                                    // makes the decimal cast throw, and the outer catch logs it.
                                    // An error response is shown through ShowVippsErrors, and any
                                    // other response type leaves the basket unchanged.
                                    var payedAmount = (decimal)successResp.TransactionInfo?.Amount / 100;
                                    var paymentVM = new PaymentVM()
                                    {
                                        Amount = -payedAmount,
                                        PaidAmount = -payedAmount,
                                        ReferenceNumber = successResp.OrderId,
                                        PaymentType = _langDataVM.GetLangDictValue("VippsPaymentType", "VIPPS"),
                                        PaymentTypeId = PaymentTypesHandler.VippsIntegratedPaymentTypeId
                                    };

                                    _listPayment.Add(paymentVM);
                                    SelectedBasketsViewModel.SelectedBasket.ChangeReturnMode(true, returnOrder?.receiptNumber);
                                    CloseOrderView(isReturn: true);
                                }
                                else if (vippsResp is VippsErrorResponse errorResp)
                                {
                                    ShowVippsErrors(errorResp);
                                }

                            }
                            else
                            {
                                //TipActive/TerminalPaySurcharge/Return Tip

                                PaymentVM paymentVM = new PaymentVM();
                                // Any other type is recorded generically, with the dialog's text
                                // as the type name and TotalPay as the amount. Return mode is set
                                // without the original receipt number.
                                paymentVM.PaymentType = result[1];
                                paymentVM.PaymentTypeId = Convert.ToInt32(result[0]);
                                paymentVM.Amount = SelectedBasketsViewModel.SelectedBasket.TotalPay;
                                paymentVM.PaidAmount = SelectedBasketsViewModel.SelectedBasket.TotalPay;
                                _listPayment.Add(paymentVM);

                                SelectedBasketsViewModel.SelectedBasket.ChangeReturnMode(true);

                                CloseOrderView(isReturn: true);
                            }
                        }

                        #endregion Sales Return
                    }
                    else if (SelectedBasketsViewModel.SelectedBasket.TotalPay == 0 && SelectedBasketsViewModel.IsBasketIsNotEmpty)
                    {
                        #region No Payment

                        // For a zero-total order, a cash payment with PaidAmount zero is added and
                        // the order is closed as a normal sale.
                        var paymentVM = new PaymentVM()
                        {
                            PaidAmount = SelectedBasketsViewModel.SelectedBasket.TotalPay,
                            PaymentType = _langDataVM.GetLangDictValue("CashPaymentType", "CASH"),
                            PaymentTypeId = PaymentTypesHandler.CashPaymentTypeId
                        };
                        _listPayment.Add(paymentVM);
                        CloseOrderView(isReturn: false);
                        #endregion
                    }
                }
                else
                {
                    UcAlertMessageBox ucMessageBox = new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgOrderWithoutCustNotAllowed", "Customer name is mandatory to create an order!"), true);
                    ucMessageBox.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "PaymentCommandExecute", ex.ToString());
            }
        }



        /// <summary>
        /// Draws a uniform random integer in [minValue, maxValue) from a cryptographic generator,
        /// using rejection sampling so the modulo step adds no bias. maxValue must be greater than
        /// minValue. Equal values make range zero, and the modulo then throws
        /// DivideByZeroException.
        /// </summary>
        private static int NextCreditNoteSequence(int minValue, int maxValue)
        {
            uint range = (uint)(maxValue - minValue);
            // limit is the largest multiple of range that is not above uint.MaxValue. For range
            // 99999998 it is 42 × 99999998 = 4199999916. Raw values at or above it are drawn
            // again, so each remainder appears exactly 42 times.
            uint limit = uint.MaxValue - uint.MaxValue % range;
            byte[] buffer = new byte[4];
            using (var rng = RandomNumberGenerator.Create())
            {
                uint value;
                do
                {
                    rng.GetBytes(buffer);
                    value = BitConverter.ToUInt32(buffer, 0);
                } while (value >= limit);
                // With the callers' arguments (1, 99999999) the result lies in 1..99999998, which
                // always fits the 8-digit padding.
                return (int)(minValue + value % range);
            }
        }

        /// <summary>
        /// Reports whether the order has at least one payment with the Vipps tips payment type id.
        /// A null order_info or payment_details makes the call throw.
        /// </summary>
        private bool IsVippsPaymentWithTips(OrderInfoClass returnOrderInfo)
        {
            return returnOrderInfo.order_info.payment_details.Count(x =>
                       x.paymentMethodId == PaymentTypesHandler.TipsVippsIntegratedPaymentTypeId) > 0;

        }

        #endregion
    }
}
