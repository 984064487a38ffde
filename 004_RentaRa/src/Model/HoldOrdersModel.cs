/*
 * Stores and reads baskets put on hold at this POS in HoldOrders, one row per basket line, tied
 * together by HoldOrderUuid. The two readers take only rows of PosHandler.PosId that are active,
 * not deleted and unpaid. HoldOrder writes the rows and, on update, first removes every row of the
 * existing uuid. Each method opens its own BaseDA. Failures are logged and give a fallback value:
 * 0, an empty list or false.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Linq;
using BriraDor;
using RentaRa.Common;
using RentaRa.Model.VM;

namespace RentaRa.Model
{
    /// <summary>
    /// Orders put on hold (HoldOrders): the basket kept under a reference until it is fetched again and paid.
    /// </summary>
    public class HoldOrdersModel
    {
        /// <summary>
        /// The number of orders on hold at this POS.
        /// </summary>
        public int GetTotalHoldOrders()
        {
            // A failure returns 0, the same result as having no orders on hold.
            try
            {
                using (var baseDA = new BaseDA())
                {
                    // Each hold order has one row per line, so distinct uuids are counted: three
                    // rows sharing one uuid make one order.
                    return baseDA.PTDB.HoldOrders.Where(h => h.PosId == PosHandler.PosId && h.IsActive && !h.IsDeleted && !h.IsPaymentDone)
                        .Select(h => h.HoldOrderUuid).Distinct().Count();
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("HoldOrdersModel", "GetTotalHoldOrders", ex.ToString(), "");
                return 0;
            }
        }

        /// <summary>
        /// The orders on hold at this POS, the newest first, with their customer and total.
        /// </summary>
        public List<HoldOrderVM> GetHoldOrders()
        {
            try
            {
                using (var baseDA = new BaseDA())
                {
                    // All matching rows are loaded and then grouped in memory.
                    var lines = baseDA.PTDB.HoldOrders.Where(h => h.PosId == PosHandler.PosId && h.IsActive && !h.IsDeleted && !h.IsPaymentDone).ToList();
                    // Customers are fetched in one query, which is skipped when no row has a
                    // customer.
                    var customerIds = lines.Where(h => h.CustomerId.HasValue).Select(h => h.CustomerId.Value).Distinct().ToList();
                    var customers = customerIds.Any() ? baseDA.PTDB.Customers.Where(c => customerIds.Contains(c.CustomerId)).ToList() : new List<Customers>();
                    // Reference and customer come from the first row, because HoldOrder writes the
                    // same reference and customer on every row of an order. The time is the
                    // earliest row's. Combo child rows (a nonzero parent id and not IsCombo) are
                    // left out of Total, which is the same test HoldOrder uses to mark a combo
                    // child.
                    return lines.GroupBy(h => h.HoldOrderUuid).Select(g => new HoldOrderVM
                    {
                        HoldOrderUuid = g.Key,
                        OrderReference = g.First().OrderReference,
                        CreatedDateTime = g.Min(h => h.CreatedDateTime),
                        CustomerName = customers.FirstOrDefault(c => c.CustomerId == g.First().CustomerId)?.CustomerName,
                        Total = g.Where(h => h.ComboParentProductId == null || h.ComboParentProductId == 0 || h.IsCombo).Sum(h => h.SubTotal)
                    }).OrderByDescending(h => h.CreatedDateTime).ToList();
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("HoldOrdersModel", "GetHoldOrders", ex.ToString(), "");
                return new List<HoldOrderVM>();
            }
        }

        /// <summary>
        /// Puts the basket on hold. A new hold order gets orderReference as its reference and a new uuid (handed back in
        /// holdOrderUuid); an update (isUpdate, orderReference is then the uuid of the hold order) replaces its lines.
        /// </summary>
        public bool HoldOrder(string orderReference, List<TilesVM> tiles, ref Guid holdOrderUuid, List<TilesVM> comboTiles, bool isTakeAway, Guid? customerUuid, bool isUpdate, bool isLocked)
        {
            try
            {
                using (var baseDA = new BaseDA())
                {
                    // A new order keeps the given reference as it is.
                    string reference = orderReference;
                    // The update path runs only when orderReference parses as a Guid; otherwise a
                    // new order with a new uuid is made, even when isUpdate is set. When a parsed
                    // uuid has no rows, the uuid is still reused and the uuid text becomes the
                    // reference.
                    if (isUpdate && Guid.TryParse(orderReference, out Guid existingUuid))
                    {
                        var oldLines = baseDA.PTDB.HoldOrders.Where(h => h.HoldOrderUuid == existingUuid).ToList();
                        reference = oldLines.Select(h => h.OrderReference).FirstOrDefault() ?? orderReference;
                        // The removal is only marked here; it reaches the database in the same
                        // SaveChanges call as the new rows.
                        baseDA.PTDB.HoldOrders.RemoveRange(oldLines);
                        // The ref value is set before saving, so the caller sees it even when the
                        // save fails and false is returned.
                        holdOrderUuid = existingUuid;
                    }
                    else
                    {
                        holdOrderUuid = Guid.NewGuid();
                    }

                    // An unknown customer uuid gives a null CustomerId, and the order is stored
                    // without a customer.
                    int? customerId = customerUuid.HasValue
                        ? baseDA.PTDB.Customers.Where(c => c.CustomerUuid == customerUuid.Value).Select(c => (int?)c.CustomerId).FirstOrDefault()
                        : null;
                    // One timestamp for every row, so all lines of an order share the same
                    // CreatedDateTime.
                    var now = ApplicationVariables.ServerDateTime;
                    // A null comboTiles is treated as empty; combo lines follow the ordinary
                    // lines.
                    var lines = tiles.Concat(comboTiles ?? new List<TilesVM>()).ToList();
                    foreach (var tile in lines)
                    {
                        // A combo child stores its own ComboChildQuantity, and every total on its
                        // row is multiplied by that quantity.
                        bool isComboChild = tile.ComboParentProductId.HasValue && tile.ComboParentProductId != 0 && !tile.IsCombo;
                        decimal quantity = isComboChild ? tile.ComboChildQuantity : tile.Quantity;
                        // Totals multiply the bill unit prices by the quantity: quantity 2 at 100
                        // incl and 80 excl gives 200, 160 and VAT 40, and SubTotal equals the incl
                        // total. The VAT percent is rounded because the multiplier is a double:
                        // 1.12 × 100 − 100 is about 12.000000000000014, stored as 12. A line
                        // without a RowNumberUuid gets a new one, and the campaign fields stay
                        // null when no campaign applies.
                        baseDA.PTDB.HoldOrders.Add(new HoldOrders
                        {
                            OrderReference = reference,
                            LineNumber = (byte)(tile.LineNumber ?? 0),
                            ProductId = tile.ProductId,
                            ProductName = tile.ProductName,
                            Quantity = quantity,
                            ProductPriceInclVat = tile.BillUnitProductPriceInclVat,
                            ProductPriceExclVat = tile.BillUnitProductPriceExclVat,
                            TotalProductPriceInclVat = quantity * tile.BillUnitProductPriceInclVat,
                            TotalProductPriceExclVat = quantity * tile.BillUnitProductPriceExclVat,
                            VatRateMultiplier = tile.BillProductVatRateMultiplier,
                            VatRatePercent = Convert.ToDecimal(Math.Round(tile.BillProductVatRateMultiplier * 100 - 100, 2, MidpointRounding.AwayFromZero)),
                            TotalVatAmount = quantity * (tile.BillUnitProductPriceInclVat - tile.BillUnitProductPriceExclVat),
                            DiscountPercentage = (float)tile.ProductDiscountPercentage,
                            ProductDiscount = tile.UnitProductDiscount,
                            TotalProductDiscount = quantity * tile.UnitProductDiscount,
                            PurchasePrice = tile.ProductPurchasePrice,
                            SubTotal = quantity * tile.BillUnitProductPriceInclVat,
                            HoldOrderUuid = holdOrderUuid,
                            CustomerId = customerId,
                            PosId = PosHandler.PosId,
                            CreatedDateTime = now,
                            CreatedBy = UserInfoDTO.SellerId,
                            IsActive = true,
                            IsTakeAway = isTakeAway,
                            IsPriceChanged = tile.IsPriceChanged,
                            IsLocked = isLocked,
                            IsBonged = tile.IsBonged,
                            NormalPriceInclVat = tile.ProductPriceInclVat,
                            NormalPriceExclVat = tile.ProductPriceExclVat,
                            TakeAwayPriceInclVat = tile.ProductTakeAwayPriceInclVat,
                            TakeAwayPriceExclVat = tile.ProductTakeAwayPriceExclVat,
                            RowNumberUuid = tile.RowNumberUuid == Guid.Empty ? Guid.NewGuid() : tile.RowNumberUuid,
                            Comment = tile.ProductComment,
                            IsCombo = tile.IsCombo,
                            ComboParentProductId = tile.ComboParentProductId,
                            CartIndexUuid = tile.CartIndexGuid,
                            OldProductPriceInclVat = tile.Campaign?.OldProductPriceInclVat,
                            OldProductPriceExclVat = tile.Campaign?.OldProductPriceExclVat,
                            SpecialProductPriceInclVat = tile.Campaign?.SpecialProductPriceInclVat,
                            SpecialProductPriceExclVat = tile.Campaign?.SpecialProductPriceExclVat,
                            IsCampaign = tile.IsCampaignActive,
                            IsConnectedProduct = tile.IsConnectedProducts,
                            HasConnectedProduct = tile.HasConnectedProducts,
                            IsPerUnit = tile.ConnectedProducts?.IsPerUnit,
                            IsForce = tile.ConnectedProducts?.IsForce,
                            IsEditable = tile.ConnectedProducts?.IsEditable,
                            WeightUnit = tile.WeightUnit,
                            IsProductCondiment = tile.IsCondiment,
                            ProductCondimentParentProduct = tile.ProductCondimentParentProduct,
                            ConnectedProductParentCartIndexGuid = tile.ConnectedProducts?.ParentCartIndexGuid
                        });
                    }

                    // The removed old rows and the new rows go to the database in this single
                    // SaveChanges call.
                    baseDA.PTDB.SaveChanges();
                    return true;
                }
            }
            catch (DbEntityValidationException ex)
            {
                // Each failed property is logged as its own entry.
                foreach (var eve in ex.EntityValidationErrors)
                {
                    foreach (var ve in eve.ValidationErrors)
                    {
                        AppLog.Error("HoldOrdersModel", "HoldOrder(1)", " == >Property: " + ve.PropertyName + ", Error: " + ve.ErrorMessage, "");
                    }
                }
            }
            catch (DbUpdateException ex)
            {
                AppLog.Error("HoldOrdersModel", "HoldOrder(2)", ex.ToString(), "");
            }
            catch (Exception ex)
            {
                AppLog.Error("HoldOrdersModel", "HoldOrder(3)", ex.ToString(), "");
            }

            // Every failure path ends here with false, while holdOrderUuid may already hold the
            // new or existing uuid.
            return false;
        }
    }
}
