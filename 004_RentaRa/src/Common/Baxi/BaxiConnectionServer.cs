/*
 * Wraps a BaxiCtrl payment-terminal object. InitializeControlObject builds and configures it, and
 * BaxiPrepareForTransaction attaches handlers and opens it. Then purchase, return, administration
 * and cancel requests go through it. Its local mode, error, display and print events are re-raised
 * with this wrapper as sender. CloseTerminal closes the object, detaches the handlers and drops
 * the reference, while Dispose detaches and disposes. InitializeControlObject must run first,
 * because the request methods use the object without a null check. Rejected requests are logged
 * with the object's reject code and info and return false.
 */
using System;
using System.IO;
using BBS.BAXI;

namespace RentaRa.Common.Baxi
{
    public class BaxiConnectionServer : IDisposable
    {
        /// <summary>
        /// Null until InitializeControlObject runs, and again after a CloseTerminal that does not
        /// throw; IsControlObjectInititalized reports which state applies.
        /// </summary>
        private BaxiCtrl BaxiCtrlObject;

        public event LocalModeEventHandler OnLocalModeEvent;
        public event BaxiErrorEventHandler OnErrorEvent;
        public event DisplayTextEventHandler OnDisplayText;
        public event PrintTextEventHandler OnPrinterText;

        /// <summary>
        /// These four handlers forward the control object's events to this wrapper's subscribers,
        /// and do nothing when none are attached.
        /// </summary>
        private void Baxi_OnLocalMode(object sender, LocalModeEventArgs args)
        {
            OnLocalModeEvent?.Invoke(this, args);
        }

        private void Baxi_OnDisplayText(object sender,DisplayTextEventArgs args)
        {
            OnDisplayText?.Invoke(this, args);
        }

        private void Baxi_OnError(object sender,BaxiErrorEventArgs args)
        {
            OnErrorEvent?.Invoke(this, args);
        }
        private void Baxi_OnPrinterText(object sender, PrintTextEventArgs args)
        {
            OnPrinterText?.Invoke(this, args);
        }

        /// <summary>
        /// The value is in currency units. The method returns true only when TransferAmount returns
        /// 1.
        /// </summary>
        public bool BaxiPayment(decimal value)
        {

            var transferamounArgs = CreateTransferAmountArgs(transTypes.TRANS_PURCHASE,value);
            if (BaxiCtrlObject.TransferAmount(transferamounArgs) == 1) return true;

            AppLog.Error("Payment rejection. Reject code: " + BaxiCtrlObject.MethodRejectCode.ToString()
                        + " , Reject info: " + BaxiCtrlObject.MethodRejectInfo);
            return false;
        }
        /// <summary>
        /// Same flow as BaxiPayment, but with a return-goods request whose amount
        /// CreateTransferAmountArgs makes negative.
        /// </summary>
        public bool BaxiReturn(decimal value)
        {

            var transferamounArgs = CreateTransferAmountArgs(transTypes.TRANS_RETURN_GOODS, value);
            if (BaxiCtrlObject.TransferAmount(transferamounArgs) == 1) return true;

            AppLog.Error("Payment rejection. Reject code: " + BaxiCtrlObject.MethodRejectCode.ToString()
                        + " , Reject info: " + BaxiCtrlObject.MethodRejectInfo);
            return false;
        }
        /// <summary>
        /// The admin code is sent as its integer value, and only a result of 1 counts as success.
        /// </summary>
        public bool Administration(BaxiAdminCodes adminCode)
        {

            var administrationArgs = new AdministrationArgs((int)adminCode, "0000");
            if (BaxiCtrlObject.Administration(administrationArgs) == 1) return true;

            AppLog.Error("Payment rejection. Reject code: " + BaxiCtrlObject.MethodRejectCode.ToString()
                        + " , Reject info: " + BaxiCtrlObject.MethodRejectInfo);
            return false;
        }
        /// <summary>
        /// The Administration result is not checked, so true only means the terminal was open and
        /// the cancel request was sent; false means it was not open.
        /// </summary>
        public bool BaxiAbortTransaction()
        {
                if(BaxiCtrlObject.IsOpen())
                {
                    var arguments = new AdministrationArgs((int)BaxiAdminCodes.ADM_CANCEL,"4813");
                    BaxiCtrlObject.Administration(arguments);
                    return true;
                }
                else
                {
                    return false;
                }
        }

