// Stands in for PAYPOINTAPILib.paypoint, the COM interop of Point's PayPoint card terminal control, which no registry
// serves. Only what RentaRa calls. Like the control it works one request at a time: startTransaction puts the terminal in
// bank mode, shows the amount (OnStatus with status type 1 = display), and ends with OnReturn, where result 32 is an
// approved and 33 a rejected or cancelled transaction; the card data of the local mode and the receipt are those of the
// amount and transaction type it was asked for. startAdmin 12344 prints the data set by setAdminData (print'n go).
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace PAYPOINTAPILib
{
    public delegate void _IPayPointEvents_OnStatusEventHandler(short statusType);

    public delegate void _IPayPointEvents_OnReturnEventHandler();

    public class paypoint
    {
        private const short Approved = 32;
        private const short Rejected = 33;
        private const int PurchaseType = 48;
        private const int ReturnType = 49;
        private const int PrintAdminCode = 12344;
        // the time the customer takes at the terminal; a cancelRequest in this time rejects the transaction
        private const int CardholderTime = 200;

        private static int _sessionNumber;
        private volatile bool _cancelled;
        private string _adminData = string.Empty;

        public event _IPayPointEvents_OnStatusEventHandler OnStatus;
        public event _IPayPointEvents_OnReturnEventHandler OnReturn;

        public int isOpen { get; private set; } = 1;
        public short isInBankMode { get; private set; }
        public string display { get; private set; } = string.Empty;
        public short result { get; private set; }
        public short accumulator { get; private set; }
        public string printNormal { get; private set; } = string.Empty;
        public string printSignature { get; private set; } = string.Empty;
        public string localModeData { get; private set; } = string.Empty;

        /// <summary>Starts a purchase (48) or a return (49) of amount øre; 0 when started, else the error (1 = busy, 2 = unknown type).</summary>
        public int startTransaction(int transType, int amount, int cashback, int currency, int arg5, int arg6)
        {
            if (isInBankMode != 0)
            {
                return 1;
            }
            if (transType != PurchaseType && transType != ReturnType)
            {
                return 2;
            }

            _cancelled = false;
            isInBankMode = 1;
            int session = Interlocked.Increment(ref _sessionNumber);
            string amountText = (amount / 100M).ToString("0.00", CultureInfo.InvariantCulture);
            Task.Run(() =>
            {
                display = (transType == ReturnType ? "RETUR KR " : "BELØP KR ") + amountText;
                OnStatus?.Invoke(1);
                Thread.Sleep(CardholderTime);

                string time = DateTime.Now.ToString("yyMMddHHmmss", CultureInfo.InvariantCulture);
                if (_cancelled)
                {
                    result = Rejected;
                    accumulator = 0;
                    display = "AVBRUTT";
                    printNormal = "AVBRUTT\n" + time + "\n";
                    localModeData = string.Empty;
                }
                else
                {
                    result = Approved;
                    accumulator = Approved;
                    display = "GODKJENT";
                    var fields = new string[23];
                    fields[0] = "00************0000";
                    fields[1] = time;
                    fields[2] = "1";
                    fields[3] = session.ToString(CultureInfo.InvariantCulture);
                    fields[4] = session.ToString("000000", CultureInfo.InvariantCulture);
                    fields[5] = transType.ToString(CultureInfo.InvariantCulture);
                    fields[6] = amount.ToString(CultureInfo.InvariantCulture);
                    fields[22] = "BankAxept";
                    localModeData = string.Join(";", fields);
                    printNormal = (transType == ReturnType ? "RETUR" : "KJØP") + "\nBankAxept ************0000\n" + time + "\nNOK " + amountText + "\nGODKJENT\n";
                }
                printSignature = string.Empty;
                isInBankMode = 0;
                OnReturn?.Invoke();
            });
            return 0;
        }

        public int cancelRequest()
        {
            _cancelled = true;
            return 0;
        }

        public int setAdminData(string data, int type)
        {
            _adminData = data ?? string.Empty;
            return 0;
        }

        /// <summary>Runs an administration request; 12344 prints the data given by setAdminData on the terminal's printer.</summary>
        public int startAdmin(int code)
        {
            if (isInBankMode != 0)
            {
                return 1;
            }
            if (code != PrintAdminCode)
            {
                result = Rejected;
                return 2;
            }
            display = "UTSKRIFT";
            printNormal = _adminData;
            result = Approved;
            return 0;
        }
    }
}
