/*
 * Extends ApiResponse with a data field carrying the terminal's AdyenInfoBO details.
 */
using TelreVo.DTO;

namespace RentaRa.Model.AdyenTerminal
{
    class AdyenInfoResponse : ApiResponse
    {
        public AdyenInfoBO data { get; set; }
    }
}
