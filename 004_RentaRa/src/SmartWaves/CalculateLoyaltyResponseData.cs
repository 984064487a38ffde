/*
 * Payload of the loyalty calculation reply: the products, the campaigns applied and earned, and
 * the totals for discount and bonus points.
 */
using System.Collections.Generic;

namespace RentaRa.SmartWaves
{
    public class CalculateLoyaltyResponseData
    {
        public string ExternalTransactionId { get; set; }
        public List<string> ApplyLoyaltyCampaignIds { get; set; }
        public List<AppliedLoyaltyPaymentCalculation> GlobalAppliedLoyaltyPaymentCalculations { get; set; }
        public List<SWProduct> Products { get; set; }
        public bool SendThankYouMessage { get; set; }
        public List<EarnedLoyaltyCampaigns> EarnedLoyaltyThisPurchase { get; set; }
        public decimal TotalAppliedLoyaltyDiscount { get; set; }
        public decimal TotalBonusPointsEarned { get; set; }
        /// <summary>
        /// Only Products starts as an empty list. The other lists stay null unless the JSON fills
        /// them, so readers must check them for null.
        /// </summary>
        public CalculateLoyaltyResponseData()
        {
            Products = new List<SWProduct>();
        }
    }
}
