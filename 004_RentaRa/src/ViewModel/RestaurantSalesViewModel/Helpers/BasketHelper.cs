using GalaSoft.MvvmLight.Command;
using RentaRa.Common;
using RentaRa.Common.Enums;
using RentaRa.Model;
using RentaRa.Model.VM;
using RentaRa.ViewModel.Basket;
using RentaRa.ViewModel.ViewModel;
using TelreVo;
using TelreVo.DTO;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;

namespace RentaRa.ViewModel.RestaurantSalesViewModel.Helpers
{
    public static class BasketHelper
    {
        public static decimal GetTotalGiftCardSum(this BasketViewModel basketViewModel)
        {
            return basketViewModel.ListTileProduct.Where(x => x.IsGiftCard).Sum(x => x.ProductPriceExclVat * x.Quantity);
        }

        public static decimal GetTotalPrefillVoucherSum(this BasketViewModel basketViewModel)
        {
            return basketViewModel.ListTileProduct.Where(x => x.IsPrefillVoucher).Sum(x => x.ProductPriceExclVat * x.Quantity);
        }

        public static void AddTilesFromReturnOrderToBasket(this BasketViewModel basketViewModel, OrderInfoClass returnOrderInfo)
        {
            Guid comboCartIndexGuid = new Guid();
            foreach (OrderDetailsDTO orderDetail in returnOrderInfo.order_info.order_details)
            {
                TilesVM tile = new TilesVM(orderDetail);
                if (tile.UnitProductDiscount > 0)
                {
                    tile.CartProductQuantityPriceLabel = (-orderDetail.quantity).ToString("G29").Trim() + TileHelper.GetWeightScale(tile, true) + " * " + tile.BillUnitProductPriceInclVat.ToString("N", CultureInfo.CurrentCulture);
                    tile.StarText = "*";
                }
                else
                {
                    tile.CartProductQuantityPriceLabel = (-orderDetail.quantity).ToString("G29").Trim() + TileHelper.GetWeightScale(tile, true) + " * " + tile.BillUnitProductPriceInclVat.ToString("N", CultureInfo.CurrentCulture);
                    tile.StarText = string.Empty;
                }
                if (orderDetail.cartIndexUuid.HasValue)
                {
                    tile.CartIndexGuid = orderDetail.cartIndexUuid.Value;
                }
                else
                {
                    if (!orderDetail.isCombo && orderDetail.comboParentProductId.HasValue)
                    {
                        tile.CartIndexGuid = comboCartIndexGuid;
                    }
                    else
                    {
                        comboCartIndexGuid = Guid.NewGuid();
                        tile.CartIndexGuid = comboCartIndexGuid;
                    }
                }
                if (!orderDetail.comboParentProductId.HasValue)
                {
                    tile.LineNumber = tile.GetNextLineNumber(basketViewModel.ListTileProduct);
                    basketViewModel.AddTile(tile);
                }
                else
                {
                    basketViewModel.AddComboTile(tile);
                }
            }
            basketViewModel.RefreshBasket();
        }

