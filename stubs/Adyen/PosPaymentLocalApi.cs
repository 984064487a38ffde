// Stand-in for Adyen's .NET library: the local terminal API (Adyen.Service.PosPaymentLocalApi).
// No terminal is reached at the configured endpoint: a simulated terminal per POIID answers each request
// from what it holds (payment or refund and its amount); a payment waits for the (simulated) card and an
// abort request that names it makes it fail as aborted.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Threading;
using Adyen.Model.Nexo;
using Adyen.Security;

namespace Adyen.Service
{
    public class PosPaymentLocalApi
    {
        // How long the customer takes to present the card.
        private const int CardPresentationMilliseconds = 500;

        private static readonly ConcurrentDictionary<string, PendingRequest> pendingByTerminal = new ConcurrentDictionary<string, PendingRequest>();
        private static int transactionNumber;

        private readonly Client client;

        private class PendingRequest
        {
            public string SaleId;
            public string ServiceId;
            public readonly CancellationTokenSource Cancellation = new CancellationTokenSource();
        }

        public PosPaymentLocalApi(Client client)
        {
            this.client = client;
        }

        /// <summary>
        /// The encryption credentials are ignored in this stub; Adyen's library uses them to
        /// encrypt the request and decrypt the terminal's answer.
        /// </summary>
        public SaleToPOIResponse TerminalApiLocal(SaleToPOIRequest request, EncryptionCredentialDetails encryptionCredentialDetails)
        {
            if (string.IsNullOrEmpty(client?.Config?.Endpoint))
            {
                throw new InvalidOperationException("No terminal endpoint configured");
            }
            MessageHeader header = request.MessageHeader;
            var abort = request.MessagePayload as AbortRequest;
            if (abort != null)
            {
                PendingRequest aborted;
                if (pendingByTerminal.TryGetValue(header.POIID, out aborted) && aborted.SaleId == abort.MessageReference?.SaleID && aborted.ServiceId == abort.MessageReference?.ServiceID)
                {
                    aborted.Cancellation.Cancel();
                }
                // the terminal answers an abort with an empty body
                return null;
            }

            var payment = request.MessagePayload as PaymentRequest;
            var acquisition = request.MessagePayload as CardAcquisitionRequest;
            decimal amount = payment != null ? payment.PaymentTransaction?.AmountsReq?.RequestedAmount ?? 0 : acquisition?.CardAcquisitionTransaction?.TotalAmount ?? 0;
            if (payment == null && acquisition == null || amount <= 0)
            {
                return Failure(payment, ErrorConditionType.MessageFormat);
            }

            var pending = new PendingRequest { SaleId = header.SaleID, ServiceId = header.ServiceID };
            if (!pendingByTerminal.TryAdd(header.POIID, pending))
            {
                return Failure(payment, ErrorConditionType.Busy);
            }
            bool cancelled;
            try
            {
                cancelled = pending.Cancellation.Token.WaitHandle.WaitOne(CardPresentationMilliseconds);
            }
            finally
            {
                PendingRequest removed;
                pendingByTerminal.TryRemove(header.POIID, out removed);
            }
            if (cancelled)
            {
                return Failure(payment, ErrorConditionType.Aborted);
            }

            // Transaction IDs come from a process-wide counter padded to eight digits, so the
            // third successful request gives 00000003, where a real terminal supplies its own IDs.
            var transaction = new TransactionIdentification
            {
                TransactionID = Interlocked.Increment(ref transactionNumber).ToString("D8", CultureInfo.InvariantCulture),
                TimeStamp = DateTime.Now
            };
            if (acquisition != null)
            {
                return new SaleToPOIResponse { MessagePayload = new CardAcquisitionResponse { POIData = new POIData { POITransactionID = transaction } } };
            }

            string currency = payment.PaymentTransaction.AmountsReq.Currency;
            string kind = payment.PaymentData?.PaymentType == PaymentType.Refund ? "Refund" : "Payment";
            // Card data is fixed in this stub: always visa, with the masked number ending in the
            // transaction ID after its first four digits (00000003 gives 411111******0003); a real
            // terminal reports the card presented.
            var card = new CardData { PaymentBrand = "visa", MaskedPAN = "411111******" + transaction.TransactionID.Substring(4) };
            return new SaleToPOIResponse
            {
                MessagePayload = new PaymentResponse
                {
                    Response = new Response { Result = ResultType.Success },
                    PaymentResult = new PaymentResult
                    {
                        AmountsResp = new AmountsResp { AuthorizedAmount = amount },
                        PaymentInstrumentData = new PaymentInstrumentData { CardData = card },
                        PaymentAcquirerData = new PaymentAcquirerData { AcquirerTransactionID = transaction }
                    },
                    PaymentReceipt = new[]
                    {
                        new PaymentReceipt
                        {
                            OutputContent = new OutputContent
                            {
                                OutputText = new[]
                                {
                                    ReceiptLine("Terminal", header.POIID, "terminal"),
                                    ReceiptLine("Card", card.MaskedPAN, "pan"),
                                    new OutputText { Text = "key=filler" },
                                    ReceiptLine(kind, currency + " " + amount.ToString("0.00", CultureInfo.InvariantCulture), "amount"),
                                    ReceiptLine("Transaction", transaction.TransactionID, "txRef"),
                                    ReceiptLine("Result", "APPROVED", "approved")
                                }
                            }
                        }
                    }
                }
            };
        }

        private static SaleToPOIResponse Failure(PaymentRequest payment, ErrorConditionType error)
        {
            object payload = payment != null
                ? new PaymentResponse { Response = new Response { Result = ResultType.Failure, ErrorCondition = error } }
                : (object)new CardAcquisitionResponse();
            return new SaleToPOIResponse { MessagePayload = payload };
        }

        // A receipt line as the terminal sends it: name, value and key, URL-encoded.
        private static OutputText ReceiptLine(string name, string value, string key)
        {
            return new OutputText { Text = "name=" + Uri.EscapeDataString(name) + "&value=" + Uri.EscapeDataString(value) + "&key=" + key };
        }
    }
}
