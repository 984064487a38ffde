/*
 * Holds one campaign's effect on a purchase as a loyalty reply lists it: the discount, bonus
 * points earned or spent, and punch-card stamps earned.
 */
namespace RentaRa.SmartWaves
{
    public class AppliedLoyaltyPaymentCalculation
    {
        public string CampaignId { get; set; }
        public string CampaignName { get; set; }
        public decimal Discount { get; set; }
        public decimal BonusPointsEarned { get; set; }
        public decimal BonusPointsCost { get; set; }
        public decimal PunchCardStampsEarned { get; set; }
        public string PendingInvoiceItemId { get; set; }
    }
}
