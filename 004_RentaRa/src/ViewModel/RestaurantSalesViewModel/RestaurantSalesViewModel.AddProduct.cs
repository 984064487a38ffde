/*
 * Adds products to the restaurant basket and applies discounts to its lines. BaseAddProduct sends
 * open-price and weighed tiles to price or weight entry and adds the rest directly.
 * GetSameTileIfExists and the condiment helpers decide whether a tile matches an existing cart
 * line, comparing product, price flags, comment and condiments. ApplyDiscount and
 * ApplySmartWavesDiscount recompute each line's bill prices, totals, VAT and labels from a
 * fractional discount, then copy condiment tile prices back onto the parent's condiment models.
 * The SmartWaves path first snapshots the basket with SaveState. The remaining members are
 * bindable view properties that raise PropertyChanged only when the value changes.
 */
namespace RentaRa.ViewModel.RestaurantSalesViewModel
{
    #region Using Directives
    using Common;
    using Common.Enums;
    using Helpers;
    using Model;
    using Model.VM;
    using BriraDor;
    using SmartWaves;
    using Views;
    using Views.UserControls;

    using System;

    using System.Windows;
    using System.Collections.ObjectModel;
    using System.Collections.Generic;
    using System.Windows.Threading;
    using System.Linq;
    using System.Data;
    using System.Globalization;
    using GalaSoft.MvvmLight;
    using System.Windows.Controls;
    #endregion

    public partial class RestaurantSalesViewModel : ViewModelBase
    {
        #region Properties Declaration

        /// <summary>
        /// Snapshot of cloned basket tiles taken by SaveState before SmartWaves discounts are
        /// applied; each SaveState call replaces the whole list.
        /// </summary>
        private List<TilesVM> tempListTileProduct { get; set; }
        #endregion

