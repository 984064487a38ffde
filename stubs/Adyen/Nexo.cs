// Stand-in for Adyen's .NET library: the nexo messages of the terminal API that the program sends and reads.
using System;

namespace Adyen.Model.Terminal
{
    public class SaleToAcquirerData
    {
        public string TenderOption { get; set; }
    }
}

namespace Adyen.Model.Nexo
{
    using Adyen.Model.Terminal;

    public enum MessageType
    {
        Request
    }

    public enum MessageClassType
    {
        Service
    }

    /// <summary>
    /// Only a few of the values of Adyen's nexo enums are declared in this stub, where the
    /// library's enums (this one, ErrorConditionType, ResultType and the others) have more.
    /// </summary>
    public enum MessageCategoryType
    {
        Abort,
        CardAcquisition,
        Payment
    }

    public enum PaymentType
    {
        Normal,
        Refund
    }

    public enum TokenRequestedType
    {
        Customer
    }

    public enum ResultType
    {
        Success,
        Failure
    }

    public enum ErrorConditionType
    {
        Aborted,
        Busy,
        MessageFormat
    }

    public class MessageHeader
    {
        public MessageType MessageType { get; set; }
        public MessageClassType MessageClass { get; set; }
        public MessageCategoryType MessageCategory { get; set; }
        public string POIID { get; set; }
        public string SaleID { get; set; }
        public string ServiceID { get; set; }
    }

    public class SaleToPOIRequest
    {
        public MessageHeader MessageHeader { get; set; }
        public object MessagePayload { get; set; }
    }

    /// <summary>
    /// Response types in this stub have internal setters, so only the stub fills them; in Adyen's
    /// library their properties have public setters.
    /// </summary>
    public class SaleToPOIResponse
    {
        public object MessagePayload { get; internal set; }
    }

    public class TransactionIdentification
    {
        public string TransactionID { get; set; }
        public DateTime TimeStamp { get; set; }
    }

    public class SaleData
    {
        public TransactionIdentification SaleTransactionID { get; set; }
        public SaleToAcquirerData SaleToAcquirerData { get; set; }
        public TokenRequestedType? TokenRequestedType { get; set; }
    }

    public class PaymentData
    {
        public PaymentType PaymentType { get; set; }
    }

    public class AmountsReq
    {
        public string Currency { get; set; }
        public decimal? RequestedAmount { get; set; }
    }

    public class PaymentTransaction
    {
        public AmountsReq AmountsReq { get; set; }
    }

    public class PaymentRequest
    {
        public SaleData SaleData { get; set; }
        public PaymentData PaymentData { get; set; }
        public PaymentTransaction PaymentTransaction { get; set; }
    }

    public class CardAcquisitionTransaction
    {
        public decimal? TotalAmount { get; set; }
    }

    public class CardAcquisitionRequest
    {
        public SaleData SaleData { get; set; }
        public CardAcquisitionTransaction CardAcquisitionTransaction { get; set; }
    }

    public class MessageReference
    {
        public MessageCategoryType MessageCategory { get; set; }
        public string SaleID { get; set; }
        public string ServiceID { get; set; }
    }

    public class AbortRequest
    {
        public string AbortReason { get; set; }
        public MessageReference MessageReference { get; set; }
    }

    public class Response
    {
        public ResultType Result { get; internal set; }
        public ErrorConditionType? ErrorCondition { get; internal set; }
    }

    public class AmountsResp
    {
        public decimal? AuthorizedAmount { get; internal set; }
        public decimal? CashBackAmount { get; internal set; }
        public decimal? TipAmount { get; internal set; }
    }

    public class CardData
    {
        public string PaymentBrand { get; internal set; }
        public string MaskedPAN { get; internal set; }
    }

    public class PaymentInstrumentData
    {
        public CardData CardData { get; internal set; }
    }

    public class PaymentAcquirerData
    {
        public TransactionIdentification AcquirerTransactionID { get; internal set; }
    }

    public class PaymentResult
    {
        public AmountsResp AmountsResp { get; internal set; }
        public PaymentInstrumentData PaymentInstrumentData { get; internal set; }
        public PaymentAcquirerData PaymentAcquirerData { get; internal set; }
    }

    public class OutputText
    {
        public string Text { get; internal set; }
    }

    public class OutputContent
    {
        public OutputText[] OutputText { get; internal set; }
    }

    public class PaymentReceipt
    {
        public OutputContent OutputContent { get; internal set; }
    }

    public class PaymentResponse
    {
        public Response Response { get; internal set; }
        public PaymentResult PaymentResult { get; internal set; }
        public PaymentReceipt[] PaymentReceipt { get; internal set; }
    }

    public class POIData
    {
        public TransactionIdentification POITransactionID { get; internal set; }
    }

    public class CardAcquisitionResponse
    {
        public POIData POIData { get; internal set; }
    }
}
