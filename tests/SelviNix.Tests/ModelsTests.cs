/*
 * Unit tests for the sales models, run with xUnit against an Entity Framework setup that needs no
 * database server. TestDbConfiguration registers the SQL Server provider and an interceptor, so a
 * test that wraps a call in TestDatabase.Use gets its rows from that helper. The tests feed
 * payment-terminal print text to the parser, run the price-rules model on hand-made cart lines,
 * total a basket, and let a local test server answer the order-handling calls. Each test sets the
 * static settings it needs before calling the model.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.SqlServer;
using System.Linq;
using System.Threading.Tasks;
using RentaRa.Common;
using RentaRa.Model;
using RentaRa.Model.VM;
using RentaRa.ViewModel.Basket;
using Xunit;

// ModulesHandler, CommonSettings and the server time are the program's static settings, which several test classes set.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SelviNix.Tests
{
    /// <summary>
    /// The tests' Entity Framework configuration (named in App.config): SQL Server's provider, with TestDatabase answering
    /// the commands of a test that uses it; every other command fails as without a server.
    /// </summary>
    public class TestDbConfiguration : DbConfiguration
    {
        public TestDbConfiguration()
        {
            SetProviderServices(SqlProviderServices.ProviderInvariantName, SqlProviderServices.Instance);
            // A fixed manifest token lets the model be built without asking a server for its
            // version.
            SetManifestTokenResolver(new ManifestTokenResolver());
            // With no initializer, Entity Framework does not try to create or check the database.
            SetDatabaseInitializer<SelviNixDbContext>(null);
            AddInterceptor(new TestDatabase.Interceptor());
        }

        private class ManifestTokenResolver : IManifestTokenResolver
        {
            public string ResolveManifestToken(DbConnection connection) => "2008";
        }
    }

    /// <summary>
    /// RentaRa's models of the sales screen: the Verifone terminal prints, the price rules on a basket, the basket totals.
    /// </summary>
    public class ModelsTests
    {
        #region Verifone terminal prints

        [Fact]
        public void ReconciliationPrintGivesTheShopTheProvidersAndTheTotals()
        {
            // Lines end with CRLF and include an empty line, plus a row of 24 asterisks that
            // separates the per-provider rows from the totals.
            string print = "Kafe Sentrum\r\nStorgata 1\r\n\r\n0150 OSLO\r\nTlf.: 22 33 44 55\r\nOrg. Nr: 987654321\r\nBAX: 70012345\r\n" +
                "01.02.2024 21:05\r\nVALUTA: NOK\r\nSESJON: 118\r\nVISA                3\r\nNOK                 450,00\r\n" +
                "SESJON: 119\r\nBANKAXEPT           2\r\nNOK                 120,50\r\n" + new string('*', 24) + "\r\n" +
                "TOTALT NOK          570,50\r\nTOTALT ANTALL       5\r\nAvstemming\r\nfullfort\r\n";
            var parser = new InfoFromVerifoneParser();

            var info = parser.ConvertListOfStringsToTerminalReconciliationInfoVerifone(parser.GetTerminalInfoStrings(print));

            // Each provider row is paired with the session number printed above it. The two
            // closing lines become one comment joined by a space.
            Assert.Equal(new[] { "Kafe Sentrum", "Storgata 1", "0150 OSLO", "22 33 44 55", "987654321", "70012345", "01.02.2024", "21:05", "NOK" },
                new[] { info.Department, info.Address, info.City, info.Phone, info.OrganisationNumber, info.BaxNumber, info.Date, info.Time, info.Currency });
            Assert.Equal(new[] { "118 VISA 3 450,00", "119 BANKAXEPT 2 120,50" },
                info.CardProvidersInfos.Select(p => p.SessionNumber + " " + p.ProviderName + " " + p.ProviderCount + " " + p.ProviderNOK));
            Assert.Equal("570,50", info.TotalAmount);
            Assert.Equal("5", info.TotalCount);
            Assert.Equal("Avstemming fullfort", info.Comment);
        }

        [Fact]
        public void ZReportPrintGivesEachProviderItsPurchasesReturnsAndCardholderVerification()
        {
            const string end = "======================";
            // Lines here are joined with a bare LF, and each provider block ends with the '='
            // line. The block of only '-' lines stands for a provider without transactions.
            string print = string.Join("\n", "Kafe Sentrum", "Storgata 1", "0150 OSLO", "BAX: 70012345", "Tlf.: 22 33 44 55", "Org. Nr: 987654321",
                "02.02.2024 06:00", "Z Rapport", "Forrige rapport:    01.02.2024 06:00", "VALUTA: NOK",
                "VISA", "Retur", "Antall: 1", "NOK -99,00", "Sum", "Antall: 1", "NOK -99,00", end,
                "BANKAXEPT", "Kjop", "Antall: 4", "NOK 400,00", "Sum", "Antall: 4", "NOK 400,00", "CVM", "Pin", "Antall: 4", "NOK 400,00", end,
                "MASTERCARD", "-", "-", end);
            var parser = new InfoFromVerifoneParser();

            var report = parser.ConvertListOfStringsToTerminalZReportInfo(parser.GetTerminalInfoStrings(print));

            Assert.Equal(new[] { "70012345", "22 33 44 55", "987654321", "02.02.2024", "06:00", "Z Rapport", "01.02.2024 06:00", "NOK" },
                new[] { report.BaxNumber, report.Phone, report.OrganisationNumber, report.Date, report.Time, report.OperationName, report.PreviousReportDateTime, report.Currency });
            var visa = report.CardProviderInfos[0];
            // Counts and amounts stay text as printed. A section the block lacks, such as
            // purchases for the provider with only a return, stays null.
            Assert.Equal(new[] { "VISA", "1", "-99,00", "1", "-99,00", null }, new[] { visa.Name, visa.AmountOfReturns, visa.ReturnNOK, visa.Total, visa.TotalNOK, visa.AmountOfPurchases });
            var bankAxept = report.CardProviderInfos[1];
            Assert.Equal(new[] { "4", "400,00", "4", "400,00", null }, new[] { bankAxept.AmountOfPurchases, bankAxept.PurchaseNOK, bankAxept.PinCVM, bankAxept.PinCVMNOK, bankAxept.NoCVM });
            var mastercard = report.CardProviderInfos[2];
            // An empty block gives a total of "0" and an amount of "0.00".
            Assert.Equal(new[] { "MASTERCARD", "0", "0.00" }, new[] { mastercard.Name, mastercard.Total, mastercard.TotalNOK });
        }

        #endregion

        #region Price rules

        /// <summary>
        /// Builds a line with a VAT multiplier of 1.25 and an excl. price of price / 1.25, so
        /// 100.00 gives 80.00. SetQuantity receives the quantity, the unit prices incl. and excl.
        /// VAT, no discount and no comment.
        /// </summary>
        private static TilesVM Tile(int productId, decimal price, decimal quantity)
        {
            var tile = new TilesVM
            {
                ProductId = productId,
                ProductName = "Product " + productId,
                LineNumber = productId,
                CartIndexGuid = Guid.NewGuid(),
                ProductPriceInclVat = price,
                ProductPriceExclVat = price / 1.25m,
                BillProductVatRateMultiplier = 1.25,
                ProductVatRateMultiplier = 1.25
            };
            tile.SetQuantity(quantity, price, price / 1.25m, 0, null);
            return tile;
        }

        /// <summary>
        /// Builds a rule running from a day ago to endAt: with 2 bought, 1 unit gets 50% off. It
        /// covers the listed products and has no time-table limits.
        /// </summary>
        private static PriceRulesVM Rule(int id, DateTime endAt, params int[] productIds)
        {
            return new PriceRulesVM
            {
                PriceRuleId = id,
                Name = "Rule " + id,
                StartAt = DateTime.Now.AddDays(-1),
                EndAt = endAt,
                PurchaseQuantity = 2,
                DiscountQuantity = 1,
                DiscountPercent = 50,
                ListPriceRuleDetails = productIds.Select(p => new PriceRuleDetailsVM { PriceRuleId = id, ProductId = p }).ToList(),
                ListPriceRuleTimeTableDetails = new List<PriceRuleTimeTableDetailsVM>()
            };
        }

        /// <summary>
        /// Turns on the price-rules module, sets the server time and makes rule the only loaded
        /// rule. For each id given, TestDatabase answers with a price-rule row marked as mixing
        /// products; the rows are gone once the call returns.
        /// </summary>
        private static List<TilesVM> CheckForPriceRules(List<TilesVM> tiles, PriceRulesVM rule, params int[] mixMatchRuleIds)
        {
            ModulesHandler.Load(new[] { "price_rules" });
            ApplicationVariables.ServerDateTime = DateTime.Now;
            CommonSettings._listPriceRules = new List<PriceRulesVM> { rule };
            using (TestDatabase.Use(mixMatchRuleIds.Select(id => new BriraDor.PriceRules { PriceRuleId = id, MixProductInPriceRule = true }).ToArray()))
            {
                return new PriceRulesModel().CheckForPriceRules(tiles);
            }
        }

        [Fact]
        public void PriceRuleOfOneProductGivesEverySecondOfItsUnitsTheDiscountOnALineOfItsOwn()
        {
            // With 3 units at 100.00, one unit is split off at 50.00 off, i.e. 50.00 incl. and
            // 40.00 excl. VAT. The other two stay at 200.00, for 250.00 in all.
            var tiles = CheckForPriceRules(new List<TilesVM> { Tile(7, 100, 3) }, Rule(1, DateTime.Now.AddDays(1), 7));

            Assert.Equal(2, tiles.Count);
            var discounted = tiles.Single(t => t.PriceRuleId == 1);
            Assert.Equal(new[] { 1m, 50m, 50m, 40m }, new[] { discounted.Quantity, discounted.UnitProductDiscount, discounted.CartTotalProductPriceInclVat, discounted.BillUnitProductPriceExclVat });
            Assert.Equal(2m, tiles.Single(t => t.PriceRuleId == 0).Quantity);
            Assert.Equal(250m, tiles.Sum(t => t.CartTotalProductPriceInclVat));
        }

        [Fact]
        public void MixAndMatchPriceRuleGivesTheCheapestOfTheMixedProductsTheDiscount()
        {
            // In a mix of 100.00 and 60.00, the 60.00 line gets 50% off, down to 30.00, for 130.00
            // in all.
            var tiles = CheckForPriceRules(new List<TilesVM> { Tile(7, 100, 1), Tile(8, 60, 1) }, Rule(2, DateTime.Now.AddDays(1), 7, 8), 2);

            var discounted = tiles.Single(t => t.PriceRuleId == 2);
            Assert.Equal(8, discounted.ProductId);
            Assert.Equal(30m, discounted.CartTotalProductPriceInclVat);
            Assert.Equal(130m, tiles.Sum(t => t.CartTotalProductPriceInclVat));

            // With a weighed half unit, each product keeps its total quantity of 2 and 0.5 however
            // the lines are split.
            var weighed = CheckForPriceRules(new List<TilesVM> { Tile(7, 100, 2), Tile(8, 60, 0.5m) }, Rule(5, DateTime.Now.AddDays(1), 7, 8), 5);

            Assert.Equal(new[] { 2m, 0.5m }, new[] { 7, 8 }.Select(id => weighed.Where(t => t.ProductId == id).Sum(t => t.Quantity)));
        }

        [Fact]
        public void PriceRuleIsNotAppliedToACondimentLine()
        {
            // These are the same 3 units that would get a discount, but marked as a condiment.
            var condiment = Tile(7, 100, 3);
            condiment.IsCondiment = true;

            var tiles = CheckForPriceRules(new List<TilesVM> { condiment }, Rule(4, DateTime.Now.AddDays(1), 7));

            Assert.Equal(new[] { 0m, 300m }, new[] { Assert.Single(tiles).UnitProductDiscount, tiles[0].CartTotalProductPriceInclVat });
        }

        [Fact]
        public void PriceRuleThatHasEndedIsNotApplied()
        {
            // The rule ended a minute ago, so the line stays whole at 300.00.
            var tiles = CheckForPriceRules(new List<TilesVM> { Tile(7, 100, 3) }, Rule(3, DateTime.Now.AddMinutes(-1), 7));

            Assert.Single(tiles);
            Assert.Equal(new[] { 0m, 300m }, new[] { tiles[0].UnitProductDiscount, tiles[0].CartTotalProductPriceInclVat });
        }

        #endregion

        #region Basket

        [Fact]
        public void BasketTotalsAreRoundedToWholeCrownsWithTheRoundOffAndTheDiscountShown()
        {
            var basket = new BasketViewModel();
            // 100.00 with 10.25 off gives 89.75 incl. and 71.80 excl. VAT. Together with 2 x
            // 20.30, the total is 130.35.
            var discounted = Tile(7, 100, 1);
            discounted.UnitProductDiscount = 10.25m;
            discounted.SetQuantity(1, 89.75m, 71.80m, 10.25m, null);

            basket.AddTile(Tile(8, 20.30m, 2));
            basket.AddTile(discounted);

            // 130.35 rounds to 130 to pay, with a round-off of -0.35. The excl. total is 2 x 16.24
            // + 71.80 = 104.28.
            Assert.Equal(new[] { 130.35m, 130m, -0.35m, 10.25m, 104.28m }, new[] { basket.Total, basket.TotalPay, basket.RoundOff, basket.CartDiscount, basket.CartTotalExclVat });
            // The total string joins total, round-off, amount to pay, discount and a discount
            // label with '~'. Commas become dots so the check holds under either decimal
            // separator.
            Assert.Equal("130.35~-0.35~130~10.25~Discount\n(7%)", basket.BuildTotalString().Replace(',', '.'));
            Assert.Equal(2, basket.Tiles.Count);

            basket.RemoveTile(discounted);

            // With 40.60 left, the amount to pay rounds up to 41 and the round-off turns positive
            // at 0.40.
            Assert.Equal(new[] { 40.60m, 41m, 0.40m, 0m }, new[] { basket.Total, basket.TotalPay, basket.RoundOff, basket.CartDiscount });
        }

        #endregion

        #region Order handling

        [Fact]
        public void OrderHandlingListIsAskedOnceMoreWithANewTokenWhenTheBackOfficeAnswersUnauthorized()
        {
            // The test server answers every request with 401 and an empty body, and records each
            // path.
            using (var backOffice = new TestServer((request, body) => (401, "")))
            {
                ApplicationVariables.ApiUrl = backOffice.Url;
                ApplicationVariables.AccessToken = "old";

                var read = Task.Run(() => new OrderHandlerModel().GetOrderHandling());

                // The 20-second wait fails the test instead of letting it hang if the model keeps
                // retrying.
                Assert.True(read.Wait(TimeSpan.FromSeconds(20)));
                Assert.Empty(read.Result);
                // The model makes one list request, one login for a new token and one retry, then
                // gives an empty result.
                Assert.Equal(new[] { "/api/v1/orderhandling", "/api/v1/login", "/api/v1/orderhandling" }, backOffice.Paths);
            }
        }

        #endregion
    }
}