        /// <summary>
        /// True only when the cart holds exactly as many condiment tiles pointing at this tile's
        /// CartIndexGuid as the tile has condiment models, and each model's tileAssosiationGuid
        /// matches one of those tiles. Example: a parent with two condiments and two linked
        /// condiment tiles whose guids both match returns true; a third linked tile makes the
        /// counts differ and returns false.
        /// </summary>
        private bool IsCondimentsForProductAlreadyInCart(TilesVM tile, List<TilesVM> collectionToSearch)
        {
            var condiments = collectionToSearch.Where(x => x.IsCondiment == true && x.CondimentParentCartIndexGuid == tile.CartIndexGuid).ToList<TilesVM>();

            // A count mismatch settles the answer before any guid is compared.
            if (condiments.Count != tile.ProductCondiments.Count)
            {
                return false;
            }
            else
            {
                foreach (var condiment in tile.ProductCondiments)
                {
                    bool exists = condiments.Any(x => x.CartIndexGuid == condiment.tileAssosiationGuid);

                    if (!exists)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// True when every condiment tile linked to this tile has the same quantity as the tile; a
        /// tile with no linked condiment tiles also gives true, because All over an empty list is
        /// true.
        /// </summary>
        private bool IsCondimentsInCartWithTheTileQuantity(TilesVM tile, List<TilesVM> collectionToSearch)
        {
            return GetTileProductCondiments(tile, collectionToSearch).All(x => x.Quantity == tile.Quantity);
        }

        /// <summary>
        /// Condiment tiles are linked to their parent through CondimentParentCartIndexGuid, which
        /// must equal the parent's CartIndexGuid; the result is a new list, empty when nothing
        /// matches.
        /// </summary>
        private List<TilesVM> GetTileProductCondiments(TilesVM tile, List<TilesVM> productCondimentTiles)
        {
            return productCondimentTiles.Where(x => x.IsCondiment == true && x.CondimentParentCartIndexGuid == tile.CartIndexGuid).ToList();
        }

        /// <summary>
        /// Returns a non-condiment line of the same product whose condiment names include every
        /// condiment name of the given tile; if there is none, it returns the given tile itself,
        /// not null.
        /// </summary>
        private TilesVM GetTileIfTileWithSameCondimentsExists(TilesVM tile, List<TilesVM> source)
        {
            TilesVM resultTile = tile;

            if (tile.ProductCondiments.Count > 0 && source.Count(tv => tv.IsCondiment == false) > 0)
            {
                foreach (var tilesWithCondiments in source.Where(tv => tv.IsCondiment == false && tv.ProductId == tile.ProductId && tv.ProductCondiments != null))
                {
                    // The match is by product name through a distinct Intersect, so a candidate
                    // with more condiments also matches. Example: tile [Cheese, Bacon] against
                    // candidate [Cheese, Bacon, Egg] intersects to 2, which equals 2, so the
                    // candidate is returned.
                    if (tile.ProductCondiments.Select(c => c.productName).Intersect(tilesWithCondiments.ProductCondiments.Select(c => c.productName)).Count() == tile.ProductCondiments.Count)
                    {
                        return tilesWithCondiments;
                    }
                }

                return resultTile;
            }

            return resultTile;
        }

        /// <summary>
        /// Finds an existing cart line that a newly added tile can merge into. Every branch
        /// requires the same product, a line that is not a condiment and whose price was not
        /// changed, and equal comments (two empty or null comments count as equal). Open-price
        /// tiles must also have the same incl-VAT price.
        /// </summary>
        private TilesVM GetSameTileIfExists(TilesVM tileProduct, List<TilesVM> source)
        {
            if (tileProduct.IsOpenPrice)
            {
                return source.FirstOrDefault(p => p.ProductId == tileProduct.ProductId && p.ProductPriceInclVat == tileProduct.ProductPriceInclVat && !p.IsTempPriceChanged && !p.IsPriceChanged && !p.IsCondiment && (p.ProductComment == tileProduct.ProductComment || (string.IsNullOrEmpty(p.ProductComment) && string.IsNullOrEmpty(tileProduct.ProductComment))));
            }
            else
            {
                if (tileProduct.IsHasExtra)
                {
                    TilesVM tile;

                    // Tiles with condiment models go through name-based condiment matching; that
                    // path returns the argument itself when nothing matches, so callers must
                    // compare the result with the argument and not only check for null.
                    if (tileProduct.ProductCondiments != null)
                    {
                        tile = GetTileIfTileWithSameCondimentsExists(tileProduct, source);
                    }
                    else
                    {
                        // Extras without condiments only merge into lines that also have no
                        // condiment models and are not connected to this same product id;
                        // FirstOrDefault yields null when none qualifies.
                        tile = source.FirstOrDefault(p => p.ProductId == tileProduct.ProductId && p.ConnectedProducts?.ConnectedProductId != tileProduct.ProductId && !p.IsTempPriceChanged && !p.IsPriceChanged && !p.IsCondiment && p.ProductCondiments == null && (p.ProductComment == tileProduct.ProductComment || (string.IsNullOrEmpty(p.ProductComment) && string.IsNullOrEmpty(tileProduct.ProductComment))));
                    }

                    if (tile == tileProduct)
                    {
                        return tileProduct;
                    }

                    return tile;
                }
                else
                {
                    // Plain products additionally skip lines carrying stacked price-rule discounts
                    // and lines flagged as coming from back-office order handling.
                    return source.FirstOrDefault(p => p.ProductId == tileProduct.ProductId && p.ConnectedProducts?.ConnectedProductId != tileProduct.ProductId && !p.IsTempPriceChanged && !p.IsPriceChanged && !p.IsCondiment && !p.IsStackOfPriceRulesDiscounts && (p.ProductComment == tileProduct.ProductComment || (string.IsNullOrEmpty(p.ProductComment) && string.IsNullOrEmpty(tileProduct.ProductComment))) && !p.IsFromBOOrderAndHandling);
                }
            }
        }

        /// <summary>
        /// Sets a user-entered price on an open-price tile and derives the other prices from it.
        /// </summary>
        private void ChangePriceForOpenPrice(TilesVM tile, decimal newPrice)
        {
            tile.ProductPriceInclVat = newPrice;

            // The expression reduces to newPrice divided by the VAT multiplier, rounded to 2
            // places away from zero. Example: 125 with multiplier 1.25 gives 100.00.
            tile.ProductPriceExclVat = Math.Round((newPrice - (newPrice - (newPrice / Convert.ToDecimal(tile.ProductVatRateMultiplier)))), 2, MidpointRounding.AwayFromZero);
            tile.ProductTakeAwayPriceExclVat = tile.ProductPriceExclVat;
            // The take-away incl price reuses the excl price with the take-away multiplier.
            // Example: 100.00 at 1.15 gives 115.00.
            tile.ProductTakeAwayPriceInclVat = Math.Round((tile.ProductTakeAwayPriceExclVat * (decimal)tile.ProductTakeAwayVatRateMultiplier), 2, MidpointRounding.AwayFromZero);

            // Bill prices follow the basket's take-away mode only, not the tile's own IsTakeAway
            // flag.
            if (SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode)
            {
                tile.BillUnitProductPriceInclVat = tile.ProductTakeAwayPriceInclVat;
                tile.BillUnitProductPriceExclVat = tile.ProductTakeAwayPriceExclVat;
            }
            else
            {
                tile.BillUnitProductPriceInclVat = newPrice;
                tile.BillUnitProductPriceExclVat = tile.ProductPriceExclVat;
            }
        }

        /// <summary>
        /// Zero quantities become 1 first, so every later step sees at least one unit; negative
        /// quantities are left as they are.
        /// </summary>
        private void BaseAddProduct(List<TilesVM> tileVmList)
        {
            foreach (var tile in tileVmList.Where(tile => tile.Quantity == decimal.Zero))
            {
                tile.Quantity = 1;
            }

            // Open-price tiles, and weighed tiles whose weight did not come from a barcode, need
            // user input; only the first of them is passed to EnterPriceOrWeight here.
            _productsToAddFromTile = tileVmList.Where(t => t.IsOpenPrice || (t.RequireWeight && !t.IsWeightFromBarcode)).ToList();
            if (_productsToAddFromTile.Count > 0) { EnterPriceOrWeight(_productsToAddFromTile.First()); }

            // This filter is the exact complement of the one above, further limited to active,
            // non-deleted tiles; weighed tiles with barcode weight are added directly.
            foreach (var item in tileVmList.Where(t => !t.IsOpenPrice && (!t.RequireWeight || (t.RequireWeight && t.IsWeightFromBarcode)) && t.IsActive && !t.IsDeleted))
            {
                AddTileAfterTileClick(item);
            }

            // Refresh runs once after all tiles are added, then the customer-facing secondary
            // screen is redrawn.
            SelectedBasketsViewModel.SelectedBasket.RefreshBasket();

            RefreshSecondaryScreen(EnumGeneric.CustomerDisplayMethod.ShowOrderDetailsOnSecondaryScreen);
        }

        /// <summary>
        /// Fails only when the basket total is zero or less, a return order number is set, and
        /// IsReturnPaymentValidation returns false; because of short-circuiting, that check runs
        /// only when the first two conditions hold.
        /// </summary>
        private bool PaymentValidation()
        {
            if (SelectedBasketsViewModel.SelectedBasket.TotalPay <= 0 && !string.IsNullOrEmpty(SelectedBasketsViewModel.SelectedBasket.ReturnOrderNumber) && !IsReturnPaymentValidation())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// discountValue is a fraction of the unit price (0.25 means 25%); zero exits without
        /// touching any line.
        /// </summary>
        private void ApplyDiscount(decimal discountValue)
        {
            if (discountValue == 0) return;

            // All lines are discounted first, so the second pass can read the new
            // BillUnitProductPriceInclVat of condiment tiles when it copies them onto their
            // parents.
            foreach (var tile in SelectedBasketsViewModel.SelectedBasket.ListTileProduct)
            {
                ApplyDiscountForTile(tile, discountValue);
            }

            foreach (var tile in SelectedBasketsViewModel.SelectedBasket.ListTileProduct)
            {
                UpdateTileCondimentsValue(tile, SelectedBasketsViewModel.SelectedBasket.ListTileProduct);
            }
        }

        /// <summary>
        /// Recomputes one line's bill prices, totals, VAT, label and discount fields. Gift cards,
        /// prefill vouchers, connected products marked not editable, and lines in a category that
        /// disallows discounts are left unchanged. A line with no connected product, or with no
        /// category, counts as discountable.
        /// </summary>
        private void ApplyDiscountForTile(TilesVM tile, decimal discountValue)
        {
            Categories category = GetTileCategory(tile);
            bool isPriceEditable = tile.ConnectedProducts?.IsEditable ?? true;

            if (!tile.IsGiftCard && !tile.IsPrefillVoucher && isPriceEditable)
            {
                if (category == null || !category.IsDiscountNotAllowed)
                {
                    // The discount is taken from the take-away price only when the basket is in
                    // take-away mode and the tile is take-away. Example: 0.10 of 99.95 is 9.995,
                    // which rounds away from zero to 10.00.
                    decimal unitProductDiscount = Math.Round(((SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode && tile.IsTakeAway) ? tile.ProductTakeAwayPriceInclVat : tile.ProductPriceInclVat) * discountValue, 2, MidpointRounding.AwayFromZero);
                    decimal unitProductPriceInclVat;
                    decimal unitProductPriceExclVat;

                    if (unitProductDiscount > 0)
                    {
                        // A positive discount clears the price-rule id and name and the customer
                        // group, each only when its module is active.
                        if (ModulesHandler.IsActivePriceRules)
                        {
                            tile.PriceRuleId = 0;
                            tile.PriceRuleName = string.Empty;
                        }

                        if (ModulesHandler.IsActiveCustomerDiscounts)
                        {
                            tile.CustomerGroupId = 0;
                        }

                        // Whole quantities count as that many discounts; fractional (weighed)
                        // quantities count as one. Example: quantity 3 with a 10.00 unit discount
                        // records 3 and 30.00; quantity 0.5 records 1 and 10.00.
                        ApplicationVariables.ObjCashSettlementModel.InsertZReportCounters(EnumCounterCodes.NumberOfDiscountsValue.ToString(), tile.Quantity % 1 == 0 ? Convert.ToInt32(tile.Quantity) : 1, UserInfoDTO.SellerId, Convert.ToDecimal(unitProductDiscount) * (tile.Quantity % 1 == 0 ? Convert.ToInt32(tile.Quantity) : 1));

                        unitProductPriceInclVat = ((SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode && tile.IsTakeAway) ? tile.ProductTakeAwayPriceInclVat : tile.ProductPriceInclVat) - unitProductDiscount;
                        // Combos get their excl-VAT price from the sales order model; other lines
                        // divide by the bill VAT multiplier and round to 2 places. Example: 89.95
                        // at 1.25 gives 71.96.
                        unitProductPriceExclVat = tile.IsCombo ? _salesOrderModel.GetExclVatPriceForParentCombo(tile.ProductId, unitProductPriceInclVat) : Math.Round(unitProductPriceInclVat - (unitProductPriceInclVat - (unitProductPriceInclVat / Convert
                  .ToDecimal(tile.BillProductVatRateMultiplier))), 2, MidpointRounding.AwayFromZero);
                    }
                    else
                    {
                        // Reached when the rounded discount is zero, for example 0.001 of 2.00
                        // rounds to 0.00; the undiscounted base prices are used.
                        unitProductPriceInclVat = (SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode && tile.IsTakeAway) ? tile.ProductTakeAwayPriceInclVat : tile.ProductPriceInclVat;
                        unitProductPriceExclVat = (SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode && tile.IsTakeAway) ? tile.ProductTakeAwayPriceExclVat : tile.ProductPriceExclVat;
                    }

                    tile.CartTotalProductPriceInclVat = tile.Quantity * unitProductPriceInclVat;
                    tile.CartTotalProductPriceExclVat = tile.Quantity * unitProductPriceExclVat;

                    // Both branches build the same quantity-times-price label; they differ only in
                    // StarText. After a positive discount with price rules active, PriceRuleName
                    // was cleared above, so the star shows alone.
                    if (unitProductDiscount > 0 || tile.IsPriceChanged || !string.IsNullOrWhiteSpace(tile.ProductComment))
                    {
                        tile.CartProductQuantityPriceLabel = tile.Quantity.ToString(CultureInfo.InvariantCulture).Trim() + TileHelper.GetWeightScale(tile, false) + " * " + unitProductPriceInclVat.ToString("N", CultureInfo.CurrentCulture);
                        tile.StarText = "*" + tile.PriceRuleName;
                    }
                    else
                    {
                        tile.CartProductQuantityPriceLabel = tile.Quantity.ToString(CultureInfo.InvariantCulture).Trim() + TileHelper.GetWeightScale(tile, false) + " * " + unitProductPriceInclVat.ToString("N", CultureInfo.CurrentCulture);
                        tile.StarText = string.Empty;
                    }

                    tile.UnitProductDiscount = unitProductDiscount;
                    // The stored percentage comes from the _discountPercentage field, not from
                    // discountValue.
                    tile.ProductDiscountPercentage = _discountPercentage;
                    // VAT is the line incl total minus that total divided by the bill multiplier.
                    // Example: 2 × 89.95 = 179.90, and 179.90 / 1.25 = 143.92, so VAT is 35.98.
                    tile.ProductVat = tile.Quantity * unitProductPriceInclVat - tile.Quantity * unitProductPriceInclVat / Convert.ToDecimal(tile.BillProductVatRateMultiplier);

                    // Bill prices are derived from ProductPriceInclVat or
                    // ProductTakeAwayPriceInclVat, not from the previous bill price, so a later
                    // call replaces an earlier discount instead of adding to it.
                    tile.BillUnitProductPriceInclVat = unitProductPriceInclVat;
                    tile.BillUnitProductPriceExclVat = unitProductPriceExclVat;
                }
            }
        }

        /// <summary>
        /// Copies each condiment tile's current bill unit price and discount percentage onto the
        /// matching ProductCondimentModel of the parent, matched by tileAssosiationGuid; tiles
        /// without condiment models are skipped.
        /// </summary>
        private void UpdateTileCondimentsValue(TilesVM tile, List<TilesVM> collectionToSearch)
        {
            if (tile.ProductCondiments == null) return;

            List<TilesVM> productCondimentTiles = GetTileProductCondiments(tile, collectionToSearch);
            if (productCondimentTiles == null) return;

            foreach (ProductCondimentModel condiment in tile.ProductCondiments)
            {
                TilesVM productCondimentTile = productCondimentTiles.FirstOrDefault(x => x.CartIndexGuid == condiment.tileAssosiationGuid);
                condiment.priceInclVat = productCondimentTile.BillUnitProductPriceInclVat;
                condiment.DiscountPercent = productCondimentTile.ProductDiscountPercentage;
            }
        }

        /// <summary>
        /// Applies a SmartWaves loyalty response to the basket. Global calculations become
        /// fractional basket discounts, and per-product calculations adjust matching lines.
        /// Afterwards it shows notices, refreshes the basket, and updates the visuals and the
        /// customer display.
        /// </summary>
        private void ApplySmartWavesDiscount(CampaignsInfo selectedCampaign, CalculateLoyaltyResponse response)
        {
            if (response?.Data == null)
            {
                return;
            }

            // Reset here and set true whenever a global or product discount is applied, so
            // afterwards it reports whether this response changed the basket.
            _smartWavesCalculationsApplied = false;

            // Save the current State in case of a failure
            SaveState(SelectedBasketsViewModel.SelectedBasket.ListTileProduct);

            List<AppliedLoyaltyPaymentCalculation> globalDiscounts = response.Data.GlobalAppliedLoyaltyPaymentCalculations;

            // THEN apply discount to the basket. (SW Total Discout)
            if (globalDiscounts != null)
            {
                // Lines in categories that disallow discounts are removed from the base, matching
                // the category check in ApplyDiscountForTile; a null category counts as
                // discountable.
                decimal totalBasketCost = SelectedBasketsViewModel.SelectedBasket.TotalPay - SelectedBasketsViewModel.SelectedBasket.ListTileProduct.Where(t => GetTileCategory(t) != null && GetTileCategory(t).IsDiscountNotAllowed).Sum(p => p.CartTotalProductPriceInclVat);
                foreach (var discount in globalDiscounts)
                {
                    // Converts the amount into a fraction of that base, capped at 1. Example: 50
                    // off a 200 base gives 0.25; 300 off gives 1.5, capped to 1, a full discount.
                    decimal discountValue = discount.Discount / totalBasketCost;

                    if (discountValue > 1)
                    {
                        discountValue = 1;
                    }

                    // Each global entry triggers a full ApplyDiscount pass, and each pass
                    // recomputes from base prices, so with several entries the last one decides
                    // the line prices.
                    ApplyDiscount(discountValue);
                    _smartWavesCalculationsApplied = true;
                }
            }
            else
            {
                // With no global calculations, a campaign that costs bonus points shows a modal
                // notice that the client lacks enough points.
                if (selectedCampaign.BonusPointsCost > 0)
                {
                    UcAlertMessageBox alert = new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgSWClientDoesNotHaveEnoughBonusPoints", "The client does not have enough bonus points."), true, "");
                    alert.ShowDialog();
                }
            }

            // THEN apply discount to the product (SW TilesDiscout)
            foreach (var swProduct in response.Data.Products)
            {
                // Non global discounts (product specific)
                var discount = swProduct.AppliedLoyaltyPaymentCalculations.FirstOrDefault(c => c.CampaignId == response.Data.ApplyLoyaltyCampaignIds.First());

                // Only the calculation for the first campaign id in ApplyLoyaltyCampaignIds is
                // used; products without one, or with a zero amount, are skipped.
                if (discount == null || discount.Discount == 0)
                    continue;

                int swProductId = CoreHelper.ConvertToInt(swProduct.ProductId);

                // The match needs the same product id, the same quantity, and no earlier
                // SmartWaves discount, so a line already discounted is not discounted twice.
                TilesVM productToDiscount = SelectedBasketsViewModel.SelectedBasket.ListTileProduct.FirstOrDefault(p => p.ProductId == swProductId && p.Quantity == swProduct.Quantity && !p.SWDiscountApplied);

                if (productToDiscount != null)
                {
                    // Covers the case where the discount equals the full unit price of a
                    // multi-unit line. Example: quantity 3 at 40 with a 40 discount drops to 2.
                    // AddNewTileProduct is called with quantity 2 and its returned tile is
                    // flagged, then the original is updated with quantity 1 and the 40 discount.
                    if (productToDiscount.Quantity > 1 && productToDiscount.BillUnitProductPriceInclVat == discount.Discount)
                    {
                        --productToDiscount.Quantity;
                        AddNewTileProduct(productToDiscount, SelectedBasketsViewModel.SelectedBasket.ListTileProduct, SelectedBasketsViewModel.SelectedBasket.ListComboProduct, SelectedBasketsViewModel.SelectedBasket.IsActiveReturnProductsMode, SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode, false, productToDiscount.Quantity).SWDiscountApplied = true;

                        UpdateListTileProduct(productToDiscount, discount.Discount, productToDiscount.BillUnitProductPriceInclVat, 1, productToDiscount.ProductDiscountPercentage, true, false, productToDiscount.ProductComment);
                    }
                    else
                    {
                        UpdateListTileProduct(productToDiscount, discount.Discount, productToDiscount.BillUnitProductPriceInclVat, productToDiscount.Quantity, productToDiscount.ProductDiscountPercentage, true, false, productToDiscount.ProductComment);
                    }

                    productToDiscount.SWDiscountApplied = true;
                    _smartWavesCalculationsApplied = true;
                }
            }

            // For punch-card campaigns, when the response reports loyalty earned on this purchase,
            // a notice names the first earned campaign.
            if (selectedCampaign.PunchcardTotalPunches > 0 && response.Data.EarnedLoyaltyThisPurchase != null && response.Data.EarnedLoyaltyThisPurchase.Count > 0)
            {
                UcAlertMessageBox alert = new UcAlertMessageBox(_langDataVM.GetLangDictValueWithParameters("msgFreeProductLoyalty", "Med neste kjøp kan du få et gratis produkt under '{0}' loyalitet ", response.Data.EarnedLoyaltyThisPurchase.First().CampaignName), true, "");
                alert.ShowDialog();
            }

            SelectedBasketsViewModel.SelectedBasket.RefreshBasket();
            UpdateRestaurantVisuals();
            RefreshSecondaryScreen(EnumGeneric.CustomerDisplayMethod.ShowOrderDetailsOnSecondaryScreen);

            // The external customer display gets the basket total as both of its amounts.
            if (PosHandler.UseCustomerDisplay)
            {
                CustomerDisplayHandler.SendToDisplay(SelectedBasketsViewModel.SelectedBasket.TotalPay, SelectedBasketsViewModel.SelectedBasket.TotalPay, false);
            }
        }

        /// <summary>
        /// Clones each tile one by one, so later changes to the basket tiles do not reach the
        /// snapshot through the same object references.
        /// </summary>
        private void SaveState(List<TilesVM> listTileProduct)
        {
            tempListTileProduct = new List<TilesVM>();

            foreach (var item in listTileProduct)
            {
                tempListTileProduct.Add((TilesVM)item.Clone());
            }
        }

        /// <summary>
        /// Refreshes the restaurant visuals, the secondary screen and, when enabled, the customer
        /// display from the basket as it currently stands.
        /// </summary>
        private void ReturnState()
        {
            UpdateRestaurantVisuals();
            RefreshSecondaryScreen(EnumGeneric.CustomerDisplayMethod.ShowOrderDetailsOnSecondaryScreen);

            if (PosHandler.UseCustomerDisplay)
            {
                CustomerDisplayHandler.SendToDisplay(SelectedBasketsViewModel.SelectedBasket.TotalPay, SelectedBasketsViewModel.SelectedBasket.TotalPay, false);
            }
        }

        /// <summary>
        /// The guard compares collection references, so assigning the same instance raises nothing;
        /// changes to items inside the collection are reported by ObservableCollection itself.
        /// </summary>
        public ObservableCollection<TilesVM> GetSearchProducts
        {
            get { return _GetSearchProductsProperty; }
            set
            {
                if (_GetSearchProductsProperty == value) { return; }
                _GetSearchProductsProperty = value;
                this.RaisePropertyChanged(GetSearchProductsPropertyName);
            }
        }

        /// <summary>
        /// The FolderId property.
        /// </summary>
        public int FolderId
        {
            get { return _FolderIdProperty; }
            set
            {
                if (_FolderIdProperty == value) { return; }
                _FolderIdProperty = value;
                this.RaisePropertyChanged(FolderIdPropertyName);
            }
        }

        /// <summary>
        /// The FolderName property.
        /// </summary>
        public string FolderName
        {
            get { return _FolderNameProperty; }
            set
            {
                if (_FolderNameProperty == value) { return; }
                _FolderNameProperty = value;
                this.RaisePropertyChanged(FolderNamePropertyName);
            }
        }

        /// <summary>
        /// The ParentFolderId property.
        /// </summary>
        public int ParentFolderId
        {
            get { return _ParentFolderIdProperty; }
            set
            {
                if (_ParentFolderIdProperty == value) { return; }
                _ParentFolderIdProperty = value;
                this.RaisePropertyChanged(ParentFolderIdPropertyName);
            }
        }

        /// <summary>
        /// The FolderX property.
        /// </summary>
        public int FolderX
        {
            get { return _FolderXProperty; }
            set
            {
                if (_FolderXProperty == value) { return; }
                _FolderXProperty = value;
                this.RaisePropertyChanged(FolderXPropertyName);
            }
        }

        /// <summary>
        /// The FolderY property.
        /// </summary>
        public int FolderY
        {
            get { return _FolderYProperty; }
            set
            {
                if (_FolderYProperty == value) { return; }
                _FolderYProperty = value;
                this.RaisePropertyChanged(FolderYPropertyName);
            }
        }

        /// <summary>
        /// Sets and gets the FolderColor property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string FolderColor
        {
            get
            {
                return _folderColor;
            }

            set
            {
                if (_folderColor == value) { return; }
                _folderColor = value;
                // Raised by its literal name, so renaming the property also requires updating this
                // string.
                RaisePropertyChanged("FolderColor");
            }
        }

        #region Property declarations

        /// <summary>
        /// Sets and gets the IsEnableCartButtons property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool IsEnableCartButtons
        {
            get
            {
                return _isEnableCartButtons;
            }

            set
            {
                // Set returns true only on a real change; only then is IsEnablePrintButtons
                // recomputed. Print stays enabled while a last terminal receipt string or a last
                // Verifone receipt exists, even when the cart buttons are disabled.
                if (Set("IsEnableCartButtons", ref _isEnableCartButtons, value))
                {
                    IsEnablePrintButtons = value || !string.IsNullOrEmpty(ApplicationVariables.LastTerminalReceipt) || ApplicationVariables.LastVerifoneReceipt != null;
                }
            }
        }

        /// <summary>
        /// Sets and gets the IsEnableBasketsHeader property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool IsEnableBasketsHeader
        {
            get
            {
                return _isEnableBasketsHeader;
            }

            set
            {
                Set<bool>(ref _isEnableBasketsHeader, value);
            }
        }

        /// <summary>
        /// Sets and gets the IsEnableTilesList property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool IsEnableTilesList
        {
            get
            {
                return _isEnableTilesList;
            }

            set
            {
                Set<bool>(ref _isEnableTilesList, value);
            }
        }

        /// <summary>
        /// Sets and gets the IsEnablePrintButtons property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool IsEnablePrintButtons
        {
            get
            {
                return _isEnablePrintButtons;
            }

            set
            {
                Set("IsEnablePrintButtons", ref _isEnablePrintButtons, value);
            }
        }

        /// <summary>
        /// The CartVat property.
        /// </summary>
        public decimal CartVat
        {
            get
            {
                // The stored value stays unrounded; readers get 2 places, rounded away from zero.
                // Example: 12.345 reads as 12.35.
                return Decimal.Round(_cartVatProperty, 2, MidpointRounding.AwayFromZero);
            }
            set
            {
                Set(nameof(CartVat), ref _cartVatProperty, value);
            }
        }

        /// <summary>
        /// The TotalPaid property.
        /// </summary>
        public string TotalPaid
        {
            get { return TotalPaidProperty; }
            set
            {
                if (TotalPaidProperty == value) { return; }
                TotalPaidProperty = value;
                this.RaisePropertyChanged(TotalPaidPropertyName);
            }
        }

        /// <summary>
        /// The ToPay property.
        /// </summary>
        public string ToPay
        {

            get { return _ToPayProperty; }
            set
            {
                if (_ToPayProperty == value) { return; }
                _ToPayProperty = value;
                this.RaisePropertyChanged(ToPayPropertyName);
            }
        }

        /// <summary>
        /// The CartProductChanged property.
        /// </summary>
        public bool CartProductChanged
        {
            get { return _CartProductChangedProperty; }
            set
            {
                if (_CartProductChangedProperty == value) { return; }
                _CartProductChangedProperty = value;
                this.RaisePropertyChanged(CartProductChangedPropertyName);
            }
        }

        /// <summary>
        /// The AddFromTiles property.
        /// </summary>
        public bool AddFromTiles
        {
            get { return _AddFromTilesProperty; }
            set
            {
                if (_AddFromTilesProperty == value) { return; }
                _AddFromTilesProperty = value;
                this.RaisePropertyChanged(AddFromTilesPropertyName);
            }
        }

        /// <summary>
        /// The EmptyMessageVisibility property.
        /// </summary>
        public string EmptyMessageVisibility
        {
            get { return _EmptyMessageVisibilityProperty; }
            set
            {
                if (_EmptyMessageVisibilityProperty == value) { return; }
                _EmptyMessageVisibilityProperty = value;
                this.RaisePropertyChanged(EmptyMessageVisibilityPropertyName);
            }
        }

        /// <summary>
        /// The IsPopupOpen property.
        /// </summary>
        public bool IsPopupOpen
        {
            get { return _IsPopupOpenProperty; }
            set
            {
                if (_IsPopupOpenProperty == value) { return; }
                _IsPopupOpenProperty = value;
                this.RaisePropertyChanged(IsPopupOpenPropertyName);
            }
        }

        /// <summary>
        /// The ProductPercentageDiscount property.
        /// </summary>
        public string ProductPercentageDiscount
        {
            get { return _ProductPercentageDiscountProperty; }
            set
            {
                if (_ProductPercentageDiscountProperty == value) { return; }
                _ProductPercentageDiscountProperty = value;
                this.RaisePropertyChanged(ProductPercentageDiscountPropertyName);
            }
        }

        #region property declaration

        /// <summary>
        /// The IsEnableSearchUpButton property.
        /// </summary>
        public bool IsEnableSearchUpButton
        {
            get { return _IsEnableSearchUpButtonProperty; }
            set
            {
                if (_IsEnableSearchUpButtonProperty == value) { return; }
                _IsEnableSearchUpButtonProperty = value;
                this.RaisePropertyChanged(IsEnableSearchUpButtonPropertyName);
            }
        }

        /// <summary>
        /// The IsEnableSearchDownButton property.
        /// </summary>
        public bool IsEnableSearchDownButton
        {
            get { return _IsEnableSearchDownButtonProperty; }
            set
            {
                if (_IsEnableSearchDownButtonProperty == value) { return; }
                _IsEnableSearchDownButtonProperty = value;
                this.RaisePropertyChanged(IsEnableSearchDownButtonPropertyName);
            }
        }

        /// <summary>
        /// The IsVisibleSearchNavigationButton property.
        /// </summary>
        public string IsVisibleSearchNavigationButton
        {
            get { return _IsVisibleSearchNavigationButtonProperty; }
            set
            {
                if (_IsVisibleSearchNavigationButtonProperty == value) { return; }
                _IsVisibleSearchNavigationButtonProperty = value;
                this.RaisePropertyChanged(IsVisibleSearchNavigationButtonPropertyName);
            }
        }

        #endregion

        #endregion
    }
}
