/*
 * Checks the split-bill flow on BasketViewModel. Lines from the Line helper are moved between two
 * baskets with MoveTile, and a sale basket copies lines in and out with TakeLinesOf.
 * BasketHelper.DivideTotal shares an amount out, and every basket is a new instance.
 */
using System;
using System.Linq;
using RentaRa.Model.VM;
using RentaRa.ViewModel.Basket;
using RentaRa.ViewModel.RestaurantSalesViewModel.Helpers;
using Xunit;

namespace SelviNix.Tests
{
    /// <summary>
    /// Split bill: the lines moved between the baskets of the split (BasketHelper.MoveTile), the part paid and the rest
    /// (TakeLinesOf, as the sales screen's basket takes the right basket and after the sale the rest), the total divided by persons.
    /// Marking a table's order paid (BoardManagementViewModel.MarkAsPaidAfterPayment) is not tested: it reads the split view models,
    /// whose views Mono cannot load.
    /// </summary>
    public class SplitBillTests
    {
        /// <summary>
        /// Builds one basket line with a VAT multiplier of 1.25, so the price without VAT is the
        /// price divided by 1.25 (90 gives 72). A unit discount also sets the discount percentage
        /// to 10, and a parent guid marks the line as a condiment of that line.
        /// </summary>
        private static TilesVM Line(int productId, decimal quantity, decimal unitPrice, decimal unitDiscount = 0, Guid? condimentParent = null)
        {
            var tile = new TilesVM { ProductId = productId, ProductName = "P" + productId, CartIndexGuid = Guid.NewGuid(), BillProductVatRateMultiplier = 1.25,
                UnitProductDiscount = unitDiscount, ProductDiscountPercentage = unitDiscount > 0 ? 10 : 0, IsCondiment = condimentParent != null, CondimentParentCartIndexGuid = condimentParent };
            tile.SetQuantity(quantity, unitPrice, unitPrice / 1.25m, unitDiscount, null);
            return tile;
        }

        [Fact]
        public void LinesMovedToTheRightBasketAndBackKeepQuantityDiscountAndCondiments()
        {
            var left = new BasketViewModel();
            var right = new BasketViewModel();
            var burger = Line(1, 3, 90, 10);
            left.AddTile(burger);
            // The condiment is tied to the burger by its CartIndexGuid, so moving one burger also
            // moves one condiment, as the quantities 2, 2 and 1, 1 show.
            left.AddTile(Line(2, 3, 5, condimentParent: burger.CartIndexGuid));

            left.MoveTile(right, burger, 1);

            Assert.Equal(new[] { 2m, 2m }, left.ListTileProduct.Select(t => t.Quantity));
            Assert.Equal(new[] { 1m, 1m }, right.ListTileProduct.Select(t => t.Quantity));
            // Tiles holds only the burger, while ListTileProduct holds the burger and its
            // condiment.
            var movedBurger = Assert.Single(right.Tiles);
            Assert.Equal(new[] { 90m, 10m, 10m }, new[] { movedBurger.BillUnitProductPriceInclVat, movedBurger.UnitProductDiscount, movedBurger.ProductDiscountPercentage });
            Assert.Equal(movedBurger.CartIndexGuid, right.ListTileProduct[1].CondimentParentCartIndexGuid);
            // Totals leave out the unit discount: left is 2 × 90 + 2 × 5 = 190 and right is 90 + 5
            // = 95.
            Assert.Equal(new[] { 190m, 95m }, new[] { left.Total, right.Total });

            // Moving the burger back merges it and its condiment into the left lines, returning
            // them to 3 each. The discount shows only in CartDiscount, 3 × 10 = 30.
            right.MoveTile(left, movedBurger, 1);

            Assert.Empty(right.ListTileProduct);
            Assert.Equal(new[] { 3m, 3m }, left.ListTileProduct.Select(t => t.Quantity));
            Assert.Equal(new[] { 270m, 15m }, left.ListTileProduct.Select(t => t.CartTotalProductPriceInclVat));
            Assert.Equal(30m, left.CartDiscount);
        }

        [Fact]
        public void PayingTheRightPartLeavesTheRestOfTheSaleInTheLeftBasket()
        {
            var sale = new BasketViewModel();
            sale.AddTile(Line(1, 2, 50));
            sale.AddTile(Line(2, 1, 30));
            var left = new BasketViewModel();
            var right = new BasketViewModel();
            left.TakeLinesOf(sale);

            left.MoveTile(right, left.ListTileProduct[0], 1);
            // Left took its own lines from sale, so moving out of left leaves sale at 2.
            Assert.Equal(2m, sale.ListTileProduct[0].Quantity);
            // Sale now holds the paid part, one of product 1 at 50. Right keeps its lines, since
            // its total below is still 50.
            sale.TakeLinesOf(right);
            Assert.Equal(50m, sale.Total);
            sale.Reset();

            Assert.Equal(new[] { 1m, 1m }, left.ListTileProduct.Select(t => t.Quantity));
            Assert.Equal(50m, right.Total);
            // After Reset the sale takes the rest: 1 × 50 + 1 × 30 = 80.
            sale.TakeLinesOf(left);
            Assert.Equal(new[] { 1, 2 }, sale.ListTileProduct.Select(t => t.ProductId));
            Assert.Equal(80m, sale.Total);
        }

        [Fact]
        public void TotalSplitIntoThreePartsWhoseSumIsTheTotal()
        {
            // 100 / 3 gives 33.33 three times, 99.99 in all, so the leftover cent goes to the
            // first part.
            var parts = BasketHelper.DivideTotal(100m, 3);

            Assert.Equal(new[] { 33.34m, 33.33m, 33.33m }, parts);
            Assert.Equal(100m, parts.Sum());
        }
    }
}
