/*
 * Wraps the back-office endpoints used by the sales screen, each as one method that builds a
 * relative path, appends it to apiUrl and sends it through ApiRequest. The read calls share Get,
 * which issues a GET and returns the typed response. apiUrl is concatenated as is, so it must end
 * with "/" for "api/v1/..." to join correctly. The class keeps no state: token, header name and
 * prefix come with every call, and SendOrder is the one method that also reads and updates local
 * orders through OrderDAO.
 */
using TelreVo.Common;
using TelreVo.DAO;
using TelreVo.DTO;
using TelreVo.Extensions;
using System;

namespace TelreVo
{
    /// <summary>
    /// Back-office calls of the sales screen: vouchers, orders, returns, order handling, SmartWaves customers and the Vipps settings.
    /// Each call goes to the API address it is given, with the access token in the given header.
    /// </summary>
    public class TelreVoClass
    {
        #region Customer voucher

        public CustomerVoucherInfoClass ReceiveCustomerVoucherInfo(string voucherCode, Guid customerUuid, string accessToken, string apiUrl, string headerName, string headerValuePrefix, bool isPrefillVoucher = true)
        {
            // The code is escaped and a null code sent as empty; the bool is lowercased, so true
            // goes out as "true", and the Guid in its default hyphenated form.
            string apiMethod = "api/v1/customervoucher?voucherCode=" + Uri.EscapeDataString(voucherCode ?? string.Empty)
                + "&customerUuid=" + customerUuid + "&isPrefillVoucher=" + isPrefillVoucher.ToString().ToLowerInvariant();
            return Get<CustomerVoucherInfoClass>(apiMethod, accessToken, apiUrl, headerName, headerValuePrefix);
        }

        #endregion

        #region Orders and returns

        public OrderInfoClass ReceiveOrderInfo(string receiptNumber, string accessToken, string apiUrl, string headerName, string headerValuePrefix)
        {
            // receiptNumber must not be null, since EscapeDataString throws on null before
            // ApiRequest's catch is reached; a "/" inside it is sent as %2F, keeping it one path
            // segment.
            return Get<OrderInfoClass>("api/v1/orders/" + Uri.EscapeDataString(receiptNumber), accessToken, apiUrl, headerName, headerValuePrefix);
        }

        /// <summary>
        /// Sends the orders of the POS that are not yet in the back office and marks each as synchronised or failed.
        /// </summary>
        public bool SendOrder(int posId, int totalOrderToSync, int maxAttemptForOrderSync, int syncAttemptDurationInHours, string accessToken, string apiUrl, string headerName, string headerValuePrefix)
        {
            bool isAllSent = true;
            var orderDAO = new OrderDAO();
            // Which orders come back, and how many, is decided by OrderDAO from the count, attempt
            // and time limits; each order is posted as its own request.
            foreach (OrderDTO order in orderDAO.GetOrdersByPosId(posId, totalOrderToSync, maxAttemptForOrderSync, syncAttemptDurationInHours))
            {
                var request = ApiRequest.Create(apiUrl + "api/v1/orders", ApiRequest.PostMethod, headerName, headerValuePrefix, accessToken);
                var response = ApiRequest.Send<ApiResponse>(request, order);
                if (!response.status)
                {
                    AppLog.Error("TelreVoClass", "SendOrder", "order " + order.orderId + ": error code - " + response.code + " || error - " + response.message, "");
                }
                // The sync status is written after failures as well as successes, with the attempt
                // limit passed along.
                orderDAO.UpdateOrderSyncStatus(response.status, order.orderId, maxAttemptForOrderSync);
                // One failure makes the result false while the loop still sends the remaining
                // orders; with no orders the result is true.
                isAllSent &= response.status;
            }
            return isAllSent;
        }

        public ReturnOrdersResponse ReceiveReturnOrdersInfo(int orderId, string accessToken, string apiUrl, string headerName, string headerValuePrefix)
        {
            return Get<ReturnOrdersResponse>("api/v1/orders/" + orderId + "/returns", accessToken, apiUrl, headerName, headerValuePrefix);
        }

        #endregion

        #region Order handling

        public OrderHandlerInfoClass ReceiveOrderHandlingInfo(string orderHandlingNumber, string accessToken, string apiUrl, string headerName, string headerValuePrefix)
        {
            // Same escaping as for receipt numbers: null throws here, a "/" becomes %2F.
            return Get<OrderHandlerInfoClass>("api/v1/orderhandling/" + Uri.EscapeDataString(orderHandlingNumber), accessToken, apiUrl, headerName, headerValuePrefix);
        }

        public OrderHandlerListClass ReceiveAllOrderHandlingList(int pageSize, string accessToken, string apiUrl, string headerName, string headerValuePrefix, bool isHandled)
        {
            // e.g. pageSize 20 and isHandled true give
            // "api/v1/orderhandling?page_size=20&is_handled=true".
            return Get<OrderHandlerListClass>("api/v1/orderhandling?page_size=" + pageSize + "&is_handled=" + isHandled.ToString().ToLowerInvariant(),
                accessToken, apiUrl, headerName, headerValuePrefix);
        }

        #endregion

        #region SmartWaves

        public MethodResponse QuickSendCustomerToSmartWaves(string phoneNumber, string accessToken, string apiUrl, string headerName, string headerValuePrefix)
        {
            var request = ApiRequest.Create(apiUrl + "api/v1/smartwaves/customer", ApiRequest.PostMethod, headerName, headerValuePrefix, accessToken);
            var response = ApiRequest.Send<ApiResponse>(request, new { phoneNumber });
            // A 401 is not logged as an error; the caller learns of it through IsUnauthorized in
            // the returned MethodResponse.
            if (!response.status && !response.isUnauthorized)
            {
                AppLog.Error("TelreVoClass", "QuickSendCustomerToSmartWaves", "error code - " + response.code + " || error - " + response.message, "");
            }
            return new MethodResponse { Status = response.status, Code = response.code, Message = response.message, IsUnauthorized = response.isUnauthorized };
        }

        #endregion

        #region Vipps

        public ApiBOVippsSettingsResponse ReceiveVippsSettings(string accessToken, string apiUrl, string headerName, string headerValuePrefix)
        {
            return Get<ApiBOVippsSettingsResponse>("api/v1/vipps/settings", accessToken, apiUrl, headerName, headerValuePrefix);
        }

        #endregion

        /// <summary>
        /// Shared by every read call; no body is passed, so Send sets no ContentLength.
        /// </summary>
        private static TResponse Get<TResponse>(string apiMethod, string accessToken, string apiUrl, string headerName, string headerValuePrefix) where TResponse : ApiResponse, new()
        {
            var request = ApiRequest.Create(apiUrl + apiMethod, ApiRequest.GetMethod, headerName, headerValuePrefix, accessToken);
            return ApiRequest.Send<TResponse>(request);
        }
    }
}
