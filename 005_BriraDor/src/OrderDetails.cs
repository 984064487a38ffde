/*
 * One saved order line, whose OrderDetailsId key EF finds by convention; it is tied to its order
 * only by the OrderId value, as no navigation property exists. Prices come per unit and as line
 * totals, each both including and excluding VAT, next to optional discount, purchase price and
 * price rule fields.
 */
namespace BriraDor
{
    using System;

    public partial class OrderDetails
    {
        public int OrderDetailsId { get; set; }
        public int OrderId { get; set; }
        public int LineNumber { get; set; }
        public int ProductId { get; set; }
        public string ProductName { get; set; }
        public decimal Quantity { get; set; }
        public decimal ProductPriceInclVat { get; set; }
        public decimal ProductPriceExclVat { get; set; }
        public decimal TotalProductPriceInclVat { get; set; }
        public decimal TotalProductPriceExclVat { get; set; }
        public Nullable<decimal> PurchasePrice { get; set; }
        /// <summary>
        /// The only double among these money fields, so combining it with the decimal prices needs
        /// an explicit cast.
        /// </summary>
        public double VatRateMultiplier { get; set; }
        public Nullable<decimal> VatRatePercent { get; set; }
        public Nullable<decimal> VatAmount { get; set; }
        public decimal TotalVatAmount { get; set; }
        public Nullable<decimal> DiscountPercentage { get; set; }
        public Nullable<decimal> ProductDiscount { get; set; }
        public Nullable<decimal> TotalProductDiscount { get; set; }
        public decimal SubTotal { get; set; }
        public bool IsCombo { get; set; }
        public Nullable<int> ComboParentProductId { get; set; }
        public bool ChildProductsOnReceipt { get; set; }
        public Nullable<Guid> CartIndexUuid { get; set; }
        public string WeightUnit { get; set; }
        public string Comment { get; set; }
        public Nullable<bool> IsProductDefective { get; set; }
        public Nullable<int> PriceRuleId { get; set; }
        public string PriceRuleName { get; set; }
    }
}
