/*
 * Pairs a VAT rate id with its rate as a double multiplier.
 */
namespace BriraDor
{
    public partial class VatRate
    {
        public int VatRateId { get; set; }
        public double VatRateMultiplier { get; set; }
    }
}
