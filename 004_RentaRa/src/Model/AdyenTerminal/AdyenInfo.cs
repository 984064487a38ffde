/*
 * Holds a terminal's key identifier, terminal ID and password as plain properties.
 */
namespace RentaRa.Model.AdyenTerminal
{
    public class AdyenInfo
    {
        public string KeyIdentifier { get; set; }
        public string TerminalId { get; set; }
        public string Password { get; set; }
    }
}
