namespace BriraDor
{
    using System;

    public partial class PriceRules
    {
        public int PriceRuleId { get; set; }
        public string Name { get; set; }
        public DateTime StartAt { get; set; }
        public DateTime EndAt { get; set; }
        public int Priority { get; set; }
        public decimal PurchaseQuantity { get; set; }
        public decimal DiscountQuantity { get; set; }
        public decimal DiscountPercent { get; set; }
        public bool IsTimeTable { get; set; }
        public bool MixProductInPriceRule { get; set; }
        public bool IsActive { get; set; }
        public bool IsDeleted { get; set; }
    }

    /// <summary>
    /// A product a price rule applies to.
    /// </summary>
    public class PriceRuleDetails
    {
        public int Id { get; set; }
        public int PriceRuleId { get; set; }
        public int ProductId { get; set; }
    }

    /// <summary>
    /// A day and hours in which a price rule with a time table runs.
    /// </summary>
    public class PriceRuleTimeTableDetails
    {
        public int Id { get; set; }
        public int PriceRuleId { get; set; }
        public byte Day { get; set; }
        public TimeSpan FromTime { get; set; }
        public TimeSpan ToTime { get; set; }
    }
}
