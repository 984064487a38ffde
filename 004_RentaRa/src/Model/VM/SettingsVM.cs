/*
 * Holds the name, serial number and IP address of up to ten payment terminals as forty-less,
 * thirty flat string properties. Each terminal uses the same three-property pattern with its
 * number, 1 to 10, as a suffix. There is no collection, so code that walks the terminals has to
 * name each property or reach them by reflection; an unused slot is simply left null.
 */
namespace RentaRa.Model.VM
{
    /// <summary>
    /// The POS settings of the (up to ten) payment terminals of the multipayment module.
    /// </summary>
    public class SettingsVM
    {
        /// <summary>
        /// Terminal 1 of 10; each later group repeats these three properties with the next number
        /// as suffix.
        /// </summary>
        public string MultipaymentTerminalName1 { get; set; }
        public string MultipaymentTerminalSerialNumber1 { get; set; }
        /// <summary>
        /// The IP is kept as plain text and is not parsed or validated here.
        /// </summary>
        public string MultipaymentTerminalIp1 { get; set; }
        public string MultipaymentTerminalName2 { get; set; }
        public string MultipaymentTerminalSerialNumber2 { get; set; }
        public string MultipaymentTerminalIp2 { get; set; }
        public string MultipaymentTerminalName3 { get; set; }
        public string MultipaymentTerminalSerialNumber3 { get; set; }
        public string MultipaymentTerminalIp3 { get; set; }
        public string MultipaymentTerminalName4 { get; set; }
        public string MultipaymentTerminalSerialNumber4 { get; set; }
        public string MultipaymentTerminalIp4 { get; set; }
        public string MultipaymentTerminalName5 { get; set; }
        public string MultipaymentTerminalSerialNumber5 { get; set; }
        public string MultipaymentTerminalIp5 { get; set; }
        public string MultipaymentTerminalName6 { get; set; }
        public string MultipaymentTerminalSerialNumber6 { get; set; }
        public string MultipaymentTerminalIp6 { get; set; }
        public string MultipaymentTerminalName7 { get; set; }
        public string MultipaymentTerminalSerialNumber7 { get; set; }
        public string MultipaymentTerminalIp7 { get; set; }
        public string MultipaymentTerminalName8 { get; set; }
        public string MultipaymentTerminalSerialNumber8 { get; set; }
        public string MultipaymentTerminalIp8 { get; set; }
        public string MultipaymentTerminalName9 { get; set; }
        public string MultipaymentTerminalSerialNumber9 { get; set; }
        public string MultipaymentTerminalIp9 { get; set; }
        public string MultipaymentTerminalName10 { get; set; }
        public string MultipaymentTerminalSerialNumber10 { get; set; }
        /// <summary>
        /// The last slot; a terminal beyond the tenth has no property to go in.
        /// </summary>
        public string MultipaymentTerminalIp10 { get; set; }
    }
}
