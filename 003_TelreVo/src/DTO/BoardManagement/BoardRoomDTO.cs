/*
 * Carries a room's numeric id and name as they appear in JSON, mapped by Newtonsoft property
 * names.
 */
using Newtonsoft.Json;
using TelreVo.DTO;

namespace TelreVo.DTO.BoardManagement
{
    public class BoardRoomDTO
    {
        [JsonProperty("roomId")]
        public int RoomId { get; set; }

        [JsonProperty("roomName")]
        public string RoomName { get; set; }

        public BoardRoomDTO() { }
    }
}
