/*
 * Records a table name with its last sync time, which may be null.
 */
namespace BriraDor
{
    using System;
    
    public partial class SyncDetails
    {
        public int SyncDetailsId { get; set; }
        public string TableName { get; set; }
        public Nullable<System.DateTime> LastSyncDate { get; set; }
    }
}
