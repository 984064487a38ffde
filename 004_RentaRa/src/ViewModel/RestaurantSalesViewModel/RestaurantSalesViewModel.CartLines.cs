/*
 * Builds and updates the restaurant sales cart lines, which are held as TilesVM objects.
 * AddNewTileProduct gives a new line a fresh cart GUID and line number, then fills it through
 * CopyProductWithCalculation. It also appends the line's connected products and, for a combo, adds
 * one child line per combo product to the basket's separate combo list, all sharing the parent's
 * GUID. CopyProductWithCalculation copies a product's fields, picks normal or take-away bill
 * prices, sets the signed quantity and derives the line totals and VAT. UpdateListTileProduct
 * later applies an edited price, discount, quantity or comment to an existing line and writes
 * journal events and Z-report counters. It calls ComboProductsQuantityUpdate so that combo
 * children follow their parent's quantity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using RentaRa.Common;
using RentaRa.Common.Enums;
using RentaRa.Model.VM;
using RentaRa.ViewModel.Basket;
using RentaRa.Model;
using RentaRa.ViewModel.RestaurantSalesViewModel.Helpers;

namespace RentaRa.ViewModel.RestaurantSalesViewModel
{
    public partial class RestaurantSalesViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
        /// <summary>
        /// Fills tileProduct from tilesVm and works out its quantity, totals and VAT; tilesVm is
        /// only read. With checkForTakeAway false the bill prices are copied as they stand; with
        /// true they are chosen from the normal or take-away prices. Any exception is logged and
        /// swallowed, so tileProduct can be left partly filled.
        /// </summary>
        public static void CopyProductWithCalculation(TilesVM tileProduct, TilesVM tilesVm, bool isCombo, bool isActiveTakeAwayMode, bool isActiveReturnProductsMode, Guid cartIndexId, bool checkForTakeAway = false, bool isNew = false)
        {
            try
            {
                CampaignsModel campaignsModel = new CampaignsModel();
                tileProduct.ProductName = tilesVm.ProductName;
                tileProduct.ProductPriceInclVat = tilesVm.ProductPriceInclVat;
                tileProduct.ProductPriceExclVat = tilesVm.ProductPriceExclVat;
                tileProduct.ProductTakeAwayPriceInclVat = tilesVm.ProductTakeAwayPriceInclVat;
                tileProduct.ProductTakeAwayPriceExclVat = tilesVm.ProductTakeAwayPriceExclVat;
                tileProduct.ProductVatRateMultiplier = tilesVm.ProductVatRateMultiplier;
                tileProduct.ProductTakeAwayVatRateMultiplier = tilesVm.ProductTakeAwayVatRateMultiplier;
                tileProduct.ProductPurchasePrice = tilesVm.ProductPurchasePrice;
                tileProduct.ProductVatRateId = tilesVm.ProductVatRateId;
                tileProduct.IsActive = tilesVm.IsActive;
                tileProduct.IsDeleted = tilesVm.IsDeleted;

                // Combo children also keep their parent product id and their per-combo quantity.
                // Their normal price incl. VAT is taken from the source's normal price.
                if (isCombo)
                {
                    tileProduct.ComboParentProductId = tilesVm.ComboParentProductId;
                    tileProduct.Quantity = tilesVm.Quantity;
                    tileProduct.ComboChildQuantity = tilesVm.ComboChildQuantity;
                    tileProduct.NormalPriceInclVat = tilesVm.ProductPriceInclVat;
                }

                tileProduct.ProductId = tilesVm.ProductId;
                tileProduct.ProductNumber = tilesVm.ProductNumber;
                tileProduct.ProductPurchasePrice = tilesVm.ProductPurchasePrice;

                if (!checkForTakeAway)
                {
                    tileProduct.BillUnitProductPriceInclVat = tilesVm.BillUnitProductPriceInclVat;
                    tileProduct.BillUnitProductPriceExclVat = tilesVm.BillUnitProductPriceExclVat;
                    tileProduct.BillProductVatRateMultiplier = tilesVm.BillProductVatRateMultiplier;
                    tileProduct.BillProductVatRateId = tilesVm.BillProductVatRateId;
                }
                else
                {
                    // Take-away price, VAT multiplier and VAT rate id are used only when the
                    // basket is in take-away mode and the source is marked take-away. Either flag
                    // alone gives the normal values.
                    tileProduct.BillUnitProductPriceInclVat = isActiveTakeAwayMode && tilesVm.IsTakeAway ? tilesVm.ProductTakeAwayPriceInclVat : tilesVm.ProductPriceInclVat;
                    tileProduct.BillUnitProductPriceExclVat = isActiveTakeAwayMode && tilesVm.IsTakeAway ? tilesVm.ProductTakeAwayPriceExclVat : tilesVm.ProductPriceExclVat;
                    tileProduct.BillProductVatRateMultiplier = isActiveTakeAwayMode && tilesVm.IsTakeAway ? tilesVm.ProductTakeAwayVatRateMultiplier : tilesVm.ProductVatRateMultiplier;
                    tileProduct.BillProductVatRateId = isActiveTakeAwayMode && tilesVm.IsTakeAway ? tilesVm.ProductTakeAwayVatRateId : tilesVm.ProductVatRateId;
                }
                tileProduct.IsTakeAway = tilesVm.IsTakeAway;
                tileProduct.IsOpenPrice = tilesVm.IsOpenPrice;
                tileProduct.IsPrintOnBong = tilesVm.IsPrintOnBong;
                tileProduct.ProductComment = tilesVm.ProductComment;

                tileProduct.IsCombo = tilesVm.IsCombo;
                tileProduct.IsCampaignActive = tilesVm.IsCampaignActive;
                tileProduct.Campaign = tilesVm.Campaign;
                tileProduct.IsBonged = tilesVm.IsBonged;
                tileProduct.IsPrintOnBong = tilesVm.IsPrintOnBong;
                tileProduct.ProductComment = tilesVm.ProductComment;
                tileProduct.RequireWeight = tilesVm.RequireWeight;
                tileProduct.Weight = tilesVm.Weight;
                tileProduct.Tara = tilesVm.Tara;
                tileProduct.WeightUnit = tilesVm.WeightUnit;
                tileProduct.CategoryId = tilesVm.CategoryId;
                tileProduct.ChildProductsOnReceipt = tilesVm.ChildProductsOnReceipt;
                tileProduct.ProductDiscountPercentage = tilesVm.ProductDiscountPercentage;
                tileProduct.UnitProductDiscount = tilesVm.UnitProductDiscount;
                // The line's GUID ties it to its combo children, which carry the same value, and
                // to connected lines, which point at it as their parent.
                tileProduct.CartIndexGuid = cartIndexId;

                // Reads the take-away flag copied a few lines above, so that copy has to come
                // first.
                if (isActiveTakeAwayMode && tileProduct.IsTakeAway)
                {
                    tileProduct.IsComboTakeAway = true;
                }
                else
                {
                    tileProduct.IsComboTakeAway = false;
                }

                // Combo children and return lines skip the campaign check. The check runs before
                // the totals below, so any bill price it leaves on tileProduct is the one they
                // multiply.
                if (!isCombo && !isActiveReturnProductsMode)
                {
                    campaignsModel.CheckForCampaignsProducts(tileProduct, isActiveTakeAwayMode);
                }

                // A new line starts at 1 whatever the source holds; otherwise the source's
                // quantity is kept, weighed or not.
                decimal quantity = tilesVm.Quantity;

                if (isNew)
                {
                    quantity = 1;
                }
                else if (tileProduct.RequireWeight)
                {
                    quantity = tilesVm.Quantity;
                }

                // Return mode makes the quantity negative and leaves an already negative one as it
                // is. For example, 2 becomes -2, -2 stays -2 and zero stays zero.
                if (isActiveReturnProductsMode)
                {
                    quantity *= (quantity < 0 ? 1 : -1);
                }

                tileProduct.Quantity = quantity;
                // The label is the quantity, the weight scale text, " * " and the unit price
                // formatted with the current culture's number format.
                tileProduct.CartProductQuantityPriceLabel = quantity + TileHelper.GetWeightScale(tileProduct) + " * " + tileProduct.BillUnitProductPriceInclVat.ToString("N", CultureInfo.CurrentCulture);
                tileProduct.StarText = tilesVm.StarText;
                // Totals are quantity times the bill unit prices. For example, 3 at 100.00 incl.
                // and 80.00 excl. VAT give 300.00 and 240.00; return lines get negative totals.
                tileProduct.CartTotalProductPriceInclVat = quantity * tileProduct.BillUnitProductPriceInclVat;
                tileProduct.CartTotalProductPriceExclVat = quantity * tileProduct.BillUnitProductPriceExclVat;
                // VAT is the incl. total less that total divided by the multiplier: 300.00 -
                // 300.00 / 1.25 = 60.00. A multiplier of zero throws here and lands in the catch
                // below.
                tileProduct.ProductVat = quantity * tileProduct.BillUnitProductPriceInclVat - quantity * tileProduct.BillUnitProductPriceInclVat / Convert.ToDecimal(tileProduct.BillProductVatRateMultiplier);
                tileProduct.IsHasExtra = tilesVm.IsHasExtra;
                tileProduct.ProductComment = tilesVm.ProductComment;

                // Condiments are replaced with a new list of new models built from the source's.
                // When the source has none, tileProduct keeps whatever list it had.
                if (tilesVm.ProductCondiments != null && tilesVm.ProductCondiments.Count > 0)
                {
                    tileProduct.ProductCondiments = new List<ProductCondimentModel>();
                    foreach (var condiment in tilesVm.ProductCondiments)
                    {
                        tileProduct.ProductCondiments.Add(new ProductCondimentModel(condiment));
                    }
                }
            }
            catch (Exception ex)
            {
                AppLog.Error(nameof(RestaurantSalesViewModel), nameof(CopyProductWithCalculation), ex.Message, "");
            }
        }
        /// <summary>
        /// Applies an edited line to tilesVm in place: an optional temporary price change, the
        /// combo quantities, the discount, and finally the quantity and comment through
        /// SetQuantity. discount is a per-unit amount. isOneUpdatedIndexes lets a connected-product
        /// line take the new discount; such lines otherwise keep their own. Price changes and
        /// discount changes are each recorded as a journal event and a Z-report counter.
        /// </summary>
        private void UpdateListTileProduct(TilesVM tilesVm, decimal discount, decimal changedPrice, decimal quantity, decimal productDiscountPercentage, bool isOneUpdatedIndexes, bool isQuantityChanged, string commentsText)
        {
            decimal calcBillDiscount;
            decimal updatedExcVat;
            // Kept before any change so the journal entry and the counter can show the previous
            // price.
            decimal oldPrice = tilesVm.BillUnitProductPriceInclVat;
            // The price is rewritten only when the line is flagged as temporarily changed and the
            // new price differs. The flag is cleared at the end in every case.
            if ((tilesVm.IsTempPriceChanged) && (tilesVm.BillUnitProductPriceInclVat != changedPrice))
            {
                // The one new price becomes the normal, take-away and bill price incl. VAT.
                tilesVm.ProductPriceInclVat = tilesVm.ProductTakeAwayPriceInclVat = tilesVm.BillUnitProductPriceInclVat = changedPrice;
                // The excl. price is the incl. price divided by the multiplier, rounded to 2
                // places away from zero. For example, 125.00 with 1.25 gives 125.00 - (125.00 -
                // 100.00) = 100.00.
                tilesVm.BillUnitProductPriceExclVat = Math.Round(changedPrice - (changedPrice - changedPrice / Convert.ToDecimal(tilesVm.BillProductVatRateMultiplier)), 2, MidpointRounding.AwayFromZero);
                // The take-away excl. price uses the take-away multiplier only for a take-away
                // line, and the normal multiplier otherwise.
                if (tilesVm.IsTakeAway)
                {
                    tilesVm.ProductTakeAwayPriceExclVat = Math.Round(changedPrice - (changedPrice - changedPrice / Convert.ToDecimal(tilesVm.ProductTakeAwayVatRateMultiplier)), 2, MidpointRounding.AwayFromZero);
                }
                else
                {
                    tilesVm.ProductTakeAwayPriceExclVat = Math.Round(changedPrice - (changedPrice - changedPrice / Convert.ToDecimal(tilesVm.ProductVatRateMultiplier)), 2, MidpointRounding.AwayFromZero);
                }
                tilesVm.ProductPriceExclVat = Math.Round(changedPrice - (changedPrice - changedPrice / Convert.ToDecimal(tilesVm.ProductVatRateMultiplier)), 2, MidpointRounding.AwayFromZero);
                tilesVm.IsPriceChanged = true;
                if (tilesVm.IsGiftCard)
                {
                    ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.PriceChange.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalGiftCardPriceChanged.ToString(), "Gift card price is changed.") + " " + _langDataVM.GetLangDictValue("PreviousPrice", "Previous price") + ": " + oldPrice.ToString("N", CultureInfo.CurrentCulture) + ", " + _langDataVM.GetLangDictValue("ChangedPrice", "Changed price") + ": " + tilesVm.BillUnitProductPriceInclVat.ToString("N", CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
                }
                else if (tilesVm.IsPrefillVoucher)
                {
                    ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.PriceChange.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalPrefillVoucherValueChanged.ToString(), "Prefill voucher value is changed.") + " " + _langDataVM.GetLangDictValue("PreviousPrice", "Previous price") + ": " + oldPrice.ToString("N", CultureInfo.CurrentCulture) + ", " + _langDataVM.GetLangDictValue("ChangedPrice", "Changed price") + ": " + tilesVm.BillUnitProductPriceInclVat.ToString("N", CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
                }
                else
                {
                    ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.PriceChange.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalProductPriceChanged.ToString(), "Product price is changed.") + " " + _langDataVM.GetLangDictValue("ProductId", "Product Id") + ": " + tilesVm.ProductId + ", " + _langDataVM.GetLangDictValue("lblProductName", "Product Name") + ": " + tilesVm.ProductName + ", " + _langDataVM.GetLangDictValue("PreviousPrice", "Previous price") + ": " + oldPrice.ToString("N", CultureInfo.CurrentCulture) + ", " + _langDataVM.GetLangDictValue("ChangedPrice", "Changed price") + ": " + tilesVm.BillUnitProductPriceInclVat.ToString("N", CultureInfo.CurrentCulture), UserInfoDTO.SellerId);
                }
                // The counter value is the signed difference, new price minus old. For example,
                // 80.00 changed to 95.00 adds 15.00.
                ApplicationVariables.ObjCashSettlementModel.InsertZReportCounters(EnumCounterCodes.NumberOfChangedPriceValue.ToString(), 1, UserInfoDTO.SellerId, Convert.ToDecimal(tilesVm.BillUnitProductPriceInclVat - oldPrice));
            }
            // Runs while tilesVm.Quantity still holds the old quantity; the new one is set only by
            // SetQuantity further down.
            ComboProductsQuantityUpdate(tilesVm, quantity);
            tilesVm.ProductDiscountPercentage = productDiscountPercentage;

            // The discount path is taken when the new or the existing unit discount is positive.
            // It applies only to a line that is not a connected product, unless this update
            // targets it.
            if ((discount > 0 || tilesVm.UnitProductDiscount > 0) && (!tilesVm.IsConnectedProducts || isOneUpdatedIndexes))
            {
                // A customer-group discount is subtracted as well, but only while the line carries
                // a price rule id above zero. updatedExcVat then holds the unit price incl. VAT
                // after discounts.
                if ((tilesVm.CustomerGroupProductDiscount > 0) && (tilesVm.PriceRuleId != null && tilesVm.PriceRuleId > 0))
                {
                    updatedExcVat = SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode && tilesVm.IsTakeAway ? tilesVm.ProductTakeAwayPriceInclVat - tilesVm.CustomerGroupProductDiscount - discount : tilesVm.ProductPriceInclVat - tilesVm.CustomerGroupProductDiscount - discount;
                }
                else
                {
                    updatedExcVat = SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode && tilesVm.IsTakeAway ? tilesVm.ProductTakeAwayPriceInclVat - discount : tilesVm.ProductPriceInclVat - discount;
                }
                // calcBillDiscount is that discounted price without VAT. For example, 100.00 less
                // 10.00 is 90.00, and 90.00 / 1.25 gives 72.00.
                calcBillDiscount = Math.Round(updatedExcVat - (updatedExcVat - updatedExcVat / Convert.ToDecimal(tilesVm.BillProductVatRateMultiplier)), 2, MidpointRounding.AwayFromZero);
                // UnitProductDiscount still holds the previous discount at this point; it is
                // overwritten only after SetQuantity.
                if (tilesVm.UnitProductDiscount != discount)
                {
                    // A hand-set discount detaches the line from its price rule while the
                    // price-rules module is active.
                    if (ModulesHandler.IsActivePriceRules)
                    {
                        tilesVm.PriceRuleId = 0;
                        tilesVm.PriceRuleName = string.Empty;
                    }
                    // A whole quantity counts one discount per unit; a fractional, weighed
                    // quantity counts once. The value is the change in unit discount times that
                    // count. For example, 3 units going from 0 to 10.00 off add 3 counts and
                    // 30.00, while 0.5 adds 1 count and 10.00.
                    ApplicationVariables.ObjCashSettlementModel.InsertZReportCounters(EnumCounterCodes.NumberOfDiscountsValue.ToString(), quantity % 1 == 0 ? Convert.ToInt32(quantity) : 1, UserInfoDTO.SellerId, Convert.ToDecimal(discount - (tilesVm.UnitProductDiscount)) * (quantity % 1 == 0 ? Convert.ToInt32(quantity) : 1));
                    // The journal shows the percentage when one is set, and the amount otherwise.
                    ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _langDataVM.GetLangDictValue(EnumJournalEventText.JournalProductDiscount.ToString(), "Product discount is applied.") + " " + _langDataVM.GetLangDictValue("ProductId", "Product Id") + ": " + tilesVm.ProductId + ", " + _langDataVM.GetLangDictValue("lblProductName", "Product Name") + ": " + tilesVm.ProductName + ", " + _langDataVM.GetLangDictValue("lblDiscount", "Discount") + ": " + ((tilesVm.ProductDiscountPercentage > 0) ? tilesVm.ProductDiscountPercentage.ToString("N", CultureInfo.CurrentCulture) + "%" : discount.ToString("N", CultureInfo.CurrentCulture)), UserInfoDTO.SellerId);
                }
                else
                {
                    // With the discount unchanged, only a quantity change is counted, against the
                    // old quantity still on tilesVm. For example, going from 3 to 5 units at 10.00
                    // off adds 2 counts and 20.00.
                    if (isQuantityChanged)
                    {
                        decimal quantityChange = quantity - tilesVm.Quantity;
                        ApplicationVariables.ObjCashSettlementModel.InsertZReportCounters(EnumCounterCodes.NumberOfDiscountsValue.ToString(), quantityChange % 1 == 0 ? Convert.ToInt32(quantityChange) : 1, UserInfoDTO.SellerId, Convert.ToDecimal(discount) * (quantityChange % 1 == 0 ? Convert.ToInt32(quantityChange) : 1));
                    }
                }
            }
            else
            {
                // A connected-product line that this update does not target keeps its own unit
                // discount, priced the same way as above.
                if (((tilesVm.IsConnectedProducts) && (!isOneUpdatedIndexes)) && tilesVm.UnitProductDiscount > 0)
                {
                    if ((tilesVm.CustomerGroupProductDiscount > 0) && (tilesVm.PriceRuleId != null && tilesVm.PriceRuleId > 0))
                    {
                        updatedExcVat = SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode && tilesVm.IsTakeAway ? tilesVm.ProductTakeAwayPriceInclVat - tilesVm.CustomerGroupProductDiscount - tilesVm.UnitProductDiscount : tilesVm.ProductPriceInclVat - tilesVm.CustomerGroupProductDiscount - tilesVm.UnitProductDiscount;
                    }
                    else
                    {
                        updatedExcVat = SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode && tilesVm.IsTakeAway ? tilesVm.ProductTakeAwayPriceInclVat - tilesVm.UnitProductDiscount : tilesVm.ProductPriceInclVat - tilesVm.UnitProductDiscount;
                    }
                    calcBillDiscount = Math.Round(updatedExcVat - (updatedExcVat - updatedExcVat / Convert.ToDecimal(tilesVm.BillProductVatRateMultiplier)), 2, MidpointRounding.AwayFromZero);
                }
                else
                {
                    // With no discount, the undiscounted normal or take-away prices, incl. and
                    // excl. VAT, are passed on.
                    updatedExcVat = SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode && tilesVm.IsTakeAway ? tilesVm.ProductTakeAwayPriceInclVat : tilesVm.ProductPriceInclVat;
                    calcBillDiscount = SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode && tilesVm.IsTakeAway ? tilesVm.ProductTakeAwayPriceExclVat : tilesVm.ProductPriceExclVat;
                }
            }

            tilesVm.ProductComment = commentsText;
            TilesVM item = tilesVm;
            // SetBongQty sees the line before SetQuantity changes its quantity.
            // _listBongChangeProduct is passed by ref and is also filled by the combo step above.
            SetBongQty(ref _listBongChangeProduct, ref item, quantity);
            tilesVm.SetQuantity(quantity, updatedExcVat, calcBillDiscount, discount, commentsText);
            // Storing the discount last keeps the comparisons above working against the previous
            // value.
            if (!tilesVm.IsConnectedProducts || isOneUpdatedIndexes)
            {
                tilesVm.UnitProductDiscount = discount;
            }

            // Cleared so that a later update does not rewrite the price unless the flag is set
            // again.
            tilesVm.IsTempPriceChanged = false;
        }
        /// <summary>
        /// The indexes of the tile and of its connected products counted per unit, which take the tile's quantity.
        /// </summary>
        private List<int> AddQtyToConnectedProduct(List<TilesVM> listTileProduct, TilesVM tilesVm)
        {
            // The tile's own index comes first; it is -1 if the tile is not in the list.
            var tileIndexes = new List<int> { listTileProduct.IndexOf(tilesVm) };
            if (tilesVm.HasConnectedProducts)
            {
                // Adds only connected lines counted per unit whose parent GUID equals this tile's
                // cart GUID, in list order.
                tileIndexes.AddRange(listTileProduct
                    .Where(t => t.IsConnectedProducts && t.ConnectedProducts != null && t.ConnectedProducts.IsPerUnit && t.ConnectedProducts.ParentCartIndexGuid == tilesVm.CartIndexGuid)
                    .Select(t => listTileProduct.IndexOf(t)));
            }
            return tileIndexes;
        }

        /// <summary>
        /// Makes the combo children of tilesVm follow its new quantity and recomputes combo totals.
        /// Children are matched by parent product id and by the shared cart GUID, so two cart lines
        /// of the same combo stay apart.
        /// </summary>
        private void ComboProductsQuantityUpdate(TilesVM tilesVm, decimal quantity)
        {

            // Nothing is done when the basket has no combo list or the list is empty.
            if (SelectedBasketsViewModel.SelectedBasket.ListComboProduct == null || SelectedBasketsViewModel.SelectedBasket.ListComboProduct.Count <= 0)
            {
                return;
            }

            foreach (TilesVM item in SelectedBasketsViewModel.SelectedBasket.ListComboProduct)
            {
                TilesVM comboItem = item;
                if (comboItem.ComboParentProductId == tilesVm.ProductId && comboItem.CartIndexGuid == tilesVm.CartIndexGuid)
                {
                    // Bong quantities are set first, while each child's ComboChildQuantity still
                    // holds its old value.
                    ComboProductsHelper.SetComboBongQty(ref _listBongChangeProduct, ref comboItem, quantity, tilesVm);
                }
            }

            var comboProductsList = SelectedBasketsViewModel.SelectedBasket.ListComboProduct
                .Where(x => x.ComboParentProductId == tilesVm.ProductId && x.CartIndexGuid == tilesVm.CartIndexGuid)
                .ToList();

            // A child's total count is its per-combo quantity times the parent's quantity. For
            // example, 2 per combo times 3 combos gives 6.
            comboProductsList.ForEach(i => { i.ComboChildQuantity = i.Quantity * quantity; });

            // Totals are recomputed for every combo item in the basket, not only this line's
            // children. Each uses the item's Quantity and its take-away or normal price.
            foreach (TilesVM item in SelectedBasketsViewModel.SelectedBasket.ListComboProduct)
            {
                var priceIncVat = SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode && item.IsTakeAway ? item.ProductTakeAwayPriceInclVat : item.ProductPriceInclVat;
                var priceExcVat = SelectedBasketsViewModel.SelectedBasket.IsActiveTakeAwayMode && item.IsTakeAway ? item.ProductTakeAwayPriceExclVat : item.ProductPriceExclVat;

                item.CartTotalProductPriceInclVat = item.Quantity * priceIncVat;
                item.CartTotalProductPriceExclVat = item.Quantity * priceExcVat;
            }
        }

        /// <summary>
        /// Creates a cart line for newTilesVM and adds it to listTileProduct together with its
        /// connected products; for a combo, it also adds the children to listComboProduct. Returns
        /// the new line. quantity only decides whether the line starts at 1; for any other value
        /// the line takes newTilesVM.Quantity.
        /// </summary>
        public static TilesVM AddNewTileProduct(TilesVM newTilesVM, List<TilesVM> listTileProduct, List<TilesVM> listComboProduct
            , bool isActiveReturnProductsMode, bool isActiveTakeAwayMode, bool checkForTakeAway = false, decimal quantity = 1m)
        {
            TilesVM tileProduct = new TilesVM();
            var isNewQuantity = quantity == 1;
            // Each call makes one new GUID, which the line and its combo children share.
            var cartIndexId = Guid.NewGuid();
            tileProduct.CartIndexGuid = cartIndexId;
            // The line number is worked out before the line is added to the list.
            tileProduct.LineNumber = TileHelper.GetNextLineNumber(tileProduct, listTileProduct);

            CopyProductWithCalculation(tileProduct, newTilesVM, false
                , isActiveTakeAwayMode, isActiveReturnProductsMode
                , cartIndexId, checkForTakeAway, isNew: isNewQuantity);

            // Connected products are added only once the line itself is in listTileProduct.
            listTileProduct.Add(tileProduct);

            ConnectedProductModel connectedProductModel = new ConnectedProductModel();
            connectedProductModel.AddConnectedProductList(listTileProduct, tileProduct, false, isActiveTakeAwayMode, isActiveReturnProductsMode);

            if (newTilesVM.IsCombo)
            {
                TilesModel tilesModel = new TilesModel();

                // Combo children are fetched by product id, priced for the take-away mode given.
                List<TilesVM> productsList = tilesModel.GetComboProducts(newTilesVM.ProductId, isActiveTakeAwayMode);

                if (productsList != null && productsList.Any())
                {
                    foreach (TilesVM product in productsList)
                    {
                        TilesVM comboTileProduct = new TilesVM();
                        // Each child shares the parent's GUID and line number, which is how
                        // ComboProductsQuantityUpdate finds it later.
                        comboTileProduct.CartIndexGuid = cartIndexId;
                        comboTileProduct.Quantity = product.Quantity;
                        comboTileProduct.LineNumber = tileProduct.LineNumber;

                        // Copied as a combo: the per-combo quantity is kept (negated in return
                        // mode), no campaign check runs and the bill prices are copied as they
                        // stand.
                        CopyProductWithCalculation(comboTileProduct, product, true
                            , isActiveTakeAwayMode, isActiveReturnProductsMode
                            , cartIndexId);

                        listComboProduct.Add(comboTileProduct);
                        connectedProductModel.AddConnectedProductList(listComboProduct, comboTileProduct, true, isActiveTakeAwayMode, isActiveReturnProductsMode);
                    }
                }
            }

            return tileProduct;
        }
    }
}
