using System;

namespace RentaRa.Model.VM
{
    /// <summary>
    /// An order on hold as the hold orders screen lists it.
    /// </summary>
    public class HoldOrderVM
    {
        public Guid HoldOrderUuid { get; set; }
        public string OrderReference { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public string CustomerName { get; set; }
        public decimal Total { get; set; }
    }
}
