/*
 * Data class for one card provider's total amount and transaction count within a cash settlement.
 */
namespace BriraDor
{
    public partial class CardProviders
    {
        public int CardProviderId { get; set; }
        public int CashSettlementId { get; set; }
        public string CardProviderName { get; set; }
        public decimal Amount { get; set; }
        public int NumberOfTransactions { get; set; }
    }
}
