/*
 * Attaches and detaches the payment service's handlers on the BAXI, PayPoint and Verifone
 * connection servers. Subscribing always detaches first and then attaches only to servers whose
 * field is not null, so a server that is absent is skipped without error. Detaching uses the same
 * null checks and the same handler set, so the two methods stay symmetric: any handler added in
 * one has to be removed in the other, or it keeps firing after the payment is done.
 */
namespace RentaRa.Services
{
    public partial class TerminalPaymentService
    {
        #region Terminal events

        /// <summary>
        /// Listens to the terminal of this payment (BAXI, PayPoint or Verifone) until its result comes.
        /// </summary>
        private void SubscribeOnTerminalEvents()
        {
            // Removing first keeps a repeated subscribe from attaching a handler twice; removing a
            // handler that was never attached does nothing, while adding one twice would run it
            // twice for each event.
            UnsubscribeConnectionServersFromTerminalEvents();

            // Only a terminal whose connection server exists gets handlers.
            if (baxiConnectionServer != null)
            {
                // Four BAXI events: the result, errors, display text and printer text.
                baxiConnectionServer.OnLocalModeEvent += BaxiResultReceived;
                baxiConnectionServer.OnErrorEvent += BaxiErrorOccured;
                baxiConnectionServer.OnDisplayText += BaxiDebugTextChanged;
                baxiConnectionServer.OnPrinterText += BaxiPrintRequest;
            }

            if (payPointConnectionServer != null)
            {
                // PayPoint reports status and its return through two events.
                payPointConnectionServer.OnStatus += PayPointOnStatus;
                payPointConnectionServer.OnReturn += PayPointOnReturn;
            }

            if (verifoneConnectionServer != null)
            {
                // Verifone raises eight events here, covering connection, print, display,
                // transaction result, login and transaction status.
                verifoneConnectionServer.ConnectionChanged += VerifoneConnectionChanged;
                verifoneConnectionServer.PrintRequest += VerifonePrintRequest;
                verifoneConnectionServer.DisplayRequest += VerifoneDisplayRequest;
                verifoneConnectionServer.TransactionSuccess += VerifoneTransactionSuccess;
                verifoneConnectionServer.TransactionFailure += VerifoneTransactionFailure;
                verifoneConnectionServer.LoginSuccess += VerifoneLoginSuccess;
                verifoneConnectionServer.TransactionStatusSuccess += VerifoneTransactionStatusSuccess;
                verifoneConnectionServer.TransactionStatusFailure += VerifoneTransactionStatusFailure;
            }
        }

        /// <summary>
        /// Stops listening to the terminal once the payment has its result.
        /// </summary>
        private void UnsubscribeConnectionServersFromTerminalEvents()
        {
            // Uses the same null checks as subscribing, so a server that is null is skipped here
            // as well.
            if (baxiConnectionServer != null)
            {
                baxiConnectionServer.OnLocalModeEvent -= BaxiResultReceived;
                baxiConnectionServer.OnErrorEvent -= BaxiErrorOccured;
                baxiConnectionServer.OnDisplayText -= BaxiDebugTextChanged;
                baxiConnectionServer.OnPrinterText -= BaxiPrintRequest;
            }

            if (payPointConnectionServer != null)
            {
                payPointConnectionServer.OnStatus -= PayPointOnStatus;
                payPointConnectionServer.OnReturn -= PayPointOnReturn;
            }

            // Each handler removed here must match one added when subscribing; a handler added
            // there but not removed here keeps receiving events.
            if (verifoneConnectionServer != null)
            {
                verifoneConnectionServer.ConnectionChanged -= VerifoneConnectionChanged;
                verifoneConnectionServer.PrintRequest -= VerifonePrintRequest;
                verifoneConnectionServer.DisplayRequest -= VerifoneDisplayRequest;
                verifoneConnectionServer.TransactionSuccess -= VerifoneTransactionSuccess;
                verifoneConnectionServer.TransactionFailure -= VerifoneTransactionFailure;
                verifoneConnectionServer.LoginSuccess -= VerifoneLoginSuccess;
                verifoneConnectionServer.TransactionStatusSuccess -= VerifoneTransactionStatusSuccess;
                verifoneConnectionServer.TransactionStatusFailure -= VerifoneTransactionStatusFailure;
            }
        }

        #endregion Terminal events
    }
}
