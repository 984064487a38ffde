/*
 * Payload of the purchase registration reply. It has the same shape as the calculation payload,
 * except that GlobalAppliedLoyaltyPaymentCalculations is an untyped object.
 */
using System.Collections.Generic;

namespace RentaRa.SmartWaves
{
    public class RegisterPurchaseResponseData
    {
        public string ExternalTransactionId { get; set; }
        public List<string> ApplyLoyaltyCampaignIds { get; set; }
        public object GlobalAppliedLoyaltyPaymentCalculations { get; set; }
        public List<SWProduct> Products { get; set; }
        public bool SendThankYouMessage { get; set; }
        public List<EarnedLoyaltyCampaigns> EarnedLoyaltyThisPurchase { get; set; }
        public decimal TotalAppliedLoyaltyDiscount { get; set; }
        public decimal TotalBonusPointsEarned { get; set; }
        /// <summary>
        /// The three lists start empty rather than null.
        /// </summary>
        public RegisterPurchaseResponseData()
        {
            ApplyLoyaltyCampaignIds = new List<string>();
            Products = new List<SWProduct>();
            EarnedLoyaltyThisPurchase = new List<EarnedLoyaltyCampaigns>();
        }
    }
}
