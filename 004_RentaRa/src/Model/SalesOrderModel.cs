/*
 * Writes a finished sale to the POS database and answers the sales screen's questions about
 * products, customers, sellers, gift cards and credit notes. FinishTransaction first inserts the
 * order to get its id. Under that id it then adds the lines, combo child lines, payments, new gift
 * cards and credit notes, other amounts and prefill vouchers, lowers the rest of the spent cards,
 * closes the hold order and commits it all at once. GetCardForPayment only prepares a card as a
 * payment; the balance is lowered in the database only when FinishTransaction runs. Methods that
 * query the database directly open their own BaseDA, log any exception through AppLog and return
 * an empty, false or null result instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Core;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Linq;
using BriraDor;
using RentaRa.Common;
using RentaRa.Model.VM;
using RentaRa.ViewModel.Basket;
using TelreVo.DTO;

namespace RentaRa.Model
{
    /// <summary>
    /// The sale: saves a finished order with its lines, payments, gift cards, credit notes and other amounts,
    /// and answers what the sales screen asks of products, customers and sellers.
    /// </summary>
    public class SalesOrderModel
    {
        #region Finish transaction

        /// <summary>
        /// Saves the order in one transaction: the order with a new receipt number, its lines (a combo with its child products),
        /// payments, gift cards, credit notes, other amounts and prefill vouchers; takes the hold order it came from off hold.
        /// The order gets the id and receipt number it was saved with.
        /// </summary>
        public bool FinishTransaction(OrderVM order, List<OrderVM> orderDetails, List<PaymentVM> payments, List<GiftCardsVM> giftCards, List<CreditNotesVM> creditNotes,
            List<OrderMiscVM> orderMisc, TablesVM table, List<TilesVM> comboProducts, string holdOrderUuid, bool isSyncSuccess, int failSyncAttemptCount,
            List<PrefillVoucherVM> prefillVouchers, PrefillVoucherVM prefillVoucher = null, BasketViewModel basketElementsBackup = null)
        {
            // Every failure below ends in the catch blocks and a false result. The caller's order
            // then keeps its old OrderId and ReceiptNumber.
            try
            {
                // One context and one transaction hold both SaveChanges calls. If an exception is
                // thrown before Commit, disposing the transaction rolls back the order row that
                // was already saved.
                using (var baseDA = new BaseDA())
                using (var transaction = baseDA.PTDB.Database.BeginTransaction())
                {
                    // A Guid.Empty uuid, or a uuid with no stored customer, leaves customer null.
                    // The order and new credit notes then get a null CustomerId, and no prefill
                    // voucher is saved.
                    var customer = order.CustomerUuid != Guid.Empty ? baseDA.PTDB.Customers.FirstOrDefault(c => c.CustomerUuid == order.CustomerUuid) : null;
                    // The receipt number is drawn through the same BaseDA, inside the transaction.
                    // FailSyncAttemptCount is cast to byte, which keeps only the low 8 bits under
                    // the default unchecked context, so 300 becomes 44.
                    var dbOrder = new Orders
                    {
                        ReceiptNumber = GenerationReceiptNumber.GetNewReceiptNumber(baseDA),
                        PosId = order.PosId,
                        UserId = UserInfoDTO.SellerId,
                        OrderDateTime = order.OrderDateTime,
                        CustomerId = customer?.CustomerId,
                        TableId = table?.TableId,
                        TotalPriceInclVat = order.TotalPriceInclVat,
                        TotalPriceExclVat = order.TotalPriceExclVat,
                        TotalVat = order.TotalVat,
                        TotalDiscount = order.TotalDiscount,
                        AverageDiscountPercentage = (float)order.AverageDiscountPercentage,
                        RoundOff = order.RoundOff,
                        TotalPay = order.TotalPay,
                        Comments = order.Comments,
                        OrderReference = order.OrderReference,
                        ReceiptType = order.ReceiptType,
                        ReceiptTypeValue = order.ReceiptTypeValue,
                        IsReturn = order.IsReturn,
                        ReturnOrderNumber = order.ReturnOrderNumber,
                        ReturnPaymentDescription = order.ReturnPaymentDescription,
                        OrderHandlingReceiptNumber = order.OrderHandlingReceiptNumber,
                        IsOrderTakeAway = order.IsOrderTakeAway,
                        IsOfflineTransaction = order.IsOfflineTransaction,
                        IsSyncSuccess = isSyncSuccess,
                        FailSyncAttemptCount = (byte)failSyncAttemptCount,
                        CreatedDateTime = ApplicationVariables.ServerDateTime
                    };
                    // The order is saved on its own first so that dbOrder.OrderId is filled in.
                    // Every row added after this references that id.
                    baseDA.PTDB.Orders.Add(dbOrder);
                    baseDA.PTDB.SaveChanges();

                    // Each cart line becomes one OrderDetails row. A combo line is followed by one
                    // extra row per child product.
                    foreach (var line in orderDetails)
                    {
                        baseDA.PTDB.OrderDetails.Add(NewOrderDetails(dbOrder.OrderId, line));
                        if (line.IsCombo && comboProducts != null)
                        {
                            // Children are matched on both the parent product id and the cart
                            // index. Two copies of the same combo in the cart therefore each keep
                            // only their own children.
                            foreach (var child in comboProducts.Where(c => c.ComboParentProductId == line.ProductId && c.CartIndexGuid == line.CartIndexUuid))
                            {
                                baseDA.PTDB.OrderDetails.Add(NewComboChildDetails(dbOrder.OrderId, line, child));
                            }
                        }
                    }

                    // A null list counts as no payments. Every payment row gets the code of the
                    // single prefillVoucher, or null when there is none.
                    foreach (var payment in payments ?? new List<PaymentVM>())
                    {
                        baseDA.PTDB.Payments.Add(new Payments
                        {
                            OrderId = dbOrder.OrderId,
                            LineNumber = payment.LineNumber ?? 0,
                            PaymentTypeId = payment.PaymentTypeId,
                            PaymentType = payment.PaymentType,
                            Amount = payment.Amount,
                            PaidAmount = payment.PaidAmount,
                            ReferenceNumber = payment.ReferenceNumber,
                            IsTerminalManual = payment.IsTerminalManual,
                            TerminalOperator = payment.TerminalOperator,
                            TerminalText = payment.TerminalText,
                            CardMaskedPan = payment.CardMaskedPan,
                            CardPaymentBrand = payment.CardPaymentBrand,
                            VoucherCode = prefillVoucher?.VoucherCode
                        });
                    }

                    // Only cards created by this sale are inserted: new cards, product gift cards
                    // and returns paid onto a gift card. Cards that were spent are handled in the
                    // update loop further down.
                    foreach (var giftCard in (giftCards ?? new List<GiftCardsVM>()).Where(g => g.IsNewGiftCard || g.IsProductGiftCard || g.IsReturnToGiftCard))
                    {
                        baseDA.PTDB.GiftCards.Add(new GiftCards
                        {
                            OrderId = dbOrder.OrderId,
                            LineNumber = giftCard.LineNumber ?? 0,
                            GiftCardNumber = giftCard.GiftCardNumber,
                            OriginalAmount = giftCard.OriginalAmount,
                            RestAmount = giftCard.RestAmount,
                            ExpiryDate = giftCard.ExpiryDate,
                            IsGlobal = giftCard.IsGlobal,
                            Comment = giftCard.Comment,
                            CreatedDateTime = dbOrder.CreatedDateTime,
                            CreatedBy = UserInfoDTO.SellerId
                        });
                    }

                    // Only credit notes issued by this sale are inserted; notes that were spent
                    // are updated further down.
                    foreach (var creditNote in (creditNotes ?? new List<CreditNotesVM>()).Where(c => c.IsNewCreditNote))
                    {
                        baseDA.PTDB.CreditNotes.Add(new CreditNotes
                        {
                            OrderId = dbOrder.OrderId,
                            LineNumber = creditNote.LineNumber ?? 0,
                            CreditNoteNumber = creditNote.CreditNoteNumber,
                            OriginalAmount = creditNote.OriginalAmount,
                            RestAmount = creditNote.RestAmount,
                            ExpiryDate = creditNote.ExpiryDate,
                            CustomerId = customer?.CustomerId,
                            CreatedDateTime = dbOrder.CreatedDateTime,
                            CreatedBy = UserInfoDTO.SellerId
                        });
                    }

                    // Any other gift card in the list is an existing card being spent. Distinct
                    // makes a card that appears several times get reduced once, by the total of
                    // all its payments. A number with no stored card is skipped.
                    foreach (var number in (giftCards ?? new List<GiftCardsVM>()).Where(g => !g.IsNewGiftCard && !g.IsProductGiftCard && !g.IsReturnToGiftCard).Select(g => g.GiftCardNumber).Distinct())
                    {
                        var usedGiftCard = baseDA.PTDB.GiftCards.FirstOrDefault(g => g.GiftCardNumber == number);
                        if (usedGiftCard != null)
                        {
                            usedGiftCard.RestAmount -= PaidWith(payments, number, PaymentTypesHandler.GiftVoucherPaymentTypeId);
                        }
                    }

                    // Existing credit notes are reduced in the same way as gift cards, but only by
                    // payments of the credit-note payment type.
                    foreach (var number in (creditNotes ?? new List<CreditNotesVM>()).Where(c => !c.IsNewCreditNote).Select(c => c.CreditNoteNumber).Distinct())
                    {
                        var usedCreditNote = baseDA.PTDB.CreditNotes.FirstOrDefault(c => c.CreditNoteNumber == number);
                        if (usedCreditNote != null)
                        {
                            usedCreditNote.RestAmount -= PaidWith(payments, number, PaymentTypesHandler.CreditNotePaymentTypeId);
                        }
                    }

                    // Each other amount becomes one OrderMisc row with its type and amount.
                    foreach (var misc in orderMisc ?? new List<OrderMiscVM>())
                    {
                        baseDA.PTDB.OrderMisc.Add(new OrderMisc { OrderId = dbOrder.OrderId, Type = misc.Type, Amount = misc.Amount });
                    }

                    // The list is copied so that adding the single prefillVoucher does not change
                    // the caller's list.
                    var vouchers = new List<PrefillVoucherVM>(prefillVouchers ?? new List<PrefillVoucherVM>());
                    if (prefillVoucher != null)
                    {
                        vouchers.Add(prefillVoucher);
                    }

                    // The condition does not depend on the voucher. With no customer found, no
                    // voucher is saved; with a customer, every voucher is.
                    foreach (var voucher in vouchers.Where(v => customer != null))
                    {
                        baseDA.PTDB.VoucherPrefill.Add(new VoucherPrefill
                        {
                            OrderId = dbOrder.OrderId,
                            CustomerId = customer.CustomerId,
                            VoucherCode = voucher.VoucherCode,
                            PrefillValue = voucher.PrefillValue,
                            CreatedDateTime = voucher.CreatedDateTime,
                            CreatedBy = voucher.CreatedBy
                        });
                    }

                    // A null or unparsable hold uuid skips this step. Every hold row with the uuid
                    // is marked paid and deleted, not removed from the table.
                    if (Guid.TryParse(holdOrderUuid, out Guid holdUuid))
                    {
                        foreach (var holdOrder in baseDA.PTDB.HoldOrders.Where(h => h.HoldOrderUuid == holdUuid))
                        {
                            holdOrder.IsPaymentDone = true;
                            holdOrder.IsDeleted = true;
                        }
                    }

                    // This second save writes the lines, payments, cards, notes, vouchers and hold
                    // changes. Commit then makes them visible together with the order row.
                    baseDA.PTDB.SaveChanges();
                    transaction.Commit();

                    // The caller's order gets its id and receipt number only after a successful
                    // commit.
                    order.OrderId = dbOrder.OrderId;
                    order.ReceiptNumber = dbOrder.ReceiptNumber;
                    return true;
                }
            }
            catch (DbEntityValidationException ex)
            {
                // Logs one entry per invalid property and then falls through to return false.
                foreach (var eve in ex.EntityValidationErrors)
                {
                    foreach (var ve in eve.ValidationErrors)
                    {
                        AppLog.Error("SalesOrderModel", "FinishTransaction(1)", " == >Property: " + ve.PropertyName + ", Error: " + ve.ErrorMessage, "");
                    }
                }
            }
            catch (UpdateException ex)
            {
                AppLog.Error("SalesOrderModel", "FinishTransaction(2)", ex.ToString(), "");
            }
            catch (DbUpdateException ex)
            {
                AppLog.Error("SalesOrderModel", "FinishTransaction(3)", ex.ToString(), "");
            }
            catch (Exception ex)
            {
                // Any other exception, including one from Commit, is logged and the method returns
                // false.
                AppLog.Error("SalesOrderModel", "FinishTransaction(4)", ex.ToString(), "");
            }

            // Reached only from a catch block, after the transaction was disposed without a
            // commit.
            return false;
        }

        /// <summary>
        /// What the payments of the given type took from the gift card or credit note of the number (a rest given as cash included).
        /// </summary>
        private static decimal PaidWith(List<PaymentVM> payments, string number, int paymentTypeId)
        {
            // The sum of PaidAmount over payments of the given type whose ReferenceNumber equals
            // the number. For example, two gift-voucher payments of 30 and 20 on card "X" give 50.
            // A null list gives 0.
            return (payments ?? new List<PaymentVM>()).Where(p => p.ReferenceNumber == number && p.PaymentTypeId == paymentTypeId).Sum(p => p.PaidAmount);
        }

        /// <summary>
        /// Copies the cart line field for field. ProductComment goes into Comment, and the VAT
        /// multiplier is converted to double.
        /// </summary>
        private static OrderDetails NewOrderDetails(int orderId, OrderVM line)
        {
            return new OrderDetails
            {
                OrderId = orderId,
                LineNumber = line.LineNumber,
                ProductId = line.ProductId,
                ProductName = line.ProductName,
                Quantity = line.Quantity,
                ProductPriceInclVat = line.ProductPriceInclVat,
                ProductPriceExclVat = line.ProductPriceExclVat,
                TotalProductPriceInclVat = line.TotalProductPriceInclVat,
                TotalProductPriceExclVat = line.TotalProductPriceExclVat,
                PurchasePrice = line.PurchasePrice,
                VatRateMultiplier = Convert.ToDouble(line.VatRateMultiplier),
                VatRatePercent = line.VatRatePercent,
                VatAmount = line.VatAmount,
                TotalVatAmount = line.TotalVatAmount,
                DiscountPercentage = line.DiscountPercentage,
                ProductDiscount = line.ProductDiscount,
                TotalProductDiscount = line.TotalProductDiscount,
                SubTotal = line.SubTotal,
                IsCombo = line.IsCombo,
                ChildProductsOnReceipt = line.ChildProductsOnReceipt,
                CartIndexUuid = line.CartIndexUuid,
                WeightUnit = line.WeightUnit,
                Comment = line.ProductComment,
                IsProductDefective = line.IsProductDefective,
                PriceRuleId = line.PriceRuleId,
                PriceRuleName = line.PriceRuleName
            };
        }

        /// <summary>
        /// The child row shares the combo's line number, cart index, discount percentage and price
        /// rule, and points to the combo through ComboParentProductId.
        /// </summary>
        private static OrderDetails NewComboChildDetails(int orderId, OrderVM comboLine, TilesVM child)
        {
            // A non-zero ComboChildQuantity is used as the quantity. Otherwise the child's
            // quantity is multiplied by the number of combos: 2 per combo × 3 combos gives 6.
            decimal quantity = child.ComboChildQuantity != 0 ? child.ComboChildQuantity : child.Quantity * comboLine.Quantity;
            // VatRatePercent comes from the multiplier: 1.25 × 100 − 100 gives 25.00.
            var details = new OrderDetails
            {
                OrderId = orderId,
                LineNumber = comboLine.LineNumber,
                ProductId = child.ProductId,
                ProductName = child.ProductName,
                Quantity = quantity,
                ProductPriceInclVat = child.BillUnitProductPriceInclVat,
                ProductPriceExclVat = child.BillUnitProductPriceExclVat,
                TotalProductPriceInclVat = child.BillUnitProductPriceInclVat * quantity,
                TotalProductPriceExclVat = child.BillUnitProductPriceExclVat * quantity,
                PurchasePrice = child.ProductPurchasePrice,
                VatRateMultiplier = child.BillProductVatRateMultiplier,
                VatRatePercent = Convert.ToDecimal(Math.Round(child.BillProductVatRateMultiplier * 100 - 100, 2, MidpointRounding.AwayFromZero)),
                DiscountPercentage = comboLine.DiscountPercentage,
                IsCombo = false,
                ComboParentProductId = comboLine.ProductId,
                CartIndexUuid = comboLine.CartIndexUuid,
                PriceRuleId = comboLine.PriceRuleId,
                PriceRuleName = comboLine.PriceRuleName
            };
            // VAT is derived from the incl and excl prices, per unit and in total. For example,
            // 125 incl and 100 excl per unit give 25 per unit, and 150 in total at quantity 6.
            details.VatAmount = details.ProductPriceInclVat - details.ProductPriceExclVat;
            details.TotalVatAmount = details.TotalProductPriceInclVat - details.TotalProductPriceExclVat;
            // The child's subtotal is its total including VAT; no child discount is subtracted
            // here.
            details.SubTotal = details.TotalProductPriceInclVat;
            return details;
        }

        #endregion

        #region VAT and prices

        /// <summary>
        /// The VAT of the basket by VAT rate: one entry per rate, ProductVat the rate in percent and ProductVatValue the VAT amount
        /// (a combo's VAT is that of its child products).
        /// </summary>
        public List<TilesVM> GetMVADetais(List<TilesVM> tiles, bool isTakeAway, List<TilesVM> comboTiles)
        {
            // Each entry pairs a VAT multiplier with a VAT amount; entries with the same
            // multiplier are added up at the end.
            var vatLines = new List<Tuple<double, decimal>>();
            foreach (var tile in tiles)
            {
                // A null comboTiles, a non-combo tile or a combo with no matching children uses
                // the tile's own incl and excl totals.
                var children = tile.IsCombo ? comboTiles?.Where(c => c.ComboParentProductId == tile.ProductId && c.CartIndexGuid == tile.CartIndexGuid).ToList() : null;
                if (children != null && children.Any())
                {
                    decimal childrenTotal = children.Sum(c => c.CartTotalProductPriceInclVat);
                    foreach (var child in children)
                    {
                        // The combo's cart price is split by each child's share of the children's
                        // total. If that total is 0, the children get equal shares. For example, a
                        // combo of 100 with children of 60 and 40 gives amounts of 60 and 40.
                        decimal share = childrenTotal != 0 ? child.CartTotalProductPriceInclVat / childrenTotal : 1m / children.Count;
                        decimal amount = tile.CartTotalProductPriceInclVat * share;
                        // The VAT inside an amount that includes VAT is amount − amount ÷
                        // multiplier. With 60 at 1.25 this is 60 − 48 = 12, and with 40 at 1.15 it
                        // is about 5.22.
                        vatLines.Add(Tuple.Create(child.BillProductVatRateMultiplier, amount - amount / Convert.ToDecimal(child.BillProductVatRateMultiplier)));
                    }
                }
                else
                {
                    vatLines.Add(Tuple.Create(tile.BillProductVatRateMultiplier, tile.CartTotalProductPriceInclVat - tile.CartTotalProductPriceExclVat));
                }
            }

            // Multipliers of 1 or less (no VAT) are left out. The rest are grouped by exact
            // multiplier value and sorted from the lowest rate up. The percent and the summed VAT
            // are each rounded to 2 decimals, midpoint away from zero.
            return vatLines.Where(v => v.Item1 > 1)
                .GroupBy(v => v.Item1)
                .OrderBy(g => g.Key)
                .Select(g => new TilesVM
                {
                    ProductVat = Convert.ToDecimal(Math.Round(g.Key * 100 - 100, 2, MidpointRounding.AwayFromZero)),
                    ProductVatValue = Math.Round(g.Sum(v => v.Item2), 2, MidpointRounding.AwayFromZero),
                    BillProductVatRateMultiplier = g.Key
                }).ToList();
        }

        /// <summary>
        /// The price excluding VAT of a combo sold at priceInclVat: each child product's part of the price without its own VAT.
        /// </summary>
        public decimal GetExclVatPriceForParentCombo(int productId, decimal priceInclVat)
        {
            // The combo's children and their quantities come from TilesModel, not from the cart.
            var children = new TilesModel().GetComboProducts(productId, false);
            decimal childrenTotal = children.Sum(c => c.ProductPriceInclVat * c.ComboChildQuantity);
            // Without a priced child, the price is returned as it is, as if it carried no VAT.
            if (childrenTotal == 0)
            {
                return priceInclVat;
            }

            // Each child takes its share of the price and removes its own VAT. For example, a
            // price of 100 with children of 50 at 1.25 and 50 at 1.0 gives 50 ÷ 1.25 + 50 ÷ 1.0 =
            // 40 + 50 = 90.
            decimal priceExclVat = children.Sum(c => priceInclVat * (c.ProductPriceInclVat * c.ComboChildQuantity / childrenTotal) / Convert.ToDecimal(c.ProductVatRateMultiplier));
            return Math.Round(priceExclVat, 2, MidpointRounding.AwayFromZero);
        }

        #endregion

        #region Products

        public TilesVM GetProductDetails(int productId)
        {
            // Delegates to TilesModel and adds no exception handling of its own.
            return new TilesModel().GetProductById(productId, false);
        }

        public string GetProductDescription(int productId)
        {
            try
            {
                using (var baseDA = new BaseDA())
                {
                    // An unknown product and a product with a null description both give an empty
                    // string.
                    return baseDA.PTDB.Products.Where(p => p.ProductId == productId).Select(p => p.Description).FirstOrDefault() ?? string.Empty;
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("SalesOrderModel", "GetProductDescription", ex.ToString(), "");
                return string.Empty;
            }
        }

        /// <summary>
        /// The products of the list that the database of this POS does not hold.
        /// </summary>
        public List<IdValueVM> GetAllMissingProducts(List<IdValueVM> products)
        {
            try
            {
                // A null list throws inside the try and so gives an empty list, the same result as
                // when no product is missing.
                var ids = products.Select(p => p.Id).ToList();
                using (var baseDA = new BaseDA())
                {
                    // Only the ids present in the database are fetched. The given entries whose id
                    // is not among them are returned, duplicates included.
                    var found = baseDA.PTDB.Products.Where(p => ids.Contains(p.ProductId)).Select(p => p.ProductId).ToList();
                    return products.Where(p => !found.Contains(p.Id)).ToList();
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("SalesOrderModel", "GetAllMissingProducts", ex.ToString(), "");
                return new List<IdValueVM>();
            }
        }

        #endregion

        #region Customers and sellers

        public string GetCustomerName(Guid customerUuid)
        {
            // TilesModel also fills a customer through the ref argument; here that object is
            // discarded and only the name is returned.
            CustomersVM customer = null;
            return new TilesModel().GetCustomerName(customerUuid, ref customer);
        }

        public CustomersVM GetCustomerDetails(string phoneNumber)
        {
            try
            {
                using (var baseDA = new BaseDA())
                {
                    var customer = baseDA.PTDB.Customers.FirstOrDefault(c => c.PhoneNumber == phoneNumber);
                    // The first customer with exactly this phone number is used. No match and an
                    // error both give an empty CustomersVM, so a caller cannot tell them apart.
                    return customer == null ? new CustomersVM() : TilesModel.MapCustomer(customer);
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("SalesOrderModel", "GetCustomerDetails", ex.ToString(), "");
                return new CustomersVM();
            }
        }

        /// <summary>
        /// Adds the customer of a back-office order unless the database holds it (by its uuid), and gives its uuid.
        /// </summary>
        public Guid InsertCustomer(CustomerDTO customerDto)
        {
            try
            {
                using (var baseDA = new BaseDA())
                {
                    // A customer already stored under the uuid is returned without its fields
                    // being updated from the DTO.
                    var customer = baseDA.PTDB.Customers.FirstOrDefault(c => c.CustomerUuid == customerDto.customerUuid);
                    if (customer == null)
                    {
                        customer = new Customers
                        {
                            CustomerUuid = customerDto.customerUuid == Guid.Empty ? Guid.NewGuid() : customerDto.customerUuid,
                            CustomerName = customerDto.name,
                            Address = customerDto.address,
                            ZipCode = customerDto.zip,
                            Location = customerDto.location,
                            PhoneNumber = customerDto.phoneNumber,
                            Email = customerDto.email,
                            Comment = customerDto.comment,
                            CustomerGroupId = customerDto.customerGroupId,
                            IsActive = true,
                            CreatedDateTime = ApplicationVariables.ServerDateTime,
                            CreatedBy = UserInfoDTO.SellerId
                        };
                        baseDA.PTDB.Customers.Add(customer);
                        baseDA.PTDB.SaveChanges();
                    }

                    return customer.CustomerUuid;
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("SalesOrderModel", "InsertCustomer", ex.ToString(), "");
                // Guid.Empty signals failure to the caller.
                return Guid.Empty;
            }
        }

        public string GetSellerFirstName(int userId)
        {
            try
            {
                using (var baseDA = new BaseDA())
                {
                    // An unknown user or a null first name gives an empty string.
                    return baseDA.PTDB.Users.Where(u => u.UserId == userId).Select(u => u.FirstName).FirstOrDefault() ?? string.Empty;
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("SalesOrderModel", "GetSellerFirstName", ex.ToString(), "");
                return string.Empty;
            }
        }

        #endregion

        #region Gift cards and credit notes

        public bool IsGiftCardNumberExists(string giftCardNumber)
        {
            try
            {
                using (var baseDA = new BaseDA())
                {
                    // The number must match exactly. A database error also gives false, as if the
                    // number were free.
                    return baseDA.PTDB.GiftCards.Any(g => g.GiftCardNumber == giftCardNumber);
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("SalesOrderModel", "IsGiftCardNumberExists", ex.ToString(), "");
                return false;
            }
        }

        /// <summary>
        /// The gift card (or, with isCreditNote, the credit note) of the number as a payment of at most amountToPay (0: only its value, nothing paid):
        /// its values, GiftCardPaidAmount what it pays (at most its rest) and RestAmount what is left after it. Null, with the
        /// message in refusal, when the number is unknown, already used in this sale (usedNumbers) or has nothing left.
        /// </summary>
        public GiftCardsVM GetCardForPayment(string number, bool isCreditNote, decimal amountToPay, List<string> usedNumbers, out string refusal)
        {
            refusal = null;
            // The language lookup is created outside the try so that the catch can still return a
            // translated refusal.
            var language = new ViewModel.ViewModel.LanguageDataViewModel();
            try
            {
                // The number is trimmed before lookup; a null number becomes empty and ends as
                // unknown.
                number = (number ?? string.Empty).Trim();
                GiftCardsVM card;
                using (var baseDA = new BaseDA())
                {
                    // A credit note is put into the same GiftCardsVM shape, without Comment and
                    // IsGlobal, so that callers handle both kinds alike.
                    card = isCreditNote
                        ? baseDA.PTDB.CreditNotes.Where(c => c.CreditNoteNumber == number).Select(c => new GiftCardsVM { GiftCardNumber = c.CreditNoteNumber, OriginalAmount = c.OriginalAmount, RestAmount = c.RestAmount, ExpiryDate = c.ExpiryDate }).FirstOrDefault()
                        : baseDA.PTDB.GiftCards.Where(g => g.GiftCardNumber == number).Select(g => new GiftCardsVM { GiftCardNumber = g.GiftCardNumber, OriginalAmount = g.OriginalAmount, RestAmount = g.RestAmount, ExpiryDate = g.ExpiryDate, Comment = g.Comment, IsGlobal = g.IsGlobal }).FirstOrDefault();
                }

                // The checks run in order: unknown, already used in this sale, no rest left. Only
                // the first one that fails sets the refusal.
                if (card == null)
                {
                    refusal = isCreditNote ? language.GetLangDictValue("msgCreditNoteNotExists", "No credit note exists with this number.") : language.GetLangDictValue("msgGiftCardNotExists", "No gift card exists with this number.");
                }
                else if (usedNumbers != null && usedNumbers.Contains(card.GiftCardNumber))
                {
                    refusal = language.GetLangDictValue("msgCardAlreadyUsed", "This number is already used in this sale.");
                }
                else if (card.RestAmount <= 0)
                {
                    refusal = isCreditNote ? language.GetLangDictValue("CreditNoteNoValue", "Credit note has no rest value") : language.GetLangDictValue("GiftCardNoValue", "Gift Card has no rest value");
                }

                if (refusal != null)
                {
                    return null;
                }

                // Nothing is written to the database here. With a rest of 80, paying 50 gives paid
                // 50 and rest 30; paying 120 gives paid 80 and rest 0; an amount of 0 gives paid 0
                // and rest 80.
                card.GiftCardPaidAmount = amountToPay > 0 ? Math.Min(card.RestAmount, amountToPay) : 0;
                card.RestAmount -= card.GiftCardPaidAmount;
                return card;
            }
            catch (Exception ex)
            {
                AppLog.Error("SalesOrderModel", "GetCardForPayment", ex.ToString(), "");
                refusal = language.GetLangDictValue("msgSomethingWentWrong", "Something went wrong.");
                return null;
            }
        }

        public bool IsCreditNoteNumberExists(string creditNoteNumber)
        {
            try
            {
                using (var baseDA = new BaseDA())
                {
                    // Same as the gift card check: exact match, and false both when the number is
                    // unknown and on error.
                    return baseDA.PTDB.CreditNotes.Any(c => c.CreditNoteNumber == creditNoteNumber);
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("SalesOrderModel", "IsCreditNoteNumberExists", ex.ToString(), "");
                return false;
            }
        }

        #endregion
    }
}
