/*
 * Rebuilds a cart's order lines from a list of parked product tiles. Tiles whose
 * ComboParentProductId is set go to a separate combo list, and every other tile is copied into the
 * main list with its prices, flags and links. When PosHandler.IsAccumulateNumber is on, a parked
 * tile that matches an existing main-list line (found by GetSameTileIfExists) is folded into that
 * line instead. UpdateListTileProduct then sets the summed quantity, reprices the line, writes
 * discount counters and journal events, updates the line's combo children through
 * ComboProductsQuantityUpdate and records bong quantity deltas through SetBongQty. The combo and
 * bong lists passed in are changed in place, and every call shares the static language and
 * campaign models.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using RentaRa.Common.Enums;
using RentaRa.Common.Extensions;
using RentaRa.Model;
using RentaRa.Model.VM;
using RentaRa.ViewModel.RestaurantSalesViewModel.Helpers;
using RentaRa.ViewModel.ViewModel;

namespace RentaRa.Common.Helpers
{
    /// <summary>
    /// Besides the static models below it holds no state; the update methods change the tiles and
    /// lists they are given in place.
    /// </summary>
    internal static class OrderCreationHelper
    {
        #region Private fields

        /// <summary>
        /// Supplies the localized texts for the journal entries written in UpdateListTileProduct;
        /// each lookup passes a key together with an English fallback text.
        /// </summary>
        static readonly LanguageDataViewModel _languageData;
        /// <summary>
        /// Used only for the campaign check on new main lines outside return mode.
        /// </summary>
        static readonly CampaignsModel _campaignsModel;
        static readonly ConnectedProductModel _connectedProductModel;

        #endregion

        #region Constructors

        /// <summary>
        /// Runs once, before the first use of the class, so all calls share the three models; if
        /// any of these constructors throws, every later use of the class fails with a
        /// TypeInitializationException.
        /// </summary>
        static OrderCreationHelper()
        {
            _languageData = new LanguageDataViewModel();
            _campaignsModel = new CampaignsModel();
            _connectedProductModel = new ConnectedProductModel();
        }

        #endregion

        #region Create tiles

        /// <summary>
        /// Creates the order tiles and the combo tiles from the parked products.
        /// </summary>
        ///
        /// <param name="parkedProducts">
        /// A list of parked product.
        /// </param>
        /// <param name="isReturnMode">
        /// If return mode is active flag.
        /// </param>
        /// <param name="isTakeAway">
        /// If order is take away flag.
        /// </param>
        /// <param name="bongedTiles">
        /// A list of bong changes.
        /// </param>
        ///
        /// <returns>
        /// A SeparatedOrderTiles.
        /// </returns>
        internal static SeparatedOrderTiles CreateListsWithParkedProducts(List<TilesVM> parkedProducts, bool isReturnMode, bool isTakeAway, List<TilesVM> bongedTiles)
        {
            // Main order lines. Only the non-combo tiles built below are added here, and this is
            // the only list searched for a line to merge into, so merging works against lines
            // created earlier in the same loop.
            List<TilesVM> objListTiles = new List<TilesVM>();
            // Combo child lines, filled as the loop runs; a merge can only update the children
            // already collected here at that point.
            List<TilesVM> comboTiles = new List<TilesVM>();
            ConnectedProductModel cpModel = new ConnectedProductModel();

            // products
            foreach (TilesVM tileProduct in parkedProducts)
            {
                // The result is a line already in objListTiles, or null, or (for tiles with
                // condiments) the parked tile itself, which is how
                // GetTileIfTileWithSameCondimentsExists reports no match.
                TilesVM sameTile = GetSameTileIfExists(tileProduct, objListTiles);

                #region TilesVM

                // Merging needs accumulation to be on and a real match; the reference check
                // excludes the case where the parked tile itself came back as the no-match result.
                // This check runs before the combo split, so a parked combo child that matches a
                // main line is folded into that line too.
                if (PosHandler.IsAccumulateNumber && (sameTile != null && sameTile != tileProduct))
                {

                    // The merged quantity is the sum of both lines in either mode, e.g. an
                    // existing 2 plus a parked 3 gives 5.
                    decimal quantity = isReturnMode
                        ? (sameTile.Quantity + tileProduct.Quantity)
                        : (sameTile.Quantity + tileProduct.Quantity);

                    // Passes the existing line's own unit discount, price and discount percentage.
                    // The changed-price step in UpdateListTileProduct is therefore skipped,
                    // because the price equals itself, and the discount stays the same. If the
                    // line carries a discount, isQuantityChanged makes the discount counter count
                    // only the added units.
                    UpdateListTileProduct(sameTile, sameTile.UnitProductDiscount, sameTile.BillUnitProductPriceInclVat,
                        quantity, sameTile.ProductDiscountPercentage, true, true,
                        sameTile.ProductComment, isTakeAway, comboTiles, bongedTiles);

                    // update connected products
                    cpModel.UpdateConnectedProductList(objListTiles, sameTile);

                    // check price rules
                    sameTile.ApplyPriceRulesForTile(objListTiles);

                    // The parked tile is not added as a line of its own; its quantity now lives in
                    // sameTile.
                    continue;
                }

                // Tiles with no combo parent (null or 0) become main lines; all others are combo
                // children kept in the separate list.
                if (tileProduct.ComboParentProductId is null or 0)
                {
                    TilesVM outputTile = new TilesVM();
                    decimal billUnitProductPriceInclVat;
                    decimal productTakeAwayPrice;
                    decimal outPrice;

                    // A manually changed price is taken as the bill price including VAT and copied
                    // to the normal and take-away prices, and the excluding-VAT values are derived
                    // from it. Otherwise all six stored prices are copied as they are.
                    if (tileProduct.IsPriceChanged)
                    {
                        billUnitProductPriceInclVat = tileProduct.BillUnitProductPriceInclVat;
                        outputTile.BillUnitProductPriceInclVat = outPrice = billUnitProductPriceInclVat;
                        outputTile.ProductTakeAwayPriceInclVat = productTakeAwayPrice = outPrice;
                        outputTile.ProductPriceInclVat = productTakeAwayPrice;

                        // The expression reduces to price / multiplier, rounded to two decimals
                        // with halves away from zero. For example, 125.00 with a multiplier of
                        // 1.25 gives 100.00, and 10.00 with 1.12 gives 8.93 (from 8.928...). A
                        // zero multiplier makes the decimal division throw.
                        outputTile.BillUnitProductPriceExclVat = Math.Round((billUnitProductPriceInclVat - (billUnitProductPriceInclVat - (billUnitProductPriceInclVat / Convert.ToDecimal(tileProduct.BillProductVatRateMultiplier)))), 2, MidpointRounding.AwayFromZero);
                        // The take-away price excluding VAT uses the take-away multiplier only
                        // when the parked tile itself is take-away; otherwise it uses the normal
                        // product multiplier.
                        outputTile.ProductTakeAwayPriceExclVat = tileProduct.IsTakeAway
                            ? Math.Round((billUnitProductPriceInclVat - (billUnitProductPriceInclVat - (billUnitProductPriceInclVat / Convert.ToDecimal(tileProduct.ProductTakeAwayVatRateMultiplier)))), 2, MidpointRounding.AwayFromZero)
                            : Math.Round((billUnitProductPriceInclVat - (billUnitProductPriceInclVat - (billUnitProductPriceInclVat / Convert.ToDecimal(tileProduct.ProductVatRateMultiplier)))), 2, MidpointRounding.AwayFromZero);
                        // ProductPriceExclVat always uses the normal product multiplier, whatever
                        // the take-away flag.
                        outputTile.ProductPriceExclVat = Math.Round((billUnitProductPriceInclVat - (billUnitProductPriceInclVat - (billUnitProductPriceInclVat / Convert.ToDecimal(tileProduct.ProductVatRateMultiplier)))), 2, MidpointRounding.AwayFromZero);

                        outputTile.IsPriceChanged = true;
                    }
                    else
                    {
                        // Unchanged prices are copied without recomputation, so any rounding
                        // already stored on the parked tile is kept.
                        outputTile.BillUnitProductPriceInclVat = tileProduct.BillUnitProductPriceInclVat;
                        outputTile.BillUnitProductPriceExclVat = tileProduct.BillUnitProductPriceExclVat;
                        outputTile.ProductTakeAwayPriceExclVat = tileProduct.ProductTakeAwayPriceExclVat;
                        outputTile.ProductTakeAwayPriceInclVat = tileProduct.ProductTakeAwayPriceInclVat;
                        outputTile.ProductPriceExclVat = tileProduct.ProductPriceExclVat;
                        outputTile.ProductPriceInclVat = tileProduct.ProductPriceInclVat;
                        outputTile.IsPriceChanged = false;
                    }

                    outputTile.BillProductVatRateMultiplier = tileProduct.BillProductVatRateMultiplier;

                    outputTile.NormalPriceInclVat = tileProduct.NormalPriceInclVat;
                    outputTile.ProductPurchasePrice = tileProduct.ProductPurchasePrice;
                    outputTile.IsTakeAway = tileProduct.IsTakeAway;
                    // A tile counts as a gift card when its product id is zero or negative; this
                    // flag later selects the gift-card journal text if the line's price is
                    // changed.
                    outputTile.IsGiftCard = tileProduct.ProductId <= 0;
                    outputTile.IsOrderTakeAway = tileProduct.IsOrderTakeAway;
                    outputTile.ProductVatRateMultiplier = tileProduct.ProductVatRateMultiplier;
                    outputTile.ProductTakeAwayVatRateMultiplier =
                        tileProduct.ProductTakeAwayVatRateMultiplier;
                    outputTile.ProductTakeAwayVatRateId = tileProduct.ProductTakeAwayVatRateId;

                    outputTile.PriceRuleId = tileProduct.PriceRuleId;
                    outputTile.PriceRuleName = tileProduct.PriceRuleName;
                    outputTile.CustomerGroupId = tileProduct.CustomerGroupId;
                    outputTile.ProductName = tileProduct.ProductName;
                    outputTile.Quantity = tileProduct.Quantity;
                    outputTile.UnitProductDiscount = tileProduct.UnitProductDiscount;
                    outputTile.ProductDiscountPercentage = tileProduct.ProductDiscountPercentage;
                    outputTile.ProductNumber = tileProduct.ProductNumber;
                    // Both branches build the same quantity-times-price label and differ only in
                    // StarText. StarText is an asterisk plus the price rule name when the line has
                    // a unit discount, a changed price or a comment; with no rule name it is just
                    // the asterisk.
                    if (outputTile.UnitProductDiscount > 0 || tileProduct.IsPriceChanged ||
                        !string.IsNullOrWhiteSpace(tileProduct.ProductComment))
                    {
                        // G29 drops trailing zeros, so a quantity of 2.500 shows as 2.5. The
                        // weight scale text follows, then " * " and the unit price in the current
                        // culture's number format, e.g. 12.50 in a culture with two decimals.
                        outputTile.CartProductQuantityPriceLabel =
                            $@"{(tileProduct.RequireWeight ? Convert.ToDecimal(tileProduct.Quantity).ToString("G29") : tileProduct.Quantity.ToString("G29"))}{TileHelper.GetWeightScale(tileProduct)} * {tileProduct.BillUnitProductPriceInclVat.ToString("N", CultureInfo.CurrentCulture)}";
                        outputTile.StarText = "*" + tileProduct.PriceRuleName;
                    }
                    else
                    {
                        outputTile.CartProductQuantityPriceLabel =
                            $@"{(tileProduct.RequireWeight ? Convert.ToDecimal(tileProduct.Quantity).ToString("G29") : tileProduct.Quantity.ToString("G29"))}{TileHelper.GetWeightScale(tileProduct)} * {tileProduct.BillUnitProductPriceInclVat.ToString("N", CultureInfo.CurrentCulture)}";
                        outputTile.StarText = string.Empty;
                    }

                    // Line totals are the quantity times the parked tile's bill unit prices and
                    // are not rounded here, e.g. 3 × 8.93 gives 26.79 excluding VAT.
                    outputTile.CartTotalProductPriceInclVat = (tileProduct.Quantity * tileProduct.BillUnitProductPriceInclVat);
                    outputTile.CartTotalProductPriceExclVat = (tileProduct.Quantity * tileProduct.BillUnitProductPriceExclVat);
                    outputTile.ProductVat = tileProduct.ProductVat;
                    outputTile.ProductVatRateMultiplier = tileProduct.ProductVatRateMultiplier;
                    outputTile.ProductId = tileProduct.ProductId;
                    outputTile.ProductTakeAwayVatRateMultiplier = tileProduct.ProductTakeAwayVatRateMultiplier;
                    outputTile.IsPrintOnBong = tileProduct.IsPrintOnBong;
                    outputTile.IsBonged = tileProduct.IsBonged;
                    outputTile.IsLocked = tileProduct.IsLocked;
                    outputTile.ProductComment = tileProduct.ProductComment;
                    outputTile.IsCombo = tileProduct.IsCombo;
                    outputTile.ComboParentProductId = tileProduct.ComboParentProductId;
                    outputTile.RowNumberUuid = tileProduct.RowNumberUuid;
                    outputTile.CartIndexGuid = tileProduct.CartIndexGuid;
                    outputTile.ParkedOrderUuid = tileProduct.ParkedOrderUuid;
                    outputTile.RequireWeight = tileProduct.RequireWeight;
                    outputTile.ChildProductsOnReceipt = tileProduct.ChildProductsOnReceipt;
                    // After the copy, lines not marked IsCombo go through
                    // CheckForCampaignsProducts with the order's take-away flag unless return mode
                    // is on, so the campaign check sees the fully populated tile.
                    outputTile.Campaign = tileProduct.Campaign;
                    outputTile.IsCampaignActive = tileProduct.IsCampaignActive;
                    outputTile.WeightUnit = tileProduct.WeightUnit;
                    outputTile.CategoryId = tileProduct.CategoryId;

                    // campaigns
                    if (!outputTile.IsCombo && !isReturnMode)
                        _campaignsModel.CheckForCampaignsProducts(outputTile, isTakeAway);

                    // connected products
                    outputTile.IsConnectedProducts = tileProduct.IsConnectedProducts;
                    outputTile.HasConnectedProducts = tileProduct.HasConnectedProducts;
                    // When the flag is set, the parked tile must carry a ConnectedProducts object,
                    // because its four settings are read without a null check.
                    if (outputTile.IsConnectedProducts)
                    {
                        // A new ConnectedProductVM is built, so the output line does not share the
                        // parked tile's object; only the four settings below are carried over.
                        outputTile.ConnectedProducts = new ConnectedProductVM();

                        outputTile.ConnectedProducts.IsEditable = tileProduct.ConnectedProducts.IsEditable;
                        outputTile.ConnectedProducts.IsForce = tileProduct.ConnectedProducts.IsForce;
                        outputTile.ConnectedProducts.IsPerUnit = tileProduct.ConnectedProducts.IsPerUnit;
                        outputTile.ConnectedProducts.ParentCartIndexGuid =
                            tileProduct.ConnectedProducts.ParentCartIndexGuid;
                    }

                    //Condiments
                    outputTile.IsCondiment = tileProduct.IsCondiment;
                    outputTile.ProductCondimentParentRowNumberUuid =
                        tileProduct.ProductCondimentParentRowNumberUuid;
                    outputTile.IsProductDefective = tileProduct.IsProductDefective;
                    outputTile.CustomerUuid = tileProduct.CustomerUuid;

                    // The line number is worked out before the tile is added, against the lines
                    // already in the list.
                    outputTile.LineNumber = TileHelper.GetNextLineNumber(outputTile, objListTiles);

                    // Price rules are applied after the add, so the list handed to
                    // ApplyPriceRulesForTile already contains this line.
                    objListTiles.Add(outputTile);
                    outputTile.ApplyPriceRulesForTile(objListTiles);

                }
                else
                {
                    // Combo children get the same price and field copy but no line number,
                    // campaign check or price-rule pass. They stay out of objListTiles, so
                    // GetSameTileIfExists never offers them as merge targets.
                    TilesVM outputTile = new TilesVM();

                    if (tileProduct.IsPriceChanged)
                    {
                        decimal productTakeAwayPrice;
                        decimal outPrice;
                        decimal productBillUnitProductPriceInclVat =
                            tileProduct.BillUnitProductPriceInclVat;

                        outputTile.BillUnitProductPriceInclVat = outPrice = productBillUnitProductPriceInclVat;
                        outputTile.ProductTakeAwayPriceInclVat = productTakeAwayPrice = outPrice;
                        outputTile.ProductPriceInclVat = productTakeAwayPrice;

                        // Same VAT split as for main lines: price / multiplier, rounded to two
                        // decimals with halves away from zero.
                        outputTile.BillUnitProductPriceExclVat = Math.Round((productBillUnitProductPriceInclVat - (productBillUnitProductPriceInclVat - (productBillUnitProductPriceInclVat / Convert.ToDecimal(tileProduct.BillProductVatRateMultiplier)))), 2, MidpointRounding.AwayFromZero);
                        outputTile.ProductTakeAwayPriceExclVat = tileProduct.IsTakeAway
                            ? Math.Round((productBillUnitProductPriceInclVat - (productBillUnitProductPriceInclVat - (productBillUnitProductPriceInclVat / Convert.ToDecimal(tileProduct.ProductTakeAwayVatRateMultiplier)))), 2, MidpointRounding.AwayFromZero)
                            : Math.Round((productBillUnitProductPriceInclVat - (productBillUnitProductPriceInclVat - (productBillUnitProductPriceInclVat / Convert.ToDecimal(tileProduct.ProductVatRateMultiplier)))), 2, MidpointRounding.AwayFromZero);
                        outputTile.ProductPriceExclVat = Math.Round((productBillUnitProductPriceInclVat - (productBillUnitProductPriceInclVat - (productBillUnitProductPriceInclVat / Convert.ToDecimal(tileProduct.ProductVatRateMultiplier)))), 2, MidpointRounding.AwayFromZero);

                        outputTile.IsPriceChanged = true;
                    }
                    else
                    {
                        outputTile.BillUnitProductPriceInclVat = tileProduct.BillUnitProductPriceInclVat;
                        outputTile.BillUnitProductPriceExclVat = tileProduct.BillUnitProductPriceExclVat;
                        outputTile.ProductTakeAwayPriceExclVat = tileProduct.ProductTakeAwayPriceExclVat;
                        outputTile.ProductTakeAwayPriceInclVat = tileProduct.ProductTakeAwayPriceInclVat;
                        outputTile.ProductPriceExclVat = tileProduct.ProductPriceExclVat;
                        outputTile.ProductPriceInclVat = tileProduct.ProductPriceInclVat;
                        outputTile.IsPriceChanged = false;
                    }

                    outputTile.BillProductVatRateMultiplier = tileProduct.BillProductVatRateMultiplier;

                    outputTile.NormalPriceInclVat = tileProduct.NormalPriceInclVat;
                    outputTile.ProductPurchasePrice = tileProduct.ProductPurchasePrice;
                    outputTile.IsTakeAway = tileProduct.IsTakeAway;
                    outputTile.IsGiftCard = tileProduct.ProductId <= 0;
                    outputTile.ProductVatRateMultiplier = tileProduct.ProductVatRateMultiplier;
                    outputTile.ProductTakeAwayVatRateMultiplier =
                        tileProduct.ProductTakeAwayVatRateMultiplier;
                    outputTile.ProductTakeAwayVatRateId = tileProduct.ProductTakeAwayVatRateId;
                    outputTile.PriceRuleId = tileProduct.PriceRuleId;
                    outputTile.PriceRuleName = tileProduct.PriceRuleName;
                    outputTile.CustomerGroupId = tileProduct.CustomerGroupId;
                    outputTile.ProductName = tileProduct.ProductName;
                    outputTile.Quantity = tileProduct.Quantity;
                    // ComboChildQuantity is copied only for combo children;
                    // ComboProductsQuantityUpdate later recomputes it as the child's Quantity
                    // times its parent's quantity.
                    outputTile.ComboChildQuantity = tileProduct.ComboChildQuantity;
                    outputTile.UnitProductDiscount = tileProduct.UnitProductDiscount;
                    outputTile.ProductDiscountPercentage = tileProduct.ProductDiscountPercentage;
                    outputTile.ProductNumber = tileProduct.ProductNumber;
                    if (outputTile.UnitProductDiscount > 0 || tileProduct.IsPriceChanged ||
                        !string.IsNullOrWhiteSpace(tileProduct.ProductComment))
                    {
                        outputTile.CartProductQuantityPriceLabel =
                            $@"{(tileProduct.RequireWeight ? Convert.ToDecimal(tileProduct.Quantity).ToString("G29") : tileProduct.Quantity.ToString("G29"))}{TileHelper.GetWeightScale(tileProduct)} * {tileProduct.BillUnitProductPriceInclVat.ToString("N", CultureInfo.CurrentCulture)}";
                        outputTile.StarText = "*" + tileProduct.PriceRuleName;
                    }
                    else
                    {
                        outputTile.CartProductQuantityPriceLabel =
                            $@"{(tileProduct.RequireWeight ? Convert.ToDecimal(tileProduct.Quantity).ToString("G29") : tileProduct.Quantity.ToString("G29"))}{TileHelper.GetWeightScale(tileProduct)} * {tileProduct.BillUnitProductPriceInclVat.ToString("N", CultureInfo.CurrentCulture)}";
                        outputTile.StarText = string.Empty;
                    }

                    outputTile.CartTotalProductPriceInclVat = (tileProduct.Quantity * tileProduct.BillUnitProductPriceInclVat);
                    outputTile.CartTotalProductPriceExclVat = (tileProduct.Quantity * tileProduct.BillUnitProductPriceExclVat);
                    outputTile.ProductVat = tileProduct.ProductVat;
                    outputTile.ProductVatRateMultiplier = tileProduct.ProductVatRateMultiplier;
                    outputTile.ProductId = tileProduct.ProductId;
                    outputTile.ProductTakeAwayVatRateMultiplier = tileProduct.ProductTakeAwayVatRateMultiplier;
                    outputTile.IsPrintOnBong = tileProduct.IsPrintOnBong;
                    outputTile.IsBonged = tileProduct.IsBonged;
                    outputTile.IsLocked = tileProduct.IsLocked;
                    outputTile.ProductComment = tileProduct.ProductComment;
                    outputTile.IsCombo = tileProduct.IsCombo;
                    outputTile.ComboParentProductId = tileProduct.ComboParentProductId;
                    outputTile.RowNumberUuid = tileProduct.RowNumberUuid;
                    outputTile.ParkedOrderUuid = tileProduct.ParkedOrderUuid;
                    outputTile.CartIndexGuid = tileProduct.CartIndexGuid;
                    outputTile.IsProductDefective = tileProduct.IsProductDefective;
                    outputTile.Campaign = tileProduct.Campaign;
                    outputTile.IsCampaignActive = tileProduct.IsCampaignActive;
                    outputTile.WeightUnit = tileProduct.WeightUnit;
                    outputTile.CategoryId = tileProduct.CategoryId;

                    //Connected Products
                    outputTile.IsConnectedProducts = tileProduct.IsConnectedProducts;
                    outputTile.HasConnectedProducts = tileProduct.HasConnectedProducts;
                    if (outputTile.IsConnectedProducts)
                    {
                        outputTile.ConnectedProducts = new ConnectedProductVM();

                        outputTile.ConnectedProducts.IsEditable = tileProduct.ConnectedProducts.IsEditable;
                        outputTile.ConnectedProducts.IsForce = tileProduct.ConnectedProducts.IsForce;
                        outputTile.ConnectedProducts.IsPerUnit = tileProduct.ConnectedProducts.IsPerUnit;
                        outputTile.ConnectedProducts.ParentCartIndexGuid =
                            tileProduct.ConnectedProducts.ParentCartIndexGuid;
                    }

                    //Condiments
                    outputTile.IsCondiment = tileProduct.IsCondiment;
                    outputTile.ProductCondimentParentRowNumberUuid =
                        tileProduct.ProductCondimentParentRowNumberUuid;

                    outputTile.CustomerUuid = tileProduct.CustomerUuid;

                    // Children are matched to their parent later by ComboParentProductId and
                    // CartIndexGuid, not by their position in this list.
                    comboTiles.Add(outputTile);
                }

                #endregion
            }

            // Both lists are the new ones built in this call; no parked tile object is placed in
            // either.
            var result = new SeparatedOrderTiles
            {
                Tiles = objListTiles,
                ComboTiles = comboTiles,
            };

            return result;
        }

        #endregion

        #region Get

        /// <summary>
        /// Gets an existing tile of the same product that the tile product can be merged into.
        /// </summary>
        /// <param name="tileProduct">
        /// Tile product.
        /// </param>
        /// <param name="source">
        /// The tiles to search.
        /// </param>
        /// <returns>
        /// A TilesVM.
        /// </returns>
        private static TilesVM GetSameTileIfExists(TilesVM tileProduct, List<TilesVM> source)
        {
            // Open price
            if (tileProduct.IsOpenPrice)
            {
                // An open-price line merges only when the prices including VAT match exactly, the
                // existing line has neither price-change flag, is not a condiment, and has an
                // equal comment or both comments are null or empty (the && binds before the ||).
                return source.FirstOrDefault(p =>
                    p.ProductId == tileProduct.ProductId &&
                    p.ProductPriceInclVat == tileProduct.ProductPriceInclVat && 
                    !p.IsTempPriceChanged && !p.IsPriceChanged &&
                    !p.IsCondiment && 
                    ((p.ProductComment == tileProduct.ProductComment ||
                      string.IsNullOrEmpty(p.ProductComment) &&
                      string.IsNullOrEmpty(tileProduct.ProductComment))));
            }

            // For tiles with extras, a condiment list means matching by condiment names. Without
            // one, the match also requires that the existing line has no condiment list and that
            // its connected-product id is not this product.
            if (tileProduct.IsHasExtra)
            {
                var sameTileWithCondiments = tileProduct.ProductCondiments != null
                    ? GetTileIfTileWithSameCondimentsExists(tileProduct, source)
                    : source.FirstOrDefault(p => p.ProductId == tileProduct.ProductId
                                                 && p.ConnectedProducts?.ConnectedProductId != tileProduct.ProductId &&
                                                 !p.IsTempPriceChanged && !p.IsPriceChanged
                                                 && !p.IsCondiment && p.ProductCondiments == null
                                                 && (p.ProductComment == tileProduct.ProductComment ||
                                                     string.IsNullOrEmpty(p.ProductComment) &&
                                                     string.IsNullOrEmpty(tileProduct.ProductComment)));

                // Either branch may return the parked tile itself (the no-match result of the
                // condiment search) or null; the caller treats both as no match.
                return sameTileWithCondiments == tileProduct ? tileProduct : sameTileWithCondiments;
            }

            // In the default rule a parked tile with a changed price never merges. An existing
            // line is skipped when it has a changed or temporary price, is a condiment, links to
            // this product as a connected product, carries stacked price-rule discounts, is
            // flagged IsFromBOOrderAndHandling, or has a different non-empty comment. The earliest
            // qualifying line is returned, or null.
            return source.FirstOrDefault(p => p.ProductId == tileProduct.ProductId &&
                                                    !tileProduct.IsPriceChanged &&
                                                    p.ConnectedProducts?.ConnectedProductId !=
                                                    tileProduct.ProductId &&
                                                    !p.IsTempPriceChanged &&
                                                    !p.IsPriceChanged && !p.IsCondiment &&
                                                    // don't combine tiles if existing has Price rules discounts (stack of pr dicsounts)
                                                    !p.IsStackOfPriceRulesDiscounts &&
                                                    (p.ProductComment == tileProduct.ProductComment ||
                                                     string.IsNullOrEmpty(p.ProductComment) &&
                                                     string.IsNullOrEmpty(tileProduct.ProductComment)) &&
                                                    // don't combine back office products
                                                    !p.IsFromBOOrderAndHandling);
        }

        #endregion

        #region Update Tiles

        /// <summary>
        /// Updates the list tile product described by tilesVm.
        /// </summary>
        /// 
        /// <param name="tilesVm">
        /// The tiles vm.
        /// </param>
        /// <param name="discount">
        /// The discount.
        /// </param>
        /// <param name="changedPrice">
        /// The changed price.
        /// </param>
        /// <param name="quantity">
        /// The quantity.
        /// </param>
        /// <param name="productDiscountPercentage">
        /// The product discount percentage.
        /// </param>
        /// <param name="isOneUpdatedIndexes">
        /// If is one updated indexes.
        /// </param>
        /// <param name="isQuantityChanged">
        /// If is quantity changed.
        /// </param>
        /// <param name="commentsText">
        /// The comments text.
        /// </param>
        /// <param name="isTakeAway">
        /// If is take away.
        /// </param>
        /// <param name="comboTiles">
        /// A list of combo tiles.
        /// </param>
        /// <param name="bongedTiles">
        /// A list of bong changes.
        /// </param>
        private static void UpdateListTileProduct(TilesVM tilesVm, decimal discount, decimal changedPrice, decimal quantity, decimal productDiscountPercentage, bool isOneUpdatedIndexes, bool
             isQuantityChanged, string commentsText, bool isTakeAway, List<TilesVM> comboTiles, List<TilesVM> bongedTiles)
        {
            {
                decimal outPrice;
                // The price before any change is kept for the journal text and for the counter
                // value below.
                var originalPrice = tilesVm.BillUnitProductPriceInclVat;

                // correction says will stay changed price until product is sold
                if (tilesVm.IsTempPriceChanged && tilesVm.BillUnitProductPriceInclVat != changedPrice)
                {
                    // Applies only when a temporary price change is pending and the new price
                    // differs from the current one. The new price then becomes the bill, normal
                    // and take-away price including VAT.
                    tilesVm.ProductTakeAwayPriceInclVat = outPrice = tilesVm.BillUnitProductPriceInclVat = changedPrice;
                    tilesVm.ProductPriceInclVat = outPrice;

                    // Excluding-VAT values are price / multiplier, rounded to two decimals with
                    // halves away from zero; the take-away one uses the take-away multiplier only
                    // for take-away tiles.
                    tilesVm.BillUnitProductPriceExclVat = Math.Round((changedPrice - (changedPrice - (changedPrice / Convert.ToDecimal(tilesVm.BillProductVatRateMultiplier)))), 2, MidpointRounding.AwayFromZero);

                    if (tilesVm.IsTakeAway)
                        tilesVm.ProductTakeAwayPriceExclVat = Math.Round((changedPrice - (changedPrice - (changedPrice / Convert.ToDecimal(tilesVm.ProductTakeAwayVatRateMultiplier)))), 2, MidpointRounding.AwayFromZero);
                    else
                        tilesVm.ProductTakeAwayPriceExclVat = Math.Round((changedPrice - (changedPrice - (changedPrice / Convert.ToDecimal(tilesVm.ProductVatRateMultiplier)))), 2, MidpointRounding.AwayFromZero);

                    tilesVm.ProductPriceExclVat = Math.Round((changedPrice - (changedPrice - (changedPrice / Convert.ToDecimal(tilesVm.ProductVatRateMultiplier)))), 2, MidpointRounding.AwayFromZero);

                    tilesVm.IsPriceChanged = true;

                    // One journal event is written per price change. Its text depends on the tile
                    // kind: gift card, prefill voucher, or ordinary product, where the product
                    // text also names the product id and name.
                    if (tilesVm.IsGiftCard)
                    {
                        ApplicationVariables.ObjJournalModel.InsertJournalEvent(
                            $@"{EnumJournalEventCodes.PriceChange}",
                            $@"{_languageData.GetLangDictValue($@"{EnumJournalEventText.JournalGiftCardPriceChanged}", "Gift card price is changed.")}" + " " +
                            $@"{_languageData.GetLangDictValue("PreviousPrice", "Previous price")}" + ": " +
                            $@"{(originalPrice).ToString("N", CultureInfo.CurrentCulture)}" + ", " +
                            $@"{_languageData.GetLangDictValue("ChangedPrice", "Changed price")}" + ": " +
                            $@"{(tilesVm.BillUnitProductPriceInclVat).ToString("N", CultureInfo.CurrentCulture)}", UserInfoDTO.SellerId);
                    }
                    else if (tilesVm.IsPrefillVoucher)
                    {
                        ApplicationVariables.ObjJournalModel.InsertJournalEvent(
                            $@"{EnumJournalEventCodes.PriceChange}",
                            $@"{_languageData.GetLangDictValue($@"{EnumJournalEventText.JournalPrefillVoucherValueChanged}", "Prefill voucher value is changed.")}" + " " +
                            $@"{_languageData.GetLangDictValue("PreviousPrice", "Previous price")}" + ": " +
                            $@"{(originalPrice).ToString("N", CultureInfo.CurrentCulture)}" + ", " +
                            $@"{_languageData.GetLangDictValue("ChangedPrice", "Changed price")}" + ": " +
                            $@"{(tilesVm.BillUnitProductPriceInclVat).ToString("N", CultureInfo.CurrentCulture)}", UserInfoDTO.SellerId);
                    }
                    else
                    {
                        ApplicationVariables.ObjJournalModel.InsertJournalEvent(
                            $@"{EnumJournalEventCodes.PriceChange}",
                            $@"{_languageData.GetLangDictValue($@"{EnumJournalEventText.JournalProductPriceChanged}", "Product price is changed.")}" + " " +
                            $@"{_languageData.GetLangDictValue("ProductId", "Product Id")}" + ": " +
                            $@"{tilesVm.ProductId}" + ", " +
                            $@"{_languageData.GetLangDictValue("lblProductName", "Product Name")}" + ": " +
                            $@"{tilesVm.ProductName}" + ", " +
                            $@"{_languageData.GetLangDictValue("PreviousPrice", "Previous price")}" + ": " +
                            $@"{(originalPrice).ToString("N", CultureInfo.CurrentCulture)}" + ", " +
                            $@"{_languageData.GetLangDictValue("ChangedPrice", "Changed price")}" + ": " +
                            $@"{(tilesVm.BillUnitProductPriceInclVat).ToString("N", CultureInfo.CurrentCulture)}", UserInfoDTO.SellerId);
                    }

                    // Counts one price change and records its value as the new price minus the
                    // old, e.g. 50.00 changed to 45.00 records -5.00.
                    ApplicationVariables.ObjCashSettlementModel.InsertZReportCounters($@"{EnumCounterCodes.NumberOfChangedPriceValue}", 1, UserInfoDTO.SellerId, Convert.ToDecimal(tilesVm.BillUnitProductPriceInclVat - originalPrice));
                }

                // Combo children are updated with the new quantity while tilesVm still holds its
                // old quantity, because the parent's quantity is only set further down.
                ComboProductsQuantityUpdate(tilesVm, comboTiles, quantity, isTakeAway, bongedTiles);

                // The percentage is stored first so that the discount journal text below can show
                // it.
                tilesVm.ProductDiscountPercentage = productDiscountPercentage;

                // The discounted path runs when a discount is being set or the line already has
                // one; a line with neither takes the plain-price path further down.
                if (discount > 0 || tilesVm.UnitProductDiscount > 0)
                {
                    decimal dBillUnitProductPriceInclVat;
                    decimal dBillUnitProductPriceExclVat;

                    // Lines that are not connected products, and any line when isOneUpdatedIndexes
                    // is set, are priced from the discount passed in.
                    if (!tilesVm.IsConnectedProducts || isOneUpdatedIndexes)
                    {
                        // With both a customer-group discount and a price rule, the group discount
                        // is also taken off; for a take-away line in a take-away order only the
                        // group discount is subtracted from the take-away price. For example,
                        // price 20, group discount 2 and discount 1 give 17 for a line that is not
                        // take-away.
                        if (tilesVm.CustomerGroupProductDiscount > 0 &&
                            tilesVm.PriceRuleId > 0)
                        {
                            dBillUnitProductPriceInclVat = (isTakeAway && tilesVm.IsTakeAway)
                                ? (tilesVm.ProductTakeAwayPriceInclVat - tilesVm.CustomerGroupProductDiscount)
                                : (tilesVm.ProductPriceInclVat - tilesVm.CustomerGroupProductDiscount - discount);
                        }
                        else
                        {
                            // Without a group discount, take-away lines keep the take-away price
                            // and all other lines get the price minus the discount, e.g. 20 - 1.5
                            // = 18.5.
                            dBillUnitProductPriceInclVat = (isTakeAway && tilesVm.IsTakeAway)
                                ? tilesVm.ProductTakeAwayPriceInclVat
                                : tilesVm.ProductPriceInclVat - discount;
                        }

                        // The price excluding VAT is the discounted price / bill multiplier,
                        // rounded to two decimals with halves away from zero.
                        dBillUnitProductPriceExclVat = Math.Round((dBillUnitProductPriceInclVat - (dBillUnitProductPriceInclVat - (dBillUnitProductPriceInclVat / Convert.ToDecimal(tilesVm.BillProductVatRateMultiplier)))), 2, MidpointRounding.AwayFromZero);

                        // A discount that differs from the stored one counts as a new discount and
                        // is both counted and journaled. UnitProductDiscount still holds the old
                        // value here, because it is only overwritten after SetQuantity.
                        if (tilesVm.UnitProductDiscount != discount)
                        {
                            // With the price-rules module active, a manual discount replaces the
                            // line's price rule, so the rule's id and name are cleared.
                            if (ModulesHandler.IsActivePriceRules)
                            {
                                tilesVm.PriceRuleId = 0;
                                tilesVm.PriceRuleName = string.Empty;
                            }

                            // The count is the quantity when it is whole and 1 otherwise, and the
                            // value is the change in unit discount times that count. For example,
                            // quantity 3 with discount 2 over an old 0 gives count 3 and value 6;
                            // quantity 1.5 gives count 1 and value 2.
                            ApplicationVariables.ObjCashSettlementModel.InsertZReportCounters($@"{EnumCounterCodes.NumberOfDiscountsValue}", ((quantity % 1 == 0) ? Convert.ToInt32(quantity) : 1), UserInfoDTO.SellerId, Convert.ToDecimal(discount - tilesVm.UnitProductDiscount) * ((quantity % 1 == 0) ? Convert.ToInt32(quantity) : 1));
                            // The journal shows the percentage when one is set, otherwise the unit
                            // discount amount.
                            ApplicationVariables.ObjJournalModel.InsertJournalEvent(
                                $@"{EnumJournalEventCodes.Other}",
                                $@"{_languageData.GetLangDictValue($@"{EnumJournalEventText.JournalProductDiscount}", "Product discount is applied.")}" + " " +
                                $@"{_languageData.GetLangDictValue("ProductId", "Product Id")}" + ": " +
                                $@"{tilesVm.ProductId}" + ", " +
                                $@"{_languageData.GetLangDictValue("lblProductName", "Product Name")}" + ": " +
                                $@"{tilesVm.ProductName}" + ", " +
                                $@"{_languageData.GetLangDictValue("lblDiscount", "Discount")}" + ": " +
                                $@"{((tilesVm.ProductDiscountPercentage > 0) ? ($@"{tilesVm.ProductDiscountPercentage.ToString("N", CultureInfo.CurrentCulture)}" + "%") : ($@"{discount.ToString("N", CultureInfo.CurrentCulture)}"))}", UserInfoDTO.SellerId);
                        }
                        else
                        {
                            // With an unchanged discount, only added or removed units are counted,
                            // and only when the caller flags a quantity change.
                            if (isQuantityChanged)
                            {
                                // The difference uses the old quantity, which SetQuantity has not
                                // replaced yet: 2 raised to 5 gives 3 and a value of 3 × discount.
                                // A fractional difference counts once at one unit's discount, and
                                // a whole negative difference gives a negative count and value.
                                var difference = quantity - tilesVm.Quantity;
                                ApplicationVariables.ObjCashSettlementModel.InsertZReportCounters($@"{EnumCounterCodes.NumberOfDiscountsValue}", ((difference % 1 == 0) ? Convert.ToInt32(difference) : 1), UserInfoDTO.SellerId, Convert.ToDecimal(discount) * ((difference % 1 == 0) ? Convert.ToInt32(difference) : 1));
                            }
                        }
                    }
                    else if (tilesVm.IsConnectedProducts && !isOneUpdatedIndexes && tilesVm.UnitProductDiscount > 0)
                    {
                        // A connected-product line updated without isOneUpdatedIndexes keeps its
                        // own stored unit discount; the discount argument is not used for its
                        // price.
                        if (tilesVm.CustomerGroupProductDiscount > 0 &&
                            tilesVm.PriceRuleId > 0)
                        {
                            dBillUnitProductPriceInclVat = (isTakeAway && tilesVm.IsTakeAway)
                                ? (tilesVm.ProductTakeAwayPriceInclVat - tilesVm.CustomerGroupProductDiscount)
                                : (tilesVm.ProductPriceInclVat - tilesVm.CustomerGroupProductDiscount - tilesVm.UnitProductDiscount);
                        }
                        else
                        {
                            dBillUnitProductPriceInclVat = (isTakeAway && tilesVm.IsTakeAway)
                                ? tilesVm.ProductTakeAwayPriceInclVat
                                : tilesVm.ProductPriceInclVat - tilesVm.UnitProductDiscount;
                        }

                        dBillUnitProductPriceExclVat = Math.Round((dBillUnitProductPriceInclVat - (dBillUnitProductPriceInclVat - (dBillUnitProductPriceInclVat / Convert.ToDecimal(tilesVm.BillProductVatRateMultiplier)))), 2, MidpointRounding.AwayFromZero);
                    }
                    else
                    {
                        // Reached when the discount argument is positive but the line is a
                        // connected product, updated without isOneUpdatedIndexes, with no stored
                        // discount. The plain normal or take-away prices are then used, including
                        // the stored excluding-VAT values, with no rounding.
                        dBillUnitProductPriceInclVat = (isTakeAway && tilesVm.IsTakeAway) ? tilesVm.ProductTakeAwayPriceInclVat : tilesVm.ProductPriceInclVat;
                        dBillUnitProductPriceExclVat = (isTakeAway && tilesVm.IsTakeAway) ? tilesVm.ProductTakeAwayPriceExclVat : tilesVm.ProductPriceExclVat;
                    }

                    tilesVm.ProductComment = commentsText;
                    // The local refers to the same tile object, so the changes SetBongQty makes,
                    // such as IsBonged or a new RowNumberUuid, apply to tilesVm.
                    var tempBongArrayItem = tilesVm;
                    // Must run before SetQuantity, because SetBongQty compares the new quantity
                    // with the tile's current one and records nothing when they are equal.
                    SetBongQty(bongedTiles, ref tempBongArrayItem, quantity);

                    tilesVm.SetQuantity(quantity, dBillUnitProductPriceInclVat, dBillUnitProductPriceExclVat, discount,
                         commentsText);

                    // Connected-product lines updated without isOneUpdatedIndexes keep their
                    // stored unit discount; all other lines take the discount passed in.
                    if (!tilesVm.IsConnectedProducts || isOneUpdatedIndexes)
                        tilesVm.UnitProductDiscount = discount;
                }
                else
                {
                    TilesVM outputBongedItem;
                    decimal tempPrice, tempPriceExclVat;

                    if (tilesVm.IsConnectedProducts && !isOneUpdatedIndexes && tilesVm.UnitProductDiscount > 0)
                    {
                        if (tilesVm.CustomerGroupProductDiscount > 0 &&
                            tilesVm.PriceRuleId > 0)
                        {
                            tempPrice = (isTakeAway && tilesVm.IsTakeAway)
                                ? (tilesVm.ProductTakeAwayPriceInclVat - tilesVm.CustomerGroupProductDiscount)
                                : (tilesVm.ProductPriceInclVat - tilesVm.CustomerGroupProductDiscount - tilesVm.UnitProductDiscount);
                        }
                        else
                        {
                            tempPrice = (isTakeAway && tilesVm.IsTakeAway)
                                ? tilesVm.ProductTakeAwayPriceInclVat
                                : tilesVm.ProductPriceInclVat - tilesVm.UnitProductDiscount;
                        }

                        tempPriceExclVat = Math.Round((tempPrice - (tempPrice - (tempPrice / Convert.ToDecimal(tilesVm.BillProductVatRateMultiplier)))), 2, MidpointRounding.AwayFromZero);
                    }
                    else
                    {
                        // Without any discount the line is priced at its normal price, or at its
                        // take-away price when both the order and the tile are take-away.
                        tempPrice = (isTakeAway && tilesVm.IsTakeAway) ? tilesVm.ProductTakeAwayPriceInclVat : tilesVm.ProductPriceInclVat;
                        tempPriceExclVat = (isTakeAway && tilesVm.IsTakeAway) ? tilesVm.ProductTakeAwayPriceExclVat : tilesVm.ProductPriceExclVat;
                    }

                    tilesVm.ProductComment = commentsText;
                    outputBongedItem = tilesVm;
                    // As in the discounted path, the bong delta is recorded before SetQuantity
                    // changes the tile's quantity.
                    SetBongQty(bongedTiles, ref outputBongedItem, quantity);

                    tilesVm.SetQuantity(quantity,
                        tempPrice,
                        tempPriceExclVat,
                        discount,
                        commentsText);

                    // On this path the discount argument is zero or less, and that value is what
                    // gets stored.
                    if (!tilesVm.IsConnectedProducts || isOneUpdatedIndexes)
                        tilesVm.UnitProductDiscount = discount;
                }

                // Any pending temporary price change counts as handled once the update finishes,
                // whether or not a new price was applied.
                tilesVm.IsTempPriceChanged = false;
            }
        }

        /// <summary>
        /// Gets tile if tile with same condiments exists.
        /// </summary>
        /// <param name="tile">
        /// The tile.
        /// </param>
        /// <param name="source">
        /// Source for the.
        /// </param>
        /// <returns>
        /// The tile if tile with same condiments exists.
        /// </returns>
        private static TilesVM GetTileIfTileWithSameCondimentsExists(TilesVM tile, List<TilesVM> source)
        {
            // An empty condiment list matches nothing; returning the tile itself signals no match
            // to the caller.
            if (tile.ProductCondiments.Count <= 0) return tile;
            // Having no line of this product at all also means no match.
            if (source.Count(x => x.ProductId == tile.ProductId) < 1) return tile;

            // Candidates are non-condiment lines of the same product with the same number of
            // condiments.
            var products = source.Where(x =>
                x.IsCondiment == false && x.ProductId == tile.ProductId && x.ProductCondiments != null &&
                x.ProductCondiments.Count == tile.ProductCondiments.Count);

            foreach (var parentProduct in products)
            {
                // Intersect removes duplicates and ignores order. {Cheese, Bacon} against {Bacon,
                // Cheese} gives 2 and matches, while {Cheese, Cheese} against itself gives 1 and
                // does not.
                var count = tile.ProductCondiments.Select(x => x.CondimentName)
                    .Intersect(parentProduct.ProductCondiments.Select(x => x.CondimentName))
                    .Count();
                // The first candidate whose names cover all of the tile's condiments is returned,
                // whatever its price flags or comment.
                if (count == tile.ProductCondiments.Count)
                    return parentProduct;
            }

            return tile;
        }

        #endregion

        #region Combo tile quantity

        /// <summary>
        /// Combo products quantity update.
        /// </summary>
        ///
        /// <param name="tilesVm">
        /// The tiles vm.
        /// </param>
        /// <param name="comboTiles">
        /// A list of combo tiles.
        /// </param>
        /// <param name="quantity">
        /// The quantity.
        /// </param>
        /// <param name="isTakeAway">
        /// If is take away.
        /// </param>
        /// <param name="bongedTiles">
        /// A list of bong changes.
        /// </param>
        private static void ComboProductsQuantityUpdate(TilesVM tilesVm, List<TilesVM> comboTiles,
            decimal quantity, bool isTakeAway, List<TilesVM> bongedTiles)
        {
            // With a null or empty combo list there is nothing to update.
            if (comboTiles == null || !comboTiles.Any()) return;

            foreach (var item in comboTiles)
            {
                var tempBongArrayItem = item;
                // A child belongs to this line when its parent product id equals the line's
                // product id and it shares the line's CartIndexGuid.
                if (tempBongArrayItem.ComboParentProductId == tilesVm.ProductId && tempBongArrayItem.CartIndexGuid == tilesVm.CartIndexGuid)
                {
                    // Each child's bong change is recorded with the new parent quantity before
                    // ComboChildQuantity is recomputed below.
                    ComboProductsHelper.SetComboBongQty(ref bongedTiles, ref tempBongArrayItem, quantity, tilesVm);
                }
            }

            // The child quantity is the per-combo Quantity times the parent quantity: 2 per combo
            // with 3 combos gives 6.
            comboTiles.Where(x => x.ComboParentProductId == tilesVm.ProductId && x.CartIndexGuid == tilesVm.CartIndexGuid).ToList()
                .ForEach(i => i.ComboChildQuantity = i.Quantity * quantity);

            // Totals are recomputed for every combo line in the list, not only this line's
            // children, and they use Quantity rather than ComboChildQuantity. The take-away price
            // applies only when both the order and the line are take-away.
            foreach (var item in comboTiles)
            {
                var price = (isTakeAway && item.IsTakeAway)
                    ? item.ProductTakeAwayPriceInclVat
                    : item.ProductPriceInclVat;

                var priceExclVat = (isTakeAway && item.IsTakeAway)
                    ? item.ProductTakeAwayPriceExclVat
                    : item.ProductPriceExclVat;

                item.CartTotalProductPriceInclVat = (item.Quantity * price);
                item.CartTotalProductPriceExclVat = (item.Quantity * priceExclVat);
            }
        }

        #endregion

        #region Increment quantity

        /// <summary>
        /// Records the quantity change of an already bonged tile in the bong change list.
        /// </summary>
        /// <param name="listBongChangeProduct">
        /// The list bong change product.
        /// </param>
        /// <param name="tile">
        /// The tiles.
        /// </param>
        /// <param name="newQty">
        /// The new qty.
        /// </param>
        private static void SetBongQty(List<TilesVM> listBongChangeProduct, ref TilesVM tile, decimal newQty)
        {
            // Any exception is logged and swallowed, so the caller goes on to set the quantity
            // even if the bong list was not updated.
            try
            {
                // Only lines already marked IsBonged produce bong changes.
                if (!tile.IsBonged)
                {
                    return;
                }

                var originalProduct = tile;

                // An unchanged quantity records nothing.
                if (newQty != tile.Quantity)
                {
                    // The bong list is keyed by RowNumberUuid, so a line without one gets a new
                    // Guid here, which stays on the tile.
                    if (originalProduct.RowNumberUuid == Guid.Empty)
                    {
                        originalProduct.RowNumberUuid = Guid.NewGuid();
                    }

                    // An existing entry for the row is reused, so later changes are still measured
                    // from the same BongQuantity.
                    var tempTileObjInBongList =
                        listBongChangeProduct.FirstOrDefault(m => m.RowNumberUuid == originalProduct.RowNumberUuid);
                    if (tempTileObjInBongList == null || !tempTileObjInBongList.BongQuantity.HasValue)
                    {
                        // The first change clones the tile and stores its current, old quantity as
                        // BongQuantity, which is the quantity already bonged.
                        tempTileObjInBongList = (TilesVM)tile.Clone();
                        tempTileObjInBongList.BongQuantity = tile.Quantity;
                        listBongChangeProduct.Add(tempTileObjInBongList);
                    }

                    // The entry's Quantity becomes the change from the bonged quantity, and the
                    // entry is marked as not bonged: bonged 2 raised to 5 gives 3.
                    if (newQty > 0 && tempTileObjInBongList.BongQuantity.Value > 0)
                    {
                        tempTileObjInBongList.IsBonged = false;
                        tempTileObjInBongList.Quantity = newQty - tempTileObjInBongList.BongQuantity.Value;
                    }
                    else if (newQty <= 0 && tempTileObjInBongList.BongQuantity.Value > 0)
                    {
                        // Dropping a positive bonged quantity to zero or below records its full
                        // reversal: bonged 2 set to 0 gives -2.
                        tempTileObjInBongList.IsBonged = false;
                        tempTileObjInBongList.Quantity = (-1) * tempTileObjInBongList.BongQuantity.Value;
                    }
                    else if (newQty > 0 && tempTileObjInBongList.BongQuantity.Value <= 0)
                    {
                        tempTileObjInBongList.IsBonged = false;
                        // Going from a bonged quantity of zero or less to a positive one: bonged
                        // -1 set to 2 gives 2 + 1 = 3.
                        tempTileObjInBongList.Quantity = newQty + tempTileObjInBongList.BongQuantity.Value * (-1);
                    }
                    else if (newQty < 0 && tempTileObjInBongList.BongQuantity.Value <= 0)
                    {
                        tempTileObjInBongList.IsBonged = false;
                        // When both are negative, bonged -1 set to -3 gives -2. When the new
                        // quantity is zero and the bonged one is not positive, none of these
                        // branches applies and the entry keeps its previous Quantity.
                        tempTileObjInBongList.Quantity = newQty - tempTileObjInBongList.BongQuantity.Value;
                    }

                    // A net change of zero, e.g. bonged 2 raised to 5 and then set back to 2,
                    // removes the entry and marks the tile as bonged again.
                    if (Math.Abs(tempTileObjInBongList.Quantity) == 0)
                    {
                        listBongChangeProduct.Remove(tempTileObjInBongList);
                        tile.IsBonged = true;
                    }
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("RestaurantSalesViewModel", "SetBongQty", ex.ToString());
            }
        }

        #endregion
    }
}
