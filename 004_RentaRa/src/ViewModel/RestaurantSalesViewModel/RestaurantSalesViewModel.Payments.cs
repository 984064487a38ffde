/*
 * Records payments against the open sale's outstanding balance by cash, custom payment types, a
 * manually operated card terminal or a Vipps mobile payment, and handles the tips and
 * product-selection hooks of the sales screen. Each payment adds a PaymentVM to _listPayment,
 * writes a journal event, draws a summary rectangle, lowers _leftToPay, raises _totalPaid and then
 * refreshes the order view. Vipps payments run asynchronously: VippsPaymentCommandExecute starts
 * the payment and a timer whose tick polls the order until it is captured, cancelled or fails, and
 * AbortVippsPaymentCommandExecute cancels through the response that same timer holds. Tips pass
 * through TipsAmount: ExecuteTipsWindow zeroes it and may show a tips dialog before a payment, and
 * RegisterTipsPaymentReport turns a positive value into its own payment line and zeroes it again.
 */
using GalaSoft.MvvmLight;
using System;
using System.Linq;
using System.Windows;
using System.Globalization;
using System.Timers;
using RentaRa.Common;
using RentaRa.Common.Enums;
using RentaRa.Views.UserControls;
using RentaRa.ViewModel.ViewModel;
using RentaRa.Model.VM;
using RentaRa.VippsIntegration;
using RentaRa.VippsIntegration.Models;
using RentaRa.Common.Timers;
using RentaRa.ViewModel.Basket;
using RentaRa.Model.GlobalObjects;

namespace RentaRa.ViewModel.RestaurantSalesViewModel
{
    public partial class RestaurantSalesViewModel : ViewModelBase
    {
        /// <summary>
        /// Cancels a pending Vipps payment on the seller's request, using the initiate response
        /// stored in the polling timer to name the order.
        /// </summary>
        private void AbortVippsPaymentCommandExecute()
        {
            try
            {
                // A null or disposed timer means the poll already ended the transaction (captured,
                // declined or failed), so there is nothing left to abort.
                if ((VippsTimerResponse == null) || (VippsTimerResponse.IsDisposed()))
                {
                    new UcAlertMessageBox(_langDataVM.GetLangDictValue("TransactionAlreadyFinished", "Transaction already was finished"), false, "Abort state").ShowDialog();
                    return;
                }

                // Polling is paused during the abort call so a tick cannot query or finish the
                // same order at the same moment; every branch below either restarts it or ends it.
                VippsTimerResponse.Stop();

                // ContainingData is the VippsPaymentInitiateResponse stored when the payment was
                // started, so the abort targets the same order the tick polls.
                IVippsResponse response = Vipps.AbortTransaction(VippsTimerResponse.ContainingData);

                switch (response)
                {
                    case VippsAbortTransactionResponse result:
                        var info = result.TransactionInfo;

                        // Only the exact status text "Cancelled" ends the payment; any other
                        // status leaves the order live, so polling resumes and a capture or client
                        // decline is still detected.
                        if (info.Status.Equals("Cancelled"))
                        {
                            KillVippsTimer();
                            IsVisibleVippsPaymentProgressBar = false;
                            IsCancelVippsPaymentButtonEnabled = false;

                            new UcAlertMessageBox(_langDataVM.GetLangDictValue("SellerRejectedVippsPayment", "Payment was declined by seller"), false, "Abort state").ShowDialog();
                        }
                        else
                        {
                            // The abort did not take effect, so checking for the payment's outcome
                            // goes on.
                            VippsTimerResponse.Start();
                        }
                        break;
                    // A failed abort is reported and polling resumes, since the payment may still
                    // complete. Any other response type matches no case and leaves the timer
                    // stopped.
                    case VippsErrorResponse errorResponse:
                        ShowVippsErrors(errorResponse);
                        VippsTimerResponse.Start();
                        break;
                }
            }
            catch(Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "AbortVippsPaymentCommandExecute", ex.ToString(), "");
            }
        }

