/*
 * Entity row for one customer, keyed by CustomerId through HasKey in the context because the name
 * doesn't match the CustomersId convention. It holds contact fields as strings, an optional
 * customer group id, active and deleted flags, and creation, update and expiry times, where the
 * update pair is nullable.
 */
namespace BriraDor
{
    using System;
    
    public partial class Customers
    {
        public int CustomerId { get; set; }
        public Guid CustomerUuid { get; set; }
        public string CustomerName { get; set; }
        public string Address { get; set; }
        public string ZipCode { get; set; }
        public string Location { get; set; }
        public string PhoneNumber { get; set; }
        public string Email { get; set; }
        public string Comment { get; set; }
        public Nullable<int> CustomerGroupId { get; set; }
        public bool IsSmartWaves { get; set; }
        public bool IsActive { get; set; }
        public bool IsDeleted { get; set; }
        public System.DateTime CreatedDateTime { get; set; }
        public int CreatedBy { get; set; }
        public Nullable<System.DateTime> UpdatedDateTime { get; set; }
        public Nullable<int> UpdatedBy { get; set; }
        public Nullable<System.DateTime> ExpiryDate { get; set; }
    }
}
