/*
 * Models a response whose "data" is a list of entries, each wrapping one table under "table" with
 * its parked orders, id, number and room. The outer class is named
 * GetParkedOrdersPaidViaBackOfficeResponse, not after the file. BoardInfoParkedOrderDTO mirrors
 * BoardInfoDTO but has no lock data and uses a concrete List.
 */
using TelreVo.DTO;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TelreVo.DTO.BoardManagement
{
    public class BoardInfoParkedOrderDTO
    {
        [JsonProperty("parkedOrders")]                      public List<ParkedOrderDTO> ProductsOnBoard { get; set; }
        [JsonProperty("tableId")]                           public int TableId { get; set; }
        [JsonProperty("tableNumber")]                       public int TableNumber { get; set; }
        [JsonProperty("room")]                              public BoardRoomDTO Room { get; set; }

        public BoardInfoParkedOrderDTO() { }
    }

    public class PaidVippsParkedOrdersDTO
    {
        [JsonProperty("table")]
        public BoardInfoParkedOrderDTO BoardInfoParkedOrder { get; set; }

        public PaidVippsParkedOrdersDTO() { }
    }

    public class GetParkedOrdersPaidViaBackOfficeResponse : ApiResponse
    {
        [JsonProperty("data")]
        public List<PaidVippsParkedOrdersDTO> Body { get; set; }

        public GetParkedOrdersPaidViaBackOfficeResponse() { }
    }
}
