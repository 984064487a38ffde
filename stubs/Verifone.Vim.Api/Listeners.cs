// Stand-in for Verifone's VIM .NET API (Verifone.Vim.Api): the listeners through which the ECR gets the answers.
using Verifone.Vim.Api.DeviceRequests.Display;
using Verifone.Vim.Api.DeviceRequests.Input;
using Verifone.Vim.Api.DeviceRequests.Print;
using Verifone.Vim.Api.Events;
using Verifone.Vim.Api.Results;

namespace Verifone.Vim.Api.Listeners
{
    public interface ITerminalConnectListener
    {
        void OnTerminalConnect(TerminalConnectEvent connectEvent);
    }

    public interface IVimListener
    {
        void OnTerminalReady(TerminalReadyEvent readyEvent);
        void OnVimError(VimErrorEvent errorEvent);
    }

    public interface IDisplayRequestListener
    {
        void OnDisplayRequest(DisplayRequestData displayRequestData);
    }

    public interface IInputRequestListener
    {
        void OnInputRequest(InputRequestData requestData, IInputReceiver inputReceiver);
        void OnInputRequestAborted(InputRequestAbortedData inputRequestAbortedData);
    }

    public interface IPrintRequestListener
    {
        void OnPrintRequest(PrintRequestData requestData, IPrintReceiver printReceiver);
    }

    public interface ITimeoutListener
    {
        void OnTimeout(TimeoutReason timeoutReason);
    }

    // Registered with a terminal's IVimApi: gets the terminal's events and its display, input and print requests.
    public interface IVimApiListener : IDisplayRequestListener, IInputRequestListener, IPrintRequestListener, ITimeoutListener
    {
        void OnConnectionChangedEvent(ConnectionChangedEvent connectionChangedEvent);
        void OnCommunicationErrorEvent(CommunicationErrorEvent communicationErrorEvent);
        void OnCardEvent(CardEvent cardEvent);
        void OnTerminalMaintenanceEvent(MaintenanceEvent maintenanceEvent);
        void OnBarcodeScanEvent(BarcodeScanEvent barcodeScanEvent);
        void OnAccountSearchEvent(AccountSearchEvent accountSearchEvent);
    }

    public interface IResultListener
    {
    }

    public interface ITransactionResultListener : IResultListener
    {
        void OnSuccess(TransactionResult result);
        void OnFailure(TransactionFailureResult result);
    }

    public interface ILoginResultListener : IResultListener
    {
        void OnSuccess(LoginResult result);
        void OnFailure(LoginFailureResult result);
    }

    public interface ILogoutResultListener : IResultListener
    {
        void OnSuccess(LogoutResult result);
        void OnFailure(LogoutFailureResult result);
    }

    public interface IReconciliationResultListener : IResultListener
    {
        void OnSuccess(ReconciliationResult result);
        void OnFailure(ReconciliationFailureResult result);
    }

    public interface IAdminResultListener : IResultListener
    {
        void OnSuccess(AdminResult result);
        void OnFailure(AdminFailureResult result);
    }

    public interface ITransactionStatusResultListener : IResultListener
    {
        void OnSuccess(TransactionStatusResult result);
        void OnFailure(TransactionStatusFailureResult result);
    }

    public interface IPrintResultListener : IResultListener
    {
        void OnSuccess(PrintResult result);
        void OnFailure(PrintFailureResult result);
    }
}
