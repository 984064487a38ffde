/*
 * Carries one product line as settable data with no logic: identity, group, quantity,
 * VAT-inclusive unit price, discount, VAT, currency and applied loyalty calculations.
 */
namespace RentaRa.SmartWaves
{
    using System.Collections.Generic;

    public class SWProduct
    {
        public string ProductId { get; set; }
        public string ProductName { get; set; }
        public string ProductGroupId { get; set; }
        public string ProductGroupName { get; set; }
        public decimal Quantity { get; set; }
        public decimal UnitPriceInclVat { get; set; }
        public decimal Discount { get; set; }
        /// <summary>
        /// Unlike the decimal amounts, VAT is a double, so arithmetic mixing them needs an explicit
        /// cast.
        /// </summary>
        public double Vat { get; set; }
        public string CurrencyCode { get; set; }
        public List<AppliedLoyaltyPaymentCalculation> AppliedLoyaltyPaymentCalculations { get; set; }
    }
}
