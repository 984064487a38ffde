/*
 * Row shape for per-product sales figures alongside their category, carrying VAT and turnover
 * totals.
 */
#pragma warning disable 1591

namespace BriraDor
{
    using System;
    
    public partial class sp_GetCategoryWiseProductSales_Result
    {
        public string ProductNumber { get; set; }
        public string ProductName { get; set; }
        public int ProductId { get; set; }
        public string CategoryName { get; set; }
        public int CategoryId { get; set; }
        /// <summary>
        /// The multiplier is a non-nullable double while the percent is a nullable decimal, so
        /// moving between them needs a cast and a null check.
        /// </summary>
        public double VatRateMultiplier { get; set; }
        public Nullable<decimal> VatRatePercent { get; set; }
        public Nullable<decimal> TurnoverExclVat { get; set; }
        public Nullable<decimal> TurnoverInclVat { get; set; }
        public Nullable<decimal> TurnoverVat { get; set; }
        public Nullable<decimal> TotalRoundOff { get; set; }
        /// <summary>
        /// OrderCount is an integer, but TotalProducts is decimal, so product totals can hold
        /// fractional values.
        /// </summary>
        public Nullable<int> OrderCount { get; set; }
        public Nullable<decimal> TotalProducts { get; set; }
    }

#pragma warning restore 1591
}
