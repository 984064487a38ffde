namespace BriraDor
{
    public partial class PriceRules
    {
        public int PriceRuleId { get; set; }
        public bool MixProductInPriceRule { get; set; }
    }
}
