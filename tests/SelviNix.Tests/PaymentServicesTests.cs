/*
 * Tests call RentaRa's services against a TestServer whose answer is built by a function of the
 * request's method, path and body. The server keeps the bodies, paths and requests it received, in
 * order, and the tests check them afterwards by index. Services are pointed at the server through
 * static settings (ApiUrl, ConfiguredUrl, the merchant serial, PosHandler), which must be set
 * before the first call. The terminal tests instead wait, with timeouts, for the events their
 * connection servers raise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using BBS.BAXI;
using Newtonsoft.Json.Linq;
using RentaRa.Common;
using RentaRa.Common.Baxi;
using RentaRa.Common.Vim;
using RentaRa.Model.VM;
using RentaRa.Services;
using RentaRa.SmartWaves;
using TelreVo.DTO;
using Verifone.Vim.Api;
using Verifone.Vim.Api.Results;
using RentaRa.VippsIntegration;
using RentaRa.VippsIntegration.Models;
using Xunit;

namespace SelviNix.Tests
{
    /// <summary>
    /// RentaRa's payment services: Vipps and SmartWaves against a server on 127.0.0.1, the card terminals against their stand-ins.
    /// </summary>
    public class PaymentServicesTests
    {
        #region Vipps

        [Fact]
        public void VippsPaymentIsStartedFollowedAndRefundedInOre()
        {
            // Static setting; the assertion below expects it sent as the Merchant-Serial-Number
            // header.
            ApplicationVariables.MerchantSerialNumberForVipps = "212345";
            using (var server = Server((method, path, body) =>
            {
                // GET requests carry no body, so an empty object stands in to keep parsing from
                // throwing.
                var json = string.IsNullOrEmpty(body) ? new JObject() : JObject.Parse(body);
                if (method == "POST" && path.EndsWith("/ecomm/v2/payments"))
                    return (200, new JObject { ["orderId"] = json["transaction"]["orderId"], ["url"] = "https://vipps" }.ToString());
                if (method == "GET" && path.EndsWith("/details"))
                    return (200, "{\"orderId\":\"" + path.Split('/')[5] + "\",\"transactionSummary\":{\"capturedAmount\":12550,\"remainingAmountToCapture\":0},"
                        + "\"transactionLogHistory\":[{\"operation\":\"CAPTURE\",\"operationSuccess\":true}]}");
                if (method == "POST" && path.EndsWith("/refund"))
                    return (200, new JObject { ["orderId"] = path.Split('/')[5], ["transaction"] = new JObject { ["amount"] = json["transaction"]["amount"], ["status"] = "Refund" } }.ToString());
                return (404, "");
            }))
            {
                Vipps.ApiUrl = server.Url + "vipps/";

                var started = Assert.IsType<VippsPaymentInitiateResponse>(Vipps.StartPayment(new VippsPOSData("4791234567", 125.50M)));
                var request = JObject.Parse(server.Bodies[0]);
                // 125.50 kroner goes out in øre: 125.50 × 100 = 12550.
                Assert.Equal(12550, (int)request["transaction"]["amount"]);
                Assert.Equal("4791234567", (string)request["customerInfo"]["mobileNumber"]);
                Assert.Equal("212345", server.Received[0].Headers["Merchant-Serial-Number"]);

                var details = Assert.IsType<VippsTransactionDetailsResponse>(Vipps.GetOrderDetails(started));
                Assert.Equal(started.OrderId, details.OrderId);
                Assert.Equal(12550, details.TransactionSummary.CapturedAmount);

                // The refund amount is passed already in øre and comes back unchanged.
                var refund = Assert.IsType<VippsRefundTransactionResponse>(Vipps.RefundTransaction(started.OrderId, 4000));
                Assert.Equal(4000, refund.TransactionInfo.Amount);
                // Third request, after the initiate and details calls.
                Assert.Equal("/vipps/ecomm/v2/payments/" + started.OrderId + "/refund", server.Paths[2]);
            }
        }

        [Fact]
        public void VippsErrorAnswersGiveTheVippsErrorsOrTheServicesMessage()
        {
            // The cancel path answers 402 with an array of Vipps errors; every other path answers
            // 500 with a responseInfo object.
            using (var server = Server((method, path, body) => path.EndsWith("/cancel")
                ? (402, "[{\"errorGroup\":\"Payment\",\"errorCode\":\"42\",\"errorMessage\":\"Refused by issuer\"}]")
                : (500, "{\"responseInfo\":{\"responseCode\":500,\"responseMessage\":\"Vipps token missing\"}}")))
            {
                Vipps.ApiUrl = server.Url;
                var payment = new VippsPaymentInitiateResponse { OrderId = "SN1" };

                // An error array is read into VippsErrors.
                var cancel = Assert.IsType<VippsErrorResponse>(Vipps.AbortTransaction(payment));
                Assert.Equal("Refused by issuer", cancel.VippsErrors.Single().ErrorMessage);

                // A responseInfo object goes to AzureError instead, leaving VippsErrors null.
                var details = Assert.IsType<VippsErrorResponse>(Vipps.GetOrderDetails(payment));
                Assert.Null(details.VippsErrors);
                Assert.Equal("Vipps token missing", details.AzureError.ResponseInfo.ResponseMessage);
            }
        }

        [Fact]
        public void TablesVippsQrCodeIsDownloadedOrNotGivenWhenTheLinkFails()
        {
            // Only /table1.png exists; any other path gives 404.
            using (var server = new TestServer((request, body) => request.Url.AbsolutePath == "/table1.png" ? (200, "PNG") : (404, "")))
            {
                Assert.True(new QrCodeModel().TryGetTableQrCodePath(server.Url + "table1.png", "table1.png", out string qrCodePath));
                Assert.Equal("PNG", File.ReadAllText(qrCodePath));

                // A 404 link makes the method return false.
                Assert.False(new QrCodeModel().TryGetTableQrCodePath(server.Url + "gone.png", "gone.png", out qrCodePath));
            }
        }

        #endregion Vipps

        #region SmartWaves

        [Fact]
        public void SmartWavesFindsTheMemberCalculatesTheLoyaltyAndRegistersThatPurchaseOnce()
        {
            using (var server = Server((method, path, body) =>
            {
                // The token is a JSON string, quotes included.
                if (path.EndsWith("/Authorize/GetToken"))
                    return (200, "\"token-1\"");
                if (path.Contains("/Member/GetInfoByPhoneNumber/"))
                    return (200, new JObject { ["Id"] = "client-9", ["StatusCode"] = "200", ["Data"] = new JObject { ["Member"] = new JObject { ["PhoneNumber"] = path.Split('/').Last() } } }.ToString());
                var purchase = JObject.Parse(body);
                // For the Pizza tile: 2 × 150 = 300.
                decimal total = purchase["Products"].Sum(p => (decimal)p["Quantity"] * (decimal)p["UnitPriceInclVat"]);
                if (path.Contains("/Purchase/CalculateLoyalty/"))
                    return (200, new JObject { ["StatusCode"] = "200", ["Data"] = new JObject { ["ApplyLoyaltyCampaignIds"] = purchase["ApplyLoyaltyCampaignIds"], ["TotalAppliedLoyaltyDiscount"] = total / 10 } }.ToString());
                // Any other path, here RegisterPurchase, earns one bonus point per krone of the
                // total, 300.
                return (200, new JObject { ["StatusCode"] = "200", ["Data"] = new JObject { ["TotalBonusPointsEarned"] = total } }.ToString());
            }))
            {
                SmartWaves.ConfiguredUrl = server.Url;
                var smartWaves = new SmartWaves("key", "secret");

                var info = smartWaves.GetInfoByPhoneNumber(" 4790000000 ");
                Assert.Equal("4790000000", info.Data.Member.PhoneNumber);
                // Request 0 fetched the token; request 1 must carry it in the APIToken header.
                Assert.Equal("token-1", server.Received[1].Headers["APIToken"]);

                var tiles = new List<TilesVM> { new TilesVM { ProductId = 5, ProductName = "Pizza", Quantity = 2, BillUnitProductPriceInclVat = 150M, VatRatePercent = 15M } };
                // info.Id is "client-9", which ends up in the RegisterPurchase path.
                var loyalty = smartWaves.CalculateLoyalty(info.Id, "campaign-3", tiles);
                Assert.Equal(30M, loyalty.Data.TotalAppliedLoyaltyDiscount);
                Assert.Equal("campaign-3", loyalty.Data.ApplyLoyaltyCampaignIds.Single());

                // RegisterPurchase takes no arguments, so it must reuse the member and products
                // from CalculateLoyalty.
                Assert.Equal(300M, smartWaves.RegisterPurchase().Data.TotalBonusPointsEarned);
                Assert.Equal("/api/v1/Purchase/RegisterPurchase/client-9", server.Paths.Last());
                // A second call, with nothing left to register, gives null.
                Assert.Null(smartWaves.RegisterPurchase());
            }
        }

        [Fact]
        public void SmartWavesErrorAnswersGiveNoMemberAndAnEmptyLoyalty()
        {
            // Only the token call succeeds; every other call gets 500.
            using (var server = Server((method, path, body) => path.EndsWith("/GetToken") ? (200, "\"token-2\"") : (500, "{\"StatusCode\":\"500\"}")))
            {
                SmartWaves.ConfiguredUrl = server.Url;
                var smartWaves = new SmartWaves("key", "secret");

                Assert.Null(smartWaves.GetInfoByPhoneNumber("4791111111"));
                var loyalty = smartWaves.CalculateLoyalty("client-1", "campaign-1", new List<TilesVM>());
                // On error, loyalty is still an object, but with no status and a zero discount.
                Assert.Null(loyalty.StatusCode);
                Assert.Equal(0M, loyalty.Data.TotalAppliedLoyaltyDiscount);
            }
        }

        #endregion SmartWaves

        #region Back office

        [Fact]
        public void OrderHandlingErrorAnswersGiveTheServersMessageOrUnauthorized()
        {
            // Receipt number 7 gets 401; every other order gets 400 with a message.
            using (var server = Server((method, path, body) => body.Contains("\"receiptNumber\":\"7\"")
                ? (401, "")
                : (400, "{\"code\":400,\"status\":false,\"message\":\"Order is closed\"}")))
            {
                var service = new OrderAndHandlingService("token", server.Url, "Authorization", "Bearer");

                // Blocks on the asynchronous call so the test can read its result.
                Assert.Equal("Order is closed", service.StartSendOrderHandlingInfo(new OrderDTO { receiptNumber = "8" }).GetAwaiter().GetResult().message);
                Assert.True(service.StartSendOrderHandlingInfo(new OrderDTO { receiptNumber = "7" }).GetAwaiter().GetResult().isUnauthorized);
            }
        }

        #endregion Back office

        #region Terminals

        [Fact]
        public void VerifonePurchaseIsApprovedForTheAmountOrFailsWhenAborted()
        {
            // Static terminal settings must be in place before the connection server is made.
            PosHandler.PosId = 7;
            var server = new VimConnectionServer();
            IVimApi api = null;
            string readySerial = null;
            var ready = new ManualResetEventSlim();
            server.TerminalApiReady += (sender, terminalApi, serial) => { api = terminalApi; readySerial = serial; ready.Set(); };
            server.CreateTerminal("400-100-200", "127.0.0.1");
            Assert.True(ready.Wait(5000));
            Assert.Equal("400-100-200", readySerial);

            TransactionResult approved = null;
            TransactionFailureResult failed = null;
            // AutoResetEvent clears itself when a wait succeeds, so the second WaitOne waits for a
            // fresh answer.
            var done = new AutoResetEvent(false);
            server.TransactionSuccess += (sender, result) => { approved = result; done.Set(); };
            server.TransactionFailure += (sender, result) => { failed = result; done.Set(); };

            server.StartPurchaseTransaction(api, 125.50M, out var purchase);
            Assert.True(done.WaitOne(5000));
            Assert.Equal(125.50M, approved.AuthorizedAmount);
            // The ServiceId returned by the start call matches the result, tying the answer to its
            // request.
            Assert.Equal(purchase.ServiceId, approved.ServiceId);

            server.StartPurchaseTransaction(api, 40M, out _);
            // Aborting straight after the start should end the transaction with a failure instead
            // of an approval.
            server.Abort(api);
            Assert.True(done.WaitOne(5000));
            Assert.Equal(FailureErrorType.ABORTED, failed.Error);
        }

        [Fact]
        public void BaxiPurchaseIsApprovedWithItsReceiptOrRejectedWhenAborted()
        {
            // Static connection type, set before the server is made.
            PosHandler.PointConnectionType = "TCP";
            using (var baxi = new BaxiConnectionServer())
            {
                var results = new List<LocalModeEventArgs>();
                string receipt = null;
                var done = new AutoResetEvent(false);
                // The control object is set up before the handlers are attached and the terminal
                // is prepared.
                baxi.InitializeControlObject();
                baxi.OnPrinterText += (sender, args) => receipt = args.PrintText;
                baxi.OnLocalModeEvent += (sender, args) => { results.Add(args); done.Set(); };
                Assert.True(baxi.BaxiPrepareForTransaction());

                Assert.True(baxi.BaxiPayment(99.90M));
                Assert.True(done.WaitOne(5000));
                // Result 0 is the approved purchase.
                Assert.Equal(0, results[0].Result);
                // The receipt writes the amount with a decimal comma.
                Assert.Contains("kr 99,90", receipt);

                // The refund is aborted at once and should give the second LocalModeEvent, Result
                // 2 with reason "2:0".
                Assert.True(baxi.BaxiReturn(20M));
                Assert.True(baxi.BaxiAbortTransaction());
                Assert.True(done.WaitOne(5000));
                Assert.Equal(2, results[1].Result);
                Assert.Equal("2:0", results[1].RejectionReason);
            }
        }

        #endregion Terminals

        /// <summary>
        /// A server on 127.0.0.1 answering each request with the status and text the test makes from its method, path and body.
        /// </summary>
        private static TestServer Server(Func<string, string, string, (int, string)> answer)
        {
            // Hands the callback only the method, the unescaped path and the body text.
            return new TestServer((request, body) => answer(request.HttpMethod, request.Url.AbsolutePath, body));
        }
    }
}
