/*
 * Carries the same three terminal fields with lower-case names, used as AdyenInfoResponse's data
 * payload.
 */
namespace RentaRa.Model.AdyenTerminal
{
    class AdyenInfoBO
    {
        public string keyIdentifier { get; set; }
        public string password { get; set; }
        public string terminalId { get; set; }
    }
}
