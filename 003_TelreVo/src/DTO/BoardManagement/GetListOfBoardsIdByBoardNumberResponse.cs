/*
 * Deserializes the "data" array of an API response into a list of integer ids.
 */
using TelreVo.DTO;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TelreVo.DTO.BoardManagement
{
    public class GetListOfBoardsIdByBoardNumberResponse : ApiResponse
    {
        [JsonProperty("data")]
        public List<int> BoardsId { get; set; }

        public GetListOfBoardsIdByBoardNumberResponse() { }
    }
}
