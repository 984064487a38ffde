/*
 * Calls the Vipps eCom payment endpoints over HttpWebRequest. Each public method builds a path
 * and, when needed, a JSON body carrying the merchant serial number, then passes them to Send.
 * Send adds the headers and reads a success as the requested response type. It turns an HTTP error
 * answer or any exception into a VippsErrorResponse, so callers must check which type they got
 * back.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RentaRa.Common;
using RentaRa.VippsIntegration.Models;

namespace RentaRa.VippsIntegration
{
    /// <summary>
    /// Payments with Vipps (eCom API v2): starts a payment on the customer's phone, reads its state, cancels it, refunds it.
    /// The calls go to the address set in App.config (VippsApiUrl) for the merchant serial number read from the back office.
    /// </summary>
    public static class Vipps
    {
        /// <summary>
        /// Read once from appSettings; when the key is absent it is null, and every Send then fails
        /// in its outer catch with a logged error.
        /// </summary>
        public static string ApiUrl = ConfigurationManager.AppSettings["VippsApiUrl"];

        public static IVippsResponse StartPayment(VippsPOSData paymentDetails)
        {
            // AmountInOre sends the amount in øre: 199.50 kroner goes out as 19950.
            var body = new JObject
            {
                ["customerInfo"] = new JObject { ["mobileNumber"] = paymentDetails.MobileNumber },
                ["merchantInfo"] = new JObject { ["merchantSerialNumber"] = ApplicationVariables.MerchantSerialNumberForVipps },
                ["transaction"] = new JObject
                {
                    ["orderId"] = paymentDetails.OrderId,
                    ["amount"] = paymentDetails.AmountInOre,
                    ["transactionText"] = DepartmentHandler.CompanyName ?? "SelviNix",
                    ["timeStamp"] = DateTime.UtcNow
                }
            };
            // On success this is a VippsPaymentInitiateResponse, whose OrderId the calls below put
            // in their paths.
            return Send<VippsPaymentInitiateResponse>("POST", "ecomm/v2/payments", body);
        }

        public static IVippsResponse GetOrderDetails(VippsPaymentInitiateResponse payment)
        {
            return Send<VippsTransactionDetailsResponse>("GET", "ecomm/v2/payments/" + payment.OrderId + "/details", null);
        }

        public static IVippsResponse AbortTransaction(VippsPaymentInitiateResponse payment)
        {
            // Cancel sends no amount, since TransactionBody(null) leaves it out.
            return Send<VippsAbortTransactionResponse>("PUT", "ecomm/v2/payments/" + payment.OrderId + "/cancel", TransactionBody(null));
        }

        public static IVippsResponse RefundTransaction(string orderId, int amount)
        {
            // The amount goes into the body as given, with no conversion here.
            return Send<VippsRefundTransactionResponse>("POST", "ecomm/v2/payments/" + orderId + "/refund", TransactionBody(amount));
        }

        /// <summary>
        /// Builds the merchantInfo and transaction body shared by cancel and refund; a null amount
        /// omits the "amount" key.
        /// </summary>
        private static JObject TransactionBody(int? amount)
        {
            var transaction = new JObject { ["transactionText"] = DepartmentHandler.CompanyName ?? "SelviNix" };
            if (amount.HasValue)
            {
                transaction["amount"] = amount.Value;
            }
            return new JObject
            {
                ["merchantInfo"] = new JObject { ["merchantSerialNumber"] = ApplicationVariables.MerchantSerialNumberForVipps },
                ["transaction"] = transaction
            };
        }

        /// <summary>
        /// Sends one request; a success is read as T, an error answer as the Vipps errors (a list) or the service's own error (an object).
        /// </summary>
        private static IVippsResponse Send<T>(string method, string path, JObject body) where T : IVippsResponse
        {
            try
            {
                // Trailing slashes on ApiUrl are dropped so exactly one "/" joins it to the path.
                var request = (HttpWebRequest)WebRequest.Create(ApiUrl.TrimEnd('/') + "/" + path);
                request.Method = method;
                request.Accept = "application/json";
                // A missing serial number is sent as an empty header rather than skipped.
                request.Headers.Add("Merchant-Serial-Number", ApplicationVariables.MerchantSerialNumberForVipps ?? string.Empty);
                // The auth header is added only when both the token and the header name are set;
                // with an empty prefix, Trim removes the leading space so the value is the token
                // alone.
                if (!string.IsNullOrEmpty(ApplicationVariables.AccessToken) && !string.IsNullOrEmpty(ApplicationVariables.ApiHeaderName))
                {
                    request.Headers.Add(ApplicationVariables.ApiHeaderName, (ApplicationVariables.ApiHeaderValuePrefix + " " + ApplicationVariables.AccessToken).Trim());
                }
                if (body != null)
                {
                    var data = Encoding.UTF8.GetBytes(body.ToString(Formatting.None));
                    request.ContentType = "application/json";
                    // ContentLength is the UTF-8 byte count, not the character count, so non-ASCII
                    // text is measured correctly.
                    request.ContentLength = data.Length;
                    using (var requestStream = request.GetRequestStream())
                    {
                        requestStream.Write(data, 0, data.Length);
                    }
                }

                // HttpWebRequest throws WebException for HTTP error statuses; the filter below
                // catches only those that carry a response, so its body can be parsed as an error.
                try
                {
                    using (var response = (HttpWebResponse)request.GetResponse())
                    using (var reader = new StreamReader(response.GetResponseStream()))
                    {
                        // A success body that fails to deserialize as T throws, and the outer
                        // catch turns that into an error result.
                        return JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
                    }
                }
                catch (WebException ex) when (ex.Response != null)
                {
                    using (var reader = new StreamReader(ex.Response.GetResponseStream()))
                    {
                        return ReadError(reader.ReadToEnd(), ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached for failures with no response, such as a timeout or a refused
                // connection, and for any other exception above; the call is logged and returned
                // as an error rather than thrown.
                AppLog.Error("Vipps", method + " " + path, ex.ToString(), "");
                return ReadError(null, ex.Message);
            }
        }

        private static VippsErrorResponse ReadError(string text, string message)
        {
            var error = new VippsErrorResponse();
            JToken json = null;
            try
            {
                // Text that is not valid JSON leaves json null and falls to the last branch, with
                // the raw text as the message.
                json = string.IsNullOrWhiteSpace(text) ? null : JToken.Parse(text);
            }
            catch (JsonException)
            {
            }

            if (json is JArray)
            {
                // Example: [{"errorCode":"c","errorMessage":"m"}] yields a one-item VippsErrors
                // list with those values.
                error.VippsErrors = json.ToObject<System.Collections.Generic.List<VippsError>>();
            }
            else if (json is JObject && json["responseInfo"] != null)
            {
                error.AzureError = json.ToObject<AzureError>();
            }
            else
            {
                // The raw text, or the exception message when there is no text, becomes
                // ResponseMessage, and ResponseCode stays 0.
                error.AzureError = new AzureError { ResponseInfo = new ResponseInfo { ResponseMessage = string.IsNullOrWhiteSpace(text) ? message : text } };
            }
            return error;
        }
    }
}
