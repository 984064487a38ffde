/*
 * Lists the rooms returned under "data", each with an id, a name and a sort order.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using TelreVo.DTO;

namespace TelreVo.DTO.BoardManagement
{
    public class RoomDTO
    {
        [JsonProperty("roomId")]
        public int RoomId { get; set; }

        [JsonProperty("roomName")]
        public string RoomName { get; set; }

        /// <summary>
        /// Only carried here; nothing in this class sorts Rooms by it.
        /// </summary>
        [JsonProperty("sortOrder")]
        public int SortOrder { get; set; }

        public RoomDTO() { }
    }

    public class GetRoomsResponse : ApiResponse
    {
        [JsonProperty("data")]
        public IList<RoomDTO> Rooms { get; set; }

        public GetRoomsResponse() { }
    }
}
