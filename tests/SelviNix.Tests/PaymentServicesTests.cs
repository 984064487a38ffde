using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using RentaRa.Common;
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
            ApplicationVariables.MerchantSerialNumberForVipps = "212345";
            using (var server = new Server((method, path, body) =>
            {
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
                Assert.Equal(12550, (int)request["transaction"]["amount"]);
                Assert.Equal("4791234567", (string)request["customerInfo"]["mobileNumber"]);
                Assert.Equal("212345", server.Headers[0]["Merchant-Serial-Number"]);

                var details = Assert.IsType<VippsTransactionDetailsResponse>(Vipps.GetOrderDetails(started));
                Assert.Equal(started.OrderId, details.OrderId);
                Assert.Equal(12550, details.TransactionSummary.CapturedAmount);

                var refund = Assert.IsType<VippsRefundTransactionResponse>(Vipps.RefundTransaction(started.OrderId, 4000));
                Assert.Equal(4000, refund.TransactionInfo.Amount);
                Assert.Equal("/vipps/ecomm/v2/payments/" + started.OrderId + "/refund", server.Paths[2]);
            }
        }

        [Fact]
        public void VippsErrorAnswersGiveTheVippsErrorsOrTheServicesMessage()
        {
            using (var server = new Server((method, path, body) => path.EndsWith("/cancel")
                ? (402, "[{\"errorGroup\":\"Payment\",\"errorCode\":\"42\",\"errorMessage\":\"Refused by issuer\"}]")
                : (500, "{\"responseInfo\":{\"responseCode\":500,\"responseMessage\":\"Vipps token missing\"}}")))
            {
                Vipps.ApiUrl = server.Url;
                var payment = new VippsPaymentInitiateResponse { OrderId = "SN1" };

                var cancel = Assert.IsType<VippsErrorResponse>(Vipps.AbortTransaction(payment));
                Assert.Equal("Refused by issuer", cancel.VippsErrors.Single().ErrorMessage);

                var details = Assert.IsType<VippsErrorResponse>(Vipps.GetOrderDetails(payment));
                Assert.Null(details.VippsErrors);
                Assert.Equal("Vipps token missing", details.AzureError.ResponseInfo.ResponseMessage);
            }
        }

        #endregion Vipps

        /// <summary>
        /// A server on 127.0.0.1 that answers each request with the status and text the test makes from it.
        /// </summary>
        private sealed class Server : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();
            public readonly string Url;
            public readonly List<string> Paths = new List<string>();
            public readonly List<string> Bodies = new List<string>();
            public readonly List<System.Collections.Specialized.NameValueCollection> Headers = new List<System.Collections.Specialized.NameValueCollection>();

            public Server(Func<string, string, string, (int, string)> answer)
            {
                var tcp = new TcpListener(IPAddress.Loopback, 0);
                tcp.Start();
                Url = "http://127.0.0.1:" + ((IPEndPoint)tcp.LocalEndpoint).Port + "/";
                tcp.Stop();
                _listener.Prefixes.Add(Url);
                _listener.Start();
                Task.Run(() =>
                {
                    while (_listener.IsListening)
                    {
                        HttpListenerContext context;
                        try { context = _listener.GetContext(); } catch (Exception) { return; }
                        string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                        string path = context.Request.Url.AbsolutePath;
                        lock (Paths) { Paths.Add(path); Bodies.Add(body); Headers.Add(context.Request.Headers); }
                        var (status, text) = answer(context.Request.HttpMethod, path, body);
                        context.Response.StatusCode = status;
                        byte[] bytes = Encoding.UTF8.GetBytes(text);
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        context.Response.Close();
                    }
                });
            }

            public void Dispose()
            {
                _listener.Close();
            }
        }
    }
}
