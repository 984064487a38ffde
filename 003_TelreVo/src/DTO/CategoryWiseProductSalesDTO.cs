/*
 * Holds one row of sales figures keyed by optional category and product IDs, with a VAT rate,
 * turnover, VAT and product counts. The three money properties keep the raw value but return it
 * rounded to two places, midpoints away from zero, while the counts and the float VAT rate are
 * returned exactly as set.
 */
using System;


namespace TelreVo.DTO
{
    public class CategoryWiseProductSalesDTO 
    {


        public int cashSettlementId { get; set; }
        public int? categoryId { get; set; }
        public string categoryName { get; set; }
        public int? productId { get; set; }
        public string productName { get; set; }
        public float vatRatePercent { get; set; }

        private decimal? _turnoverExclVat;
        public decimal? turnoverExclVat
        {
            get
            {
                // Null reads as 0, so this getter never returns null despite the nullable type;
                // 12.345 reads as 12.35 and -12.345 as -12.35.
                return decimal.Round(_turnoverExclVat ?? 0M, 2, MidpointRounding.AwayFromZero);
            }
            set
            {
                _turnoverExclVat = value;
            }
  
        }
        private decimal? _vat;
        public decimal? vat
        {
            get
            {
                return decimal.Round(_vat ?? 0M, 2, MidpointRounding.AwayFromZero);
            }
            set
            {
                _vat = value;
            }

        }



        
        public int? totalProducts { get; set; }



        private decimal? _sumTurnoverExclVat;
        public decimal? sumTurnoverExclVat
        {
            get
            {
                return decimal.Round(_sumTurnoverExclVat ?? 0M, 2, MidpointRounding.AwayFromZero);
            }
            set
            {
                _sumTurnoverExclVat = value;
            }

        }
        public int? sumTotalProducts { get; set; }
    }
}
