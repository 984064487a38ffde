/*
 * Checks shared helpers of the POS core: text wrapping, the one-bit printer image, language
 * lookups, order flags, handlers loaded from settings rows, culture-aware amount parsing, the
 * running server clock, and back-office login and reachability against TestServer. Many tests
 * write static fields of PosHandler and ApplicationVariables, and the culture tests put the
 * thread's old culture back in finally.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using BriraDor;
using Newtonsoft.Json;
using RentaRa.Common;
using RentaRa.Common.Enums;
using RentaRa.Common.Extensions;
using RentaRa.Utils;
using RentaRa.ViewModel.ViewModel;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using Xunit;

namespace SelviNix.Tests
{
    /// <summary>
    /// RentaRa's start and shared core: the settings taken from the database rows, the language data, the back-office
    /// login and internet check (against a back office on 127.0.0.1), number reading, text wrapping and the printer bitmap.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void WordWrapCutsTextAtTheWidthAndJoinsItsLinesUpToTheWidth()
        {
            // A word longer than the width is cut into pieces of exactly that width.
            Assert.Equal(new[] { "ABCD", "EFGH", "IJ" }, TextUtil.WordWrap("ABCDEFGHIJ", 4));
            // Line breaks count as spaces and words are joined while they fit: "Line one Line two"
            // is exactly 17 characters, so "three" starts a new line.
            Assert.Equal(new[] { "Line one Line two", "three" }, TextUtil.WordWrap("Line one\r\nLine two\r\nthree", 17));
        }

        [Fact]
        public void ImageBecomesOneBitPerPixelRowsPaddedToWholeBytes()
        {
            using (var image = new Image<Rgba32>(10, 2, Color.White))
            {
                for (int x = 0; x < 5; x++)
                {
                    image[x, 0] = Color.Black;
                }
                image[9, 1] = Color.Black;

                // Black pixels become 1 bits, most significant bit first, and each row is padded
                // to whole bytes, so a 10-pixel row takes 2 bytes.
                byte[] bits = image.ToSingleBitPixelByteArray();

                // In row 0, pixels 0 to 4 give 11111000 = 0xF8, then 0x00. In row 1, pixel 9 is
                // the second bit of the second byte, 0x40.
                Assert.Equal(new byte[] { 0xF8, 0x00, 0x00, 0x40 }, bits);
            }
        }

        [Fact]
        public void ImageNotInRasterFormatIsTurnedAQuarterAndMirrored()
        {
            using (var image = new Image<Rgba32>(3, 2, Color.White))
            {
                image[0, 0] = Color.Black;

                // False picks the non-raster layout, in which each of the three turned rows holds
                // 2 pixels and takes one byte.
                byte[] bits = image.ToSingleBitPixelByteArray(false);

                // 3x2 turned to 2x3: the top-left pixel ends at the top-left again after the mirror
                Assert.Equal(new byte[] { 0x80, 0x00, 0x00 }, bits);
            }
        }

        [Fact]
        public void LanguageDataGivesTheTextOfTheKeyOrTheCallersText()
        {
            PosHandler.SystemLanguage = "no";
            var language = new LanguageDataViewModel();

            // A key in the language data gives its own text, and a missing key gives the caller's
            // text. The parameter version fills its arguments into whichever text it picks.
            Assert.Equal("Ja", language.GetLangDictValue("lblYes", "Yes"));
            Assert.Equal("Not in the file", language.GetLangDictValue("noSuchKey", "Not in the file"));
            Assert.Equal("Returner saldoen på tilgodelappen til kunden: 12", language.GetLangDictValueWithParameters("msgReturnCreditNoteBalanceAsCash", "Return: {0}", 12));
            Assert.Equal("Paid 5 of 7", language.GetLangDictValueWithParameters("noSuchKey", "Paid {0} of {1}", 5, 7));
        }

        [Fact]
        public void OrderFieldsAreSetOnlyWhenThereIsSomethingToSet()
        {
            var order = new RentaRa.Model.VM.OrderVM();
            // A blank return number and a null handling number leave the order unchanged.
            order.AddReturnOrderInfoToOrder(" ");
            order.AddOrderHandlingInfoToOrder(null);
            Assert.False(order.IsReturn);
            Assert.Null(order.OrderHandlingReceiptNumber);

            order.AddReturnOrderInfoToOrder("R-1001");
            Assert.True(order.IsReturn);
            Assert.Equal("R-1001", order.ReturnOrderNumber);

            // a terminal receipt of an offline transaction: BAXI prints the customer's copy, the others the cardholder's copy
            PosHandler.TerminalOperator = EnumTerminalOperators.baxi.ToString();
            order.AddIsOfflineStateToOrder(new List<string> { "KORTHOLDERS KOPI" });
            Assert.False(order.IsOfflineTransaction);
            order.AddIsOfflineStateToOrder(new List<string> { "BankAxept", "KUNDE-EKSEMPLAR" });
            Assert.True(order.IsOfflineTransaction);
        }

        [Fact]
        public void PaymentTypesAreFoundByTheirCodeAndCountedWhenActive()
        {
            var methods = new List<PaymentMethods>
            {
                new PaymentMethods { PaymentTypeId = 11, PaymentMethodCode = "cash", IsActive = true, IsDefaultPaymentMethod = true },
                new PaymentMethods { PaymentTypeId = 12, PaymentMethodCode = "CARD", IsActive = true, IsDefaultPaymentMethod = true },
                new PaymentMethods { PaymentTypeId = 17, PaymentMethodCode = "tips_terminal_integrated", IsActive = true, IsDefaultPaymentMethod = true },
                new PaymentMethods { PaymentTypeId = 30, PaymentMethodName = "Lunch card", IsActive = true },
                new PaymentMethods { PaymentTypeId = 31, PaymentMethodName = "Old card", IsActive = true, IsDeleted = true },
                new PaymentMethods { PaymentTypeId = 15, PaymentMethodCode = "invoice", IsActive = false, IsDefaultPaymentMethod = true }
            };

            // The same list goes to both places: ids are read from the handler and counts from
            // ApplicationVariables.
            ApplicationVariables.staticListPaymentMethods = methods;
            PaymentTypesHandler.Load(methods);

            Assert.Equal(11, PaymentTypesHandler.CashPaymentTypeId);
            // The code "CARD" is in capitals and still gives the card id.
            Assert.Equal(12, PaymentTypesHandler.CardPaymentTypeId);
            Assert.Equal(17, PaymentTypesHandler.TipsIntegratedTerminalPaymentTypeId);
            // An id is found whether or not its method is active, as invoice 15 is inactive. A
            // code with no method, here gift voucher, gives 0.
            Assert.Equal(15, PaymentTypesHandler.InvoicePaymentTypeId);
            Assert.Equal(0, PaymentTypesHandler.GiftVoucherPaymentTypeId);
            // Active and not deleted are 11, 12, 17 and 30, making 4, since 31 is deleted and 15
            // inactive. Of those, 11, 12 and 17 are default, so 3.
            Assert.Equal(4, ApplicationVariables.TotalActivePaymentMethodsCount);
            Assert.Equal(3, ApplicationVariables.TotalActiveDefaultPaymentMethodsCount);
        }

        [Fact]
        public void ModulesAreActiveByTheirCode()
        {
            // Codes with spaces or capitals still match, a null entry is passed over, and modules
            // whose code is absent stay off.
            ModulesHandler.Load(new[] { "board_management", " TIPS ", "integration_smart_waves", null });

            Assert.True(ModulesHandler.IsActiveBoardManagement);
            Assert.True(ModulesHandler.IsActiveTips);
            Assert.True(ModulesHandler.IsActiveSmartWaves);
            Assert.False(ModulesHandler.IsActiveGiftVoucher);
            Assert.False(ModulesHandler.IsActiveVippsIntegrated);
        }

        [Fact]
        public void PosSettingsAreTakenFromTheRowsOfThisPos()
        {
            PosHandler.Load(new PosSettings { PosId = 4, AutoPrintReceiptRule = "ask", WeightMachineAvailable = true, CustomerDisplayNameForPP1453 = "COM3", IdleTimeForAutoClearCart = "30" },
                new PosDetails { PosId = 4, PosNumber = "10004" });

            Assert.Equal(4, PosHandler.PosId);
            Assert.Equal("10004", PosHandler.PosNumber);
            Assert.Equal(EnumAutoPrintReceiptRule.Ask, PosHandler.AutoPrintReceiptRule);
            Assert.True(PosHandler.IsWeightMachineAvailable);
            Assert.Equal("COM3", PosHandler.CustomerDisplayName);

            // A second Load keeps nothing from the first. No rule gives Always, and null details
            // leave PosNumber null.
            PosHandler.Load(new PosSettings { PosId = 4 }, null);
            Assert.Equal(EnumAutoPrintReceiptRule.Always, PosHandler.AutoPrintReceiptRule);
            Assert.Null(PosHandler.PosNumber);
        }

        [Fact]
        public void AmountsAreReadInTheCultureOfThePosElseInvariantElseZero()
        {
            // Saved and put back in finally so later code on this thread parses with its own
            // culture.
            var culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("nb-NO");

                // In nb-NO the comma is the decimal mark and surrounding spaces are ignored.
                // "1.25" is read invariantly, and unreadable or null text gives 0.
                Assert.Equal(12.5m, CoreHelper.ConvertToDecimal(" 12,5 "));
                Assert.Equal(1.25m, CoreHelper.ConvertToDecimal("1.25"));
                Assert.Equal(-3m, CoreHelper.ConvertToDecimal("-3"));
                Assert.Equal(0m, CoreHelper.ConvertToDecimal("abc"));
                Assert.Equal(0m, CoreHelper.ConvertToDecimal(null));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void AnAmountTypedWithADotIsReadWithItsDecimalsWhereTheCultureGroupsWithDots()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");

                // In de-DE the dot groups thousands, yet "12.5" must still give 12.5, while the
                // culture's own "1.234,50" gives 1234.5.
                Assert.Equal(12.5m, CoreHelper.ConvertToDecimal("12.5"));
                Assert.Equal(1234.5m, CoreHelper.ConvertToDecimal("1.234,50"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ServerTimeRunsOnFromTheTimeRead()
        {
            var read = new DateTime(2024, 5, 1, 12, 0, 0);
            ApplicationVariables.ServerDateTime = read;
            // Reading ServerDateTime adds the time passed since it was set, so after 50 ms the
            // difference must be at least 40 ms.
            Thread.Sleep(50);

            TimeSpan passed = ApplicationVariables.ServerDateTime - read;
            Assert.InRange(passed.TotalMilliseconds, 40, 5000);
        }

        [Fact]
        public void AccessTokenIsFetchedWithTheApiUserAndKept()
        {
            using (var backOffice = TestServer.Json((request, body) =>
            {
                // The expected password gets a token built from the user name, and anything else
                // gets a 401 JSON answer.
                var login = JsonConvert.DeserializeAnonymousType(body, new { username = "", password = "" });
                return login.password == "secret" ? new { code = 200, status = true, token = "token-of-" + login.username } : (object)new { code = 401, status = false, message = "Wrong user" };
            }))
            {
                ApplicationVariables.ApiUrl = backOffice.Url;
                ApplicationVariables.ApiUsername = "pos4";
                ApplicationVariables.ApiPassword = "secret";
                ApplicationVariables.AccessToken = null;

                // With no arguments the API user and password are posted once to /api/v1/login and
                // the token is stored.
                Assert.Equal("token-of-pos4", CommonSettings.GetAccessToken());
                Assert.Equal("token-of-pos4", ApplicationVariables.AccessToken);
                Assert.Equal("/api/v1/login", backOffice.Paths.Single());

                // A refused login leaves the stored token as it was.
                CommonSettings.GetAccessToken("other", "wrong");
                Assert.Equal("token-of-pos4", ApplicationVariables.AccessToken);
            }
        }

        [Fact]
        public void InternetIsAvailableWhileTheBackOfficeAnswers()
        {
            string url;
            using (var backOffice = TestServer.Json((request, body) => new { }))
            {
                url = ApplicationVariables.ApiUrl = backOffice.Url;
                Assert.True(CoreHelper.IsInternetAccessAvailable(false));
                Assert.True(ApplicationVariables.IsInternetAvailable);
            }

            ApplicationVariables.ApiUrl = url;
            // The server is disposed, so the same URL no longer answers and both the result and
            // the flag turn false.
            Assert.False(CoreHelper.IsInternetAccessAvailable(false));
            Assert.False(ApplicationVariables.IsInternetAvailable);
        }
    }
}
