/*
 * Sends a list of parked orders under parkedOrderData and receives a table, shaped as
 * BoardInfoDTO, under "data".
 */
using Newtonsoft.Json;
using TelreVo.DTO;
using System.Collections.Generic;

namespace TelreVo.DTO.BoardManagement
{
    public class PostSendProductsRequestBody
    {
        [JsonProperty("parkedOrderData")]
        public IList<ParkedOrderDTO> ParkedOrdersToSend { get; set; }

        public PostSendProductsRequestBody() { }
    }

    public class PostSendProductsResponse : ApiResponse
    {
        [JsonProperty("data")]
        public BoardInfoDTO Body { get; set; }

        public PostSendProductsResponse() { }
    }
}
