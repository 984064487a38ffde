/*
 * Finishes or rolls back the restaurant multi-payment flow that is driven by SilentPaymentInfo
 * records. PaymentSuccess takes gift card and prefill voucher lines out of the order totals and
 * adds them back as separate misc rows. It also copies terminal data onto card payments, builds a
 * basket backup when a table is attached, and saves through FinishTransaction; only if that save
 * succeeds does it notify board management and write one journal event per payment. RestoreOrder
 * rebuilds the selected basket's tiles from the same record when payment fails. FreeBoardOnFailure
 * and IsBoardInMultipaymentProcess both read the shared _silentPaymentList, which links each
 * pending payment to its terminal index and table.
 */
using System;
using RentaRa.Common;
using RentaRa.Common.Enums;
using RentaRa.Model;
using RentaRa.Model.VM;
using RentaRa.ViewModel.ViewModel;
using RentaRa.ViewModel.Basket;
using RentaRa.Views.UserControls;
using System.Linq;
using System.Windows;
using System.Globalization;

namespace RentaRa.ViewModel.RestaurantSalesViewModel
{
    public partial class RestaurantSalesViewModel
    {
        /// <summary>
        /// Do the first events on payment success
        /// </summary>
        /// <param name="paymentInfo"></param>
        private void PaymentSuccess(SilentPaymentInfo paymentInfo)
        {
            // Any exception in the steps below is caught, logged and shown as a save error,
            // including one thrown after FinishTransaction has already saved. In that case the
            // journal events that are left and RefreshTotalOrders are skipped.
            try
            {
                // Gift card lines are summed as ex-VAT unit price times quantity. For example, one
                // gift card line at 100 with quantity 2 gives 200.
                decimal giftCardAmount = paymentInfo.TileProductList.Where(x => x.IsGiftCard).Sum(x => x.ProductPriceExclVat * x.Quantity);
                // Prefill voucher lines are summed the same way, so two such lines at 50 × 1 and
                // 25 × 2 give 100.
                decimal customerVoucherAmount = paymentInfo.TileProductList.Where(x => x.IsPrefillVoucher).Sum(x => x.ProductPriceExclVat * x.Quantity);

                // Gift cards and vouchers are taken out of the order totals because they are
                // recorded separately as misc rows further down. For example, TotalToPay 500 with
                // a 200 gift card and no voucher gives 300.
                paymentInfo.Order.TotalPriceInclVat = paymentInfo.TotalToPay - (giftCardAmount + customerVoucherAmount);
                // The same combined amount is subtracted from the ex-VAT total, because both sums
                // above were built from ex-VAT prices.
                paymentInfo.Order.TotalPriceExclVat = paymentInfo.TotalToPayExclVat - (giftCardAmount + customerVoucherAmount);
                // TotalPay is set to the same reduced incl-VAT figure as TotalPriceInclVat.
                paymentInfo.Order.TotalPay = paymentInfo.TotalToPay - (giftCardAmount + customerVoucherAmount);
                // Rounding is cleared, so the saved totals are exactly the differences computed
                // above.
                paymentInfo.Order.RoundOff = 0;

                // Every payment with the card type id receives the same terminal text and card
                // details, because the payment info holds a single set of terminal strings and one
                // CardInfo.
                foreach (PaymentVM payment in paymentInfo.PaymentsList)
                {
                    if (payment.PaymentTypeId == PaymentTypesHandler.CardPaymentTypeId)
                    {
                        string terminalText = string.Empty;
                        // The terminal strings are joined with no separator. An empty list leaves
                        // TerminalText as an empty string.
                        foreach (string str in paymentInfo.BankAxeptStrings)
                        {
                            terminalText += str;
                        }
                        payment.TerminalText = terminalText;
                        // When CardInfo is null, the masked PAN and the brand on the payment keep
                        // whatever values they already had.
                        if (paymentInfo.CardInfo != null)
                        {
                            payment.CardMaskedPan = paymentInfo.CardInfo.MaskedPan;
                            payment.CardPaymentBrand = paymentInfo.CardInfo.PaymentBrand;
                        }
                    }
                }

                // A misc row is added only for a positive sum, so a zero total from the filter
                // above adds nothing.
                if (giftCardAmount > 0)
                {
                    OrderMiscVM orderGiftCardMisc = new OrderMiscVM() { Amount = Convert.ToDecimal(giftCardAmount), Type = ApplicationVariables.GiftCardCode };
                    paymentInfo.OrderMiscList.Add(orderGiftCardMisc);
                }

                // The customer voucher row is handled the same way as the gift card row, using the
                // voucher type code.
                if (customerVoucherAmount > 0)
                {
                    OrderMiscVM misc = new OrderMiscVM { Amount = Convert.ToDecimal(customerVoucherAmount), Type = ApplicationVariables.CustomerVoucherCode };
                    paymentInfo.OrderMiscList.Add(misc);
                }

                // For orders without a table, basket stays null, so no backup goes to
                // FinishTransaction and SaleSaved is not called.
                BasketViewModel basket = null;

                if (paymentInfo.CartTableObject != null)
                {
                    // The backup basket is built from the payment info's own lists and customer,
                    // not from the currently selected basket, which may have changed since the
                    // payment started.
                    basket = new BasketViewModel();
                    basket.ListTileProduct = paymentInfo.TileProductList;
                    basket.ListComboProduct = paymentInfo.ComboProductList;
                    basket.CartTableObject = paymentInfo.CartTableObject;
                    basket.CustomerUuid = paymentInfo.CustomerUuid;
                    basket.ChangeTakeAwayMode(paymentInfo.IsTakeAwayMode);
                }

                // Order lines are sorted by LineNumber before saving. The journal and board
                // updates below run only when FinishTransaction returns true; on false, only
                // RefreshTotalOrders follows.
                if (_salesOrderModel.FinishTransaction(paymentInfo.Order, paymentInfo.OrderVMList.OrderBy(m => m.LineNumber).ToList(), paymentInfo.PaymentsList, paymentInfo.GiftCardsVMList, paymentInfo.CreditNotesVMList, paymentInfo.OrderMiscList,
                                                       paymentInfo.CartTableObject, paymentInfo.ComboProductList, paymentInfo.StringHoldOrderUuid, false, 0, paymentInfo.PrefillVoucherVMList,
                                                       basketElementsBackup: basket))
                {
                    if (basket != null)
                    {
                        // A new ViewModelLocator is created here to reach
                        // BoardManagementViewModel. The split part and split rest values from the
                        // payment info are passed through with the basket.
                        new ViewModelLocator().BoardManagementViewModel.SaleSaved(basket, paymentInfo.SplitPart, paymentInfo.SplitRest);
                    }

                    // Exactly one journal event is written per payment, and the order of the
                    // checks decides which text is used. Cash comes first, then IsTerminalManual,
                    // then the specific type ids, and anything else falls through to the
                    // custom-method entry.
                    foreach (PaymentVM payment in paymentInfo.PaymentsList)
                    {
                        if (payment.PaymentTypeId == PaymentTypesHandler.CashPaymentTypeId)
                        {
                            // Cash is the only branch that logs PaidAmount next to Amount. Amounts
                            // use the "N" format in the current culture; for example, 1234.5
                            // becomes "1,234.50" under en-US.
                            ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(Common.Enums.EnumJournalEventText.JournalCashPayment.ToString(), "Cash payment method.") + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + ": " + payment.Amount.ToString("N", CultureInfo.CurrentCulture) + ", " + _langDataVM.GetLangDictValue("lblPaidAmount", "Paid Amount") + ": " + payment.PaidAmount.ToString("N", CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
                        }
                        else if (payment.IsTerminalManual)
                        {
                            // Because this flag is checked before the card type id, a
                            // manual-terminal payment that carries the card type id is logged as a
                            // manual card payment, not as an integrated card payment.
                            ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(Common.Enums.EnumJournalEventText.JournalCardManualPayment.ToString(), "Card manual payment method.") + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + ": " + payment.Amount.ToString("N", CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
                        }
                        else if (payment.PaymentTypeId == PaymentTypesHandler.CardPaymentTypeId)
                        {
                            // Reached only by card-type payments that are not flagged as manual
                            // terminal.
                            ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(Common.Enums.EnumJournalEventText.JournalCardPayment.ToString(), "Card payment method.") + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + ": " + payment.Amount.ToString("N", CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
                        }
                        else if (payment.PaymentTypeId == PaymentTypesHandler.GiftVoucherPaymentTypeId)
                        {
                            // The gift voucher, credit note, customer voucher, invoice and tips
                            // branches below all share the same layout: a localized method text,
                            // then a localized "Amount" label and the formatted amount.
                            ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(Common.Enums.EnumJournalEventText.JournalGiftCardPayment.ToString(), "Gift card payment method.") + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + ": " + payment.Amount.ToString("N", CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
                        }
                        else if (payment.PaymentTypeId == PaymentTypesHandler.CreditNotePaymentTypeId)
                        {
                            ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(Common.Enums.EnumJournalEventText.JournalCreditNotesPayment.ToString(), "Credit notes payment method.") + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + ": " + payment.Amount.ToString("N", CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
                        }
                        else if (payment.PaymentTypeId == PaymentTypesHandler.CustomerVoucherPaymentTypeId)
                        {
                            ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(Common.Enums.EnumJournalEventText.JournalCustomerVoucherPayment.ToString(), "Customer voucher payment method.") + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + ": " + payment.Amount.ToString("N", CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
                        }
                        else if(payment.PaymentTypeId == PaymentTypesHandler.InvoicePaymentTypeId)
                        {
                            ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(Common.Enums.EnumJournalEventText.JournalInvoicePayment.ToString(), "Invoice payment method.") + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + ": " + payment.Amount.ToString("N", CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
                        }
                        else if (payment.PaymentTypeId == PaymentTypesHandler.TipsPaymentTypeId)
                        {
                            // The four tips type ids each have their own branch, so each tips
                            // variant gets its own journal text.
                            ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(Common.Enums.EnumJournalEventText.JournalTipsPayment.ToString(), "Tips payment method.") + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + ": " + payment.Amount.ToString("N", CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
                        }
                        else if (payment.PaymentTypeId == PaymentTypesHandler.TipsCashPaymentTypeId)
                        {
                            ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(Common.Enums.EnumJournalEventText.JournalTipsCashPayment.ToString(), "Tips (Cash) payment method.") + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + ": " + payment.Amount.ToString("N", CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
                        }
                        else if (payment.PaymentTypeId == PaymentTypesHandler.TipsManualTerminalPaymentTypeId)
                        {
                            ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(Common.Enums.EnumJournalEventText.JournalTipsManualTerminalPayment.ToString(), "Tips (Manual Terminal) payment method.") + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + ": " + payment.Amount.ToString("N", CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
                        }
                        else if (payment.PaymentTypeId == PaymentTypesHandler.TipsIntegratedTerminalPaymentTypeId)
                        {
                            ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(Common.Enums.EnumJournalEventText.JournalTipsIntegratedTerminalPayment.ToString(), "Tips (Integrated Terminal) payment method.") + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + ": " + payment.Amount.ToString("N", CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
                        }
                        else
                        {
                            // Any unmatched type id is looked up in staticListPaymentMethods, and
                            // its name replaces the placeholder in the localized text. An id with
                            // no match inserts an empty name; more than one match makes
                            // SingleOrDefault throw, and the outer catch handles it.
                            ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(Common.Enums.EnumJournalEventText.JournalCustomPaymentMethod.ToString(), "Custom payment method.").Replace("%CUSTOM PAYMENT METHOD NAME%", ApplicationVariables.staticListPaymentMethods.SingleOrDefault(x => x.PaymentTypeId == payment.PaymentTypeId)?.PaymentMethodName ?? string.Empty) + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + ": " + payment.Amount.ToString("N", CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
                        }
                    }
                }

                // This runs after both a true and a false result from FinishTransaction, but not
                // after an exception.
                RefreshTotalOrders();
            }
            catch (Exception ex)
            {
                // Only the exception message is written to the log, not the stack trace.
                AppLog.Error("Multipayment", "PaymentSuccess", ex.Message, "");
                // The error box is shown modally through ShowDialog, so the caller waits until it
                // is closed.
                new UcErrorMessageBox(_langDataVM.GetLangDictValue("msgErrorInSaveOrder", "Error in save order.!"), true).ShowDialog();
            }
        }

        /// <summary>
        /// Method that restore the order if multipayment fail.
        /// </summary>
        /// <param name="paymentInfo">Payment info.</param>
        private void RestoreOrder(SilentPaymentInfo paymentInfo)
        {
            // Each saved product line is rebuilt as a new TilesVM and added back to the selected
            // basket. Lines with a null or zero combo parent go through AddTile, and all other
            // lines go through AddComboTile.
            foreach (var item in paymentInfo.TileProductList)
            {
                if (item.ComboParentProductId == null || item.ComboParentProductId == 0)
                {
                    TilesVM tileRestored = new TilesVM();
                    // For a manually changed price, the bill unit incl-VAT price becomes the
                    // incl-VAT price for every price field. Each ex-VAT price is then derived by
                    // dividing by a VAT multiplier.
                    if (item.IsPriceChanged)
                    {
                        decimal oldPrice = item.BillUnitProductPriceInclVat;
                        tileRestored.BillUnitProductPriceInclVat = tileRestored.ProductTakeAwayPriceInclVat = tileRestored.ProductPriceInclVat = oldPrice;
                        // The expression oldPrice - (oldPrice - oldPrice / m) reduces to oldPrice
                        // / m and is rounded to 2 decimals away from zero. For example, 125 / 1.25
                        // gives 100.00, and 99.99 / 1.25 = 79.992 gives 79.99.
                        tileRestored.BillUnitProductPriceExclVat = Math.Round(oldPrice - (oldPrice - (oldPrice / Convert.ToDecimal(item.BillProductVatRateMultiplier))), 2, MidpointRounding.AwayFromZero);
                        // The take-away ex-VAT price uses the take-away multiplier only when the
                        // item is take-away; otherwise it uses the normal product multiplier.
                        tileRestored.ProductTakeAwayPriceExclVat = item.IsTakeAway ? Math.Round(oldPrice - (oldPrice - (oldPrice / Convert.ToDecimal(item.ProductTakeAwayVatRateMultiplier))), 2, MidpointRounding.AwayFromZero) :
                            Math.Round(oldPrice - (oldPrice - (oldPrice / Convert.ToDecimal(item.ProductVatRateMultiplier))), 2, MidpointRounding.AwayFromZero);

                        tileRestored.ProductPriceExclVat = Math.Round(oldPrice - (oldPrice - (oldPrice / Convert.ToDecimal(item.ProductVatRateMultiplier))), 2, MidpointRounding.AwayFromZero);
                        tileRestored.IsPriceChanged = true;
                    }
                    else
                    {
                        // Lines whose price was not changed get all six stored prices copied
                        // unchanged, with no recalculation.
                        tileRestored.BillUnitProductPriceInclVat = item.BillUnitProductPriceInclVat;
                        tileRestored.BillUnitProductPriceExclVat = item.BillUnitProductPriceExclVat;
                        tileRestored.ProductTakeAwayPriceExclVat = item.ProductTakeAwayPriceExclVat;
                        tileRestored.ProductTakeAwayPriceInclVat = item.ProductTakeAwayPriceInclVat;
                        tileRestored.ProductPriceExclVat = item.ProductPriceExclVat;
                        tileRestored.ProductPriceInclVat = item.ProductPriceInclVat;
                        tileRestored.IsPriceChanged = false;
                    }

                    tileRestored.BillProductVatRateMultiplier = item.BillProductVatRateMultiplier;
                    tileRestored.NormalPriceInclVat = item.NormalPriceInclVat;
                    tileRestored.ProductPurchasePrice = item.ProductPurchasePrice;
                    tileRestored.IsTakeAway = item.IsTakeAway;
                    // IsGiftCard is not copied from the item. It is recomputed from the product
                    // id, so any id of zero or below counts as a gift card.
                    tileRestored.IsGiftCard = item.ProductId <= 0;
                    tileRestored.ProductVatRateMultiplier = item.ProductVatRateMultiplier;
                    tileRestored.ProductTakeAwayVatRateMultiplier = item.ProductTakeAwayVatRateMultiplier;
                    tileRestored.ProductTakeAwayVatRateId = item.ProductTakeAwayVatRateId;
                    tileRestored.PriceRuleId = item.PriceRuleId;
                    tileRestored.PriceRuleName = item.PriceRuleName;
                    tileRestored.CustomerGroupId = item.CustomerGroupId;

                    CustomersVM cVM = new CustomersVM();

                    // Every restored line sets or clears the basket's current customer, so the
                    // last line processed decides the final customer. A line with an empty Guid
                    // clears the customer even if an earlier line set one.
                    if (item.CustomerUuid != default(Guid))
                    {
                        SelectedBasketsViewModel.SetCustomerToCurrent(item.CustomerUuid, _tilesModel.GetCustomerName(item.CustomerUuid, ref cVM));
                    }
                    else
                    {
                        SelectedBasketsViewModel.DropCurrentCustomer();
                    }

                    tileRestored.ProductName = item.ProductName;
                    tileRestored.Quantity = item.Quantity;
                    tileRestored.UnitProductDiscount = item.UnitProductDiscount;
                    tileRestored.ProductDiscountPercentage = item.ProductDiscountPercentage;
                    tileRestored.ProductNumber = item.ProductNumber;

                    // Both branches build the same quantity-price label and differ only in
                    // StarText. The star and the price rule name appear when there is a unit
                    // discount, a changed price or a non-blank comment. The label looks like "2 *
                    // 45.00" with the weight scale suffix inserted; G29 drops trailing zeros, so
                    // 2.500 shows as "2.5".
                    if (tileRestored.UnitProductDiscount > Decimal.Zero || item.IsPriceChanged || !string.IsNullOrWhiteSpace(item.ProductComment))
                    {
                        tileRestored.CartProductQuantityPriceLabel = (item.RequireWeight ? Convert.ToDecimal(item.Quantity).ToString("G29") : item.Quantity.ToString("G29")) + RentaRa.ViewModel.RestaurantSalesViewModel.Helpers.TileHelper.GetWeightScale(item, false) + " * " + item.BillUnitProductPriceInclVat.ToString("N", CultureInfo.CurrentCulture);
                        tileRestored.StarText = "*" + item.PriceRuleName;
                    }
                    else
                    {
                        tileRestored.CartProductQuantityPriceLabel = (item.RequireWeight ? Convert.ToDecimal(item.Quantity).ToString("G29") : item.Quantity.ToString("G29")) + RentaRa.ViewModel.RestaurantSalesViewModel.Helpers.TileHelper.GetWeightScale(item, false) + " * " + item.BillUnitProductPriceInclVat.ToString("N", CultureInfo.CurrentCulture);
                        tileRestored.StarText = String.Empty;
                    }

                    // The basket's take-away mode is set once per line from the line's order-level
                    // flag, so the last line processed decides the mode.
                    SelectedBasketsViewModel.SelectedBasket.ChangeTakeAwayMode(item.IsOrderTakeAway);

                    // Cart totals are quantity times the item's bill unit prices, with no
                    // rounding. For example, 3 × 45.00 gives 135.00 incl VAT.
                    tileRestored.CartTotalProductPriceInclVat = item.Quantity * item.BillUnitProductPriceInclVat;
                    tileRestored.CartTotalProductPriceExclVat = item.Quantity * item.BillUnitProductPriceExclVat;
                    tileRestored.ProductVat = item.ProductVat;
                    tileRestored.ProductVatRateMultiplier = item.ProductVatRateMultiplier;
                    tileRestored.ProductId = item.ProductId;
                    tileRestored.ProductTakeAwayVatRateMultiplier = item.ProductTakeAwayVatRateMultiplier;

                    tileRestored.IsPrintOnBong = item.IsPrintOnBong;
                    tileRestored.IsBonged = item.IsBonged;
                    tileRestored.IsLocked = item.IsLocked;
                    tileRestored.ProductComment = item.ProductComment;
                    tileRestored.IsCombo = item.IsCombo;
                    tileRestored.ComboParentProductId = item.ComboParentProductId;
                    tileRestored.RowNumberUuid = item.RowNumberUuid;
                    tileRestored.CartIndexGuid = item.CartIndexGuid;
                    tileRestored.ParkedOrderUuid = item.ParkedOrderUuid;
                    tileRestored.RequireWeight = item.RequireWeight;
                    tileRestored.ChildProductsOnReceipt = item.ChildProductsOnReceipt;
                    tileRestored.Campaign = item.Campaign;
                    tileRestored.IsCampaignActive = item.IsCampaignActive;
                    tileRestored.WeightUnit = item.WeightUnit;
                    tileRestored.CategoryId = item.CategoryId;
                    //Campaign
                    if (!tileRestored.IsCombo && !SelectedBasketsViewModel.SelectedBasket.IsActiveReturnProductsMode)
                    {
                        // Campaigns are checked again only for non-combo tiles and only when the
                        // basket is not in return mode, so the flag passed here is false whenever
                        // this call runs.
                        _campaignsModel.CheckForCampaignsProducts(tileRestored, SelectedBasketsViewModel.SelectedBasket.IsActiveReturnProductsMode);
                    }
                    tileRestored.IsConnectedProducts = item.IsConnectedProducts;
                    tileRestored.HasConnectedProducts = item.HasConnectedProducts;

                    // Only three connected-product flags are copied into a fresh
                    // ConnectedProductVM. This step reads item.ConnectedProducts whenever
                    // IsConnectedProducts is true.
                    if (tileRestored.IsConnectedProducts)
                    {
                        tileRestored.ConnectedProducts = new ConnectedProductVM();
                        tileRestored.ConnectedProducts.IsEditable = item.ConnectedProducts.IsEditable;
                        tileRestored.ConnectedProducts.IsForce = item.ConnectedProducts.IsForce;
                        tileRestored.ConnectedProducts.IsPerUnit = item.ConnectedProducts.IsPerUnit;
                    }

                    tileRestored.IsProductDefective = item.IsProductDefective;
                    // The line number is computed from the basket's current tile list, so it has
                    // to be assigned before AddTile puts this tile into that list.
                    tileRestored.LineNumber = RentaRa.ViewModel.RestaurantSalesViewModel.Helpers.TileHelper.GetNextLineNumber(tileRestored, SelectedBasketsViewModel.SelectedBasket.ListTileProduct);
                    SelectedBasketsViewModel.SelectedBasket.AddTile(tileRestored);
                }
                else
                {
                    // Combo lines follow the same pattern as the block above, with these
                    // differences. ComboChildQuantity is copied, while RequireWeight and
                    // ChildProductsOnReceipt are not. No campaign check runs and no line number is
                    // assigned, and the tile goes through AddComboTile.
                    TilesVM comboTileRestored = new TilesVM();

                    if (item.IsPriceChanged)
                    {
                        decimal oldPrice = item.BillUnitProductPriceInclVat;
                        comboTileRestored.BillUnitProductPriceInclVat = comboTileRestored.ProductTakeAwayPriceInclVat = comboTileRestored.ProductPriceInclVat = oldPrice;
                        // The ex-VAT values are derived as in the top-level branch: oldPrice
                        // divided by the multiplier, rounded to 2 decimals away from zero.
                        comboTileRestored.BillUnitProductPriceExclVat = Math.Round(oldPrice - (oldPrice - (oldPrice / Convert.ToDecimal(item.BillProductVatRateMultiplier))), 2, MidpointRounding.AwayFromZero);
                        comboTileRestored.ProductTakeAwayPriceExclVat = item.IsTakeAway ? Math.Round(oldPrice - (oldPrice - (oldPrice / Convert.ToDecimal(item.ProductTakeAwayVatRateMultiplier))), 2, MidpointRounding.AwayFromZero) :
                                                                                          Math.Round(oldPrice - (oldPrice - (oldPrice / Convert.ToDecimal(item.ProductVatRateMultiplier))), 2, MidpointRounding.AwayFromZero);

                        comboTileRestored.ProductPriceExclVat = Math.Round(oldPrice - (oldPrice - (oldPrice / Convert.ToDecimal(item.ProductVatRateMultiplier))), 2, MidpointRounding.AwayFromZero);
                        comboTileRestored.IsPriceChanged = true;
                    }
                    else
                    {
                        comboTileRestored.BillUnitProductPriceInclVat = item.BillUnitProductPriceInclVat;
                        comboTileRestored.BillUnitProductPriceExclVat = item.BillUnitProductPriceExclVat;
                        comboTileRestored.ProductTakeAwayPriceExclVat = item.ProductTakeAwayPriceExclVat;
                        comboTileRestored.ProductTakeAwayPriceInclVat = item.ProductTakeAwayPriceInclVat;
                        comboTileRestored.ProductPriceExclVat = item.ProductPriceExclVat;
                        comboTileRestored.ProductPriceInclVat = item.ProductPriceInclVat;
                        comboTileRestored.IsPriceChanged = false;
                    }


                    comboTileRestored.BillProductVatRateMultiplier = item.BillProductVatRateMultiplier;
                    comboTileRestored.NormalPriceInclVat = item.NormalPriceInclVat;
                    comboTileRestored.ProductPurchasePrice = item.ProductPurchasePrice;

                    comboTileRestored.IsTakeAway = item.IsTakeAway;
                    comboTileRestored.IsGiftCard = item.ProductId <= 0;
                    comboTileRestored.ProductVatRateMultiplier = item.ProductVatRateMultiplier;
                    comboTileRestored.ProductTakeAwayVatRateMultiplier = item.ProductTakeAwayVatRateMultiplier;
                    comboTileRestored.ProductTakeAwayVatRateId = item.ProductTakeAwayVatRateId;
                    comboTileRestored.PriceRuleId = item.PriceRuleId;
                    comboTileRestored.PriceRuleName = item.PriceRuleName;
                    comboTileRestored.CustomerGroupId = item.CustomerGroupId;

                    CustomersVM cVM = new CustomersVM();

                    // As with top-level lines, each combo line also sets or clears the basket
                    // customer, so the last line of either kind decides it.
                    if (item.CustomerUuid != default(Guid))
                    {
                        SelectedBasketsViewModel.SetCustomerToCurrent(item.CustomerUuid, _tilesModel.GetCustomerName(item.CustomerUuid, ref cVM));
                    }
                    else
                    {
                        SelectedBasketsViewModel.DropCurrentCustomer();
                    }

                    comboTileRestored.ProductName = item.ProductName;
                    comboTileRestored.Quantity = item.Quantity;
                    comboTileRestored.ComboChildQuantity = item.ComboChildQuantity;
                    comboTileRestored.UnitProductDiscount = item.UnitProductDiscount;
                    comboTileRestored.ProductDiscountPercentage = item.ProductDiscountPercentage;
                    comboTileRestored.ProductNumber = item.ProductNumber;

                    // The label here also reads item.RequireWeight, even though that flag is not
                    // copied onto the combo tile.
                    if (comboTileRestored.UnitProductDiscount > Decimal.Zero || item.IsPriceChanged || !string.IsNullOrWhiteSpace(item.ProductComment))
                    {
                        comboTileRestored.CartProductQuantityPriceLabel = (item.RequireWeight ? Convert.ToDecimal(item.Quantity).ToString("G29") : item.Quantity.ToString("G29")) + RentaRa.ViewModel.RestaurantSalesViewModel.Helpers.TileHelper.GetWeightScale(item, false) + " * " + item.BillUnitProductPriceInclVat.ToString("N", CultureInfo.CurrentCulture);
                        comboTileRestored.StarText = "*" + item.PriceRuleName;
                    }
                    else
                    {
                        comboTileRestored.CartProductQuantityPriceLabel = (item.RequireWeight ? Convert.ToDecimal(item.Quantity).ToString("G29") : item.Quantity.ToString("G29")) + RentaRa.ViewModel.RestaurantSalesViewModel.Helpers.TileHelper.GetWeightScale(item, false) + " * " + item.BillUnitProductPriceInclVat.ToString("N", CultureInfo.CurrentCulture);
                        comboTileRestored.StarText = String.Empty;
                    }

                    SelectedBasketsViewModel.SelectedBasket.ChangeTakeAwayMode(item.IsOrderTakeAway);

                    comboTileRestored.CartTotalProductPriceInclVat = item.Quantity * item.BillUnitProductPriceInclVat;
                    comboTileRestored.CartTotalProductPriceExclVat = item.Quantity * item.BillUnitProductPriceExclVat;
                    comboTileRestored.ProductVat = item.ProductVat;
                    comboTileRestored.ProductVatRateMultiplier = item.ProductVatRateMultiplier;
                    comboTileRestored.ProductId = item.ProductId;
                    comboTileRestored.ProductTakeAwayVatRateMultiplier = item.ProductTakeAwayVatRateMultiplier;

                    comboTileRestored.IsPrintOnBong = item.IsPrintOnBong;
                    comboTileRestored.IsBonged = item.IsBonged;
                    comboTileRestored.IsLocked = item.IsLocked;
                    comboTileRestored.ProductComment = item.ProductComment;
                    comboTileRestored.IsCombo = item.IsCombo;
                    comboTileRestored.ComboParentProductId = item.ComboParentProductId;
                    comboTileRestored.RowNumberUuid = item.RowNumberUuid;
                    comboTileRestored.ParkedOrderUuid = item.ParkedOrderUuid;
                    comboTileRestored.CartIndexGuid = item.CartIndexGuid;
                    comboTileRestored.Campaign = item.Campaign;
                    comboTileRestored.IsCampaignActive = item.IsCampaignActive;
                    comboTileRestored.WeightUnit = item.WeightUnit;
                    comboTileRestored.CategoryId = item.CategoryId;

                    comboTileRestored.IsConnectedProducts = item.IsConnectedProducts;
                    comboTileRestored.HasConnectedProducts = item.HasConnectedProducts;

                    if (comboTileRestored.IsConnectedProducts)
                    {
                        comboTileRestored.ConnectedProducts = new ConnectedProductVM();
                        comboTileRestored.ConnectedProducts.IsEditable = item.ConnectedProducts.IsEditable;
                        comboTileRestored.ConnectedProducts.IsForce = item.ConnectedProducts.IsForce;
                        comboTileRestored.ConnectedProducts.IsPerUnit = item.ConnectedProducts.IsPerUnit;
                    }

                    comboTileRestored.IsProductDefective = item.IsProductDefective;

                    // Combo children are handed to AddComboTile, which receives them in the same
                    // pass and order as their top-level lines.
                    SelectedBasketsViewModel.SelectedBasket.AddComboTile(comboTileRestored);
                }
            }

            // Visuals are refreshed once after every line has been added. An empty product list
            // still triggers this refresh.
            UpdateRestaurantVisuals(false, false);
        }

        /// <summary>
        /// Finds the pending payment whose terminal index matches the sender and, if it belongs to
        /// a table, releases that table's lock through board management.
        /// </summary>
        private void FreeBoardOnFailure(MultipaymentTerminalInfo sender, string terminalId)
        {
            // A null sender returns at once and releases nothing.
            if (sender == null)
            {
                return;
            }

            // The match is made on TerminalIndex against sender.Index; the terminalId argument
            // plays no part in the lookup.
            SilentPaymentInfo paymentInfo = _silentPaymentList.Find(p => p.TerminalIndex == sender.Index);
            if (paymentInfo.CartTableObject != null)
            {
                // Passes false for the table's immutable lock, so the board can be used again
                // after the failed payment.
                locator.BoardManagementViewModel.TrySetImmutableLockForTable(paymentInfo.CartTableObject.TableId, false);
            }
        }

        public bool IsBoardInMultipaymentProcess(int boardId)
        {
            // Returns true while any pending entry in _silentPaymentList is tied to a table with
            // this id. Entries without a table never match, and an empty list returns false.
            return _silentPaymentList.Any(p => p.CartTableObject != null && p.CartTableObject.TableId == boardId);
        }
    }
}
