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
    }
}
