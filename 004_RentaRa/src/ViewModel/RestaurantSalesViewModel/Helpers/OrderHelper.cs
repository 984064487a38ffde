/*
 * Extension methods used when returning orders. Two checks decide whether an order may be
 * returned: when it may not, they show an alert and return false. A mapper turns OrderDetails rows
 * into OrderDetailsDTO rows for a given order id. The checks only read the order and do not change
 * it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using RentaRa.Common;
using RentaRa.ViewModel.DialogProviders;
using TelreVo.DTO;
using BriraDor;

namespace RentaRa.ViewModel.RestaurantSalesViewModel.Helpers
{
    public static class OrderHelper
    {
        public static bool IsOrderIsReturn(this OrderDTO orderInfo)
        {
            // Sums the line totals including VAT: lines of 100 and -120 give -20, which is
            // refused, while a total of exactly zero is accepted.
            decimal totalOrderAmount = orderInfo.order_details.Sum(o => o.totalProductPriceIncludingVat);
            if (totalOrderAmount >= 0)
            {
                return true;
            }
            MessageBoxManager.ShowAlertDialog("ReturnOrdersForReturnedOrder", "Order with a negative total product price cannot be returned.");
            return false;
        }

        public static bool CheckOrderDifferentPaymentTypes(this OrderDTO orderInfo)
        {
            var value = true;

            // The checks run in order and only the first one that fails shows an alert. Methods
            // are counted once each, so card, cash, card is two and passes.
            if (orderInfo.payment_details.Select(p => p.paymentMethodId).Distinct().Count() > 2)
            {
                value = false;
                MessageBoxManager.ShowAlertDialog("AlreadyReturnedOrdersPaymentMethodsDifferent", "This order is paid for by 3 different payment types. Return operation is not available.");
            }
            else if (orderInfo.payment_details.Count == 1 && orderInfo.payment_details.First().paymentMethodId == PaymentTypesHandler.GiftVoucherPaymentTypeId)
            {
                value = false;
                MessageBoxManager.ShowAlertDialog("ReturnOrderPaidByGiftCard", "Order paid by Gift Card cannot be returned");
            }
            else if (orderInfo.payment_details.Any(p => p.paymentMethodId == PaymentTypesHandler.CreditNotePaymentTypeId))
            {
                value = false;
                MessageBoxManager.ShowAlertDialog("ReturnOrderPaidByCreditNote", "Order paid by credit note cannot be returned");
            }

            return value;
        }

        public static IList<OrderDetailsDTO> MapToDetailsDtoList(this IList<OrderDetails> tempListOrderDetails, int orderId)
        {
            var tempListCartProducts = new List<OrderDetailsDTO>();

            // Null or empty input gives an empty list, never null.
            if (tempListOrderDetails != null && tempListOrderDetails.Any())
            {

                // Each row is copied field for field, and every row gets the orderId passed in.
                tempListCartProducts.AddRange(tempListOrderDetails.Select(tmpOrderDetails => new OrderDetailsDTO(){orderId = orderId,
                    lineNumber = tmpOrderDetails.LineNumber,
                    productId = tmpOrderDetails.ProductId,
                    productName = tmpOrderDetails.ProductName,
                    quantity = tmpOrderDetails.Quantity,
                    productPriceIncludingVat = tmpOrderDetails.ProductPriceInclVat,
                    productPriceExcludingVat = tmpOrderDetails.ProductPriceExclVat,
                    totalProductPriceIncludingVat = tmpOrderDetails.TotalProductPriceInclVat,
                    totalProductPriceExcludingVat = tmpOrderDetails.TotalProductPriceExclVat,
                    purchasePrice = tmpOrderDetails.PurchasePrice,
                    vatrateMultiplier = tmpOrderDetails.VatRateMultiplier,
                    vatratePercent = tmpOrderDetails.VatRatePercent,
                    vatAmount = tmpOrderDetails.VatAmount,
                    totalVatAmount = tmpOrderDetails.TotalVatAmount,
                    discountPercentage = tmpOrderDetails.DiscountPercentage,
                    productDiscount = tmpOrderDetails.ProductDiscount,
                    totalProductDiscount = tmpOrderDetails.TotalProductDiscount,      
                    subTotal = tmpOrderDetails.SubTotal,
                    isCombo = tmpOrderDetails.IsCombo,
                    comboParentProductId = tmpOrderDetails.ComboParentProductId,
                    childProductsOnReceipt = tmpOrderDetails.ChildProductsOnReceipt,
                    cartIndexUuid = tmpOrderDetails.CartIndexUuid,
                    weightUnit = tmpOrderDetails.WeightUnit,
                    comment =tmpOrderDetails.Comment,
                    isProductDefective = tmpOrderDetails.IsProductDefective.HasValue == true ? (bool)tmpOrderDetails.IsProductDefective : false,
                    priceRuleId = tmpOrderDetails.PriceRuleId,
                    priceRuleName = tmpOrderDetails.PriceRuleName
                }));
            }

            return tempListCartProducts;
        }
    }
}
