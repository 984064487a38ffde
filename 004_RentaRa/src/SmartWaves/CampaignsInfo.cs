/*
 * Describes one loyalty campaign in ClientInfo.Campaigns: its texts, publish window, bonus point
 * values, punch-card size, how often it has been used and may be used, and whether it can pay.
 * Nothing here checks these values against each other.
 */
using System;

namespace RentaRa.SmartWaves
{
    public class CampaignsInfo
    {
        public string Id { get; set; }
        public int Type { get; set; }
        public string Heading { get; set; }
        public string Summary { get; set; }
        public string InternalDescription { get; set; }
        public DateTime PublishFrom { get; set; }
        public DateTime PublishTo { get; set; }
        public int BonusPoints { get; set; }
        public int BonusPointsCost { get; set; }
        public decimal PunchcardTotalPunches { get; set; }
        public int NumberOfTimesUsed { get; set; }
        public int NumberOfTimesCanBeUsed { get; set; }
        public bool CanBeUsedAsPayment { get; set; }
        public string Image { get; set; }
    }
}
