/*
 * Data class for one cash amount with its description, creating user and time; CashSettlementId
 * may be null, so a row need not belong to a settlement.
 */
namespace BriraDor
{
    using System;
    
    public partial class CashTransactions
    {
        public int CashTransactionId { get; set; }
        public Nullable<int> CashSettlementId { get; set; }
        public decimal Amount { get; set; }
        public string Description { get; set; }
        public System.DateTime CreatedDateTime { get; set; }
        public int UserId { get; set; }
    
        public virtual Users Users { get; set; }
    }
}
