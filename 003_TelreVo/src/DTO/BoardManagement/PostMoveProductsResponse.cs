/*
 * Pairs the source and target parked order lists sent in a move request, serialized under
 * parkedOrderDataSource and parkedOrderDataTarget; the response adds nothing beyond ApiResponse.
 */
using Newtonsoft.Json;
using TelreVo.DTO;
using System.Collections.Generic;

namespace TelreVo.DTO.BoardManagement
{
    public class PostMoveProductsRequestBody
    {
        [JsonProperty("parkedOrderDataSource")] public IList<ParkedOrderDTO> SourceParkedOrders { get; set; }
        [JsonProperty("parkedOrderDataTarget")] public IList<ParkedOrderDTO> TargetParkedOrders { get; set; }

        public PostMoveProductsRequestBody() { }
    }

    public class PostMoveProductsResponse : ApiResponse
    {
        public PostMoveProductsResponse() { }
    }
}
