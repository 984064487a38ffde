using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RentaRa.VippsIntegration
{
    /// <summary>
    /// An answer of the Vipps client: the answer of the call, or a VippsErrorResponse.
    /// </summary>
    public interface IVippsResponse
    {
    }

    /// <summary>
    /// A payment the POS asks of Vipps: the customer's phone number and the amount in kroner; the order id is made here.
    /// </summary>
    public class VippsPOSData
    {
        public VippsPOSData(string mobileNumber, decimal amount)
        {
            MobileNumber = mobileNumber;
            Amount = amount;
            OrderId = "SN" + DateTime.Now.ToString("yyyyMMddHHmmssfff");
        }

        public string MobileNumber { get; }

        public decimal Amount { get; }

        public string OrderId { get; }

        public int AmountInOre => Convert.ToInt32(Amount * 100);
    }

    public class VippsTransactionDetailsResponse : IVippsResponse
    {
        [JsonProperty("orderId")] public string OrderId { get; set; }
        [JsonProperty("transactionSummary")] public VippsTransactionSummary TransactionSummary { get; set; }
        [JsonProperty("transactionLogHistory")] public List<VippsTransactionLog> TransactionLogHistory { get; set; }
    }

    public class VippsAbortTransactionResponse : IVippsResponse
    {
        [JsonProperty("orderId")] public string OrderId { get; set; }
        [JsonProperty("transactionInfo")] public VippsTransactionInfo TransactionInfo { get; set; }
    }

    public class VippsTransactionSummary
    {
        [JsonProperty("capturedAmount")] public int CapturedAmount { get; set; }
        [JsonProperty("remainingAmountToCapture")] public int RemainingAmountToCapture { get; set; }
    }

    public class VippsTransactionLog
    {
        [JsonProperty("operation")] public string Operation { get; set; }
        [JsonProperty("operationSuccess")] public bool OperationSuccess { get; set; }
    }

    public class VippsTransactionInfo
    {
        [JsonProperty("amount")] public int Amount { get; set; }
        [JsonProperty("status")] public string Status { get; set; }
    }
}
