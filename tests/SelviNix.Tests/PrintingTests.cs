/*
 * Checks what the printing code produces: the Z report builder's element texts, and the receipt
 * text with its products, VAT per rate and change. It also covers the kitchen bong sent over TCP
 * and the column helpers. The constructor sets the culture and the company and department statics
 * before every test, so numbers print with a decimal point. The bong tests either stand up a local
 * TcpListener as the kitchen printer and read everything it receives, or point the printer at a
 * port with no listener and check that the failure leaves the product unbonged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BriraDor;
using RentaRa.Common;
using RentaRa.Model.VM;
using Xunit;

namespace SelviNix.Tests
{
    /// <summary>
    /// Printing: the X/Z report for the Verifone terminal's printer, the sales receipt in ESC/POS,
    /// the kitchen bong to a kitchen printer (a listener on 127.0.0.1) and the text helpers they set their columns with.
    /// </summary>
    public class PrintingTests
    {
        public PrintingTests()
        {
            // Invariant culture prints 125.00 rather than 125,00 in the columns. xUnit runs this
            // constructor for each test, so every test starts from these values.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            DepartmentHandler.CompanyName = "Kafe Nord";
            DepartmentHandler.DepartmentNumber = "12";
        }

        [Fact]
        public void ZReportForTheVerifonePrinterHasItsVatLinesAndTotals()
        {
            var settlement = new CashSettlement
            {
                IsZReport = true, CashSettlementNumber = 42, CashSettlementDate = new DateTime(2024, 3, 1, 22, 15, 0),
                SumVat = 32.50m, SumTurnover = 150m, SumReturnVat = -2.50m, SumReturnTurnover = -10m,
                OpeningBalance = 500m, CalculatedCashBalance = 682.50m, GrandTotalSales = 182.50m, GrandTotalReturns = -12.50m, GrandTotalNet = 170m
            };
            var vat = new List<VatTurnover>
            {
                new VatTurnover { VatRatePercent = 25, Vat = 25m, Turnover = 100m },
                new VatTurnover { VatRatePercent = 15, Vat = 7.50m, Turnover = 50m }
            };
            var returns = new List<ReturnVatTurnover> { new ReturnVatTurnover { VatRatePercent = 25, Vat = -2.50m, Turnover = -10m, TotalProducts = 1 } };

            var builder = new CashSettlementReport().GetCashSettlementReportV400m(settlement, vat, null, null, null, returns, true, null, null);
            var printout = builder.Build().Elements.Select(e => e.Text).ToList();

            // The title lines are found by position: the line after Z-rapport must be Dagsoppgjør.
            Assert.Equal(new[] { "Z-rapport", "Dagsoppgjør" }, printout.Skip(printout.IndexOf("Z-rapport")).Take(2));
            // Settlement number 42 is padded with zeros to six digits.
            Assert.Contains("NR.                    000042", printout);
            // Each VAT line shows the rate, the VAT, and the turnover plus VAT: 100 + 25 = 125.00,
            // and at 15: 50 + 7.50 = 57.50. The sum line adds both, 150 + 32.50 = 182.50.
            Assert.Contains("25.00     25.00        125.00", printout);
            Assert.Contains("15.00      7.50         57.50", printout);
            Assert.Contains("SUM       32.50        182.50", printout);
            // The returns sum adds turnover and VAT of the one return: −10 + −2.50 = −12.50.
            Assert.Contains("SUM(1)        -2.50    -12.50", printout);
            // The label is cut to 15 characters, as CutStringToVerifonePrinterLine does in the
            // last test.
            Assert.Contains("Grand Total Sal        182.50", printout);
            Assert.Contains("Grand Total Net        170.00", printout);
        }

        [Fact]
        public void ReceiptHasTheProductsTotalVatPerRateAndTheChange()
        {
            var tiles = new List<TilesVM>
            {
                new TilesVM { ProductName = "Burger", Quantity = 2, CartTotalProductPriceInclVat = 250m, CartTotalProductPriceExclVat = 200m, VatRatePercent = 25 },
                new TilesVM { ProductName = "Kaffe", Quantity = 1, CartTotalProductPriceInclVat = 35m, CartTotalProductPriceExclVat = 28m, VatRatePercent = 25 }
            };
            var receipt = new Receipt(tiles, 1);
            receipt.AddOrder(new OrderVM { ReceiptNumber = "1000124090007", OrderDateTime = new DateTime(2024, 3, 1, 12, 5, 0), TotalPay = 285m });
            receipt.AddPayments(new List<PaymentVM> { new PaymentVM { PaymentType = "Kontant", Amount = 285m, PaidAmount = 300m } });

            // The receipt is one string. Split on '\n' and matched by line endings, each column
            // text is checked whatever precedes it on its line.
            var lines = receipt.PrintReceiptLatest(false).Split('\n');

            Assert.Contains(lines, l => l.EndsWith("Kvittering nr.                    1000124090007"));
            Assert.Contains(lines, l => l.EndsWith("2 x Burger                               250.00"));
            Assert.Contains(lines, l => l.EndsWith("Totalt                                   285.00"));
            // Both products are at 25: excluding VAT 200 + 28 = 228, and VAT 285 − 228 = 57.
            Assert.Contains(lines, l => l.EndsWith("25.00                            57.00   228.00"));
            // The change is the paid amount minus the amount due: 300 − 285 = 15.
            Assert.Contains(lines, l => l.EndsWith("Tilbake                                   15.00"));
        }

        [Fact]
        public async Task BongGoesToTheKitchenPrinterWithTheProductsNotBongedYet()
        {
            // Port 0 lets the system choose a free port, which is read back from LocalEndpoint
            // into KitchenPrinterPort.
            var kitchenPrinter = new TcpListener(IPAddress.Loopback, 0);
            kitchenPrinter.Start();
            try
            {
                PosHandler.KitchenPrinterIp1 = "127.0.0.1";
                PosHandler.KitchenPrinterPort = ((IPEndPoint)kitchenPrinter.LocalEndpoint).Port.ToString();
                // The listener accepts on a background task and reads until the sender closes the
                // connection, so the task ends only once the whole bong has arrived.
                Task<string> received = Task.Run(() =>
                {
                    using (var client = kitchenPrinter.AcceptTcpClient())
                    using (var reader = new StreamReader(client.GetStream(), Encoding.Default))
                    {
                        return reader.ReadToEnd();
                    }
                });
                var burger = new TilesVM { ProductName = "Burger", Quantity = 2, IsPrintOnBong = true };
                var cola = new TilesVM { ProductName = "Cola", Quantity = 1, IsPrintOnBong = false };
                var bonged = new TilesVM { ProductName = "Suppe", Quantity = 1, IsPrintOnBong = true, IsBonged = true };

                // Only products flagged for the bong and not yet bonged are printed: Cola is not
                // flagged, and Suppe is already bonged.
                new Bong(new List<TilesVM> { burger, cola, bonged }, new TablesVM { TableNumber = 7 }, "Ola", false, null, new List<TilesVM>()).Print();

                // WhenAny against a five-second delay fails the test instead of hanging it if
                // nothing arrives.
                Assert.Same(received, await Task.WhenAny(received, Task.Delay(5000)));
                string bong = await received;
                Assert.Contains("Bord 7", bong);
                Assert.Contains("2 x Burger", bong);
                Assert.DoesNotContain("Cola", bong);
                Assert.DoesNotContain("Suppe", bong);
                Assert.True(burger.IsBonged);
            }
            finally
            {
                // The printer address is static, so it is cleared for the tests that follow.
                kitchenPrinter.Stop();
                PosHandler.KitchenPrinterIp1 = null;
            }
        }

        [Fact]
        public void BongThatNoKitchenPrinterTakesLeavesTheProductsToBong()
        {
            PosHandler.KitchenPrinterIp1 = "127.0.0.1";
            // No listener is opened on this port here, so the connection fails and the product
            // must stay unbonged.
            PosHandler.KitchenPrinterPort = TestServer.FreePort().ToString();
            try
            {
                var burger = new TilesVM { ProductName = "Burger", Quantity = 2, IsPrintOnBong = true };

                new Bong(new List<TilesVM> { burger }, new TablesVM { TableNumber = 7 }, "Ola", false, null, new List<TilesVM>()).Print();

                Assert.False(burger.IsBonged);
            }
            finally
            {
                PosHandler.KitchenPrinterIp1 = null;
            }
        }

        [Fact]
        public void ColumnsArePaddedAndTextIsCutOrWrappedToTheLine()
        {
            var receipt = new Receipt();

            // Mode 1 pads on the right, mode 2 on the left, and mode 3 on both sides: 10 − 7
            // leaves 3 spaces, 1 before and 2 after.
            Assert.Equal("Kontant   |   Kontant| Kontant  ", receipt.FillString("Kontant", 10, 1) + "|" + receipt.FillString("Kontant", 10, 2) + "|" + receipt.FillString("Kontant", 10, 3));
            // A text longer than the width is kept whole unless the fourth argument asks for it to
            // be cut to the width.
            Assert.Equal("Tilgodelapp(Sold)", receipt.FillString("Tilgodelapp(Sold)", 12, 1));
            Assert.Equal("Tilgodelapp(", receipt.FillString("Tilgodelapp(Sold)", 12, 1, true));
            Assert.Equal("Grand Total Sal", receipt.CutStringToVerifonePrinterLine("Grand Total Sales", 15));
            // The break falls at the last space that keeps the first line within 16 characters;
            // here the first line is exactly 16.
            Assert.Equal(new[] { "Generert av Kari", "Nordmann(7)" }, receipt.TextLineBreakToVerifonePrinterLine("Generert av Kari Nordmann(7)", 16));
            // A word with no space is cut at the width of 11 characters, and the remaining 6 go on
            // a line indented by two spaces.
            Assert.Equal(new[] { "Kvitterings", "  nummer" }, receipt.IndentWordWrap("Kvitteringsnummer", 11, false, true));
        }
    }
}
