namespace RentaRa.Model.VM
{
    /// <summary>
    /// The campaign price of a product: the old prices and the special prices while the campaign runs.
    /// </summary>
    public class CampaignProductVM
    {
        public int CampaignDiscountId { get; set; }
        public decimal OldProductPriceInclVat { get; set; }
        public decimal OldProductPriceExclVat { get; set; }
        public decimal SpecialProductPriceInclVat { get; set; }
        public decimal SpecialProductPriceExclVat { get; set; }
        public decimal? OldTaProductPriceInclVat { get; set; }
        public decimal? OldTaProductPriceExclVat { get; set; }
        public decimal? SpecialTaProductPriceInclVat { get; set; }
        public decimal? SpecialTaProductPriceExclVat { get; set; }
        public double? TakeawayVatrateMultiplier { get; set; }
    }
}
