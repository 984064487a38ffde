/*
 * Adds a product's linked products to a sales cart as extra lines, using two static caches shared
 * by every instance: the link rows (loaded from the database by GetConnectedProductList or handed
 * in by SetConnectedProductList) and the catalog tiles (handed in by SetTileProductList). Both
 * caches must be set before AddConnectedProductList or UpdateConnectedProductList runs, because
 * those methods look up links and catalog tiles only there. AddConnectedProductList clones the
 * catalog tile for each live link and tags the clone with the parent's cart guid. It then either
 * merges the clone into a matching cart line or appends it. UpdateConnectedProductList later finds
 * those lines through the same guid and raises their quantities. Database and lookup errors are
 * logged rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Core;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Linq;
using RentaRa.Common;
using RentaRa.Model.VM;
using BriraDor;
using RentaRa.ViewModel;
using RentaRa.ViewModel.RestaurantSalesViewModel;
using RentaRa.ViewModel.RestaurantSalesViewModel.Helpers;

namespace RentaRa.Model
{
    public class ConnectedProductModel
    {
        /// <summary>
        /// Link rows, one per pairing of a product with a connected product. Static, so a reload or
        /// replacement is seen by all instances.
        /// </summary>
        private static List<ConnectedProductVM> _allConnectedList;

        private readonly TilesModel _tilesModel = new TilesModel();

        /// <summary>
        /// Supplies the localized texts for the journal message, with the English fallback passed
        /// alongside each key.
        /// </summary>
        private readonly ViewModel.ViewModel.LanguageDataViewModel _langDataVm =
            new ViewModel.ViewModel.LanguageDataViewModel();

        /// <summary>
        /// Returns true once at least one non-deleted link exists for the tile's product, even if
        /// none of the linked products is in the catalog cache. It returns false when the module is
        /// off, for combos, or when an exception is thrown before links are found; such exceptions
        /// are logged, not rethrown. The parent tile is flagged HasConnectedProducts before any
        /// line is built.
        /// </summary>
        public bool AddConnectedProductList(List<TilesVM> tileList, TilesVM tile, bool isCombo,
            bool isActiveTakeAwayMode, bool isActiveReturnProductsMode, bool checkForTakeAway = false)
        {
            bool returnVal = false;
            if (!ModulesHandler.IsActiveConnectedProducts)
            {
                return false;
            }

            if (isCombo)
            {
                return false;
            }

            try
            {
                // Deleted links are dropped here, not when the cache is loaded.
                var connectedList = _allConnectedList.Where(m => m.ProductId == tile.ProductId && !m.IsDeleted).ToList();

                if (connectedList.Count > 0)
                {
                    tile.HasConnectedProducts = true;
                    returnVal = true;
                    foreach (var item in connectedList)
                    {
                        // A link whose connected product is missing from the catalog cache is
                        // skipped silently.
                        var foundTile = _allTileList.FirstOrDefault(m => m.ProductId == item.ConnectedProductId);
                        if (foundTile != null)
                        {
                            // The link data and the later quantity and calculation changes go on
                            // the cast clone, not on the catalog entry that was found.
                            var newtile = (TilesVM)foundTile.Clone();
                            newtile.IsConnectedProducts = true;
                            newtile.ConnectedProducts = new ConnectedProductVM();
                            newtile.ConnectedProducts.Id = item.Id;
                            newtile.ConnectedProducts.ProductId = item.ProductId;
                            newtile.ConnectedProducts.ConnectedProductId = item.ConnectedProductId;
                            newtile.ConnectedProducts.IsPerUnit = item.IsPerUnit;
                            newtile.ConnectedProducts.IsForce = item.IsForce;
                            newtile.ConnectedProducts.IsEditable = item.IsEditable;
                            newtile.ConnectedProducts.IsDeleted = item.IsDeleted;
                            // Ties the new line to its parent cart line;
                            // UpdateConnectedProductList selects the lines to bump by this guid.
                            newtile.ConnectedProducts.ParentCartIndexGuid = tile.CartIndexGuid;
                            // Per-unit links follow the parent's quantity (parent 3 gives 3);
                            // other links always start at 1.
                            if (newtile.ConnectedProducts.IsPerUnit)
                            {
                                newtile.Quantity = tile.Quantity;
                            }
                            else
                            {
                                newtile.Quantity = 1;
                            }

                            // Weight is checked only for fixed-quantity links, since per-unit
                            // lines already took the parent's quantity.
                            if (newtile.RequireWeight && !newtile.ConnectedProducts.IsPerUnit)
                            {
                                ViewModelLocator locator = new ViewModelLocator();
                                locator.RestaurantSalesViewModel.CheckforWeight(newtile, false);
                            }

                            // The line number is assigned against the current cart before the line
                            // is merged or appended.
                            newtile.LineNumber = TileHelper.GetNextLineNumber(newtile, tileList);

                            // Runs the price calculation with the new tile as both arguments and a
                            // fresh guid.
                            RestaurantSalesViewModel.CopyProductWithCalculation(newtile, newtile, isCombo,
                                isActiveTakeAwayMode, isActiveReturnProductsMode, Guid.NewGuid(), true, false);
                            // Merging happens only when accumulation is enabled; otherwise every
                            // add makes a new cart line.
                            var sameTile = PosHandler.IsAccumulateNumber ? GetTheSameTilesVm(tileList, newtile) : null;
                            if (sameTile != null)
                            {
                                // Merge keeps the existing line's prices, discount and comment and
                                // only sums quantities, e.g. 2 already in cart plus 3 new gives 5.
                                sameTile.SetQuantity(sameTile.Quantity + newtile.Quantity, sameTile.BillUnitProductPriceInclVat,
                                    sameTile.BillUnitProductPriceExclVat, sameTile.UnitProductDiscount, sameTile.ProductComment);
                            }
                            else
                            {
                                tileList.Add(newtile);
                            }

                            // A journal event is written for each linked product handled, whether
                            // it was merged or appended.
                            ApplicationVariables.ObjJournalModel.InsertJournalEvent(
                                Common.Enums.EnumJournalEventCodes.Other.ToString(),
                                _langDataVm.GetLangDictValue(
                                    Common.Enums.EnumJournalEventText.JournalProductAddedToCart.ToString(),
                                    "Product is added to cart.") + " " +
                                _langDataVm.GetLangDictValue("ProductId", "Product Id") + ": " + newtile.ProductId +
                                ", " + _langDataVm.GetLangDictValue("lblProductName", "Product Name") + ": " +
                                newtile.ProductName, UserInfoDTO.SellerId);
                        }

                    }
                }
            }
            catch (DbEntityValidationException dbEx)
            {
                // Each property-level validation failure is logged as its own entry.
                foreach (var validationErrors in dbEx.EntityValidationErrors)
                {
                    foreach (var validationError in validationErrors.ValidationErrors)
                    {
                        AppLog.Error("ConnectedProductModel",
                            "AddConnectedProductList(1) : ProductID: " + tile.TileProductsId, " == " + ">" + "Property: " +
                            validationError.PropertyName + ", Error: " + validationError.ErrorMessage ?? "");
                    }
                }
            }
            catch (UpdateException updateException)
            {
                AppLog.Error("ConnectedProductModel",
                    "AddConnectedProductList(2) : ProductID: " + tile.TileProductsId, updateException.ToString());
            }
            catch (DbUpdateException dbUpdateException)
            {
                AppLog.Error("ConnectedProductModel",
                    "AddConnectedProductList(3) : ProductID: " + tile.TileProductsId, dbUpdateException.ToString());
            }
            catch (Exception ex)
            {
                AppLog.Error("ConnectedProductModel",
                    "AddConnectedProductList(4) : ProductID: " + tile.TileProductsId, ex.ToString());
            }

            return returnVal;
        }

        /// <summary>
        /// For each cart line tied to the given parent, raises the quantity again: per-unit lines
        /// add the quantity of the connected product's catalog tile, or 1 if that tile isn't
        /// cached; other lines add 1. Example: a per-unit line at 3 whose catalog tile quantity is
        /// 1 becomes 4; a fixed line at 1 becomes 2.
        /// </summary>
        public void UpdateConnectedProductList(List<TilesVM> tileList, TilesVM tile)
        {
            // ToList takes a snapshot of the matching lines; lines with no connection data give
            // null here and never match.
            foreach (var cTile in tileList
                .Where(m => m.ConnectedProducts?.ParentCartIndexGuid == tile.CartIndexGuid).ToList())
            {
                decimal ttl =
                    (_allTileList.FirstOrDefault(t => t.ProductId == cTile.ConnectedProducts.ConnectedProductId)
                        ?.Quantity ?? 1);
                decimal quantity = cTile.Quantity;
                if (cTile.ConnectedProducts.IsPerUnit)
                {
                    quantity = quantity + ttl;
                }
                else
                {
                    quantity = quantity + (decimal)1;
                }

                cTile.SetQuantity(quantity, cTile.BillUnitProductPriceInclVat, cTile.BillUnitProductPriceExclVat,
                    cTile.UnitProductDiscount, cTile.ProductComment);
            }
        }

        /// <summary>
        /// Catalog tiles used as templates for connected lines; starts empty, so lookups find
        /// nothing until SetTileProductList runs.
        /// </summary>
        static List<TilesVM> _allTileList = new List<TilesVM>();

        /// <summary>
        /// Set ConnectedProductList
        /// </summary>
        public static void SetConnectedProductList(List<ConnectedProductVM> connectedList)
        {
            // Stores the caller's list itself; a later GetConnectedProductList clears and refills
            // that same list.
            _allConnectedList = connectedList;
        }

        /// <summary>
        /// Set TileProductList
        /// </summary>
        public static void SetTileProductList(List<TilesVM> tileList)
        {
            // Stores the given list by reference, so later changes to it by the caller show up in
            // lookups.
            _allTileList = tileList;
        }

        /// <summary>
        /// Get ConnectedProduct List from DB
        /// </summary>
        public static void GetConnectedProductList()
        {
            try
            {
                // With the module off the cache is left as it is.
                if (!ModulesHandler.IsActiveConnectedProducts)
                {
                    return;
                }

                // An existing list is emptied in place rather than replaced, so anyone holding the
                // reference sees the reload.
                if (_allConnectedList != null)
                {
                    _allConnectedList.Clear();
                }
                else
                {
                    _allConnectedList = new List<ConnectedProductVM>();
                }

                using (var db = new BaseDA())
                {
                    // Every row is copied, deleted ones included; if an error occurs partway, the
                    // cache keeps only the rows read so far.
                    foreach (ConnectedProductsDetails product in db.PTDB.ConnectedProductsDetails)
                    {
                        var tilesVM = new ConnectedProductVM();
                        tilesVM.Id = product.Id;
                        tilesVM.ProductId = product.ProductId;
                        tilesVM.ConnectedProductId = product.ConnectedProductId;
                        tilesVM.IsPerUnit = product.IsPerUnit;
                        tilesVM.IsForce = product.IsForce;
                        tilesVM.IsEditable = product.IsEditable;
                        tilesVM.IsDeleted = product.IsDeleted;
                        _allConnectedList.Add(tilesVM);
                    }
                }
            }
            catch (DbEntityValidationException dbEx)
            {
                foreach (var validationErrors in dbEx.EntityValidationErrors)
                {
                    foreach (var validationError in validationErrors.ValidationErrors)
                    {
                        AppLog.Error("ConnectedProductsModel", "GetConnectedPorductList(1)",
                            " == " + ">" + "Property: " + validationError.PropertyName + ", Error: " +
                            validationError.ErrorMessage ?? "");
                    }
                }
            }
            catch (UpdateException updateException)
            {
                AppLog.Error("ConnectedProductsModel", "GetConnectedPorductList(2)", updateException.ToString());
            }
            catch (DbUpdateException dbUpdateException)
            {
                AppLog.Error("ConnectedProductsModel", "GetConnectedPorductList(3)", dbUpdateException.ToString());
            }
            catch (Exception ex)
            {
                AppLog.Error("ConnectedProductsModel", "GetConnectedPorductList(4)", ex.ToString());
            }
        }

        /// <summary>
        /// Get the TilesVm from the current tile list, that have the same product id and prices as the given TilesVm;returns null if TilesVm not equal to any other TilesVm in the list
        /// </summary>
        private static TilesVM GetTheSameTilesVm(List<TilesVM> tilesList, TilesVM tilesVm)
        {
            // Picks the merge rule by tile kind, first match wins. Open-price tiles need the same
            // product, the same price including VAT and the same comment. Connected tiles are
            // matched by link Id alone. Others need the same product and comment. In the
            // open-price and plain rules, lines with a manual or temporary price change never
            // match, and a null comment counts as equal to an empty one.
            if (tilesVm.IsOpenPrice)
            {
                return tilesList.FirstOrDefault(p =>
                    p.ProductId == tilesVm.ProductId &&
                    p.ProductPriceInclVat == tilesVm.ProductPriceInclVat && !p.IsTempPriceChanged &&
                    !p.IsPriceChanged && (p.ProductComment == tilesVm.ProductComment ||
                                          (string.IsNullOrEmpty(p.ProductComment) &&
                                           string.IsNullOrEmpty(tilesVm.ProductComment))));
            }

            if (tilesVm.IsConnectedProducts)
            {
                // Matching by link Id lets a second add of the same parent product merge into the
                // first connected line, even though that line points to the earlier parent's guid.
                return tilesList.FirstOrDefault(x => x.IsConnectedProducts && x.ConnectedProducts.Id == tilesVm.ConnectedProducts.Id);
            }

            return tilesList.FirstOrDefault(p =>
                p.ProductId == tilesVm.ProductId &&
                 !p.IsTempPriceChanged &&
                !p.IsPriceChanged && (p.ProductComment == tilesVm.ProductComment ||
                                      (string.IsNullOrEmpty(p.ProductComment) &&
                                       string.IsNullOrEmpty(tilesVm.ProductComment))));
        }
    }
}
