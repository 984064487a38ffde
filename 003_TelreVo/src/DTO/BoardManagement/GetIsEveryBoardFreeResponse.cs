/*
 * Wraps a single flag under "data" that reports whether every table is free; the JSON key says
 * table while the C# names say board.
 */
using Newtonsoft.Json;
using TelreVo.DTO;

namespace TelreVo.DTO.BoardManagement
{
    public class FreeBoardDTO
    {
        [JsonProperty("isEveryTableFree")]
        public bool IsEveryTableFree { get; set; }

        public FreeBoardDTO() { }
    }

    public class GetIsEveryBoardFreeResponse : ApiResponse
    {
        [JsonProperty("data")]
        public FreeBoardDTO BoolData { get; set; }

        public GetIsEveryBoardFreeResponse() { }
    }
}
