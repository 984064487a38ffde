/*
 * Shapes an order with header totals, a customer, numbered lines and payments, plus answer types
 * that wrap one order, a list of orders or a handled order. OrderDAO fills the header from the
 * order row, with reportingDate, createdAt and updatedAt all set to the order time, and leaves
 * ReceiptCopyCount and each line's handlingDiscount at 0.
 */
using System;
using System.Collections.Generic;

namespace TelreVo.DTO
{
    public class OrderDTO
    {
        public int orderId { get; set; }
        public string receiptNumber { get; set; }
        public int posId { get; set; }
        public int posUserId { get; set; }
        public decimal totalPriceIncludingVat { get; set; }
        public decimal totalPriceExcludingVat { get; set; }
        public decimal totalDiscount { get; set; }
        /// <summary>
        /// Held as a nullable float, while a line's discountPercentage is a nullable decimal.
        /// </summary>
        public float? averageDiscountPercentage { get; set; }
        /// <summary>
        /// Nullable, unlike the other header totals, so an order without rounding can carry null
        /// instead of 0.
        /// </summary>
        public decimal? roundOffAmount { get; set; }
        public decimal totalPay { get; set; }
        public decimal totalVat { get; set; }
        public string comments { get; set; }
        public string orderReference { get; set; }
        public string returnPaymentDescription { get; set; }
        public DateTime reportingDate { get; set; }
        public bool isReturn { get; set; }
        public string returnOrderNumber { get; set; }
        public int ReceiptCopyCount { get; set; }
        public DateTime createdAt { get; set; }
        public DateTime updatedAt { get; set; }
        public bool isTakeaway { get; set; }
        public string receiptType { get; set; }
        public string receiptTypeValue { get; set; }
        public string orderHandlingReceiptNumber { get; set; }
        public CustomerDTO customer_info { get; set; }
        public IList<OrderDetailsDTO> order_details { get; set; }
        public IList<PaymentDTO> payment_details { get; set; }
    }

    public class OrderDetailsDTO
    {
        public int orderId { get; set; }
        public int lineNumber { get; set; }
        public int productId { get; set; }
        public string productName { get; set; }
        public decimal quantity { get; set; }
        public decimal productPriceIncludingVat { get; set; }
        public decimal productPriceExcludingVat { get; set; }
        public decimal totalProductPriceIncludingVat { get; set; }
        public decimal totalProductPriceExcludingVat { get; set; }
        public decimal? purchasePrice { get; set; }
        /// <summary>
        /// The two forms of the VAT rate have different types: the multiplier is a double and the
        /// percent a nullable decimal.
        /// </summary>
        public double vatrateMultiplier { get; set; }
        public decimal? vatratePercent { get; set; }
        public decimal? vatAmount { get; set; }
        public decimal totalVatAmount { get; set; }
        public decimal? discountPercentage { get; set; }
        public decimal? productDiscount { get; set; }
        public decimal? totalProductDiscount { get; set; }
        public decimal handlingDiscount { get; set; }
        public decimal subTotal { get; set; }
        public bool isCombo { get; set; }
        public int? comboParentProductId { get; set; }
        public bool childProductsOnReceipt { get; set; }
        /// <summary>
        /// Nullable, so a line can come without a cart index.
        /// </summary>
        public Guid? cartIndexUuid { get; set; }
        public string weightUnit { get; set; }
        public string comment { get; set; }
        /// <summary>
        /// Not nullable; OrderDAO maps a null database value to false.
        /// </summary>
        public bool isProductDefective { get; set; }
        public int? priceRuleId { get; set; }
        public string priceRuleName { get; set; }
    }

    public class PaymentDTO
    {
        public int paymentMethodId { get; set; }
        public decimal amount { get; set; }
        public string terminalOperator { get; set; }
        public string cardPaymentBrand { get; set; }
        public string cardMaskedPan { get; set; }
        public string referenceNumber { get; set; }
    }

    public class OrderInfoClass : ApiResponse
    {
        public OrderDTO order_info { get; set; }
    }

    public class ReturnOrdersResponse : ApiResponse
    {
        public IList<OrderDTO> orders { get; set; }
    }

    public class OrderHandlerInfoClass : ApiResponse
    {
        public OrderDTO order_handling_info { get; set; }
        /// <summary>
        /// The same voucherValue field also appears on CustomerVoucherInfoClass and MethodResponse.
        /// </summary>
        public decimal voucherValue { get; set; }
    }

    public class OrderHandlerListClass : ApiResponse
    {
        public IList<OrderDTO> order_handling_list { get; set; }
    }

    /// <summary>
    /// Outcome of a back-office call as the program's services hand it on.
    /// </summary>
    public class MethodResponse
    {
        /// <summary>
        /// Has the same four fields as ApiResponse but with capitalised names and without
        /// inheriting from it, so values have to be copied across one by one; voucherValue is the
        /// extra field.
        /// </summary>
        public bool Status { get; set; }
        public int Code { get; set; }
        public string Message { get; set; }
        public bool IsUnauthorized { get; set; }
        public decimal voucherValue { get; set; }
    }
}
