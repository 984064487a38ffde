/*
 * Looks up the campaign prices that apply at the server's current time and writes them onto sales
 * tiles, keeping each tile's earlier prices so they can be restored. Both public methods open one
 * BaseDA, load the running campaigns for the tiles' product ids through GetRunningCampaigns, and
 * hand each tile to ApplyCampaign. ApplyCampaign picks the winning campaign and calls SetPrices,
 * which recomputes the unit price through SetQuantity. The tile's Campaign object is the state
 * shared between calls: its Old prices are captured once, when a campaign first applies, and
 * reused when it ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BriraDor;
using RentaRa.Common;
using RentaRa.Model.VM;

namespace RentaRa.Model
{
    /// <summary>
    /// Campaigns (CampaignDiscount): a special price of a product for a period, on the days and hours of its time table.
    /// </summary>
    public class CampaignsModel
    {
        /// <summary>
        /// Puts the campaign that runs now on the tile: the special price becomes its price, the price it had is kept in Campaign;
        /// a tile whose campaign has ended gets its price back. A tile whose price the seller changed is left as it is.
        /// </summary>
        public void CheckForCampaignsProducts(TilesVM tile, bool isTakeAway)
        {
            // Errors are logged and not rethrown, so the tile keeps whatever prices it had
            // reached.
            try
            {
                using (var baseDA = new BaseDA())
                {
                    // A one-item id list limits the query to campaigns of this tile's product.
                    ApplyCampaign(tile, GetRunningCampaigns(baseDA, new List<int> { tile.ProductId }), isTakeAway);
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("CampaignsModel", "CheckForCampaignsProducts(1)", ex.ToString(), "");
            }
        }

        /// <summary>
        /// Does the same for many tiles with one query; the same list is changed in place and
        /// returned, even when an exception stops the loop partway.
        /// </summary>
        public List<TilesVM> CheckForCampaignsProducts(List<TilesVM> tiles, bool isTakeAway)
        {
            try
            {
                using (var baseDA = new BaseDA())
                {
                    // Distinct keeps the Contains list short when several basket lines share a
                    // product.
                    var campaigns = GetRunningCampaigns(baseDA, tiles.Select(t => t.ProductId).Distinct().ToList());
                    foreach (var tile in tiles)
                    {
                        ApplyCampaign(tile, campaigns, isTakeAway);
                    }
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("CampaignsModel", "CheckForCampaignsProducts(2)", ex.ToString(), "");
            }

            return tiles;
        }

        private static List<CampaignDiscount> GetRunningCampaigns(BaseDA baseDA, List<int> productIds)
        {
            // Server time, not the local clock, drives both the date window and the time-table
            // check.
            var now = ApplicationVariables.ServerDateTime;
            // The date window is inclusive at both ends, so a campaign whose EndAt equals now
            // still runs.
            var campaigns = baseDA.PTDB.CampaignDiscount
                .Where(c => productIds.Contains(c.ProductId) && c.IsActive && !c.IsDeleted && c.StartAt <= now && c.EndAt >= now)
                .ToList();
            // The second query is only for time-table campaigns; with none, the id list is empty
            // and no rows come back.
            var timeTableCampaignIds = campaigns.Where(c => c.IsTimeTable).Select(c => c.CampaignDiscountId).ToList();
            var timeTables = baseDA.PTDB.CampaignDiscountTimeTableDetails.Where(t => timeTableCampaignIds.Contains(t.CampaignDiscountId)).ToList();
            // DayOfWeek casts to Sunday = 0 through Saturday = 6, so stored Day values must use
            // that scale to match.
            int day = (int)now.DayOfWeek;
            // A campaign passes when it has no time table, when it is flagged IsTimeTable but has
            // no rows (it then runs all day), or when a row for today covers the time of day
            // inclusively; a Monday row of 11:00–14:00 passes at 14:00:00 but not at 14:00:01.
            return campaigns.Where(c => !c.IsTimeTable || !timeTables.Any(t => t.CampaignDiscountId == c.CampaignDiscountId)
                    || timeTables.Any(t => t.CampaignDiscountId == c.CampaignDiscountId && t.Day == day && t.FromTime <= now.TimeOfDay && t.ToTime >= now.TimeOfDay))
                .ToList();
        }

        private static void ApplyCampaign(TilesVM tile, List<CampaignDiscount> campaigns, bool isTakeAway)
        {
            // Manually priced lines, gift cards and prefill vouchers keep their prices, even a
            // campaign already on them.
            if (tile.IsPriceChanged || tile.IsGiftCard || tile.IsPrefillVoucher)
            {
                return;
            }

            // The highest Priority wins and a tie goes to the later StartAt; with priorities 2 and
            // 5, the campaign with 5 applies.
            var campaign = campaigns.Where(c => c.ProductId == tile.ProductId).OrderByDescending(c => c.Priority).ThenByDescending(c => c.StartAt).FirstOrDefault();
            if (campaign == null)
            {
                // Prices are restored only when a campaign had been applied; missing takeaway Old
                // prices fall back to the normal Old prices.
                if (tile.IsCampaignActive && tile.Campaign != null)
                {
                    SetPrices(tile, tile.Campaign.OldProductPriceInclVat, tile.Campaign.OldProductPriceExclVat,
                        tile.Campaign.OldTaProductPriceInclVat ?? tile.Campaign.OldProductPriceInclVat, tile.Campaign.OldTaProductPriceExclVat ?? tile.Campaign.OldProductPriceExclVat, isTakeAway);
                }

                tile.IsCampaignActive = false;
                tile.Campaign = null;
                return;
            }

            // An existing Campaign is reused so its Old prices stay those from before any
            // campaign; building a new one on a switch between campaigns would record the first
            // campaign's special price as the old price.
            var campaignVm = tile.IsCampaignActive && tile.Campaign != null ? tile.Campaign : new CampaignProductVM
            {
                OldProductPriceInclVat = tile.ProductPriceInclVat,
                OldProductPriceExclVat = tile.ProductPriceExclVat,
                OldTaProductPriceInclVat = tile.ProductTakeAwayPriceInclVat,
                OldTaProductPriceExclVat = tile.ProductTakeAwayPriceExclVat,
                TakeawayVatrateMultiplier = tile.ProductTakeAwayVatRateMultiplier
            };
            campaignVm.CampaignDiscountId = campaign.CampaignDiscountId;
            campaignVm.SpecialProductPriceInclVat = campaign.SpecialPriceInclVat;
            campaignVm.SpecialProductPriceExclVat = campaign.SpecialPriceExclVat;
            // The takeaway special prices fall back to the normal special prices, which are plain
            // decimals, so the Value reads below always have a value.
            campaignVm.SpecialTaProductPriceInclVat = campaign.SpecialTakeAwayPriceInclVat ?? campaign.SpecialPriceInclVat;
            campaignVm.SpecialTaProductPriceExclVat = campaign.SpecialTakeAwayPriceExclVat ?? campaign.SpecialPriceExclVat;
            tile.Campaign = campaignVm;
            tile.IsCampaignActive = true;
            SetPrices(tile, campaignVm.SpecialProductPriceInclVat, campaignVm.SpecialProductPriceExclVat,
                campaignVm.SpecialTaProductPriceInclVat.Value, campaignVm.SpecialTaProductPriceExclVat.Value, isTakeAway);
        }

        /// <summary>
        /// The unit price uses the takeaway price only when the sale is takeaway and the product
        /// allows it, minus the discount already on the tile. With a discount, the price excluding
        /// VAT is derived: incl 100, discount 10, multiplier 1.25 gives 90 / 1.25 = 72.00. Without
        /// a discount, or with a multiplier of 0, the stored excl price is used, so no division by
        /// zero occurs.
        /// </summary>
        private static void SetPrices(TilesVM tile, decimal priceInclVat, decimal priceExclVat, decimal takeAwayPriceInclVat, decimal takeAwayPriceExclVat, bool isTakeAway)
        {
            tile.ProductPriceInclVat = priceInclVat;
            tile.ProductPriceExclVat = priceExclVat;
            tile.ProductTakeAwayPriceInclVat = takeAwayPriceInclVat;
            tile.ProductTakeAwayPriceExclVat = takeAwayPriceExclVat;
            bool isTakeAwaySale = isTakeAway && tile.IsTakeAway;
            decimal unitPriceInclVat = (isTakeAwaySale ? takeAwayPriceInclVat : priceInclVat) - tile.UnitProductDiscount;
            decimal unitPriceExclVat = tile.UnitProductDiscount > 0 && tile.BillProductVatRateMultiplier > 0
                ? Math.Round(unitPriceInclVat / Convert.ToDecimal(tile.BillProductVatRateMultiplier), 2, MidpointRounding.AwayFromZero)
                : isTakeAwaySale ? takeAwayPriceExclVat : priceExclVat;
            // Quantity, discount and comment are passed back unchanged, so only the unit prices
            // change.
            tile.SetQuantity(tile.Quantity, unitPriceInclVat, unitPriceExclVat, tile.UnitProductDiscount, tile.ProductComment);
        }
    }
}
