// Stand-in for Verifone's VIM .NET API (Verifone.Vim.Api): the requests the ECR sends, each made by its builder.
using System;
using System.Collections.Generic;
using Verifone.Vim.Api.Common;
using Verifone.Vim.Api.Common.Print;
using Verifone.Vim.Api.Common.Token;

namespace Verifone.Vim.Api.Parameters
{
    public enum EcrCapabilitiesType
    {
        ADVERTISEMENT,
        CARD,
        CARD_REQUEST,
        DCC,
        DISPLAY,
        EVENT_NOTIFICATION,
        GET_CARD_DATA,
        INPUT,
        LIMITED_ADMIN,
        MULTIPLE_TRANSACTIONS,
        OFFLINE_STATUS,
        PARTIAL_APPROVAL,
        PRINT,
        PRINTING,
        PURCHASE,
        RECNCILIATION,
        REFUND,
        SERVICE_IDENTIFICATION,
        TICKET,
        TOKEN,
        TRANSACTION_STATUS
    }

    public enum ReconciliationType
    {
        CLOSE,
        GLOBAL,
        STATIC
    }

    // Admin services; the API versions name the same service differently (_04 is the Z report,
    // ACQUIRER and CARD_RECONCILIATION are the acquirer reconciliation).
    public enum ServiceIdentificationType
    {
        PRINT_Z_REPORT,
        _04 = PRINT_Z_REPORT,
        PRINT_TOTALS,
        PRINT_LAST_RECEIPT,
        ACQUIRER_RECONCILIATION,
        ACQUIRER = ACQUIRER_RECONCILIATION,
        CARD_RECONCILIATION = ACQUIRER_RECONCILIATION
    }

    public enum TransactionStatusType
    {
        TRANSACTION
    }

    internal enum TransactionKind
    {
        PURCHASE,
        REFUND
    }

    // The ECR's own id of a transaction.
    public class TransactionId
    {
        public TransactionId(string id, DateTime timeStamp)
        {
            Id = id;
            TimeStamp = timeStamp;
        }

        internal string Id { get; private set; }
        internal DateTime TimeStamp { get; private set; }
    }

    public class TransactionParameters
    {
        internal TransactionKind Kind { get; private set; }
        internal string EcrId { get; private set; }
        internal TransactionId EcrTransactionId { get; private set; }
        internal decimal Amount { get; private set; }
        internal CurrencyType? Currency { get; private set; }
        internal List<TokenRequest> TokenRequests { get; } = new List<TokenRequest>();

        // Set by the terminal when it takes the transaction; the key of a later status request.
        public string ServiceId { get; internal set; }

        public abstract class TransactionBuilder<T> where T : TransactionBuilder<T>
        {
            protected readonly TransactionParameters parameters = new TransactionParameters();

            public T EcrId(string ecrId)
            {
                parameters.EcrId = ecrId;
                return (T)this;
            }

            public T EcrTransactionId(TransactionId transactionId)
            {
                parameters.EcrTransactionId = transactionId;
                return (T)this;
            }

            public T Amount(decimal amount)
            {
                parameters.Amount = amount;
                return (T)this;
            }

            public T Currency(CurrencyType currency)
            {
                parameters.Currency = currency;
                return (T)this;
            }

            public TransactionParameters Build()
            {
                if (string.IsNullOrEmpty(parameters.EcrId))
                {
                    throw new ArgumentException("An ECR id is required");
                }
                if (parameters.Amount <= 0)
                {
                    throw new ArgumentException("The amount must be above zero");
                }
                return parameters;
            }
        }

        public class PurchaseBuilder : TransactionBuilder<PurchaseBuilder>
        {
            public PurchaseBuilder()
            {
                parameters.Kind = TransactionKind.PURCHASE;
            }

            public PurchaseBuilder AddTokenRequest(TokenRequest tokenRequest)
            {
                parameters.TokenRequests.Add(tokenRequest);
                return this;
            }
        }

        public class RefundBuilder : TransactionBuilder<RefundBuilder>
        {
            public RefundBuilder()
            {
                parameters.Kind = TransactionKind.REFUND;
            }
        }
    }

    public class LoginParameters
    {
        internal string EcrId { get; private set; }
        internal string Manufacturer { get; private set; }
        internal string Name { get; private set; }
        internal string Version { get; private set; }
        internal string Serial { get; private set; }
        internal int PrinterLineLength { get; private set; }
        internal List<EcrCapabilitiesType> Capabilities { get; } = new List<EcrCapabilitiesType>();
        internal LanguageType Language { get; private set; }

        public class Builder
        {
            private readonly LoginParameters parameters = new LoginParameters();

            public Builder EcrId(string ecrId)
            {
                parameters.EcrId = ecrId;
                return this;
            }

