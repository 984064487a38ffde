/*
 * Adds to ApiResponse a JSON data field that holds the merchant serial number.
 */
using Newtonsoft.Json;

namespace TelreVo.DTO
{
    public class ApiBOVippsSettingsResponse : ApiResponse
    {
        [JsonProperty("data")] public ApiBOVippsData Data { get; set; }
    }
}
