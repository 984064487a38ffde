/*
 * Holds one customer's identity, contact details and group as the shop keeps them.
 */
using System;

namespace RentaRa.Model.VM
{
    /// <summary>
    /// A customer of the shop.
    /// </summary>
    public class CustomersVM
    {
        public int CustomerId { get; set; }
        /// <summary>
        /// Nullable, unlike CustomerId, so a customer can be held here with no server id at all.
        /// </summary>
        public int? ServerCustomerId { get; set; }
        public Guid CustomerUuid { get; set; }
        public string CustomerName { get; set; }
        public string Address { get; set; }
        public string ZipCode { get; set; }
        public string Location { get; set; }
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
        public string Comments { get; set; }
        public int? CustomerGroupId { get; set; }
        public bool IsSmartWaves { get; set; }
    }
}
