/*
 * Tests the data behind two dialogs of the sales screen. One is the condiment choices read from
 * the test database; the other is the list of unhandled back-office orders read over HTTP from a
 * local test server. The condiment test follows product condiment links to product names and
 * prices, and separately reads the general condiment list. The order test checks how the model
 * turns the server's JSON into rows.
 */
using System;
using System.Linq;
using BriraDor;
using RentaRa.Common;
using RentaRa.Model;
using Xunit;

namespace SelviNix.Tests
{
    /// <summary>
    /// What the sales screen's dialogs show and hand back, where it runs without WPF: their view models and windows touch WPF
    /// (Mono has none), so the rules they rest on are tested.
    /// </summary>
    public class DialogsTests
    {
        [Fact]
        public void CondimentDialogOffersTheProductsOwnCondimentsWithNameAndPriceElseAllActiveCondimentsByName()
        {
            // Product 10 has two links, but link 2 is deleted, so only product 20 is offered; link
            // 3 belongs to another product. Of the plain condiments, one is inactive and one is
            // deleted, leaving Garlic and Salt sorted by name.
            using (TestDatabase.Use(
                new ProductsCondiment { Id = 1, ParentProduct = 10, ChildProduct = 20 },
                new ProductsCondiment { Id = 2, ParentProduct = 10, ChildProduct = 21, IsDeleted = true },
                new ProductsCondiment { Id = 3, ParentProduct = 11, ChildProduct = 21 },
                new Products { ProductId = 20, ProductName = "Bacon", PriceInclVat = 15m },
                new Products { ProductId = 21, ProductName = "Cheese", PriceInclVat = 12m },
                new Condiment { CondimentId = 1, CondimentName = "Salt", IsActive = true },
                new Condiment { CondimentId = 2, CondimentName = "Garlic", IsActive = true },
                new Condiment { CondimentId = 3, CondimentName = "Chili", IsActive = false },
                new Condiment { CondimentId = 4, CondimentName = "Mayo", IsActive = true, IsDeleted = true }))
            {
                var helper = new ProductCondimentDBHelper();
                var offered = helper.GetCondimentNameList(helper.GetProductCondiment(10)).Single();

                Assert.Equal(20, offered.childProduct);
                Assert.Equal("Bacon", offered.CondimentName);
                Assert.Equal(15m, offered.priceInclVat);
                Assert.Equal(new[] { "Garlic", "Salt" }, new CondimentModel().GetAllCondiments().Select(c => c.CondimentName));
            }
        }

        [Fact]
        public void OrderHandlerListShowsEachOpenBackOfficeOrderWithItsCustomerAndTotal()
        {
            var created = new DateTime(2026, 3, 1, 12, 30, 0);
            using (var backOffice = TestServer.Json((request, body) => new
            {
                code = 200, status = true,
                order_handling_list = new[]
                {
                    new { receiptNumber = "H-7", createdAt = created, customer_info = new { name = "Kari" }, order_details = new[] { new { productPriceIncludingVat = 49.5m, quantity = 2m }, new { productPriceIncludingVat = 10m, quantity = 1m } } }
                }
            }))
            {
                ApplicationVariables.ApiUrl = backOffice.Url;
                ApplicationVariables.AccessToken = "tok";

                var order = new OrderHandlerModel().GetOrderHandling().Single();

                Assert.Equal("H-7", order.OrderNumber);
                Assert.Equal(created, order.OrderDate);
                Assert.Equal("Kari", order.CustomerName);
                // The amount sums price times quantity over the lines, 49.5 × 2 + 10 × 1 = 109,
                // formatted with two decimals in the current culture.
                Assert.Equal(109m.ToString("0.00"), order.Amount);
                // The request asks for up to 100 orders that are not yet handled.
                Assert.Equal("?page_size=100&is_handled=false", backOffice.Received.Last().Url.Query);
            }
        }
    }
}