        /// <summary>
        /// Timer tick that polls Vipps for the order's details and settles the payment when the
        /// client declines it, when the full amount is captured, or when Vipps returns an error. UI
        /// changes are marshalled onto the application dispatcher.
        /// </summary>
        private void CheckVippsPaymentTimerTick(object sender, ElapsedEventArgs args)
        {
            try
            {
                // The abort command or an earlier tick may already have ended polling; then this
                // tick does nothing.
                if ((VippsTimerResponse == null) || (VippsTimerResponse.IsDisposed()))
                {
                    return;
                }

                // The timer is stopped for the length of the request so slow replies don't stack
                // up overlapping ticks; each path restarts it unless the payment reached an end
                // state.
                VippsTimerResponse.Stop();

                IVippsResponse response = Vipps.GetOrderDetails(VippsTimerResponse.ContainingData);

                switch (response)
                {
                    case VippsTransactionDetailsResponse details:
                        // A successful CANCEL entry in the transaction log means the client
                        // declined in the app; this is checked before capture, and a missing log
                        // history counts as no cancel.
                        if (details.TransactionLogHistory?.FirstOrDefault(x => x.OperationSuccess && x.Operation.Equals("CANCEL")) != null)
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                KillVippsTimer();
                                IsVisibleVippsPaymentProgressBar = false;
                                IsCancelVippsPaymentButtonEnabled = false;

                                new UcAlertMessageBox(_langDataVM.GetLangDictValue("ClientRejectedVippsPayment", "Payment was declined by client"), true, "").ShowDialog();
                            }));

