/*
 * Data class for one cash settlement of a POS. It holds cash counts and balances, turnover and VAT
 * for sales, returns and net, tips, cash movements, gift cards and credit notes, the user, a
 * Z-report flag and sync state. Nearly all figures are nullable, so code that reads them must
 * handle null.
 */
namespace BriraDor
{
    using System;
    
    public partial class CashSettlement
    {
        public int CashSettlementId { get; set; }
        public int CashSettlementNumber { get; set; }
        /// <summary>
        /// The date and time of signing are kept apart, the time as a TimeSpan, and both may be
        /// null.
        /// </summary>
        public Nullable<System.DateTime> SignDate { get; set; }
        public Nullable<TimeSpan> SignTime { get; set; }
        /// <summary>
        /// Unlike SignDate, this date is not nullable.
        /// </summary>
        public System.DateTime CashSettlementDate { get; set; }
        public Nullable<decimal> OpeningBalance { get; set; }
        public Nullable<decimal> CalculatedCashBalance { get; set; }
        public Nullable<decimal> CountedCash { get; set; }
        public Nullable<decimal> DifferenceInCashBalance { get; set; }
        public Nullable<decimal> NightSafeCash { get; set; }
        public Nullable<decimal> RemainingCash { get; set; }
        public Nullable<decimal> CashWithdraw { get; set; }
        public Nullable<decimal> IssuedGiftCards { get; set; }
        /// <summary>
        /// Counts sit beside their amounts as int pairs, such as IssuedGiftCards with
        /// IssuedGiftCardsTransactions.
        /// </summary>
        public Nullable<int> IssuedGiftCardsTransactions { get; set; }
        public Nullable<decimal> IssuedCreditNotes { get; set; }
        public Nullable<int> IssuedCreditNotesTransactions { get; set; }
        public Nullable<decimal> TotalRoundOff { get; set; }
        public Nullable<decimal> SumTerminal { get; set; }
        public Nullable<decimal> SumTerminalManual { get; set; }
        public Nullable<decimal> TipsCashManual { get; set; }
        public Nullable<decimal> TipsManualTerminalManual { get; set; }
        public Nullable<decimal> TipsIntegratedTerminalManual { get; set; }
        public Nullable<decimal> TipsVippsIntegrated { get; set; }
        public Nullable<decimal> SumTurnover { get; set; }
        public Nullable<decimal> SumVat { get; set; }
        public Nullable<decimal> SumReturnTurnover { get; set; }
        public Nullable<decimal> SumReturnVat { get; set; }
        public Nullable<decimal> SumNetTurnover { get; set; }
        public Nullable<decimal> SumNetVat { get; set; }
        public Nullable<decimal> GrandTotalSales { get; set; }
        public Nullable<decimal> GrandTotalReturns { get; set; }
        public Nullable<decimal> GrandTotalNet { get; set; }
        public Nullable<decimal> TotalCashWithdrawTransactionsAmount { get; set; }
        public Nullable<int> TotalCashWithdrawTransactionsCount { get; set; }
        public Nullable<decimal> TotalCashDepositTransactionsAmount { get; set; }
        public Nullable<int> TotalCashDepositTransactionsCount { get; set; }
        public Nullable<decimal> PrefillVouchersValue { get; set; }
        public Nullable<int> PrefillVouchersTransactions { get; set; }
        public string TerminalResponse { get; set; }
        public string Comments { get; set; }
        /// <summary>
        /// Linked orders are held as one string, not as a relation to order rows.
        /// </summary>
        public string LinkedOrders { get; set; }
        public bool IsZReport { get; set; }
        public bool IsReconciliationFromMultipayment { get; set; }
        public int PosId { get; set; }
        public int UserId { get; set; }
        public string UserName { get; set; }
        public System.DateTime CreatedDateTime { get; set; }
        /// <summary>
        /// This field, FailSyncAttemptCount, SyncAttemptDate and ServerCashSettlementId hold the
        /// sync state; the attempt count is a byte, so it holds at most 255.
        /// </summary>
        public bool IsSyncSuccess { get; set; }
        public Nullable<byte> FailSyncAttemptCount { get; set; }
        public Nullable<System.DateTime> SyncAttemptDate { get; set; }
        /// <summary>
        /// The server's own id for this settlement, separate from the local CashSettlementId; it
        /// may be null.
        /// </summary>
        public Nullable<int> ServerCashSettlementId { get; set; }
    }
}