            public Builder SoftwareManufacturer(string manufacturer)
            {
                parameters.Manufacturer = manufacturer;
                return this;
            }

            public Builder SoftwareName(string name)
            {
                parameters.Name = name;
                return this;
            }

            public Builder SoftwareVersion(string version)
            {
                parameters.Version = version;
                return this;
            }

            public Builder EcrSerial(string serial)
            {
                parameters.Serial = serial;
                return this;
            }

            public Builder EcrPrinterLineLength(int length)
            {
                parameters.PrinterLineLength = length;
                return this;
            }

            public Builder AddEcrCapability(EcrCapabilitiesType capability)
            {
                parameters.Capabilities.Add(capability);
                return this;
            }

            public Builder EcrLanguage(LanguageType language)
            {
                parameters.Language = language;
                return this;
            }

            public LoginParameters Build()
            {
                if (string.IsNullOrEmpty(parameters.EcrId) || string.IsNullOrEmpty(parameters.Version))
                {
                    throw new ArgumentException("The ECR id and the software version are required");
                }
                return parameters;
            }
        }
    }

    public class LogoutParameters
    {
        internal string EcrId { get; private set; }

        public class Builder
        {
            private readonly LogoutParameters parameters = new LogoutParameters();

            public Builder EcrId(string ecrId)
            {
                parameters.EcrId = ecrId;
                return this;
            }

            public LogoutParameters Build()
            {
                if (string.IsNullOrEmpty(parameters.EcrId))
                {
                    throw new ArgumentException("An ECR id is required");
                }
                return parameters;
            }
        }
    }

    public class ReconciliationParameters
    {
        internal string EcrId { get; private set; }
        internal ReconciliationType Type { get; private set; }

        public class Builder
        {
            private readonly ReconciliationParameters parameters = new ReconciliationParameters();

            public Builder EcrId(string ecrId)
            {
                parameters.EcrId = ecrId;
                return this;
            }

            public Builder ReconciliationType(ReconciliationType type)
            {
                parameters.Type = type;
                return this;
            }

            public ReconciliationParameters Build()
            {
                if (string.IsNullOrEmpty(parameters.EcrId))
                {
                    throw new ArgumentException("An ECR id is required");
                }
                return parameters;
            }
        }
    }

    public class AdminParameters
    {
        internal string EcrId { get; private set; }
        internal ServiceIdentificationType Service { get; private set; }

        public class Builder
        {
            private readonly AdminParameters parameters = new AdminParameters();

            public Builder EcrId(string ecrId)
            {
                parameters.EcrId = ecrId;
                return this;
            }

            public Builder ServiceIdentification(ServiceIdentificationType service)
            {
                parameters.Service = service;
                return this;
            }

            public AdminParameters Build()
            {
                if (string.IsNullOrEmpty(parameters.EcrId))
                {
                    throw new ArgumentException("An ECR id is required");
                }
                return parameters;
            }
        }
    }

    public class AbortParameters
    {
        internal string EcrId { get; private set; }

        public class Builder
        {
            private readonly AbortParameters parameters = new AbortParameters();

            public Builder EcrId(string ecrId)
            {
                parameters.EcrId = ecrId;
                return this;
            }

            public AbortParameters Build()
            {
                return parameters;
            }
        }
    }

    public class TransactionStatusParameters
    {
        internal string EcrId { get; private set; }
        internal string ReferenceServiceId { get; private set; }
        internal TransactionStatusType Type { get; private set; }

        public class Builder
        {
            private readonly TransactionStatusParameters parameters = new TransactionStatusParameters();

            public Builder EcrId(string ecrId)
            {
                parameters.EcrId = ecrId;
                return this;
            }

            public Builder ReferenceServiceId(string serviceId)
            {
                parameters.ReferenceServiceId = serviceId;
                return this;
            }

            public Builder TransactionStatusType(TransactionStatusType type)
            {
                parameters.Type = type;
                return this;
            }

            public TransactionStatusParameters Build()
            {
                if (string.IsNullOrEmpty(parameters.EcrId) || string.IsNullOrEmpty(parameters.ReferenceServiceId))
                {
                    throw new ArgumentException("The ECR id and the service id of the transaction are required");
                }
                return parameters;
            }
        }
    }

    // A printout that the ECR sends to the terminal's printer.
    public class PrintParameters
    {
        internal string EcrId { get; private set; }
        internal List<TextPrintElement> Elements { get; } = new List<TextPrintElement>();

        public class Builder
        {
            private readonly PrintParameters parameters = new PrintParameters();

            public Builder EcrId(string ecrId)
            {
                parameters.EcrId = ecrId;
                return this;
            }

            public Builder AddPrintElement(TextPrintElement element)
            {
                parameters.Elements.Add(element);
                return this;
            }

            public PrintParameters Build()
            {
                return parameters;
            }
        }
    }
}
