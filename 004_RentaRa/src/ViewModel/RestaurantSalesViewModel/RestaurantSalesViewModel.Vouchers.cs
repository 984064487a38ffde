/*
 * Runs the gift card and customer voucher flows of the restaurant sales screen: it sells gift
 * cards and prefill vouchers as cart lines, pays the current order with a gift card or a customer
 * voucher, checks gift card values, and adds a product picked from search results. Each dialog is
 * set up through the view models of a new ViewModelLocator, and its outcome is read back from this
 * view model's properties (UsedGiftCardNumber, GiftCardPaidAmount, CustomerVoucherPaidAmount,
 * GiftCardAmount) after ShowDialog returns. An accepted payment adds a PaymentVM to _listPayment
 * and a reference to _listTempNumbers, lowers _leftToPay, raises _totalPaid, writes a journal
 * event and refreshes the order view. Exceptions are written to AppLog and not rethrown.
 */
using RentaRa.Common;
using RentaRa.Common.Enums;
using RentaRa.Model.VM;
using RentaRa.ViewModel.Basket;
using RentaRa.ViewModel.RestaurantSalesViewModel.Helpers;
using RentaRa.ViewModel.ViewModel;
using RentaRa.Views;
using RentaRa.Views.UserControls;
using TelreVo;
using TelreVo.DAO;
using TelreVo.DTO;
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Metadata.Edm;
using System.Globalization;
using System.Linq;
using System.Printing;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Messaging;
using System.Security.Cryptography;
using System.Security.Policy;
using System.Security.RightsManagement;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Windows.Shell;
using static RentaRa.ViewModel.ViewModel.LanguageDataViewModel;
using System.Windows.Media.TextFormatting;
using Microsoft.Win32;


