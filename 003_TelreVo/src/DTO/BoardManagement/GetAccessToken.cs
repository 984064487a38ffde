/*
 * Reads a token string from the "token" field of an API response.
 */
using TelreVo.DTO;
using Newtonsoft.Json;

namespace TelreVo.DTO.BoardManagement
{
    public class GetAccessToken : ApiResponse
    {
        [JsonProperty("token")]
        public string Token { get; set; }

        public GetAccessToken() { }
    }
}
