/*
 * Prepares basket lines for display and restore. It numbers new lines after the highest existing
 * number, picks the weight unit shown after a quantity, and rebuilds each main line's condiment
 * list on tiles restored from parked or held orders. Parked orders link condiments by the parent's
 * row id, while held orders link them by cart index.
 */
using RentaRa.Common;
using RentaRa.Model.VM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RentaRa.ViewModel.RestaurantSalesViewModel.Helpers
{
    public static class TileHelper
    {
        public static int GetNextLineNumber(this ILineNumbered numberedItem, IEnumerable<ILineNumbered> listNumbered, List<GiftCardsVM> giftCard = null)
        {
            // A line that already has a number keeps it, so calling this again never renumbers it.
            if (numberedItem.LineNumber != null)
            {
                return numberedItem.LineNumber.Value;
            }

            var listNumberedItems = listNumbered.ToList();
            if (listNumberedItems.Any())
            {
                // Unnumbered lines count as 0 and gift cards push the number further. Example:
                // lines numbered 1 and 3 plus two gift cards give 3 + 1 + 2 = 6.
                return listNumberedItems.Max(m => m.LineNumber ?? 0) + 1 + (giftCard?.Count ?? 0);
            }
            else
            {
                return 1;
            }
        }

        public static string GetWeightScale(this TilesVM tile, bool isReturn = false)
        {
            try
            {
                // On returns the stored unit is shown even when the scale module is off or the
                // product needs no weight.
                if (isReturn && !string.IsNullOrWhiteSpace(tile.WeightUnit))
                {
                    return tile.WeightUnit;
                }
                return ModulesHandler.IsActiveProductScale
                       && tile != null
                       && tile.RequireWeight
                       && !string.IsNullOrWhiteSpace(tile.WeightUnit)
                       ? tile.WeightUnit
                       : string.Empty;
            }
            catch (Exception exception)
            {
                // A failure gives an empty suffix, so the quantity label is still built.
                AppLog.Error(nameof(TileHelper), nameof(GetWeightScale), exception.Message, "");
                return string.Empty;
            }
        }

        public static void FillParkedOrderWithCondiments(this List<TilesVM> tiles)
        {
            var listCondiments = tiles.Where(p => p.IsCondiment && p.ProductCondimentParentRowNumberUuid != null).ToList();
            foreach (var tilesVm in tiles.Where(p => !p.IsCondiment).ToList())
            {
                var products = listCondiments.Where(x => x.ProductCondimentParentRowNumberUuid == tilesVm.RowNumberUuid).ToList();
                // Each main line gets a new list, replacing any condiments it held before.
                tilesVm.ProductCondiments = new List<ProductCondimentModel>();
                foreach (var productDto in products)
                {
                    tilesVm.ProductCondiments.Add(new ProductCondimentModel(productDto));
                }

                // Condiments are re-linked by the parent's cart index, which MoveTile uses to find
                // a line's condiments.
                products.ForEach(x => { x.CondimentParentCartIndexGuid = tilesVm.CartIndexGuid; });
            }
        }

        public static void FillHoldOrderWithCondiments(this List<TilesVM> tiles)
        {
            var listCondiments = tiles.Where(p => p.IsCondiment && p.CondimentParentCartIndexGuid != null).ToList();
            foreach (var t in tiles.Where(p => !p.IsCondiment).ToList())
            {
                var products = listCondiments?.Where(x => x.CondimentParentCartIndexGuid == t.CartIndexGuid).ToList();
                t.ProductCondiments = new List<ProductCondimentModel>();
                foreach (var productDto in products)
                {
                    t.ProductCondiments.Add(new ProductCondimentModel(productDto));
                }
            }
        }
    }
}
