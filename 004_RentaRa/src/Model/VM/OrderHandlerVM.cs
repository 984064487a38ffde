using System;

namespace RentaRa.Model.VM
{
    /// <summary>
    /// An order of the back office's order handling, as the list of orders to handle shows it.
    /// </summary>
    public class OrderHandlerVM
    {
        public string OrderNumber { get; set; }
        public DateTime OrderDate { get; set; }
        public string CustomerName { get; set; }
        public string Amount { get; set; }
    }
}
