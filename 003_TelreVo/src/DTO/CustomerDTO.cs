/*
 * Shapes a customer, its vouchers and the answer of a voucher lookup. A customer read for an order
 * in OrderDAO gets only its id, uuid and contact fields, so the group, dates and flags stay at
 * their defaults there.
 */
using System;
using System.Collections.Generic;

namespace TelreVo.DTO
{
    public class CustomerDTO
    {
        public int customerId { get; set; }
        public Guid customerUuid { get; set; }
        public string name { get; set; }
        public string address { get; set; }
        public string zip { get; set; }
        public string location { get; set; }
        public string phoneNumber { get; set; }
        public string email { get; set; }
        public string comment { get; set; }
        public int? customerGroupId { get; set; }
        public DateTime? expiryDate { get; set; }
        public bool isActive { get; set; }
        public bool isDeleted { get; set; }
        public DateTime? createdAt { get; set; }
        public int? createdBy { get; set; }
        public DateTime? updatedAt { get; set; }
        public int? updatedBy { get; set; }
        /// <summary>
        /// Neither CustomerDAO nor OrderDAO fills it, so the customers they return have it null.
        /// </summary>
        public IList<CustomerVoucherDTO> customer_vouchers { get; set; }
    }

    public class CustomerVoucherDTO
    {
        public string voucherCode { get; set; }
    }

    public class CustomerVoucherInfoClass : ApiResponse
    {
        /// <summary>
        /// Returned beside the customer and the common answer fields.
        /// </summary>
        public decimal voucherValue { get; set; }
        public CustomerDTO customer_info { get; set; }
    }
}
