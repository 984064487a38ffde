/*
 * Describes the layout of a room for drawing: VisualDataDTO under "data" groups the room's size
 * and backgrounds, its tables and its interior items. Tables, backgrounds and interiors all
 * inherit optional position and size from VisualBaseDTO, while RoomVisualsDTO has its own
 * non-nullable width and height. Newtonsoft serializes inherited properties alongside each
 * subclass's own, so a table's JSON object holds positionX, positionY, width and height next to
 * its table fields.
 */
using Newtonsoft.Json;
using TelreVo.DTO;
using System;
using System.Collections.Generic;

namespace TelreVo.DTO.BoardManagement
{
    #region Visual Data

    public class RoomVisualsDTO
    {
        [JsonProperty("width")] public int Width { get; set; }
        [JsonProperty("height")] public int Height { get; set; }
        /// <summary>
        /// Each background is a positioned rectangle with a color string.
        /// </summary>
        [JsonProperty("backgrounds")] public List<RoomBackgroundVisualDTO> BackgroundVisuals { get; set; }

        public RoomVisualsDTO()
        {
            
        }
    }

    public class RoomBackgroundVisualDTO : VisualBaseDTO 
    {
        [JsonProperty("color")] public string Color { get; set; }

        public RoomBackgroundVisualDTO()
        {
            
        }
    }

    public class BoardVisualsDTO : VisualBaseDTO
    {
        [JsonProperty("tableId")]       public int TableId { get; set; }
        [JsonProperty("customer")]      public BoardCustomerDTO Customer { get; set; }
        [JsonProperty("tableNumber")]   public int TableNumber { get; set; }
        [JsonProperty("lastModified")]  public DateTime? LastModified { get; set; }
        /// <summary>
        /// A missing or null numberOfGuests stays null, so it can be told apart from 0.
        /// </summary>
        [JsonProperty("numberOfGuests")] public int? NumberOfGuests { get; set; }
        [JsonProperty("color")]         public string Color { get; set; }
        [JsonProperty("isCircle")]      public bool IsCircle { get; set; }
        [JsonProperty("isAnyProducts")]      public bool IsAnyProducts { get; set; }
        [JsonProperty("tableQrCodeImageNameForVipps")] public string TableQrCodeImageNameForVipps { get; set; }
        [JsonProperty("tableQrCodeImageLinkForVipps")] public string TableQrCodeImageLinkForVipps { get; set; }
        /// <summary>
        /// The price including VAT arrives as a string, not a number, and the C# name differs from
        /// the JSON key.
        /// </summary>
        [JsonProperty("totalProductPriceInclVat")] public string BoardTotalPrice { get; set; }

        public BoardVisualsDTO() { }
    }

    public class InteriorVisualsDTO : VisualBaseDTO
    {
        [JsonProperty("pictureName")]        public string PictureName { get; set; }

        public InteriorVisualsDTO() { }
    }

    public class VisualBaseDTO
    {
        /// <summary>
        /// All four are nullable, so an item without a position or size deserializes with nulls
        /// instead of 0.
        /// </summary>
        [JsonProperty("positionX")]     public int? PositionX { get; set; }
        [JsonProperty("positionY")]     public int? PositionY { get; set; }
        [JsonProperty("width")]         public int? Width { get; set; }
        [JsonProperty("height")]        public int? Height { get; set; }

        public VisualBaseDTO() { }        
    }

    public class VisualDataDTO
    {
        [JsonProperty("room")] public RoomVisualsDTO RoomVisuals { get; set; }
        [JsonProperty("tables")] public List<BoardVisualsDTO> BoardVisuals { get; set; }
        [JsonProperty("interiors")] public List<InteriorVisualsDTO> InteriorVisuals { get; set; }

        public VisualDataDTO()
        { }
    }

    public class GetRoomVisualsResponse : ApiResponse
    {
        [JsonProperty("data")]
        public VisualDataDTO VisualData { get; set; }

        public GetRoomVisualsResponse() { }
    }

    #endregion
}
