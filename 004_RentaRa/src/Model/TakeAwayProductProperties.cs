/*
 * Carries a product's take-away prices, VAT multiplier and a take-away flag.
 */
namespace RentaRa.Model
{
    public class TakeAwayProductProperties
    {
        public decimal? TakeAwayProductPriceInclVat { get; set; }
        public decimal? TakeAwayProductPriceExclVat { get; set; }
        /// <summary>
        /// Uses double, unlike the decimal prices, so mixing it with them needs a cast.
        /// </summary>
        public double? TakeAwayVatRateMultiplier { get; set; }
        public bool IsTakeAway { get; set; }
    }
}