namespace RentaRa.ViewModel.RestaurantSalesViewModel
{
    public partial class RestaurantSalesViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        #region commands
        /// <summary>
        /// Adds the row selected in the search results grid to the basket through BaseAddProduct,
        /// then resets the search state so the next product can be typed at once; with no selected
        /// row it returns and changes nothing.
        /// </summary>
        private void SearchSelectionChangedCommandExecute(object sender)
        {
            try
            {
                var selectedProduct = (TilesVM)_dgSearchResults.SelectedItem;

                if (selectedProduct == null)
                {
                    return;
                }

                BaseAddProduct(new List<TilesVM> { selectedProduct });

                // Search text, results panel and category filter are cleared only after the
                // product is added, so a failure in BaseAddProduct leaves the search as it was.
                TxtSearch = string.Empty;

                HideSearchResultsPanel();
                _cmbCategories.SelectedValue = null;
                SetFocusOnTxtSearch();
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "SearchSelectionChangedCommandExecute", ex.ToString(), "");
            }
        }
        /// <summary>
        /// Pays part or all of the order with a gift card. The checks run in order: customer name
        /// when customers are required, internet access, then a non-zero TxtAmount. If the gift
        /// card dialog leaves a card number and a positive paid amount, the card is recorded, a
        /// summary entry and a payment line are added, and the running totals are updated.
        /// </summary>
        private void GiftCardPaymentCommandExecute()
        {
            try
            {
                // When PosHandler.IsAllowAddCustomer is set, an order needs a customer name, so
                // the payment is refused before any network check.
                if (PosHandler.IsAllowAddCustomer && string.IsNullOrEmpty(SelectedBasketsViewModel.SelectedBasket.CustomerName))
                {
                    UcAlertMessageBox ucAlert = new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgOrderWithoutCustNotAllowed", "Customer name is mandatory to create an order!"), true, "");
                    ucAlert.ShowDialog();
                    return;
                }
                if (RentaRa.Common.CoreHelper.IsInternetAccessAvailable(true))
                {
                    DebugText = string.Empty;
                    DebugVisibility = "Collapsed";
                    CancelPaymentVisibility = "Collapsed";
                    // A zero TxtAmount skips the dialog and shows the "enter proper amount" alert
                    // from the else branch.
                    if (TxtAmount != 0)
                    {
                        try
                        {
                            Math.Abs(TxtAmount);
                        }
                        catch (Exception ex)
                        {
                            UcAlertMessageBox ucAlert = new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgEnterProperAmount", "Please enter proper amount."), true, "");
                            ucAlert.ShowDialog();
                            AppLog.Error("RestaurantSalesViewModel", "GiftCardPaymentCommandExecute", ex.ToString(), "");
                            return;
                        }
                        decimal totalPrice;
                        // TotalPaid holds the "N"-formatted string written below, so it is parsed
                        // back with CoreHelper.ConvertToDecimal; e.g. basket Total 500 and
                        // TotalPaid "200.00" give 300.
                        if (!string.IsNullOrWhiteSpace(TotalPaid))
                        {
                            totalPrice = Convert.ToDecimal(SelectedBasketsViewModel.SelectedBasket.Total) - RentaRa.Common.CoreHelper.ConvertToDecimal(TotalPaid);
                        }
                        else
                        {
                            totalPrice = Convert.ToDecimal(SelectedBasketsViewModel.SelectedBasket.Total);
                        }

                        // The dialog's view model is filled before the view is constructed.
                        // OrderPayAmount comes from ToPay, and ListTempNumbers receives the
                        // numbers already used in this order.
                        ViewModelLocator locator = new ViewModelLocator();
                        locator.UseGiftCardsViewModel.OrderPayAmount = Convert.ToDecimal(ToPay);
                        locator.UseGiftCardsViewModel.PaymentPageTitle = "MainSalesScreen";
                        locator.UseGiftCardsViewModel.ListTempNumbers = _listTempNumbers;

                        UseGiftCardsView giftCardView = new UseGiftCardsView();
                        giftCardView.ShowDialog();

                        // Nothing is recorded unless the dialog left both a card number and a paid
                        // amount above zero.
                        if ((!string.IsNullOrEmpty(UsedGiftCardNumber)) && (GiftCardPaidAmount > 0))
                        {
                            GiftCardsVM gift = new GiftCardsVM();
                            gift.GiftCardNumber = UsedGiftCardNumber;
                            gift.GiftCardPaidAmount = GiftCardPaidAmount;
                            gift.OriginalAmount = GiftCardOriginalAmount;
                            gift.RestAmount = GiftCardRestAmount;
                            gift.IsGiveCash = IsGiveCash;
                            gift.IsNewGiftCard = IsNewGiftCard;
                            gift.ExpiryDate = GiftCardExpiryDate;
                            gift.Comment = GiftCardComment;
                            gift.OrderUuid = GiftCardOrderUuid;
                            // _listGiftCards keeps the card details (rest amount, give-cash and
                            // new-card flags, expiry, order uuid) next to the payment line, and
                            // the number goes to _listTempNumbers, which the next gift card dialog
                            // receives.
                            _listGiftCards.Add(gift);
                            _listTempNumbers.Add(UsedGiftCardNumber);

                            decimal paidGiftCardAmount = GiftCardPaidAmount;

                            #region For Summary

                            //Duplicate view for Summary
                            var grid = new Grid();

                            // Star columns 2:3:4 split the width in ninths; a 900 px wide panel
                            // gives 200, 300 and 400 px, with the label spanning the first two
                            // columns and the amount right-aligned in the third.
                            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
                            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) });

                            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });
                            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });

                            //First Row
                            //---------
                            Label textBlockPaymentType = new Label();
                            textBlockPaymentType.SetValue(ContentControl.ContentProperty, _langDataVM.GetLangDictValue("GiftCardPaymentType", "GIFT CARD") + " :");
                            textBlockPaymentType.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Left);
                            textBlockPaymentType.SetValue(Grid.ColumnProperty, 0);
                            textBlockPaymentType.SetValue(Grid.ColumnSpanProperty, 2);
                            textBlockPaymentType.SetValue(Grid.RowProperty, 0);
                            textBlockPaymentType.Foreground = new SolidColorBrush(SearchBoxTextColor);
                            grid.Children.Add(textBlockPaymentType);

                            Label textBlockAmount = new Label();
                            textBlockAmount.SetValue(ContentControl.ContentProperty, paidGiftCardAmount.ToString("N", CultureInfo.CurrentCulture));
                            textBlockAmount.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Right);
                            textBlockAmount.SetValue(Grid.ColumnProperty, 2);
                            textBlockAmount.SetValue(Grid.RowProperty, 0);
                            textBlockAmount.Foreground = new SolidColorBrush(SearchBoxTextColor);
                            grid.Children.Add(textBlockAmount);

                            //Separator row
                            System.Windows.Shapes.Rectangle separator = new System.Windows.Shapes.Rectangle();
                            // Dash array { 2, 4 } is in stroke-thickness units, so at thickness 1
                            // it draws 2 px dashes with 4 px gaps across all three columns of row
                            // 1.
                            SolidColorBrush br = new SolidColorBrush(Colors.Gray);
                            separator.Margin = new Thickness(5, 0, 0, 0);
                            separator.Stroke = br;
                            separator.StrokeThickness = 1;
                            separator.Height = 1;
                            separator.StrokeDashArray = new DoubleCollection() { 2, 4 };
                            separator.SetValue(Grid.RowProperty, 1);
                            separator.SetValue(Grid.ColumnProperty, 0);
                            separator.SetValue(Grid.ColumnSpanProperty, 3);
                            grid.Children.Add(separator);

                            // Each gift card payment appends its own grid to _spPaymentSummary, so
                            // entries stack in payment order.
                            _spPaymentSummary.Children.Add(grid);

                            System.Windows.Shapes.Rectangle separator2 = new System.Windows.Shapes.Rectangle();
                            SolidColorBrush br2 = new SolidColorBrush(Colors.Gray);
                            separator2.Margin = new Thickness(5, 0, 0, 0);
                            separator2.Stroke = br2;
                            separator2.StrokeThickness = 1;
                            separator2.Height = 1;
                            separator2.StrokeDashArray = new DoubleCollection() { 2, 4 };
                            separator2.SetValue(Grid.RowProperty, 1);
                            separator2.SetValue(Grid.ColumnProperty, 0);
                            separator2.SetValue(Grid.ColumnSpanProperty, 3);
                            grid.Children.Add(separator2);

                            #endregion For Summary

                            #region For savecancel

                            // When the card pays more than is left, Amount is capped at _leftToPay
                            // while PaidAmount keeps the full card amount; e.g. 150 left and a 200
                            // card give Amount 150 and PaidAmount 200, and the journal logs 150.
                            if (paidGiftCardAmount > _leftToPay)
                            {
                                PaymentVM paymentGiftCard = new PaymentVM();
                                paymentGiftCard.PaymentType = _langDataVM.GetLangDictValue("GiftCardPaymentType", "GIFT CARD");
                                paymentGiftCard.PaymentTypeId = PaymentTypesHandler.GiftVoucherPaymentTypeId;
                                paymentGiftCard.Amount = _leftToPay;
                                paymentGiftCard.PaidAmount = paidGiftCardAmount;
                                paymentGiftCard.ReferenceNumber = UsedGiftCardNumber;
                                _listPayment.Add(paymentGiftCard);

                                //Add journal event about gift card payment
                                ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(
                                    EnumJournalEventText.JournalGiftCardPayment.ToString(), "Gift card payment method.") + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + " "
                                    + paymentGiftCard.Amount.ToString("N", CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
                            }
                            else
                            {
                                // When the card covers no more than what is left, Amount and
                                // PaidAmount both carry the card amount.
                                PaymentVM paymentGiftCard = new PaymentVM();
                                paymentGiftCard.Amount = paidGiftCardAmount;
                                paymentGiftCard.PaidAmount = paidGiftCardAmount;
                                paymentGiftCard.PaymentType = _langDataVM.GetLangDictValue("GiftCardPaymentType", "GIFT CARD");
                                paymentGiftCard.PaymentTypeId = PaymentTypesHandler.GiftVoucherPaymentTypeId;
                                paymentGiftCard.ReferenceNumber = UsedGiftCardNumber;
                                _listPayment.Add(paymentGiftCard);

                                //Add journal event about gift card payment
                                ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(
                                    EnumJournalEventText.JournalGiftCardPayment.ToString(), "Gift card payment method.") + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + " "
                                    + paymentGiftCard.Amount.ToString("N", CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
                            }

                            #endregion For savecancel

                            // The full card amount is subtracted even when it was capped above, so
                            // in the 150/200 case _leftToPay becomes -50 and _totalPaid rises by
                            // 200.
                            _leftToPay -= paidGiftCardAmount;
                            _totalPaid += paidGiftCardAmount;

                            TotalPaid = _totalPaid.ToString("N", CultureInfo.CurrentCulture);

                            // The balance alert shows GiftCardRestAmount as a positive whole
                            // number: Math.Round on a decimal rounds half to even, so -37.60 shows
                            // 38 and 36.50 shows 36.
                            if (IsGiveCash)
                            {
                                UcAlertMessageBox alert = new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgReturnGiftCardBalanceAsCash",
                                    "Return the balance of the gift card to the customer: ") + Math.Round(Math.Abs(GiftCardRestAmount), 0).ToString("N", CultureInfo.CurrentCulture), true, "");
                                alert.ShowDialog();
                            }

                            UpdateOrderView();
                        }
                    }
                    else
                    {
                        UcAlertMessageBox ucAlert = new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgEnterProperAmount", "Please enter proper amount."), true, "");
                        ucAlert.ShowDialog();
                    }
                }
                else
                {
                    UcAlertMessageBox ucAlert = new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgInternetConnectionNotAvailable", "Internet connection is not available.!"), true, "");
                    ucAlert.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "GiftCardPaymentCommandExecute", ex.ToString(), "");
            }
        }

        /// <summary>
        /// Pays with a customer voucher. With isWithCutomerVoucherCode false, the voucher of the
        /// basket's customer is fetched from the server, the part already used in this order is
        /// subtracted, and UseCustomerVoucherIfCustomerView opens. With true,
        /// UseCustomerVoucherView opens with no server lookup here. Both paths end in the same
        /// step, which books CustomerVoucherPaidAmount when it is positive.
        /// </summary>
        private void CustomerVoucherPaymentProcess(bool isWithCutomerVoucherCode)
        {
            try
            {
                if (RentaRa.Common.CoreHelper.IsInternetAccessAvailable(true))
                {
                    DebugText = string.Empty;
                    DebugVisibility = "Collapsed";
                    CancelPaymentVisibility = "Collapsed";

                    ViewModelLocator locator = new ViewModelLocator();

                    if (TxtAmount != 0)
                    {
                        decimal enteredVoucherAmount = default(decimal);
                        decimal newLeftToPay = default(decimal);

                        try
                        {
                            // A negative entry is used as its magnitude, so -100 is taken as 100.
                            enteredVoucherAmount = Math.Abs(TxtAmount);
                            newLeftToPay = _leftToPay - enteredVoucherAmount;

                            // Refuses amounts that would leave a non-zero remainder under 0.5
                            // either way; with 100.30 left, 100 gives 0.30 and is refused, 100.30
                            // gives exactly 0 and 99 gives 1.30, and both of those are accepted.
                            if ((newLeftToPay > 0 && newLeftToPay < 0.5m) || (newLeftToPay < 0 && newLeftToPay > -0.5m))
                            {
                                UcAlertMessageBox alert = new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgIncreaseDecreaseValue",
                                    "Incorrect rest of the balance after the transaction. Please increase or decrease the value of the payment"), false, "");
                                alert.ShowDialog();
                                return;
                            }
                        }
                        catch (Exception ex)
                        {
                            UcAlertMessageBox ucAlert = new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgEnterProperAmount", "Please enter proper amount."), true, "");
                            ucAlert.ShowDialog();
                            AppLog.Error("RestaurantSalesViewModel", "CustomerVoucherPaymentProcessIfCustomer", ex.ToString(), "");
                            return;
                        }
                        if (!isWithCutomerVoucherCode)
                        {

                            CustomerVoucherInfoClass syncResponse = new CustomerVoucherInfoClass();
                            // A token is requested only when none is stored. An isUnauthorized
                            // response triggers one more token request and a single retry; a
                            // second failure falls through to the status check.
                            if (string.IsNullOrEmpty(ApplicationVariables.AccessToken))
                            {
                                RentaRa.Common.CommonSettings.GetAccessToken("", "");
                            }
                            syncResponse = this._syncClass.ReceiveCustomerVoucherInfo(string.Empty,
                            SelectedBasketsViewModel.SelectedBasket.CustomerUuid, ApplicationVariables.AccessToken, ApplicationVariables.ApiUrl,
                            ApplicationVariables.ApiHeaderName,
                            ApplicationVariables.ApiHeaderValuePrefix, false);

                            if (syncResponse.isUnauthorized)
                            {
                                RentaRa.Common.CommonSettings.GetAccessToken("", "");
                                syncResponse = this._syncClass.ReceiveCustomerVoucherInfo(string.Empty,
                                SelectedBasketsViewModel.SelectedBasket.CustomerUuid, ApplicationVariables.AccessToken, ApplicationVariables.ApiUrl,
                                ApplicationVariables.ApiHeaderName,
                                ApplicationVariables.ApiHeaderValuePrefix, false);
                            }

                            // A response whose status is not true shows the server's message and
                            // stops without opening the dialog.
                            if (syncResponse.status == true)
                            {
                                // Adds up the PaidAmount of customer voucher payments already in
                                // _listPayment whose ReferenceNumber is one of this customer's
                                // voucher codes, so a balance split over several payments is not
                                // spent twice; e.g. voucherValue 500 with 300 already applied
                                // leaves 200, and 500 applied leaves 0.
                                var existingVoucherCodes = _listPayment
              .Where(x => x.PaymentTypeId == RentaRa.Common.PaymentTypesHandler.CustomerVoucherPaymentTypeId)
              .Where(x => syncResponse.customer_info.customer_vouchers.Any(y => y.voucherCode == x.ReferenceNumber))
              .Sum(x => x.PaidAmount);

                                var remainingVoucherValue = syncResponse.voucherValue - existingVoucherCodes;
                                // A remaining value of zero or less stops here with "No voucher
                                // balance", so the dialog never opens for an exhausted voucher.
                                if(remainingVoucherValue <= 0)
                                {
                                    UcAlertMessageBox alert = new UcAlertMessageBox(_langDataVM.GetLangDictValue("NoVoucherBalance", "No voucher balance"), true, "");
                                    alert.ShowDialog();
                                    return;
                                }

                                locator.UseCustomerVoucherViewModel.OrderPayAmount = enteredVoucherAmount;
                                locator.UseCustomerVoucherViewModel.PaymentPageTitle = "MainSalesScreen";
                                locator.UseCustomerVoucherViewModel.ListTempNumbers = _listTempNumbers;
                                locator.UseCustomerVoucherViewModel.VoucherOriginalAmount = remainingVoucherValue;
                                locator.UseCustomerVoucherViewModel.CustomerVoucherMessageText = string.Empty;
                                // Only the customer's first voucher code is passed; with an empty
                                // list this is null.
                                locator.UseCustomerVoucherViewModel.AppliedVoucherCode = syncResponse.customer_info.customer_vouchers.FirstOrDefault()?.voucherCode;

                                UseCustomerVoucherIfCustomerView customerVoucherIfCustomerView = new UseCustomerVoucherIfCustomerView();
                                customerVoucherIfCustomerView.ShowDialog();
                            }
                            else
                            {
                                UcAlertMessageBox alert = new UcAlertMessageBox(syncResponse.message, true, "");
                                alert.ShowDialog();
                                return;
                            }
                        }
                        else 
                        {
                            // In the code-entry path the dialog gets no voucher amount or code
                            // from here, only the amount to pay and the numbers already used.
                            locator.UseCustomerVoucherViewModel.OrderPayAmount = enteredVoucherAmount;
                            locator.UseCustomerVoucherViewModel.PaymentPageTitle = "MainSalesScreen";
                            locator.UseCustomerVoucherViewModel.ListTempNumbers = _listTempNumbers;
                            locator.UseCustomerVoucherViewModel.CustomerVoucherMessageText = string.Empty;

                            UseCustomerVoucherView customerVoucherView = new UseCustomerVoucherView();
                            customerVoucherView.ShowDialog();
                        }

                        // Both paths meet here. Unlike the gift card path, Amount and PaidAmount
                        // are both the full CustomerVoucherPaidAmount, with no cap at _leftToPay.
                        if (CustomerVoucherPaidAmount > 0)
                        {
                            // The code goes to _listTempNumbers so later voucher dialogs in this
                            // order receive it through ListTempNumbers.
                            _listTempNumbers.Add(UsedCustomerVoucherCode);
                            PaymentVM customerVoucherPayment = new PaymentVM
                            {
                                Amount = CustomerVoucherPaidAmount,
                                PaidAmount = CustomerVoucherPaidAmount,
                                PaymentType = _langDataVM.GetLangDictValue("CustomerVoucherPaymentType", "CUSTOMER VOUCHER"),
                                PaymentTypeId = PaymentTypesHandler.CustomerVoucherPaymentTypeId,
                                ReferenceNumber = UsedCustomerVoucherCode
                            };
                            _listPayment.Add(customerVoucherPayment);
                            //Add journal event about customer voucher payment
                            ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(
                                EnumJournalEventText.JournalCustomerVoucherPayment.ToString(), "Customer voucher payment method.") + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + " "
                                + customerVoucherPayment.Amount.ToString("N", CultureInfo.CurrentCulture), UserInfoDTO.SellerId);

                            // The summary entry gets the same label and amount as the payment line
                            // just added.
                            AddRectangleToPaymentSummaryGrid(_langDataVM.GetLangDictValue("CustomerVoucherPaymentType", "CUSTOMER VOUCHER"), CustomerVoucherPaidAmount);

                            _leftToPay -= CustomerVoucherPaidAmount;
                            _totalPaid += CustomerVoucherPaidAmount;

                            TotalPaid = _totalPaid.ToString("N", CultureInfo.CurrentCulture);

                            UpdateOrderView();

                            // If money is still owed and the payment grid is hidden, it is shown
                            // and the back-to-tiles button is hidden, so the rest of the order is
                            // paid in the payment grid.
                            if (_leftToPay > 0 && GridPaymentVisibility == "Collapsed")
                            {
                                VisibleGridPayment();
                                BtnBackToTilesVisibility = "Hidden";
                            }
                        }
                    }
                    else
                    {
                        UcAlertMessageBox ucAlert = new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgEnterProperAmount", "Please enter proper amount."), true, "");
                        ucAlert.ShowDialog();
                    }
                }
                else
                {
                    UcAlertMessageBox ucAlert = new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgInternetConnectionNotAvailable", "Internet connection is not available.!"), true, "");
                    ucAlert.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "CustomerVoucherPaymentProcessIfCustomer", ex.ToString(), "");
            }
        }

        /// <summary>
        /// Adds a prefill voucher line to the cart for a customer. Without a customer name it first
        /// runs the customer command and returns if none was chosen. It then fetches the current
        /// voucher balance, refuses an expired voucher, and asks for an amount in
        /// PrefillVoucherAmountView. A positive amount becomes a single cart line with VAT
        /// multiplier 1, and ServerVoucherBalance becomes the old balance plus the new amount.
        /// </summary>
        private void PrefillVoucherCommandExecute()
        {
            try
            {
                if (string.IsNullOrEmpty(SelectedBasketsViewModel.SelectedBasket.CustomerName))
                {
                    CustomerCommandExecute();
                    if (string.IsNullOrEmpty(SelectedBasketsViewModel.SelectedBasket.CustomerName))
                    {
                        return;
                    }
                }
                // This reads the stored ApplicationVariables.IsInternetAvailable flag, not the
                // CoreHelper.IsInternetAccessAvailable check the payment flows use.
                if (!ApplicationVariables.IsInternetAvailable)
                {
                    UcAlertMessageBox ucAlert = new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgInternetConnectionNotAvailable", "Internet connection is not available.!"), true, "");
                    ucAlert.ShowDialog();
                    return;
                }

                CustomerVoucherInfoClass syncResponse = new CustomerVoucherInfoClass();

                if (string.IsNullOrEmpty(ApplicationVariables.AccessToken))
                {
                    RentaRa.Common.CommonSettings.GetAccessToken("", "");
                }

                // Reset before the lookup so a failed or unsuccessful response shows a balance of
                // 0 rather than the last customer's value.
                _voucherValue = default(decimal);

                // At most two calls: attempt 0 refreshes the token and loops only on
                // isUnauthorized; any other result, or any result on attempt 1, breaks out.
                for (int attempt = 0; attempt < 2; attempt++)
                {
                    syncResponse = this._syncClass.ReceiveCustomerVoucherInfo(string.Empty,
                    SelectedBasketsViewModel.SelectedBasket.CustomerUuid, ApplicationVariables.AccessToken, ApplicationVariables.ApiUrl, ApplicationVariables.ApiHeaderName,
                    ApplicationVariables.ApiHeaderValuePrefix, false);

                    if (syncResponse.isUnauthorized && attempt == 0)
                    {
                        RentaRa.Common.CommonSettings.GetAccessToken("", "");
                    }
                    else
                    {
                        break;
                    }
                }

                // Only an expiry strictly earlier than DateTime.Now is refused; a missing expiry
                // date passes.
                if (syncResponse?.customer_info?.expiryDate != null && syncResponse?.customer_info?.expiryDate < DateTime.Now)
                {
                    UcAlertMessageBox ucAlert = new UcAlertMessageBox(_langDataVM.GetLangDictValue("voucherExpired", "Voucher has expired."), true, "");
                    ucAlert.ShowDialog();
                    return;
                }

                // A response whose status is not true leaves _voucherValue at 0, and the amount
                // dialog still opens.
                if (syncResponse.status == true)
                {
                    _voucherValue = Convert.ToDecimal(syncResponse.voucherValue);
                }

                // Setting 0 before the dialog lets the check below tell "no amount entered" (still
                // 0) from an entered value.
                GiftCardAmount = 0;

                ViewModelLocator locator = new ViewModelLocator();
                // The balance is appended with the decimal's default ToString, not the "N" format
                // used elsewhere in this flow.
                locator.PrefillVoucherAmountViewModel.LblVoucherBalance = _langDataVM.GetLangDictValue("VoucherValue", "Voucher balance:") + ": " + _voucherValue;

                PrefillVoucherAmountView prefillVoucherView = new PrefillVoucherAmountView();
                prefillVoucherView.ShowDialog();

                if (GiftCardAmount != 0)
                {
                    decimal prefillVoucherAmount = GiftCardAmount;

                    // Negative amounts from the dialog are refused with an error that shows the
                    // value entered.
                    if (prefillVoucherAmount <= 0)
                    {
                        UcErrorMessageBox ucError = new UcErrorMessageBox(_langDataVM.GetLangDictValue("msgEnterProperAmount", "Please enter proper amount.") + ": " + GiftCardAmount, true);
                        ucError.ShowDialog();
                        return;
                    }

                    TilesVM newLine = new TilesVM();

                    // The line is quantity 1 and every price field equals the amount, with VAT
                    // multipliers of 1, so incl- and excl-VAT totals match; an amount of 100 gives
                    // a price label of "1 * 100.00" in an en-US culture.
                    newLine.Quantity = 1;
                    newLine.IsPrefillVoucher = true;
                    newLine.ProductName = _langDataVM.GetLangDictValue("PrefillVoucher", "Prefill voucher");
                    newLine.CartProductQuantityPriceLabel = Convert.ToString(1) + " * " + prefillVoucherAmount.ToString("N", CultureInfo.CurrentCulture);

                    newLine.CartTotalProductPriceInclVat = 1 * prefillVoucherAmount;
                    newLine.CartTotalProductPriceExclVat = 1 * prefillVoucherAmount;

                    newLine.ProductPriceExclVat = prefillVoucherAmount;
                    newLine.ProductPriceInclVat = prefillVoucherAmount;

                    newLine.BillUnitProductPriceInclVat = prefillVoucherAmount;
                    newLine.BillUnitProductPriceExclVat = prefillVoucherAmount;

                    newLine.ProductTakeAwayPriceExclVat = prefillVoucherAmount;
                    newLine.ProductTakeAwayPriceInclVat = prefillVoucherAmount;

                    newLine.ProductTakeAwayVatRateMultiplier = 1;
                    newLine.ProductVatRateMultiplier = 1;
                    newLine.BillProductVatRateMultiplier = 1;
                    // The line number is taken from the lines already in the selected basket
                    // before the new line is added.
                    newLine.LineNumber = TileHelper.GetNextLineNumber(newLine, SelectedBasketsViewModel.SelectedBasket.ListTileProduct);
                    SelectedBasketsViewModel.AddTile(newLine);
                    // Records the balance expected after the sale; e.g. 250 on the server plus a
                    // 100 prefill gives 350.
                    ApplicationVariables.ServerVoucherBalance = _voucherValue + prefillVoucherAmount;

                    UpdateRestaurantVisuals();

                    //Logging prefill voucher added to cart
                    ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(
                                EnumJournalEventText.JournalPrefillVoucherAddedToCart.ToString(), "Prefill voucher is added to cart.")+ " " +
                                _langDataVM.GetLangDictValue("PrefillValue", "Prefill value") + ": " + prefillVoucherAmount.ToString("N", CultureInfo.CurrentCulture), UserInfoDTO.SellerId);

                    if (PosHandler.UseCustomerDisplay)
                    {
                        CustomerDisplayHandler.SendToDisplay(1, _langDataVM.GetLangDictValue("CustomerVoucherPaymentType", "Customer voucher"), 
                                                                prefillVoucherAmount, SelectedBasketsViewModel.SelectedBasket.TotalPay);
                    }
                }

                // Runs even when no line was added; 2 is passed while the basket has lines and 1
                // when it is empty.
                RefreshSecondaryScreen(SelectedBasketsViewModel.IsBasketIsNotEmpty ? 2 : 1);

                SetFocusOnTxtSearch();


            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "PrefillVoucherCommandExecute", ex.ToString(), "");
            }
        }

        /// <summary>
        /// Chooses the voucher flow by whether the basket has a customer. With a customer uuid, the
        /// local CustomerDAO record is checked for expiry before the server-backed flow runs.
        /// Without one, the code-entry flow runs unless customers are required, in which case the
        /// mandatory-customer alert is shown. The wait cursor stays on for the whole call.
        /// </summary>
        private void CustomerVoucherPaymentCommandExecute()
        {
            PTWindowStack.ShowWaitCursor();
           
            try
            {
                if (SelectedBasketsViewModel.SelectedBasket.CustomerUuid != Guid.Empty)
                {
                    var customer = new CustomerDAO().GetCustomer(SelectedBasketsViewModel.SelectedBasket.CustomerUuid);
                    // Here an expiry equal to the current time already counts as expired (<=), and
                    // the date comes from the local customer record, not the server.
                    if (customer != null && customer.expiryDate != null && customer.expiryDate <= DateTime.Now)
                    {
                        // The early return skips the closing HideWaitCursor call, so the cursor is
                        // hidden here before the error box opens.
                        PTWindowStack.HideWaitCursor();
                        new UcErrorMessageBox(_langDataVM.GetLangDictValue("voucherExpired", "Kortet er utlopt."), true).ShowDialog();
                        return;
                    }
                    CustomerVoucherPaymentProcess(false);
                }
                else
                {
                    if (PosHandler.IsAllowAddCustomer)
                    {
                        UcAlertMessageBox ucAlert = new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgOrderWithoutCustNotAllowed", "Customer name is mandatory to create an order!"), true, "");
                        ucAlert.ShowDialog();
                    }
                    else
                    {
                        CustomerVoucherPaymentProcess(true);
                    }
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "CustomerVoucherPaymentCommandExecute", ex.ToString(), "");
            }
            // Reached after normal completion and after a caught exception, so the wait cursor is
            // not left on.
            PTWindowStack.HideWaitCursor();
        }

        /// <summary>
        /// Sells a gift card: asks for its value and adds a gift card line to the cart.
        /// </summary>
        private void GiftCardCommandExecute()
        {
            try
            {
                // The dialog leaves -1 when closed without a price, which returns silently; 0 or
                // any other value at or below zero shows the error with the value, e.g. ": 0".
                ShowEnterPriceViewDialog(null, false, _langDataVM.GetLangDictValue("GiftCardPaymentType", "GIFT CARD"));
                if (GiftCardAmount <= 0)
                {
                    if (GiftCardAmount != -1)
                    {
                        new UcErrorMessageBox(_langDataVM.GetLangDictValue("msgEnterProperAmount", "Please enter proper amount.") + ": " + GiftCardAmount, true).ShowDialog();
                    }
                    return;
                }

                decimal giftCardValue = GiftCardAmount;
                // The entered value is copied to a local before CreateGiftCardTile, and that copy
                // is used for the journal and the display, since GiftCardAmount is a property the
                // next dialog overwrites.
                SelectedBasketsViewModel.AddTile(CreateGiftCardTile(giftCardValue));
                UpdateRestaurantVisuals();

                ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(
                            EnumJournalEventText.JournalGiftCardAddedToCart.ToString(), "Gift card is added to cart.") + " " +
                            _langDataVM.GetLangDictValue("GiftCardValue", "Gift card value") + ": " + giftCardValue.ToString("N", CultureInfo.CurrentCulture), UserInfoDTO.SellerId);

                if (PosHandler.UseCustomerDisplay)
                {
                    // The customer display gets quantity 1, the gift card label, its value and the
                    // basket's TotalPay after the line is added.
                    CustomerDisplayHandler.SendToDisplay(1, _langDataVM.GetLangDictValue("GiftCardPaymentType", "GIFT CARD"), giftCardValue, SelectedBasketsViewModel.SelectedBasket.TotalPay);
                }

                RefreshSecondaryScreen(SelectedBasketsViewModel.IsBasketIsNotEmpty ? 2 : 1);
                SetFocusOnTxtSearch();
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "GiftCardCommandExecute", ex.ToString(), "");
            }
        }

        /// <summary>
        /// Shows the gift cards with their values, without paying with them.
        /// </summary>
        private void GiftCardValueCheckCommandExecute()
        {
            try
            {
                // OrderPayAmount 0 and the title "GiftCardValueCheck" set up the gift card dialog
                // for a value check instead of the "MainSalesScreen" payment mode; nothing is read
                // back after it closes.
                ViewModelLocator locator = new ViewModelLocator();
                locator.UseGiftCardsViewModel.OrderPayAmount = 0;
                locator.UseGiftCardsViewModel.PaymentPageTitle = "GiftCardValueCheck";
                locator.UseGiftCardsViewModel.ListTempNumbers = _listTempNumbers;

                new UseGiftCardsView().ShowDialog();
                SetFocusOnTxtSearch();
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "GiftCardValueCheckCommandExecute", ex.ToString(), "");
            }
        }

        /// <summary>
        /// Asks for a price (an open price product, a gift card); the price is left in GiftCardAmount, -1 when the dialog is closed without one.
        /// </summary>
        private void ShowEnterPriceViewDialog(TilesVM tilesVm, bool isProductNameTitle = true, string title = "")
        {
            // -1 is set before the try block, so it is still in place when the dialog cannot be
            // created or throws, and callers then treat the result as cancelled.
            GiftCardAmount = -1;
            try
            {
                ViewModelLocator locator = new ViewModelLocator();
                // The product name is used only when isProductNameTitle is true and tilesVm is not
                // null; GiftCardCommandExecute passes null and false, so its title is the gift
                // card label.
                locator.PrefillVoucherAmountViewModel.LblVoucherBalance = _langDataVM.GetLangDictValue("EnterPrice", "Enter price for:") + " " +
                    (isProductNameTitle && tilesVm != null ? tilesVm.ProductName : title);

                PrefillVoucherAmountView enterPriceView = new PrefillVoucherAmountView();
                enterPriceView.ShowDialog();
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "ShowEnterPriceViewDialog", ex.ToString(), "");
            }
        }
        #endregion
    }
}
