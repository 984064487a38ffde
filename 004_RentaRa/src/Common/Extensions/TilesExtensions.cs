/*
 * Resolves a product tile's category and applies customer-group discounts and price rules to
 * tiles. Each step goes through a static model instance shared by all calls.
 */
using RentaRa.Model;
using RentaRa.Model.VM;
using BriraDor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RentaRa.Common.Extensions
{
	public static class TilesExtensions
	{
		private static SearchProductsModel _searchProductsModel = new SearchProductsModel();

		public static Categories GetTileCategory(this TilesVM tile)
		{
			// Fetches the full category list on every call, before it decides which id to match.
			var categories = _searchProductsModel.GetCategoriesList(false);

			if (tile.CategoryId != 0)
				return categories.FirstOrDefault(c => c.CategoryId == tile.CategoryId);

			// A tile with no category id borrows one from the cached product tile that has the
			// same ProductId. The id is written back onto the tile, so later calls match it
			// directly when it is nonzero.
			var productTile = CommonSettings._listProductTileProducts.FirstOrDefault(t => t.ProductId == tile.ProductId);
			if (productTile is not null)
				tile.CategoryId = productTile.CategoryId;

			// Returns null when no category has this id.
			return categories.FirstOrDefault(c => c.CategoryId == tile.CategoryId);
		}

		private static CustomerGroupDiscountModel _customerGroupDiscountModel = new CustomerGroupDiscountModel();

		public static void ApplyCustomerGroupDiscountForTile(this TilesVM tile, List<TilesVM> listTileProduct, Guid customerGuid, bool isActiveTakeAway = false, bool isRemoveCustomerGroup = false)
		{
			// An empty customer id skips the discount check entirely, whereas the price rules
			// below run even without a customer.
			if (customerGuid == default(Guid)) return;

			_customerGroupDiscountModel.CheckForCustomerGroupDiscount(listTileProduct, customerGuid, isActiveTakeAway, isRemoveCustomerGroup, tile);
		}

		private static PriceRulesModel _priceRulesModel = new PriceRulesModel();

		public static void ApplyPriceRulesForTile(this TilesVM tile, List<TilesVM> listTileProduct, bool isActiveTakeAway = false, Guid customerGuid = default(Guid), bool isRemovePriceRules = false)
		{
			_priceRulesModel.CheckForPriceRules(listTileProduct, isActiveTakeAway, customerGuid, isRemovePriceRules, tile);
		}
	}
}
