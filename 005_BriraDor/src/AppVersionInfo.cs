/*
 * Data class for one POS, holding its installed and available database version strings and the
 * optional time they were last checked.
 */
namespace BriraDor
{
    using System;
    
    public partial class AppVersionInfo
    {
        public int AppVersionInfoId { get; set; }
        public int PosId { get; set; }
        public string InstalledDBVersion { get; set; }
        public string AvailableDBVersion { get; set; }
        public Nullable<System.DateTime> LastCheckedDateTime { get; set; }
    }
}