        /// <summary>
        /// Errors here are logged rather than thrown. A rejected Close still detaches handlers and
        /// clears the reference, so a later InitializeControlObject starts from a new object.
        /// </summary>
        public void CloseTerminal()
        {
            try
            {
                if (this.BaxiCtrlObject != null)
                {
                    int nRetCloseTerminal = BaxiCtrlObject.Close();
                    if (nRetCloseTerminal != 1)
                    {
                        AppLog.Error("Close rejection. Reject code: " + BaxiCtrlObject.MethodRejectCode.ToString()
                                        + " , Reject info: " + BaxiCtrlObject.MethodRejectInfo);
                    }

                    UnsubscribeBaxiControlObjectFromTerminalEvents();
                    BaxiCtrlObject = null;
                }
            }
            catch(Exception exception)
            {
                AppLog.Error("BaxiConnectionServer", "CloseBaxiTerminal", exception.ToString(), "");
            }
         }

        /// <summary>
        /// Amounts become whole hundredths through Convert.ToInt32, which rounds midpoints to even;
        /// 12.34 gives 1234, and 12.345 gives 1234. Any transaction type other than the two handled
        /// returns a default-constructed args object.
        /// </summary>
        private TransferAmountArgs CreateTransferAmountArgs(transTypes transactionType, decimal enteredValue)
        {
            var defaultTransferArgs = new TransferAmountArgs();
            switch (transactionType)
            {
                case transTypes.TRANS_PURCHASE:
                    defaultTransferArgs.OperID = "4813";
                    defaultTransferArgs.Type1 = 48;
                    defaultTransferArgs.Amount1 = Convert.ToInt32(enteredValue * 100);
                    defaultTransferArgs.Type2 = 48;
                    defaultTransferArgs.Amount2 = 0;
                    defaultTransferArgs.Type3 = 48;
                    defaultTransferArgs.Amount3 = 0;
                    defaultTransferArgs.HostData = "";
                    defaultTransferArgs.ArticleDetails = "";
                    defaultTransferArgs.PaymentConditionCode = "";
                    defaultTransferArgs.AuthCode = "";
                    break;
                case transTypes.TRANS_RETURN_GOODS:
                    defaultTransferArgs.OperID = "4813";
                    defaultTransferArgs.Type1 = 49;
                    // Negated for returns, so returning 12.34 sends -1234.
                    defaultTransferArgs.Amount1 = -Convert.ToInt32(enteredValue * 100);
                    defaultTransferArgs.Type2 = 48;
                    defaultTransferArgs.Amount2 = 0;
                    defaultTransferArgs.Type3 = 48;
                    defaultTransferArgs.Amount3 = 0;
                    defaultTransferArgs.HostData = "";
                    defaultTransferArgs.ArticleDetails = "";
                    defaultTransferArgs.PaymentConditionCode = "";
                    defaultTransferArgs.AuthCode = "";
                    break;
                default:
                    break;
            }
            return defaultTransferArgs;
        }

        public bool IsControlObjectInititalized()
        {
           return BaxiCtrlObject != null;
        }

