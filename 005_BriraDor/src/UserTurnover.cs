/*
 * Holds a user's turnover and VAT for one cash settlement, linked by settlement and user ids; both
 * amounts may be null.
 */
namespace BriraDor
{
    using System;
    
    public partial class UserTurnover
    {
        public int UserTurnoverId { get; set; }
        public int CashSettlementId { get; set; }
        public int UserId { get; set; }
        public string Name { get; set; }
        public Nullable<decimal> Turnover { get; set; }
        public Nullable<decimal> Vat { get; set; }
    }
}
