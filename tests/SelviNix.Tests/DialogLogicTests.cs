/*
 * Drives the dialog models of the sales screen against the test database. Each test seeds rows
 * through TestDatabase.Use, calls the model the dialog would call, then checks what the model
 * returned or reads the stored rows back with TestDatabase.Rows. Some tests carry the result on
 * into a BasketViewModel, as the screen does once a dialog closes. Static settings such as
 * PosHandler.PosId, the payment types and the server time are set before the call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BriraDor;
using RentaRa.Common;
using RentaRa.Model;
using RentaRa.Model.VM;
using RentaRa.ViewModel.Basket;
using Xunit;

namespace SelviNix.Tests
{
    /// <summary>
    /// The jobs of the sales screen's dialogs, through the models their view models call: a held order taken back or held again, a gift card
    /// paying part of a sale and its rest lowered when the sale is saved, a card refused, a customer found and put on the sale, a customer added or edited.
    /// </summary>
    public class DialogLogicTests
    {
        [Fact]
        public void HeldOrderIsListedAndTakenBackWithItsLinesAndCustomer()
        {
            // Set to the PosId that the seeded hold rows carry.
            PosHandler.PosId = 5;
            var holdUuid = Guid.NewGuid();
            var customerUuid = Guid.NewGuid();
            // The two active lines share one hold id and form the held order. The third row has
            // its own id and is marked paid, so a single listed order shows that paid rows are
            // left out.
            using (TestDatabase.Use(
                new Customers { CustomerId = 8, CustomerUuid = customerUuid, CustomerName = "Kari", IsActive = true },
                new HoldOrders { HoldOrderId = 1, HoldOrderUuid = holdUuid, OrderReference = "Table 4", LineNumber = 1, ProductId = 10, ProductName = "Pizza", Quantity = 2, ProductPriceInclVat = 150, SubTotal = 300, VatRateMultiplier = 1.25, CustomerId = 8, PosId = 5, IsActive = true },
                new HoldOrders { HoldOrderId = 2, HoldOrderUuid = holdUuid, OrderReference = "Table 4", LineNumber = 2, ProductId = 11, ProductName = "Cola", Quantity = 1, ProductPriceInclVat = 40, SubTotal = 40, VatRateMultiplier = 1.25, CustomerId = 8, PosId = 5, IsActive = true },
                new HoldOrders { HoldOrderId = 3, HoldOrderUuid = Guid.NewGuid(), OrderReference = "Paid", LineNumber = 1, ProductId = 10, Quantity = 1, SubTotal = 150, PosId = 5, IsActive = true, IsPaymentDone = true }))
            {
                var held = Assert.Single(new HoldOrdersModel().GetHoldOrders());
                Assert.Equal("Table 4", held.OrderReference);
                // The total sums the lines' SubTotal values: 300 for two at 150, plus 40 for one
                // at 40, gives 340.
                Assert.Equal(340m, held.Total);
                Assert.Equal("Kari", held.CustomerName);

                // Lines are fetched by the hold id as a string and come back in line-number order.
                // Each carries the customer's uuid, resolved from CustomerId 8.
                var lines = new TilesModel().GetHoldOrderProducts(held.HoldOrderUuid.ToString());

                Assert.Equal(new[] { "Pizza", "Cola" }, lines.Select(l => l.ProductName));
                Assert.Equal(new[] { 2m, 1m }, lines.Select(l => l.Quantity));
                Assert.All(lines, l => Assert.Equal(customerUuid, l.CustomerUuid));
            }
        }

        [Fact]
        public void OrderHeldAgainKeepsItsReferenceAndHasOnlyItsNewLinesAndComesBackTakeAwayWithItsCondimentAndConnectedProductOnTheirLines()
        {
            var holdUuid = Guid.NewGuid();
            // This one existing row stands for the earlier hold. After holding again only the four
            // new lines remain, so the old line with quantity 2 is replaced rather than kept.
            using (TestDatabase.Use(new HoldOrders { HoldOrderId = 1, HoldOrderUuid = holdUuid, OrderReference = "Table 4", ProductId = 10, ProductName = "Pizza", Quantity = 2, IsActive = true }))
            {
                // Passed by ref and filled by HoldOrder with the id the order was stored under.
                // The test expects the existing hold id to be reused.
                Guid uuid = Guid.Empty;
                var pizza = new TilesVM { ProductId = 10, ProductName = "Pizza", Quantity = 1, LineNumber = 2, BillProductVatRateMultiplier = 1.25, CartIndexGuid = Guid.NewGuid() };
                var cola = new TilesVM { ProductId = 11, ProductName = "Cola", Quantity = 3, LineNumber = 1, BillProductVatRateMultiplier = 1.25, CartIndexGuid = Guid.NewGuid() };
                // The cola is listed first although its LineNumber is 1 and the pizza's is 2. The
                // cheese is a condiment bound to the pizza through CondimentParentCartIndexGuid.
                // The deposit is a connected product bound to the cola through
                // ParentCartIndexGuid.
                var tiles = new List<TilesVM>
                {
                    cola,
                    pizza,
                    new TilesVM { ProductId = 12, ProductName = "Cheese", Quantity = 1, LineNumber = 3, BillProductVatRateMultiplier = 1.25, CartIndexGuid = Guid.NewGuid(), IsCondiment = true, ProductCondimentParentProduct = 10, CondimentParentCartIndexGuid = pizza.CartIndexGuid },
                    new TilesVM { ProductId = 13, ProductName = "Deposit", Quantity = 3, LineNumber = 4, BillProductVatRateMultiplier = 1, CartIndexGuid = Guid.NewGuid(), IsConnectedProducts = true, ConnectedProducts = new ConnectedProductVM { ProductId = 13, ParentCartIndexGuid = cola.CartIndexGuid } }
                };

                Assert.True(new HoldOrdersModel().HoldOrder(holdUuid.ToString(), tiles, ref uuid, null, true, null, true, false));

                var rows = TestDatabase.Rows<HoldOrders>();
                Assert.Equal(holdUuid, uuid);
                Assert.All(rows, r => Assert.Equal("Table 4", r.OrderReference));
                // Rows are stored in the list's order, cola before pizza. Quantities are formatted
                // with G29, so 3 reads as "3" whatever the decimal's scale.
                Assert.Equal(new[] { "Cola 3", "Pizza 1", "Cheese 1", "Deposit 3" }, rows.Select(r => r.ProductName + " " + r.Quantity.ToString("G29")));
                Assert.Equal(new[] { false, false, true, false }, rows.Select(r => r.IsProductCondiment));
                // Only the condiment row keeps a parent product id, 10 for the pizza; the other
                // rows store 0.
                Assert.Equal(new[] { 0, 0, 10, 0 }, rows.Select(r => r.ProductCondimentParentProduct));

                var held = new TilesModel().GetHoldOrderProducts(uuid.ToString());
                // Reading the hold back restores the deposit's link to the cola's cart guid.
                Assert.Equal(cola.CartIndexGuid, held.Single(l => l.ProductId == 13).ConnectedProducts.ParentCartIndexGuid);
                var basket = new BasketViewModel();
                foreach (var line in held)
                {
                    // The take-away mode is switched from each line's own flag before that line is
                    // added.
                    basket.ChangeTakeAwayMode(line.IsOrderTakeAway);
                    basket.AddTile(line);
                }

                // Attaches condiment lines to their parent tiles once all lines are in. Afterwards
                // the first tile (the cola) has no condiments, and the second (the pizza) holds
                // product 12.
                basket.FillHoldOrderWithCondiments();

                Assert.True(basket.IsActiveTakeAwayMode);
                Assert.Empty(basket.ListTileProduct[0].ProductCondiments);
                Assert.Equal(12, Assert.Single(basket.ListTileProduct[1].ProductCondiments).childProduct);
            }
        }

        [Fact]
        public void GiftCardPaysAtMostTheRestOfTheSaleAndAtMostItsOwnRest()
        {
            var model = new SalesOrderModel();
            // The card has 100 left of its original 500.
            using (TestDatabase.Use(new GiftCards { GiftCardId = 1, GiftCardNumber = "11000100000001", OriginalAmount = 500, RestAmount = 100 }))
            {
                // The number with a leading space still finds the card. With 40 left to pay on the
                // sale, the card pays 40, keeps 60, and no refusal message is set.
                var partOfTheSale = model.GetCardForPayment(" 11000100000001", false, 40, new List<string>(), out string refusal);
                // With 150 left to pay, the card can give only its 100, so it pays 100 and its
                // rest drops to 0.
                var wholeCard = model.GetCardForPayment("11000100000001", false, 150, new List<string>(), out _);

                Assert.Null(refusal);
                Assert.Equal(new[] { 40m, 60m, 500m }, new[] { partOfTheSale.GiftCardPaidAmount, partOfTheSale.RestAmount, partOfTheSale.OriginalAmount });
                Assert.Equal(new[] { 100m, 0m }, new[] { wholeCard.GiftCardPaidAmount, wholeCard.RestAmount });
            }
        }

        [Fact]
        public void SaleSavedLowersTheRestOfTheGiftCardItUsedAndStoresTheGiftCardItSold()
        {
            // Type 4 is the gift card and type 1 is cash. The two payments below use these ids and
            // together cover the 240 total: 40 by card plus 200 in cash.
            PaymentTypesHandler.Load(new[] { new PaymentMethods { PaymentTypeId = 1, PaymentMethodCode = "cash" }, new PaymentMethods { PaymentTypeId = 4, PaymentMethodCode = "giftcard" } });
            ApplicationVariables.ServerDateTime = new DateTime(2024, 3, 1, 12, 0, 0);
            var order = new OrderVM { PosId = 5, OrderDateTime = ApplicationVariables.ServerDateTime, TotalPriceInclVat = 240, TotalPay = 240 };
            var payments = new List<PaymentVM>
            {
                new PaymentVM { PaymentTypeId = 4, Amount = 40, PaidAmount = 40, ReferenceNumber = "11000100000001" },
                new PaymentVM { PaymentTypeId = 1, Amount = 200, PaidAmount = 200 }
            };
            var giftCards = new List<GiftCardsVM>
            {
                new GiftCardsVM { GiftCardNumber = "11000100000001", GiftCardPaidAmount = 40 },
                new GiftCardsVM { GiftCardNumber = "11000100000002", OriginalAmount = 200, RestAmount = 200, IsProductGiftCard = true, LineNumber = 1 }
            };
            using (TestDatabase.Use(new GiftCards { GiftCardId = 1, GiftCardNumber = "11000100000001", OriginalAmount = 500, RestAmount = 100 }))
            {
                Assert.True(new SalesOrderModel().FinishTransaction(order, new List<OrderVM>(), payments, giftCards, null, null, null, null, null, true, 0, null));

                var cards = TestDatabase.Rows<GiftCards>();
                // The used card falls from 100 to 60 (100 minus 40). The sold card is stored with
                // its 200 rest and with the id the saved order received.
                Assert.Equal(new[] { 60m, 200m }, cards.Select(c => c.RestAmount));
                Assert.Equal(order.OrderId, cards[1].OrderId);
                // Both payments are stored against that same order.
                Assert.Equal(2, TestDatabase.Rows<Payments>().Count(p => p.OrderId == order.OrderId));
            }
        }

        [Fact]
        public void UnknownUsedOrEmptyCardIsRefused()
        {
            var model = new SalesOrderModel();
            using (TestDatabase.Use(
                new GiftCards { GiftCardId = 1, GiftCardNumber = "11000100000001", RestAmount = 100 },
                new GiftCards { GiftCardId = 2, GiftCardNumber = "11000100000002", RestAmount = 0 }))
            {
                // Three refusals: a number not in the table, a number already in this sale's list
                // of used cards (even with rest left), and a card with 0 rest. Each returns null
                // and sets its out message.
                Assert.Null(model.GetCardForPayment("11000100000009", false, 40, new List<string>(), out string unknown));
                Assert.Null(model.GetCardForPayment("11000100000001", false, 40, new List<string> { "11000100000001" }, out string used));
                Assert.Null(model.GetCardForPayment("11000100000002", false, 40, new List<string>(), out string empty));
                Assert.All(new[] { unknown, used, empty }, Assert.NotNull);
            }
        }

        [Fact]
        public void CustomerFoundByPhoneGoesOntoTheSale()
        {
            var basket = new BasketViewModel();
            using (TestDatabase.Use(
                new Customers { CustomerId = 1, CustomerUuid = Guid.NewGuid(), CustomerName = "Ola", PhoneNumber = "4791111111", IsActive = true },
                new Customers { CustomerId = 2, CustomerUuid = Guid.NewGuid(), CustomerName = "Kari", PhoneNumber = "4792222222", IsActive = true }))
            {
                // Searching by the full phone number matches only the second customer.
                var customer = Assert.Single(new SearchCustomersModel().SearchCustomers("4792222222"));
                // The basket takes the found customer's uuid and name, as the dialog hands them
                // over.
                basket.SetCustomer(customer.CustomerUuid, customer.CustomerName);

                Assert.Equal("Kari", basket.CustomerName);
                Assert.Equal(TestDatabase.Rows<Customers>()[1].CustomerUuid, basket.CustomerUuid);
            }
        }

        [Fact]
        public void CustomerSavedIsAddedWhenNewAndChangedWhenNamed()
        {
            var known = Guid.NewGuid();
            using (TestDatabase.Use(new Customers { CustomerId = 1, CustomerUuid = known, CustomerName = "Ola", IsActive = true }))
            {
                var model = new AddCustomerModel();
                // A known uuid updates that customer in place, returning the same uuid and
                // changing the name and email.
                Assert.Equal(known, model.SaveCustomer(new CustomersVM { CustomerUuid = known, CustomerName = "Ola Nordmann", Email = "ola@example.com" }));
                // Without a uuid a new customer is made; SaveCustomer returns its new non-empty
                // uuid, which the second row carries.
                Guid added = model.SaveCustomer(new CustomersVM { CustomerName = "Kari", PhoneNumber = "4792222222" });

                var rows = TestDatabase.Rows<Customers>();
                Assert.Equal(new[] { "Ola Nordmann", "Kari" }, rows.Select(c => c.CustomerName));
                Assert.Equal("ola@example.com", rows[0].Email);
                Assert.NotEqual(Guid.Empty, added);
                Assert.Equal(added, rows[1].CustomerUuid);
            }
        }
    }
}