        public static int DeleteConnectedProduct(this BasketViewModel basketViewModel, TilesVM staticTilesVm, ref List<TilesVM> listBongChangeProduct)
        {
            int numberOfRemovedProducts = staticTilesVm.IsConnectedProducts ? 0 : 1;
            try
            {
                List<TilesVM> connectedTiles = basketViewModel.ListTileProduct.Where(m => m.ConnectedProducts?.ParentCartIndexGuid == staticTilesVm.CartIndexGuid).ToList();
                foreach (var tile in connectedTiles)
                {
                    basketViewModel.ListTileProduct.Remove(tile);
                    basketViewModel.RefreshBasket();
                    LanguageDataViewModel languageDataViewModel = new LanguageDataViewModel();
                    ApplicationVariables.ObjCashSettlementModel.InsertZReportCounters(EnumCounterCodes.NumberOfDeletedProductsValue.ToString(), 1, UserInfoDTO.SellerId, Convert.ToDecimal(tile.BillUnitProductPriceInclVat));
                    ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), languageDataViewModel.GetLangDictValue(EnumJournalEventText.JournalProductRemovedFromCart.ToString(), "Product is removed from cart.") + " " + languageDataViewModel.GetLangDictValue("ProductId", "Product Id") + ": " + staticTilesVm.ProductId + ", " + languageDataViewModel.GetLangDictValue("lblProductName", "Product Name") + ": " + tile.ProductName, UserInfoDTO.SellerId);

                    TilesVM TilesVM = tile;
                    RemoveFromBongList(ref listBongChangeProduct, ref TilesVM);
                }
                numberOfRemovedProducts = connectedTiles.Count > 0 ? numberOfRemovedProducts + connectedTiles.Count : numberOfRemovedProducts;
            }
            catch (Exception exception)
            {
                AppLog.Error(nameof(BasketHelper), nameof(DeleteConnectedProduct), exception.ToString(), "");
            }
            return numberOfRemovedProducts;
        }

        public static void RemoveFromBongList(ref List<TilesVM> listBongChangeProduct, ref TilesVM tile)
        {
            try
            {
                //if it is not bonged, it does not exist in listBongChangeProduct, so no need to perform this method
                if (!tile.IsBonged) return;

                TilesVM originalProduct = tile;

                if (tile.RowNumberUuid == Guid.Empty)
                {
                    tile.RowNumberUuid = Guid.NewGuid();
                }

                var tileFromBongList = listBongChangeProduct.FirstOrDefault(m => m.RowNumberUuid == originalProduct.RowNumberUuid);

                //if there is no similar tile in BongList we need to create it, otherwise (if exists) we process it
                if (tileFromBongList == null)
                {
                    //if we come here, it means that bong list does not contain tile that we clicked on +
                    //that's why we take this tile and use it to create bong list, but in this case we remove "bonged" status from tile
                    tileFromBongList = tile;
                    tileFromBongList.IsBonged = false;
                    listBongChangeProduct.Add(tileFromBongList);
                }

                tileFromBongList.Quantity = -1 * (tileFromBongList.BongQuantity != null && tileFromBongList.BongQuantity > 0 ? tileFromBongList.BongQuantity.Value : tileFromBongList.Quantity);
            }
            catch (Exception exception)
            {
                AppLog.Error(nameof(RestaurantSalesViewModel), nameof(RemoveFromBongList), exception.ToString(), "");
            }
        }

        public static void RemoveComboFromBongList(ref List<TilesVM> listBongChangeProduct, ref List<TilesVM> listComboChangeProduct, ref TilesVM tile)
        {
            try
            {
                foreach (var item in listComboChangeProduct)
                {
                    //if it is not bonged, it does not exist in listBongChangeProduct, so no need to perform this method
                    if (!item.IsBonged) continue;
                    if (item.RowNumberUuid == Guid.Empty)
                    {
                        item.RowNumberUuid = Guid.NewGuid();
                    }
                    var itemBongList = listBongChangeProduct.FirstOrDefault(m => m.RowNumberUuid == item.RowNumberUuid);
                    //if there is no similar tile in itemBongList we need to create it, otherwise (if exists) we process it
                    if (itemBongList == null)
                    {
                        //if we come here, it means that bong list does not contain tile that we clicked on +
                        //that's why we take this tile and use it to create bong list, but in this case we remove "bonged" status from tile
                        itemBongList = item;
                        itemBongList.IsBonged = false;
                        itemBongList.LineNumber = tile.LineNumber;
                        itemBongList.BongQuantity = item.ComboChildQuantity;
                        itemBongList.Quantity = item.Quantity;
                        itemBongList.ComboChildQuantity = item.ComboChildQuantity;
                        listBongChangeProduct.Add(itemBongList);
                    }
                    var productName = itemBongList.ProductName;
                    itemBongList.ComboChildQuantity = -1 * (itemBongList.BongQuantity == null ? itemBongList.Quantity : itemBongList.BongQuantity.Value);
                }
            }
            catch (Exception exception)
            {
                AppLog.Error(nameof(RestaurantSalesViewModel), nameof(RemoveComboFromBongList), exception.ToString(), "");
            }
        }

        public static void RemoveComboFromBongList(ref List<TilesVM> listBongChangeProduct, ref TilesVM tile)
        {
            try
            {
                var item = tile;
                if (item.RowNumberUuid == Guid.Empty)
                {
                    item.RowNumberUuid = Guid.NewGuid();
                }
                var itemBongList = listBongChangeProduct.FirstOrDefault(m => m.RowNumberUuid == item.RowNumberUuid);
                //if there is no similar tile in itemBongList we need to create it, otherwise (if exists) we process it
                if (itemBongList == null)
                {
                    //if we come here, it means that bong list does not contain tile that we clicked on +
                    //that's why we take this tile and use it to create bong list, but in this case we remove "bonged" status from tile
                    itemBongList = item;
                    itemBongList.IsBonged = false;
                    itemBongList.LineNumber = item.LineNumber;
                    itemBongList.BongQuantity = item.ComboChildQuantity;
                    itemBongList.Quantity = item.Quantity;
                    itemBongList.ComboChildQuantity = item.ComboChildQuantity;
                    listBongChangeProduct.Add(itemBongList);
                }
                var productName = itemBongList.ProductName;
                itemBongList.ComboChildQuantity = -1 * (itemBongList.BongQuantity == null ? itemBongList.Quantity : itemBongList.BongQuantity.Value);
            }
            catch (Exception exception)
            {
                AppLog.Error(nameof(RestaurantSalesViewModel), nameof(RemoveComboFromBongList), exception.ToString(), "");
            }
        }

        /// <summary>
        /// Split bill: moves a quantity of a line (a combo line whole, with its combo products) and of its condiments to another basket.
        /// The lines keep their unit prices and discount; there the line of the same cart index takes the quantity, else a copy of the line.
        /// </summary>
        public static void MoveTile(this BasketViewModel from, BasketViewModel to, TilesVM tile, decimal quantity)
        {
            quantity = tile.IsCombo ? tile.Quantity : Math.Min(quantity, tile.Quantity);
            foreach (var line in from.ListTileProduct.Where(t => t == tile || (t.IsCondiment && t.CondimentParentCartIndexGuid == tile.CartIndexGuid)).ToList())
            {
                decimal moved = Math.Min(quantity, line.Quantity);
                var there = to.ListTileProduct.FirstOrDefault(t => t.CartIndexGuid == line.CartIndexGuid && t.ProductId == line.ProductId);
                if (there == null)
                {
                    there = (TilesVM)line.Clone();
                    there.RowNumberUuid = moved == line.Quantity ? line.RowNumberUuid : Guid.NewGuid();
                    there.Quantity = 0;
                    to.ListTileProduct.Add(there);
                }

                there.SetQuantity(there.Quantity + moved, there.BillUnitProductPriceInclVat, there.BillUnitProductPriceExclVat, there.UnitProductDiscount, there.ProductComment);
                line.SetQuantity(line.Quantity - moved, line.BillUnitProductPriceInclVat, line.BillUnitProductPriceExclVat, line.UnitProductDiscount, line.ProductComment);
                if (line.Quantity == 0)
                {
                    from.ListTileProduct.Remove(line);
                }
            }

            var comboLines = tile.IsCombo ? from.ListComboProduct.Where(c => c.CartIndexGuid == tile.CartIndexGuid).ToList() : new List<TilesVM>();
            from.ListComboProduct.RemoveAll(comboLines.Contains);
            to.ListComboProduct.AddRange(comboLines);
            from.RefreshBasket();
            to.RefreshBasket();
        }

        /// <summary>
        /// Split bill: the basket takes copies of the lines of another, with its take-away mode and customer; changing the lines of one leaves the other's as they are.
        /// </summary>
        public static void TakeLinesOf(this BasketViewModel basket, BasketViewModel source)
        {
            basket.RefreshCurrentBasketTiles(source.ListTileProduct.Select(t => (TilesVM)t.Clone()).ToList(), source.ListComboProduct.Select(t => (TilesVM)t.Clone()).ToList());
            basket.ChangeTakeAwayMode(source.IsActiveTakeAwayMode);
            basket.SetCustomer(source.CustomerUuid, source.CustomerName, source.CustomerVoucherCode);
            basket.RefreshBasket();
        }

        /// <summary>
        /// Split by persons: the total in as many parts, to the cent, whose sum is the total; the cents left over go to the first parts.
        /// </summary>
        public static List<decimal> DivideTotal(decimal total, int persons)
        {
            decimal part = Math.Truncate(total * 100 / persons) / 100;
            int centsLeft = (int)((total - part * persons) * 100);
            return Enumerable.Range(0, persons).Select(i => part + (i < centsLeft ? 0.01m : 0)).ToList();
        }
    }
}
