using RentaRa.Common;
using RentaRa.Model.VM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RentaRa.ViewModel.RestaurantSalesViewModel.Helpers
{
    public static class ComboProductsHelper
    {
        /// <summary>
        /// This is used when quantity is chanced manually by user in tile showed in combo
        /// </summary>
        public static void SetComboBongQty(ref List<TilesVM> listBongChangeProduct, ref TilesVM tile, decimal newQty, TilesVM parentTile)
        {
            try
            {
                //if it is not bonged, it does not exist in listBongChangeProduct, so no need to perform this method
                if (!tile.IsBonged) return;

                TilesVM originalProduct = tile;

                if (newQty == tile.Quantity / tile.ComboChildQuantity) return;

                if (originalProduct.RowNumberUuid == Guid.Empty)
                {
                    originalProduct.RowNumberUuid = Guid.NewGuid();
                }

                var tileFromBongList = listBongChangeProduct.FirstOrDefault(m => m.RowNumberUuid == originalProduct.RowNumberUuid);

                //if there is no similar tile in BongList we need to create it, otherwise (if exists) we process it
                if (tileFromBongList == null || !tileFromBongList.BongQuantity.HasValue)
                {
                    //if we come here, it means that bong list does not contain tile that we clicked on +
                    //that's why we take this tile and use it to create bong list, but in this case we remove "bonged" status from tile
                    tileFromBongList = (TilesVM)tile.Clone();
                    tileFromBongList.BongQuantity = tile.ComboChildQuantity;
                    tileFromBongList.Quantity = tile.Quantity;
                    tileFromBongList.ComboChildQuantity = tile.ComboChildQuantity;
                    tileFromBongList.LineNumber = parentTile.LineNumber;
                    listBongChangeProduct.Add(tileFromBongList);
                }

                if (newQty > 0 && tileFromBongList.BongQuantity.Value > 0)
                {
                    tileFromBongList.IsBonged = false;
                    tileFromBongList.ComboChildQuantity = newQty * tile.Quantity - tileFromBongList.BongQuantity.Value;
                }
                else if (newQty <= 0 && tileFromBongList.BongQuantity.Value > 0)
                {
                    tileFromBongList.IsBonged = false;
                    tileFromBongList.ComboChildQuantity = -1 * tileFromBongList.BongQuantity.Value;
                }
                else if (newQty > 0 && tileFromBongList.BongQuantity.Value <= 0)
                {
                    tileFromBongList.IsBonged = false;
                    tileFromBongList.ComboChildQuantity = newQty * tile.Quantity + tileFromBongList.BongQuantity.Value * (-1);
                }
                else if (newQty < 0 && tileFromBongList.BongQuantity.Value <= 0)
                {
                    tileFromBongList.IsBonged = false;
                    tileFromBongList.ComboChildQuantity = newQty * tile.Quantity - tileFromBongList.BongQuantity.Value;
                }

                if (tileFromBongList.Quantity == 0)
                {
                    listBongChangeProduct.Remove(tileFromBongList);
                    tile.IsBonged = true;
                }
            }
            catch (Exception exception)
            {
                AppLog.Error(nameof(ComboProductsHelper), nameof(SetComboBongQty), exception.Message, "");
            }
        }
    }
}
