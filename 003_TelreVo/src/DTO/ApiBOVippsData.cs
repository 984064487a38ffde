/*
 * Maps a JSON object whose merchant-serial-number key fills MerchantSerialNumber.
 */
using Newtonsoft.Json;

namespace TelreVo.DTO
{
    public class ApiBOVippsData
    {
        [JsonProperty("merchant-serial-number")]
        public string MerchantSerialNumber { get; set; }
    }
}
