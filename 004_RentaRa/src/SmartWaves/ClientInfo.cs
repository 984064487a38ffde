/*
 * Member details plus the member's campaigns. A new instance starts with an empty member and an
 * empty campaign list rather than nulls.
 */
using System.Collections.Generic;

namespace RentaRa.SmartWaves
{
    public class ClientInfo
    {
        public PersonalInfo Member { get; set; }
        public List<CampaignsInfo> Campaigns { get; set; }
        public ClientInfo()
        {
            Member = new PersonalInfo();
            Campaigns = new List<CampaignsInfo>();
        }
    }
}
