/*
 * Carries voucher data: a customer's voucher with its remaining amount, and a prefill record whose
 * value reads rounded to two decimals, e.g. 10.005 reads 10.01.
 */
using System;

namespace RentaRa.Model.VM
{
    public class CustomerVoucherVM
    {
		public string VoucherCode { get; set; }
		public decimal RestAmount { get; set; }
		public string CustomerName { get; set; }
		public int CustomerId { get; set; }
	}
	public class PrefillVoucherVM
	{
		public string VoucherCode { get; set; }
		decimal _prefillValue;
		public decimal PrefillValue {
			get {
				return decimal.Round(_prefillValue, 2, MidpointRounding.AwayFromZero);

			}
			set { _prefillValue = value; }
		}
		public DateTime CreatedDateTime { get; set; }
		public int CreatedBy { get; set; }
	}
}