                            // This break leaves the switch, so the timer stays stopped after the
                            // decline.
                            break;
                        }

                        // CapturedAmount is in hundredths, so it is compared with the payment plus
                        // tip times 100; for example TxtAmount 150 and TipsAmount 20 must show
                        // 17000 captured. TxtAmount and TipsAmount are read again at tick time, so
                        // they must keep the values used when the payment started.
                        if (details.TransactionSummary?.CapturedAmount == ((TxtAmount + TipsAmount) * 100))
                        {
                            // Completion also needs nothing left to capture; a partial or
                            // still-pending capture falls through to restart the timer.
                            if (details.TransactionSummary?.RemainingAmountToCapture == 0)
                            {
                                // Booking the payment runs on the dispatcher because it changes
                                // bound properties and the payment summary grid.
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    KillVippsTimer();
                                    IsCancelVippsPaymentButtonEnabled = false;
                                    IsVisibleVippsPaymentProgressBar = false;

                                    // The tip is taken out of the captured sum, so only the order
                                    // part counts against the balance; with 17000 captured and
                                    // TipsAmount 20 this gives (17000 - 2000) / 100 = 150.
                                    decimal vippsAmount = ((decimal)(details.TransactionSummary.CapturedAmount) - (TipsAmount * 100)) / 100;

                                    AddRectangleToPaymentSummaryGrid(_langDataVM.GetLangDictValue("VippsPaymentType", "VIPPS"), vippsAmount);

                                    var paymentVM = new PaymentVM
                                    {
                                        Amount = vippsAmount,
                                        PaidAmount = vippsAmount,
                                        ReferenceNumber = details.OrderId,
                                        PaymentType = _langDataVM.GetLangDictValue("VippsPaymentType", "VIPPS"),
                                        PaymentTypeId = PaymentTypesHandler.VippsIntegratedPaymentTypeId
                                    };

                                    _listPayment.Add(paymentVM);
                                    ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalVippsPayment.ToString(), "Vipps payment method.")
                                             + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + " " +
                                        paymentVM.Amount.ToString("N", CultureInfo.CurrentCulture), UserInfoDTO.SellerId);

                                    // Only the order part lowers the balance; the tip becomes a
                                    // separate payment line below and does not change _leftToPay
                                    // or _totalPaid.
                                    _leftToPay -= vippsAmount;
                                    _totalPaid += vippsAmount;
                                    TotalPaid = _totalPaid.ToString("N", CultureInfo.CurrentCulture);

                                    // Registers TipsAmount, still holding the value set before the
                                    // payment started, as its own tips payment line, then resets
                                    // it to zero.
                                    RegisterTipsPaymentReport(EnumPaymentMethods.tips_vipps_integrated);

                                    UpdateOrderView();
                                }));

                                break;
                            }
                        }

                        // Neither declined nor fully captured yet, so polling goes on.
                        VippsTimerResponse.Start();
                        break;
                    // A Vipps error ends polling for good; the seller has to start a new Vipps
                    // payment.
                    case VippsErrorResponse errors:
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            KillVippsTimer();
                            IsVisibleVippsPaymentProgressBar = false;
                            IsCancelVippsPaymentButtonEnabled = false;

                            ShowVippsErrors(errors);
                        }));

                        break;
                    // Any other response type is treated as not final and polling continues.
                    default:
                        VippsTimerResponse.Start();
                        break;
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "CheckVippsPaymentTimerTick", ex.ToString(), "");

                // After an unexpected failure polling resumes unless the timer was already ended,
                // so a single failed request does not leave the payment unresolved.
                if ((VippsTimerResponse != null) && (!VippsTimerResponse.IsDisposed()))
                {
                    VippsTimerResponse.Start();
                }
            }
        }

        /// <summary>
        /// Starts a Vipps payment for the entered amount plus any tip, after checking connectivity,
        /// merchant setup, minimum amount and the client's phone number.
        /// </summary>
        private void VippsPaymentCommandExecute()
        {
            // Each precondition below shows a message and returns before any dialog or network
            // call, so nothing is recorded when one fails.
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

            // Amounts strictly between 0 and 1 are refused; an amount of 0 or 1 and above passes
            // this check.
            if (TxtAmount > 0 && TxtAmount < 1)
            {
                new UcAlertMessageBox(_langDataVM.GetLangDictValue("MinimalSumVippsPayment", "Minimal sum for Vipps payment is 1 kr"), false, "").ShowDialog();
                return;
            }

            var inputBoxVippsPhone = new UcInputBox(
                _langDataVM.GetLangDictValue("ClientVerificationFormVippsPayment", "Client verification form in the Vipps system"),
                _langDataVM.GetLangDictValue("PleaseEnterPhoneNo", "Please Enter Phone No. : "),
                string.Empty,
                false,
                "",
                15,
                true,
                true,
                ValidationType.None
            );

            // Closing or cancelling the phone dialog ends the command with no payment started.
            if (inputBoxVippsPhone.ShowDialog() != true)
            {
                return;
            }

            // Both the OK result and a non-blank answer are required; a blank phone number
            // silently does nothing.
            if ((inputBoxVippsPhone.OkText == "ok") && (!string.IsNullOrEmpty(inputBoxVippsPhone.Answer.Trim())))
            {
                decimal tempTxtAmount = default(decimal);
                decimal tempLeftToPay = default(decimal);

                try
                {
                    // The sign is dropped, so a negative entry is charged as the same positive
                    // amount.
                    tempTxtAmount = Math.Abs(TxtAmount);
                    tempLeftToPay = _leftToPay - tempTxtAmount;

                    // Refuses amounts that would leave a remainder strictly between -0.5 and 0.5
                    // other than zero; for example 99.70 against a balance of 100 leaves 0.30 and
                    // is refused, while exactly 100 is accepted.
                    if ((tempLeftToPay > decimal.Zero && tempLeftToPay < 0.5M) || (tempLeftToPay < decimal.Zero && tempLeftToPay > -0.5M))
                    {
                        new UcAlertMessageBox(
                            _langDataVM.GetLangDictValue("msgIncreaseDecreaseValue",
                                "Incorrect rest of the balance after the transaction. Please increase or decrease the value of the payment"),
                            false, ""
                        ).ShowDialog();

                        return;
                    }
                }
                catch (Exception ex)
                {
                    new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgEnterProperAmount", "Please enter proper amount."), true, "").ShowDialog();
                    AppLog.Error("RestaurantSalesViewModel", "TerminalManualPaymentCommandExecute", ex.ToString(), "");

                    return;
                }

                // The tips dialog comes after validation but before the request, because the tip
                // is added to the charged sum on the next line.
                ExecuteTipsWindow(EnumPaymentMethods.tips_vipps_integrated);

                // Spaces are removed from the phone number, and the amount sent is the order
                // amount plus TipsAmount.
                var vippsPaymentDetails = new VippsPOSData(inputBoxVippsPhone.Answer.Trim().Replace(" ", ""), tempTxtAmount + TipsAmount);
                IVippsResponse vippsResponse = Vipps.StartPayment(vippsPaymentDetails);

                // A payment counts as started only when Vipps returns an order id; that response
                // is kept in the timer for polling and aborting.
                if ((vippsResponse is VippsPaymentInitiateResponse result) && (result.OrderId != null))
                {
                    // The timer carries the initiate response as ContainingData, so the tick and
                    // the abort command both work on this order without any other shared field.
                    VippsTimerResponse = new TimerWithContainingData<VippsPaymentInitiateResponse>(2000, result);

                    // The tick handler is subscribed before Start so the first elapsed event is
                    // handled.
                    VippsTimerResponse.Elapsed += CheckVippsPaymentTimerTick;
                    VippsTimerResponse.Start();

                    // The progress bar and cancel button stay on until the tick or the abort
                    // command ends the payment.
                    IsVisibleVippsPaymentProgressBar = true;
                    IsCancelVippsPaymentButtonEnabled = true;
                }
                else if (vippsResponse is VippsPaymentInitiateResponse)
                {
                    // An initiate response without an order id means Vipps accepted the call but
                    // created no order.
                    new UcErrorMessageBox(
                        _langDataVM.GetLangDictValue("VippsInternalSettingsFail",
                            "Vipps payment wasn't initiated. Please check Vipps account's settings"),
                        false
                    ).ShowDialog();
                }
                else if (vippsResponse is VippsErrorResponse errors)
                {
                    ShowVippsErrors(errors);
                }
            }
        }

        /// <summary>
        /// Records a payment of a configurable type whose id and display name arrive in one string
        /// joined by '~', rounding the amount to whole units like cash; with no amount and nothing
        /// left to pay it closes the order.
        /// </summary>
        private void CustomPaymentCommandExecute(string strCustomPaymentDetails)
        {
            try
            {
                // Equivalent to: customer names are not required, or the selected basket already
                // has one.
                if (!PosHandler.IsAllowAddCustomer ||
                    (PosHandler.IsAllowAddCustomer && !string.IsNullOrEmpty(SelectedBasketsViewModel.SelectedBasket.CustomerName)))
                {
                    DebugText = string.Empty;
                    DebugVisibility = "Collapsed";
                    CancelPaymentVisibility = "Collapsed";

                    // Index 0 must parse as the payment type id and index 1 is its display name;
                    // "7~Invoice" gives id 7 and name Invoice. Too few parts or a non-numeric id
                    // throws, and the outer catch only logs it.
                    string[] strArrTemp = strCustomPaymentDetails.Split('~');

                    // Three cases follow: a non-zero amount is paid, a zero amount with a zero
                    // balance closes the order, and anything else asks for a proper amount.
                    if (TxtAmount != decimal.Zero) // processing custom payment option
                    {
                        decimal roundTxtAmount = default(decimal);
                        decimal tempTxtAmount = default(decimal);
                        decimal leftToPayRoundOff = default(decimal);
                        decimal roundDown = default(decimal);

                        try
                        {
                            tempTxtAmount = Math.Abs(TxtAmount);
                            // The remainder after this payment decides whether the amount is
                            // nudged so the balance can settle exactly on a whole sum.
                            roundDown = _leftToPay - tempTxtAmount;

                            // A remainder in (0, 0.5) or [-0.5, 0) means the amount is within half
                            // a unit of the balance, so it is first set to the balance itself; for
                            // balance 99.70 and amount 100 the remainder is -0.30 and the amount
                            // becomes 99.70.
                            if ((roundDown > decimal.Zero && roundDown < 0.5M) || (roundDown < decimal.Zero && roundDown >= -0.5M))
                            {
                                tempTxtAmount += roundDown;
                                // Rounds to whole units with halves away from zero, so 99.70
                                // becomes 100 and the round-off is 100 - 99.70 = 0.30.
                                roundTxtAmount = Math.Round(tempTxtAmount, 0, MidpointRounding.AwayFromZero);
                                leftToPayRoundOff = roundTxtAmount - tempTxtAmount;
                            }
                            else
                            {
                                // Amounts far from the balance are still rounded to whole units;
                                // balance 200 and amount 50.40 records 50 with a round-off of
                                // -0.40.
                                roundTxtAmount = Math.Round(tempTxtAmount, 0, MidpointRounding.AwayFromZero);
                                leftToPayRoundOff = roundTxtAmount - tempTxtAmount;
                            }
                        }
                        catch (Exception ex)
                        {
                            new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgEnterProperAmount", "Please enter proper amount."), true, "").ShowDialog();
                            AppLog.Error("RestaurantSalesViewModel", "CustomPaymentCommandExecute", ex.ToString(), "");
                            return;
                        }

                        var objPayment = new PaymentVM();
                        objPayment.Amount = roundTxtAmount;
                        objPayment.PaidAmount = roundTxtAmount;
                        // The recorded type name comes from the command string, not from
                        // staticListPaymentMethods, so the two can differ.
                        objPayment.PaymentType = strArrTemp[1];
                        objPayment.PaymentTypeId = Convert.ToInt32(strArrTemp[0]);

                        _listPayment.Add(objPayment);
                        // The placeholder is replaced with the name of the method whose id
                        // matches; with no match Replace gets null and removes the placeholder,
                        // and more than one match makes SingleOrDefault throw into the outer
                        // catch.
                        ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalCustomPaymentMethod.ToString(), "Custom payment method.")
                            .Replace("%CUSTOM PAYMENT METHOD NAME%", ApplicationVariables.staticListPaymentMethods.SingleOrDefault(x => x.PaymentTypeId == objPayment.PaymentTypeId)?.PaymentMethodName)
                            + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + ": " + objPayment.Amount.ToString("N", CultureInfo.CurrentCulture), UserInfoDTO.SellerId);

                        AddRectangleToPaymentSummaryGrid(objPayment.PaymentType, roundTxtAmount);

                        // The rounded amount, not the typed one, moves the balance; the round-off
                        // is kept apart and applied next only if it settles the order.
                        _leftToPay -= roundTxtAmount;
                        _totalPaid += roundTxtAmount;
                        TotalPaid = _totalPaid.ToString("N", CultureInfo.CurrentCulture);

                        // Balance 99.70 paid with 100 leaves -0.30, and adding the 0.30 round-off
                        // gives exactly zero, so the balance is set to zero and the basket records
                        // 0.30 as its round-off. In the 50.40 case 150 - 0.40 is not zero and the
                        // round-off is dropped.
                        if (_leftToPay + leftToPayRoundOff == decimal.Zero)
                        {
                            _leftToPay += leftToPayRoundOff;
                            SelectedBasketsViewModel.SelectedBasket.RoundOff = leftToPayRoundOff;
                        }

                        // The cash drawer opens for custom payments too, not just cash.
                        CoreHelper.OpenCashDrawer();

                        UpdateOrderView();
                    }
                    else if (_leftToPay == 0) // closing order
                    {
                        // A zero-amount payment typed as CASH is added before closing, even though
                        // this is the custom payment command.
                        var objPayment = new PaymentVM
                        {
                            PaidAmount = _leftToPay,
                            Amount = _leftToPay,
                            PaymentType = _langDataVM.GetLangDictValue("CashPaymentType", "CASH"),
                            PaymentTypeId = PaymentTypesHandler.CashPaymentTypeId
                        };

                        _listPayment.Add(objPayment);
                        CloseOrderView(false, false);
                    }
                    else // ask for valid amount
                    {
                        new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgEnterProperAmount", "Please enter proper amount."), true, "").ShowDialog();
                    }
                }
                else
                {
                    new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgOrderWithoutCustNotAllowed", "Customer name is mandatory to create an order!"), true, "").ShowDialog();
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "CustomPaymentCommandExecute", ex.ToString(), "");
            }
        }

        /// <summary>
        /// Records a payment taken on a card terminal outside the integration, at the exact entered
        /// amount with no rounding, plus any tip entered in the tips dialog.
        /// </summary>
        private void TerminalManualPaymentCommandExecute()
        {
            // The tips dialog runs before the customer and amount checks, so it can appear for a
            // payment that is then refused.
            ExecuteTipsWindow(EnumPaymentMethods.tips_terminal_manual);

            try
            {
                if (!PosHandler.IsAllowAddCustomer ||
                    (PosHandler.IsAllowAddCustomer && !string.IsNullOrEmpty(SelectedBasketsViewModel.SelectedBasket.CustomerName)))
                {
                    DebugText = string.Empty;
                    DebugVisibility = "Collapsed";
                    CancelPaymentVisibility = "Collapsed";

                    if (TxtAmount != decimal.Zero)
                    {
                        decimal tempTxtAmount = default(decimal);
                        decimal tempLeftToPay = default(decimal);

                        try
                        {
                            // The sign of the entered amount is dropped here as well.
                            tempTxtAmount = Math.Abs(TxtAmount);
                            tempLeftToPay = _leftToPay - tempTxtAmount;

                            // Same half-unit rule as for Vipps: a remainder strictly between -0.5
                            // and 0.5, other than zero, is refused rather than rounded away,
                            // because card amounts are not rounded.
                            if ((tempLeftToPay > decimal.Zero && tempLeftToPay < 0.5M) 
                                || (tempLeftToPay < decimal.Zero && tempLeftToPay > -0.5M))
                            {
                                new UcAlertMessageBox(
                                    _langDataVM.GetLangDictValue("msgIncreaseDecreaseValue", 
                                        "Incorrect rest of the balance after the transaction. Please increase or decrease the value of the payment"), 
                                    false, ""
                                ).ShowDialog();

                                return;
                            }
                        }
                        catch (Exception ex)
                        {
                            new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgEnterProperAmount", "Please enter proper amount."), true, "").ShowDialog();
                            AppLog.Error("RestaurantSalesViewModel", "TerminalManualPaymentCommandExecute", ex.ToString(), "");
                            
                            return;
                        }

                        // IsTerminalManual marks this card payment as entered by hand, not through
                        // an integrated terminal.
                        var paymentVM = new PaymentVM
                        {
                            Amount = tempTxtAmount, 
                            PaidAmount = tempTxtAmount,
                            PaymentType = _langDataVM.GetLangDictValue("TerminalPaymentType", "TERMINAL"),
                            PaymentTypeId = PaymentTypesHandler.CardPaymentTypeId,
                            IsTerminalManual = true
                        };

                        _listPayment.Add(paymentVM);
                        ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalCardManualPayment.ToString(), "Terminal(Manual) payment method.")
                            + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + " " +
                            paymentVM.Amount.ToString("N", CultureInfo.CurrentCulture), UserInfoDTO.SellerId);

                        AddRectangleToPaymentSummaryGrid(_langDataVM.GetLangDictValue("TerminalPaymentType", "TERMINAL"), tempTxtAmount);

                        // The tip line is added before the balance is updated; it does not itself
                        // change _leftToPay or _totalPaid.
                        RegisterTipsPaymentReport(EnumPaymentMethods.tips_terminal_manual);

                        _leftToPay -= tempTxtAmount;
                        _totalPaid += tempTxtAmount;
                        TotalPaid = _totalPaid.ToString("N", CultureInfo.CurrentCulture);

                        UpdateOrderView();

                        // Clears the modified-value flag after a successful terminal payment, so
                        // the next amount starts unmodified.
                        _isModifiedValue = false;
                    }
                    else
                    {
                        new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgEnterProperAmount", "Please enter proper amount."), true, "").ShowDialog();
                    }
                }
                else
                {
                    new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgOrderWithoutCustNotAllowed", "Customer name is mandatory to create an order!"), true, "").ShowDialog();
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "TerminalManualPaymentCommandExecute", ex.ToString(), "");
            }
        }

        /// <summary>
        /// Resets TipsAmount to zero and shows the tips dialog only when the tips module and tips
        /// for the given method are enabled. If no dialog is shown, TipsAmount stays zero and the
        /// later RegisterTipsPaymentReport adds nothing.
        /// </summary>
        private void ExecuteTipsWindow(EnumPaymentMethods paymentMethod)
        {
            // Zeroing comes first so a tip from an earlier payment is never added to this one,
            // even when the method returns early.
            TipsAmount = decimal.Zero;

            if (!ModulesHandler.IsActiveTips)
            {
                return;
            }

            // Each tips-enabled method has its own POS switch; Vipps also needs the Vipps module
            // active.
            switch (paymentMethod)
            {
                case EnumPaymentMethods.tips_cash_manual:
                    if (!PosHandler.IsTipsCashEnabled)
                    {
                        return;
                    }
                    break;
                case EnumPaymentMethods.tips_terminal_manual:
                    if (!PosHandler.IsTipsManualTerminalEnabled)
                    {
                        return;
                    }
                    break;
                case EnumPaymentMethods.tips_terminal_integrated:
                    if (!PosHandler.IsTipsIntegratedTerminalEnabled)
                    {
                        return;
                    }
                    break;
                case EnumPaymentMethods.tips_vipps_integrated:
                    if (!PosHandler.IsTipsVippsIntegratedEnabled || !ModulesHandler.IsActiveVippsIntegrated)
                    {
                        return;
                    }
                    break;
                // Plain vipps_integrated, tips_total_sum and any other value never show the
                // dialog.
                case EnumPaymentMethods.vipps_integrated:
                default:
                    return;
            }

            try
            {
                // The view is told it serves this view model type; ShowDialog blocks until it
                // closes, so the caller reads TipsAmount only afterwards.
                var tipsWindow = new Views.TipsModuleView
                {
                    TipsForViewModelType = TipsModuleViewType.RestaurantSalesViewModel
                };

                tipsWindow.ShowDialog();
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "ExecuteTipsWindow", ex.ToString(), "");
            }
        }

        /// <summary>
        /// A method which register the tips as a payment with the entered value.
        /// </summary>
        /// <param name="paymentMethod">EnumPaymentMethods - The used payment method</param>
        private void RegisterTipsPaymentReport(EnumPaymentMethods paymentMethod)
        {
            // Nothing is recorded when the tips module is off or the tip is zero or negative.
            if (!ModulesHandler.IsActiveTips || TipsAmount <= decimal.Zero)
            {
                return;
            }

            string paymentName = "";
            int paymentId = -1;

            switch (paymentMethod)
            {
                // tips_total_sum is the only case with no enable switch to check.
                case EnumPaymentMethods.tips_total_sum:
                    paymentName = _langDataVM.GetLangDictValue("TipsPaymentType", "TIPS");
                    paymentId = PaymentTypesHandler.TipsPaymentTypeId;
                    break;
                case EnumPaymentMethods.tips_cash_manual:
                    if (!PosHandler.IsTipsCashEnabled)
                        return;
                    paymentName = _langDataVM.GetLangDictValue("TipsCashPaymentType", "TIPS (CASH)");
                    paymentId = PaymentTypesHandler.TipsCashPaymentTypeId;
                    break;
                case EnumPaymentMethods.tips_terminal_manual:
                    if (!PosHandler.IsTipsManualTerminalEnabled)
                        return;
                    paymentName = _langDataVM.GetLangDictValue("TipsManualTerminalPaymentType", "TIPS (MANUAL TERMINAL)");
                    paymentId = PaymentTypesHandler.TipsManualTerminalPaymentTypeId;
                    break;
                case EnumPaymentMethods.tips_terminal_integrated:
                    if (!PosHandler.IsTipsIntegratedTerminalEnabled)
                            return;
                    paymentName = _langDataVM.GetLangDictValue("TipsIntegratedTerminalPaymentType", "TIPS (INTEGRATED TERMINAL)");
                    paymentId = PaymentTypesHandler.TipsIntegratedTerminalPaymentTypeId;
                    break;
                case EnumPaymentMethods.tips_vipps_integrated:
                    if (!PosHandler.IsTipsVippsIntegratedEnabled || !ModulesHandler.IsActiveVippsIntegrated)
                        return;
                    paymentName = _langDataVM.GetLangDictValue("TipsVippsPaymentType", "TIPS (VIPPS)");
                    paymentId = PaymentTypesHandler.TipsVippsIntegratedPaymentTypeId;
                    break;
                case EnumPaymentMethods.vipps_integrated:
                default:
                    return;
            }

            // Guards against a payment type id below zero coming from PaymentTypesHandler; only
            // logs and records nothing.
            if (paymentId < 0)
            {
                AppLog.Error("RestaurantSalesViewModel", "RegisterTipsPaymentReport",
                    $"Type: {paymentMethod.ToString()}; TipsAmount: {TipsAmount}; Error: Invalid Payment Type.", "");
                
                return;
            }

            // Cash tips are rounded to whole units with the default banker's rounding, so 12.50
            // becomes 12 and 13.50 becomes 14, and this rounded value is what gets recorded.
            if (paymentId == PaymentTypesHandler.TipsCashPaymentTypeId)
            {
                TipsAmount = Math.Round(TipsAmount);
            }

            // Tips become a separate summary rectangle and payment line, so reports can tell them
            // apart from the order payment.
            AddRectangleToPaymentSummaryGrid(paymentName, TipsAmount);

            var paymentVM = new PaymentVM
            {
                PaymentType = paymentName,
                PaymentTypeId = paymentId,
                Amount = TipsAmount,
                PaidAmount = TipsAmount,
            };

            _listPayment.Add(paymentVM);

            ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(),
                _langDataVM.GetLangDictValue(EnumJournalEventText.JournalTipsPayment.ToString(), "Tips payment method.")
                + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + " " +
                paymentVM.Amount.ToString("N", CultureInfo.CurrentCulture), UserInfoDTO.SellerId);

            // Zeroing after recording stops the same tip from being registered twice if this
            // method runs again.
            TipsAmount = decimal.Zero;
        }

        /// <summary>
        /// Records a cash payment rounded to whole units, settles a remainder of up to half a unit
        /// as the basket's round-off, opens the drawer, and closes the order when a zero amount is
        /// entered with nothing left to pay.
        /// </summary>
        private void CashPaymentCommandExecute()
        {
            // The tips dialog runs before the customer and amount checks, so it can appear even
            // when the payment is then refused.
            ExecuteTipsWindow(EnumPaymentMethods.tips_cash_manual);

            try
            {
                if (!PosHandler.IsAllowAddCustomer ||
                    (PosHandler.IsAllowAddCustomer && !string.IsNullOrEmpty(SelectedBasketsViewModel.SelectedBasket.CustomerName)))
                {
                    DebugText = string.Empty;
                    DebugVisibility = "Collapsed";
                    CancelPaymentVisibility = "Collapsed";

                    if (TxtAmount != decimal.Zero) // processing cash payment
                    {
                        decimal tempTxtAmount = default(decimal);
                        decimal roundTxtAmount = default(decimal);
                        decimal leftToPayRoundOffTemp = default(decimal);
                        decimal roundDownTemp = default(decimal);

                        try
                        {
                            tempTxtAmount = Math.Abs(TxtAmount);
                            // The remainder after this payment decides whether the cash amount is
                            // first set to the balance before rounding.
                            roundDownTemp = _leftToPay - tempTxtAmount;

                            // The lower bound includes -0.5, so balance 99.50 paid with 100 gives
                            // -0.50 and is settled: the amount becomes 99.50, rounds away from
                            // zero to 100, and the round-off is 0.50.
                            if ((roundDownTemp > decimal.Zero && roundDownTemp < 0.5M) ||
                                (roundDownTemp < decimal.Zero && roundDownTemp >= -0.5M))
                            {
                                tempTxtAmount += roundDownTemp;
                                roundTxtAmount = Math.Round(tempTxtAmount, 0, MidpointRounding.AwayFromZero);
                                leftToPayRoundOffTemp = roundTxtAmount - tempTxtAmount;
                            }
                            else
                            {
                                roundTxtAmount = Math.Round(tempTxtAmount, 0, MidpointRounding.AwayFromZero);
                                leftToPayRoundOffTemp = roundTxtAmount - tempTxtAmount;
                            }
                        }
                        catch (Exception ex)
                        {
                            new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgEnterProperAmount", "Please enter proper amount."), true, "").ShowDialog();
                            AppLog.Error("RestaurantSalesViewModel", "CashPaymentCommandExecute", ex.ToString(), "");
                            return;
                        }

                        var paymentVM = new PaymentVM
                        {
                            PaymentType = _langDataVM.GetLangDictValue("CashPaymentType", "CASH"),
                            PaymentTypeId = PaymentTypesHandler.CashPaymentTypeId,
                            Amount = roundTxtAmount, 
                            PaidAmount = roundTxtAmount
                        };

                        _listPayment.Add(paymentVM);
                        ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalCashPayment.ToString(), "Cash payment method.")
                            + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + " " +
                            paymentVM.Amount.ToString("N", CultureInfo.CurrentCulture), UserInfoDTO.SellerId);

                        AddRectangleToPaymentSummaryGrid(_langDataVM.GetLangDictValue("CashPaymentType", "CASH"), roundTxtAmount);

                        // A cash tip is registered before the balance is updated, so it never
                        // counts toward _leftToPay or _totalPaid.
                        RegisterTipsPaymentReport(EnumPaymentMethods.tips_cash_manual);
                        
                        _leftToPay -= roundTxtAmount;
                        _totalPaid += roundTxtAmount;
                        TotalPaid = _totalPaid.ToString("N", CultureInfo.CurrentCulture);

                        // The round-off is applied only when it brings the balance to exactly
                        // zero; balance 100.30 paid with 100 records 100, leaves 0.30, and the
                        // -0.30 round-off closes it to zero.
                        if ((_leftToPay + leftToPayRoundOffTemp) == decimal.Zero)
                        {
                            _leftToPay += leftToPayRoundOffTemp;
                            SelectedBasketsViewModel.SelectedBasket.RoundOff = leftToPayRoundOffTemp;
                        }

                        CoreHelper.OpenCashDrawer();

                        UpdateOrderView();
                    }
                    else if (_leftToPay == 0) // closing order
                    {
                        // With no amount and nothing left to pay, a zero CASH payment is added so
                        // the order has a payment line before it closes.
                        var objPayment = new PaymentVM
                        {
                            PaidAmount = _leftToPay,
                            Amount = _leftToPay,
                            PaymentType = _langDataVM.GetLangDictValue("CashPaymentType", "CASH"),
                            PaymentTypeId = PaymentTypesHandler.CashPaymentTypeId
                        };

                        _listPayment.Add(objPayment);
                        CloseOrderView(false, false);
                    }
                    else // ask for valid amount
                    {
                        new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgEnterProperAmount", "Please enter proper amount."), true, "").ShowDialog();
                    }
                }
                else
                {
                    new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgOrderWithoutCustNotAllowed", "Customer name is mandatory to create an order!"), true, "").ShowDialog();
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "CashPaymentCommandExecute", ex.ToString(), "");
            }
        }

        /// <summary>
        /// Handles a selection change in the product list; the rule below runs only while items are
        /// not being added from tiles.
        /// </summary>
        private void SelectionChangedCommandExecute(object sender)
        {
            try
            {
                if (!AddFromTiles)
                {
                    // Calls OpenEditProductPanel with null when the selection is not a tile, is a
                    // tile already in the cart (non-default CartIndexGuid), or is a gift card,
                    // prefill voucher, global gift card or credit note.
                    if (!(sender is TilesVM tile) || tile.CartIndexGuid != default(Guid) || (sender as TilesVM).IsGiftCard || (sender as TilesVM).IsPrefillVoucher || (sender as TilesVM).IsGiftCardGlobal || (sender as TilesVM).IsCreditNote)
                    {
                        OpenEditProductPanel(null);
                    }
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "SelectionChangedCommandExecute", ex.ToString(), "");
            }
        }
    }
}
