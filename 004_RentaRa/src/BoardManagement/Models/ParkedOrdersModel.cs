/*
 * Turns one board's cart tiles into a flat list of parked-order rows that share a single
 * parked-order uuid, ready to be stored. Each tile becomes one row carrying prices, VAT, discount,
 * campaign and connected-product data. A combo tile is followed at once by rows for its children,
 * which are taken from a separate list of combo tiles. The method also writes each row's new uuid
 * back into its tile, and condiment rows later read those uuids to link to their parent row.
 */
using RentaRa.Common;
using RentaRa.Model.VM;
using TelreVo.DAO;
using TelreVo.DTO;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RentaRa.BoardManagement.Models
{
    public class ParkedOrdersModel
    {
        /// <summary>
        /// The result keeps the input order, with each combo's children placed right after their
        /// parent row. Because the customer is always looked up, customerUuid falls back to an
        /// all-default Guid when the caller omits it. Row numbers come from the tile's own
        /// LineNumber when it is set, and otherwise from a running counter.
        /// </summary>
        public IList<ParkedOrderDTO> GetParkedOrderDTOsFromTiles(int boardId, IList<TilesVM> tiles, IList<TilesVM> comboTiles, bool isOrderTakeAway, bool isPaymentDone, Guid customerUuid = new Guid())
        {
            var parkedOrders = new List<ParkedOrderDTO>();

            // One uuid is created per call and stamped on every row, parent and child, so together
            // they form one parked order. Calling twice for the same cart produces two separate
            // groups.
            var parkedOrderUuid = Guid.NewGuid();

            Dictionary<Guid, Guid> rownumberGuids = new Dictionary<Guid, Guid>();

            // The counter starts at 1 and goes up for every row added, combo children included.
            // For example, tiles A (a combo with two children) and B, with no LineNumber set, get
            // the numbers A=1, children 2 and 3, and B=4.
            int parkedOrderItemCount = 1;

            // The customer is fetched once and attached only to parent rows, so child rows leave
            // customer_info unset.
            CustomerDTO customer = new CustomerDAO().GetCustomer(customerUuid);

            foreach (var tile in tiles)
            {
                // Line totals are quantity times unit price, rounded to two decimals with halves
                // going away from zero. The VAT percent is derived from the multiplier: 1.25 gives
                // 125 − 100 = 25. For a ProductId of zero or less the percent is forced to 0,
                // although the multiplier is still copied. The total discount is not rounded.
                ParkedOrderDTO parkedOrder = new ParkedOrderDTO()
                {
                    tableId = boardId,
                    customer_info = customer,
                    lineNumber = tile.LineNumber ?? parkedOrderItemCount,
                    productId = tile.ProductId,
                    quantity = tile.Quantity,
                    productPriceIncludingVat = tile.BillUnitProductPriceInclVat,
                    productPriceExcludingVat = tile.BillUnitProductPriceExclVat,
                    totalProductPriceIncludingVat = Math.Round(tile.Quantity * tile.BillUnitProductPriceInclVat, 2, MidpointRounding.AwayFromZero),
                    totalProductPriceExcludingVat = Math.Round(tile.Quantity * tile.BillUnitProductPriceExclVat, 2, MidpointRounding.AwayFromZero),
                    purchasePrice = tile.ProductPurchasePrice ?? 0,
                    vatrateMultiplier = Convert.ToDouble(tile.BillProductVatRateMultiplier),
                    vatratePercent = (tile.ProductId > 0) ? Convert.ToDecimal(Math.Round((tile.BillProductVatRateMultiplier * 100) - 100, 2, MidpointRounding.AwayFromZero)) : 0,
                    discountPercentage = (float)tile.ProductDiscountPercentage,
                    productDiscount = tile.UnitProductDiscount,
                    totalProductDiscount = tile.Quantity * tile.UnitProductDiscount,
                    productName = tile.ProductName,
                    parkedOrderUuid = parkedOrderUuid,
                    posId = PosHandler.PosId,
                    createdAt = DateTime.Now,
                    createdBy = UserInfoDTO.SellerId,
                    updatedAt = DateTime.Now,
                    updatedBy = UserInfoDTO.SellerId,
                    isActive = true,
                    isDeleted = false,
                    isTakeaway = isOrderTakeAway,
                    isPriceChanged = tile.IsPriceChanged,
                    isBonged = tile.IsBonged,
                    isPaymentDone = isPaymentDone,
                    isLocked = false,
                    comment = tile.ProductComment,
                    isCombo = tile.IsCombo,
                    comboParentProductId = tile.ComboParentProductId,
                    priceRuleId = tile.PriceRuleId,
                    priceRuleName = tile.PriceRuleName,
                    customerGroupId = tile.CustomerGroupId,
                    normalPriceIncludingVat = tile.ProductPriceInclVat,
                    normalPriceExcludingVat = tile.ProductPriceExclVat,
                    takeawayPriceIncludingVat = tile.ProductTakeAwayPriceInclVat,
                    takeawayPriceExcludingVat = tile.ProductTakeAwayPriceExclVat,
                    rowNumberUuid = Guid.NewGuid(),
                    cartIndexUuid = tile.CartIndexGuid
                };

                // VAT is taken from the two totals after they are rounded, so 13.01 including VAT
                // and 10.41 excluding VAT give 2.60. The subtotal equals the total including VAT
                // and does not subtract the discount.
                parkedOrder.totalVatAmount = Math.Round(parkedOrder.totalProductPriceIncludingVat - parkedOrder.totalProductPriceExcludingVat, 2, MidpointRounding.AwayFromZero);
                parkedOrder.subTotal = parkedOrder.totalProductPriceIncludingVat;

                //when we update an order, already parked and unpaid, due to design we delete orders and reorder them resulting in lost link between items
                //if we do not have this code when we update an order we will not have connection between connected products with condiment products
                var newRowNumberUuid = parkedOrder.rowNumberUuid;
                // This writes into the caller's tile object, so the input list is changed. The
                // condiment lookup below reads the value back from here.
                tile.RowNumberUuid = newRowNumberUuid;

                if (tile.RowNumberUuid != default(Guid) && !rownumberGuids.ContainsKey(tile.RowNumberUuid))
                {
                    rownumberGuids.Add(tile.RowNumberUuid, newRowNumberUuid);
                }

                // Campaign prices are copied only when the tile has a Campaign. Even then,
                // isCampaign follows IsCampaignActive, so a campaign whose flag is off still gives
                // false. Without a campaign, the special and old price fields keep their default
                // values.
                if (tile.Campaign != null)
                {
                    parkedOrder.specialProductPriceExclVat = tile.Campaign.SpecialProductPriceExclVat;
                    parkedOrder.specialProductPriceInclVat = tile.Campaign.SpecialProductPriceInclVat;
                    parkedOrder.oldProductPriceExclVat = tile.Campaign.OldProductPriceExclVat;
                    parkedOrder.oldProductPriceInclVat = tile.Campaign.OldProductPriceInclVat;
                    parkedOrder.isCampaign = tile.IsCampaignActive;
                }
                else
                {
                    parkedOrder.isCampaign = false;
                }

                // These flags and the parent cart index are set only when ConnectedProducts
                // exists; otherwise they keep their default values.
                if (tile.ConnectedProducts != null)
                {
                    parkedOrder.isEditable = tile.ConnectedProducts.IsEditable;
                    parkedOrder.isForce = tile.ConnectedProducts.IsForce;
                    parkedOrder.isPerUnit = tile.ConnectedProducts.IsPerUnit;

                    parkedOrder.connectedProductParentCartIndexGuid = tile.ConnectedProducts.ParentCartIndexGuid;
                }

                parkedOrder.isConnectedProduct = tile.IsConnectedProducts;
                parkedOrder.hasConnectedProduct = tile.HasConnectedProducts;

                parkedOrder.weightUnit = tile.WeightUnit;
                parkedOrder.isProductCondiment = tile.IsCondiment;
                // A parent link is set only when the condiment module is active and the tile is a
                // condiment. The parent is searched in tiles, not comboTiles, by cart index, and
                // the link is null when no match is found. The parent's RowNumberUuid is the
                // freshly created one only if the parent tile came earlier in the list; otherwise
                // it is whatever value the tile already held.
                if (ModulesHandler.IsActiveCondiment && tile.IsCondiment)
                {
                    parkedOrder.parentRowNumberUuid = tiles.FirstOrDefault(x => x.CartIndexGuid == tile.CondimentParentCartIndexGuid)?.RowNumberUuid;
                }

                // The parent row is added before its children, which gives the
                // parent-then-children order of the result.
                parkedOrders.Add(parkedOrder);

                parkedOrderItemCount += 1;

                if (tile.IsCombo)
                {
                    // A child must match both the parent's ProductId and its CartIndexGuid. This
                    // way two cart lines of the same combo product each keep their own children.
                    var comboChildTiles = comboTiles
                        .Where(x => x.ComboParentProductId == tile.ProductId && x.CartIndexGuid == tile.CartIndexGuid);

                    foreach (var childTile in comboChildTiles)
                    {
                        // Child rows take their quantity from ComboChildQuantity rather than
                        // Quantity, and take cartIndexUuid from the parent row rather than from
                        // the child tile. They carry no customer and no condiment parent link.
                        ParkedOrderDTO childParkedOrder = new ParkedOrderDTO()
                        {
                            tableId = boardId,
                            lineNumber = childTile.LineNumber ?? parkedOrderItemCount,
                            productId = childTile.ProductId,
                            quantity = childTile.ComboChildQuantity,
                            productPriceIncludingVat = childTile.BillUnitProductPriceInclVat,
                            productPriceExcludingVat = childTile.BillUnitProductPriceExclVat,
                            totalProductPriceIncludingVat = Math.Round(childTile.ComboChildQuantity * childTile.BillUnitProductPriceInclVat, 2, MidpointRounding.AwayFromZero),
                            totalProductPriceExcludingVat = Math.Round(childTile.ComboChildQuantity * childTile.BillUnitProductPriceExclVat, 2, MidpointRounding.AwayFromZero),
                            purchasePrice = childTile.ProductPurchasePrice ?? 0,
                            vatrateMultiplier = Convert.ToDouble(childTile.BillProductVatRateMultiplier),
                            vatratePercent = (childTile.ProductId > 0) ? Convert.ToDecimal(Math.Round((childTile.BillProductVatRateMultiplier * 100) - 100, 2, MidpointRounding.AwayFromZero)) : 0,
                            discountPercentage = (float)childTile.ProductDiscountPercentage,
                            productDiscount = childTile.UnitProductDiscount,
                            totalProductDiscount = childTile.ComboChildQuantity * childTile.UnitProductDiscount,
                            productName = childTile.ProductName,
                            parkedOrderUuid = parkedOrderUuid,
                            posId = PosHandler.PosId,
                            createdAt = DateTime.Now,
                            createdBy = UserInfoDTO.SellerId,
                            updatedAt = DateTime.Now,
                            updatedBy = UserInfoDTO.SellerId,
                            isActive = true,
                            isDeleted = false,
                            isTakeaway = isOrderTakeAway,
                            isPriceChanged = childTile.IsPriceChanged,
                            isBonged = childTile.IsBonged,
                            isPaymentDone = isPaymentDone,
                            isLocked = false,
                            comment = childTile.ProductComment,
                            isCombo = childTile.IsCombo,
                            comboParentProductId = childTile.ComboParentProductId,
                            priceRuleId = childTile.PriceRuleId,
                            priceRuleName = childTile.PriceRuleName,
                            customerGroupId = childTile.CustomerGroupId,
                            comboChildQuantity = childTile.ComboChildQuantity,
                            normalPriceIncludingVat = childTile.ProductPriceInclVat,
                            normalPriceExcludingVat = childTile.ProductPriceExclVat,
                            takeawayPriceIncludingVat = childTile.ProductTakeAwayPriceInclVat,
                            takeawayPriceExcludingVat = childTile.ProductTakeAwayPriceExclVat,
                            rowNumberUuid = Guid.NewGuid(),
                            cartIndexUuid = parkedOrder.cartIndexUuid
                        };

                        // VAT and subtotal are derived the same way as for the parent row, from
                        // the rounded totals.
                        childParkedOrder.totalVatAmount = Math.Round(childParkedOrder.totalProductPriceIncludingVat - childParkedOrder.totalProductPriceExcludingVat, 2, MidpointRounding.AwayFromZero);
                        childParkedOrder.subTotal = childParkedOrder.totalProductPriceIncludingVat;

                        if (childTile.Campaign != null)
                        {
                            childParkedOrder.specialProductPriceExclVat = childTile.Campaign.SpecialProductPriceExclVat;
                            childParkedOrder.specialProductPriceInclVat = childTile.Campaign.SpecialProductPriceInclVat;
                            childParkedOrder.oldProductPriceExclVat = childTile.Campaign.OldProductPriceExclVat;
                            childParkedOrder.oldProductPriceInclVat = childTile.Campaign.OldProductPriceInclVat;
                            childParkedOrder.isCampaign = childTile.IsCampaignActive;
                        }
                        else
                        {
                            childParkedOrder.isCampaign = false;
                        }

                        childParkedOrder.weightUnit = childTile.WeightUnit;
                        // Combo children are never marked as connected products, whatever flags
                        // their tiles carry.
                        childParkedOrder.isConnectedProduct = false;
                        childParkedOrder.hasConnectedProduct = false;
                        childParkedOrder.isProductCondiment = childTile.IsCondiment;
                        parkedOrders.Add(childParkedOrder);
                        parkedOrderItemCount += 1;
                    }
                }
            }
            // An empty tiles list returns an empty list, but the customer lookup has still been
            // made.
            return parkedOrders;
        }
    }
}
