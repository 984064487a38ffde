/*
 * Turns the selected basket into a saved order. It builds an order header from the basket totals
 * and the payments in `_listPayment`, then sorts the basket tiles into gift cards, prefill
 * vouchers and ordinary product lines. It also adds balancing cash entries to `_listPayment` for
 * gift cards and credit notes paid out, and records gift card, voucher and credit note amounts in
 * a list of misc entries. Everything then goes to `_salesOrderModel.FinishTransaction`. If that
 * call succeeds, each payment is written to the journal, and `_listGiftCards` and
 * `_listCreditNotes` are replaced with the lists built here. `InsertOrder` reads `_listPayment`,
 * `_listGiftCards`, `_listCreditNotes` and `_bankAxept` as they stand, so they must be filled
 * before it runs; it returns the new order id, or 0.
 */
#region using

using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using RentaRa.Common;
using RentaRa.Common.Enums;
using RentaRa.Common.Helpers;
using RentaRa.Model.VM;
using RentaRa.ViewModel.RestaurantSalesViewModel.Helpers;
using GalaSoft.MvvmLight;
using RentaRa.Views.UserControls;
using GalaSoft.MvvmLight.Command;
using Newtonsoft.Json;
using WindowStyle = System.Windows.WindowStyle;
using System.Windows;
using Point = System.Windows.Point;
using GalaSoft.MvvmLight.Helpers;

#endregion

namespace RentaRa.ViewModel.RestaurantSalesViewModel
{
    public partial class RestaurantSalesViewModel : ViewModelBase
    {

