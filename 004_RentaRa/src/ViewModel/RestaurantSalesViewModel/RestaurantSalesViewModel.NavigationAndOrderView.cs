/*
 * Handles the UI and bookkeeping that follow a restaurant sale, including the multipayment and
 * search-list navigation buttons, the paid-summary panel and kitchen ticket printing.
 * CloseOrderView is the central flow. It saves the order through InsertOrder, then prints the
 * receipt, updates Z-report counters, prints kitchen tickets, shows change due and resets the view
 * for the next sale. When saving fails it clears the payment state and shows an error instead. The
 * methods share the view model's payment lists, _listBongChangeProduct, the selected basket and
 * the receipt-type fields. Each method catches and logs its own exceptions rather than letting
 * them reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using RentaRa.Model;
using RentaRa.Model.VM;
using RentaRa.Print;
using RentaRa.ViewModel.ViewModel;
using RentaRa.Views.UserControls;
using RentaRa.Common;
using RentaRa.Common.Enums;
using RentaRa.SmartWaves;
using RentaRa.Common.Vim;
using RentaRa.ViewModel.Basket;
using TextBlock = System.Windows.Controls.TextBlock;

namespace RentaRa.ViewModel.RestaurantSalesViewModel
{
    public partial class RestaurantSalesViewModel : ViewModelBase
    {
        /// <summary>
        /// This method enable multipayment switch button visibility or not according to multipayment setting.
        /// </summary>
        /// <param name="listOfShownLinesInCart"></param>
        private void ManageNavigationButtons(List<TilesVM> listOfShownLinesInCart = null)
        {
            try
            {

                // Multipayment
                if (!ModulesHandler.IsActiveMultipayment || PosHandler.MultipaymentTerminalList.All(t => t.Status == EnumTerminalStatus.Disabled))
                {
                    SwitchMultipaymantButtonVisibility = Visibility.Hidden;
                    IsMultipaymentPanelVisibility = Visibility.Hidden;
                }
                else
                {
                    SwitchMultipaymantButtonVisibility = Visibility.Visible;
                    IsMultipaymentPanelVisibility = Visibility.Visible;
                }

            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "ManageNavigationButtons", ex.Message);
            }
        }

        /// <summary>
        /// This method is used for enabling and disabling navigation buttons for products.
        /// </summary>
        private void ManageSearchNavigationButtons()
        {
            // The checks run in sequence, and a later match overwrites an earlier one. For
            // example, with 25 results, a window of 10 to 20 enables both buttons; a window of 20
            // to 25 disables Down and enables Up.
            try
            {
                if (_listSearchProducts.Count < NumberOfSearchProducts)
                {
                    IsEnableSearchDownButton = false;
                }

                if (SearchOverheadEnd < _listSearchProducts.Count)
                {
                    IsEnableSearchDownButton = true;
                }

                if (SearchOverheadEnd == _listSearchProducts.Count)
                {
                    IsEnableSearchDownButton = false;
                }

                if (SearchOverheadStart > 0)
                {
                    IsEnableSearchUpButton = true;
                }

                if (SearchOverheadStart == 0)
                {
                    IsEnableSearchUpButton = false;
                }

                // An empty result list overrides every earlier check and disables both buttons.
                if (_listSearchProducts.Count == 0)
                {
                    IsEnableSearchUpButton = false;
                    IsEnableSearchDownButton = false;
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "ManageSearchNavigationButtons", ex.Message);

            }
        }

        private void CloseOrderView(bool isReturn = false, bool isFromIntegratedTerminal = false)
        {
            try
            {
                // A return value of 0 from InsertOrder is treated as a failed save. This branch
                // drops all collected payments, gift cards, credit notes and card data, disables
                // the cart, and then reports the error. Unlike the success branch, it does not
                // call ClearAndRefreshRestaurantView.
                if (InsertOrder(isReturn) == 0)
                {
                    TipsAmount = 0;

                    _listPayment.Clear();
                    _listGiftCards.Clear();
                    _listCreditNotes.Clear();

                    ClearPaidSummaryDetails();
                    _listTempNumbers.Clear();
                    BtnBackToTilesVisibility = "Visible";


                    UpdateRestaurantVisuals(false, false, false, false);
                    _bankAxept.Clear();

                    lastCardData = null;

                    IsEnableCartButtons = false;
                    IsEnableBasketsHeader = false;

                    VisibilityToPayButton = "Collapsed";
                    VisibilityQuickPayButton = "Collapsed";

                    // There are some requested new mode for board management and in this mode
                    // we informa user.
                    if (ModulesHandler.IsActiveBoardManagement)
                    {
                        // With board management active, the collapsed value is also applied to
                        // IsVisibleSOH.
                        IsVisibleSOH = "Collapsed";
                    }

                    UcErrorMessageBox ucErrorMessageBox = new UcErrorMessageBox(_langDataVM.GetLangDictValue("msgErrorInSaveOrder", "Error in save order.!"), true);
                    ucErrorMessageBox.ShowDialog();
                }
                else
                {
                    // Any exception from printing or counters is caught here, so the finally block
                    // below still runs. The sale is therefore saved in the split-bill model and
                    // the view is cleared even if the receipt failed to print.
                    try
                    {

                        // If the current order is not return, we will generate this RegisterPurchase request object and save this response in the related object
                        if (!isReturn)
                        {
                            // The null-conditional call leaves smartWavesPurchaseRequest null when
                            // no SmartWavesClass is set. That value is then passed to Printing.
                            smartWavesPurchaseRequest = SmartWavesClass?.RegisterPurchase();
                        }

                        // IsPrintNGoReady is true only when the Print-N-Go setting is on and the
                        // terminal connection check succeeds. A false value sends gift cards,
                        // credit notes and kitchen tickets through local generation further down.
                        bool IsPrintNGoReady = false;
                        if (PosHandler.IsPrintNGoReadyToPrint)
                        {
                            //Check connection if it's ready, print 
                            IsPrintNGoReady = CoreHelper.IsConnectionToTermialForPrintNGo();
                        }

                        // Printing takes the current basket, payments, gift cards, credit notes
                        // and receipt options. These are read here, before the finally block
                        // clears the view.
                        _printingObject = new Printing(_listBongChangeProduct, _salesOrderModel, SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode, _listCreditNotes, _listGiftCards, SelectedBasketsViewModel.SelectedBasket.ListComboProduct,
                                _listPayment, _orderVM, SelectedBasketsViewModel.SelectedBasket.ListTileProduct, SelectedBasketsViewModel.SelectedBasket.CustomerUuid,
                                ReceiptTypeDBTxt, GiftCardRestAmount, SwitchIsByttelapp, _langDataVM, SelectedBasketsViewModel.SelectedBasket.CustomerName, SelectedBasketsViewModel.SelectedBasket.CartTableObject,smartWavesPurchaseRequest);

                        if (isReturn)
                        {
                            _printingObject.PrintReceipt(_bankAxept, false, IsPrintNGoReady, isFromIntegratedTerminal);
                        }
                        else
                        {
                            // Sales add one to either the invoice-receipt or the sales-receipt
                            // Z-report counter, chosen by IsInvoicePaymentOrder, with TotalPay as
                            // the amount. Returns print without touching any counter.
                            ApplicationVariables.ObjCashSettlementModel.InsertZReportCounters(_orderVM.IsInvoicePaymentOrder ? EnumCounterCodes.NumberOfInvoiceReceiptsValue.ToString() : EnumCounterCodes.NumberOfSalesReceiptsValue.ToString(), 1, UserInfoDTO.SellerId, Convert.ToDecimal(_orderVM.TotalPay));
                            _printingObject.PrintReceipt(_bankAxept, false, IsPrintNGoReady, isFromIntegratedTerminal);
                        }

                        #region
                        // Prefill vouchers are summed as excluding-VAT price times quantity. For
                        // example, two vouchers at 100 give 200, and the prefill-voucher counter
                        // is increased by one receipt with that amount.
                        decimal prefillVoucherTotal = SelectedBasketsViewModel.SelectedBasket.ListTileProduct.Where(x => x.IsPrefillVoucher).Sum(x => x.ProductPriceExclVat * x.Quantity);
                        if (prefillVoucherTotal > 0)
                        {
                            ApplicationVariables.ObjCashSettlementModel.InsertZReportCounters(EnumCounterCodes.NumberOfPrefillVouchersValue.ToString(), 1, UserInfoDTO.SellerId, Convert.ToDecimal(prefillVoucherTotal));
                        }

                        #endregion

                        // Local generation and kitchen printing run when Print-N-Go is switched
                        // off or its terminal could not be reached.
                        if (!PosHandler.IsPrintNGoReadyToPrint || !IsPrintNGoReady)
                        {
                            _printingObject.GenerateGiftCards(false);
                            _printingObject.GenerateCreditNotes();

                            // Here, kitchen printer is controlled and if there is any product will be printed, it will be printed. 
                            if (ModulesHandler.IsActiveKitchenPrinters)
                            {
                                // Check if there is any product to be printed on bong or not. We check if there is any product, which haven't printed yet.            
                                bool activeProduct = SelectedBasketsViewModel.SelectedBasket.ListTileProduct.Any(t => t.IsPrintOnBong && !t.IsBonged);

                                if (!activeProduct)
                                {
                                    // A kitchen ticket is also needed when only changed products,
                                    // such as quantity edits, are still unprinted, even if no
                                    // basket line itself is pending.
                                    activeProduct = _listBongChangeProduct.Where(m => !m.IsBonged).Count() > 0;
                                }

                                if (activeProduct)
                                {
                                    Bong bong = new Bong(SelectedBasketsViewModel.SelectedBasket.ListTileProduct, SelectedBasketsViewModel.SelectedBasket.CartTableObject, SelectedBasketsViewModel.SelectedBasket.CustomerName, SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode, SelectedBasketsViewModel.SelectedBasket.ListComboProduct, _listBongChangeProduct);
                                    bong.Print();
                                    // The change list is cleared only after Print returns. If it
                                    // throws, the entries remain and the outer catch reports a
                                    // print error.
                                    _listBongChangeProduct.Clear();
                                }
                            }
                        }

                        // A negative _leftToPay means the customer overpaid. The amount is rounded
                        // to whole units away from zero, so -1.6 shows 2, -0.5 shows 1, and -0.4
                        // rounds to 0 and opens no drawer. Returns never show change.
                        if (_leftToPay < 0 && !isReturn && Math.Round(Math.Abs(_leftToPay), 0, MidpointRounding.AwayFromZero) >= 1)
                        {
                            CoreHelper.OpenCashDrawer();
                            new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgReturnToCustomer", "Return to Customer:") +
                                                  Math.Round(Math.Abs(_leftToPay), 0, MidpointRounding.AwayFromZero).ToString("N", CultureInfo.CurrentCulture), true).ShowDialog();
                        }

                    }
                    catch (Exception ex)
                    {
                        AppLog.Error("RestaurantSalesViewModel", "CloseOrderView(1)", ex.ToString());

                        UcErrorMessageBox ucErrorMessageBox = new UcErrorMessageBox(_langDataVM.GetLangDictValue("msgErrorInPrintReceipt", "Error in print receipt.!"), true);
                        ucErrorMessageBox.ShowDialog();
                    }
                    finally
                    {
                        // SaleSaved runs before the view is cleared, and ReturnRestToSale runs
                        // after it.
                        new ViewModelLocator().SplitBillViewModel.SaleSaved(SelectedBasketsViewModel.SelectedBasket);
                        ClearAndRefreshRestaurantView();
                        new ViewModelLocator().SplitBillViewModel.ReturnRestToSale();

                        if (PosHandler.IsLogOutUserAfterSaleSettingActive)
                        {
                            // With the logout-after-sale setting, a message on the lock-screen
                            // token asks the shell to lock the POS once the sale finishes.
                            Messenger.Default.Send<string>("ShowLockScreen", "ShowLockScreenToken");
                        }

                        // The receipt choice is reset so that the next order defaults to a printed
                        // receipt, with the Byttelapp switch turned off when that module is
                        // active.
                        ReceiptTypeTxt = _langDataVM.GetLangDictValue("btnPrint", "Print");
                        ReceiptTypeDBTxt = "print";
                        ReceiptTypeValue = "";
                        if (ModulesHandler.IsActiveByttelapp)
                        {
                            SwitchIsByttelapp = _langDataVM.GetLangDictValue("Off", "Off");
                        }
                    }
                }

                // SmartWavesClass is reset after both the failed and the saved paths. If an
                // exception escapes to the outer catch before this line, the reset is skipped.
                SmartWavesClass = null;
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "CloseOrderView", ex.ToString());

                UcErrorMessageBox ucErrorMessageBox = new UcErrorMessageBox(_langDataVM.GetLangDictValue("msgErrorInSaveOrder", "Error in save order.!"), true);
                ucErrorMessageBox.ShowDialog();
            }
        }

        /// <summary>
        /// Prints a kitchen ticket for the selected basket regardless of the kitchen-printer module
        /// or pending products, then empties the change list.
        /// </summary>
        private void PrintBong()
        {
            try
            {
                Bong bong = new Bong(SelectedBasketsViewModel.SelectedBasket.ListTileProduct, SelectedBasketsViewModel.SelectedBasket.CartTableObject, SelectedBasketsViewModel.SelectedBasket.CustomerName, SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode, SelectedBasketsViewModel.SelectedBasket.ListComboProduct, _listBongChangeProduct);
                bong.Print();

                // The clear runs only if Print succeeded, so changes that failed to print stay
                // queued for the next ticket.
                _listBongChangeProduct.Clear();
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "PrintBong", ex.ToString());
            }
        }

        /// <summary>
        /// This method wrapped received text according to max char param
        /// </summary>
        /// <param name="p_Input"></param>
        /// <param name="p_MaxCharacters"></param>
        /// <returns></returns>
        protected List<string> WordWrap(string p_Input, int p_MaxCharacters)
        {
            List<string> ReturnString = new List<string>();

            try
            {
                // Without CRLF breaks, the text is cut into fixed-width chunks regardless of word
                // boundaries. For example, "abcdefg" with 3 gives "abc", "def", "g", and an empty
                // string gives an empty list.
                if (!p_Input.Contains("\r\n"))
                {
                    for (int F = 0; F < p_Input.Length; F = F + p_MaxCharacters)
                    {
                        ReturnString.Add(p_Input.Substring(F, Math.Min(p_MaxCharacters, p_Input.Length - F)));
                    }
                }
                else
                {
                    string[] inputs = { "\r\n" };
                    // With CRLF breaks, each segment is kept whole and joined to the previous ones
                    // with spaces until the next segment would exceed the limit. For example,
                    // "ab\r\ncd\r\nef" with 5 gives "ab cd" and "ef". A segment longer than the
                    // limit is never split.
                    string[] stringsEfterSplit = p_Input.Split(inputs, StringSplitOptions.None);

                    string line = string.Empty;

                    foreach (string value in stringsEfterSplit)
                    {
                        // The length test uses the accumulated line including its trailing space,
                        // and the limit is compared with ">". So "ab " plus "cd" (5 characters)
                        // still fits a limit of 5.
                        if ((line + value).Length > p_MaxCharacters)
                        {
                            ReturnString.Add(line.Trim());
                            line = string.Empty;
                        }

                        line += value + " ";
                    }

                    // The last partial line is added after the loop, trimmed of its trailing
                    // space.
                    if (line.Length > 0)
                        ReturnString.Add(line.Trim());
                }

            }
            catch (Exception ex)
            {
                // On any exception, such as a null input, the error is logged and whatever lines
                // were already built are returned.
                AppLog.Error("RestaurantSalesViewModel", "WordWrap", ex.ToString());

            }

            return ReturnString;
        }

        #region Stack Panel Operations

        /// <summary>
        /// This method clears ui depends on paids
        /// </summary>
        private void ClearPaidSummaryDetails()
        {
            try
            {
                // Grids are collected first and removed in a second loop, because removing from
                // Children while enumerating it would throw. Children that are not Grid elements
                // stay in the panel.
                List<UIElement> lstToRemove = new List<UIElement>();

                foreach (UIElement ui in _spPaymentSummary.Children)
                {
                    if (ui is Grid)
                    {
                        lstToRemove.Add(ui);
                    }
                }

                foreach (UIElement removeUi in lstToRemove)
                {
                    _spPaymentSummary.Children.Remove(removeUi);
                }

                // The numeric paid total and both display strings are reset together so that the
                // next payment starts from zero.
                _totalPaid = 0;
                ToPay = string.Empty;
                TotalPaid = string.Empty;

            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "ClearPaidSummaryDetails", ex.ToString());

            }
        }

        #endregion
    }
}
