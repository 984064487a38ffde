/*
 * Pays the selected basket through a multipayment terminal while the sales screen moves on to the
 * next sale. SilentPayment takes a snapshot of the basket into a SilentPaymentInfo and fills it
 * through FillPaymentInfo. It locks a board table if one is involved, queues the snapshot in
 * _silentPaymentList, clears the view and starts the terminal transaction. When a terminal reports
 * success, Terminal_TransactionSuccess finds the queued snapshot by terminal index under
 * terminalLockObject. It adds the terminal and optional tips payments, calls PaymentSuccess and
 * Printing, then dequeues the snapshot. Numbers for gift-card products come from a cryptographic
 * random source and are checked against existing numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using GalaSoft.MvvmLight;
using RentaRa.BoardManagement;
using RentaRa.BoardManagement.Enums;
using RentaRa.Common;
using RentaRa.Common.Enums;
using RentaRa.Common.Vim;
using RentaRa.Model;
using RentaRa.Model.VM;
using RentaRa.Print;
using RentaRa.ViewModel.Basket;
using RentaRa.ViewModel.ViewModel;

namespace RentaRa.ViewModel.RestaurantSalesViewModel
{
    public partial class RestaurantSalesViewModel : ViewModelBase
    {
        /// <summary>
        /// For Multipayment
        /// </summary>
        private void Terminal_TransactionSuccess(object sender, PaymentCardInfo paymentCardInfo)
        {
            // Every failure here, including one inside PaymentSuccess or Printing, is only logged.
            // If it happens before the Remove below, the snapshot stays in _silentPaymentList.
            try
            {
                // Callbacks from several terminals share _silentPaymentList, so matching,
                // completing and removing an entry run one callback at a time.
                lock (terminalLockObject)
                {
                    // Only a MultipaymentTerminalInfo sender can be matched to a queued payment;
                    // any other sender is ignored.
                    MultipaymentTerminalInfo terminalInfo = sender as MultipaymentTerminalInfo;
                    if (terminalInfo == null) return;
                    // The entry is matched by terminal index, and Find returns the first match. If
                    // none matches, paymentInfo is null and the exception from its next use is
                    // logged by the catch.
                    SilentPaymentInfo paymentInfo = _silentPaymentList.Find(p => p.TerminalIndex == terminalInfo.Index);

                    // Card info is optional: without it no receipt text is stored and tips are
                    // skipped, but the terminal payment below is still recorded.
                    if (paymentCardInfo != null)
                    {
                        // Terminal result text uses bare \n line breaks; converting them to
                        // Environment.NewLine keeps the lines apart on the printed receipt.
                        paymentInfo.BankAxeptStrings.Add(paymentCardInfo.ResultString.Replace("\n", Environment.NewLine));
                        paymentInfo.CardInfo = paymentCardInfo;
                    }

                    // The terminal payment settles the whole snapshot total, so Amount equals
                    // PaidAmount and no change is due.
                    PaymentVM terminalPayment = new PaymentVM
                    {
                        Amount = paymentInfo.TotalToPay,
                        PaidAmount = paymentInfo.TotalToPay,
                        PaymentType = _langDataVM.GetLangDictValue("TerminalPaymentType", "TERMINAL"),
                        PaymentTypeId = PaymentTypesHandler.CardPaymentTypeId,
                        TerminalOperator = EnumTerminalOperators.verifone_multipay.ToString()
                    };

                    paymentInfo.PaymentsList.Add(terminalPayment);

                    // Tips are recorded as a separate payment on top of the total, and only when
                    // all four conditions hold. For example, TotalToPay 200 with TipsAmount 20
                    // gives two payments, 200 and 20.
                    if (paymentCardInfo != null && paymentCardInfo.TipsAmount > 0 && ModulesHandler.IsActiveTips && PosHandler.IsTipsIntegratedTerminalEnabled)
                        paymentInfo.PaymentsList.Add(new PaymentVM
                        {
                            PaymentType = _langDataVM.GetLangDictValue("TipsIntegratedTerminalPaymentType", "TIPS"),
                            PaymentTypeId = PaymentTypesHandler.TipsIntegratedTerminalPaymentTypeId,
                            Amount = paymentCardInfo.TipsAmount,
                            PaidAmount = paymentCardInfo.TipsAmount,
                        });

                    // PaymentSuccess and Printing run before the entry leaves the queue. Printing
                    // reads PaymentsList, so the terminal and tips payments added above appear on
                    // the receipt.
                    PaymentSuccess(paymentInfo);
                    Printing(paymentInfo);
                    _silentPaymentList.Remove(paymentInfo);
                }
            }
            catch (Exception ex)
            {
                AppLog.Error(nameof(RestaurantSalesViewModel) + "_Multipayment", "TerminalPaymentAccepted", ex.ToString());
            }
        }

        /// <summary>
        /// Sends the current basket to the given terminal as a queued payment. Each early return
        /// leaves the basket untouched and starts no transaction.
        /// </summary>
        private void SilentPayment(MultipaymentTerminalInfo terminalInfo)
        {
            // When adding customers is allowed, a basket with no customer name is not sent.
            if (PosHandler.IsAllowAddCustomer && string.IsNullOrEmpty(SelectedBasketsViewModel.SelectedBasket.CustomerName))
            {
                return;
            }

            // Values are copied from the basket now because the view is cleared further down,
            // before the terminal answers.
            var paymentInfo = new SilentPaymentInfo(terminalInfo.Index, SelectedBasketsViewModel.SelectedBasket.ListTileProduct, SelectedBasketsViewModel.SelectedBasket.ListComboProduct, SelectedBasketsViewModel.SelectedBasket.Total, SelectedBasketsViewModel.SelectedBasket.CartTotalExclVat, SelectedBasketsViewModel.SelectedBasket.RoundOff, GiftCardRestAmount, SelectedBasketsViewModel.SelectedBasket.CartTableObject, SelectedBasketsViewModel.SelectedBasket.CustomerUuid, SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode);
            // FillPaymentInfo sets Order to null when building the order fails, and that aborts
            // the send here.
            FillPaymentInfo(paymentInfo);
            if (paymentInfo.Order == null)
            {
                return;
            }

            // Only table baskets with a board option need the board checks.
            if (SelectedBasketsViewModel.SelectedBasket.CartTableObject?.BoardOption != null)
            {
                var boardManagementViewModel = new ViewModelLocator().BoardManagementViewModel;
                // Stop if the board refuses interaction with this table.
                if (!boardManagementViewModel.IsBoardInteractionCanBeDone(SelectedBasketsViewModel.SelectedBasket.CartTableObject.TableId))
                {
                    return;
                }

                // The table is locked immutably while the payment is pending, and a failed lock
                // aborts the send. Nothing has been queued yet, so aborting leaves no orphan
                // entry.
                if (!boardManagementViewModel.TrySetImmutableLockForTable(SelectedBasketsViewModel.SelectedBasket.CartTableObject.TableId, lockImmutably: true))
                {
                    return; 
                }

                // After locking, the table's board option is reset to RegularSales.
                SelectedBasketsViewModel.SelectedBasket.CartTableObject.BoardOption = BoardOptions.RegularSales;
            }

            // The entry is queued before the transaction starts so the success callback can find
            // it by terminal index.
            _silentPaymentList.Add(paymentInfo);

            // SaleSentToTerminal receives the basket before ClearAndRefreshRestaurantView runs,
            // and ReturnRestToSale is called after it.
            var splitBill = new ViewModelLocator().SplitBillViewModel;
            splitBill.SaleSentToTerminal(SelectedBasketsViewModel.SelectedBasket, paymentInfo);
            ClearAndRefreshRestaurantView(true, false);
            splitBill.ReturnRestToSale();
            // The terminal is charged the snapshot total, which the success handler also records
            // as the paid amount.
            terminalInfo.StartTransaction(paymentInfo.TotalToPay);
        }

        /// <summary>
        /// Prints the receipt and any gift cards, credit notes and kitchen tickets from the
        /// snapshot rather than the live basket. It also updates Z-report counters. Failures are
        /// logged by message only.
        /// </summary>
        private void Printing(SilentPaymentInfo paymentInfo)
        {
            try
            {
                // Logo printing through the print-and-go path is used only when it is ready and a
                // terminal connection check succeeds.
                var islogoprint = false;
                if (PosHandler.IsPrintNGoReadyToPrint)
                    islogoprint = CoreHelper.IsConnectionToTermialForPrintNGo();

                // The byttelapp flag stored as a bool on the snapshot is turned back into the
                // localized On/Off text here.
                Printing printing = new Printing(paymentInfo.BongChangeProductList, _salesOrderModel, paymentInfo.Order.IsOrderTakeAway,
                paymentInfo.CreditNotesVMList, paymentInfo.GiftCardsVMList, paymentInfo.ComboProductList, paymentInfo.PaymentsList, paymentInfo.Order,
                paymentInfo.TileProductList, paymentInfo.Order.CustomerUuid, paymentInfo.Order.ReceiptType,
                paymentInfo.GiftCardRestAmount, paymentInfo.IsSwitchByttelapp ? _langDataVM.GetLangDictValue("On", "On") : _langDataVM.GetLangDictValue("Off", "Off"),
                _langDataVM, paymentInfo.Order.CustomerName, paymentInfo.CartTableObject);

                // Each receipt counts once in the Z report, either as an invoice receipt or as a
                // sales receipt, together with the order total.
                if (paymentInfo.Order.IsInvoicePaymentOrder)
                    ApplicationVariables.ObjCashSettlementModel.InsertZReportCounters(EnumCounterCodes.NumberOfInvoiceReceiptsValue.ToString(), 1, UserInfoDTO.SellerId, paymentInfo.Order.TotalPay);
                else
                    ApplicationVariables.ObjCashSettlementModel.InsertZReportCounters(EnumCounterCodes.NumberOfSalesReceiptsValue.ToString(), 1, UserInfoDTO.SellerId, Convert.ToDecimal(paymentInfo.Order.TotalPay));

                // BankAxeptStrings holds the terminal result texts collected by the success
                // handler.
                printing.PrintReceipt(paymentInfo.BankAxeptStrings, false, islogoprint);
                // Prefill voucher value is the sum of excl-VAT price times quantity. For example,
                // one voucher at 100 and two at 50 give 200, which is counted as one entry with
                // amount 200.
                var prefillVoucherAmount = paymentInfo.TileProductList.Where(x => x.IsPrefillVoucher)
                    .Sum(x => x.ProductPriceExclVat * x.Quantity);
                if (prefillVoucherAmount > decimal.Zero)
                {
                    ApplicationVariables.ObjCashSettlementModel.InsertZReportCounters(EnumCounterCodes.NumberOfPrefillVouchersValue.ToString(), 1, UserInfoDTO.SellerId, Convert.ToDecimal(prefillVoucherAmount));
                }

                // Gift cards, credit notes and kitchen tickets are produced here only when
                // print-and-go is not ready or has no terminal connection.
                if (!PosHandler.IsPrintNGoReadyToPrint || !islogoprint)
                {
                    printing.GenerateGiftCards();
                    printing.GenerateCreditNotes();

                    if (ModulesHandler.IsActiveKitchenPrinters)
                    {
                        // A kitchen ticket prints only if some product is marked for the ticket
                        // and not yet sent, or some change entry is not yet sent.
                        if (paymentInfo.TileProductList.Any(t => (t.IsPrintOnBong && !t.IsBonged)) || paymentInfo.BongChangeProductList.Any(m => !m.IsBonged))
                        {
                            Bong bong = new Bong(paymentInfo.TileProductList, paymentInfo.CartTableObject, paymentInfo.Order.CustomerName, paymentInfo.Order.IsOrderTakeAway, paymentInfo.ComboProductList, paymentInfo.BongChangeProductList);
                            bong.Print();
                        }
                    }

                }

            }
            catch (Exception e)
            {
                AppLog.Error("Multipayment", "Printing", e.Message);
            }
        }

        /// <summary>
        /// Builds the order header, the order lines, the gift card, voucher and credit note
        /// records, and the misc lines into paymentInfo. It also adds gift card and credit note
        /// payments to _listPayment. On any exception Order is set to null, which SilentPayment
        /// treats as a failed send.
        /// </summary>
        private void FillPaymentInfo(SilentPaymentInfo paymentInfo)
        {
            try
            {
                OrderVM order = new OrderVM()
                {
                    TotalDiscount = SelectedBasketsViewModel.SelectedBasket.CartDiscount,
                    TotalVat = CartVat,
                    AverageDiscountPercentage = AverageDiscountPercentage,
                };
                // Table number is set only for table baskets.
                if (SelectedBasketsViewModel.SelectedBasket.CartTableObject != null)
                    order.TableNumber = SelectedBasketsViewModel.SelectedBasket.CartTableObject.TableNumber;

                // Customer data is looked up only when the snapshot has a non-empty customer Uuid.
                if (paymentInfo.CustomerUuid != default(Guid))
                {
                    order.CustomerName = _salesOrderModel.GetCustomerName(paymentInfo.CustomerUuid);
                    order.CustomerUuid = paymentInfo.CustomerUuid;
                }

                order.Comments = RemarksText;
                order.OrderReference = OrderReference;
                order.ReturnPaymentDescription = ReturnPaymentDescription;
                order.PosId = PosHandler.PosId;
                order.IsOrderTakeAway = SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode;
                order.OrderDateTime = ApplicationVariables.ServerDateTime;
                order.PlacedBy = _salesOrderModel.GetSellerFirstName(UserInfoDTO.SellerId);
                order.ReceiptType = this.ReceiptTypeDBTxt;
                order.ReceiptTypeValue = this.ReceiptTypeValue;

                if (!string.IsNullOrEmpty(SelectedBasketsViewModel.SelectedBasket.OrderHandlingNumber))
                    order.OrderHandlingReceiptNumber = SelectedBasketsViewModel.SelectedBasket.OrderHandlingNumber;

                // A negative basket TotalPay marks the whole order as negative.
                if (SelectedBasketsViewModel.SelectedBasket.TotalPay < 0)
                    order.IsNegativeOrder = true;

                var giftCardsList = new List<GiftCardsVM>();
                var creditNotesList = new List<CreditNotesVM>();
                var prefillVoucherList = new List<PrefillVoucherVM>();
                var orderVMList = new List<OrderVM>();

                // Counts regular order lines so that a line without its own LineNumber gets its
                // position among regular lines: 1, 2, 3 and so on.
                var number = 0;

                // Each basket tile becomes a gift card, a prefill voucher or a regular order line,
                // in that order of checks.
                foreach (TilesVM tileProduct in SelectedBasketsViewModel.SelectedBasket.ListTileProduct)
                {
                    if (tileProduct.IsGiftCard)
                    {
                        // One gift card is made per unit, each with its own number; quantity 3 at
                        // 100 gives three cards of 100.
                        for (int i = 0; i < tileProduct.Quantity; i++)
                        {
                            var giftCardTemp = new GiftCardsVM();

                            giftCardTemp.GiftCardNumber = NewRandomGiftCardNumberString();
                            giftCardTemp.OriginalAmount = tileProduct.ProductPriceExclVat;
                            giftCardTemp.RestAmount = tileProduct.ProductPriceExclVat;
                            // The tile's own line number wins. Otherwise TileHelper picks the next
                            // free one, considering the basket tiles and the cards already made.
                            giftCardTemp.LineNumber = tileProduct.LineNumber ??
                                                      Helpers.TileHelper.GetNextLineNumber(giftCardTemp, SelectedBasketsViewModel.SelectedBasket.ListTileProduct, giftCardsList);
                            giftCardTemp.IsProductGiftCard = true;
                            giftCardTemp.Comment = tileProduct.ProductComment;
                            giftCardTemp.IsGlobal = tileProduct.IsGiftCardGlobal;
                            giftCardsList.Add(giftCardTemp);
                        }
                    }
                    else if (tileProduct.IsPrefillVoucher)
                    {
                        // Every voucher tile gets the basket's customer voucher code and its own
                        // excl-VAT price as value.
                        var prefillVoucher = new PrefillVoucherVM
                        {
                            VoucherCode = SelectedBasketsViewModel.SelectedBasket.CustomerVoucherCode,
                            PrefillValue = tileProduct.ProductPriceExclVat,
                            CreatedDateTime = ApplicationVariables.ServerDateTime,
                            CreatedBy = UserInfoDTO.SellerId,
                        };

                        prefillVoucherList.Add(prefillVoucher);
                    }
                    else
                    {
                        var orderTemp = new OrderVM();

                        // A fallback line number is counted only among regular lines, so gift
                        // cards and vouchers do not shift it.
                        orderTemp.LineNumber = tileProduct.LineNumber ?? number + 1;
                        orderTemp.ProductId = tileProduct.ProductId;
                        orderTemp.Quantity = tileProduct.Quantity;
                        orderTemp.ProductPriceInclVat = tileProduct.BillUnitProductPriceInclVat;
                        orderTemp.ProductPriceExclVat = tileProduct.BillUnitProductPriceExclVat;
                        // Line totals are rounded to two decimals, away from zero; for example, 3
                        // × 3.335 = 10.005 becomes 10.01.
                        orderTemp.TotalProductPriceInclVat = Convert.ToDecimal(Math.Round(tileProduct.Quantity * tileProduct.BillUnitProductPriceInclVat, 2, MidpointRounding.AwayFromZero));
                        orderTemp.TotalProductPriceExclVat = Convert.ToDecimal(Math.Round(tileProduct.Quantity * tileProduct.BillUnitProductPriceExclVat, 2, MidpointRounding.AwayFromZero));
                        orderTemp.PurchasePrice = tileProduct.ProductPurchasePrice ?? 0;
                        orderTemp.VatRateMultiplier = Convert.ToDecimal(tileProduct.BillProductVatRateMultiplier);
                        // Converts the multiplier to a percent; for example, 1.25 × 100 − 100 =
                        // 25.
                        orderTemp.VatRatePercent = Convert.ToDecimal(Math.Round((tileProduct.BillProductVatRateMultiplier * 100) - 100, 2, MidpointRounding.AwayFromZero));
                        // Unit VAT comes from the unit prices, and total VAT from the already
                        // rounded totals, so the totals and their VAT agree.
                        orderTemp.VatAmount = Math.Round((orderTemp.ProductPriceInclVat - orderTemp.ProductPriceExclVat), 2, MidpointRounding.AwayFromZero);
                        orderTemp.TotalVatAmount = Math.Round((orderTemp.TotalProductPriceInclVat - orderTemp.TotalProductPriceExclVat), 2, MidpointRounding.AwayFromZero);
                        orderTemp.DiscountPercentage = tileProduct.ProductDiscountPercentage;
                        orderTemp.ProductDiscount = tileProduct.UnitProductDiscount;
                        // The total discount is quantity times unit discount, with no rounding.
                        orderTemp.TotalProductDiscount = Convert.ToDecimal(Convert.ToDecimal(tileProduct.Quantity * tileProduct.UnitProductDiscount));
                        orderTemp.ProductName = tileProduct.ProductName;
                        orderTemp.SubTotal = orderTemp.TotalProductPriceInclVat;
                        orderTemp.IsCombo = tileProduct.IsCombo;
                        orderTemp.IsComboTakeAway = tileProduct.IsComboTakeAway;
                        orderTemp.ChildProductsOnReceipt = tileProduct.ChildProductsOnReceipt;
                        orderTemp.CartIndexUuid = tileProduct.CartIndexGuid;
                        // Weight units are kept only for weighed products while the scale module
                        // is active.
                        orderTemp.WeightUnit = (tileProduct.RequireWeight && ModulesHandler.IsActiveProductScale) ? tileProduct.WeightUnit : string.Empty;
                        orderTemp.ProductComment = tileProduct.ProductComment;
                        orderTemp.PriceRuleId = tileProduct.PriceRuleId;
                        orderTemp.PriceRuleName = tileProduct.PriceRuleName;
                        orderTemp.ReceiptType = this.ReceiptTypeDBTxt;
                        orderTemp.ReceiptTypeValue = this.ReceiptTypeValue;
                        orderTemp.IsProductDefective = tileProduct.IsProductDefective;
                        orderTemp.WasteData = tileProduct.WasteData;
                        orderVMList.Add(orderTemp);
                        number++;
                    }
                }

                // Gift cards used in this sale. A card marked IsGiveCash has its rest paid out: a
                // gift-card payment of RestAmount plus an equal negative cash payment. For
                // example, rest 50 gives +50 and −50, netting 0.
                foreach (GiftCardsVM card in _listGiftCards)
                {
                    if (card.IsGiveCash)
                    {
                        PaymentVM paymentGift = new PaymentVM();
                        paymentGift.PaymentTypeId = PaymentTypesHandler.GiftVoucherPaymentTypeId;
                        paymentGift.PaymentType = _langDataVM.GetLangDictValue("GiftCardPaymentType", "GIFT CARD");
                        paymentGift.Amount = card.RestAmount;
                        paymentGift.PaidAmount = card.RestAmount;
                        paymentGift.ReferenceNumber = card.GiftCardNumber;
                        // Each payment takes the next line number from _listPayment before it is
                        // added, so the pair gets consecutive numbers.
                        paymentGift.LineNumber = Helpers.TileHelper.GetNextLineNumber(paymentGift, _listPayment); ;
                        _listPayment.Add(paymentGift);

                        PaymentVM paymentCashGift = new PaymentVM();
                        paymentCashGift.PaymentTypeId = PaymentTypesHandler.CashPaymentTypeId;
                        paymentCashGift.PaymentType = _langDataVM.GetLangDictValue("CashPaymentType", "CASH");
                        paymentCashGift.Amount = -card.RestAmount;
                        paymentCashGift.PaidAmount = -card.RestAmount;
                        paymentCashGift.LineNumber = Helpers.TileHelper.GetNextLineNumber(paymentCashGift, _listPayment); ;
                        _listPayment.Add(paymentCashGift);

                        // The payout copy carries no RestAmount; the other branch keeps it along
                        // with IsNewGiftCard.
                        GiftCardsVM _Card = new GiftCardsVM();
                        _Card.GiftCardNumber = card.GiftCardNumber;
                        _Card.GiftCardPaidAmount = card.GiftCardPaidAmount;
                        _Card.OriginalAmount = card.OriginalAmount;
                        _Card.ExpiryDate = card.ExpiryDate;
                        _Card.IsGiveCash = card.IsGiveCash;
                        _Card.Comment = card.Comment;
                        giftCardsList.Add(_Card);
                    }
                    else
                    {
                        var _Card = new GiftCardsVM();
                        _Card.GiftCardNumber = card.GiftCardNumber;
                        _Card.OriginalAmount = card.OriginalAmount;
                        _Card.RestAmount = card.RestAmount;
                        _Card.GiftCardPaidAmount = card.GiftCardPaidAmount;
                        _Card.IsGiveCash = card.IsGiveCash;
                        _Card.IsNewGiftCard = card.IsNewGiftCard;
                        _Card.Comment = card.Comment;
                        _Card.ExpiryDate = card.ExpiryDate;
                        giftCardsList.Add(_Card);
                    }
                }

                // Collects misc order lines for credit notes issued in this sale.
                var orderMiscList = new List<OrderMiscVM>();
                foreach (CreditNotesVM creditNote in _listCreditNotes)
                {
                    // Credit notes used as payment are handled in the first branch; the else
                    // branch handles notes issued by this sale.
                    if (creditNote.IsCreditNotePayment)
                    {
                        // Paying out a credit note mirrors the gift card payout: a credit-note
                        // payment of RestAmount and an equal negative cash payment.
                        if (creditNote.IsGiveCash)
                        {
                            PaymentVM paymentCredit = new PaymentVM();
                            paymentCredit.PaymentTypeId = PaymentTypesHandler.CreditNotePaymentTypeId;
                            paymentCredit.PaymentType = _langDataVM.GetLangDictValue("CreditNotePaymentType", "CREDIT NOTE");
                            paymentCredit.Amount = creditNote.RestAmount;
                            paymentCredit.PaidAmount = creditNote.RestAmount;
                            paymentCredit.ReferenceNumber = creditNote.CreditNoteNumber;
                            paymentCredit.LineNumber = Helpers.TileHelper.GetNextLineNumber(paymentCredit, _listPayment); ;
                            _listPayment.Add(paymentCredit);

                            PaymentVM paymentCashCredit = new PaymentVM();
                            paymentCashCredit.PaymentTypeId = PaymentTypesHandler.CashPaymentTypeId;
                            paymentCashCredit.PaymentType = _langDataVM.GetLangDictValue("CashPaymentType", "CASH");
                            paymentCashCredit.Amount = -creditNote.RestAmount;
                            paymentCashCredit.PaidAmount = -creditNote.RestAmount;
                            paymentCashCredit.LineNumber = Helpers.TileHelper.GetNextLineNumber(paymentCashCredit, _listPayment); ;
                            _listPayment.Add(paymentCashCredit);

                            CreditNotesVM _Credit = new CreditNotesVM();
                            _Credit.CreditNoteNumber = creditNote.CreditNoteNumber;
                            _Credit.CreditNotePaidAmount = creditNote.CreditNotePaidAmount;
                            _Credit.IsGiveCash = creditNote.IsGiveCash;
                            _Credit.ExpiryDate = creditNote.ExpiryDate;
                            _Credit.OriginalAmount = creditNote.OriginalAmount;
                            creditNotesList.Add(_Credit);
                        }
                        else if (!creditNote.IsNewCreditNote && creditNote.RestAmount > 0)
                        {
                            var _Credit = new CreditNotesVM();
                            _Credit.CreditNoteNumber = creditNote.CreditNoteNumber;
                            _Credit.CreditNotePaidAmount = creditNote.CreditNotePaidAmount;
                            _Credit.OriginalAmount = creditNote.OriginalAmount;
                            _Credit.RestAmount = creditNote.RestAmount;
                            _Credit.ExpiryDate = creditNote.ExpiryDate;
                            _Credit.IsNewCreditNote = creditNote.IsNewCreditNote;
                            _Credit.IsGiveCash = creditNote.IsGiveCash;
                            creditNotesList.Add(_Credit);

                            PaymentVM paymentCredit = new PaymentVM();
                            paymentCredit.PaymentTypeId = PaymentTypesHandler.CreditNotePaymentTypeId;
                            paymentCredit.PaymentType = _langDataVM.GetLangDictValue("CreditNotePaymentType", "CREDIT NOTE");
                            paymentCredit.Amount = creditNote.RestAmount;
                            paymentCredit.PaidAmount = creditNote.RestAmount;
                            paymentCredit.ReferenceNumber = creditNote.CreditNoteNumber;
                            paymentCredit.LineNumber = Helpers.TileHelper.GetNextLineNumber(paymentCredit, _listPayment); ;
                            _listPayment.Add(paymentCredit);
                        }
                        else
                        {
                            // New notes, or notes with no rest left, are recorded without any
                            // payment.
                            var _Credit = new CreditNotesVM();
                            _Credit.CreditNoteNumber = creditNote.CreditNoteNumber;
                            _Credit.CreditNotePaidAmount = creditNote.CreditNotePaidAmount;
                            _Credit.OriginalAmount = creditNote.OriginalAmount;
                            _Credit.RestAmount = creditNote.RestAmount;
                            _Credit.ExpiryDate = creditNote.ExpiryDate;
                            _Credit.IsNewCreditNote = creditNote.IsNewCreditNote;
                            _Credit.IsGiveCash = creditNote.IsGiveCash;
                            creditNotesList.Add(_Credit);
                        }
                    }
                    else
                    {
                        // A note issued in this sale is marked new, numbered after the notes
                        // already collected, and added as a misc line of its original amount.
                        CreditNotesVM _Credit = new CreditNotesVM();
                        _Credit.CreditNoteNumber = creditNote.CreditNoteNumber;
                        _Credit.OriginalAmount = creditNote.OriginalAmount;
                        _Credit.RestAmount = creditNote.RestAmount;
                        _Credit.LineNumber = Helpers.TileHelper.GetNextLineNumber(creditNote, creditNotesList);
                        _Credit.IsNewCreditNote = true;
                        creditNotesList.Add(_Credit);

                        OrderMiscVM ordermiscObj = new OrderMiscVM();
                        ordermiscObj.Amount = creditNote.OriginalAmount;
                        ordermiscObj.Type = ApplicationVariables.CreditNotesCode;
                        orderMiscList.Add(ordermiscObj);
                    }
                }

                // Results are assigned only after all lists are built, so a failure midway leaves
                // Order null from the catch.
                paymentInfo.Order = order;
                paymentInfo.OrderVMList = orderVMList;
                paymentInfo.GiftCardsVMList = giftCardsList;
                paymentInfo.CreditNotesVMList = creditNotesList;
                paymentInfo.OrderMiscList = orderMiscList;

                paymentInfo.CartTableObject = SelectedBasketsViewModel.SelectedBasket.CartTableObject;
                // Combo products get a new list so later changes to the basket's list do not alter
                // the snapshot; the items themselves are shared.
                paymentInfo.ComboProductList = new List<TilesVM>(SelectedBasketsViewModel.SelectedBasket.ListComboProduct);
                paymentInfo.StringHoldOrderUuid = StringHoldOrderUuid;
                paymentInfo.PrefillVoucherVMList = prefillVoucherList;
                // The change list is assigned directly, unlike the combo list.
                paymentInfo.BongChangeProductList = _listBongChangeProduct;
                // Stores whether the switch text equals the localized "On"; Printing converts it
                // back to text.
                paymentInfo.IsSwitchByttelapp = SwitchIsByttelapp == _langDataVM.GetLangDictValue("On", "On");
            }
            catch (Exception e)
            {
                AppLog.Error(nameof(RestaurantSalesViewModel) + "_Multipayment", "AddOrder", e.Message);
                paymentInfo.Order = null;
            }
        }

        /// <summary>
        /// For multipay
        /// Return new giftCardNumber
        /// </summary>
        /// <returns>string</returns>
        private string NewRandomGiftCardNumberString()
        {
            // The value falls between 1 and 99999998, because the upper bound is excluded.
            int number = NextSecureRandomNumber(1, 99999999);
            // The number is "1", then the POS number, then the value padded to 8 digits. For
            // example, POS 3 and value 4521 give "1300004521".
            var randomNumber = "1" + PosHandler.PosNumber + number.ToString().PadLeft(8, '0');

            // A number already in use triggers another draw; recursion repeats until an unused
            // number is found.
            if (!_salesOrderModel.IsGiftCardNumberExists(randomNumber.Trim()))
                return randomNumber;
            else
                return NewRandomGiftCardNumberString();
        }

        /// <summary>
        /// Returns a value from minValue up to maxValue − 1, drawn from a cryptographic generator.
        /// Equal bounds give a zero range, and the modulo then throws DivideByZeroException.
        /// </summary>
        private static int NextSecureRandomNumber(int minValue, int maxValue)
        {
            // Four random bytes form one unsigned 32-bit value.
            var bytes = new byte[4];
            using (var rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(bytes);
            }

            uint range = (uint)(maxValue - minValue);
            // The value is reduced modulo the range and shifted by minValue. For example, range
            // 99999998 and a raw value of 100000005 give 7, plus 1 = 8.
            return (int)(minValue + BitConverter.ToUInt32(bytes, 0) % range);
        }
    }
}
