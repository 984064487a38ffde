/*
 * Wraps a payment terminal library so a point-of-sale program can drive one terminal over TCP.
 * InitialiseVim creates and initialises the library object and registers the terminal; once the
 * library reports the terminal ready through OnTerminalReady, its API is stored in terminalApi and
 * announced through TerminalApiReady. Callers can then use Login, the purchase and refund methods,
 * reconciliation, admin, Logout and Abort. Each of these builds a parameter object stamped with
 * PosId and passes this instance as the result listener. Results return through the overloaded
 * OnSuccess and OnFailure methods, and plain-text print requests are forwarded through
 * PrintRequest.
 */
using System;
using System.IO;
using System.Net;
using Verifone.Vim.Api;
using Verifone.Vim.Api.Common;
using Verifone.Vim.Api.Common.Token;
using Verifone.Vim.Api.Configuration;
using Verifone.Vim.Api.Events;
using Verifone.Vim.Api.Listeners;
using Verifone.Vim.Api.Parameters;
using Verifone.Vim.Api.Results;
using Verifone.Vim.Api.TerminalInformation;
using Verifone.Vim.Api.TerminalInformation.TerminalConnection;
using Verifone.Vim.Api.DeviceRequests.Display;
using Verifone.Vim.Api.DeviceRequests.Input;
using Verifone.Vim.Api.DeviceRequests.Print;

