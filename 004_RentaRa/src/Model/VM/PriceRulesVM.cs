/*
 * Describes a price rule with a validity window, priority, active and deleted flags, purchase and
 * discount quantities and a discount percent, plus product links and per-day time windows. Each
 * child entry points back through PriceRuleId. The decimals return their stored value rounded to
 * two decimals, midpoint away from zero.
 */
using System;
using System.Collections.Generic;

namespace RentaRa.Model.VM
{
    public class PriceRulesVM
    {
		public int PriceRuleId { get; set; }
		public string Name { get; set; }
		public string Comments { get; set; }
		public DateTime StartAt { get; set; }
		public DateTime EndAt { get; set; }
		public int Priority { get; set; }
		public bool IsActive { get; set; }
		public bool IsDeleted { get; set; }



		decimal _purchaseQuantity;
		public decimal PurchaseQuantity
		{
			get {
				return decimal.Round(_purchaseQuantity, 2, MidpointRounding.AwayFromZero);
			}
			set { _purchaseQuantity = value; }
		}
		decimal _discountQuantity;
		public decimal DiscountQuantity
		{
			get {
				return decimal.Round(_discountQuantity, 2, MidpointRounding.AwayFromZero);
			}
			set { _discountQuantity = value; }
		}
		decimal _discountPercent;
		public decimal DiscountPercent
		{
			get {
				return decimal.Round(_discountPercent, 2, MidpointRounding.AwayFromZero);
			}
			set { _discountPercent = value; }
		}
		public bool IsTimeTable  { get; set; }

		/// <summary>
		/// Neither list is created here, so each stays null until a caller assigns it.
		/// </summary>
		public List<PriceRuleDetailsVM> ListPriceRuleDetails { get; set; }
		public List<PriceRuleTimeTableDetailsVM> ListPriceRuleTimeTableDetails { get; set; }
	}
	public class PriceRuleDetailsVM
	{
		public int Id { get; set; }
		public int PriceRuleId { get; set; }
		public int ProductId { get; set; }
	}
	public class PriceRuleTimeTableDetailsVM
	{
		public int Id { get; set; }
		public int PriceRuleId { get; set; }
		/// <summary>
		/// Day is a plain int with no range limit here; FromTime and ToTime are spans, and nothing
		/// in this class requires FromTime to be earlier than ToTime.
		/// </summary>
		public int Day { get; set; }
		public TimeSpan FromTime { get; set; }
		public TimeSpan ToTime { get; set; }
	}
}
