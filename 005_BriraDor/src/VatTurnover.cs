/*
 * Holds turnover and VAT per VAT rate for one cash settlement, keeping the rate's title and
 * percent as its own fields.
 */
namespace BriraDor
{
    using System;
    
    public partial class VatTurnover
    {
        public int VatTurnoverId { get; set; }
        public int CashSettlementId { get; set; }
        public string VatRateTitle { get; set; }
        public double VatRatePercent { get; set; }
        public Nullable<decimal> Turnover { get; set; }
        public Nullable<decimal> Vat { get; set; }
    }
}