namespace PTVerifoneTerminal.PTVerifoneTerminal
{
    /// <summary>
    /// Implements every listener interface itself, so one instance serves as the callback target
    /// for connection, display, input, print and result notifications. The library picks the
    /// OnSuccess or OnFailure overload by the result type it reports.
    /// </summary>
    public class VimObject : ITerminalConnectListener, IVimListener, IVimApiListener, ITransactionResultListener, IInputRequestListener, IDisplayRequestListener, IPrintRequestListener, ITimeoutListener, IResultListener, ILoginResultListener, ILogoutResultListener, IReconciliationResultListener, IAdminResultListener
    {
        /// <summary>
        /// Recomputed on each access from ApplicationPath. The trailing separator makes the result
        /// a folder path: an ApplicationPath of "C:\App" yields "C:\App\VimLog\".
        /// </summary>
        private string logLocation => Path.Combine(ApplicationPath, @"VimLog\");

        /// <summary>
        /// The currency constant is used twice: as the library's default currency and again on
        /// every purchase and refund, so both always agree.
        /// </summary>
        private const VimConnectMode connectMode = VimConnectMode.INTERNET;
        private const VimLogLevel logLevel = VimLogLevel.TRACE;
        private const CurrencyType currencyType = CurrencyType.EUR;

        /// <summary>
        /// Set only in OnTerminalReady from the ready terminal's information, then embedded in the
        /// login's ECR serial, so Login should follow the ready callback.
        /// </summary>
        private string ecrSerial;

        public string ApplicationPath { get; }
        public string PosId { get; }
        public string Version { get; }

        /// <summary>
        /// Stays null until OnTerminalReady assigns it; every command method below calls through
        /// it.
        /// </summary>
        public IVimApi terminalApi;
        public event PrintRequestEventHandler PrintRequest;
        public event VimEventHandler TerminalApiReady;

        public VimObject(string applicationPath, string posId, string version)
        {
            ApplicationPath = applicationPath;
            PosId = posId;
            Version = version;
        }

        /// <summary>
        /// The order matters. The log folder must exist before the config points the library at it.
        /// This object must be registered as listener before Initialise so that no callback is
        /// missed. Only then is the terminal created.
        /// </summary>
        public void InitialiseVim()
        {
            IVim vim = null;
            // A guard only, since Directory.CreateDirectory does nothing for a folder that already
            // exists.
            if (!Directory.Exists(logLocation))
            {
                Directory.CreateDirectory(logLocation);
            }

            try
            {
                // Builds the library configuration from the class constants and the log folder
                // computed above.
                vim = VimFactory.CreateVim(new VimConfig.Builder()
                        .ConnectMode(connectMode)
                        .LogLocation(logLocation)
                        .LogLevel(logLevel)
                        .DefaultCurrency(currencyType)
                        .Build());
            }
            catch (VimConfigException e)
            {
            }

            // Registers this instance for library-level callbacks, including the terminal connect
            // and ready notifications handled below.
            vim.AddVimListener(this);

            try
            {
                vim.Initialise();
            }
            catch (InvalidOperationException e)
            {
                //initialisation was done already
            }

            try
            {
                // Describes the single terminal to create: a fixed serial number plus a TCP
                // endpoint, with the connection initiation and management types set explicitly on
                // the builder.
                TerminalInformation terminalInformation = new TerminalInformation.Builder()
                        .SerialNumber("275-106-017")
                        .TerminalConnection(new TcpTerminalConnection.Builder()
                                .SocketAddress(new IPEndPoint(IPAddress.Parse("172.16.16.43"), 9600))
                                .ConnectionInitiationType(ConnectionInitiationType.CLIENT)
                                .ConnectionManagementType(ConnectionManagementType.ONESHOT)
                                .Build())
                        .Build();

                vim.CreateTerminal(terminalInformation);
            }
            catch (InvalidOperationException e)
            {
            }
            catch (ArgumentException e)
            {
            }
        }

        public void OnTerminalConnect(TerminalConnectEvent connectEvent)
        {
            // Accepts each connecting terminal unconditionally; no terminal is filtered out here.
            connectEvent.AcceptTerminal();
        }

        /// <summary>
        /// Order matters here: the serial is saved before the API is fetched, so login parameters
        /// built after TerminalApiReady fires already carry it. The event passes the API itself as
        /// its argument.
        /// </summary>
        public void OnTerminalReady(TerminalReadyEvent readyEvent)
        {
            Terminal terminal = readyEvent.Terminal;
            ecrSerial = terminal.TerminalInformation.SerialNumber;

            terminalApi = terminal.GetVimApi(this);
            TerminalApiReady?.Invoke(this, terminalApi);
        }

        public void OnConnectionChangedEvent(ConnectionChangedEvent connectionChangedEvent)
        {

        }

        public void OnCommunicationErrorEvent(CommunicationErrorEvent communicationErrorEvent)
        {

        }

        public void OnCardEvent(CardEvent cardEvent)
        {

        }

        public void OnTerminalMaintenanceEvent(MaintenanceEvent maintenanceEvent)
        {

        }

        public void OnBarcodeScanEvent(BarcodeScanEvent barcodeScanEvent)
        {

        }

        public void OnAccountSearchEvent(AccountSearchEvent accountSearchEvent)
        {

        }

        public void OnVimError(VimErrorEvent Event)
        {

        }

        /// <summary>
        /// Walks every display output and extracts text only from plain-text content; outputs in
        /// other formats are passed over.
        /// </summary>
        public void OnDisplayRequest(DisplayRequestData displayRequestData)
        {
            foreach (var displayOutput in displayRequestData.DisplayOutput)
            {
                var deviceType = displayOutput.DeviceType;
                var displayContent = displayOutput.Content;
                if (displayContent.Format == DisplayFormatType.PLAIN_TEXT)
                {
                    string plainTextToDisplay = displayContent.Text.PlainText;
                }
            }
        }

        /// <summary>
        /// Reads the request's input type, device, default string, timeout and length limits, plus
        /// its prompt; only a plain-text prompt has its text extracted.
        /// </summary>
        public void OnInputRequest(InputRequestData requestData, IInputReceiver inputReceiver)
        {
            var inputType = requestData.InputType;
            var deviceType = requestData.DeviceType;
            var defaultInputString = requestData.DefaultInputString;
            var timeout = requestData.TimeoutInSeconds;
            var inputMinLength = requestData.MinLength;
            var inputMaxLength = requestData.MaxLength;

            var displayOutput = requestData.DisplayOutput;
            var deviceType2 = displayOutput.DeviceType;
            var displayContent = displayOutput.Content;
            if (displayContent.Format == DisplayFormatType.PLAIN_TEXT)
            {
                string plainTextToDisplay = displayContent.Text.PlainText;
            }
        }

        public void OnInputRequestAborted(InputRequestAbortedData inputRequestAbortedData)
        {

        }

        /// <summary>
        /// Supports plain text only. Subscribers receive the text first, and PrintSuccess is
        /// reported after they return, so a handler that throws keeps success from being reported.
        /// Any other format is refused at once with PrintFailure.
        /// </summary>
        public void OnPrintRequest(PrintRequestData requestData, IPrintReceiver printReceiver)
        {
            PrintContent content = requestData.Content;
            if (content.Format == PrintFormatType.PLAIN_TEXT)
            {
                string plainTextToPrint = content.Text.PlainText;
                PrintRequest?.Invoke(this, plainTextToPrint);
                printReceiver.PrintSuccess();
            }
            else
            {
                printReceiver.PrintFailure();
            }
        }

        public void OnTimeout(TimeoutReason timeoutReason)
        {

        }


        #region StartTransaction
        /// <summary>
        /// Raised from the TransactionResult and TransactionFailureResult overloads, for purchases
        /// and refunds alike.
        /// </summary>
        public event VimEventHandler TransactionSuccess;
        public event VimEventHandler TransactionFailure;

        #region PurchaseTransaction
        /// <summary>
        /// Returns null if the builder rejects an argument with ArgumentException. The transaction
        /// id text comes from the local time's long time string. That string has one-second
        /// resolution, so two purchases started within the same second share the id text.
        /// </summary>
        private TransactionParameters CreatePurchaseParameters(decimal amount)
        {
            try
            {
                TransactionId transactionId = new TransactionId(DateTime.Now.ToLongTimeString(), DateTime.Now);

                // Asks the terminal to return a POS entry mode token with the purchase result.
                TokenRequest tokenRequest = new TokenRequest.Builder()
                        .Type(TokenType.POSENTRYMODE)
                        .Build();

                TransactionParameters transactionParameters = new TransactionParameters.PurchaseBuilder()
                        .EcrId(PosId)
                        .EcrTransactionId(transactionId)
                        .Amount(amount)
                        .Currency(currencyType)
                        .AddTokenRequest(tokenRequest)
                        .Build();

                return transactionParameters;
            }
            catch (ArgumentException e)
            {
                return null;
            }
        }
        #endregion

        #region RefundTransaction
        /// <summary>
        /// Uses the same id scheme and null-on-ArgumentException rule as the purchase parameters,
        /// but adds no token request.
        /// </summary>
        private TransactionParameters CreateRefundParameters(decimal amount)
        {
            try
            {
                TransactionId transactionId = new TransactionId(DateTime.Now.ToLongTimeString(), DateTime.Now);

                TransactionParameters transactionParameters = new TransactionParameters.RefundBuilder()
                        .EcrId(PosId)
                        .EcrTransactionId(transactionId)
                        .Amount(amount)
                        .Currency(currencyType)
                        .Build();

                return transactionParameters;
            }
            catch (ArgumentException e)
            {
                return null;
            }
        }
        #endregion

        /// <summary>
        /// Needs terminalApi to have been set by OnTerminalReady; this instance receives the
        /// outcome through OnSuccess(TransactionResult) or OnFailure(TransactionFailureResult).
        /// </summary>
        public void StartPurchaseTransaction(decimal amount)
        {
            var transactionParameters = CreatePurchaseParameters(amount);
            terminalApi.StartTransaction(transactionParameters, this);
        }

        /// <summary>
        /// Same flow as a purchase, differing only in the refund parameters.
        /// </summary>
        public void StartRefundTransaction(decimal amount)
        {
            var transactionParameters = CreateRefundParameters(amount);
            terminalApi.StartTransaction(transactionParameters, this);
        }

        /// <summary>
        /// Forwards the library's result object unchanged to TransactionSuccess subscribers.
        /// </summary>
        public void OnSuccess(TransactionResult result)
        {
            TransactionSuccess?.Invoke(this, result);
        }

        public void OnFailure(TransactionFailureResult result)
        {
            TransactionFailure?.Invoke(this, result);
        }
        #endregion

        #region Login
        /// <summary>
        /// Identifies this till by PosId and Version, prefixes the terminal serial saved in
        /// OnTerminalReady, declares seven ECR capabilities and requests English. Returns null on
        /// ArgumentException.
        /// </summary>
        private LoginParameters CreateLoginParameters()
        {
            try
            {
                return new LoginParameters.Builder()
                        .EcrId(PosId)
                        .SoftwareManufacturer("Verifone")
                        .SoftwareName("VimApp")
                        .SoftwareVersion(Version)
                        .EcrSerial("MyGlobalUniqueEcrID: " + ecrSerial)
                        .AddEcrCapability(EcrCapabilitiesType.TOKEN)
                        .AddEcrCapability(EcrCapabilitiesType.SERVICE_IDENTIFICATION)
                        .AddEcrCapability(EcrCapabilitiesType.OFFLINE_STATUS)
                        .AddEcrCapability(EcrCapabilitiesType.DCC)
                        .AddEcrCapability(EcrCapabilitiesType.RECNCILIATION)
                        .AddEcrCapability(EcrCapabilitiesType.GET_CARD_DATA)
                        .AddEcrCapability(EcrCapabilitiesType.PARTIAL_APPROVAL)
                        .EcrLanguage(LanguageType.ENGLISH)
                        .Build();
            }
            catch (ArgumentException exception)
            {
                return null;
            }

        }

        /// <summary>
        /// Depends on OnTerminalReady for both terminalApi and the serial inside the login
        /// parameters.
        /// </summary>
        public void Login()
        {
            var loginParameters = CreateLoginParameters();
            terminalApi.Login(loginParameters, this);
        }

        /// <summary>
        /// Login and logout results reach these handlers but raise no events, so callers are not
        /// told the outcome.
        /// </summary>
        public void OnSuccess(LoginResult result)
        {

        }

        public void OnFailure(LoginFailureResult result)
        {

        }
        #endregion

        #region Logout
        /// <summary>
        /// Carries only PosId; returns null if the builder throws ArgumentException.
        /// </summary>
        private LogoutParameters CreateLogoutParameters()
        {
            try
            {
                return new LogoutParameters.Builder()
                        .EcrId(PosId)
                        .Build();
            }
            catch (ArgumentException exc)
            {
                return null;
            }
        }

        public void Logout()
        {
            var logoutParams = CreateLogoutParameters();
            terminalApi.Logout(logoutParams, this);
        }

        public void OnSuccess(LogoutResult result)
        {

        }

        public void OnFailure(LogoutFailureResult result)
        {

        }
        #endregion

        #region StartReconciliation
        public event VimEventHandler ReconciliationSuccess;
        public event VimEventHandler ReconciliationFailure;

        /// <summary>
        /// Requests a CLOSE reconciliation for PosId; returns null on ArgumentException.
        /// </summary>
        private ReconciliationParameters CreateReconciliationParameters()
        {
            try
            {

                return new ReconciliationParameters.Builder()
                        .EcrId(PosId)
                        .ReconciliationType(ReconciliationType.CLOSE)
                        .Build();
            }
            catch (ArgumentException exception)
            {
                return null;
            }
        }

        public void StartReconciliation()
        {
            var reconciliationParameters = CreateReconciliationParameters();
            terminalApi.StartReconciliation(reconciliationParameters, this);
        }

        /// <summary>
        /// Reconciliation results are forwarded unchanged to the matching events.
        /// </summary>
        public void OnSuccess(ReconciliationResult result)
        {
            ReconciliationSuccess?.Invoke(this, result);
        }

        public void OnFailure(ReconciliationFailureResult result)
        {
            ReconciliationFailure?.Invoke(this, result);
        }
        #endregion

        #region StartAdmin
        public event VimEventHandler AdminSuccess;
        public event VimEventHandler AdminFailure;

        /// <summary>
        /// Only the service identification varies between admin requests; PosId is always added.
        /// </summary>
        private AdminParameters CreateAdminParameters(ServiceIdentificationType serviceIdentificationType)
        {
            try
            {
                return new AdminParameters.Builder()
                        .EcrId(PosId)
                        .ServiceIdentification(serviceIdentificationType)
                        .Build();
            }
            catch (ArgumentException exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Shared by PrintZReport and AcquirerReconciliation; results arrive at the AdminResult and
        /// AdminFailureResult overloads.
        /// </summary>
        private void StartAdmin(ServiceIdentificationType serviceIdentificationType)
        {
            var adminParameters = CreateAdminParameters(serviceIdentificationType);
            terminalApi.StartAdmin(adminParameters, this);
        }

        public void PrintZReport()
        {
            StartAdmin(ServiceIdentificationType._04);
        }

        public void AcquirerReconciliation()
        {
            StartAdmin(ServiceIdentificationType.ACQUIRER);
        }

        public void OnSuccess(AdminResult adminResult)
        {
            AdminSuccess?.Invoke(this, adminResult);
        }

        public void OnFailure(AdminFailureResult result)
        {
            AdminFailure?.Invoke(this, result);
        }
        #endregion

        #region Abort

        /// <summary>
        /// Unlike the other commands, it builds its parameters inline without a try block and
        /// passes no listener, so no result callback is registered for the abort.
        /// </summary>
        public void Abort()
        {
            var abortParameters = new AbortParameters.Builder()
                    .EcrId(PosId)
                    .Build();
            terminalApi.Abort(abortParameters);
        }
        #endregion
    }
}
