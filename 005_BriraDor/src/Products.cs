/*
 * Product row keyed by ProductId through HasKey; this part holds the normal and take-away prices
 * and the take-away VAT rate, while the Sales partial adds the rest.
 */
namespace BriraDor
{
    using System;
    
    public partial class Products
    {
        public int ProductId { get; set; }
        public string ProductName { get; set; }
        public decimal PriceInclVat { get; set; }
        public decimal PriceExclVat { get; set; }
        public Nullable<decimal> TakeAwayPriceInclVat { get; set; }
        public Nullable<decimal> TakeAwayPriceExclVat { get; set; }
        public int TakeAwayVatRateId { get; set; }
        public bool IsTakeAway { get; set; }
    }
}
