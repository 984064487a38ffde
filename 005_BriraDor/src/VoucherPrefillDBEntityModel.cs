/*
 * Records a prefilled voucher value tied to one order and one customer, with its creation time and
 * creator id.
 */
#pragma warning disable 1591

namespace BriraDor
{
    using System;
    
    public partial class VoucherPrefill
    {
        public int VoucherPrefillId { get; set; }
        public int OrderId { get; set; }
        public int CustomerId { get; set; }
        public string VoucherCode { get; set; }
        public decimal PrefillValue { get; set; }
        public System.DateTime CreatedDateTime { get; set; }
        public int CreatedBy { get; set; }
    
        /// <summary>
        /// These are virtual so a derived type can override the references to the related customer
        /// and order.
        /// </summary>
        public virtual Customers Customers { get; set; }
        public virtual Orders Orders { get; set; }
    }

#pragma warning restore 1591
}
