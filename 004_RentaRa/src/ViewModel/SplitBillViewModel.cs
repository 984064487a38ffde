/*
 * Applies a fractional discount to one cart tile and refreshes a tile's condiment entries from a
 * list of tiles. ApplyDiscountForTile chooses the takeaway or regular incl-VAT price, rounds the
 * unit discount, records a Z-report counter, derives the excl-VAT price, then writes totals, the
 * price label, VAT and per-unit bill prices back onto the tile. It reads the shared
 * _discountPercentage field and uses _salesOrderModel for combo products.
 * UpdateTileCondimentsValue copies bill prices and discount percentages from the condiment tiles
 * linked to the parent tile by cart GUID.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Newtonsoft.Json;
using RentaRa.Common;
using RentaRa.Common.Extensions;
using RentaRa.Model;
using RentaRa.Model.VM;
using TelreVo;
using RentaRa.ViewModel.RestaurantSalesViewModel.Helpers;
using BriraDor;

namespace RentaRa.ViewModel
{
    public partial class SplitBillViewModel : ViewModelBase
    {
        /// <summary>
        /// When true, tiles flagged IsTakeAway are priced from their takeaway prices instead of
        /// their regular prices throughout the discount calculation.
        /// </summary>
        internal bool IsActiveTakeAwayMode;

        public int SellerId { get; set; }


        /// <summary>
        /// Method to apply discount for tiles which are counted for discounts
        /// </summary>
        /// <param name="tile">Returns the ViewModel instance as TilesVM, of the tile</param>
        /// <param name="discountValue">Percentage Value Convert into decimal</param>
        private void ApplyDiscountForTile(TilesVM tile, decimal discountValue)
        {
            // A null category counts as allowing discounts, as the check below shows.
            var pCategory = tile.GetTileCategory();

            //if the tile is gift card or prefill voucher, then its category should not get any discount
            if (tile.IsGiftCard == false && tile.IsPrefillVoucher == false)
            {
                if (pCategory == null || !pCategory.IsDiscountNotAllowed)
                {
                    // discountValue is a fraction, so 12.50 * 0.10 gives 1.25, and 12.35 * 0.10 =
                    // 1.235 rounds away from zero to 1.24.
                    var productDiscount =
                       System.Math.Round((((IsActiveTakeAwayMode && tile.IsTakeAway) ? tile.ProductTakeAwayPriceInclVat : tile.ProductPriceInclVat) * discountValue), 2, MidpointRounding.AwayFromZero);
                    decimal productPriceInclVat;
                    productPriceInclVat = 0;
                    decimal productPriceExcVat;
                    productPriceExcVat = 0;
                    // If the rounded discount is zero or less, the tile keeps its stored incl and
                    // excl unit prices and no counter is recorded.
                    if (productDiscount > 0)
                    {
                        // A real discount replaces any price rule or customer group pricing, so
                        // those links are cleared on the tile.
                        if (ModulesHandler.IsActivePriceRules)
                        {
                            tile.PriceRuleId = 0;
                            tile.PriceRuleName = string.Empty;
                        }

                        if (ModulesHandler.IsActiveCustomerDiscounts)
                        {
                            tile.CustomerGroupId = 0;
                        }

                        // The counter count is the quantity when it is whole and 1 for fractional
                        // quantities, so quantity 3 at 1.25 gives count 3 and value 3.75, while
                        // quantity 0.5 gives count 1 and value 1.25.
                        ApplicationVariables.ObjCashSettlementModel.InsertZReportCounters(
                            RentaRa.Common.Enums.EnumCounterCodes.NumberOfDiscountsValue.ToString(),
                            ((tile.Quantity % 1 == 0) ? (int)tile.Quantity : 1), UserInfoDTO.SellerId, Convert.ToDecimal(productDiscount) * ((tile.Quantity % 1 == 0) ? (int)tile.Quantity : 1));

                        productPriceInclVat = ((IsActiveTakeAwayMode && tile.IsTakeAway) ? tile.ProductTakeAwayPriceInclVat : tile.ProductPriceInclVat) -
                                                   productDiscount;

                        if (tile.IsCombo)
                        {
                            productPriceExcVat = _salesOrderModel.GetExclVatPriceForParentCombo(tile.ProductId, productPriceInclVat);
                        }
                        else
                        {
                            // The expression reduces to the incl-VAT price divided by the VAT
                            // multiplier, so 11.25 / 1.25 = 9.00 after rounding to two decimals.
                            productPriceExcVat =
                            Math.Round(
                                (productPriceInclVat -
                                 (productPriceInclVat -
                                  (productPriceInclVat / Convert.ToDecimal(tile.BillProductVatRateMultiplier)))), 2, MidpointRounding.AwayFromZero);
                        }
                    }
                    else
                    {
                        productPriceInclVat = IsActiveTakeAwayMode && tile.IsTakeAway
                                                  ? tile.ProductTakeAwayPriceInclVat
                                                  : tile.ProductPriceInclVat;
                        productPriceExcVat = IsActiveTakeAwayMode && tile.IsTakeAway
                                                  ? tile.ProductTakeAwayPriceExclVat
                                                  : tile.ProductPriceExclVat;
                    }

                    // Line totals are quantity times the unit prices and are not rounded again.
                    tile.CartTotalProductPriceInclVat = tile.Quantity * productPriceInclVat;
                    tile.CartTotalProductPriceExclVat = tile.Quantity * productPriceExcVat;

                    // Both branches build the same quantity-times-price label; only StarText
                    // differs, showing a star plus the price rule name when the line is
                    // discounted, repriced or commented.
                    if (productDiscount > 0 || tile.IsPriceChanged || !string.IsNullOrWhiteSpace(tile.ProductComment))
                    {
                        tile.CartProductQuantityPriceLabel = tile.Quantity.ToString().Trim() +
                                                             TileHelper.GetWeightScale(tile, false) + " * " +
                                                             productPriceInclVat.ToString("N", CultureInfo.CurrentCulture);
                        tile.StarText = "*" + tile.PriceRuleName;
                    }
                    else
                    {
                        tile.CartProductQuantityPriceLabel = tile.Quantity.ToString().Trim() +
                                                             TileHelper.GetWeightScale(tile, false) + " * " +
                                                             productPriceInclVat.ToString("N", CultureInfo.CurrentCulture);
                        tile.StarText = string.Empty;

                    }
                    tile.UnitProductDiscount = productDiscount;

                    // The tile gets the shared _discountPercentage field, not the discountValue
                    // argument.
                    tile.ProductDiscountPercentage = _discountPercentage;
                    // Line VAT is the incl-VAT total minus that total divided by the multiplier,
                    // so 2 * 11.25 = 22.50 gives 22.50 - 18.00 = 4.50, unrounded.
                    tile.ProductVat = tile.Quantity * productPriceInclVat - ((tile.Quantity * productPriceInclVat) / Convert.ToDecimal(tile.BillProductVatRateMultiplier));
                    tile.BillUnitProductPriceInclVat = productPriceInclVat;
                    tile.BillUnitProductPriceExclVat = productPriceExcVat;
                }
            }
        }

        /// <summary>
        /// Get the Condiment Values from MenuTileCollection
        /// </summary>
        /// <param name="tile">tilesVM object, where the Condiments should be updated</param>
        /// <param name="collectionToSearch">MenuTileCollection, from where the condiment values needs to be picked</param>
        private void UpdateTileCondimentsValue(TilesVM tile, List<TilesVM> collectionToSearch)
        {
            // Tiles without condiments are left unchanged.
            if (tile.ProductCondiments == null)
            {
                return;
            }

            // Narrows the search to condiment tiles whose parent GUID is this tile's cart GUID.
            var condimentsToBeSearched = collectionToSearch.Where(x => x.IsCondiment && x.CondimentParentCartIndexGuid == tile.CartIndexGuid).ToList();
            foreach (var condiment in tile.ProductCondiments)
            {
                // Each condiment entry is matched to its tile by association GUID and takes that
                // tile's bill unit price and discount percentage.
                var defaultTile =
                    condimentsToBeSearched.FirstOrDefault(
                        x => x.CartIndexGuid == condiment.tileAssosiationGuid);
                condiment.priceInclVat = defaultTile.BillUnitProductPriceInclVat;
                condiment.DiscountPercent = defaultTile.ProductDiscountPercentage;
            }

        }

        /// <summary>
        /// Used only to derive the excl-VAT price of combo products.
        /// </summary>
        private SalesOrderModel _salesOrderModel;
        /// <summary>
        /// Percentage copied onto each discounted tile as ProductDiscountPercentage.
        /// </summary>
        private decimal _discountPercentage;
    }
}
