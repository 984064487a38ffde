/*
 * Delegate types for events around the Verifone Vim API: the terminal API becoming ready,
 * transaction results and status checks, login and logout, errors, printing, connection changes,
 * and display and print requests. Each one takes the sender first and then one or more typed
 * objects from Verifone.Vim.Api, except VimEventHandler, whose args is untyped.
 */
using Verifone.Vim.Api;
using Verifone.Vim.Api.DeviceRequests.Display;
using Verifone.Vim.Api.DeviceRequests.Print;
using Verifone.Vim.Api.Events;
using Verifone.Vim.Api.Results;

namespace RentaRa.Common.Vim
{
    #region Delegates

    /// <summary>
    /// Untyped version: handlers must cast args themselves, and a wrong cast fails only at run
    /// time.
    /// </summary>
    public delegate void VimEventHandler(object sender, object args);

    /// <summary>
    /// Delivers the API instance together with a serial string, so a handler receives both in one
    /// call.
    /// </summary>
    public delegate void VimTerminalApiReadyEventHandler(
        object sender,
        IVimApi terminalApi,
        string ecrSerial);

    /// <summary>
    /// Success carries a PaymentCardInfo instead of a result object, while failure below carries
    /// TransactionFailureResult.
    /// </summary>
    public delegate void VimTransactionSuccessEventHandler(
        object sender,
        PaymentCardInfo paymentInfo);

    public delegate void VimTransactionFailureEventHandler(
        object sender,
        TransactionFailureResult result);

    public delegate void VimErrorEventHandler(
        object sender,
        VimErrorEvent args);

    public delegate void VimPrintingSuccess(
        object sender,
        PrintResult result);

    public delegate void VimPrintingFailure(
        object sender,
        PrintFailureResult result);

    /// <summary>
    /// Carries the full TransactionResult, in contrast to the separate success and failure
    /// delegates above.
    /// </summary>
    public delegate void VimTransactionResultEventHandler(
        object sender,
        TransactionResult result);

    public delegate void TransactionStatusSuccessEventHandler(
        object sender,
        TransactionStatusResult statusResult);

    public delegate void TransactionStatusFailureEventHandler(
        object sender,
        TransactionStatusFailureResult statusResult);

    public delegate void LoginSuccessEventHandler(
        object sender,
        LoginResult result);

    public delegate void LoginFailureEventHandler(
        object sender,
        LoginFailureResult result);

    public delegate void LogoutSuccessEventHandler(
        object sender,
        LogoutResult result);

    public delegate void LogoutFailureEventHandler(
        object sender,
        LogoutFailureResult result);

    public delegate void ConnectionChangedEventHandler(
        object sender,
        ConnectionChangedEvent result);

    public delegate void TerminalConnectEventHandler(
        object sender,
        TerminalConnectEvent args);

    /// <summary>
    /// Passes both the structured request and a plain-text string, so a handler can use either one.
    /// </summary>
    public delegate void DisplayRequestEventHandler(
        object sender,
        DisplayRequestData displayRequestData, string plainTextDisplay);

    /// <summary>
    /// Like the display delegate, it passes the structured request together with a plain-text
    /// string.
    /// </summary>
    public delegate void PrintRequestEventHandler(
        object sender,
        PrintRequestData requestData, string plainTextPrint);

    #endregion
}
