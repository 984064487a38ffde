/*
 * Checks values read at start or when a job runs: price rules loaded from database rows and
 * applied to a basket, the merchant serial number fetched from the back office and sent with a
 * payment, and the printer line length a terminal login sets for receipts. Each test writes the
 * static ApplicationVariables, PosHandler or CommonSettings fields it needs before it calls the
 * code under test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BriraDor;
using Newtonsoft.Json.Linq;
using RentaRa.Common;
using RentaRa.Model;
using RentaRa.Common.Vim;
using RentaRa.Model.VM;
using RentaRa.VippsIntegration;
using RentaRa.VippsIntegration.Models;
using Verifone.Vim.Api;
using Xunit;

namespace SelviNix.Tests
{
    /// <summary>
    /// Values the program takes at its start or when a job runs: the price rules from the database (the tests' stand-in),
    /// the Vipps merchant serial number from the back office (on 127.0.0.1), the line length of the Verifone terminal's printer from its login.
    /// </summary>
    public class StartDataTests
    {
        [Fact]
        public void PriceRuleLoadedAtTheStartIsAppliedToTheBasket()
        {
            // Both rules cover product 7 and the current day, but only rule 1 is active. Rule 2
            // has a higher priority and a 100 percent discount, so the load must drop it by
            // IsActive alone.
            var rules = new object[]
            {
                new PriceRules { PriceRuleId = 1, Name = "Second at half price", StartAt = DateTime.Now.AddDays(-1), EndAt = DateTime.Now.AddDays(1), PurchaseQuantity = 2, DiscountQuantity = 1, DiscountPercent = 50, IsActive = true },
                new PriceRules { PriceRuleId = 2, Name = "Switched off", StartAt = DateTime.Now.AddDays(-1), EndAt = DateTime.Now.AddDays(1), Priority = 9, PurchaseQuantity = 2, DiscountQuantity = 1, DiscountPercent = 100 },
                new PriceRuleDetails { Id = 1, PriceRuleId = 1, ProductId = 7 },
                new PriceRuleDetails { Id = 2, PriceRuleId = 2, ProductId = 7 }
            };
            // Turns on the price_rules module by its code before any rule is read.
            ModulesHandler.Load(new[] { "price_rules" });
            // ServerDateTime must fall inside the rules' window of one day either side.
            ApplicationVariables.ServerDateTime = DateTime.Now;
            var tile = new TilesVM { ProductId = 7, ProductName = "Pizza", CartIndexGuid = Guid.NewGuid(), ProductPriceInclVat = 100m, ProductPriceExclVat = 80m, BillProductVatRateMultiplier = 1.25 };
            tile.SetQuantity(2, 100m, 80m, 0, null);

            List<TilesVM> basket;
            // TestDatabase.Use serves these rows for the scope of the using. LoadPriceRules reads
            // them through BaseDA's PTDB into CommonSettings._listPriceRules.
            using (TestDatabase.Use(rules))
            using (var baseDA = new BaseDA())
            {
                CommonSettings.LoadPriceRules(baseDA.PTDB);
                // The result can hold more lines than it was given. Two pizzas at 100 come back as
                // one line at full price and one tagged with rule 1 at 50, 150 in all.
                basket = new PriceRulesModel().CheckForPriceRules(new List<TilesVM> { tile });
            }

            Assert.Equal(new[] { 1 }, CommonSettings._listPriceRules.Select(r => r.PriceRuleId));
            Assert.Equal(50m, basket.Single(t => t.PriceRuleId == 1).CartTotalProductPriceInclVat);
            Assert.Equal(150m, basket.Sum(t => t.CartTotalProductPriceInclVat));
        }

        [Fact]
        public void VippsMerchantSerialNumberFromTheBackOfficeGoesWithThePayment()
        {
            // The settings path answers with the merchant serial number, and every other path, the
            // payment start among them, gets an order id and a URL.
            using (var server = Server(path => path.EndsWith("/api/v1/vipps/settings")
                ? "{\"code\":200,\"status\":true,\"data\":{\"merchant-serial-number\":\"212345\"}}"
                : new JObject { ["orderId"] = "order-1", ["url"] = "https://vipps" }.ToString()))
            {
                ApplicationVariables.ApiUrl = server.Url;
                // Cleared so the number can come only from the settings request.
                ApplicationVariables.MerchantSerialNumberForVipps = null;
                Vipps.ApiUrl = server.Url + "vipps/";

                CommonSettings.GetMerchantSerialNumberForVipps();
                Assert.IsType<VippsPaymentInitiateResponse>(Vipps.StartPayment(new VippsPOSData("4791234567", 100M)));

                // Request 0 is the settings call and request 1 is the payment. The payment must
                // carry the number both as a header and in merchantInfo of its body.
                Assert.Equal("/vipps/ecomm/v2/payments", server.Paths[1]);
                Assert.Equal("212345", server.Received[1].Headers["Merchant-Serial-Number"]);
                Assert.Equal("212345", (string)JObject.Parse(server.Bodies[1])["merchantInfo"]["merchantSerialNumber"]);
            }
        }

        [Fact]
        public void ReceiptForTheVerifoneTerminalKeepsItsProductNamesAfterTheLogin()
        {
            PosHandler.PosId = 7;
            // Reset so the line length used for the receipt can come only from the login.
            ApplicationVariables.IntegratedVerifonePrinterLength = 0;
            var server = new VimConnectionServer();
            IVimApi api = null;
            var ready = new ManualResetEventSlim();
            var loggedIn = new ManualResetEventSlim();
            // Handlers are attached before CreateTerminal so neither event is missed. The api
            // handed to TerminalApiReady is the one Login needs.
            server.TerminalApiReady += (sender, terminalApi, serial) => { api = terminalApi; ready.Set(); };
            server.LoginSuccess += (sender, result) => loggedIn.Set();
            server.CreateTerminal("400-100-300", "127.0.0.1");
            Assert.True(ready.Wait(5000));
            server.Login(api, "7");
            Assert.True(loggedIn.Wait(5000));

            var receipt = new Receipt(new List<TilesVM> { new TilesVM { ProductName = "Burger", Quantity = 2, CartTotalProductPriceInclVat = 250m, CartTotalProductPriceExclVat = 200m, VatRatePercent = 25 } }, 1);
            receipt.AddOrder(new OrderVM { ReceiptNumber = "1000124090007", OrderDateTime = new DateTime(2024, 3, 1, 12, 5, 0), TotalPay = 250m });
            var printout = receipt.GetReceiptForV400mTerminal().Elements.Select(e => e.Text).ToList();

            // the stand-in terminal's printer has 32 characters a line
            Assert.Contains(printout, line => line.StartsWith("2 x Burger ") && line.Length == 32);
        }

        /// <summary>
        /// A back office (and Vipps) on 127.0.0.1 that answers each request with the text made from its path.
        /// </summary>
        private static TestServer Server(Func<string, string> answer)
        {
            // Answers every request with status 200 and text made from its path alone, without
            // reading the body.
            return new TestServer((request, body) => (200, answer(request.Url.AbsolutePath)));
        }
    }
}
