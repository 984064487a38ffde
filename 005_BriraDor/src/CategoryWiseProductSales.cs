/*
 * Holds one sales row per product within a category for a cash settlement, with turnover, VAT and
 * counts, plus references to the settlement, product and category it belongs to.
 */
namespace BriraDor
{
    using System;
    
    public class CategoryWiseProductSales
    {
        public int CategoryWiseProductSalesId { get; set; }
        public int CashSettlementId { get; set; }
        public int CategoryId { get; set; }
        public string CategoryName { get; set; }
        public int ProductId { get; set; }
        public string ProductName { get; set; }
        /// <summary>
        /// The nullable figures may be absent; VatRatePercent is a double, while the money amounts
        /// are decimal.
        /// </summary>
        public Nullable<double> VatRatePercent { get; set; }
        public Nullable<decimal> Turnover { get; set; }
        public Nullable<decimal> Vat { get; set; }
        public Nullable<int> TotalProducts { get; set; }
        public Nullable<decimal> SumTurnover { get; set; }
        public Nullable<int> SumTotalProducts { get; set; }
    
        public virtual CashSettlement CashSettlement { get; set; }
        public virtual Products Products { get; set; }
        public virtual Categories Categories { get; set; }
    }
}
