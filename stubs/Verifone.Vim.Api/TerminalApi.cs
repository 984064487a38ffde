// Stand-in for Verifone's VIM .NET API (Verifone.Vim.Api): the simulated payment terminal behind IVimApi.
// It answers each request through the listener the ECR gave, from what the request holds: a transaction is
// approved for the amount asked once the (simulated) card is presented, unless the ECR aborts first; the
// terminal keeps its transactions for status requests, totals reports and reconciliation.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Verifone.Vim.Api.Common;
using Verifone.Vim.Api.Common.Content;
using Verifone.Vim.Api.Common.TextFormatting;
using Verifone.Vim.Api.DeviceRequests.Display;
using Verifone.Vim.Api.DeviceRequests.Print;
using Verifone.Vim.Api.Listeners;
using Verifone.Vim.Api.Parameters;
using Verifone.Vim.Api.Results;
using Receipt = Verifone.Vim.Api.Common.Receipt.Receipt;

namespace Verifone.Vim.Api
{
    internal class TerminalApi : IVimApi
    {
        // How long the customer takes to present the card; an abort within it cancels the transaction.
        private const int CardPresentationMilliseconds = 500;
        private const int PrinterLineLength = 32;

        private readonly object sync = new object();
        private readonly Terminal terminal;
        private readonly Vim vim;
        private readonly List<Transaction> transactions = new List<Transaction>();
        private CancellationTokenSource pending;
        private ContentText lastReceipt;
        private int serviceNumber;

        private class Transaction
        {
            public string ServiceId;
            public TransactionKind Kind;
            public CurrencyType Currency;
            public decimal Amount;
            public bool Reconciled;
            public TransactionResult Result;
            public TransactionFailureResult Failure;
        }

        internal TerminalApi(Terminal terminal, Vim vim)
        {
            this.terminal = terminal;
            this.vim = vim;
        }

        internal IVimApiListener Listener { get; set; }

        private string TerminalId
        {
            get { return terminal.TerminalInformation.TerminalId; }
        }

        public void Login(LoginParameters parameters, ILoginResultListener listener)
        {
            vim.Log("Login of ECR " + parameters?.EcrId);
            Task.Run(() =>
            {
                if (parameters == null)
                {
                    listener.OnFailure(new LoginFailureResult { TerminalId = TerminalId, AdditionalReason = "No login parameters" });
                    return;
                }
                listener.OnSuccess(new LoginResult { TerminalSerialNumber = terminal.TerminalInformation.SerialNumber, TerminalPrinterLineLength = PrinterLineLength });
            });
        }

        public void Logout(LogoutParameters parameters, ILogoutResultListener listener)
        {
            vim.Log("Logout of ECR " + parameters?.EcrId);
            Task.Run(() =>
            {
                if (parameters == null)
                {
                    listener.OnFailure(new LogoutFailureResult { TerminalId = TerminalId, AdditionalReason = "No logout parameters" });
                    return;
                }
                listener.OnSuccess(new LogoutResult { TerminalId = TerminalId });
            });
        }

        public void StartTransaction(TransactionParameters parameters, ITransactionResultListener listener)
        {
            Action<FailureErrorType, string> fail = (error, reason) => listener.OnFailure(new TransactionFailureResult
            {
                TerminalId = TerminalId,
                EcrId = parameters?.EcrId,
                Error = error,
                AdditionalReason = reason
            });
            Run("Transaction", fail, token =>
            {
                if (parameters == null)
                {
                    return () => fail(FailureErrorType.MESSAGE_FORMAT, "No transaction parameters");
                }
                var transaction = new Transaction
                {
                    ServiceId = NextServiceId(),
                    Kind = parameters.Kind,
                    Currency = parameters.Currency ?? vim.Currency,
                    Amount = parameters.Amount
                };
                parameters.ServiceId = transaction.ServiceId;
                lock (sync)
                {
                    transactions.Add(transaction);
                }
                Display(transaction.Kind + " " + Money(transaction.Currency, transaction.Amount), "PRESENT CARD");

                if (token.WaitHandle.WaitOne(CardPresentationMilliseconds))
                {
                    transaction.Failure = new TransactionFailureResult
                    {
                        TerminalId = TerminalId,
                        EcrId = parameters.EcrId,
                        Error = FailureErrorType.ABORTED,
                        AdditionalReason = "Aborted by the ECR"
                    };
                    Display(transaction.Kind + " ABORTED");
                    return () => listener.OnFailure(transaction.Failure);
                }

                // The card is fixed: brand VISA and a masked PAN that ends in the service id minus
                // its first two digits, so service id 000012 gives ************0012. A real
                // terminal reports the card that was presented.
                var card = new CardData
                {
                    PaymentBrand = "VISA",
                    MaskedPan = "************" + transaction.ServiceId.Substring(2)
                };
                var receipt = new ContentText(new[]
                {
                    "VERIFONE",
                    "TERMINAL " + TerminalId,
                    "ECR " + parameters.EcrId,
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture),
                    card.PaymentBrand + " " + card.MaskedPan,
                    "SERVICE ID " + transaction.ServiceId,
                    transaction.Kind.ToString(),
                    Money(transaction.Currency, transaction.Amount),
                    "APPROVED"
                });
                transaction.Result = new TransactionResult
                {
                    TerminalId = TerminalId,
                    ServiceId = transaction.ServiceId,
                    AuthorizedAmount = transaction.Amount,
                    PaymentInstrumentData = new PaymentInstrumentData { CardData = card },
                    Receipts = new List<Receipt> { new Receipt { Content = new PrintContent { Format = PrintFormatType.PLAIN_TEXT, Text = receipt } } }
                };
                lastReceipt = receipt;
                Display(transaction.Kind + " APPROVED");
                Print(receipt);
                return () => listener.OnSuccess(transaction.Result);
            });
        }

