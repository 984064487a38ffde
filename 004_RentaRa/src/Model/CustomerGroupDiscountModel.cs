/*
 * Applies or removes a customer group's percentage discount on sales tiles.
 * CheckForCustomerGroupDiscount narrows the tiles, then loads the customer's group, its discount
 * rows and the categories that bar discounts. For each tile it prefers a product row to a
 * category-wide row and passes the result to SetUnitPrice, which stores UnitProductDiscount and
 * recomputes prices through SetQuantity. Tiles are changed in place and the same list is returned;
 * errors are logged and not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RentaRa.Common;
using RentaRa.Model.VM;

namespace RentaRa.Model
{
    /// <summary>
    /// The discount a customer group gets (CustomerGroupDiscounts): a percent on a product, or on the products of a category
    /// that allows discounts.
    /// </summary>
    public class CustomerGroupDiscountModel
    {
        /// <summary>
        /// Gives the basket lines (or those of the product of tileToCheck) the discount of the customer's group, or takes it
        /// away when the customer leaves the basket (isRemoveCustomerGroup) or the group gives none.
        /// </summary>
        public List<TilesVM> CheckForCustomerGroupDiscount(List<TilesVM> tiles, Guid customerUuid, bool isTakeAway, bool isRemoveCustomerGroup, TilesVM tileToCheck = null)
        {
            try
            {
                // Gift cards, prefill vouchers, credit notes and manually priced lines never gain
                // or lose a group discount. With tileToCheck, every line of that product is
                // checked, not only that one line.
                var tilesToCheck = tiles.Where(t => !t.IsGiftCard && !t.IsPrefillVoucher && !t.IsCreditNote && !t.IsPriceChanged
                    && (tileToCheck == null || t.ProductId == tileToCheck.ProductId)).ToList();
                if (!tilesToCheck.Any())
                {
                    return tiles;
                }

                // When the group is being removed or no customer is given, these stay empty and
                // every tile takes the removal branch.
                int? customerGroupId = null;
                var discounts = new List<BriraDor.CustomerGroupDiscounts>();
                var categoriesWithoutDiscount = new List<int>();
                if (!isRemoveCustomerGroup && customerUuid != Guid.Empty)
                {
                    using (var baseDA = new BaseDA())
                    {
                        // The result is null both when the customer is missing and when it has no
                        // group; either way no discounts load.
                        customerGroupId = baseDA.PTDB.Customers.Where(c => c.CustomerUuid == customerUuid).Select(c => c.CustomerGroupId).FirstOrDefault();
                        if (customerGroupId.HasValue)
                        {
                            discounts = baseDA.PTDB.CustomerGroupDiscounts.Where(d => d.CustomerGroupId == customerGroupId.Value && !d.IsDeleted).ToList();
                            categoriesWithoutDiscount = baseDA.PTDB.Categories.Where(c => c.IsDiscountNotAllowed).Select(c => c.CategoryId).ToList();
                        }
                    }
                }

                foreach (var tile in tilesToCheck)
                {
                    // A blocked category overrides even a product-specific row. Otherwise a
                    // product row wins, and category rows count only when their ProductId is null.
                    var discount = categoriesWithoutDiscount.Contains(tile.CategoryId) ? null
                        : discounts.FirstOrDefault(d => d.ProductId == tile.ProductId) ?? discounts.FirstOrDefault(d => d.ProductId == null && d.CategoryId == tile.CategoryId);
                    if (discount == null)
                    {
                        // Only tiles that carry a group discount are reset; the reset also zeroes
                        // the percentage and the unit discount.
                        if (tile.CustomerGroupId.HasValue || tile.CustomerGroupProductDiscount > 0)
                        {
                            tile.CustomerGroupId = null;
                            tile.CustomerGroupProductDiscount = 0;
                            tile.ProductDiscountPercentage = 0;
                            SetUnitPrice(tile, 0, isTakeAway);
                        }

                        continue;
                    }

                    // A negative percent counts as positive and anything above 100 is capped, so
                    // 120 becomes 100 and the price never goes below zero.
                    decimal percent = Math.Min(Math.Abs(discount.DiscountPercent), 100);
                    decimal price = isTakeAway && tile.IsTakeAway ? tile.ProductTakeAwayPriceInclVat : tile.ProductPriceInclVat;
                    // Rounding is to cents, away from zero: a price of 49.90 at 15% gives 7.485,
                    // stored as 7.49.
                    decimal unitDiscount = Math.Round(price * percent / 100, 2, MidpointRounding.AwayFromZero);
                    tile.CustomerGroupId = customerGroupId;
                    tile.CustomerGroupProductDiscount = unitDiscount;
                    tile.ProductDiscountPercentage = percent;
                    // The group discount replaces any price rule on the line.
                    tile.PriceRuleId = 0;
                    tile.PriceRuleName = string.Empty;
                    SetUnitPrice(tile, unitDiscount, isTakeAway);
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("CustomerGroupDiscountModel", "CheckForCustomerGroupDiscount", ex.ToString(), "");
            }

            return tiles;
        }

        /// <summary>
        /// Uses the same price rule as SetPrices in CampaignsModel. With a discount of 0 (removal),
        /// the stored excl-VAT price is used instead of a derived one.
        /// </summary>
        private static void SetUnitPrice(TilesVM tile, decimal unitDiscount, bool isTakeAway)
        {
            bool isTakeAwaySale = isTakeAway && tile.IsTakeAway;
            decimal priceInclVat = (isTakeAwaySale ? tile.ProductTakeAwayPriceInclVat : tile.ProductPriceInclVat) - unitDiscount;
            decimal priceExclVat = unitDiscount > 0 && tile.BillProductVatRateMultiplier > 0
                ? Math.Round(priceInclVat / Convert.ToDecimal(tile.BillProductVatRateMultiplier), 2, MidpointRounding.AwayFromZero)
                : isTakeAwaySale ? tile.ProductTakeAwayPriceExclVat : tile.ProductPriceExclVat;
            // The discount is stored on the tile so that later repricing, such as campaign
            // SetPrices subtracting UnitProductDiscount, keeps it.
            tile.UnitProductDiscount = unitDiscount;
            tile.SetQuantity(tile.Quantity, priceInclVat, priceExclVat, unitDiscount, tile.ProductComment);
        }
    }
}
