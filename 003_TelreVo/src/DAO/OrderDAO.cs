/*
 * Reads a POS's unsent orders for sync, together with their customer, lines and payments, and
 * records the outcome of each sync attempt. GetOrdersByPosId selects orders whose IsSyncSuccess is
 * false and lets those that reached the fail limit back in once the retry wait has passed.
 * UpdateOrderSyncStatus then marks an order as sent or raises its fail count, and stamps the
 * attempt time that the next selection reads. Each call opens and disposes its own database
 * context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TelreVo.Common;
using TelreVo.DTO;

namespace TelreVo.DAO
{
    public class OrderDAO : BaseDA
    {
        /// <summary>
        /// The orders of the POS not yet sent to the back office, oldest first: those that failed fewer times than the maximum,
        /// and those that reached it once the sync attempt duration has passed.
        /// </summary>
        public IList<OrderDTO> GetOrdersByPosId(int posId, int totalOrderToSync, int maximumFailSyncAttemptCount, int syncAttemptInHours)
        {
            // Stays an empty list when the query throws, so apart from the log a failure looks the
            // same as having nothing to send.
            IList<OrderDTO> orders = new List<OrderDTO>();
            using (Controller _context = new Controller())
            {
                try
                {
                    // Worked example with maximumFailSyncAttemptCount 3 and syncAttemptInHours 2:
                    // a count of 2 is selected at once; a count of 3 with its last attempt at
                    // 10:00 is selected from 12:00 on; a count above 3 is never selected. OrderBy
                    // runs before Take, so the oldest totalOrderToSync orders are chosen. After
                    // AsEnumerable the projection runs in memory, and the customer, detail and
                    // payment queries run separately for each order against the same open context,
                    // so the ToList has to stay inside the using.
                    orders = _context.PTDB.Orders.Where(o => o.IsSyncSuccess == false && o.PosId == posId)
                        .Where(o => o.FailSyncAttemptCount < maximumFailSyncAttemptCount || (o.FailSyncAttemptCount == maximumFailSyncAttemptCount && DateTime.Now >= System.Data.Entity.DbFunctions.AddHours(o.SyncAttemptDate, syncAttemptInHours)))
                        .OrderBy(o => o.OrderDateTime).Take(totalOrderToSync).AsEnumerable().Select(o => new OrderDTO
                        {
                            orderId = o.OrderId,
                            receiptNumber = o.ReceiptNumber,
                            posId = o.PosId,
                            posUserId = o.UserId,
                            totalPriceIncludingVat = o.TotalPriceInclVat,
                            totalPriceExcludingVat = o.TotalPriceExclVat,
                            totalDiscount = o.TotalDiscount,
                            averageDiscountPercentage = o.AverageDiscountPercentage,
                            roundOffAmount = o.RoundOff,
                            totalPay = o.TotalPay,
                            totalVat = o.TotalVat,
                            comments = o.Comments,
                            orderReference = o.OrderReference,
                            returnPaymentDescription = o.ReturnPaymentDescription,
                            reportingDate = o.OrderDateTime,
                            isReturn = o.IsReturn,
                            returnOrderNumber = o.ReturnOrderNumber,
                            isTakeaway = o.IsOrderTakeAway,
                            receiptType = o.ReceiptType,
                            receiptTypeValue = o.ReceiptTypeValue,
                            orderHandlingReceiptNumber = o.OrderHandlingReceiptNumber,
                            createdAt = o.OrderDateTime,
                            updatedAt = o.OrderDateTime,

                            customer_info = _context.PTDB.Customers.Where(cu => cu.CustomerId == o.CustomerId).Select(cu => new CustomerDTO
                            {
                                customerId = cu.CustomerId,
                                customerUuid = cu.CustomerUuid,
                                name = cu.CustomerName,
                                address = cu.Address,
                                zip = cu.ZipCode,
                                location = cu.Location,
                                phoneNumber = cu.PhoneNumber,
                                email = cu.Email,
                                comment = cu.Comment
                            }).FirstOrDefault(),

                            order_details = _context.PTDB.OrderDetails.Where(od => od.OrderId == o.OrderId).Select(od => new OrderDetailsDTO
                            {
                                orderId = od.OrderId,
                                lineNumber = od.LineNumber,
                                productId = od.ProductId,
                                productName = od.ProductName,
                                quantity = od.Quantity,
                                productPriceIncludingVat = od.ProductPriceInclVat,
                                productPriceExcludingVat = od.ProductPriceExclVat,
                                totalProductPriceIncludingVat = od.TotalProductPriceInclVat,
                                totalProductPriceExcludingVat = od.TotalProductPriceExclVat,
                                purchasePrice = od.PurchasePrice,
                                vatrateMultiplier = od.VatRateMultiplier,
                                vatratePercent = od.VatRatePercent,
                                vatAmount = od.VatAmount,
                                totalVatAmount = od.TotalVatAmount,
                                discountPercentage = od.DiscountPercentage,
                                productDiscount = od.ProductDiscount,
                                totalProductDiscount = od.TotalProductDiscount,
                                subTotal = od.SubTotal,
                                isCombo = od.IsCombo,
                                comboParentProductId = od.ComboParentProductId,
                                childProductsOnReceipt = od.ChildProductsOnReceipt,
                                cartIndexUuid = od.CartIndexUuid,
                                weightUnit = od.WeightUnit,
                                comment = od.Comment,
                                isProductDefective = od.IsProductDefective == true,
                                priceRuleId = od.PriceRuleId,
                                priceRuleName = od.PriceRuleName
                            }).ToList(),

                            payment_details = _context.PTDB.Payments.Where(p => p.OrderId == o.OrderId).Select(p => new PaymentDTO
                            {
                                paymentMethodId = p.PaymentTypeId,
                                amount = p.Amount,
                                terminalOperator = p.TerminalOperator,
                                cardPaymentBrand = p.CardPaymentBrand,
                                cardMaskedPan = p.CardMaskedPan,
                                referenceNumber = p.ReferenceNumber
                            }).ToList()
                        }).ToList();
                }
                catch (Exception ex)
                {
                    // The exception is only logged; the caller still receives the empty list.
                    AppLog.Error("OrderDAO", "GetOrdersByPosId", ex.ToString(), "");
                }
            }
            return orders;
        }

        /// <summary>
        /// Returns true when the update ran without an exception, even when no order has that id,
        /// so true does not prove that a row changed.
        /// </summary>
        public bool UpdateOrderSyncStatus(bool isSyncSuccess, int orderId, int maxAttempt)
        {
            bool isUpdated = false;
            using (Controller _context = new Controller())
            {
                try
                {
                    var order = _context.PTDB.Orders.SingleOrDefault(o => o.OrderId == orderId);
                    if (order != null)
                    {
                        if (isSyncSuccess)
                        {
                            order.IsSyncSuccess = true;
                        }
                        else
                        {
                            // With maxAttempt 3: a count of 3 becomes 1, which starts a new round
                            // of normal retries after the wait; a count of 2 becomes 3; null
                            // becomes 1. Convert.ToByte throws on a count of 255, and that is
                            // caught below and returns false.
                            order.FailSyncAttemptCount = order.FailSyncAttemptCount == maxAttempt ? (byte)1 : Convert.ToByte((order.FailSyncAttemptCount ?? 0) + 1);
                        }
                        // Set on success and failure alike; once the count has reached the limit,
                        // GetOrdersByPosId measures the retry wait from this time.
                        order.SyncAttemptDate = DateTime.Now;
                        _context.PTDB.SaveChanges();
                    }
                    isUpdated = true;
                }
                catch (Exception ex)
                {
                    AppLog.Error("OrderDAO", "UpdateOrderSyncStatus", ex.ToString(), "");
                }
            }
            return isUpdated;
        }
    }
}
