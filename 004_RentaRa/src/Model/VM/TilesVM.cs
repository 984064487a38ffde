/*
 * Models one sales-screen tile, which can be a group, a folder or a product, and the same object
 * doubles as a basket line once the product is added. The parameterless constructor builds an
 * empty tile, while the OrderDetailsDTO constructor builds a returned line with negated quantity
 * and VAT. SetQuantity recomputes the line's totals, VAT, label and star text from a quantity and
 * unit prices. Clone makes a shallow copy, so reference members stay shared between copies.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using RentaRa.ViewModel.RestaurantSalesViewModel;
using RentaRa.ViewModel.RestaurantSalesViewModel.Helpers;
using TelreVo.DTO;

namespace RentaRa.Model.VM
{
    /// <summary>
    /// A tile of the sales screen: a group, a folder or a product, and the same product as a line in the basket.
    /// </summary>
    public class TilesVM : ILineNumbered, ICloneable
    {
        /// <summary>
        /// Leaves every member at its default; lists such as ProductCondiments stay null until set.
        /// </summary>
        public TilesVM()
        {
        }

        /// <summary>
        /// A line of an order that is returned: the same product, quantity and prices, taken back (negative quantity).
        /// </summary>
        public TilesVM(OrderDetailsDTO orderDetail)
        {
            ProductId = orderDetail.productId;
            ProductName = orderDetail.productName;
            // Negated so the returned line counts against the order; a sold quantity of 2 becomes
            // -2.
            Quantity = -orderDetail.quantity;
            ComboChildQuantity = -orderDetail.quantity;
            // Adds the per-unit discount back to get the undiscounted price: a bill price of 90
            // with a discount of 10 gives 100, and a null discount counts as 0.
            ProductPriceInclVat = orderDetail.productPriceIncludingVat + (orderDetail.productDiscount ?? 0);
            ProductPriceExclVat = orderDetail.productPriceExcludingVat;
            // The take-away and normal prices all copy the undiscounted price, so a return ignores
            // any separate take-away price.
            ProductTakeAwayPriceInclVat = ProductPriceInclVat;
            ProductTakeAwayPriceExclVat = ProductPriceExclVat;
            NormalPriceInclVat = ProductPriceInclVat;
            // The bill prices keep the discounted unit price, 90 in the example above.
            BillUnitProductPriceInclVat = orderDetail.productPriceIncludingVat;
            BillUnitProductPriceExclVat = orderDetail.productPriceExcludingVat;
            // Uses the already negated quantity, so the example gives -2 * 90 = -180.
            CartTotalProductPriceInclVat = Quantity * BillUnitProductPriceInclVat;
            CartTotalProductPriceExclVat = Quantity * BillUnitProductPriceExclVat;
            ProductPurchasePrice = orderDetail.purchasePrice;
            // All three multipliers take the same stored rate, so the bill, eat-in and take-away
            // VAT agree on the return line.
            BillProductVatRateMultiplier = orderDetail.vatrateMultiplier;
            ProductVatRateMultiplier = orderDetail.vatrateMultiplier;
            ProductTakeAwayVatRateMultiplier = orderDetail.vatrateMultiplier;
            // A null VAT percent becomes 0.
            VatRatePercent = orderDetail.vatratePercent ?? 0;
            // The order line's total VAT is negated to match the negative quantity.
            ProductVat = -orderDetail.totalVatAmount;
            ProductDiscountPercentage = orderDetail.discountPercentage ?? 0;
            UnitProductDiscount = orderDetail.productDiscount ?? 0;
            IsCombo = orderDetail.isCombo;
            ComboParentProductId = orderDetail.comboParentProductId;
            ChildProductsOnReceipt = orderDetail.childProductsOnReceipt;
            WeightUnit = orderDetail.weightUnit;
            ProductComment = orderDetail.comment;
            IsProductDefective = orderDetail.isProductDefective;
            // A missing price rule is stored as 0, not null, though PriceRuleId is nullable.
            PriceRuleId = orderDetail.priceRuleId ?? 0;
            PriceRuleName = orderDetail.priceRuleName;
            // A product id of 0 or less marks the line as a gift card.
            IsGiftCard = orderDetail.productId <= 0;
        }

        #region Tile

        public int TileId { get; set; }
        public string TileName { get; set; }
        public int TileProductsId { get; set; }
        public int GroupId { get; set; }
        public string GroupName { get; set; }
        public int? FolderId { get; set; }
        public string FolderName { get; set; }
        public int? ParentFolderId { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public string Image { get; set; }
        public string Color { get; set; }
        public bool IsDefault { get; set; }
        public bool IsActive { get; set; }
        public bool IsDeleted { get; set; }

        #endregion

        #region Product

        public int ProductId { get; set; }
        public string ProductName { get; set; }
        public string ProductNumber { get; set; }
        public int CategoryId { get; set; }
        public decimal ProductPriceInclVat { get; set; }
        public decimal ProductPriceExclVat { get; set; }
        public decimal ProductTakeAwayPriceInclVat { get; set; }
        public decimal ProductTakeAwayPriceExclVat { get; set; }
        public decimal? ProductPurchasePrice { get; set; }
        public decimal NormalPriceInclVat { get; set; }
        public int ProductVatRateId { get; set; }
        /// <summary>
        /// A double, converted to decimal where SetQuantity computes the VAT.
        /// </summary>
        public double ProductVatRateMultiplier { get; set; }
        public int ProductTakeAwayVatRateId { get; set; }
        public double ProductTakeAwayVatRateMultiplier { get; set; }
        public decimal VatRatePercent { get; set; }
        public decimal Stock { get; set; }
        public bool IsTakeAway { get; set; }
        public bool IsOpenPrice { get; set; }
        public bool IsPrintOnBong { get; set; }
        public bool IsCombo { get; set; }
        public bool IsHasExtra { get; set; }
        public bool ChildProductsOnReceipt { get; set; }
        public bool RequireWeight { get; set; }
        public bool IsWeightFromBarcode { get; set; }
        public decimal Weight { get; set; }
        public float Tara { get; set; }
        public string WeightUnit { get; set; }
        public bool IsCampaignActive { get; set; }
        public CampaignProductVM Campaign { get; set; }

        #endregion

        #region Basket line

        public int? LineNumber { get; set; }
        /// <summary>
        /// The Guid that a condiment built from this tile copies as its tileAssosiationGuid.
        /// </summary>
        public Guid CartIndexGuid { get; set; }
        public Guid RowNumberUuid { get; set; }
        public Guid ParkedOrderUuid { get; set; }
        public Guid CustomerUuid { get; set; }
        public int? CustomerGroupId { get; set; }
        public decimal Quantity { get; set; }
        public decimal TempQty { get; set; }
        public decimal? BongQuantity { get; set; }
        /// <summary>
        /// Set to the same negated quantity as Quantity by the return constructor.
        /// </summary>
        public decimal ComboChildQuantity { get; set; }
        public int? ComboParentProductId { get; set; }
        public bool IsComboTakeAway { get; set; }
        public bool IsOrderTakeAway { get; set; }
        public int BillProductVatRateId { get; set; }
        public double BillProductVatRateMultiplier { get; set; }
        /// <summary>
        /// The unit prices that SetQuantity multiplies by the quantity to get the cart totals.
        /// </summary>
        public decimal BillUnitProductPriceInclVat { get; set; }
        public decimal BillUnitProductPriceExclVat { get; set; }
        public decimal CartTotalProductPriceInclVat { get; set; }
        public decimal CartTotalProductPriceExclVat { get; set; }
        /// <summary>
        /// Built by SetQuantity as quantity, scale, " * " and unit price.
        /// </summary>
        public string CartProductQuantityPriceLabel { get; set; }
        /// <summary>
        /// Built by SetQuantity: a star and the price rule name, or empty.
        /// </summary>
        public string StarText { get; set; }
        public decimal ProductVat { get; set; }
        public decimal ProductVatValue { get; set; }
        public decimal UnitProductDiscount { get; set; }
        public decimal ProductDiscountPercentage { get; set; }
        public decimal CustomerGroupProductDiscount { get; set; }
        public decimal HandlingDiscount { get; set; }
        public decimal TotalDiscount { get; set; }
        public decimal TotalProductPriceInclVat { get; set; }
        public decimal TotalTakeAwayPriceInclVat { get; set; }
        public int? PriceRuleId { get; set; }
        public string PriceRuleName { get; set; }
        public bool IsStackOfPriceRulesDiscounts { get; set; }
        public string ProductComment { get; set; }
        public bool IsPriceChanged { get; set; }
        public bool IsTempPriceChanged { get; set; }
        public bool IsCartProductChanged { get; set; }
        public bool IsBonged { get; set; }
        public bool IsLocked { get; set; }
        public bool IsProductDefective { get; set; }
        public WasteVM WasteData { get; set; }
        public bool IsGiftCard { get; set; }
        public bool IsGiftCardGlobal { get; set; }
        public bool IsCreditNote { get; set; }
        public bool IsPrefillVoucher { get; set; }
        public bool IsFromBOOrderAndHandling { get; set; }
        public bool SWDiscountApplied { get; set; }

        #endregion

        #region Connected products and condiments

        public bool IsConnectedProducts { get; set; }
        public bool HasConnectedProducts { get; set; }
        public ConnectedProductVM ConnectedProducts { get; set; }
        public bool IsCondiment { get; set; }
        /// <summary>
        /// Copied by reference by Clone, so a clone and its source share the same list.
        /// </summary>
        public List<ProductCondimentModel> ProductCondiments { get; set; }
        /// <summary>
        /// Read by ProductCondimentModel's tile constructor as the condiment's parent product.
        /// </summary>
        public int ProductCondimentParentProduct { get; set; }
        public Guid? ProductCondimentParentRowNumberUuid { get; set; }
        public Guid? CondimentParentCartIndexGuid { get; set; }

        #endregion

        /// <summary>
        /// Sets the quantity of the basket line with its unit prices, and the totals, VAT and label that follow from them.
        /// </summary>
        public void SetQuantity(decimal quantity, decimal billUnitProductPriceInclVat, decimal billUnitProductPriceExclVat, decimal unitProductDiscount, string productComment)
        {
            // The unitProductDiscount argument only decides the star text below; the
            // UnitProductDiscount property is left as it was.
            Quantity = quantity;
            BillUnitProductPriceInclVat = billUnitProductPriceInclVat;
            BillUnitProductPriceExclVat = billUnitProductPriceExclVat;
            // Cart totals are quantity times unit price: 2.5 * 40 = 100 incl VAT.
            CartTotalProductPriceInclVat = quantity * billUnitProductPriceInclVat;
            CartTotalProductPriceExclVat = quantity * billUnitProductPriceExclVat;
            // With a multiplier such as 1.25, 125 incl VAT gives 125 - 125 / 1.25 = 25; a
            // multiplier of 0 or less avoids the division and takes incl minus excl instead.
            ProductVat = BillProductVatRateMultiplier > 0
                ? CartTotalProductPriceInclVat - CartTotalProductPriceInclVat / Convert.ToDecimal(BillProductVatRateMultiplier)
                : CartTotalProductPriceInclVat - CartTotalProductPriceExclVat;
            ProductComment = productComment;
            // G29 drops trailing zeros, so a quantity of 2.500 shows as 2.5, followed by whatever
            // GetWeightScale returns, " * " and the unit price formatted with the current
            // culture's number format.
            CartProductQuantityPriceLabel = quantity.ToString("G29") + this.GetWeightScale() + " * " +
                billUnitProductPriceInclVat.ToString("N", CultureInfo.CurrentCulture);
            // Any positive discount, a changed price or a non-blank comment gives a star followed
            // by PriceRuleName; a null rule name leaves just the star.
            StarText = unitProductDiscount > 0 || IsPriceChanged || !string.IsNullOrWhiteSpace(productComment)
                ? "*" + PriceRuleName
                : string.Empty;
        }

        /// <summary>
        /// Returns a shallow copy; value fields are independent, but lists, Campaign,
        /// ConnectedProducts and WasteData are the same objects in both copies.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
