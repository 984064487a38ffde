/*
 * Checks the HTTP clients TelreVoClass and BoardManagementSyncClass against TestServer back
 * offices that build each answer from the request, so an assert on an echoed value proves what the
 * client sent. BackOffice adds a token check that answers 401 to non-login requests with another
 * token, which drives the unauthorized and log-in-again paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TelreVo;
using TelreVo.DTO;
using Xunit;

namespace SelviNix.Tests
{
    /// <summary>
    /// The back-office calls of TelreVoClass and BoardManagementSyncClass against a back office on 127.0.0.1 that answers from what it receives.
    /// </summary>
    public class TelreVoTests
    {
        /// <summary>
        /// The header name and scheme passed to every client call. The header sent is the scheme, a
        /// space and the token, e.g. "Bearer tok".
        /// </summary>
        private const string Header = "Authorization";
        private const string Prefix = "Bearer";

        [Fact]
        public void VoucherSearchSendsCodeAndCustomerAndReadsTheVoucherOfThatCustomer()
        {
            var customerUuid = Guid.NewGuid();
            // The customer uuid and voucher code are echoed from the query string, showing that
            // both were sent as query parameters.
            using (var backOffice = TestServer.Json((request, body) => new
            {
                code = 200, status = true, voucherValue = 150.5m,
                customer_info = new { customerUuid = request.QueryString["customerUuid"], name = "Kari", customer_vouchers = new[] { new { voucherCode = request.QueryString["voucherCode"] } } }
            }))
            {
                var result = new TelreVoClass().ReceiveCustomerVoucherInfo("V-42", customerUuid, "tok", backOffice.Url, Header, Prefix, false);

                Assert.True(result.status);
                Assert.Equal(150.5m, result.voucherValue);
                Assert.Equal(customerUuid, result.customer_info.customerUuid);
                Assert.Equal("V-42", result.customer_info.customer_vouchers.Single().voucherCode);
                Assert.Equal("Bearer tok", backOffice.Received.Single().Headers[Header]);
            }
        }

        [Fact]
        public void OrderAndReturnsAreReadByReceiptNumberAndOrderIdAndAWrongTokenIsUnauthorized()
        {
            using (var backOffice = BackOffice((request, body) =>
            {
                // The path begins with a slash, so element 0 of the split is empty. A path ending
                // in returns gives its fifth element as the order id, and any other path gives its
                // last element as the receipt number.
                string[] path = request.Url.AbsolutePath.Split('/');
                if (path.Last() == "returns")
                {
                    return new { code = 200, status = true, orders = new[] { new { orderId = int.Parse(path[4]), totalPay = -20m } } };
                }
                return new { code = 200, status = true, order_info = new { receiptNumber = path.Last(), payment_details = new[] { new { paymentMethodId = 1, amount = 99m } } } };
            }, "good"))
            {
                var telreVo = new TelreVoClass();

                var order = telreVo.ReceiveOrderInfo("R-1001", "good", backOffice.Url, Header, Prefix);
                Assert.Equal("R-1001", order.order_info.receiptNumber);
                Assert.Equal(99m, order.order_info.payment_details.Single().amount);

                var returns = telreVo.ReceiveReturnOrdersInfo(7, "good", backOffice.Url, Header, Prefix);
                Assert.Equal(7, returns.orders.Single().orderId);

                // A token other than "good" gets 401, which the client reports as isUnauthorized
                // with status false.
                var unauthorized = telreVo.ReceiveOrderInfo("R-1001", "old", backOffice.Url, Header, Prefix);
                Assert.True(unauthorized.isUnauthorized);
                Assert.False(unauthorized.status);
            }
        }

        [Fact]
        public void OrderHandlingListAndOrderAreReadFromTheBackOffice()
        {
            // A request with page_size gets that many list entries named H1, H2 and so on. Any
            // other request gets the handling info of the receipt number in its last URL segment.
            using (var backOffice = TestServer.Json((request, body) => request.QueryString["page_size"] != null
                ? (object)new { code = 200, status = true, order_handling_list = Enumerable.Range(1, int.Parse(request.QueryString["page_size"])).Select(i => new { receiptNumber = "H" + i }) }
                : new { code = 200, status = true, order_handling_info = new { receiptNumber = request.Url.Segments.Last(), order_details = new[] { new { productId = 3, quantity = 2m } } } }))
            {
                var telreVo = new TelreVoClass();

                Assert.Equal(new[] { "H1", "H2", "H3" }, telreVo.ReceiveAllOrderHandlingList(3, "t", backOffice.Url, Header, Prefix, false).order_handling_list.Select(o => o.receiptNumber));
                var handling = telreVo.ReceiveOrderHandlingInfo("OH-5", "t", backOffice.Url, Header, Prefix);
                Assert.Equal("OH-5", handling.order_handling_info.receiptNumber);
                Assert.Equal(2m, handling.order_handling_info.order_details.Single().quantity);
            }
        }

        [Fact]
        public void SmartWavesCustomerIsPostedWithItsPhoneNumber()
        {
            // Status is true only when the posted body's phoneNumber equals the number passed in.
            using (var backOffice = TestServer.Json((request, body) => new { code = 200, status = JObject.Parse(body)["phoneNumber"].ToString() == "4790000000" }))
            {
                Assert.True(new TelreVoClass().QuickSendCustomerToSmartWaves("4790000000", "t", backOffice.Url, Header, Prefix).Status);
            }
        }

        [Fact]
        public void BoardLockLogsInAndLogsInAgainWhenTheTokenIsRefused()
        {
            int logins = 0;
            // Each login hands out the next token, and only token2 passes the check. The first
            // lock request is refused, so the client logs in again and repeats it, and logins ends
            // at 2.
            using (var backOffice = BackOffice((request, body) => request.Url.AbsolutePath.EndsWith("/login")
                ? (object)new { code = 200, status = true, token = "token" + ++logins }
                : new { code = 200, status = true, data = new { locked = true, posNumber = request.QueryString["posNumber"], isImmutableLock = request.QueryString["isImmutableLock"] == "true" } },
                "token2"))
            {
                var sync = new BoardManagementSyncClass("user", "secret", backOffice.Url, Header, Prefix);

                var response = sync.MakePostLockBoardRequest(12, "POS-7", true);

                // PosNumber and isImmutableLock are echoed from the lock request's query string.
                Assert.Equal(200, response.code);
                Assert.True(response.LockData.IsLocked && response.LockData.IsImmutableLock);
                Assert.Equal("POS-7", response.LockData.LockedByPosNumber);
                Assert.Equal(2, logins);
                // Bodies[0] is the first login, which carries the password given to the
                // constructor.
                Assert.Equal("secret", JObject.Parse(backOffice.Bodies[0])["password"].ToString());
                Assert.Equal("/api/v1/tables/12/lock", backOffice.Received.Last().Url.AbsolutePath);
            }
        }

        [Fact]
        public void ParkedProductsAreSentToTheBoardAndTheBoardAnswersWithThem()
        {
            using (var backOffice = TestServer.Json((request, body) => request.Url.AbsolutePath.EndsWith("/login")
                ? (object)new { code = 200, status = true, token = "t" }
                : new { code = 200, status = true, data = new { tableId = int.Parse(request.Url.Segments[4].TrimEnd('/')), parkedOrders = JObject.Parse(body)["parkedOrderData"] } }))
            {
                var sync = new BoardManagementSyncClass("user", "secret", backOffice.Url, Header, Prefix);
                var parked = new List<ParkedOrderDTO> { new ParkedOrderDTO { productId = 31, quantity = 2m, parkedOrderUuid = Guid.NewGuid() } };

                var added = sync.MakePostAddProductsRequest(5, "POS-1", parked);
                var edited = sync.MakePostEditProductsRequest(6, "POS-1", parked);

                Assert.Equal(5, added.Body.TableId);
                Assert.Equal(parked[0].parkedOrderUuid, added.Body.ProductsOnBoard.Single().parkedOrderUuid);
                Assert.Equal(6, edited.Body.TableId);
                Assert.Equal("/api/v1/tables/6/products/edit", backOffice.Received.Last().Url.AbsolutePath);
            }
        }

        [Fact]
        public void NoBackOfficeGivesAFailedAnswerThatIsNotUnauthorized()
        {
            // No server is started on this port, so every call fails to connect.
            string url = "http://127.0.0.1:" + TestServer.FreePort() + "/";

            var order = new TelreVoClass().ReceiveOrderInfo("R-1", "t", url, Header, Prefix);
            var unlock = new BoardManagementSyncClass("user", "secret", url, Header, Prefix).MakePostUnlockBoardRequest(1, "POS-1");

            // A failed connection is reported as status false without isUnauthorized, and the
            // unlock answer carries no LockData.
            Assert.False(order.status || order.isUnauthorized);
            Assert.False(unlock.status || unlock.isUnauthorized);
            Assert.Null(unlock.LockData);
        }

        /// <summary>
        /// A back office on 127.0.0.1: answers each request with the JSON the test makes from it, or 401 when another token than the one required is sent.
        /// </summary>
        private static TestServer BackOffice(Func<HttpListenerRequest, string, object> answer, string requiredToken)
        {
            // Login paths skip the check. Any other request must carry exactly the scheme, a space
            // and the required token, or it gets 401 with an empty body; otherwise the test's
            // answer is serialized with status 200.
            return new TestServer((request, body) => !request.Url.AbsolutePath.EndsWith("/login") && request.Headers[Header] != Prefix + " " + requiredToken
                ? (401, "") : (200, JsonConvert.SerializeObject(answer(request, body))));
        }
    }
}
