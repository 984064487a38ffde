/*
 * Carries a board customer's name as the JSON field "name".
 */
using Newtonsoft.Json;

namespace TelreVo.DTO
{
    public class BoardCustomerDTO
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        public BoardCustomerDTO() { }
    }
}