        /// <summary>
        /// Creates a new object on every call. Logs go under BaxiLogFiles in the application path,
        /// and log files are auto-deleted after 10 days.
        /// </summary>
        public void InitializeControlObject()
        {
            BaxiCtrlObject = new BaxiCtrl
            {
                SerialDriver = "Nets",
                LogFilePrefix = "baxilog",
                LogFilePath = Path.Combine(ApplicationVariables.ApplicationPath, "BaxiLogFiles"),
                TraceLevel = 3,
                LogAutoDeleteDays = 10,
            };

            // For non-TCP connections, the COM port is the first digit run in
            // PointConnectionValue, so "COM3" gives 3. A value with no digits makes int.Parse
            // throw.
            if (PosHandler.PointConnectionType != "TCP")
            {
                BaxiCtrlObject.ComPort = int.Parse(System.Text.RegularExpressions.Regex.Match(PosHandler.PointConnectionValue, @"\d+").Value); ;
                BaxiCtrlObject.BaudRate = PosHandler.BaxiBaudRate;
            }
            

            BaxiCtrlObject.VendorInfoExtended = "BBS;Retail;02.13.01;<VENDOR_ID>;";

            // The host is chosen by IsLiveServer, using one address for the live server and
            // another otherwise.
            BaxiCtrlObject.HostIpAddress = ApplicationVariables.IsLiveServer ? "193.214.20.211" : "91.102.24.111";
            BaxiCtrlObject.HostPort = 9670;
            // The socket listener is on only for TCP connections, and serial settings are left
            // unset in that case.
            BaxiCtrlObject.SocketListener = PosHandler.PointConnectionType == "TCP" ? 1 : 0;
            BaxiCtrlObject.SocketListenerPort = 6001;
            BaxiCtrlObject.PrinterWidth = 24;
            BaxiCtrlObject.DisplayWidth = 20;
            BaxiCtrlObject.IndicateEotTransaction = (int)BaxiBoolean.APL_ON;
            BaxiCtrlObject.UseExtendedLocalMode = (int)BaxiBoolean.APL_ON;

            BaxiCtrlObject.TerminalReady = (int)BaxiBoolean.APL_OFF;
            BaxiCtrlObject.CutterSupport = (int)BaxiBoolean.APL_OFF;
            BaxiCtrlObject.PowerCycleCheck = (int)BaxiBoolean.APL_OFF;
            BaxiCtrlObject.TidSupervision = (int)BaxiBoolean.APL_OFF;
            BaxiCtrlObject.AutoGetCustomerInfo = (int)BaxiBoolean.APL_OFF;
            BaxiCtrlObject.UseDisplayTextID = (int)BaxiBoolean.APL_OFF;
            BaxiCtrlObject.UseSplitDisplayText = (int)BaxiBoolean.APL_OFF;
            BaxiCtrlObject.AlwaysUseTotalAmountInExtendedLM = (int)BaxiBoolean.APL_OFF;
            BaxiCtrlObject.PreventLoyaltyFromPurchase= (int)BaxiBoolean.APL_OFF;
            BaxiCtrlObject.UseMultiInstance= (int)BaxiBoolean.APL_OFF;
            BaxiCtrlObject.MsgRouterOn= (int)BaxiBoolean.APL_OFF;
            BaxiCtrlObject.PinByPass= (int)BaxiBoolean.APL_OFF;
            BaxiCtrlObject.EnableStoreBox= (int)BaxiBoolean.APL_OFF;
            BaxiCtrlObject.SplitAcquiring= (int)BaxiBoolean.APL_OFF;
            BaxiCtrlObject.BluetoothTunnel= (int)BaxiBoolean.APL_OFF;

        }

        /// <summary>
        /// Open's integer result is converted so that any nonzero value is true.
        /// </summary>
        private bool OpenBaxiTerminal()
        {
            return Convert.ToBoolean(BaxiCtrlObject.Open());

        }

        /// <summary>
        /// Handlers are attached before Open is called, and they stay attached even when Open
        /// fails, until CloseTerminal or Dispose detaches them.
        /// </summary>
        public bool BaxiPrepareForTransaction()
        {
            SubscribeBaxiControlObjectOnTerminalEvents();
            return OpenBaxiTerminal();
        }

        private void SubscribeBaxiControlObjectOnTerminalEvents()
        {

            BaxiCtrlObject.OnLocalMode += Baxi_OnLocalMode;
            BaxiCtrlObject.OnError += Baxi_OnError;
            BaxiCtrlObject.OnDisplayText += Baxi_OnDisplayText;
            BaxiCtrlObject.OnPrintText += Baxi_OnPrinterText;

        }

        private void UnsubscribeBaxiControlObjectFromTerminalEvents()
        {
            BaxiCtrlObject.OnLocalMode -= Baxi_OnLocalMode;
            BaxiCtrlObject.OnError -= Baxi_OnError;
            BaxiCtrlObject.OnDisplayText -= Baxi_OnDisplayText;
            BaxiCtrlObject.OnPrintText -= Baxi_OnPrinterText;
        }

        /// <summary>
        /// Disposes without calling Close and leaves the reference set, so
        /// IsControlObjectInititalized still returns true afterwards.
        /// </summary>
        public void Dispose()
        {
            if (BaxiCtrlObject != null)
                UnsubscribeBaxiControlObjectFromTerminalEvents();
            BaxiCtrlObject?.Dispose();
        }
    }
}
