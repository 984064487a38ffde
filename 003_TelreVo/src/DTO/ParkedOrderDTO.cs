/*
 * Carries one parked product line as plain settable properties with no behaviour of its own: where
 * it is parked (table, POS, line number, row and cart Guids), the customer, the product with its
 * quantities and its prices both including and excluding VAT, discounts and price rule, combo and
 * connected-product links, status flags and audit fields.
 */
using System;

namespace TelreVo.DTO
{
    /// <summary>
    /// One product line parked on a board (table) in the back office.
    /// </summary>
    public class ParkedOrderDTO
    {
        public Guid parkedOrderUuid { get; set; }
        public int tableId { get; set; }
        public int posId { get; set; }
        public CustomerDTO customer_info { get; set; }
        public int lineNumber { get; set; }
        public Guid rowNumberUuid { get; set; }
        /// <summary>
        /// Nullable, so a line can carry no parent row at all; the other Guids default to
        /// Guid.Empty when unset.
        /// </summary>
        public Guid? parentRowNumberUuid { get; set; }
        public Guid cartIndexUuid { get; set; }
        public int productId { get; set; }
        public string productName { get; set; }
        public decimal quantity { get; set; }
        public decimal comboChildQuantity { get; set; }
        public decimal productPriceIncludingVat { get; set; }
        public decimal productPriceExcludingVat { get; set; }
        public decimal totalProductPriceIncludingVat { get; set; }
        public decimal totalProductPriceExcludingVat { get; set; }
        /// <summary>
        /// These alternative prices are nullable in pairs, including and excluding VAT, so "no such
        /// price" is null, whereas the non-nullable prices above read 0 when unset.
        /// </summary>
        public decimal? normalPriceIncludingVat { get; set; }
        public decimal? normalPriceExcludingVat { get; set; }
        public decimal? takeawayPriceIncludingVat { get; set; }
        public decimal? takeawayPriceExcludingVat { get; set; }
        public decimal? specialProductPriceInclVat { get; set; }
        public decimal? specialProductPriceExclVat { get; set; }
        public decimal? oldProductPriceInclVat { get; set; }
        public decimal? oldProductPriceExclVat { get; set; }
        public decimal purchasePrice { get; set; }
        /// <summary>
        /// A double, unlike the decimal amounts, so arithmetic mixing it with them needs an
        /// explicit conversion in C#.
        /// </summary>
        public double vatrateMultiplier { get; set; }
        public decimal vatratePercent { get; set; }
        public decimal totalVatAmount { get; set; }
        /// <summary>
        /// A float percentage, held apart from the decimal discount amounts that follow.
        /// </summary>
        public float discountPercentage { get; set; }
        public decimal productDiscount { get; set; }
        public decimal totalProductDiscount { get; set; }
        public decimal subTotal { get; set; }
        public string comment { get; set; }
        public string weightUnit { get; set; }
        public bool isCombo { get; set; }
        /// <summary>
        /// Nullable, like priceRuleId and customerGroupId, so "not set" is null where a plain int
        /// would read 0.
        /// </summary>
        public int? comboParentProductId { get; set; }
        public int? priceRuleId { get; set; }
        public string priceRuleName { get; set; }
        public int? customerGroupId { get; set; }
        public bool isCampaign { get; set; }
        public bool isConnectedProduct { get; set; }
        public bool hasConnectedProduct { get; set; }
        public Guid? connectedProductParentCartIndexGuid { get; set; }
        public bool isEditable { get; set; }
        public bool isForce { get; set; }
        public bool isPerUnit { get; set; }
        public bool isProductCondiment { get; set; }
        public bool isTakeaway { get; set; }
        public bool isPriceChanged { get; set; }
        public bool isBonged { get; set; }
        public bool isPaymentDone { get; set; }
        public bool isLocked { get; set; }
        public bool isActive { get; set; }
        public bool isDeleted { get; set; }
        /// <summary>
        /// Unset DateTime fields hold DateTime.MinValue.
        /// </summary>
        public DateTime createdAt { get; set; }
        public int createdBy { get; set; }
        public DateTime updatedAt { get; set; }
        public int updatedBy { get; set; }
    }
}
