/*
 * Feeds parked products through OrderCreationHelper.CreateListsWithParkedProducts into a
 * BasketViewModel and checks the resulting lines, line numbers and totals. Parked builds each
 * product at a 1.25 VAT multiplier with its own CartIndexGuid. Basket switches accumulation on or
 * off only while the lists are made. The cases cover merging equal products, and keeping them
 * apart when accumulation is off or the price was changed. They also cover carrying a line's
 * discount to added units and raising only the matching combo's children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RentaRa.Common;
using RentaRa.Common.Helpers;
using RentaRa.Model.VM;
using RentaRa.ViewModel.Basket;
using Xunit;

namespace SelviNix.Tests
{
    /// <summary>
    /// The sales rules by which products come into the basket (OrderCreationHelper, as the board screen fills the
    /// basket from a table's parked products): the same product again raises its line's quantity, a line's discount
    /// goes with every unit, and the basket total follows.
    /// </summary>
    public class SalesRulesTests
    {
        /// <summary>
        /// Excluding-VAT prices are the inclusive price divided by 1.25, and the bill unit price is
        /// the price less the per-unit discount. For example, price 100 with discount 20 gives 80
        /// including VAT and 64 excluding it.
        /// </summary>
        private static TilesVM Parked(int productId, decimal quantity, decimal price, decimal discount = 0)
        {
            return new TilesVM
            {
                ProductId = productId,
                ProductName = "P" + productId,
                Quantity = quantity,
                ProductPriceInclVat = price,
                ProductPriceExclVat = price / 1.25m,
                BillUnitProductPriceInclVat = price - discount,
                BillUnitProductPriceExclVat = (price - discount) / 1.25m,
                UnitProductDiscount = discount,
                BillProductVatRateMultiplier = 1.25,
                ProductVatRateMultiplier = 1.25,
                CartIndexGuid = Guid.NewGuid()
            };
        }

        private static BasketViewModel Basket(bool accumulate, params TilesVM[] parked)
        {
            ModulesHandler.Load(new string[0]);
            // IsAccumulateNumber is a static setting, so the finally block resets it to false even
            // if the helper throws, leaving the next test unaffected.
            PosHandler.IsAccumulateNumber = accumulate;
            try
            {
                var tiles = OrderCreationHelper.CreateListsWithParkedProducts(parked.ToList(), false, false, new List<TilesVM>());
                var basket = new BasketViewModel();
                basket.RefreshCurrentBasketTiles(tiles.Tiles, tiles.ComboTiles);
                return basket;
            }
            finally
            {
                PosHandler.IsAccumulateNumber = false;
            }
        }

        [Fact]
        public void SameProductAddedAgainRaisesTheQuantityOfItsLineAndTheBasketTotal()
        {
            var basket = Basket(true, Parked(7, 1, 100), Parked(8, 1, 40), Parked(7, 2, 100));

            Assert.Equal(new[] { 7, 8 }, basket.ListTileProduct.Select(t => t.ProductId));
            Assert.Equal(new int?[] { 1, 2 }, basket.ListTileProduct.Select(t => t.LineNumber));
            var line = basket.ListTileProduct[0];
            // Product 7 parked as 1 and then 2 becomes one line of 3: 3 × 100 = 300 with VAT, 300
            // / 1.25 = 240 without, and VAT 60.
            Assert.Equal(new[] { 3m, 300m, 240m, 60m }, new[] { line.Quantity, line.CartTotalProductPriceInclVat, line.CartTotalProductPriceExclVat, line.ProductVat });
            Assert.StartsWith("3 * ", line.CartProductQuantityPriceLabel);
            // The basket adds product 8's 40, giving 300 + 40 = 340 with VAT and 240 + 32 = 272
            // without.
            Assert.Equal(new[] { 340m, 340m, 272m }, new[] { basket.Total, basket.TotalPay, basket.CartTotalExclVat });
        }

        [Fact]
        public void SameProductAddedAgainGetsALineOfItsOwnWhenQuantitiesAreNotAccumulated()
        {
            var basket = Basket(false, Parked(7, 1, 100), Parked(7, 2, 100));

            Assert.Equal(new[] { 1m, 2m }, basket.ListTileProduct.Select(t => t.Quantity));
            Assert.Equal(new int?[] { 1, 2 }, basket.ListTileProduct.Select(t => t.LineNumber));
            Assert.Equal(300m, basket.Total);
        }

        [Fact]
        public void DiscountOfALineGoesWithEveryUnitAddedToIt()
        {
            var basket = Basket(true, Parked(7, 1, 100, discount: 20), Parked(7, 1, 100));

            var line = Assert.Single(basket.ListTileProduct);
            // The unit parked without a discount joins the discounted line and takes its 20 off: 2
            // × 80 = 160, and 80 / 1.25 = 64.
            Assert.Equal(new[] { 2m, 20m, 80m, 64m, 160m }, new[] { line.Quantity, line.UnitProductDiscount, line.BillUnitProductPriceInclVat, line.BillUnitProductPriceExclVat, line.CartTotalProductPriceInclVat });
            Assert.Equal("*", line.StarText);
            // The basket discount is 2 × 20 = 40, which is 20 percent of the undiscounted 200.
            Assert.Equal(new[] { 160m, 40m, 128m }, new[] { basket.Total, basket.CartDiscount, basket.CartTotalExclVat });
            Assert.Equal("Discount\n(20%)", basket.CartDiscountPercent);
        }

        [Fact]
        public void LineWithAChangedPriceKeepsALineOfItsOwn()
        {
            var changed = Parked(7, 1, 80);
            changed.IsPriceChanged = true;

            // The changed price keeps that unit off the line of 100, so the basket adds 100 + 80.
            var basket = Basket(true, Parked(7, 1, 100), changed);

            Assert.Equal(new[] { 100m, 80m }, basket.ListTileProduct.Select(t => t.CartTotalProductPriceInclVat));
            Assert.Equal(180m, basket.Total);
        }

        [Fact]
        public void SameComboAddedAgainRaisesTheChildrenOfItsOwnLineOnly()
        {
            var withComment = Parked(5, 1, 100);
            withComment.ProductComment = "No onions";
            TilesVM combo = Parked(5, 1, 100), again = Parked(5, 1, 100);
            foreach (var line in new[] { withComment, combo, again })
            {
                line.IsCombo = true;
            }

            // A child is tied to its combo line by sharing that line's CartIndexGuid.
            TilesVM Child(TilesVM parent) => new TilesVM { ProductId = 20, ComboParentProductId = 5, Quantity = 1, ComboChildQuantity = 1, CartIndexGuid = parent.CartIndexGuid };
            // The commented combo stays on a line of its own. The plain combo and the one added
            // again, which has no child of its own, merge into a line of 2, and only that line's
            // child rises to 2.
            var basket = Basket(true, withComment, Child(withComment), combo, Child(combo), again);

            Assert.Equal(new[] { 1m, 2m }, basket.ListTileProduct.Select(t => t.Quantity));
            Assert.Equal(new[] { 1m, 2m }, basket.ListComboProduct.Select(t => t.ComboChildQuantity));
        }
    }
}
