/*
 * Adds terminal columns to the same PosSettings row that the main part keys by PosId. A terminal
 * is the three properties sharing one suffix, such as MultipaymentTerminalName4,
 * MultipaymentTerminalSerialNumber4 and MultipaymentTerminalIp4.
 */
namespace BriraDor
{
    /// <summary>
    /// The terminals of the multipayment module (up to ten): name, serial number and address of each (PosSettings columns of DB version 1.1.7.0).
    /// </summary>
    public partial class PosSettings
    {
        /// <summary>
        /// Suffixes run 1 to 10 with no slot 0; there is no array to index, so code going over all
        /// terminals must name each property or build the name.
        /// </summary>
        public string MultipaymentTerminalName1 { get; set; }
        public string MultipaymentTerminalName2 { get; set; }
        public string MultipaymentTerminalName3 { get; set; }
        public string MultipaymentTerminalName4 { get; set; }
        public string MultipaymentTerminalName5 { get; set; }
        public string MultipaymentTerminalName6 { get; set; }
        public string MultipaymentTerminalName7 { get; set; }
        public string MultipaymentTerminalName8 { get; set; }
        public string MultipaymentTerminalName9 { get; set; }
        public string MultipaymentTerminalName10 { get; set; }
        /// <summary>
        /// Each property maps to a column of the same name, so an eleventh slot needs a new
        /// property in all three groups and a matching column.
        /// </summary>
        public string MultipaymentTerminalSerialNumber1 { get; set; }
        public string MultipaymentTerminalSerialNumber2 { get; set; }
        public string MultipaymentTerminalSerialNumber3 { get; set; }
        public string MultipaymentTerminalSerialNumber4 { get; set; }
        public string MultipaymentTerminalSerialNumber5 { get; set; }
        public string MultipaymentTerminalSerialNumber6 { get; set; }
        public string MultipaymentTerminalSerialNumber7 { get; set; }
        public string MultipaymentTerminalSerialNumber8 { get; set; }
        public string MultipaymentTerminalSerialNumber9 { get; set; }
        public string MultipaymentTerminalSerialNumber10 { get; set; }
        /// <summary>
        /// Addresses are free text; nothing here checks their format.
        /// </summary>
        public string MultipaymentTerminalIp1 { get; set; }
        public string MultipaymentTerminalIp2 { get; set; }
        public string MultipaymentTerminalIp3 { get; set; }
        public string MultipaymentTerminalIp4 { get; set; }
        public string MultipaymentTerminalIp5 { get; set; }
        public string MultipaymentTerminalIp6 { get; set; }
        public string MultipaymentTerminalIp7 { get; set; }
        public string MultipaymentTerminalIp8 { get; set; }
        public string MultipaymentTerminalIp9 { get; set; }
        public string MultipaymentTerminalIp10 { get; set; }
    }
}
