/*
 * Checks the sales screen's data rules against seeded rows and view models. It covers which tile
 * products are shown and at what price, and how a returned order enters the basket with negated
 * quantities and its combo child. It also covers how a combo child quantity changed after the bong
 * reaches the kitchen as a difference.
 */
using System.Collections.Generic;
using BriraDor;
using RentaRa.Model;
using System.Linq;
using RentaRa.Model.VM;
using RentaRa.ViewModel.Basket;
using RentaRa.ViewModel.RestaurantSalesViewModel.Helpers;
using TelreVo.DTO;
using Xunit;

namespace SelviNix.Tests
{
    /// <summary>
    /// The sales rules of the sales screen's helpers (BasketHelper, ComboProductsHelper) and the products of its tiles.
    /// </summary>
    public class SalesTests
    {
        [Fact]
        public void TilesShowTheActiveProductsPlacedOnThemAtTheTakeAwayPriceWhenTakeAway()
        {
            // TestDatabase.Use seeds these rows for the block. Product 11 is inactive and the link
            // on tile 5 is deleted, so only tile 3 can remain.
            using (TestDatabase.Use(
                new VatRate { VatRateId = 1, VatRateMultiplier = 1.25 }, new VatRate { VatRateId = 2, VatRateMultiplier = 1.15 },
                new Products { ProductId = 10, ProductName = "Pizza", PriceInclVat = 150, TakeAwayPriceInclVat = 130, VatRateId = 1, TakeAwayVatRateId = 2, IsTakeAway = true, IsActive = true },
                new Products { ProductId = 11, ProductName = "Old pizza", PriceInclVat = 99, VatRateId = 1, IsActive = false },
                new TileProducts { TileProductsId = 1, TileId = 3, ProductId = 10 },
                new TileProducts { TileProductsId = 2, TileId = 4, ProductId = 11 },
                new TileProducts { TileProductsId = 3, TileId = 5, ProductId = 10, IsDeleted = true }))
            {
                // Passing true gives the take-away price: the tile gets 130 and VAT rate 2's
                // multiplier 1.15, instead of 150 and 1.25.
                var tile = Assert.Single(new TilesModel().GetTileProducts(true));

                Assert.Equal(new object[] { 3, "Pizza", 130m, 1.15 }, new object[] { tile.TileId, tile.ProductName, tile.BillUnitProductPriceInclVat, tile.BillProductVatRateMultiplier });
            }
        }

        /// <summary>
        /// Builds an order detail whose excluding-VAT price is 0.8 of the inclusive price, matching
        /// the 1.25 multiplier.
        /// </summary>
        private static OrderDetailsDTO Line(int productId, decimal quantity, decimal price, bool isCombo = false, int? comboParentProductId = null)
        {
            return new OrderDetailsDTO
            {
                productId = productId,
                productName = "P" + productId,
                quantity = quantity,
                productPriceIncludingVat = price,
                productPriceExcludingVat = price * 0.8m,
                vatrateMultiplier = 1.25,
                isCombo = isCombo,
                comboParentProductId = comboParentProductId
            };
        }

        [Fact]
        public void ReturnedOrderComesIntoTheBasketTakenBackWithTheComboChildUnderItsParent()
        {
            var basket = new BasketViewModel();
            var returnedOrder = new OrderInfoClass
            {
                order_info = new OrderDTO
                {
                    order_details = new List<OrderDetailsDTO> { Line(1, 2, 50), Line(2, 1, 100, isCombo: true), Line(3, 1, 0, comboParentProductId: 2) }
                }
            };

            basket.AddTilesFromReturnOrderToBasket(returnedOrder);

            // Returned lines come in with negated quantities, so the total is −(2 × 50 + 1 × 100)
            // = −200, and the child of product 2 gets no product line of its own.
            Assert.Equal(new[] { -2m, -1m }, basket.ListTileProduct.Select(t => t.Quantity));
            Assert.Equal(new int?[] { 1, 2 }, basket.ListTileProduct.Select(t => t.LineNumber));
            Assert.Equal(-200m, basket.Total);
            var comboChild = Assert.Single(basket.ListComboProduct);
            // The child shares the CartIndexGuid of the combo line for product 2, not that of
            // product 1.
            Assert.Equal(basket.ListTileProduct[1].CartIndexGuid, comboChild.CartIndexGuid);
            Assert.NotEqual(basket.ListTileProduct[0].CartIndexGuid, comboChild.CartIndexGuid);
        }

        [Fact]
        public void ComboChildQuantityChangedAfterTheBongSendsTheKitchenOnlyTheDifference()
        {
            var parent = new TilesVM { LineNumber = 4 };
            var child = new TilesVM { ProductId = 3, Quantity = 1, ComboChildQuantity = 1, IsBonged = true };
            var bongList = new List<TilesVM>();

            ComboProductsHelper.SetComboBongQty(ref bongList, ref child, 3, parent);

            var change = Assert.Single(bongList);
            Assert.Equal(2m, change.ComboChildQuantity);
            Assert.False(change.IsBonged);
            Assert.Equal(4, change.LineNumber);

            // Setting 0 leaves a single entry of 0 − 1 = −1, so the bonged quantity of 1 stays the
            // base for the difference.
            ComboProductsHelper.SetComboBongQty(ref bongList, ref child, 0, parent);

            Assert.Equal(-1m, Assert.Single(bongList).ComboChildQuantity);
        }
    }
}
