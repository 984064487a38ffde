/*
 * Describes one table as returned in the "data" field: its id, number, parked orders, lock state
 * and room, deserialized by Newtonsoft into BoardInfoDTO inside GetBoardInfoResponse.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TelreVo.DTO.BoardManagement
{
    public class BoardInfoDTO
    {
        [JsonProperty("tableId")]               public int TableId { get; set; }
        [JsonProperty("tableNumber")]           public int TableNumber { get; set; }
        /// <summary>
        /// The JSON key is parkedOrders, while the C# name is ProductsOnBoard.
        /// </summary>
        [JsonProperty("parkedOrders")]          public IList<ParkedOrderDTO> ProductsOnBoard { get; set; }
        [JsonProperty("locked")]                public LockBoardDTO LockData { get; set; }

        [JsonProperty("room")]                  public BoardRoomDTO Room { get; set; }

        public BoardInfoDTO() { }
    }

    public class GetBoardInfoResponse : ApiResponse       
    {
        [JsonProperty("data")]
        public BoardInfoDTO Order { get; set; }

        public GetBoardInfoResponse() { }
    }
}
