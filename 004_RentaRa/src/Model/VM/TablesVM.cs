using System;
using RentaRa.BoardManagement.Enums;

namespace RentaRa.Model.VM
{
    /// <summary>
    /// The table (board) of a room that a basket belongs to.
    /// </summary>
    public class TablesVM
    {
        public int TableId { get; set; }
        public int? TableNumber { get; set; }
        public int RoomId { get; set; }
        public string RoomName { get; set; }
        public Guid ParkedOrderUuid { get; set; }
        public BoardOptions? BoardOption { get; set; }
        public string VippsQrCodeImageLink { get; set; }
        public string VippsQrCodeImageName { get; set; }
    }
}
