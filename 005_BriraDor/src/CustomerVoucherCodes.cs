/*
 * Links a voucher code to a customer by id, with active and deleted flags and an optional creation
 * time and creator.
 */
namespace BriraDor
{
    using System;
    
    public class CustomerVoucherCodes
    {
        public int CustomerVoucherCodeId { get; set; }
        public int CustomerId { get; set; }
        public string VoucherCode { get; set; }
        public bool IsActive { get; set; }
        public bool IsDeleted { get; set; }
        public Nullable<System.DateTime> CreatedDateTime { get; set; }
        public Nullable<int> CreatedBy { get; set; }
    
        public virtual Customers Customers { get; set; }
    }
}
