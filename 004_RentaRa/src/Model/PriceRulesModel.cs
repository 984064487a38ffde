/*
 * Applies quantity-threshold, time-limited price rules to the cart's product lines (tiles),
 * changing the tiles in place. CheckForPriceRules drops lines that rules never price, asks
 * SelectPriceRules which rules are active now and have their purchase quantity met, and gives each
 * product one winning rule. It clears earlier rule discounts, then applies each rule. Ordinary
 * rules resize a single discounted stack tile through CreateOrUpdateStackTile; mix-match rules
 * discount the cheapest lines one unit at a time through CreateOrUpdateMixedStackTile.
 * UpdateDiscountedTile reprices a discounted tile and records Z-report counters and a journal
 * entry, and ResetDiscounts undoes that pricing and reverses the counters.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Core;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Globalization;
using System.Linq;
using RentaRa.Common;
using RentaRa.Common.Enums;
using RentaRa.ViewModel.ViewModel;
using BriraDor;
using RentaRa.Model.VM;
using RentaRa.ViewModel.RestaurantSalesViewModel.Helpers;

namespace RentaRa.Model
{
    /// <summary>
    /// Holds no cart state of its own: every method works on tile lists passed in and on shared
    /// settings such as CommonSettings._listPriceRules, ApplicationVariables.ServerDateTime and the
    /// ModulesHandler flags.
    /// </summary>
    public class PriceRulesModel
    {
        /// <summary>
        /// Helper models created with each instance: one supplies localized journal texts, one the
        /// excl-VAT price of combo parents, and one applies customer group discounts when rule
        /// discounts are taken off a clicked product.
        /// </summary>
        private readonly LanguageDataViewModel _languageModel = new LanguageDataViewModel();
        private readonly SalesOrderModel _salesOrderModel = new SalesOrderModel();
        private readonly CustomerGroupDiscountModel _customerGroupDiscountModel = new CustomerGroupDiscountModel();

        /// <summary>
        /// Check and apply price rules and return list to view
        /// P 1.0.13
        /// </summary>
        /// <param name="tileList"></param>
        /// <param name="isTakeAway"></param>
        /// <param name="customerGuid"></param>
        /// <param name="isRemovePriceRules"></param>
        /// <returns></returns>
        public List<TilesVM> CheckForPriceRules(List<TilesVM> tileList, bool isTakeAway = false, Guid customerGuid = default, bool isRemovePriceRules = false, TilesVM tileToCheck = null)
        {
            // With the price rules module off, the list is returned untouched, so no existing rule
            // discount is reset either.
            if (!ModulesHandler.IsActivePriceRules)
                return tileList;

            try
            {
                // Combo children (a non-zero ComboParentProductId), condiments, prefill vouchers,
                // gift cards and credit notes are never priced by rules; they stay in tileList but
                // take no part in any step below.
                var allTilesWhereLinesNotIn = tileList.Where(p => !((p.ComboParentProductId != null && p.ComboParentProductId != 0) || p.IsCondiment || p.IsPrefillVoucher || p.IsGiftCard || p.IsCreditNote)).ToList();

                // A clicked tile narrows ordinary (non-mix) rules to the lines of that product;
                // null means the whole eligible cart is checked.
                var tilesWithSameIdAsClickedTile = tileToCheck != null ? allTilesWhereLinesNotIn.Where(x => x.ProductId == tileToCheck.ProductId).ToList() : null;

                // Only rules valid at the server time whose purchase quantity is reached come
                // back, so a rule below its threshold is also not reset here.
                var priceRules = SelectPriceRules(allTilesWhereLinesNotIn, tilesWithSameIdAsClickedTile);

                // Distinct product ids named by any selected rule; a product in several rules
                // appears once.
                var productIdsForEveryRule = priceRules
                .SelectMany(pr => pr.ListPriceRuleDetails, (pr, prd) => prd.ProductId)
                .Distinct()
                .ToList();

                // Each product gets exactly one rule: highest Priority, then latest StartAt, then
                // highest PriceRuleId. Example: product 7 in rules A and B, both priority 2, B
                // starting later, so product 7 goes to B. A match is always found, because every
                // id came from at least one selected rule.
                var priceRulesForProducts = productIdsForEveryRule
                    .Select(productId => new
                    {
                        productId,
                        priceRuleId = priceRules
                            .Where(p => p.ListPriceRuleDetails.Any(q => q.ProductId == productId))
                            .OrderByDescending(p => p.Priority)
                            .ThenByDescending(p => p.StartAt)
                            .ThenByDescending(p => p.PriceRuleId)
                            .Select(p => p.PriceRuleId)
                            .FirstOrDefault()
                    }).Select(a => new Tuple<int, int>(a.productId, a.priceRuleId)).ToList();

                // When no rule applies, the else branch still runs the clicked-product check so a
                // returned or emptied stack gets its rule discount removed. Otherwise the
                // clicked-product check runs first; only when it does nothing are the rule
                // discounts on the affected lines reset before they are reapplied below.
                if (priceRules.Any())
                {
                    //Reset added price rules by clicking on same product
                    if (!IsResetPriceRulesAndApplyCustomerGroupsDiscountForProduct(tilesWithSameIdAsClickedTile, customerGuid, priceRules, isTakeAway))
                        ResetDiscounts(priceRules, tilesWithSameIdAsClickedTile ?? allTilesWhereLinesNotIn, isTakeAway, true);

                    // Removal mode stops after the reset, leaving every affected line at its
                    // normal price.
                    if (isRemovePriceRules)
                        return tileList;


                    // Rules are handled in the order SelectPriceRules returned them, which follows
                    // CommonSettings._listPriceRules.
                    foreach (var rule in priceRules)
                    {
                        // Products this rule won in the priority selection; a rule that lost all
                        // its products to stronger rules changes nothing.
                        var productsIdForRule = priceRulesForProducts.Where(p => p.Item2 == rule.PriceRuleId).Select(p => p.Item1).Distinct().ToList();

                        if (productsIdForRule.Any())
                        {
                            List<Guid> cartIndexGuidsForRule = null;
                            List<TilesVM> tilesListForRule = null;
                            // The mix-match flag is read from the database for each rule, not
                            // taken from the cached PriceRulesVM.
                            if (IsPriceRuleMixMatch(rule.PriceRuleId))
                            {
                                // Mix-match rules always look at the whole eligible cart, because
                                // the threshold and the discount span different products.
                                cartIndexGuidsForRule = allTilesWhereLinesNotIn.Where(p => productsIdForRule.Contains(p.ProductId)).Select(s => s.CartIndexGuid).ToList();
                                tilesListForRule = allTilesWhereLinesNotIn.Where(p => cartIndexGuidsForRule.Contains(p.CartIndexGuid)).ToList();

                                // Lines already tagged with this rule are reset first, so the
                                // cheapest-line discounts are rebuilt from zero on every pass.
                                ResetMixedStackTile(rule, tilesListForRule, tileList, isTakeAway);

                                CreateOrUpdateMixedStackTile(rule, tilesListForRule, tileList, isTakeAway);
                            }
                            else
                            {
                                // Ordinary rules use only the clicked product's lines when there
                                // are any, so clicking one product does not restack other
                                // products.
                                cartIndexGuidsForRule = (tilesWithSameIdAsClickedTile ?? allTilesWhereLinesNotIn).Where(p => productsIdForRule.Contains(p.ProductId)).Select(s => s.CartIndexGuid).ToList();
                                tilesListForRule = (tilesWithSameIdAsClickedTile ?? allTilesWhereLinesNotIn).Where(p => cartIndexGuidsForRule.Contains(p.CartIndexGuid)).ToList();

                                CreateOrUpdateStackTile(rule, tilesListForRule, tileList, isTakeAway);
                            }
                        }
                    }
                }
                else
                    IsResetPriceRulesAndApplyCustomerGroupsDiscountForProduct(tilesWithSameIdAsClickedTile, customerGuid, priceRules, isTakeAway);
            }
            catch (DbEntityValidationException vex)
            {
                // Each entity validation error is logged separately with its property name and
                // message.
                foreach (var err in vex.EntityValidationErrors)
                    foreach (var ex in err.ValidationErrors)
                        AppLog.Error(GetType().Name, "CheckForPriceRules(1)", @" == >Property: " + ex.PropertyName + @", Error: " + ex.ErrorMessage ?? "", "");
            }
            catch (UpdateException ex)
            {
                AppLog.Error(GetType().Name, "CheckForPriceRules(2)", ex.ToString(), "");
            }
            catch (DbUpdateException ex)
            {
                AppLog.Error(GetType().Name, "CheckForPriceRules(3)", ex.ToString(), "");
            }
            catch (Exception ex)
            {
                // Every exception is logged and swallowed, so the caller gets the list with
                // whatever changes were made before the failure.
                AppLog.Error(GetType().Name, "CheckForPriceRules(4)", ex.ToString(), "");
            }

            // The same list instance that came in, modified in place and, through the stack
            // helpers, with tiles added or removed.
            return tileList;
        }

        /// <summary>
        /// remove old discounted stack from viewcollection
        /// </summary>
        /// <param name="priceRule"></param>
        /// <param name="tilesWithRule"></param>
        /// <param name="tilesList"></param>
        /// <param name="isTakeAway"></param>
        private void ResetMixedStackTile(PriceRulesVM priceRule, List<TilesVM> tilesWithRule, List<TilesVM> tilesList, bool isTakeAway)
        {
            // Discounted lines are matched by rule name, not by PriceRuleId; ResetDiscounts then
            // keeps only products listed in this rule.
            var tilesWhereRuleAppliedToProduct = tilesWithRule.Where(x => priceRule.Name.Equals(x.PriceRuleName)).ToList();
            ResetDiscounts(new List<PriceRulesVM> { priceRule }, tilesWhereRuleAppliedToProduct, isTakeAway, true);
        }

        /// <summary>
        /// Get prices that will be applied
        /// P 1.0.13
        /// </summary>
        /// <param name="tileListToCheckPriceRules"></param>
        /// <param name="tilesWithSameIdAsClickedTile"></param>
        /// <returns></returns>
        private List<PriceRulesVM> SelectPriceRules(List<TilesVM> tileListToCheckPriceRules, List<TilesVM> tilesWithSameIdAsClickedTile)
        {
            // Products are compared by id only, so several lines of one product count once here,
            // while quantities are summed further down.
            var productIdsToCheckForPriceRules = tileListToCheckPriceRules.Select(p => p.ProductId).Distinct().ToList();
            // DayOfWeek cast to int (Sunday is 0), the form compared with the Day of timetable
            // entries.
            var dayOfWeek = (int)ApplicationVariables.ServerDateTime.DayOfWeek;
            var serverTimeOfDay = ApplicationVariables.ServerDateTime.TimeOfDay;

            // Both period bounds are inclusive, so a rule is live exactly at its StartAt and at
            // its EndAt.
            var allPriceRulesInCurrentPeriod = CommonSettings._listPriceRules.Where(m => m.StartAt <= ApplicationVariables.ServerDateTime && m.EndAt >= ApplicationVariables.ServerDateTime).ToList();

            var wantedPriceRules = new List<PriceRulesVM>();
            foreach (var priceRule in allPriceRulesInCurrentPeriod)
            {

                // Products of this rule that are in the cart; for a rule with none of its products
                // in the cart the list is empty and the sum below is zero.
                var productIdsInCurrentPriceRuleToCheck = priceRule.ListPriceRuleDetails.Where(p => productIdsToCheckForPriceRules.Contains(p.ProductId)).Select(p => (p.ProductId)).ToList();

                var sum = new decimal();
                if (IsPriceRuleMixMatch(priceRule.PriceRuleId))
                {
                    // Mix-match totals all matching products across the cart. Example: rule over
                    // products 1 and 2 with purchase quantity 3; cart holds 2 of product 1 and 1
                    // of product 2, so the sum is 3 and the rule qualifies.
                    sum = tileListToCheckPriceRules.Where(p => productIdsInCurrentPriceRuleToCheck.Contains(p.ProductId)).Sum(p => (p.Quantity));
                }
                else
                {
                    // Ordinary rules total only the clicked product's lines when given, else the
                    // whole eligible cart; the null-conditional chain falls back to zero.
                    sum = ((tilesWithSameIdAsClickedTile ?? tileListToCheckPriceRules)?.Where(p => productIdsInCurrentPriceRuleToCheck.Contains(p.ProductId)).Sum(p => (p.Quantity))) ?? decimal.Zero;
                }

                // A rule with timetable entries passes only if one entry has today's day and a
                // FromTime..ToTime range (inclusive) containing the current server time; a rule
                // without a timetable, or with an empty one, always passes.
                var isInPair = priceRule.IsTimeTable && priceRule.ListPriceRuleTimeTableDetails.Any()
                    ? (priceRule.IsTimeTable && priceRule.ListPriceRuleTimeTableDetails.Any(p => p.Day == dayOfWeek && p.FromTime <= serverTimeOfDay && p.ToTime >= serverTimeOfDay))
                    : (true);

                // The threshold is inclusive: a purchase quantity of 3 is met by exactly 3 units.
                if (sum >= priceRule.PurchaseQuantity && isInPair)
                {
                    wantedPriceRules.Add(priceRule);
                }
            }

            return wantedPriceRules;
        }

        /// <summary>
        /// Returns if price rule value must mix match with more then one product
        /// </summary>
        /// <param name="priceRuleId"></param>
        /// <returns></returns>
        private bool IsPriceRuleMixMatch(int priceRuleId)
        {
            // A new data context is opened and disposed per call; an unknown rule id gives false
            // through FirstOrDefault.
            using (var db = new BaseDA())
            {
                return db.PTDB.PriceRules
                    .Where(priceRule => priceRule.PriceRuleId == priceRuleId)
                    .Select(priceRule => priceRule.MixProductInPriceRule)
                    .FirstOrDefault();
            }
        }

        /// <summary>
        /// Reset price rule discounts and apply customer group discounts for the clicked product
        /// </summary>
        /// <param name="listToRemove"></param>
        /// <param name="customerGuid"></param>
        /// <param name="rules"></param>
        /// <param name="isTakeAway"></param>
        private bool IsResetPriceRulesAndApplyCustomerGroupsDiscountForProduct(List<TilesVM> listToRemove, Guid customerGuid, List<PriceRulesVM> rules, bool isTakeAway)
        {
            // Without a clicked product nothing is reset and false is returned, so the caller does
            // its own reset.
            if (listToRemove != null)
            {
                // Fires when the clicked product has only its stack tile left, or when its total
                // quantity is negative (a return). Then all its lines lose rule pricing and get
                // customer group discounts instead, and true tells the caller to skip its reset.
                if ((listToRemove.Count == 1 && listToRemove.Any(x => x.IsStackOfPriceRulesDiscounts)) || listToRemove.Sum(x => x.Quantity) < 0)
                {
                    // Clearing the flag makes the former stack tile an ordinary line, so later
                    // passes neither reuse it as a stack nor hit this branch again.
                    var stackTile = listToRemove.FirstOrDefault(x => x.IsStackOfPriceRulesDiscounts);
                    if (stackTile != null)
                        stackTile.IsStackOfPriceRulesDiscounts = false;
                    ResetDiscounts(rules, listToRemove, isTakeAway, false);
                    _customerGroupDiscountModel.CheckForCustomerGroupDiscount(listToRemove, customerGuid, isTakeAway, false, null);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reset prices and price rule for tiles from list
        /// </summary>
        /// <param name="tilesList"></param>
        /// <param name="isRemoveOnlyWithPriceRules">Bool flag if you want remove only tiles with some of tiles</param>
        private void ResetDiscounts(List<PriceRulesVM> priceRules, List<TilesVM> tilesList, bool isTakeAway, bool isRemoveOnlyWithPriceRules)
        {
            // By default every tile given is reset, whatever rule it carries.
            var listToRemove = tilesList;

            // Restricted form: only tiles whose product is listed in one of the given rules are
            // reset.
            if (isRemoveOnlyWithPriceRules)
                listToRemove = tilesList
                    .Where(p => priceRules.Any(x => x.ListPriceRuleDetails.Any(c => c.ProductId == p.ProductId))).ToList();

            foreach (var tile in listToRemove)
            {
                // The takeaway price applies only when the order is takeaway and the tile itself
                // is marked takeaway.
                var unitProductPriceInclVat = Convert.ToDecimal(isTakeAway && tile.IsTakeAway ? tile.ProductTakeAwayPriceInclVat : tile.ProductPriceInclVat);
                var unitProductPriceExclVat = Convert.ToDecimal(isTakeAway && tile.IsTakeAway ? tile.ProductTakeAwayPriceExclVat : tile.ProductPriceExclVat);

                // Reverses the discount counter recorded when the discount was applied; the count
                // is the quantity when it is whole and 1 when it is fractional. Example: quantity
                // 3, unit discount 2.50 gives count -3 and value -7.50; quantity 0.4 gives -1 and
                // -2.50.
                if (tile.UnitProductDiscount > decimal.Zero)
                {
                    ApplicationVariables.ObjCashSettlementModel.InsertZReportCounters(EnumCounterCodes.NumberOfDiscountsValue.ToString(), -1 * (tile.Quantity % 1 == 0 ? Convert.ToInt32(tile.Quantity) : 1), UserInfoDTO.SellerId, -Convert.ToDecimal(tile.UnitProductDiscount) * (tile.Quantity % 1 == 0 ? Convert.ToInt32(tile.Quantity) : 1));
                }
                tile.CartTotalProductPriceInclVat = tile.Quantity * unitProductPriceInclVat;
                tile.CartTotalProductPriceExclVat = tile.Quantity * unitProductPriceExclVat;
                tile.UnitProductDiscount = decimal.Zero;
                tile.ProductDiscountPercentage = decimal.Zero;
                // VAT is taken out of the incl-VAT total. Example: quantity 2, price 12.50,
                // multiplier 1.25 gives 25 - 20 = 5.
                tile.ProductVat = tile.Quantity * unitProductPriceInclVat - tile.Quantity * unitProductPriceInclVat / Convert.ToDecimal(tile.BillProductVatRateMultiplier);
                tile.BillUnitProductPriceInclVat = unitProductPriceInclVat;
                tile.BillUnitProductPriceExclVat = unitProductPriceExclVat;
                // Clearing the rule id and name removes the tile from later name-based matches
                // such as ResetMixedStackTile and GetCheapestTileWithoutDiscount.
                tile.PriceRuleId = 0;
                tile.PriceRuleName = string.Empty;
                // Both branches build the same quantity and price label; only the star differs,
                // shown for a manually changed price or a comment.
                if (tile.IsPriceChanged || !string.IsNullOrWhiteSpace(tile.ProductComment))
                {
                    tile.CartProductQuantityPriceLabel = tile.Quantity.ToString().Trim() + GetWeightScale(tile) + " * " +
                        unitProductPriceInclVat.ToString("N", CultureInfo.CurrentCulture);
                    tile.StarText = "*";
                }
                else
                {
                    tile.CartProductQuantityPriceLabel = tile.Quantity.ToString().Trim() + GetWeightScale(tile) + " * " +
                        unitProductPriceInclVat.ToString("N", CultureInfo.CurrentCulture);
                    tile.StarText = string.Empty;
                }
            }
        }

        /// <summary>
        /// update discounted tile
        /// P 1.0.13
        /// </summary>
        /// <param name="priceRule"></param>
        /// <param name="tile"></param>
        /// <param name="tilesList"></param>
        /// <param name="isTakeAway"></param>
        private void UpdateDiscountedTile(PriceRulesVM priceRule, TilesVM tile, List<TilesVM> tilesList, bool isTakeAway)
        {
            // The rule's percentage is taken as an absolute value and capped at 100. Example: -30
            // becomes 30, and 150 becomes 100.
            var absDiscountPercent = Math.Abs(Convert.ToDecimal(priceRule.DiscountPercent)) > 100 ? 100 : Math.Abs(Convert.ToDecimal(priceRule.DiscountPercent));
            var multiplyDiscountPercent = absDiscountPercent / 100;

            //Type of discount in Price rules is -- Discount percent
            var discountInCurrency = Math.Round(Convert.ToDecimal(isTakeAway && tile.IsTakeAway ? tile.ProductTakeAwayPriceInclVat : tile.ProductPriceInclVat) * multiplyDiscountPercent, 2, MidpointRounding.AwayFromZero);
            decimal unitProductPriceInclVat, unitProductPriceExclVat;
            // A discount that rounds to zero leaves the tile at list price and records no counter
            // or journal event, but the tile still gets the rule id below.
            if (discountInCurrency > decimal.Zero)
            {
                unitProductPriceInclVat = Convert.ToDecimal(isTakeAway && tile.IsTakeAway ? tile.ProductTakeAwayPriceInclVat : tile.ProductPriceInclVat) - discountInCurrency;
                // Combos take their excl-VAT price from the sales order model; other tiles use
                // incl price divided by the VAT multiplier, rounded to cents. Example: 7.49 with
                // multiplier 1.25 gives 5.992, which becomes 5.99.
                unitProductPriceExclVat = tile.IsCombo ? Convert.ToDecimal(_salesOrderModel.GetExclVatPriceForParentCombo(tile.ProductId, unitProductPriceInclVat)) : Math.Round(unitProductPriceInclVat - (unitProductPriceInclVat - unitProductPriceInclVat / Convert.ToDecimal(tile.BillProductVatRateMultiplier)), 2, MidpointRounding.AwayFromZero);

                // Any discount already counted for this tile is reversed first, so reapplying a
                // rule does not double the Z-report totals.
                if (tile.UnitProductDiscount > decimal.Zero)
                {
                    ApplicationVariables.ObjCashSettlementModel.InsertZReportCounters(EnumCounterCodes.NumberOfDiscountsValue.ToString(), -1 * (tile.Quantity % 1 == 0 ? Convert.ToInt32(tile.Quantity) : 1), UserInfoDTO.SellerId, -Convert.ToDecimal(tile.UnitProductDiscount) * (tile.Quantity % 1 == 0 ? Convert.ToInt32(tile.Quantity) : 1));
                }

                // Records the new discount using the same whole or fractional quantity rule as the
                // reversal above.
                ApplicationVariables.ObjCashSettlementModel.InsertZReportCounters(EnumCounterCodes.NumberOfDiscountsValue.ToString(), tile.Quantity % 1 == 0 ? Convert.ToInt32(tile.Quantity) : 1, UserInfoDTO.SellerId, Convert.ToDecimal(discountInCurrency) * (tile.Quantity % 1 == 0 ? Convert.ToInt32(tile.Quantity) : 1));
                // Journal text fills the rule name and id into the localized template, then adds
                // product id, name and the discount shown as a percentage.
                ApplicationVariables.ObjJournalModel.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(), _languageModel.GetLangDictValue(EnumJournalEventText.JournalPriceRuleDiscount.ToString(), "Price rule discount is applied.").Replace("%PRICE RULE NAME%", priceRule.Name).Replace("%PRICE RULE ID%", priceRule.PriceRuleId.ToString()) + " " + _languageModel.GetLangDictValue("ProductId", "Product Id") + ": " + tile.ProductId +
                                                                                       ", " + _languageModel.GetLangDictValue("lblProductName", "Product Name") + ": " + tile.ProductName + ", " +
                                                                                       _languageModel.GetLangDictValue("lblDiscount", "Discount") + ": " +
                                                                                       (absDiscountPercent > 0 ? absDiscountPercent.ToString("N", CultureInfo.CurrentCulture) + "%" : discountInCurrency.ToString("N", CultureInfo.CurrentCulture)), UserInfoDTO.SellerId);
            }
            else
            {
                unitProductPriceInclVat = Convert.ToDecimal(isTakeAway && tile.IsTakeAway ? tile.ProductTakeAwayPriceInclVat : tile.ProductPriceInclVat);
                unitProductPriceExclVat = Convert.ToDecimal(isTakeAway && tile.IsTakeAway ? tile.ProductTakeAwayPriceExclVat : tile.ProductPriceExclVat);
            }

            // Each update gives the tile a new cart index guid, so the repriced tile counts as a
            // new cash register entry, as the comment below explains.
            var cartIndexGuid = Guid.NewGuid();
            tile.CartTotalProductPriceInclVat = tile.Quantity * unitProductPriceInclVat;
            tile.CartTotalProductPriceExclVat = tile.Quantity * unitProductPriceExclVat;
            // The discount is stored even when zero, which also clears any earlier unit discount
            // from the tile.
            tile.UnitProductDiscount = discountInCurrency;
            tile.ProductDiscountPercentage = absDiscountPercent;
            tile.ProductVat = tile.Quantity * unitProductPriceInclVat - tile.Quantity * unitProductPriceInclVat / Convert.ToDecimal(tile.BillProductVatRateMultiplier);

            tile.BillUnitProductPriceInclVat = unitProductPriceInclVat;
            tile.BillUnitProductPriceExclVat = unitProductPriceExclVat;
            //Set new line number if we have an candidate for applying discount
            //Every candidate that comes to update is new entity in cash register, so we need
            //to set new line number and cart index guid and add sum of discount
            tile.LineNumber = TileHelper.GetNextLineNumber(tile, tilesList, null);
            tile.CartIndexGuid = cartIndexGuid;
            tile.PriceRuleId = priceRule.PriceRuleId;
            tile.PriceRuleName = priceRule.Name;
            // A discounted tile shows the rule name after the star, unlike the plain star
            // ResetDiscounts uses.
            if (discountInCurrency > decimal.Zero || tile.IsPriceChanged || !string.IsNullOrWhiteSpace(tile.ProductComment))
            {
                tile.CartProductQuantityPriceLabel = tile.Quantity.ToString().Trim() + GetWeightScale(tile) + " * " +
                    unitProductPriceInclVat.ToString("N", CultureInfo.CurrentCulture);
                tile.StarText = "*" + priceRule.Name;
            }
            else
            {
                tile.CartProductQuantityPriceLabel = tile.Quantity.ToString().Trim() + GetWeightScale(tile) + " * " +
                         unitProductPriceInclVat.ToString("N", CultureInfo.CurrentCulture);
                tile.StarText = string.Empty;
            }
        }

        /// <summary>
        /// Create or update discounted stack tiles
        /// P 1.0.13
        /// </summary>
        /// <param name="priceRule"></param>
        /// <param name="tilesWithRule"></param>
        /// <param name="tilesList"></param>
        /// <param name="isTakeAway"></param>
        private void CreateOrUpdateStackTile(PriceRulesVM priceRule, List<TilesVM> tilesWithRule, List<TilesVM> tilesList, bool isTakeAway)
        {
            // At most one stack tile per product set is reused; the first flagged line found is
            // taken.
            var discountStackTile = tilesWithRule.FirstOrDefault(x => x.IsStackOfPriceRulesDiscounts);
            // Quantities are taken as absolute whole numbers. Example: purchase 3, discount 1,
            // cart quantity 7 gives a multiplier of 2 and a stack of 2 discounted units.
            var purchaseQty = Math.Abs(Convert.ToInt32(priceRule.PurchaseQuantity));
            var discountQty = Math.Abs(Convert.ToInt32(priceRule.DiscountQuantity));
            var qty = tilesWithRule.Sum(x => x.Quantity);
            var multiplyQty = Math.Abs(Math.Truncate(qty / purchaseQty));
            var discountStackQty = Math.Abs(discountQty * multiplyQty);
            var oldStackQty = discountStackTile?.Quantity ?? 0;
            // The first time the threshold is met, a stack tile is copied from the first line with
            // the full stack quantity and added both to the cart and to the working list.
            if (discountStackTile == null && qty >= purchaseQty)
            {
                discountStackTile = CreateTileCopy(tilesWithRule.First(), discountStackQty, true);
                tilesList.Add(discountStackTile);
                tilesWithRule.Add(discountStackTile);
            }

            // Checks whether the lines outside the stack still justify the stack's current size.
            // Example: stack 2, discount 1, total 7: (7 - 2 - 2) / 3 = 1, so the stack is updated.
            // A negative ratio, as after a return, also forces an update.
            var stackDiscountNeedsToBeAdded = ((qty - oldStackQty - oldStackQty / discountQty) / purchaseQty) >= 1;
            if (!stackDiscountNeedsToBeAdded && ((qty - oldStackQty - oldStackQty / discountQty) / purchaseQty) < 0)
                stackDiscountNeedsToBeAdded = true;

            // The stack is set to the new discounted quantity, and the difference is taken from or
            // given back to regular lines, so the product's total quantity stays the same.
            if (discountStackTile != null && stackDiscountNeedsToBeAdded)
            {
                //Exact quantity for discount is defined in price rule
                //Price rule has PurchaseQty - price is applied to this number of products(if number of products in cart meet this price rule),
                //and DiscountQty - number that you get after you purchase PurchaseQty products (you have discount on them also)
                discountStackTile.SetQuantity(discountStackQty, discountStackTile.ProductPriceInclVat, discountStackTile.ProductPriceExclVat, discountStackTile.UnitProductDiscount, discountStackTile.ProductComment);
                // Reversed in place, so the newest regular lines give up units first.
                tilesWithRule.Reverse();
                var listOfGuids = new List<Guid>();
                // A positive value is how many units move from regular lines into the grown stack;
                // a negative one means the stack shrank and that many units go back to full price.
                var qtyNeedToGoAfterDiscount = discountStackQty - oldStackQty;
                var needToAdd = new decimal();
                if (qtyNeedToGoAfterDiscount < 0)
                {
                    needToAdd = -qtyNeedToGoAfterDiscount;
                }
                var restOfTiles = tilesWithRule.Where(x => x.CartIndexGuid != discountStackTile.CartIndexGuid);
                if (needToAdd != 0)
                {
                    // With accumulation on, returned units are added to one existing regular line;
                    // otherwise each returned unit becomes its own new single-unit line.
                    if (PosHandler.IsAccumulateNumber)
                    {
                        if (restOfTiles.Count() == 1)
                        {
                            var lastTile = restOfTiles.FirstOrDefault();
                            lastTile.SetQuantity(lastTile.Quantity + needToAdd, lastTile.ProductPriceInclVat, lastTile.ProductPriceExclVat, lastTile.UnitProductDiscount, lastTile.ProductComment);
                        }
                        else
                        {
                            var lastTile = restOfTiles.LastOrDefault();
                            lastTile.SetQuantity(lastTile.Quantity + needToAdd, lastTile.ProductPriceInclVat, lastTile.ProductPriceExclVat, lastTile.UnitProductDiscount, lastTile.ProductComment);
                        }
                    }
                    else
                    {
                        for (int i = 0; i < needToAdd; i++)
                        {
                            var tile = CreateTileCopy(discountStackTile, 1, false);
                            // The new line is copied from the stack tile, so its discount and
                            // comment are cleared to keep it at full price.
                            tile.SetQuantity(1, tile.ProductPriceInclVat, tile.ProductPriceExclVat, 0, string.Empty);
                            tilesList.Add(tile);
                        }
                    }
                }
                else
                {
                    // Whole lines absorbed by the stack are collected for removal, and a line
                    // absorbed only in part is shrunk. Example: 2 units needed, lines of 1 and 3:
                    // the first is removed (1 left) and the second drops to 2.
                    foreach (var tile in restOfTiles)
                    {
                        var rest = qtyNeedToGoAfterDiscount - tile.Quantity;
                        if (rest >= 0)
                        {
                            listOfGuids.Add(tile.CartIndexGuid);
                            qtyNeedToGoAfterDiscount = rest;
                            if (rest == 0)
                                break;
                        }
                        else
                        {
                            tile.SetQuantity(tile.Quantity - qtyNeedToGoAfterDiscount, tile.ProductPriceInclVat, tile.ProductPriceExclVat, tile.UnitProductDiscount, tile.ProductComment);
                            break;
                        }
                    }

                    // Absorbed lines are removed from the full cart list by guid.
                    tilesList.RemoveAll(x => listOfGuids.Any(g => g == x.CartIndexGuid));
                }
            }

            // The stack is repriced with the rule, then moved to the end of the cart with a fresh
            // line number.
            if (discountStackTile != null)
            {
                UpdateDiscountedTile(priceRule, discountStackTile, tilesList, isTakeAway);
                // Removing it first keeps the stack's own line number out of the next-number
                // calculation.
                tilesList.Remove(discountStackTile);
                discountStackTile.LineNumber = TileHelper.GetNextLineNumber(discountStackTile, tilesList, null);
                tilesList.Add(discountStackTile);
            }
        }

        /// <summary>
        /// Get the cheapest product without the discount
        /// </summary>
        /// <param name="tilesWithRule">List of tiles that have price rule discount</param>
        /// <param name="priceRule">price rule</param>
        /// <returns></returns>
        private TilesVM GetCheapestTileWithoutDiscount(List<TilesVM> tilesWithRule, PriceRulesVM priceRule)
        {
            // Only lines not already carrying this rule's name are candidates: cheapest incl-VAT
            // price first, then the smallest quantity; null when every line is discounted.
            var tilesOrderedByPrice = tilesWithRule.Where(x => !priceRule.Name.Equals(x.PriceRuleName))
                            .OrderBy(x => x.ProductPriceInclVat)
                            .ThenBy(x => x.Quantity)
                            .FirstOrDefault();

            return tilesOrderedByPrice;
        }

        /// <summary>
        /// Create or update stacked price rule discounts in Mix Matching discount products
        /// </summary>
        /// <param name="priceRule">Active price rule</param>
        /// <param name="tilesWithRule">List of tiles with price rule</param>
        /// <param name="tilesList">List of all tiles in cart</param>
        /// <param name="isTakeAway"></param>
        private void CreateOrUpdateMixedStackTile(PriceRulesVM priceRule, List<TilesVM> tilesWithRule, List<TilesVM> tilesList, bool isTakeAway)
        {
            // Lines already discounted by this rule, matched by rule name.
            var tilesWithPriceRuleDiscount = tilesWithRule.Where(x => priceRule.Name.Equals(x.PriceRuleName)).ToList();

            var purchaseQty = Math.Abs(Convert.ToInt32(priceRule.PurchaseQuantity));
            var discountQty = Math.Abs(Convert.ToInt32(priceRule.DiscountQuantity));

            // Example: purchase 2, discount 1, five units in total gives a multiplier of 2, so 2
            // units should end up discounted.
            var multiplyQty = Math.Abs(Math.Truncate(tilesWithRule.Sum(x => x.Quantity) / purchaseQty));

            //Discount stack qty, count how many tiles should have the discount
            var discountStackQty = Math.Abs(discountQty * multiplyQty);

            // Sums quantities, not lines, so a single line holding 2 discounted units counts as 2.
            var justDiscountedStackQty = tilesWithPriceRuleDiscount.Sum(x => x.Quantity);

            // Each recursive call discounts one more unit on the cheapest undiscounted line and
            // recounts, until the discounted quantity reaches the target.
            if (discountStackQty > justDiscountedStackQty)
            {
                var cheapestTile = GetCheapestTileWithoutDiscount(tilesWithRule, priceRule);
                ApplyDiscountToCheapestTile(cheapestTile, tilesWithRule, tilesList, priceRule, isTakeAway);
                CreateOrUpdateMixedStackTile(priceRule, tilesWithRule, tilesList, isTakeAway);
            }
        }

        /// <summary>
        /// Applying the disscount to the cheapest tile, procentual discount type on the full amount
        /// </summary>
        /// <param name="cheapestTile">cheapest tile to apply the discount</param>
        /// <param name="tilesWithRule">list of tiles with the applied rule</param>
        /// <param name="tilesList">list of all tiles</param>
        /// <param name="priceRule">Price Rule</param>
        /// <param name="isTakeAway">is this order take away</param>
        private void ApplyDiscountToCheapestTile(TilesVM cheapestTile, List<TilesVM> tilesWithRule, List<TilesVM> tilesList, PriceRulesVM priceRule, bool isTakeAway)
        {
            var discountStackTile = new TilesVM();
            // A line with more than one unit has one unit split off as a separate discounted copy;
            // a line of one unit or less is discounted whole.
            if (cheapestTile.Quantity > 1)
            {
                discountStackTile = CreateTileCopy(cheapestTile, 1, true);
                cheapestTile.SetQuantity(cheapestTile.Quantity - 1, cheapestTile.ProductPriceInclVat, cheapestTile.ProductPriceExclVat, cheapestTile.UnitProductDiscount, cheapestTile.ProductComment);
                tilesList.Add(discountStackTile);
                tilesWithRule.Add(discountStackTile);
            }
            else
            {
                discountStackTile = cheapestTile;
            }
            // The stack flag lets the clicked-product check and the stack logic recognize this
            // line as a rule discount line.
            discountStackTile.IsStackOfPriceRulesDiscounts = true;
            discountStackTile.SetQuantity(discountStackTile.Quantity, discountStackTile.ProductPriceInclVat, discountStackTile.ProductPriceExclVat, discountStackTile.UnitProductDiscount, discountStackTile.ProductComment);

            // Pricing with the rule also gives the tile a new guid and the rule's name, so
            // GetCheapestTileWithoutDiscount skips it on the next recursion.
            UpdateDiscountedTile(priceRule, discountStackTile, tilesList, isTakeAway);
            // The tile is removed before its next line number is taken, then added at the end of
            // the cart.
            tilesList.Remove(discountStackTile);
            discountStackTile.LineNumber = TileHelper.GetNextLineNumber(discountStackTile, tilesList, null);
            tilesList.Add(discountStackTile);
        }

        /// <summary>
        /// Create copy of tiles with stacked discount
        /// </summary>
        /// <param name="tileToCopy"></param>
        /// <param name="quantity"></param>
        /// <param name="isStackOfDiscounted"></param>
        /// <returns></returns>
        private TilesVM CreateTileCopy(TilesVM tileToCopy, decimal quantity, bool isStackOfDiscounted)
        {
            // The copy gets its own cart index guid so it is a separate cart line; its line number
            // comes from the source, and stack callers replace it later.
            var cartIndexGuid = Guid.NewGuid();

            TilesVM tile = new TilesVM();
            tile.ProductName = tileToCopy.ProductName;
            tile.Quantity = quantity;
            tile.CartTotalProductPriceInclVat = tileToCopy.CartTotalProductPriceInclVat;
            tile.CartTotalProductPriceExclVat = tileToCopy.CartTotalProductPriceExclVat;
            tile.ProductPriceInclVat = tileToCopy.ProductPriceInclVat;
            tile.ProductPriceExclVat = tileToCopy.ProductPriceExclVat;
            tile.ProductTakeAwayPriceExclVat = tileToCopy.ProductTakeAwayPriceExclVat;
            tile.ProductTakeAwayPriceInclVat = tileToCopy.ProductTakeAwayPriceInclVat;
            tile.UnitProductDiscount = tileToCopy.UnitProductDiscount;
            tile.ProductDiscountPercentage = tileToCopy.ProductDiscountPercentage;
            tile.BillUnitProductPriceExclVat = tileToCopy.BillUnitProductPriceExclVat;
            tile.BillUnitProductPriceInclVat = tileToCopy.BillUnitProductPriceInclVat;
            tile.BillProductVatRateMultiplier = tileToCopy.BillProductVatRateMultiplier;
            tile.BillProductVatRateId = tileToCopy.BillProductVatRateId;
            tile.ProductVat = tileToCopy.ProductVat;
            tile.ProductVatRateMultiplier = tileToCopy.ProductVatRateMultiplier;
            tile.ProductId = tileToCopy.ProductId;
            tile.ProductNumber = tileToCopy.ProductNumber;

            tile.ProductVatRateId = tileToCopy.ProductVatRateId;
            tile.ProductTakeAwayVatRateMultiplier = tileToCopy.ProductTakeAwayVatRateMultiplier;
            tile.ProductTakeAwayVatRateId = tileToCopy.ProductTakeAwayVatRateId;
            tile.ProductTakeAwayPriceExclVat = tileToCopy.ProductTakeAwayPriceExclVat;

            tile.ProductPurchasePrice = tileToCopy.ProductPurchasePrice;

            tile.IsTakeAway = tileToCopy.IsTakeAway;
            tile.IsPriceChanged = tileToCopy.IsPriceChanged;
            tile.IsTakeAway = tileToCopy.IsTakeAway;
            tile.IsBonged = tileToCopy.IsBonged;
            tile.IsCreditNote = tileToCopy.IsCreditNote;
            tile.IsGiftCard = tileToCopy.IsGiftCard;
            tile.IsPrefillVoucher = tileToCopy.IsPrefillVoucher;
            tile.IsLocked = tileToCopy.IsLocked;
            tile.IsOrderTakeAway = tileToCopy.IsOrderTakeAway;
            tile.ProductComment = tileToCopy.ProductComment;
            tile.IsCartProductChanged = tileToCopy.IsCartProductChanged;
            tile.StarText = tileToCopy.StarText;
            tile.IsProductDefective = tileToCopy.IsProductDefective;
            tile.RequireWeight = tileToCopy.RequireWeight;
            tile.ChildProductsOnReceipt = tileToCopy.ChildProductsOnReceipt;

            tile.CartIndexGuid = cartIndexGuid;

            tile.CategoryId = tileToCopy.CategoryId;

            tile.IsCombo = tileToCopy.IsCombo;

            tile.ComboParentProductId = tileToCopy.ComboParentProductId;

            tile.IsCampaignActive = tileToCopy.IsCampaignActive;
            tile.Campaign = tileToCopy.Campaign;

            tile.LineNumber = tileToCopy.LineNumber;

            tile.RowNumberUuid = tileToCopy.RowNumberUuid;

            tile.ParkedOrderUuid = tileToCopy.ParkedOrderUuid;

            tile.IsConnectedProducts = tileToCopy.IsConnectedProducts;

            tile.HasConnectedProducts = tileToCopy.HasConnectedProducts;

            tile.IsProductDefective = tileToCopy.IsProductDefective;
            tile.WeightUnit = tileToCopy.WeightUnit;
            // The stack flag comes from the caller, not the source, so copies made to return units
            // to full price are ordinary lines.
            tile.IsStackOfPriceRulesDiscounts = isStackOfDiscounted;

            // Unlike UpdateDiscountedTile, the label here uses the copied bill unit price and the
            // star carries no rule name.
            if (tile.UnitProductDiscount > decimal.Zero || tile.IsPriceChanged || !string.IsNullOrWhiteSpace(tile.ProductComment))
            {
                tile.CartProductQuantityPriceLabel = tile.Quantity + GetWeightScale(tileToCopy) + " * " +
                    tile.BillUnitProductPriceInclVat.ToString("N", CultureInfo.CurrentCulture);
                tile.StarText = "*";
            }
            else
            {
                tile.CartProductQuantityPriceLabel = tile.Quantity + GetWeightScale(tileToCopy) + " * " +
                         tile.BillUnitProductPriceInclVat.ToString("N", CultureInfo.CurrentCulture);
                tile.StarText = string.Empty;
            }

            // For connected products only the editable, force and per-unit flags are carried into
            // a new ConnectedProductVM.
            if (tileToCopy.IsConnectedProducts)
            {
                tile.ConnectedProducts = new ConnectedProductVM
                {
                    IsEditable = tileToCopy.ConnectedProducts.IsEditable,
                    IsForce = tileToCopy.ConnectedProducts.IsForce,
                    IsPerUnit = tileToCopy.ConnectedProducts.IsPerUnit
                };
            }

            return tile;
        }


        /// <summary>
        /// Return weight scale ex:kg,pc etc
        /// </summary>
        /// <param name="tile"></param>
        /// <param name="isReturn"></param>
        /// <returns></returns>
        public static string GetWeightScale(TilesVM tile, bool isReturn = false)
        {
            // Returns the weight unit to append after a quantity in labels, or an empty string;
            // any exception is logged and also gives an empty string.
            try
            {
                //Get weight scale unit for return tile
                if (isReturn
                    && !string.IsNullOrWhiteSpace(tile.WeightUnit))
                {
                    // For returns, the tile's stored unit is used whenever it has one, without
                    // checking the scale module.
                    return tile.WeightUnit;
                }

                // Otherwise a unit is shown only with the product scale module active, on a tile
                // that requires weighing and has a unit set.
                if (ModulesHandler.IsActiveProductScale
                    && tile != null
                    && tile.RequireWeight
                    && !string.IsNullOrWhiteSpace(tile.WeightUnit))
                {
                    return tile.WeightUnit;
                }

                return "";
            }
            catch (Exception e)
            {
                AppLog.Error(nameof(PriceRulesModel), "GetWeightScale", e.ToString(), "");
                return "";
            }
        }
    }
}
