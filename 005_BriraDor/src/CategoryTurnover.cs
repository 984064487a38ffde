/*
 * Data class with one category's turnover, VAT, VAT rate and product count in a cash settlement;
 * the name is copied beside the id, and the rate is a double.
 */
namespace BriraDor
{
    using System;
    
    public partial class CategoryTurnover
    {
        public int CategoryTurnoverId { get; set; }
        public int CashSettlementId { get; set; }
        public int CategoryId { get; set; }
        public string CategoryName { get; set; }
        public Nullable<double> VatRatePercent { get; set; }
        public Nullable<decimal> Turnover { get; set; }
        public Nullable<decimal> Vat { get; set; }
        public Nullable<int> TotalProducts { get; set; }
    }
}
