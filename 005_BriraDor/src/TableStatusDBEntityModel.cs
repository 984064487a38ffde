/*
 * Plain data class that pairs a table id with a POS number and an optional last-status-change
 * time.
 */
#pragma warning disable 1591

namespace BriraDor
{
    using System;
    
    public partial class TableStatus
    {
        public int TableStatusId { get; set; }
        public int TableId { get; set; }
        public string PosNumber { get; set; }
        public Nullable<System.DateTime> StatusUpdatedDateTime { get;set; }
    }

#pragma warning restore 1591
}
