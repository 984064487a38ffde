/*
 * Holds one Z report counter of a cash settlement: a code with a nullable count and value.
 */
namespace BriraDor
{
    using System;
    
    public partial class ZReportCounters
    {
        public int ZReportCounterId { get; set; }
        public int CashSettlementId { get; set; }
        public string CounterCode { get; set; }
        public Nullable<int> Counter { get; set; }
        public Nullable<decimal> Value { get; set; }
    }
}
