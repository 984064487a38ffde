/*
 * JSON shapes of Vipps answers, read by Newtonsoft.Json; each class that implements IVippsResponse
 * is one possible result of the Vipps client's calls.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RentaRa.VippsIntegration.Models
{
    public class VippsPaymentInitiateResponse : IVippsResponse
    {
        [JsonProperty("orderId")] public string OrderId { get; set; }
    }

    public class VippsRefundTransactionResponse : IVippsResponse
    {
        [JsonProperty("orderId")] public string OrderId { get; set; }
        /// <summary>
        /// Read from the "transaction" key of the refund answer.
        /// </summary>
        [JsonProperty("transaction")] public VippsTransactionInfo TransactionInfo { get; set; }
    }

    /// <summary>
    /// An error answer: the errors of Vipps (a list), or the error of the service between (responseInfo).
    /// </summary>
    public class VippsErrorResponse : IVippsResponse
    {
        /// <summary>
        /// These two have no JSON names: ReadError fills one of them, either from a top-level array
        /// or from an object with "responseInfo".
        /// </summary>
        public List<VippsError> VippsErrors { get; set; }
        public AzureError AzureError { get; set; }
    }

    public class VippsError
    {
        [JsonProperty("errorCode")] public string ErrorCode { get; set; }
        [JsonProperty("errorMessage")] public string ErrorMessage { get; set; }
    }

    public class AzureError
    {
        [JsonProperty("responseInfo")] public ResponseInfo ResponseInfo { get; set; }
    }

    public class ResponseInfo
    {
        /// <summary>
        /// Numeric code; left 0 when ReadError builds the error from a message alone.
        /// </summary>
        [JsonProperty("responseCode")] public int ResponseCode { get; set; }
        [JsonProperty("responseMessage")] public string ResponseMessage { get; set; }
    }
}
