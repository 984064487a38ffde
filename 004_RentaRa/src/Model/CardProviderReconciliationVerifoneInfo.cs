/*
 * Holds one card provider's row of a terminal reconciliation, with every value kept as text.
 */
namespace RentaRa.Model
{
    public class CardProviderReconciliationVerifoneInfo
    {
        public string SessionNumber { get; set; }
        public string ProviderName { get; set; }
        public string ProviderCount { get; set; }
        public string ProviderNOK { get; set; }
    }
}