        #region insert order
        /// <summary>
        /// Returns the order id taken from the saved header. It returns 0 when `FinishTransaction`
        /// reports failure or when any step throws. Besides saving, it changes view-model state: it
        /// adds entries to `_listPayment` and `_listTempNumbers`, sets `_orderVM`, and resets the
        /// card payment flags.
        /// </summary>
        private int InsertOrder(bool isReturnOrder = false)
        {
            // Stays 0 unless the save succeeds, so callers can treat 0 as "no order saved".
            var orderId = 0;
            // Becomes true only when the payments overshoot the basket total, tips excluded, by
            // exactly the basket's `RoundOff`. Only then is the rounding carried into `TotalPay`
            // and `RoundOff` on the order.
            bool isMarkedRoundedOff = false;

            try
            {
                // These two sums are taken off the order totals below and recorded as separate
                // misc entries, so gift card and prefill voucher amounts do not count as ordinary
                // sales.
                var getTotalGiftCard = BasketHelper.GetTotalGiftCardSum(SelectedBasketsViewModel.SelectedBasket);
                var getTotalPrefillVoucher = BasketHelper.GetTotalPrefillVoucherSum(SelectedBasketsViewModel.SelectedBasket);

                // The check is skipped entirely when the basket has no rounding, which leaves
                // `isMarkedRoundedOff` false.
                if (SelectedBasketsViewModel.SelectedBasket.RoundOff != 0)
                {
                    // The cash and non-cash parts together add up to the `PaidAmount` of every
                    // payment in the list.
                    var totalAmount = _listPayment.Where(x => x.PaymentTypeId != PaymentTypesHandler.CashPaymentTypeId).Sum(x => x.PaidAmount) + _listPayment.Where(x => x.PaymentTypeId == PaymentTypesHandler.CashPaymentTypeId).Sum(x => x.PaidAmount);
                    // Sums the five tip payment types, so that a tip is not mistaken for a
                    // rounding overshoot. Example: `Total` 99.60, `RoundOff` 0.40, cash 100.00 and
                    // a 10.00 tip give 110.00 − 99.60 − 10.00 = 0.40, which matches, so the
                    // rounding is marked.
                    var tipAmount = _listPayment.Where(x => x.PaymentTypeId == PaymentTypesHandler.TipsCashPaymentTypeId || x.PaymentTypeId == PaymentTypesHandler.TipsIntegratedTerminalPaymentTypeId || x.PaymentTypeId == PaymentTypesHandler.TipsManualTerminalPaymentTypeId || x.PaymentTypeId == PaymentTypesHandler.TipsPaymentTypeId || x.PaymentTypeId == PaymentTypesHandler.TipsVippsIntegratedPaymentTypeId).Sum(x => x.PaidAmount);
                    var total = totalAmount - SelectedBasketsViewModel.SelectedBasket.Total - tipAmount;
                    // The comparison is exact on decimals. A payment differing even by 0.01 leaves
                    // the order unrounded.
                    if (total == SelectedBasketsViewModel.SelectedBasket.RoundOff)
                    {
                        isMarkedRoundedOff = true;
                    }
                }

                // The incl- and excl-VAT totals both drop the gift card and prefill voucher sums.
                // Example: `Total` 300, gift cards 100, vouchers 0 gives `TotalPriceInclVat` 200.
                OrderVM orderVMTemp = new OrderVM()
                {
                    TotalPriceInclVat = SelectedBasketsViewModel.SelectedBasket.Total - (getTotalGiftCard + getTotalPrefillVoucher),
                    TotalPriceExclVat = SelectedBasketsViewModel.SelectedBasket.CartTotalExclVat - (getTotalGiftCard + getTotalPrefillVoucher)
                };

                if (!isMarkedRoundedOff)
                {
                    orderVMTemp.TotalPay = SelectedBasketsViewModel.SelectedBasket.Total - (getTotalGiftCard + getTotalPrefillVoucher);
                    orderVMTemp.RoundOff = decimal.Zero;
                }
                else
                {
                    // With the rounding from the example above, `TotalPay` is 99.60 + 0.40 − 0 =
                    // 100.00, and the order keeps `RoundOff` 0.40.
                    orderVMTemp.TotalPay = SelectedBasketsViewModel.SelectedBasket.Total + SelectedBasketsViewModel.SelectedBasket.RoundOff - (getTotalGiftCard + getTotalPrefillVoucher);
                    orderVMTemp.RoundOff = SelectedBasketsViewModel.SelectedBasket.RoundOff;
                }
                orderVMTemp.TotalDiscount = SelectedBasketsViewModel.SelectedBasket.CartDiscount;
                // `CartVat` and `AverageDiscountPercentage` are the view model's own figures for
                // the current cart. They are copied as they are, not recomputed from the lines
                // built below.
                orderVMTemp.TotalVat = CartVat;
                orderVMTemp.AverageDiscountPercentage = AverageDiscountPercentage;

                if (SelectedBasketsViewModel.SelectedBasket.CartTableObject != null)
                {
                    orderVMTemp.TableNumber = SelectedBasketsViewModel.SelectedBasket.CartTableObject.TableNumber;
                }
                // The customer name is looked up only when the basket carries a customer;
                // otherwise both customer fields keep their defaults.
                if (SelectedBasketsViewModel.SelectedBasket.CustomerUuid != Guid.Empty)
                {
                    orderVMTemp.CustomerName = _salesOrderModel.GetCustomerName(SelectedBasketsViewModel.SelectedBasket.CustomerUuid);
                    orderVMTemp.CustomerUuid = SelectedBasketsViewModel.SelectedBasket.CustomerUuid;
                }
                orderVMTemp.Comments = RemarksText;
                orderVMTemp.OrderReference = OrderReference;
                orderVMTemp.ReturnPaymentDescription = ReturnPaymentDescription;
                orderVMTemp.PosId = PosHandler.PosId;
                orderVMTemp.IsOrderTakeAway = SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode;
                // Uses the application's server time rather than the local clock, so that order
                // times follow the server.
                orderVMTemp.OrderDateTime = ApplicationVariables.ServerDateTime;
                orderVMTemp.PlacedBy = _salesOrderModel.GetSellerFirstName(UserInfoDTO.SellerId);
                orderVMTemp.ReceiptType = ReceiptTypeDBTxt;
                orderVMTemp.ReceiptTypeValue = ReceiptTypeValue;
                // A basket that refers to an earlier receipt number is saved as a return of that
                // order.
                if (!string.IsNullOrEmpty(SelectedBasketsViewModel.SelectedBasket.ReturnOrderNumber))
                {
                    orderVMTemp.ReturnOrderNumber = SelectedBasketsViewModel.SelectedBasket.ReturnOrderNumber;
                    orderVMTemp.IsReturn = true;
                }
                if (!string.IsNullOrEmpty(SelectedBasketsViewModel.SelectedBasket.OrderHandlingNumber))
                {
                    orderVMTemp.OrderHandlingReceiptNumber = SelectedBasketsViewModel.SelectedBasket.OrderHandlingNumber;
                }
                // The negative flag follows the basket's own `TotalPay` and not the header totals
                // computed above.
                if (SelectedBasketsViewModel.SelectedBasket.TotalPay < 0)
                {
                    orderVMTemp.IsNegativeOrder = true;
                }
                // The marker text searched for depends on whether the configured terminal operator
                // equals the `baxi` enum name. The order is flagged offline when any `_bankAxept`
                // line contains that text; a null `_bankAxept` leaves the flag false.
                string offLineTransactionTxt = PosHandler.TerminalOperator.Equals(EnumTerminalOperators.baxi.ToString()) ? "KUNDE-EKSEMPLAR" : "KORTHOLDERS KOPI";
                if (
                        _bankAxept != null && _bankAxept.Any(m => m.Contains(offLineTransactionTxt))
                    )
                {
                    orderVMTemp.IsOfflineTransaction = true;
                }

                // One invoice payment anywhere in the list is enough to mark the whole order as an
                // invoice order.
                if (_listPayment.Any(m => m.PaymentTypeId == PaymentTypesHandler.InvoicePaymentTypeId))
                {
                    orderVMTemp.IsInvoicePaymentOrder = true;
                }

                // Stored before the lists are built, because the credit note cash-out branch below
                // writes `RoundOff` through `_orderVM`.
                _orderVM = orderVMTemp;


                // These lists collect what this call sends to `FinishTransaction`. The gift card
                // and credit note lists later replace the view model's fields if the save
                // succeeds.
                List<GiftCardsVM> listGiftCards = new List<GiftCardsVM>();
                List<CreditNotesVM> listCreditNotes = new List<CreditNotesVM>();
                List<PrefillVoucherVM> listPrefillVouchers = new List<PrefillVoucherVM>();

                // Holds product lines only; gift card and prefill voucher tiles never end up here.
                List<OrderVM> orderList = new List<OrderVM>();

                // Each tile takes exactly one branch. A gift card tile yields one card per unit of
                // quantity, a prefill voucher tile yields one voucher, and anything else yields
                // one order line.
                foreach (var tileGrid in SelectedBasketsViewModel.SelectedBasket.ListTileProduct)
                {
                    if (tileGrid.IsGiftCard)
                    {
                        // Each unit gets its own number, so a tile with quantity 3 issues three
                        // separate cards with the same amount.
                        for (int giftCardIndex = 0; giftCardIndex < tileGrid.Quantity; giftCardIndex++)
                        {
                            var tempNumber = string.Empty;
                            do
                            {
                                // The random part lies in 1 to 99 999 998, because
                                // `GetSecureRandomNumber` excludes its upper bound. It is padded
                                // to eight digits, so 4321 becomes "00004321", and then prefixed
                                // with 1 and the POS number.
                                var result = GetSecureRandomNumber(1, 99999999);
                                tempNumber = 1 + PosHandler.PosNumber + result.ToString().PadLeft(8, '0');
                            } while (_salesOrderModel.IsGiftCardNumberExists(tempNumber.Trim()) || _listTempNumbers.Contains(tempNumber));
                            // Remembered so that later units, and later calls, cannot reuse the
                            // number before it is stored.
                            _listTempNumbers.Add(tempNumber);

                            listGiftCards.Add(new GiftCardsVM()
                            {
                                GiftCardNumber = tempNumber,
                                OriginalAmount = tileGrid.ProductPriceExclVat,
                                RestAmount = tileGrid.ProductPriceExclVat,
                                LineNumber = tileGrid.LineNumber ?? TileHelper.GetNextLineNumber(new GiftCardsVM(), SelectedBasketsViewModel.SelectedBasket.ListTileProduct, listGiftCards),
                                IsProductGiftCard = true,
                                Comment = tileGrid.ProductComment,
                                IsGlobal = tileGrid.IsGiftCardGlobal
                            });
                        }
                    }
                    else if (tileGrid.IsPrefillVoucher)
                    {
                        // One voucher per tile, whatever the quantity. The code comes from the
                        // basket's `CustomerVoucherCode`, not from the tile.
                        listPrefillVouchers.Add(new PrefillVoucherVM
                        {
                            VoucherCode = SelectedBasketsViewModel.SelectedBasket.CustomerVoucherCode,
                            PrefillValue = tileGrid.ProductPriceExclVat,
                            CreatedDateTime = ApplicationVariables.ServerDateTime,
                            CreatedBy = UserInfoDTO.SellerId,
                        });
                    }
                    else
                    {
                        // Line totals are rounded to two decimals with halves away from zero. For
                        // example, 3 × 33.335 = 100.005 becomes 100.01.
                        var totalProductPriceInclVat = Math.Round(tileGrid.Quantity * tileGrid.BillUnitProductPriceInclVat, 2, MidpointRounding.AwayFromZero);
                        var totalProductPriceExclVat = Math.Round(tileGrid.Quantity * tileGrid.BillUnitProductPriceExclVat, 2, MidpointRounding.AwayFromZero);
                        // Unit prices come from the `Bill*` fields of the tile. The VAT and
                        // discount figures are derived from those fields and the quantity.
                        var orderVM = new OrderVM
                        {
                            LineNumber = tileGrid.LineNumber ?? (SelectedBasketsViewModel.SelectedBasket.ListTileProduct.Max(o => o.LineNumber) ?? 0) + 1,
                            ProductId = tileGrid.ProductId,
                            Quantity = tileGrid.Quantity,
                            ProductPriceInclVat = tileGrid.BillUnitProductPriceInclVat,
                            ProductPriceExclVat = tileGrid.BillUnitProductPriceExclVat,
                            TotalProductPriceInclVat = totalProductPriceInclVat,
                            TotalProductPriceExclVat = totalProductPriceExclVat,
                            PurchasePrice = tileGrid.ProductPurchasePrice ?? 0,
                            VatRateMultiplier = Convert.ToDecimal(tileGrid.BillProductVatRateMultiplier),
                            VatRatePercent = Convert.ToDecimal(Math.Round(((tileGrid.BillProductVatRateMultiplier * 100) - 100), 2, MidpointRounding.AwayFromZero)),
                            VatAmount = Math.Round(tileGrid.BillUnitProductPriceInclVat - tileGrid.BillUnitProductPriceExclVat, 2, MidpointRounding.AwayFromZero),
                            TotalVatAmount = Math.Round(totalProductPriceInclVat - totalProductPriceExclVat, 2, MidpointRounding.AwayFromZero),
                            DiscountPercentage = tileGrid.ProductDiscountPercentage,
                            ProductDiscount = tileGrid.UnitProductDiscount,
                            TotalProductDiscount = tileGrid.Quantity * tileGrid.UnitProductDiscount,
                            ProductName = tileGrid.ProductName,
                            SubTotal = totalProductPriceInclVat,
                            IsCombo = tileGrid.IsCombo,
                            IsComboTakeAway = tileGrid.IsComboTakeAway,
                            ChildProductsOnReceipt = tileGrid.ChildProductsOnReceipt,
                            CartIndexUuid = tileGrid.CartIndexGuid,
                            WeightUnit = (tileGrid.RequireWeight && ModulesHandler.IsActiveProductScale) ? tileGrid.WeightUnit : string.Empty,
                            ProductComment = tileGrid.ProductComment,
                            PriceRuleId = tileGrid.PriceRuleId,
                            PriceRuleName = tileGrid.PriceRuleName,
                            ReceiptType = ReceiptTypeDBTxt,
                            ReceiptTypeValue = ReceiptTypeValue,
                            IsProductDefective = tileGrid.IsProductDefective,
                            WasteData = tileGrid.WasteData
                        };

                        orderList.Add(orderVM);
                    }
                }

                // Card payments are labelled before saving so that the stored records carry the
                // terminal used. A manual terminal gets a fixed label, and any other card payment
                // gets the POS's configured operator.
                if (_listPayment.Count > 0)
                {
                    foreach (PaymentVM payment in _listPayment)
                    {
                        if (payment.PaymentTypeId == PaymentTypesHandler.CardPaymentTypeId)
                        {
                            if (payment.IsTerminalManual)
                            {
                                payment.TerminalOperator = "Terminal (Manual)";
                            }
                            else
                            {
                                payment.TerminalOperator = PosHandler.TerminalOperator;
                            }
                        }
                    }
                }

                // Collects one summary amount per kind of voucher, gift card or credit note,
                // tagged with the matching `ApplicationVariables` code.
                List<OrderMiscVM> orderMiscList = new List<OrderMiscVM>();

                // Added only for a positive voucher sum, so a basket without prefill vouchers
                // produces no voucher entry.
                if (getTotalPrefillVoucher > 0)
                {
                    var obj = new OrderMiscVM
                    {
                        Amount = Convert.ToDecimal(getTotalPrefillVoucher),
                        Type = ApplicationVariables.CustomerVoucherCode
                    };
                    orderMiscList.Add(obj);
                }

                // `_listGiftCards` holds the cards already on the sale. Those being cashed out get
                // a pair of payments that cancel out: a gift card payment of `+RestAmount` and a
                // cash payment of `−RestAmount`. For example, a rest of 50 adds +50 on the gift
                // card and −50 in cash.
                foreach (var giftCard in _listGiftCards)
                {
                    if (giftCard.IsGiveCash)
                    {
                        PaymentVM paymentForGiftCard = new PaymentVM
                        {
                            PaymentTypeId = PaymentTypesHandler.GiftVoucherPaymentTypeId,
                            PaymentType = _langDataVM.GetLangDictValue("GiftCardPaymentType", "GIFT CARD"),
                            Amount = giftCard.RestAmount,
                            PaidAmount = giftCard.RestAmount,
                            ReferenceNumber = giftCard.GiftCardNumber,
                            LineNumber = TileHelper.GetNextLineNumber(new PaymentVM(), _listPayment)
                        };
                        _listPayment.Add(paymentForGiftCard);

                        PaymentVM paymentForCash = new PaymentVM
                        {
                            PaymentTypeId = PaymentTypesHandler.CashPaymentTypeId,
                            PaymentType = _langDataVM.GetLangDictValue("CashPaymentType", "CASH"),
                            Amount = -giftCard.RestAmount,
                            PaidAmount = -giftCard.RestAmount,
                            LineNumber = TileHelper.GetNextLineNumber(new PaymentVM(), _listPayment)
                        };
                        _listPayment.Add(paymentForCash);

                        listGiftCards.Add(new GiftCardsVM()
                        {
                            GiftCardNumber = giftCard.GiftCardNumber,
                            GiftCardPaidAmount = giftCard.GiftCardPaidAmount,
                            OriginalAmount = giftCard.OriginalAmount,
                            ExpiryDate = giftCard.ExpiryDate,
                            IsGiveCash = giftCard.IsGiveCash,
                            Comment = giftCard.Comment,
                            IsGlobal = giftCard.IsGlobal,
                            OrderUuid = giftCard.OrderUuid
                        });
                    }
                    else
                    {
                        // A card that is not cashed out is copied with a fresh line number. Its
                        // `IsGlobal` comes from the POS setting, not from the card.
                        listGiftCards.Add(new GiftCardsVM()
                        {
                            GiftCardNumber = giftCard.GiftCardNumber,
                            OriginalAmount = giftCard.OriginalAmount,
                            RestAmount = giftCard.RestAmount,
                            LineNumber = TileHelper.GetNextLineNumber(new GiftCardsVM(), listGiftCards),
                            IsNewGiftCard = giftCard.IsNewGiftCard,
                            Comment = giftCard.Comment,
                            IsGiveCash = giftCard.IsGiveCash,
                            IsProductGiftCard = giftCard.IsProductGiftCard,
                            ExpiryDate = giftCard.ExpiryDate,
                            IsGlobal = PosHandler.GiftCardIsGlobal,
                            IsReturnToGiftCard = giftCard.IsReturnToGiftCard,
                            OrderUuid = giftCard.OrderUuid
                        });
                    }
                }

                // When the basket has no gift card sum but is in return mode and cards exist, the
                // misc entry records the cards' total `RestAmount` instead.
                if (getTotalGiftCard > 0)
                {
                    var obj = new OrderMiscVM
                    {
                        Amount = Convert.ToDecimal(getTotalGiftCard),
                        Type = ApplicationVariables.GiftCardCode
                    };
                    orderMiscList.Add(obj);
                }
                else if (_listGiftCards.Count > 0 && SelectedBasketsViewModel.SelectedBasket.IsActiveReturnProductsMode)
                {
                    var obj = new OrderMiscVM
                    {
                        Amount = Convert.ToDecimal(_listGiftCards.Sum(x => x.RestAmount)),
                        Type = ApplicationVariables.GiftCardCode
                    };
                    orderMiscList.Add(obj);
                }

                // Totals only existing credit notes used as payment without cash-out. It drives
                // both the misc entry below and the offsetting payment added after saving.
                decimal creditnoteTotalAmount = 0;
                foreach (var creditNote in _listCreditNotes)
                {
                    // Credit notes take one of three paths: used as payment and cashed out, used
                    // as payment from the balance, or newly issued by this order.
                    if (creditNote.IsCreditNotePayment)
                    {
                        if (creditNote.IsGiveCash)
                        {
                            PaymentVM paymentForGiftCard = new PaymentVM
                            {
                                PaymentTypeId = PaymentTypesHandler.CreditNotePaymentTypeId,
                                PaymentType = _langDataVM.GetLangDictValue("CreditNotePaymentType", "CREDIT NOTE"),
                                Amount = creditNote.RestAmount,
                                PaidAmount = creditNote.RestAmount,
                                ReferenceNumber = creditNote.CreditNoteNumber,
                                LineNumber = TileHelper.GetNextLineNumber(new PaymentVM(), _listPayment)
                            };
                            _listPayment.Add(paymentForGiftCard);

                            // Cash is paid out only in whole units, and the difference goes into
                            // the order's `RoundOff`. For example, a rest of 120.40 gives cash
                            // −120 and `RoundOff` 0.40. `Math.Round` here rounds halves to even,
                            // so 120.50 pays out 120.
                            var roundedTotalAmount = Math.Round(Math.Abs(creditNote.RestAmount), 0);
                            var roundedOffAmount = creditNote.RestAmount - roundedTotalAmount;

                            if (roundedOffAmount != 0)
                            {
                                // A zero difference leaves the `RoundOff` set earlier unchanged.
                                _orderVM.RoundOff = roundedOffAmount;
                            }

                            PaymentVM paymentForCash = new PaymentVM
                            {
                                PaymentTypeId = PaymentTypesHandler.CashPaymentTypeId,
                                PaymentType = _langDataVM.GetLangDictValue("CashPaymentType", "CASH"),
                                Amount = -roundedTotalAmount,
                                PaidAmount = -roundedTotalAmount,
                                LineNumber = TileHelper.GetNextLineNumber(new PaymentVM(), _listPayment)
                            };
                            _listPayment.Add(paymentForCash);

                            listCreditNotes.Add(new CreditNotesVM()
                            {
                                CreditNoteNumber = creditNote.CreditNoteNumber,
                                CreditNotePaidAmount = creditNote.CreditNotePaidAmount,
                                IsGiveCash = creditNote.IsGiveCash,
                                ExpiryDate = creditNote.ExpiryDate,
                                OriginalAmount = creditNote.OriginalAmount
                            });
                        }
                        else
                        {
                            // Only an existing note with a balance above zero becomes a credit
                            // note payment. New notes, and notes with a balance of zero or less,
                            // are just passed on to be saved.
                            if (!creditNote.IsNewCreditNote && creditNote.RestAmount > decimal.Zero)
                            {
                                listCreditNotes.Add(new CreditNotesVM()
                                {
                                    CreditNoteNumber = creditNote.CreditNoteNumber,
                                    CreditNotePaidAmount = creditNote.CreditNotePaidAmount,
                                    OriginalAmount = creditNote.OriginalAmount,
                                    RestAmount = creditNote.RestAmount,
                                    ExpiryDate = creditNote.ExpiryDate,
                                    IsNewCreditNote = creditNote.IsNewCreditNote,
                                    IsGiveCash = creditNote.IsGiveCash
                                });


                                PaymentVM paymentForCreditNote = new PaymentVM
                                {
                                    PaymentTypeId = PaymentTypesHandler.CreditNotePaymentTypeId,
                                    PaymentType = _langDataVM.GetLangDictValue("CreditNotePaymentType", "CREDIT NOTE"),
                                    Amount = creditNote.RestAmount,
                                    PaidAmount = creditNote.RestAmount,
                                    ReferenceNumber = creditNote.CreditNoteNumber,
                                    LineNumber = TileHelper.GetNextLineNumber(new PaymentVM(), _listPayment)
                                };
                                _listPayment.Add(paymentForCreditNote);
                                // Accumulated so that one misc entry and one offsetting payment
                                // can cover all such notes together.
                                creditnoteTotalAmount += creditNote.RestAmount;
                            }
                            else
                            {
                                listCreditNotes.Add(new CreditNotesVM()
                                {
                                    CreditNoteNumber = creditNote.CreditNoteNumber,
                                    CreditNotePaidAmount = creditNote.CreditNotePaidAmount,
                                    OriginalAmount = creditNote.OriginalAmount,
                                    RestAmount = creditNote.RestAmount,
                                    ExpiryDate = creditNote.ExpiryDate,
                                    IsNewCreditNote = creditNote.IsNewCreditNote,
                                    IsGiveCash = creditNote.IsGiveCash
                                });
                            }
                        }
                    }
                    else
                    {
                        // A note that is not used as payment is being issued by this order. It is
                        // saved as new, and its full `OriginalAmount` is recorded in the misc
                        // list.
                        listCreditNotes.Add(new CreditNotesVM()
                        {
                            CreditNoteNumber = creditNote.CreditNoteNumber,
                            OriginalAmount = creditNote.OriginalAmount,
                            RestAmount = creditNote.RestAmount,
                            LineNumber = TileHelper.GetNextLineNumber(new CreditNotesVM(), listCreditNotes),
                            IsNewCreditNote = true
                        });

                        var obj = new OrderMiscVM
                        {
                            Amount = creditNote.OriginalAmount,
                            Type = ApplicationVariables.CreditNotesCode
                        };
                        orderMiscList.Add(obj);
                    }
                }

                if (creditnoteTotalAmount > 0)
                {
                    var obj = new OrderMiscVM
                    {
                        Amount = Convert.ToDecimal(creditnoteTotalAmount),
                        Type = ApplicationVariables.CreditNotesCode
                    };
                    orderMiscList.Add(obj);
                }

                // Product lines are sorted by line number before saving. After a successful call,
                // the code reads `OrderId` and `ReceiptNumber` back from `orderVMTemp`.
                var finishTransactionResult = _salesOrderModel.FinishTransaction(orderVMTemp, orderList.OrderBy(m => m.LineNumber).ToList(), _listPayment, listGiftCards, listCreditNotes, orderMiscList, SelectedBasketsViewModel.SelectedBasket.CartTableObject, SelectedBasketsViewModel.SelectedBasket.ListComboProduct, StringHoldOrderUuid,
                                                                                false, 0, listPrefillVouchers, null, SelectedBasketsViewModel.SelectedBasket);
                // On failure no journal entries are written and `orderId` stays 0. The payments
                // added to `_listPayment` above remain in the list.
                if (finishTransactionResult)
                {
                    if (_listPayment.Count > 0)
                    {
                        // One journal entry per payment. The checks run in order, so a
                        // manual-terminal payment that is not cash is logged as a manual card
                        // payment whatever its type id.
                        foreach (PaymentVM payment in _listPayment)
                        {
                            if (payment.PaymentTypeId == PaymentTypesHandler.CashPaymentTypeId)
                            {
                                // Only cash entries log `PaidAmount` alongside `Amount`. The
                                // amounts are formatted with the "N" format in the current
                                // culture.
                                ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalCashPayment.ToString(), "Cash payment method.") + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + ": " + payment.Amount.ToString("N", System.Globalization.CultureInfo.CurrentCulture) + ", " + _langDataVM.GetLangDictValue("lblPaidAmount", "Paid Amount") + ": " + payment.PaidAmount.ToString("N", System.Globalization.CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
                            }
                            else if (payment.IsTerminalManual)
                            {
                                ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalCardManualPayment.ToString(), "Card manual payment method.") + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + ": " + payment.Amount.ToString("N", System.Globalization.CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
                            }
                            else if (payment.PaymentTypeId == PaymentTypesHandler.CardPaymentTypeId)
                            {
                                ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalCardPayment.ToString(), "Card payment method.") + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + ": " + payment.Amount.ToString("N", System.Globalization.CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
                            }
                            else if (payment.PaymentTypeId == PaymentTypesHandler.GiftVoucherPaymentTypeId)
                            {
                                ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalGiftCardPayment.ToString(), "Gift card payment method.") + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + ": " + payment.Amount.ToString("N", System.Globalization.CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
                            }
                            else if (payment.PaymentTypeId == PaymentTypesHandler.CreditNotePaymentTypeId)
                            {
                                ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalCreditNotesPayment.ToString(), "Credit notes payment method.") + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + ": " + payment.Amount.ToString("N", System.Globalization.CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
                            }
                            else if (payment.PaymentTypeId == PaymentTypesHandler.CustomerVoucherPaymentTypeId)
                            {
                                ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalCustomerVoucherPayment.ToString(), "Customer voucher payment method.") + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + ": " + payment.Amount.ToString("N", System.Globalization.CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
                            }
                            else if (payment.PaymentTypeId == PaymentTypesHandler.InvoicePaymentTypeId)
                            {
                                ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalInvoicePayment.ToString(), "Invoice payment method.") + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + ": " + payment.Amount.ToString("N", System.Globalization.CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
                            }
                            else if (payment.PaymentTypeId == PaymentTypesHandler.TipsPaymentTypeId)
                            {
                                ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalTipsPayment.ToString(), "Tips payment method.") + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + ": " + payment.Amount.ToString("N", System.Globalization.CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
                            }
                            else if (payment.PaymentTypeId == PaymentTypesHandler.TipsCashPaymentTypeId)
                            {
                                ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalTipsCashPayment.ToString(), "Tips (Cash) payment method.") + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + ": " + payment.Amount.ToString("N", System.Globalization.CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
                            }
                            else if (payment.PaymentTypeId == PaymentTypesHandler.TipsManualTerminalPaymentTypeId)
                            {
                                ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalTipsManualTerminalPayment.ToString(), "Tips (Manual Terminal) payment method.") + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + ": " + payment.Amount.ToString("N", System.Globalization.CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
                            }
                            else if (payment.PaymentTypeId == PaymentTypesHandler.TipsIntegratedTerminalPaymentTypeId)
                            {
                                ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalTipsIntegratedTerminalPayment.ToString(), "Tips (Integrated Terminal) payment method.") + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + ": " + payment.Amount.ToString("N", System.Globalization.CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
                            }
                            else
                            { //custom payment methods
                                // Types not matched above are looked up in
                                // `staticListPaymentMethods` by type id. Their name replaces the
                                // placeholder in the journal text.
                                ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalCustomPaymentMethod.ToString(), "Custom payment method.").Replace("%CUSTOM PAYMENT METHOD NAME%", ApplicationVariables.staticListPaymentMethods.Where(x => x.PaymentTypeId == payment.PaymentTypeId).SingleOrDefault().PaymentMethodName) + " " + _langDataVM.GetLangDictValue("lblAmount", "Amount") + ": " + payment.Amount.ToString("N", System.Globalization.CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
                            }
                        }
                    }
                    // Added only after saving. Appending `−creditnoteTotalAmount` makes the credit
                    // note payments in `_listPayment` net to zero, so 80 paid from credit notes is
                    // followed by a −80 entry.
                    if (creditnoteTotalAmount > 0)
                    {
                        PaymentVM paymentForCreditNote = new PaymentVM
                        {
                            PaymentTypeId = PaymentTypesHandler.CreditNotePaymentTypeId,
                            PaymentType = _langDataVM.GetLangDictValue("CreditNotePaymentType", "CREDIT NOTE"),
                            Amount = -creditnoteTotalAmount,
                            PaidAmount = -creditnoteTotalAmount
                        };
                        _listPayment.Add(paymentForCreditNote);
                    }


                    orderId = orderVMTemp.OrderId;
                    _orderVM.ReceiptNumber = orderVMTemp.ReceiptNumber;
                    _orderVM.OrderId = orderVMTemp.OrderId;

                    // `Clear` empties the old list objects before the fields are pointed at the
                    // lists built here, so any other holder of the old lists now sees them empty.
                    _listGiftCards.Clear();
                    _listGiftCards = listGiftCards;
                    _listCreditNotes.Clear();
                    _listCreditNotes = listCreditNotes;
                }

                // These flags are reset whether or not the save succeeded, but not when an
                // exception skips to the catch block.
                _isCardPaymentDone = true;
                _isCardPaymentBegun = false;

            }
            catch (Exception ex)
            {
                // Any exception is logged with its full text and shown to the user in a modal
                // error box; the method then returns 0.
                AppLog.Error("RestaurantSalesViewModel", "InsertOrder", ex.ToString(), "");

                UcErrorMessageBox message = new UcErrorMessageBox(_langDataVM.GetLangDictValue("msgErrorInSaveOrder", "Error in save order.!"), true);
                message.ShowDialog();
            }


            return orderId;
        }

        /// <summary>
        /// Returns a uniformly distributed value from `minValue` up to, but not including,
        /// `maxValue`. `maxValue` must exceed `minValue`, because a zero range would divide by
        /// zero.
        /// </summary>
        private static int GetSecureRandomNumber(int minValue, int maxValue)
        {
            var range = (uint)(maxValue - minValue);
            // `limit` is the largest multiple of `range` that fits in a `uint`. Discarding draws
            // at or above it removes modulo bias. For a range of 99 999 998, `uint.MaxValue` %
            // range is 94 967 379, so `limit` is 4 199 999 916.
            var limit = uint.MaxValue - uint.MaxValue % range;
            var buffer = new byte[4];
            uint value;
            using (var rng = new RNGCryptoServiceProvider())
            {
                do
                {
                    // Four random bytes from the cryptographic generator form one 32-bit draw,
                    // which is repeated until it falls below `limit`.
                    rng.GetBytes(buffer);
                    value = BitConverter.ToUInt32(buffer, 0);
                } while (value >= limit);
            }
            // Shifts the unbiased remainder, 0 to `range` − 1, up by `minValue`.
            return (int)(minValue + value % range);
        }
        #endregion
    }
}
