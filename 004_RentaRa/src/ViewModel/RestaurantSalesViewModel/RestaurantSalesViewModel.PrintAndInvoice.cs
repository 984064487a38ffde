/*
 * Prints a temporary (proforma) bill for the selected basket, reprints the last terminal receipt,
 * opens the department stock dialog and records an invoice payment. To print a temporary bill, the
 * code builds an OrderVM from the basket totals less any gift card and prefill voucher lines,
 * bumps a Z-report counter, and then sends the receipt to the local printer, a paypoint terminal
 * or the Verifone printing service. To record an invoice payment, the code first makes sure a
 * customer with email, address and location is on the basket, then collects the order reference, a
 * return description and an optional fee product. It then accepts only the exact amount due and
 * records it in `_listPayment`, the `_spPaymentSummary` panel and the running totals `_leftToPay`,
 * `_totalPaid` and `TotalPaid`, which other payment code also reads.
 */
using GalaSoft.MvvmLight;
using Newtonsoft.Json;
using RentaRa.Common;
using RentaRa.Common.Enums;
using RentaRa.Model;
using RentaRa.Model.VM;
using RentaRa.ViewModel.Basket;
using RentaRa.ViewModel.ViewModel;
using RentaRa.Views;
using RentaRa.Views.UserControls;
using TelreVo.Common;
using AppLog = RentaRa.Common.AppLog;
using ApplicationVariables = RentaRa.Common.ApplicationVariables;
using CoreHelper = RentaRa.Common.CoreHelper;
using TelreVo.DTO;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace RentaRa.ViewModel.RestaurantSalesViewModel
{
    public partial class RestaurantSalesViewModel : ViewModelBase
    {
        /// <summary>
        /// Builds the order snapshot for a temporary bill and prints it. It does not add any
        /// payment. Whatever path is taken, the `finally` block refreshes the basket view.
        /// </summary>
        void PrintTempBillCommandExecute()
        {
            try
            {
                // While a Print'N Go job is running, a second temporary bill is refused. The
                // `finally` block still runs on this early return.
                if (_isPrintNGoInProcess)
                {
                    UcAlertMessageBox ucAlert = new UcAlertMessageBox(_langDataVM.GetLangDictValue("PrintNGoInProcess", "Please wait untill printing is completed."), true);
                    ucAlert.ShowDialog();
                    return;
                }

                // Gift card and prefill voucher lines are summed at their excl-VAT price times
                // quantity. These sums are later taken off every total on the bill, so voucher
                // value is not billed again. Example: one gift card at 200 with quantity 2 gives
                // 400.
                bool isOrderEqualsPaidAmount = false;
                decimal voucherAmount = SelectedBasketsViewModel.SelectedBasket.ListTileProduct.Where(x => x.IsGiftCard == true).Sum(x => x.ProductPriceExclVat * x.Quantity);
                decimal prefillVoucherAmount = SelectedBasketsViewModel.SelectedBasket.ListTileProduct.Where(x => x.IsPrefillVoucher == true).Sum(x => x.ProductPriceExclVat * x.Quantity);

                // The basket's rounding is kept only when the payments made so far cover exactly
                // that rounding. Example: Total 99.60, RoundOff 0.40, one cash payment with Amount
                // 100 and no other payments gives cashAmount 0.40, and 0 + 0.40 == 0.40, so the
                // flag is set.
                if (SelectedBasketsViewModel.SelectedBasket.RoundOff != 0)
                {
                    // Non-cash payments count by PaidAmount, while cash payments count by Amount.
                    // This way any cash given above the total shows up as the excess in
                    // `cashAmount`.
                    decimal invoiceAndOtherPaymentsAmount = _listPayment.Where(x => x.PaymentTypeId != PaymentTypesHandler.CashPaymentTypeId).Sum(x => x.PaidAmount);
                    decimal cashPaymentsAmount = _listPayment.Where(x => x.PaymentTypeId == PaymentTypesHandler.CashPaymentTypeId).Sum(x => x.Amount);
                    decimal cashAmount = cashPaymentsAmount - SelectedBasketsViewModel.SelectedBasket.Total;

                    if ((invoiceAndOtherPaymentsAmount + cashAmount) == SelectedBasketsViewModel.SelectedBasket.RoundOff)
                    {
                        isOrderEqualsPaidAmount = true;
                    }
                }

                OrderVM objOrderVm = new OrderVM();
                objOrderVm.TotalPriceExclVat = (SelectedBasketsViewModel.SelectedBasket.CartTotalExclVat) - (voucherAmount + prefillVoucherAmount);
                objOrderVm.TotalPriceInclVat = (SelectedBasketsViewModel.SelectedBasket.Total) - (voucherAmount + prefillVoucherAmount);
                // With no matching rounding, the bill shows the unrounded Total and a RoundOff of
                // 0. Otherwise it uses the basket's rounded TotalPay and its RoundOff. In both
                // cases the voucher sums are subtracted.
                if (isOrderEqualsPaidAmount == false)
                {
                    objOrderVm.TotalPay = (SelectedBasketsViewModel.SelectedBasket.Total) - (voucherAmount + prefillVoucherAmount);
                    objOrderVm.RoundOff = 0;
                }
                else
                {
                    objOrderVm.TotalPay = (SelectedBasketsViewModel.SelectedBasket.TotalPay) - (voucherAmount + prefillVoucherAmount);
                    objOrderVm.RoundOff = SelectedBasketsViewModel.SelectedBasket.RoundOff;
                }
                objOrderVm.TotalDiscount = SelectedBasketsViewModel.SelectedBasket.CartDiscount;
                objOrderVm.TotalVat = CartVat;
                objOrderVm.AverageDiscountPercentage = AverageDiscountPercentage;
                // The table number is only set when the basket has a table object, so take-away or
                // table-less baskets leave it at its default.
                if (SelectedBasketsViewModel.SelectedBasket.CartTableObject != null)
                {
                    objOrderVm.TableNumber = SelectedBasketsViewModel.SelectedBasket.CartTableObject.TableNumber;
                }
                objOrderVm.Comments = RemarksText;
                objOrderVm.OrderReference = OrderReference;
                objOrderVm.ReturnPaymentDescription = ReturnPaymentDescription;
                objOrderVm.PosId = PosHandler.PosId;
                objOrderVm.IsOrderTakeAway = SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode;
                objOrderVm.OrderDateTime = ApplicationVariables.ServerDateTime;
                // The seller's first name is looked up from the seller id of the logged-in user.
                // The order time comes from the server clock, not the local one.
                objOrderVm.PlacedBy = _salesOrderModel.GetSellerFirstName(UserInfoDTO.SellerId);
                objOrderVm.ReceiptType = ReceiptTypeDBTxt;
                objOrderVm.ReceiptTypeValue = ReceiptTypeValue;

                // A bill is marked as a return when the basket carries a return order number or
                // when return-products mode is on. Either condition alone is enough.
                if (string.IsNullOrEmpty(SelectedBasketsViewModel.SelectedBasket.ReturnOrderNumber) == false)
                {
                    objOrderVm.ReturnOrderNumber = SelectedBasketsViewModel.SelectedBasket.ReturnOrderNumber;
                    objOrderVm.IsReturn = true;
                }

                if (string.IsNullOrEmpty(SelectedBasketsViewModel.SelectedBasket.OrderHandlingNumber) == false)
                {
                    objOrderVm.OrderHandlingReceiptNumber = SelectedBasketsViewModel.SelectedBasket.OrderHandlingNumber;
                }

                if (SelectedBasketsViewModel.SelectedBasket.IsActiveReturnProductsMode == true)
                {
                    objOrderVm.IsReturn = true;
                }

                // The temporary-receipt counter goes up by one with the bill's TotalPay before any
                // print check. It is therefore counted even when the empty-basket check below
                // skips printing.
                ApplicationVariables.ObjCashSettlementModel.InsertZReportCounters(EnumCounterCodes.NumberOfTemporaryReceiptsValue.ToString(), 1, UserInfoDTO.SellerId, objOrderVm.TotalPay);
                // The receipt is built from the basket's product and combo lists with a fixed
                // count of 1. The order snapshot is then attached to it.
                var report = new ProformaReceipt(SelectedBasketsViewModel.SelectedBasket.ListTileProduct, 1, SelectedBasketsViewModel.SelectedBasket.ListComboProduct);
                report.AddOrder(objOrderVm);

                // A table QR code is attached only when Vipps-via-back-office handling is active
                // and the lookup succeeds. Without a table object, both lookup arguments are null.
                if (ModulesHandler.IsActiveVippsPaymentsViaBOHandling)
                {
                    if (new QrCodeModel().TryGetTableQrCodePath(SelectedBasketsViewModel.SelectedBasket.CartTableObject?.VippsQrCodeImageLink, SelectedBasketsViewModel.SelectedBasket.CartTableObject?.VippsQrCodeImageName, out string qrCodePath))
                    {
                        report.SetQrCode(qrCodePath);
                    }
                }

                // Nothing is printed for an empty basket.
                if (SelectedBasketsViewModel.IsBasketIsNotEmpty)
                {
                    // Routing: if Print'N Go is not ready, or there is no terminal connection, the
                    // receipt prints locally. With a connection, the paypoint and Verifone
                    // branches are separate checks, so an operator that matches neither prints
                    // nothing.
                    if (PosHandler.IsPrintNGoReadyToPrint == true)
                    {
                        if (CoreHelper.IsConnectionToTermialForPrintNGo() == false)
                        {
                            report.PrintProformaReceiptLatest();
                        }
                        else
                        {
                            if (PosHandler.TerminalOperator == EnumTerminalOperators.paypoint.ToString())
                            {
                                // For paypoint, `PrintReceiptPrintNGo` returns one string per
                                // order to print. Each string is handed to the terminal's admin
                                // function.
                                List<string> processedOrdersToPrint = new List<string>();
                                processedOrdersToPrint = report.PrintReceiptPrintNGo();
                                if (processedOrdersToPrint != null && processedOrdersToPrint.Count > 0)
                                {
                                    foreach (var processedOrder in processedOrdersToPrint)
                                    {
                                        // An order is only sent while the terminal reports bank
                                        // mode 0. Orders seen while it is busy are skipped, not
                                        // queued.
                                        if (ApplicationVariables.PointObject.isInBankMode == 0)
                                        {
                                            // The admin data is set with the fixed code 49 and
                                            // then started with the fixed value 12344. The display
                                            // text is read right after the start, before the wait
                                            // below.
                                            ApplicationVariables.PointObject.setAdminData(processedOrder, 49);
                                            ApplicationVariables.PointObject.startAdmin(12344);
                                            var display = ApplicationVariables.PointObject.display;
                                            // Blocks the calling thread, polling every 100 ms,
                                            // until the terminal leaves bank mode. There is no
                                            // timeout.
                                            while (ApplicationVariables.PointObject.isInBankMode != 0)
                                                Thread.Sleep(100);
                                            // If the terminal's display text or result code 33
                                            // shows that Print'N Go is not available, the bill
                                            // falls back to the local printer once. The loop then
                                            // stops, so the remaining orders are not sent.
                                            if (display == "PRINT'N GO IKKE AKTIVERT" || ApplicationVariables.PointObject.result.ToString() == "33")
                                            {
                                                AppLog.Info("print n go is not active. RestaurantSalesViewModel => PrintTempBillCommandExecute");
                                                report.PrintProformaReceiptLatest();
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            
                            if (PosHandler.TerminalOperator == EnumTerminalOperators.verifone.ToString())
                            {
                                // For Verifone, the receipt is turned into printing values and
                                // queued on the shared printing service instead of being printed
                                // here.
                                var printingValues = report.GetProformaReceiptV400m();
                                PosHandler.VerifonePrintingService.AddToPrint(printingValues);
                            }
                        }

                    }
                    else
                    {
                        report.PrintProformaReceiptLatest();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and swallowed, so the command never throws to the UI.
                AppLog.Error(sClassName: nameof(RestaurantSalesViewModel), sMethodName: nameof(PrintTempBillCommandExecute), sErrorMessage: ex.ToString());
            }
            finally
            {
                // Runs after every exit, including the in-process early return and exceptions, so
                // the basket view is always refreshed.
                OnSelectedBasketChanged();
            }
        }

        /// <summary>
        /// Sends the stored terminal receipt straight to the receipt printer, with the code-page
        /// command in front. It then clears the receipt so it can't be printed twice, and disables
        /// the cart buttons and basket header.
        /// </summary>
        void PrintLastReceipt()
        {
            RawPrinterHelper.SendStringToPrinter(PosHandler.ReceiptPrinter, ThermalPrint.ChangeCodePage + ApplicationVariables.LastTerminalReceipt);
            ApplicationVariables.LastTerminalReceipt = null;
            IsEnableCartButtons = false;
            IsEnableBasketsHeader = false;
        }

        /// <summary>
        /// Hands the product id and name of the current static tile to the department stock view
        /// model, then opens its dialog modally. Errors are logged and swallowed.
        /// </summary>
        void DepartmentStockCommandExecute()
        {
            try
            {
                ViewModelLocator objViewModelLocator = new ViewModelLocator();
                objViewModelLocator.DepartmentStockViewModel.ProductId = _staticTilesVM.ProductId;
                objViewModelLocator.DepartmentStockViewModel.ProductName = _staticTilesVM.ProductName;

                DepartmentStockView objDepartmentStockView = new DepartmentStockView();
                objDepartmentStockView.ShowDialog();
            }
            catch (Exception ex)
            {
                AppLog.Error(sClassName: nameof(RestaurantSalesViewModel), sMethodName: nameof(DepartmentStockCommandExecute), sErrorMessage: ex.ToString());
            }
        }

        /// <summary>
        /// Records an invoice payment for the whole order, or shows why it can't. Every exit
        /// through the customer branch returns, so the outer loop only ends with `break` when the
        /// customer search leaves the basket without a customer name.
        /// </summary>
        void InvoicePaymentCommandExecute(bool isReturnOrder = false, CustomerDTO Customer_info = null)
        {
            try
            {
                // Cleared once a customer was just picked from the search dialog. The next pass
                // then skips reopening the customer edit dialog.
                bool isFirstTimeLoading = true;
                while (true)
                {
                    // Reset on every pass, so only a customer picked in this pass's search dialog
                    // counts.
                    _isCustomerAddedFromSearchCustomer = false;
                    // A customer passed in by the caller is set on the basket on every pass before
                    // the checks.
                    if (Customer_info != null)
                    {
                        SelectedBasketsViewModel.SetCustomerToCurrent(Customer_info.customerUuid, string.Empty, null);
                    }
                    // An invoice can't share an order with other payments. Any existing payment
                    // line stops the method before a customer is even checked.
                    if (_listPayment.Count > 0)
                    {
                        UcAlertMessageBox ucAlert = new UcAlertMessageBox(_langDataVM.GetLangDictValue("InvoiceCanNotCombine", "Invoice can not be combined with other payment methods."), true);
                        ucAlert.ShowDialog();
                        return;
                    }
                    else if (SelectedBasketsViewModel.SelectedBasket.CustomerUuid != Guid.Empty)
                    {
                        // On the first pass the customer edit dialog opens in invoice mode so
                        // missing details can be filled in. The dialog is skipped when the caller
                        // supplied the customer.
                        if (isFirstTimeLoading)
                        {
                            ViewModelLocator objViewModelLocator = new ViewModelLocator();
                            objViewModelLocator.AddCustomersViewModel.CustomerUuid = SelectedBasketsViewModel.SelectedBasket.CustomerUuid;
                            objViewModelLocator.AddCustomersViewModel.IsInvoicePayment = true;
                            if (Customer_info == null)
                            {
                                AddCustomersView objSearchCustomersFormView = new AddCustomersView();
                                objSearchCustomersFormView.ShowDialog();
                            }
                            objViewModelLocator.AddCustomersViewModel.IsInvoicePayment = false;
                        }

                        string custAddress = string.Empty;
                        string custLocation = string.Empty;
                        string custEmail = string.Empty;
                        ViewModelLocator objViewModelLocator2 = new ViewModelLocator();
                        // The cancel flag is read from AddCustomersViewModel through a new locator
                        // after the dialog closes. If it is set, the invoice is abandoned with no
                        // changes.
                        if (objViewModelLocator2.AddCustomersViewModel.IsCancelClick == true)
                        {
                            return;
                        }
                        else
                        {
                            // Fresh customer details are read from the model, so edits made in the
                            // dialog are used. A null result leaves all three fields empty, which
                            // then fails the check below.
                            CustomersVM objCustomersVM = _tilesModel.GetCustomerDetails(SelectedBasketsViewModel.SelectedBasket.CustomerUuid);
                            if (objCustomersVM != null)
                            {
                                custAddress = objCustomersVM.Address;
                                custLocation = objCustomersVM.Location;
                                custEmail = objCustomersVM.Email;
                            }
                        }
                        bool? dRes;
                        // Email, address and location must all be non-blank to invoice. Otherwise
                        // the else branch asks for the email first, then the address.
                        if (!String.IsNullOrWhiteSpace(custEmail) && !string.IsNullOrWhiteSpace(custAddress) && !string.IsNullOrWhiteSpace(custLocation))
                        {
                            UcInputBox dialog = new UcInputBox(_langDataVM.GetLangDictValue("ApplicationTitle", "SelviNix"), _langDataVM.GetLangDictValue("PleaseEnterOrderReference", "Please Enter Order Reference"), string.Empty, true, _langDataVM.GetLangDictValue("Ok", "OK"));
                            dRes = dialog.ShowDialog();
                            // The reference is only stored when the dialog returns true with
                            // OkText "skip" and a non-blank trimmed answer. Any other outcome
                            // keeps the current OrderReference and carries on.
                            if (dRes == true && dialog.OkText == "skip" && !string.IsNullOrWhiteSpace(dialog.Answer.Trim()))
                            {
                                OrderReference = dialog.Answer.Trim();
                            }

                            // For returns, a description is mandatory. The prompt repeats until a
                            // non-blank answer is given. Cancelling or closing the dialog abandons
                            // the invoice, but any order reference already stored stays set.
                            if (isReturnOrder)
                            {
                                while (true)
                                {
                                    UcInputBox dialog2 = new UcInputBox(_langDataVM.GetLangDictValue("ApplicationTitle", "SelviNix"), _langDataVM.GetLangDictValue("PleaseEnterReturnPaymentDescription", "Please enter return payment description"), string.Empty, true, _langDataVM.GetLangDictValue("Ok", "OK"), 999, false, true);
                                    bool? dRes2 = dialog2.ShowDialog();
                                    if (dRes2 == true)
                                    {
                                        if (dialog2.OkText == "skip")
                                        {
                                            if (!string.IsNullOrWhiteSpace(dialog2.Answer.Trim()))
                                            {
                                                ReturnPaymentDescription = dialog2.Answer.Trim();
                                                break;
                                            }
                                            else
                                            {
                                                UcAlertMessageBox ucAlert2 = new UcAlertMessageBox(_langDataVM.GetLangDictValue("ReturnPaymentDescriptionIsMandatory", "Return payment description is mandatory."), true);
                                                ucAlert2.ShowDialog();
                                            }
                                        }
                                        else if (dialog2.OkText == "cancel")
                                        {
                                            return;
                                        }
                                        else
                                        {
                                            UcAlertMessageBox ucAlert2 = new UcAlertMessageBox(_langDataVM.GetLangDictValue("ReturnPaymentDescriptionIsMandatory", "Return payment description is mandatory."), true);
                                            ucAlert2.ShowDialog();
                                        }
                                    }
                                    else
                                    {
                                        return;
                                    }
                                }
                            }

                            // With the invoice module active, the fee product is offered once. It
                            // is only offered when the basket has no line with the fee product's
                            // id, and it is added only if the user confirms.
                            if (ModulesHandler.IsActiveInvoice)
                            {
                                TilesVM objFeeTilesVM = _tilesModel.GetFeeProduct(SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode);
                                if (objFeeTilesVM != null && !SelectedBasketsViewModel.SelectedBasket.ListTileProduct.Any(x => x.ProductId == objFeeTilesVM.ProductId))
                                {
                                    ucQuestionMessageBox ucQuestionMessage = new ucQuestionMessageBox(_langDataVM.GetLangDictValue("ApplicationTitle", "SelviNix"), _langDataVM.GetLangDictValue("ConfirmFeeProduct", "Do you want to add fee product?"), _langDataVM.GetLangDictValue("lblYes", "Yes"), _langDataVM.GetLangDictValue("lblNo", "No"), false);
                                    dRes = ucQuestionMessage.ShowDialog();
                                    if (dRes == true)
                                    {
                                        AddFeeProductInCart(objFeeTilesVM);
                                    }
                                }
                            }

                            // Hides the debug text and the cancel-payment button before the amount
                            // is checked.
                            DebugText = string.Empty;
                            DebugVisibility = "Collapsed";
                            CancelPaymentVisibility = "Collapsed";
                            // A zero amount is rejected with a message and no payment is recorded.
                            if (TxtAmount != 0)
                            {
                                decimal actualPayAmount, reqPayAmount;
                                try
                                {
                                    // For a sale, the entered amount is made positive. For a
                                    // return, its sign is kept so it can match a negative total.
                                    actualPayAmount = isReturnOrder == false ? Math.Abs(TxtAmount) : TxtAmount;
                                }
                                catch (Exception ex)
                                {
                                    UcAlertMessageBox ucAlert = new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgEnterProperAmount", "Please enter proper amount."), true);
                                    ucAlert.ShowDialog();
                                    AppLog.Error(sClassName: nameof(RestaurantSalesViewModel), sMethodName: "TerminalManualPaymentCommandExecute", sErrorMessage: ex.ToString());
                                    return;
                                }

                                reqPayAmount = default;
                                // The amount due is the basket Total minus what is already paid.
                                // `TotalPaid` is formatted text, so it is converted back to a
                                // decimal. A blank value means nothing is paid yet. Example: Total
                                // 500 with TotalPaid blank gives 500.
                                reqPayAmount = !string.IsNullOrWhiteSpace(TotalPaid) ? SelectedBasketsViewModel.SelectedBasket.Total - CoreHelper.ConvertToDecimal(TotalPaid) : SelectedBasketsViewModel.SelectedBasket.Total;

                                // The invoice must equal either the amount due or the basket's
                                // rounded TotalPay. Anything else is rejected as not the exact
                                // order amount.
                                if (actualPayAmount == reqPayAmount || actualPayAmount == SelectedBasketsViewModel.SelectedBasket.TotalPay)
                                {
                                    if (actualPayAmount > reqPayAmount && actualPayAmount > actualPayAmount)
                                    {
                                        // When the over-pay message is confirmed, focus goes back
                                        // to the amount box with the caret after the
                                        // invariant-culture text of the amount, and the method
                                        // returns.
                                        UcErrorMessageBox ucErrorMsg = new UcErrorMessageBox(_langDataVM.GetLangDictValue("MessageOverPayAmount", "Entered amount is over pay."));
                                        dRes = ucErrorMsg.ShowDialog();
                                        if (dRes == true)
                                        {
                                            _txtAmount.Focus();
                                            _txtAmount.SelectionStart = TxtAmount.ToString(CultureInfo.InvariantCulture).Length;
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        // The stored payment uses the amount due for both Amount
                                        // and PaidAmount. The summary row and running totals below
                                        // use the entered amount, and the two differ when the
                                        // match was against TotalPay.
                                        PaymentVM objPaymentVM = new PaymentVM();
                                        objPaymentVM.Amount = reqPayAmount;
                                        objPaymentVM.PaidAmount = reqPayAmount;
                                        objPaymentVM.PaymentType = _langDataVM.GetLangDictValue("InvoicePaymentType", "INVOICE");
                                        objPaymentVM.PaymentTypeId = PaymentTypesHandler.InvoicePaymentTypeId;
                                        _listPayment.Add(objPaymentVM);

                                        //Inserting journal event
                                        ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalInvoicePayment.ToString(), "Invoice payment method.") + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + " " + $"{objPaymentVM.Amount:N}", UserInfoDTO.SellerId);
                                    }

                                    // Builds one summary row for the payment panel as a 2:3:4
                                    // star-width grid. Row 0 holds the localized INVOICE label
                                    // across the first two columns and the right-aligned amount in
                                    // the last column. Row 1 holds a dashed one-pixel separator
                                    // across all three columns.
                                    Grid objGrid = new Grid();
                                    objGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                                    objGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
                                    objGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) });

                                    objGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });
                                    objGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });

                                    Label lblPaymentType = new Label();
                                    lblPaymentType.SetValue(ContentControl.ContentProperty, _langDataVM.GetLangDictValue("InvoicePaymentType", "INVOICE") + " :");
                                    lblPaymentType.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Left);
                                    lblPaymentType.SetValue(Grid.ColumnProperty, 0);
                                    lblPaymentType.SetValue(Grid.ColumnSpanProperty, 2);
                                    lblPaymentType.SetValue(Grid.RowProperty, 0);
                                    lblPaymentType.Foreground = new SolidColorBrush(SearchBoxTextColor);
                                    objGrid.Children.Add(lblPaymentType);

                                    Label lblAmount = new Label();
                                    lblAmount.SetValue(ContentControl.ContentProperty, $"{actualPayAmount:N}");
                                    lblAmount.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Right);
                                    lblAmount.SetValue(Grid.ColumnProperty, 2);
                                    lblAmount.SetValue(Grid.RowProperty, 0);
                                    lblAmount.Foreground = new SolidColorBrush(SearchBoxTextColor);
                                    objGrid.Children.Add(lblAmount);

                                    var line = new Rectangle();
                                    var brushColor = new SolidColorBrush(Colors.Gray);
                                    line.Margin = new Thickness(5, 0, 0, 0);
                                    line.Stroke = brushColor;
                                    line.StrokeThickness = 1;
                                    line.Height = 1;
                                    // Dash pattern of 2 units drawn, 4 units gap, in multiples of
                                    // the stroke thickness.
                                    line.StrokeDashArray = new DoubleCollection { 2, 4 };
                                    line.SetValue(Grid.RowProperty, 1);
                                    line.SetValue(Grid.ColumnProperty, 0);
                                    line.SetValue(Grid.ColumnSpanProperty, 3);
                                    objGrid.Children.Add(line);

                                    _spPaymentSummary.Children.Add(objGrid);
                                    // Moves the entered amount from left-to-pay to paid, and
                                    // rewrites the `TotalPaid` text that the next payment's
                                    // amount-due calculation reads.
                                    _leftToPay -= actualPayAmount;
                                    _totalPaid += actualPayAmount;
                                    TotalPaid = $"{_totalPaid:N}";

                                    // Voucher sums are worked out again here because the cart may
                                    // have gained the fee product. They are taken off the amount
                                    // due before it is added to the credit sales counter.
                                    decimal voucherAmount = default;
                                    voucherAmount = SelectedBasketsViewModel.SelectedBasket.ListTileProduct.Where(x => x.IsGiftCard == true).Sum(x => x.ProductPriceExclVat * x.Quantity);

                                    decimal prefillVoucherAmount = default;
                                    prefillVoucherAmount = SelectedBasketsViewModel.SelectedBasket.ListTileProduct.Where(x => x.IsPrefillVoucher == true).Sum(x => x.ProductPriceExclVat * x.Quantity);

                                    UpdateOrderView();
                                    // The credit sales counter goes up by one with the amount due
                                    // less voucher value. Example: due 500 with a 100 gift card
                                    // records 400.
                                    ApplicationVariables.ObjCashSettlementModel.InsertZReportCounters(EnumCounterCodes.NumberOfTotalCreditSalesValue.ToString(), 1, UserInfoDTO.SellerId, reqPayAmount - (voucherAmount + prefillVoucherAmount));
                                }
                                else
                                {
                                    UcAlertMessageBox ucAlert = new UcAlertMessageBox(_langDataVM.GetLangDictValue("InvoiceNeedToExactOrderAmount", "Inovice needs to be for the exact order amount."), true);
                                    ucAlert.ShowDialog();
                                    return;
                                }
                            }
                            else
                            {
                                UcAlertMessageBox ucAlert = new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgEnterProperAmount", "Please enter proper amount."), true);
                                ucAlert.ShowDialog();
                                return;
                            }
                        }
                        else
                        {
                            // A missing email is reported first. Confirming the message opens the
                            // customer edit dialog in invoice mode, and afterwards the method
                            // returns without recording a payment, so the user has to start the
                            // invoice again.
                            if (string.IsNullOrWhiteSpace(custEmail))
                            {
                                UcAlertMessageBox ucAlert = new UcAlertMessageBox(_langDataVM.GetLangDictValue("CustomerEmailRequiredForInvoice", "Customer email is required for invoice payment."), true);
                                dRes = ucAlert.ShowDialog();
                                if (dRes == true)
                                {
                                    ViewModelLocator objViewModelLocator = new ViewModelLocator();
                                    objViewModelLocator.AddCustomersViewModel.CustomerUuid = SelectedBasketsViewModel.SelectedBasket.CustomerUuid;
                                    objViewModelLocator.AddCustomersViewModel.IsInvoicePayment = true;
                                    AddCustomersView objAddCustomersView = new AddCustomersView();
                                    objAddCustomersView.ShowDialog();
                                    objViewModelLocator.AddCustomersViewModel.IsInvoicePayment = false;
                                }
                            }
                            else
                            {
                                // Reached when the email is present but the address or location is
                                // blank. Confirming opens the customer edit dialog in invoice
                                // mode, then the method returns.
                                UcAlertMessageBox ucAlert = new UcAlertMessageBox(_langDataVM.GetLangDictValue("CustomerAddressRequiredForInvoice", "Customer address required for invoice payment. please enter it."), true);
                                dRes = ucAlert.ShowDialog();
                                if (dRes == true)
                                {
                                    ViewModelLocator objViewModelLocator = new ViewModelLocator();
                                    objViewModelLocator.AddCustomersViewModel.CustomerUuid = SelectedBasketsViewModel.SelectedBasket.CustomerUuid;
                                    objViewModelLocator.AddCustomersViewModel.IsInvoicePayment = true;
                                    AddCustomersView objAddCustomersView = new AddCustomersView();
                                    objAddCustomersView.ShowDialog();
                                    objViewModelLocator.AddCustomersViewModel.IsInvoicePayment = false;
                                }
                            }
                        }
                        return;
                    }
                    else
                    {
                        // With no customer on the basket, the search dialog opens in invoice mode
                        // with customer editing hidden. Both settings are restored after it
                        // closes.
                        ViewModelLocator objViewModelLocator = new ViewModelLocator();
                        objViewModelLocator.AddCustomersViewModel.CustomerUuid = Guid.Empty;
                        objViewModelLocator.AddCustomersViewModel.IsInvoicePayment = true;
                        objViewModelLocator.SearchCustomersViewModel.IsEditCustAllow = "Collapsed";
                        SearchCustomersFormView objSearchCustomersFormView = new SearchCustomersFormView();
                        objSearchCustomersFormView.ShowDialog();
                        objViewModelLocator.AddCustomersViewModel.IsInvoicePayment = false;
                        objViewModelLocator.SearchCustomersViewModel.IsEditCustAllow = "Visible";
                        // A customer name on the basket means one was picked. The event is
                        // journaled and the loop restarts, so the customer branch now runs with
                        // that customer.
                        if (!string.IsNullOrWhiteSpace(SelectedBasketsViewModel.SelectedBasket.CustomerName))
                        {
                            //Inserting journal event
                            ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalCustomerAddedToOrder.ToString(), "Customer is added to order.") + " " + _langDataVM.GetLangDictValue("lblCustomerName", "Customer Name") + ": " + SelectedBasketsViewModel.SelectedBasket.CustomerName, UserInfoDTO.SellerId);

                            if (_isCustomerAddedFromSearchCustomer)
                            {
                                isFirstTimeLoading = false;
                            }
                            continue;
                        }
                    }
                    break;
                }

                // Collapses the master page footer and marks the cart as changed. Both happen only
                // after the loop's `break`.
                Application.Current.Resources["MasterPageFooterHeight"] = new GridLength(0, GridUnitType.Pixel);
                _isCartChanged = true;
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed. Any payment line, summary row or counter
                // update already made before the exception stays in place.
                AppLog.Error(sClassName: nameof(RestaurantSalesViewModel), sMethodName: nameof(InvoicePaymentCommandExecute), sErrorMessage: ex.ToString());
            }
        }
    }
}
