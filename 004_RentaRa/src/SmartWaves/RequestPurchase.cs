/*
 * Body sent as JSON to both the calculation and the registration calls: a transaction id, the
 * campaign ids to apply and the basket products. Both lists start empty.
 */
using System.Collections.Generic;

namespace RentaRa.SmartWaves
{
    public class RequestPurchase
    {
        public string ExternalTransactionId { get; set; }
        public List<string> ApplyLoyaltyCampaignIds { get; set; }
        public List<SWProduct> Products { get; set; }
        public RequestPurchase()
        {
            ApplyLoyaltyCampaignIds = new List<string>();
            Products = new List<SWProduct>();
        }
    }
}
