/*
 * Holds one row of category-wise product sales, linked to a cash settlement, category turnover,
 * category and product by id. Each decimal keeps the exact value it was set to in its backing
 * field and returns it rounded to two decimals on every read, so sums or stored raw values can
 * differ from what callers read.
 */
using System;

namespace RentaRa.Model.VM
{
    public class CategoryWiseProductSalesVM
    {
		public int CashSettlementId { get; set; }
		public int CategoryTurnoverId { get; set; }
		public int CategoryId { get; set; }
		public string CategoryName { get; set; }
		public int ProductId { get; set; }
		public string ProductName { get; set; }
		decimal _vatRatePercent;
		public decimal VatRatePercent
		{
			get { 
				// Midpoints round away from zero: a stored 19.125 reads as 19.13 and -19.125 as
				// -19.13, while 19.124 reads as 19.12.
				return decimal.Round(_vatRatePercent, 2, MidpointRounding.AwayFromZero);
			}
			set { _vatRatePercent = value; }
		}
		decimal _turnover;
		public decimal Turnover
		{
			get { 
				return decimal.Round(_turnover, 2, MidpointRounding.AwayFromZero);
			}
			set { _turnover = value; }
		}
		decimal _vat;
		public decimal Vat
		{
			get { 
				return decimal.Round(_vat, 2, MidpointRounding.AwayFromZero);
			}
			set { _vat = value; }
		}
		decimal _totalProducts;
		public decimal TotalProducts
		{
			get { return decimal.Round(_totalProducts, 2, MidpointRounding.AwayFromZero);
			}
			set { _totalProducts = value; }
		}
		decimal _sumTurnover;
		public decimal SumTurnover
		{
			get { return decimal.Round(_sumTurnover, 2, MidpointRounding.AwayFromZero); }
			set { _sumTurnover = value; }
		}
		decimal _sumTotalProducts;
		public decimal SumTotalProducts
		{
			get {
				return decimal.Round(_sumTotalProducts, 2, MidpointRounding.AwayFromZero);
			}
			set { _sumTotalProducts = value; }
		}


	}
}