        public void TransactionStatus(TransactionStatusParameters parameters, ITransactionStatusResultListener listener)
        {
            vim.Log("Status of transaction " + parameters?.ReferenceServiceId);
            Task.Run(() =>
            {
                Transaction transaction;
                lock (sync)
                {
                    transaction = transactions.Find(t => t.ServiceId == parameters?.ReferenceServiceId);
                }
                if (transaction == null || (transaction.Result == null && transaction.Failure == null))
                {
                    listener.OnFailure(new TransactionStatusFailureResult
                    {
                        Error = transaction == null ? FailureErrorType.NOT_FOUND : FailureErrorType.BUSY,
                        AdditionalReason = transaction == null ? "No such transaction" : "The transaction is in progress"
                    });
                    return;
                }
                listener.OnSuccess(new TransactionStatusResult
                {
                    TerminalId = TerminalId,
                    EcrId = parameters.EcrId,
                    IsTransactionSuccess = transaction.Result != null,
                    TransactionResult = transaction.Result,
                    TransactionFailureResult = transaction.Failure
                });
            });
        }

        public void StartReconciliation(ReconciliationParameters parameters, IReconciliationResultListener listener)
        {
            // The error type and reason are dropped, and the listener gets an empty
            // ReconciliationFailureResult. The transaction and print failures of this class carry
            // both.
            Action<FailureErrorType, string> fail = (error, reason) => listener.OnFailure(new ReconciliationFailureResult());
            Run("Reconciliation", fail, token =>
            {
                if (parameters == null)
                {
                    return () => fail(FailureErrorType.MESSAGE_FORMAT, "No reconciliation parameters");
                }
                Print(Totals("RECONCILIATION " + parameters.Type, true));
                return () => listener.OnSuccess(new ReconciliationResult());
            });
        }

        public void StartAdmin(AdminParameters parameters, IAdminResultListener listener)
        {
            // As with reconciliation, the error type and reason are dropped, and the listener gets
            // an empty AdminFailureResult.
            Action<FailureErrorType, string> fail = (error, reason) => listener.OnFailure(new AdminFailureResult());
            Run("Admin " + parameters?.Service, fail, token =>
            {
                if (parameters == null)
                {
                    return () => fail(FailureErrorType.MESSAGE_FORMAT, "No admin parameters");
                }
                switch (parameters.Service)
                {
                    case ServiceIdentificationType.PRINT_LAST_RECEIPT:
                        if (lastReceipt == null)
                        {
                            return () => fail(FailureErrorType.NOT_FOUND, "No receipt to print");
                        }
                        Print(lastReceipt);
                        break;
                    case ServiceIdentificationType.ACQUIRER_RECONCILIATION:
                        Print(Totals("ACQUIRER RECONCILIATION", true));
                        break;
                    case ServiceIdentificationType.PRINT_TOTALS:
                        Print(Totals("TOTALS", false));
                        break;
                    default:
                        Print(Totals("Z REPORT", false));
                        break;
                }
                return () => listener.OnSuccess(new AdminResult());
            });
        }

