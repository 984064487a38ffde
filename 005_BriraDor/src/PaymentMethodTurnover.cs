/*
 * Turnover of one payment type within a cash settlement, linked by plain ids, with a nullable
 * amount and transaction count.
 */
namespace BriraDor
{
    using System;
    
    public partial class PaymentMethodTurnover
    {
        public int PaymentMethodTurnoverId { get; set; }
        public int CashSettlementId { get; set; }
        public int PaymentTypeId { get; set; }
        public string PaymentType { get; set; }
        public Nullable<decimal> Amount { get; set; }
        public Nullable<int> NumberOfTransactions { get; set; }
    }
}
