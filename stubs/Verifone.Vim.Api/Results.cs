// Stand-in for Verifone's VIM .NET API (Verifone.Vim.Api): the answers the terminal gives to the ECR's requests.
using System.Collections.Generic;
using Verifone.Vim.Api.Common.Receipt;

namespace Verifone.Vim.Api.Results
{
    public enum FailureErrorType
    {
        ABORTED,
        BUSY,
        MESSAGE_FORMAT,
        NOT_FOUND,
        PRERECONCILIATION,
        HOST_AUTHORISATION_FAILED
    }

    public class CardData
    {
        public string PaymentBrand { get; internal set; }
        public string MaskedPan { get; internal set; }
    }

    public class PaymentInstrumentData
    {
        public CardData CardData { get; internal set; }
    }

    public class TransactionResult
    {
        public string TerminalId { get; internal set; }
        public string ServiceId { get; internal set; }
        public decimal AuthorizedAmount { get; internal set; }
        public decimal CashbackAmount { get; internal set; }
        public decimal TipAmount { get; internal set; }
        public PaymentInstrumentData PaymentInstrumentData { get; internal set; }
        public List<Receipt> Receipts { get; internal set; }
    }

    public class TransactionFailureResult
    {
        public string TerminalId { get; internal set; }
        public string EcrId { get; internal set; }
        public FailureErrorType Error { get; internal set; }
        public string AdditionalReason { get; internal set; }
        public bool Online { get; internal set; }
        public List<Common.Token.Token> Tokens { get; internal set; } = new List<Common.Token.Token>();
    }

    public class TransactionStatusResult
    {
        public string TerminalId { get; internal set; }
        public string EcrId { get; internal set; }
        public bool IsTransactionSuccess { get; internal set; }
        public TransactionResult TransactionResult { get; internal set; }
        public TransactionFailureResult TransactionFailureResult { get; internal set; }
    }

    public class TransactionStatusFailureResult
    {
        public FailureErrorType Error { get; internal set; }
        public string AdditionalReason { get; internal set; }
    }

    public class LoginResult
    {
        public string TerminalSerialNumber { get; internal set; }
        public int TerminalPrinterLineLength { get; internal set; }
    }

    public class LoginFailureResult
    {
        public string TerminalId { get; internal set; }
        public string AdditionalReason { get; internal set; }
    }

    public class LogoutResult
    {
        public string TerminalId { get; internal set; }
    }

    public class LogoutFailureResult
    {
        public string TerminalId { get; internal set; }
        public string EcrId { get; internal set; }
        public string AdditionalReason { get; internal set; }
    }

    public class ReconciliationResult
    {
    }

    public class ReconciliationFailureResult
    {
    }

    public class AdminResult
    {
    }

    public class AdminFailureResult
    {
    }

    public class PrintResult
    {
    }

    public class PrintFailureResult
    {
        public FailureErrorType Error { get; internal set; }
        public string AdditionalReason { get; internal set; }
    }
}
