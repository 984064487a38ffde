/*
 * Carries both an order's head fields and one line's product fields in a single flat class, so one
 * instance can stand for the order or for a line. The credit note and gift card slips take an
 * instance through AddOrder. Nothing is computed here; every total is stored exactly as the caller
 * sets it.
 */
using System;

namespace RentaRa.Model.VM
{
    /// <summary>
    /// An order (its head fields) or one of its lines (its product fields), as the sales screen builds it before it is saved.
    /// </summary>
    public class OrderVM
    {
        #region Order

        /// <summary>
        /// The head fields below describe the whole order; on an instance used as a line they are
        /// left at their defaults unless the caller sets them.
        /// </summary>
        public int OrderId { get; set; }
        public string ReceiptNumber { get; set; }
        public int PosId { get; set; }
        public DateTime OrderDateTime { get; set; }
        public string PlacedBy { get; set; }
        public Guid CustomerUuid { get; set; }
        public string CustomerName { get; set; }
        public int? TableNumber { get; set; }
        public string Comments { get; set; }
        public string OrderReference { get; set; }
        public string ReceiptType { get; set; }
        public string ReceiptTypeValue { get; set; }
        public bool IsReturn { get; set; }
        public string ReturnOrderNumber { get; set; }
        public string ReturnPaymentDescription { get; set; }
        public string OrderHandlingReceiptNumber { get; set; }
        public bool IsOrderTakeAway { get; set; }
        public bool IsOfflineTransaction { get; set; }
        public bool IsInvoicePaymentOrder { get; set; }
        /// <summary>
        /// Stored independently of IsReturn; this class does not keep the two flags in step.
        /// </summary>
        public bool IsNegativeOrder { get; set; }
        /// <summary>
        /// Incl, excl and VAT totals are independent setters; nothing here checks that incl equals
        /// excl plus VAT.
        /// </summary>
        public decimal TotalPriceInclVat { get; set; }
        public decimal TotalPriceExclVat { get; set; }
        public decimal TotalVat { get; set; }
        public decimal TotalDiscount { get; set; }
        public decimal AverageDiscountPercentage { get; set; }
        public decimal RoundOff { get; set; }
        public decimal TotalPay { get; set; }

        #endregion

        #region Order line

        /// <summary>
        /// A plain int, unlike the nullable LineNumber of the ILineNumbered classes, so an unset
        /// line reads as 0.
        /// </summary>
        public int LineNumber { get; set; }
        public int ProductId { get; set; }
        public string ProductName { get; set; }
        public decimal Quantity { get; set; }
        public decimal ProductPriceInclVat { get; set; }
        public decimal ProductPriceExclVat { get; set; }
        public decimal TotalProductPriceInclVat { get; set; }
        public decimal TotalProductPriceExclVat { get; set; }
        public decimal PurchasePrice { get; set; }
        /// <summary>
        /// Decimal here, while TilesVM keeps its multipliers as double, so copying between the two
        /// needs a conversion.
        /// </summary>
        public decimal VatRateMultiplier { get; set; }
        public decimal VatRatePercent { get; set; }
        public decimal VatAmount { get; set; }
        public decimal TotalVatAmount { get; set; }
        public decimal DiscountPercentage { get; set; }
        public decimal ProductDiscount { get; set; }
        public decimal TotalProductDiscount { get; set; }
        public decimal SubTotal { get; set; }
        public bool IsCombo { get; set; }
        public bool IsComboTakeAway { get; set; }
        public bool ChildProductsOnReceipt { get; set; }
        /// <summary>
        /// The same kind of Guid that TilesVM names CartIndexGuid.
        /// </summary>
        public Guid CartIndexUuid { get; set; }
        public string WeightUnit { get; set; }
        public string ProductComment { get; set; }
        public int? PriceRuleId { get; set; }
        public string PriceRuleName { get; set; }
        public bool IsProductDefective { get; set; }
        /// <summary>
        /// The same WasteVM type a basket line carries, holding the waste dialog's quantity, type
        /// and comment.
        /// </summary>
        public WasteVM WasteData { get; set; }

        #endregion
    }
}
