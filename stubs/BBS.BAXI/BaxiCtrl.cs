// Stand-in for Nets' BAXI .NET control (BBS.BAXI.BaxiCtrl) and its event arguments.
// No terminal or Nets host is reached: the control simulates a BankAxept terminal that answers each request
// through the control's events, from what the request holds (transaction type and amount in øre).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace BBS.BAXI
{
    public enum transTypes
    {
        TRANS_PURCHASE = 0x30,
        TRANS_RETURN_GOODS = 0x31
    }

    public enum BaxiBoolean
    {
        APL_OFF = 0,
        APL_ON = 1
    }

    public delegate void LocalModeEventHandler(object sender, LocalModeEventArgs args);

    public delegate void BaxiErrorEventHandler(object sender, BaxiErrorEventArgs args);

    public delegate void DisplayTextEventHandler(object sender, DisplayTextEventArgs args);

    public delegate void PrintTextEventHandler(object sender, PrintTextEventArgs args);

    // The result of a transaction or an administration: Result 0 = transaction approved, 1 = administration done,
    // 2 = rejected (RejectionSource 3 is the operator or the customer, RejectionReason "2:0" or "2:1").
    public class LocalModeEventArgs : EventArgs
    {
        public int Result { get; internal set; }
        public int RejectionSource { get; internal set; }
        public string RejectionReason { get; internal set; }
        public int TipAmount { get; internal set; }
        public string TruncatedPan { get; internal set; }
        public string CardIssuerName { get; internal set; }
    }

    public class BaxiErrorEventArgs : EventArgs
    {
        public int ErrorCode { get; internal set; }
        public string ErrorString { get; internal set; }
    }

    public class DisplayTextEventArgs : EventArgs
    {
        public string DisplayText { get; internal set; }
    }

    public class PrintTextEventArgs : EventArgs
    {
        public string PrintText { get; internal set; }
    }

    public class TransferAmountArgs
    {
        public string OperID { get; set; }
        public int Type1 { get; set; }
        public int Amount1 { get; set; }
        public int Type2 { get; set; }
        public int Amount2 { get; set; }
        public int Type3 { get; set; }
        public int Amount3 { get; set; }
        public string HostData { get; set; }
        public string ArticleDetails { get; set; }
        public string PaymentConditionCode { get; set; }
        public string AuthCode { get; set; }
    }

    public class AdministrationArgs
    {
        public AdministrationArgs(int admCode, string operId)
        {
            AdmCode = admCode;
            OperId = operId;
        }

        internal int AdmCode { get; private set; }
        internal string OperId { get; private set; }
    }

    /// <summary>
    /// The connection and log settings below (serial driver, COM port, host address and port, log
    /// options and the rest) are stored but never read in this stub, while the real control uses
    /// them to reach the terminal; only PrinterWidth is used, by Print.
    /// </summary>
    public class BaxiCtrl : IDisposable
    {
        // How long the customer takes to present the card; a cancel within it rejects the transaction.
        private const int CardPresentationMilliseconds = 500;
        private const int AdmReconciliation = 0x3130;
        private const int AdmCancel = 0x3132;
        private const int AdmPrintXReport = 0x3136;
        private const int AdmPrintZReport = 0x3137;

        private readonly object sync = new object();
        private readonly List<int> batch = new List<int>();
        private CancellationTokenSource pending;
        private bool open;
        private int cardNumber;

        public event LocalModeEventHandler OnLocalMode;
        /// <summary>
        /// OnError is never raised in this stub; the real control raises it for errors from the
        /// terminal.
        /// </summary>
        public event BaxiErrorEventHandler OnError;
        public event DisplayTextEventHandler OnDisplayText;
        public event PrintTextEventHandler OnPrintText;

        public string SerialDriver { get; set; }
        public string LogFilePrefix { get; set; }
        public string LogFilePath { get; set; }
        public int TraceLevel { get; set; }
        public int LogAutoDeleteDays { get; set; }
        public int ComPort { get; set; }
        public int BaudRate { get; set; }
        public string VendorInfoExtended { get; set; }
        public string HostIpAddress { get; set; }
        public int HostPort { get; set; }
        public int SocketListener { get; set; }
        public int SocketListenerPort { get; set; }
        public int PrinterWidth { get; set; }
        public int DisplayWidth { get; set; }
        public int IndicateEotTransaction { get; set; }
        public int UseExtendedLocalMode { get; set; }
        public int TerminalReady { get; set; }
        public int CutterSupport { get; set; }
        public int PowerCycleCheck { get; set; }
        public int TidSupervision { get; set; }
        public int AutoGetCustomerInfo { get; set; }
        public int UseDisplayTextID { get; set; }
        public int UseSplitDisplayText { get; set; }
        public int AlwaysUseTotalAmountInExtendedLM { get; set; }
        public int PreventLoyaltyFromPurchase { get; set; }
        public int UseMultiInstance { get; set; }
        public int MsgRouterOn { get; set; }
        public int PinByPass { get; set; }
        public int EnableStoreBox { get; set; }
        public int SplitAcquiring { get; set; }
        public int BluetoothTunnel { get; set; }

        // Why the last method was rejected (a method returns 1 when accepted, 0 when rejected).
        public int MethodRejectCode { get; private set; }
        public string MethodRejectInfo { get; private set; }

        /// <summary>
        /// Open only sets a flag in this stub; the real control opens the connection to the
        /// terminal with the settings above.
        /// </summary>
        public int Open()
        {
            lock (sync)
            {
                if (open)
                {
                    return Reject(1, "Already open");
                }
                open = true;
                return 1;
            }
        }

        public int Close()
        {
            lock (sync)
            {
                if (!open)
                {
                    return Reject(2, "Not open");
                }
                pending?.Cancel();
                open = false;
                return 1;
            }
        }

        public bool IsOpen()
        {
            return open;
        }

        /// <summary>
        /// Only Type1 and Amount1 are read, with the amount's sign dropped; Amount2, Amount3,
        /// HostData and the other fields are ignored, unlike the real control, which sends them
        /// with the transaction.
        /// </summary>
        public int TransferAmount(TransferAmountArgs args)
        {
            bool refund = args.Type1 == (int)transTypes.TRANS_RETURN_GOODS;
            int amount = Math.Abs(args.Amount1);
            var cancellation = new CancellationTokenSource();
            lock (sync)
            {
                if (!open)
                {
                    return Reject(2, "Not open");
                }
                if (pending != null)
                {
                    return Reject(3, "Busy");
                }
                if (!refund && args.Type1 != (int)transTypes.TRANS_PURCHASE)
                {
                    return Reject(4, "Unknown transaction type " + args.Type1);
                }
                if (amount == 0)
                {
                    return Reject(5, "Amount missing");
                }
                pending = cancellation;
            }
            Task.Run(() =>
            {
                string kind = refund ? "RETUR" : "KJØP";
                Display(kind + " " + Kroner(amount) + "\rSETT INN KORT");
                bool cancelled = cancellation.Token.WaitHandle.WaitOne(CardPresentationMilliseconds);
                lock (sync)
                {
                    pending = null;
                    if (!cancelled)
                    {
                        batch.Add(refund ? -amount : amount);
                    }
                }
                if (cancelled)
                {
                    Display("AVBRUTT AV OPERATØR");
                    OnLocalMode?.Invoke(this, new LocalModeEventArgs { Result = 2, RejectionSource = 3, RejectionReason = "2:0" });
                    return;
                }
                // The card number is made up from a counter, so the 10001st card gives 10001 %
                // 10000 = 1 and ends in 0001, and the issuer is always BankAxept; a real terminal
                // reports the card presented.
                string pan = "************" + (Interlocked.Increment(ref cardNumber) % 10000).ToString("D4", CultureInfo.InvariantCulture);
                Print(new[] { "BANKAXEPT", DateTime.Now.ToString("dd.MM.yyyy HH:mm", CultureInfo.InvariantCulture), pan, kind, "BELØP " + Kroner(amount), "GODKJENT" });
                Display("GODKJENT");
                OnLocalMode?.Invoke(this, new LocalModeEventArgs { Result = 0, RejectionSource = 0, RejectionReason = string.Empty, TruncatedPan = pan, CardIssuerName = "BankAxept" });
            });
            return 1;
        }

        public int Administration(AdministrationArgs args)
        {
            lock (sync)
            {
                if (!open)
                {
                    return Reject(2, "Not open");
                }
                if (args.AdmCode == AdmCancel)
                {
                    pending?.Cancel();
                    return 1;
                }
                if (pending != null)
                {
                    return Reject(3, "Busy");
                }
            }
            Task.Run(() =>
            {
                // Administration codes other than reconciliation, cancel and the X and Z reports
                // do nothing in this stub but report Result 1; the real control passes them to the
                // terminal.
                if (args.AdmCode == AdmReconciliation || args.AdmCode == AdmPrintXReport || args.AdmCode == AdmPrintZReport)
                {
                    List<int> amounts;
                    lock (sync)
                    {
                        amounts = batch.ToList();
                        if (args.AdmCode != AdmPrintXReport)
                        {
                            batch.Clear();
                        }
                    }
                    Print(new[]
                    {
                        args.AdmCode == AdmReconciliation ? "AVSTEMMING" : args.AdmCode == AdmPrintXReport ? "X-RAPPORT" : "Z-RAPPORT",
                        "KJØP " + amounts.Count(a => a > 0) + " " + Kroner(amounts.Where(a => a > 0).Sum()),
                        "RETUR " + amounts.Count(a => a < 0) + " " + Kroner(-amounts.Where(a => a < 0).Sum()),
                        "TOTALT " + Kroner(amounts.Sum())
                    });
                }
                OnLocalMode?.Invoke(this, new LocalModeEventArgs { Result = 1, RejectionSource = 0, RejectionReason = string.Empty });
            });
            return 1;
        }

        public void Dispose()
        {
            if (open)
            {
                Close();
            }
        }

        private int Reject(int code, string info)
        {
            MethodRejectCode = code;
            MethodRejectInfo = info;
            return 0;
        }

        private static string Kroner(int ore)
        {
            return "kr " + (ore / 100m).ToString("0.00", CultureInfo.InvariantCulture).Replace('.', ',');
        }

        private void Display(string text)
        {
            OnDisplayText?.Invoke(this, new DisplayTextEventArgs { DisplayText = text });
        }

        private void Print(IEnumerable<string> lines)
        {
            int width = PrinterWidth > 0 ? PrinterWidth : 24;
            OnPrintText?.Invoke(this, new PrintTextEventArgs { PrintText = string.Join("\n", lines.Select(l => l.Length > width ? l.Substring(0, width) : l)) });
        }
    }
}
