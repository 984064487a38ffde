/*
 * Posts an order to the order-handling endpoint and turns the reply into an OrderHandlerInfoClass.
 * A null order is skipped. Otherwise the order is serialized, the request is built, TLS is set and
 * the body is written before the response is read. A 401 becomes an object with isUnauthorized
 * set, and any other reply has its JSON body deserialized. When there is no response or no
 * readable body, the result is a failure object carrying a message. The final outcome is mapped to
 * a MethodResponse, and failures are logged.
 */
using System.IO;
using System.Net;
using System.Threading.Tasks;
using RentaRa.Common;
using TelreVo.DTO;

namespace RentaRa.Services
{
    public class OrderAndHandlingService : ApiServiceBase
    {
        public OrderAndHandlingService(string accessToken, string mainUrl, string headerName, string headerValuePrefix) :
            base(accessToken, mainUrl, headerName, headerValuePrefix)
        {
        }

        public override string ApiMethod => "api/v1/orderhandling";
        public override string ContentType => "application/json";
        public override string RequestMethod => PostMethod;

        public async Task SendOrderHandlingAsync(OrderDTO orderDto)
        {
            await SendOrderHandlingInfoAsync(orderDto).ConfigureAwait(false);
        }

        private async Task SendOrderHandlingInfoAsync(OrderDTO orderDto)
        {
            if (orderDto == null)
                return;

            OrderHandlerInfoClass orderHandlingResponse = null;

            orderHandlingResponse = await StartSendOrderHandlingInfo(orderDto).ConfigureAwait(false);

            GetMethodResponseFromSending(orderHandlingResponse);
        }

        public async Task<OrderHandlerInfoClass> StartSendOrderHandlingInfo(OrderDTO orderDto)
        {
            var bytesToSend = SerializeToBytes(orderDto);
            var request = CreateRequest(bytesToSend);

            // This must run before SendJsonToBoAsync, because getting the request stream opens the
            // connection, and the TLS settings have to be in place first.
            AllowSsl();
            await SendJsonToBoAsync(request, bytesToSend).ConfigureAwait(false);

            var response = await GetResponseFromRequest(request).ConfigureAwait(false);

            // The response is null when sending failed without any HTTP reply, and that case is
            // handled in the next method.
            return await TryGetOrderHandlingInfoFromResponse(response);
        }

        private async Task<OrderHandlerInfoClass> TryGetOrderHandlingInfoFromResponse(WebResponse response)
        {
            OrderHandlerInfoClass orderHandlingInfoResponse = null;

            if (response != null)
            {
                try
                {
                    // The response may already be an error response passed on by
                    // GetResponseFromRequest, so the status is checked here. A WebException can
                    // still arise while reading the body.
                    orderHandlingInfoResponse = ((HttpWebResponse)response).StatusCode == HttpStatusCode.Unauthorized
                        ? new OrderHandlerInfoClass { isUnauthorized = true }
                        : await GetOrderHandlingInfoFromResponse(response);
                }
                catch (WebException ex)
                {
                    // The fallback object applies when the exception carried no response or no
                    // readable stream.
                    orderHandlingInfoResponse = await ErrorGetOrderHandlingHandler(ex) ?? new OrderHandlerInfoClass
                    {
                        message = ex.Message,
                        status = false
                    };
                    // Logging here is limited to real failures. A deserialized body with status
                    // true, or a 401, is not logged.
                    if (!orderHandlingInfoResponse.status && !orderHandlingInfoResponse.isUnauthorized)
                    {
                        AppLog.Error("TelreVoClass", nameof(StartSendOrderHandlingInfo), ex.ToString(), "");
                    }
                }
            }

            // This covers a null response, a null body stream, or a body that deserializes to
            // null, such as an empty string.
            return orderHandlingInfoResponse ?? new OrderHandlerInfoClass
            {
                message = "Null response",
                status = false
            };
        }

        private async Task<OrderHandlerInfoClass> ErrorGetOrderHandlingHandler(WebException exception)
        {
            OrderHandlerInfoClass orderHandlerInfoClass = null;
            // The exception's response is disposed once its body has been read.
            using (WebResponse response = exception.Response)
            {
                var httpResponse = (HttpWebResponse)response;
                // Casting null gives null, so this check covers an exception that has no response.
                if (httpResponse != null)
                {
                    if (httpResponse.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        orderHandlerInfoClass = new OrderHandlerInfoClass
                        {
                            isUnauthorized = true,
                        };
                    }
                    else
                    {
                        orderHandlerInfoClass = await GetOrderHandlingInfoFromResponse(httpResponse);
                    }
                }
            }

            return orderHandlerInfoClass;
        }

        private async Task<OrderHandlerInfoClass> GetOrderHandlingInfoFromResponse(WebResponse response)
        {
            var responseStream = response.GetResponseStream();

            if (responseStream == null)
                return null;

            // Disposing the reader also closes the response stream.
            using (var responseStreamReader = new StreamReader(responseStream))
            {
                string inputJson = await responseStreamReader.ReadToEndAsync();
                return DeserializeDto<OrderHandlerInfoClass>(inputJson);
            }
        }


        private MethodResponse GetMethodResponseFromSending(OrderHandlerInfoClass orderHandlingResponse)
        {
            var result = new MethodResponse();
            // For a 401, only isUnauthorized is set, so status stays false. That case also falls
            // into the error branch below and is logged with whatever code and message were there.
            if (orderHandlingResponse.isUnauthorized)
            {
                result.IsUnauthorized = true;
            }

            // On success only the voucher value is carried over. On failure the code and message
            // are copied instead.
            if (orderHandlingResponse.status == true)
            {
                result.Status = true;
                result.voucherValue = orderHandlingResponse.voucherValue;
            }
            else
            {
                AppLog.Error("TelreVoClass", nameof(GetMethodResponseFromSending),
                    $"Error when get order handling info: \terror code - {orderHandlingResponse.code} || error - {orderHandlingResponse.message}", "");

                result.Status = false;
                result.Code = orderHandlingResponse.code;
                result.Message = orderHandlingResponse.message;
            }

            return result;
        }
    }
}