        // The terminal prints the ECR's printout on its own printer (the VIM log stands for the paper).
        public void StartTerminalPrint(PrintParameters parameters, IPrintResultListener listener)
        {
            Action<FailureErrorType, string> fail = (error, reason) => listener.OnFailure(new PrintFailureResult { Error = error, AdditionalReason = reason });
            Run("Terminal print", fail, token =>
            {
                if (parameters == null || parameters.Elements.Count == 0)
                {
                    return () => fail(FailureErrorType.MESSAGE_FORMAT, "Nothing to print");
                }
                var printout = new StringBuilder();
                var line = new StringBuilder();
                foreach (var element in parameters.Elements)
                {
                    line.Append(element.Text);
                    if (element.EndOfLine || element == parameters.Elements.Last())
                    {
                        int width = element.Width == TextWidth.Normal ? PrinterLineLength : PrinterLineLength / 2;
                        int indent = element.Alignment == TextAlignment.Center ? Math.Max(0, (width - line.Length) / 2) : 0;
                        printout.Append(' ', indent).Append(line).Append('\n');
                        line.Clear();
                    }
                }
                vim.Log("Printed on terminal " + TerminalId, printout.ToString());
                return () => listener.OnSuccess(new PrintResult());
            });
        }

        // Aborts what the terminal is doing; its listener gets the failure.
        public void Abort(AbortParameters parameters)
        {
            vim.Log("Abort by ECR " + parameters?.EcrId);
            lock (sync)
            {
                pending?.Cancel();
            }
        }

        // Runs one request at a time: while one is running, another one fails as busy. The answer is given
        // once the terminal is free again, so a listener may start the next request from its answer.
        private void Run(string request, Action<FailureErrorType, string> fail, Func<CancellationToken, Action> work)
        {
            vim.Log(request + " on terminal " + TerminalId);
            var cancellation = new CancellationTokenSource();
            lock (sync)
            {
                if (pending != null)
                {
                    Task.Run(() => fail(FailureErrorType.BUSY, "The terminal is busy"));
                    return;
                }
                pending = cancellation;
            }
            Task.Run(() =>
            {
                Action answer;
                try
                {
                    answer = work(cancellation.Token);
                }
                finally
                {
                    lock (sync)
                    {
                        pending = null;
                    }
                }
                answer();
            });
        }

        private string NextServiceId()
        {
            return Interlocked.Increment(ref serviceNumber).ToString("D6", CultureInfo.InvariantCulture);
        }

        private static string Money(CurrencyType currency, decimal amount)
        {
            return currency + " " + amount.ToString("0.00", CultureInfo.InvariantCulture);
        }

        // The totals of the transactions not yet reconciled, per currency; a reconciliation closes them.
        private ContentText Totals(string title, bool reconcile)
        {
            var lines = new List<string> { title, "TERMINAL " + TerminalId, DateTime.Now.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture) };
            lock (sync)
            {
                var open = transactions.Where(t => t.Result != null && !t.Reconciled).ToList();
                foreach (var currency in open.GroupBy(t => t.Currency))
                {
                    decimal purchases = currency.Where(t => t.Kind == TransactionKind.PURCHASE).Sum(t => t.Amount);
                    decimal refunds = currency.Where(t => t.Kind == TransactionKind.REFUND).Sum(t => t.Amount);
                    lines.Add("PURCHASES " + currency.Count(t => t.Kind == TransactionKind.PURCHASE) + " " + Money(currency.Key, purchases));
                    lines.Add("REFUNDS " + currency.Count(t => t.Kind == TransactionKind.REFUND) + " " + Money(currency.Key, refunds));
                    lines.Add("TOTAL " + Money(currency.Key, purchases - refunds));
                }
                if (open.Count == 0)
                {
                    lines.Add("NO TRANSACTIONS");
                }
                if (reconcile)
                {
                    open.ForEach(t => t.Reconciled = true);
                    lines.Add("PERIOD CLOSED");
                }
            }
            return new ContentText(lines);
        }

        private void Display(params string[] lines)
        {
            Listener?.OnDisplayRequest(new DisplayRequestData
            {
                TerminalId = TerminalId,
                DisplayOutput = new List<DisplayOutput>
                {
                    new DisplayOutput
                    {
                        DeviceType = DeviceType.CASHIER_DISPLAY,
                        Content = new DisplayContent { Format = DisplayFormatType.PLAIN_TEXT, Text = new ContentText(lines) }
                    }
                }
            });
        }

        // Asks the ECR to print a receipt or report of the terminal.
        private void Print(ContentText text)
        {
            vim.Log("Print request from terminal " + TerminalId, text.PlainText);
            Listener?.OnPrintRequest(new PrintRequestData
            {
                TerminalId = TerminalId,
                Content = new PrintContent { Format = PrintFormatType.PLAIN_TEXT, Text = text }
            }, new PrintReceiver(vim, TerminalId));
        }

        private class PrintReceiver : IPrintReceiver
        {
            private readonly Vim vim;
            private readonly string terminalId;

            public PrintReceiver(Vim vim, string terminalId)
            {
                this.vim = vim;
                this.terminalId = terminalId;
            }

            public void PrintSuccess()
            {
                vim.Log("ECR printed for terminal " + terminalId);
            }

            public void PrintFailure()
            {
                vim.Log("ECR could not print for terminal " + terminalId);
            }
        }
    }
}
