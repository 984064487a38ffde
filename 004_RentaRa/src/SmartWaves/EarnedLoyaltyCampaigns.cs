/*
 * One campaign and the quantity of it earned on a purchase.
 */
namespace RentaRa.SmartWaves
{
    public class EarnedLoyaltyCampaigns
    {
        public string CampaignId { get; set; }
        public string CampaignName { get; set; }
        public decimal Quantity { get; set; }
    }
}
