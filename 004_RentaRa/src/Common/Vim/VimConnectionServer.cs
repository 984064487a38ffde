/*
 * Bridges the point-of-sale app to card terminals through the VIM library, with the ECR acting as
 * connection server. InitialiseVim builds the server and registers this instance for connection
 * and VIM events; CreateTerminal then adds a terminal by serial and IP. When a terminal is ready,
 * its IVimApi is handed to subscribers, who pass it back into the purchase, refund, status, login,
 * logout, reconciliation, admin and print methods. Each of those calls passes this instance as the
 * result listener, so replies arrive in the matching OnSuccess or OnFailure overload and are
 * re-raised as events. Terminal prompts for passwords, text or confirmation are answered through
 * modal WPF dialogs on the UI thread.
 */
using RentaRa.Common.Enums;
using RentaRa.ViewModel.ViewModel;
using RentaRa.Views.UserControls;
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using Verifone.Vim.Api;
using Verifone.Vim.Api.Common;
using Verifone.Vim.Api.Common.Content;
using Verifone.Vim.Api.Common.Token;
using Verifone.Vim.Api.Configuration;
using Verifone.Vim.Api.DeviceRequests.Display;
using Verifone.Vim.Api.DeviceRequests.Input;
using Verifone.Vim.Api.DeviceRequests.Print;
using Verifone.Vim.Api.Events;
using Verifone.Vim.Api.Listeners;
using Verifone.Vim.Api.Parameters;
using Verifone.Vim.Api.Results;
using Verifone.Vim.Api.TerminalInformation;
using Verifone.Vim.Api.TerminalInformation.TerminalConnection;

namespace RentaRa.Common.Vim
{
    /// <summary>
    /// Implements every listener interface the VIM calls need so one object can be passed as the
    /// listener everywhere; callbacks are translated into the public events below, and a callback
    /// with no subscriber is dropped silently because each raise uses the null-conditional
    /// operator.
    /// </summary>
    public class VimConnectionServer : ITerminalConnectListener, IVimListener, IVimApiListener, ITransactionResultListener, IInputRequestListener, IDisplayRequestListener, IPrintRequestListener, ITimeoutListener, IResultListener, ILoginResultListener, ILogoutResultListener, IReconciliationResultListener, IAdminResultListener, ITransactionStatusResultListener, IPrintResultListener, IPrintReceiver
    {
        /// <summary>
        /// Supplies dialog titles and prompt texts by key, each with a fallback string that is used
        /// when the key has no entry.
        /// </summary>
        private LanguageDataViewModel _langDataVM = new LanguageDataViewModel();

        /// <summary>
        /// Recomputed on every access; with an ApplicationPath of C:\App this yields
        /// C:\App\VimLog\, the folder that InitialiseVim creates and hands to the VIM
        /// configuration.
        /// </summary>
        private string logLocation => Path.Combine(ApplicationPath, "VimLog\\");


        #region Events
        public event VimTransactionResultEventHandler TransactionSuccess;
        public event VimTransactionFailureEventHandler TransactionFailure;
        public event VimTerminalApiReadyEventHandler TerminalApiReady;
        public event DisplayRequestEventHandler DisplayRequest;
        public event ConnectionChangedEventHandler ConnectionChanged;
        public event TerminalConnectEventHandler TerminalConnect;
        public event PrintRequestEventHandler PrintRequest;
        public event VimErrorEventHandler ErrorEvent;
        public event LoginFailureEventHandler LoginFailure;
        public event LoginSuccessEventHandler LoginSuccess;
        public event LogoutFailureEventHandler LogoutFailure;
        public event LogoutSuccessEventHandler LogoutSuccess;
        public event VimEventHandler ReconciliationSuccess;
        public event VimEventHandler ReconciliationFailure;
        public event VimEventHandler AdminSuccess;
        public event VimEventHandler AdminFailure;
        public event TransactionStatusSuccessEventHandler TransactionStatusSuccess;
        public event TransactionStatusFailureEventHandler TransactionStatusFailure;
        public event VimPrintingSuccess PrintingSuccess;
        public event VimPrintingFailure PrintingFailure;
        #endregion Events

        #region Fields and Properties

        // Logging level
        private const VimLogLevel logLevel = VimLogLevel.DEBUG;

        // Default currency
        private const CurrencyType currencyType = CurrencyType.GBP;

        // Max number of terminals (e.g. if our POS will support multiple terminals)
        private const int maxNumberOfConnectedTerminals = 10;

        // Default language - sent to terminal during login
        private const LanguageType languageType = LanguageType.UK_EN;

        // Connect mode - ECR must be server...
        private const VimConnectMode connectMode = VimConnectMode.SERVER;
        private string ApplicationPath => ApplicationVariables.ApplicationPath;
        /// <summary>
        /// Sent as the ECR id on transactions, status queries, aborts, login, reconciliation and
        /// admin requests; Logout is the exception, because it takes its id from its caller.
        /// </summary>
        private string PosId => PosHandler.PosId.ToString();
        /// <summary>
        /// Null when PosHandler has no previous version, in which case login parameters are built
        /// with a null software version.
        /// </summary>
        private string Version => PosHandler.PreviousAppVersion?.ToString();
        /// <summary>
        /// Assigned only by InitialiseVim; CreateTerminal dereferences it, so InitialiseVim must
        /// have run first.
        /// </summary>
        private IVim ConnectionServer { get; set; }
        public IVimApi VimApi { get; set; }
        private RentaRa.Common.Enums.EnumTerminalStatus _integratedVerifoneStatus;
        /// <summary>
        /// Every set, even to the same value, runs StatusChanged, which may clear ErrorMessage.
        /// </summary>
        public RentaRa.Common.Enums.EnumTerminalStatus IntegratedVerifoneStatus
        {
            get { return _integratedVerifoneStatus; }
            set
            {
                _integratedVerifoneStatus = value;
                StatusChanged();
            }
        }
        public RentaRa.Common.Enums.EnumTerminalPrintingStatus IntegratedVerifonePrintingStatus { get; set; }

        /// <summary>
        /// Clears ErrorMessage for any status other than Error; setting Error keeps whatever
        /// message is already stored, so callers set the message and the Error status in either
        /// order without losing it.
        /// </summary>
        private void StatusChanged()
        {
            if (IntegratedVerifoneStatus != RentaRa.Common.Enums.EnumTerminalStatus.Error)
                ErrorMessage = string.Empty;
        }
        public string ErrorMessage { get; set; }
        #endregion Fields and Properties

        #region Constructor
        /// <summary>
        /// With isIntegrated true, no VIM server is created here, and the caller must invoke
        /// InitialiseVim before creating terminals; with the default false, construction creates
        /// and initialises the server straight away.
        /// </summary>
        public VimConnectionServer(bool isIntegrated = false)
        {

            if (!isIntegrated)
            {
                InitialiseVim();
            }
        }
        #endregion Constructor

        #region Methods for VimConnectionServer class
        /*
            This function creates a connection server
                - set connect mode
                - set log location and level
                - initialise the vim object
         */
        public void InitialiseVim()
        {
            // The log folder is created before the configuration is built so the path given to
            // LogLocation exists on disk.
            if (!Directory.Exists(logLocation))
                Directory.CreateDirectory(logLocation);

            try
            {
                // Configures server connect mode, DEBUG logging, GBP as default currency and up to
                // ten connected terminals, all taken from the constants above.
                ConnectionServer = VimFactory.CreateVim(new VimConfig.Builder()
                                                                     .ConnectMode(connectMode)
                                                                     .LogLocation(logLocation)
                                                                     .LogLevel(logLevel)
                                                                     .DefaultCurrency(currencyType)
                                                                     .MaxNumberOfConnectedTerminals(maxNumberOfConnectedTerminals)
                                                                     .Build());
            }
            catch (VimConfigException ex)
            {
            }

            // Register for connection events
            ConnectionServer.SetTerminalConnectListener(this);

            // Register for VIM events
            ConnectionServer.AddVimListener(this);

            // Initialise server first
            try
            {
                // Both listeners are registered before Initialise runs, so connection and VIM
                // events raised after initialisation are routed to this instance.
                ConnectionServer.Initialise();
            }
            catch (InvalidOperationException ex)
            {
                // Depending on the workflow of the terminal connection you are trying to achieve you might 
                // want to add some handling of this exception
            }
        }

        /*
            This function creates a terminal
                - create TerminalInformation with the serial code and the ip address
         */
        public void CreateTerminal(string serialNumber, string ip)
        {
            // A null ip makes IPAddress.Parse throw ArgumentNullException, which the
            // ArgumentException catch absorbs; malformed text raises FormatException, which is not
            // an ArgumentException and so reaches the caller.
            try
            {
                TerminalInformation terminalInformation = new TerminalInformation.Builder()
                                                                                .SerialNumber(serialNumber)
                                                                                .TerminalConnection(new TcpTerminalConnection.Builder()
                                                                                .SocketAddress(new IPEndPoint(IPAddress.Parse(ip), 9600))
                                                                                .ConnectionInitiationType(ConnectionInitiationType.WE_INITIATE)
                                                                                .ConnectionManagementType(ConnectionManagementType.AUTOMATIC)
                                                                                .Build())
                                                                                .Build();
                // Registration only; the usable API arrives later through OnTerminalReady.
                ConnectionServer.CreateTerminal(terminalInformation);
            }
            catch (InvalidOperationException ex)
            {
                // Depending on the workflow of the terminal connection you are trying to achieve you might 
                // want to add some handling of this exception
            }
            catch (System.ArgumentException ex)
            {

            }
        }

        /// <summary>
        /// Every connect request is accepted before subscribers hear of it, so a TerminalConnect
        /// handler cannot veto the connection.
        /// </summary>
        public void OnTerminalConnect(TerminalConnectEvent Event)
        {
            // We will just accept the terminal connect request blindly - This would probably be where you would
            // check the "name" of the terminal and see if it exists in an app database, before authorising the connection request
            Event.AcceptTerminal();

            TerminalConnect?.Invoke(this, Event);
        }

        /// <summary>
        /// Fires once the terminal is usable: the terminal's API is obtained with this instance
        /// registered as its API listener, then passed with the serial number to TerminalApiReady
        /// subscribers, who must keep it for later calls because this class does not.
        /// </summary>
        public void OnTerminalReady(TerminalReadyEvent readyEvent)
        {
            Terminal terminal = readyEvent.Terminal;
            string serialNumber = terminal.TerminalInformation.SerialNumber;
            AppLog.Info("Terminal Id logging: " + terminal.TerminalInformation.TerminalId + ", " + terminal.TerminalInformation.ToString());

            // We need to obtain the IVimApi from the Terminal which is used to control allowable VIM events like
            // payment and config as well as settlement.  We register for IVimApiListener events on the IVimApi instance
            IVimApi terminalApi = terminal.GetVimApi(this);

            TerminalApiReady?.Invoke(this, terminalApi, serialNumber);
        }

        public void OnVimError(VimErrorEvent Event)
        {
            ErrorEvent?.Invoke(this, Event);
        }

        public void OnConnectionChangedEvent(ConnectionChangedEvent connectionChangedEvent)
        {
            ConnectionChanged?.Invoke(this, connectionChangedEvent);
        }

        /// <summary>
        /// Communication errors, card, maintenance, barcode and account-search events are only
        /// written to the application log; no event is raised for them.
        /// </summary>
        public void OnCommunicationErrorEvent(CommunicationErrorEvent communicationErrorEvent)
        {
            AppLog.Info($@"Terminal Not Implemented CommunicationErrorEvent Type = {communicationErrorEvent.Type}");
        }

        public void OnCardEvent(CardEvent cardEvent)
        {
            AppLog.Info($@"Terminal Not Implemented OnCardEvent ");
        }

        public void OnTerminalMaintenanceEvent(MaintenanceEvent maintenanceEvent)
        {
            AppLog.Info($@"Terminal Not Implemented OnTerminalMaintenanceEvent ");
        }

        public void OnBarcodeScanEvent(BarcodeScanEvent barcodeScanEvent)
        {
            AppLog.Info($@"Terminal Not Implemented OnBarcodeScanEvent ");
        }

        public void OnAccountSearchEvent(AccountSearchEvent accountSearchEvent)
        {
            AppLog.Info($@"Terminal Not Implemented OnAccountSearchEvent ");
        }

        /// <summary>
        /// Answers a terminal prompt synchronously: Dispatcher.Invoke blocks until the modal dialog
        /// closes on the UI thread, so inputText is filled in before it is checked, and exactly one
        /// of InputText, InputCancel or InputConfirmation goes back to the receiver on each path.
        /// </summary>
        public void OnInputRequest(InputRequestData requestData, IInputReceiver inputReceiver)
        {
            InputRequestType inputType = requestData.InputType;
            DisplayContent content = requestData.DisplayOutput.Content;
            ContentText contentText = content.Text;
            string inputText = String.Empty;
            switch (inputType)
            {
                case InputRequestType.PASSWORD:
                    {
                        // The dialog must be created on the UI thread, since this callback is not
                        // assumed to run there.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            var pwdDialog = new UcInputPasswordBox(_langDataVM.GetLangDictValue("ApplicationTitle", "SelviNix"), _langDataVM.GetLangDictValue("VerifonePasswordOnReturn", "Please enter the terminal's user password. Same password as you use when you enter the terminal's menu."));
                            if (pwdDialog.ShowDialog() == true)
                            {
                                inputText = pwdDialog.Password;
                            }
                        });

                        // An empty password and a dismissed dialog both end as InputCancel, so the
                        // terminal cannot receive an empty string as a password.
                        if (!String.IsNullOrEmpty(inputText))
                        {
                            inputReceiver.InputText(inputText);
                        }
                        else
                        {
                            inputReceiver.InputCancel();
                        }
                        break;
                    }
                case InputRequestType.SIMPLE_TEXT:
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            // The terminal's own prompt text is shown as the dialog message.
                            var terminalDialog = new UcInputBox(_langDataVM.GetLangDictValue("ApplicationTitle", "SelviNix"), contentText.PlainText, String.Empty, false, "", 15, true, true, ValidationType.None);
                            if (terminalDialog.ShowDialog() == true)
                            {
                                // The answer is taken only when the dialog reports its OK text as
                                // "ok" and has non-blank content; for example "  1234 " is sent as
                                // "1234", while "   " leads to InputCancel.
                                if (terminalDialog.OkText == "ok" && !string.IsNullOrWhiteSpace(terminalDialog.Answer.Trim()))
                                {
                                    inputText = terminalDialog.Answer.Trim();
                                }
                            }
                        });

                        if (!String.IsNullOrEmpty(inputText))
                        {
                            inputReceiver.InputText(inputText);
                        }
                        else
                        {
                            inputReceiver.InputCancel();
                        }
                        break;
                    }
                case InputRequestType.EXIT_CONFIRMATION:
                    {
                        // Starts as YES so a dialog closed with false or null sends YES; only a
                        // true dialog result sends NO.
                        ConfirmType confirmationResult = ConfirmType.YES;
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            var terminalDialog1 = new ucQuestionMessageBox(_langDataVM.GetLangDictValue("ApplicationTitle", "SelviNix"), contentText.PlainText, _langDataVM.GetLangDictValue("btnOk", "Ok"), _langDataVM.GetLangDictValue("btnCancel", "Cancel"), false, "", true, "", "");
                            confirmationResult = terminalDialog1.ShowDialog() == true ? ConfirmType.NO : ConfirmType.YES;
                        });
                        inputReceiver.InputConfirmation(confirmationResult);
                        break;
                    }
                // Any other input type is cancelled at once so the terminal is not left waiting
                // for an answer.
                default:
                    {
                        // We don't know the InputRequestType!!
                        inputReceiver.InputCancel();
                        break;
                    }
            }
        }

        public void OnInputRequestAborted(InputRequestAbortedData requestAbortedData)
        {
            // Describes an input request that have been aborted (Abort-method invoked) by client.
            AppLog.Info($@"Terminal Not Implemented OnInputRequestAborted ");
        }

        /// <summary>
        /// Plain-text content is raised through PrintRequest and then acknowledged with
        /// PrintSuccess; because subscribers run synchronously first, an exception in a handler
        /// prevents the acknowledgement. Any other format is refused with PrintFailure.
        /// </summary>
        public void OnPrintRequest(PrintRequestData requestData, IPrintReceiver printReceiver)
        {
            PrintContent printContent = requestData.Content;
            if (printContent.Format == PrintFormatType.PLAIN_TEXT)
            {
                // Verifone already sends adapted content based on the terminal printer size, so this seems to work as is.
                // We could adapt it using the printContent.Width, printContent.HandlingInstruction, printContent.Justification or printContent.Weight if required
                var reportText = printContent.Text.PlainText;
                PrintRequest?.Invoke(this, requestData, reportText);
                // Let the terminal know we handled the print request
                printReceiver.PrintSuccess();
            }
            else
            {
                printReceiver.PrintFailure();
            }
        }

        /// <summary>
        /// These two members satisfy IPrintReceiver and do nothing when called.
        /// </summary>
        public void PrintFailure()
        {
        }

        public void PrintSuccess()
        {
        }

        /// <summary>
        /// The VIM print call runs on a thread-pool thread and is awaited; only after it returns is
        /// the status set to Busy, which also clears ErrorMessage through StatusChanged. The
        /// outcome arrives later in OnSuccess(PrintResult) or OnFailure(PrintFailureResult).
        /// </summary>
        public async Task StartTerminalPrint(IVimApi terminalApi, PrintParameters printParameters)
        {
            await Task.Run(() =>
            {
                terminalApi.StartTerminalPrint(printParameters, this);
            });
            IntegratedVerifoneStatus = RentaRa.Common.Enums.EnumTerminalStatus.Busy;
        }

        public void OnSuccess(PrintResult result)
        {
            PrintingSuccess?.Invoke(this, result);
        }

        /// <summary>
        /// The failure result is forwarded unchanged; the error code and additional reason read
        /// here are not passed on separately.
        /// </summary>
        public void OnFailure(PrintFailureResult result)
        {
            var errorCode = result.Error;
            var additionalInfo = result.AdditionalReason;
            // 2) Additional Error Address - 0017 - 04AD - Can't Connect to the printer
            // 4) Unexpected Terminal Error - 0017 - 04AD - Printer print failure
            // Even with the errors  - RC comes through as Success 
            // and OnSuccess(event Call the print receiver and all is good!)
            PrintingFailure?.Invoke(this, result);
        }
        /// <summary>
        /// DisplayRequest can fire several times per request, once per plain-text output, and each
        /// time carries the whole request data with that one output's text; outputs in other
        /// formats are skipped without notice.
        /// </summary>
        public void OnDisplayRequest(DisplayRequestData displayRequestData)
        {
            foreach (DisplayOutput displayOutput in displayRequestData.DisplayOutput)
            {
                DisplayContent displayContent = displayOutput.Content;

                // note we will only receive PLAIN_TEXT format - use of TextItem not supported
                if (displayContent.Format == DisplayFormatType.PLAIN_TEXT)
                {
                    ContentText targetText = displayContent.Text;
                    DisplayRequest?.Invoke(this, displayRequestData, targetText.PlainText);
                }
            }
        }

        public void OnTimeout(TimeoutReason reason)
        {
            AppLog.Info($@"Terminal Not Implemented OnTimeout ");
        }
        /// <summary>
        /// The built parameters are returned through the out argument so the caller can keep the
        /// transaction id; if building fails, the null result is still passed to StartTransaction.
        /// </summary>
        public void StartRefundTransaction(IVimApi terminalApi, decimal amount, out TransactionParameters transactionParameters)
        {
            transactionParameters = CreateRefundParameters(amount);
            terminalApi.StartTransaction(transactionParameters, this);
        }
        /// <summary>
        /// The amount is made positive, so -12.50 and 12.50 both request a refund of 12.50; any
        /// ArgumentException from the builder yields null.
        /// </summary>
        private TransactionParameters CreateRefundParameters(decimal amount)
        {
            try
            {
                // The ECR transaction id text is the current culture's long time string, for
                // example 2:05:09 PM under en-US, so two transactions started in the same second
                // carry the same id text.
                var transactionId = new TransactionId(DateTime.Now.ToLongTimeString(), DateTime.Now);

                var tb = new TransactionParameters.RefundBuilder()
                                                .EcrId(PosId)
                                                .EcrTransactionId(transactionId)
                                                .Amount(Math.Abs(amount))
                                                .Currency(currencyType);
                return tb.Build();
            }
            catch (System.ArgumentException ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Mirrors the refund path; the amount is passed as given, with no sign adjustment.
        /// </summary>
        public void StartPurchaseTransaction(IVimApi terminalApi, decimal amount, out TransactionParameters transactionParameters)
        {
            transactionParameters = CreatePurchaseParameters(amount);
            terminalApi.StartTransaction(transactionParameters, this);
        }
        /// <summary>
        /// Adds a TOKENIZE token request to each purchase, so the terminal is asked for a card
        /// token with the payment.
        /// </summary>
        private TransactionParameters CreatePurchaseParameters(decimal amount)
        {
            try
            {
                var transactionId = new TransactionId(DateTime.Now.ToLongTimeString(), DateTime.Now);
                // Request a token if required
                TokenRequest tokenRequest = new TokenRequest.Builder()
                    .Type(TokenType.TOKENIZE)
                    .Build();

                var tb = new TransactionParameters.PurchaseBuilder()
                                                .EcrId(PosId)
                                                .EcrTransactionId(transactionId)
                                                .Amount(amount)
                                                .Currency(currencyType)
                                                .AddTokenRequest(tokenRequest);
                return tb.Build();
            }
            catch (System.ArgumentException ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Purchase and refund results both arrive in these two overloads, since both start with
        /// this instance as listener.
        /// </summary>
        public void OnSuccess(TransactionResult result)
        {
            TransactionSuccess?.Invoke(this, result);
        }

        public void OnFailure(TransactionFailureResult result)
        {
            TransactionFailure?.Invoke(this, result);
        }

        /// <summary>
        /// Queries the status of an earlier transaction identified by its service id; the reply
        /// comes back through the TransactionStatusResult overloads.
        /// </summary>
        public void TransactionStatus(IVimApi terminalApi, string orgTransactionServiceId)
        {
            TransactionStatusParameters statusParameters;
            statusParameters = CreateTransactionStatusParameters(TransactionStatusType.TRANSACTION, orgTransactionServiceId);
            terminalApi.TransactionStatus(statusParameters, this);
        }

        /// <summary>
        /// Public so callers can build status parameters of other status types themselves; returns
        /// null if the builder throws ArgumentException.
        /// </summary>
        public TransactionStatusParameters CreateTransactionStatusParameters(TransactionStatusType orgTransactionType, string orgTransactionServiceId)
        {
            try
            {
                return new TransactionStatusParameters.Builder()
                                                      .EcrId(PosId)
                                                      .ReferenceServiceId(orgTransactionServiceId)
                                                      .TransactionStatusType(orgTransactionType)
                                                      .Build();
            }
            catch (ArgumentException ex)
            {
                return null;
            }
        }
        public void OnSuccess(TransactionStatusResult statusResult)
        {
            TransactionStatusSuccess?.Invoke(this, statusResult);
        }

        public void OnFailure(TransactionStatusFailureResult statusResult)
        {
            TransactionStatusFailure?.Invoke(this, statusResult);
        }
        /// <summary>
        /// The abort parameters carry only the ECR id; a null api makes this a no-op.
        /// </summary>
        public void Abort(IVimApi api)
        {
            // ECR aborting a transaction (with id of transaction to abort)
            AbortParameters abortParameters = new AbortParameters.Builder()
                .EcrId(PosId)
                .Build();

            api?.Abort(abortParameters);
        }
        /// <summary>
        /// Unlike Logout, api is dereferenced without a null check, so a null api throws
        /// NullReferenceException here.
        /// </summary>
        public void Login(IVimApi api, string ecr)
        {
            var loginParams = CreateLoginParameters(ecr);
            // Login and register a listener for the response
            api.Login(loginParams, this);
        }
        /// <summary>
        /// Declares the ECR's printer line length as 42 and advertises purchase, refund, printing,
        /// transaction status, card request, multiple transactions and limited admin as
        /// capabilities; the ecr argument becomes the ECR serial.
        /// </summary>
        private LoginParameters CreateLoginParameters(string ecr)
        {
            try
            {
                return new LoginParameters.Builder()
                .EcrId(PosId)
                .SoftwareManufacturer("Jaltanex")
                .SoftwareName("SelviNix")
                .SoftwareVersion(Version)
                .EcrSerial(ecr)
                .EcrPrinterLineLength(42)
                .AddEcrCapability(EcrCapabilitiesType.PURCHASE)
                .AddEcrCapability(EcrCapabilitiesType.REFUND)
                .AddEcrCapability(EcrCapabilitiesType.PRINTING)
                .AddEcrCapability(EcrCapabilitiesType.TRANSACTION_STATUS)
                .AddEcrCapability(EcrCapabilitiesType.CARD_REQUEST)
                .AddEcrCapability(EcrCapabilitiesType.MULTIPLE_TRANSACTIONS)
                .AddEcrCapability(EcrCapabilitiesType.LIMITED_ADMIN)
                .EcrLanguage(languageType)
                .Build();
            }
            catch (ArgumentException ex)
            {
                return null;
            }
        }

        /// <summary>
        /// The terminal's reported printer line length is stored in ApplicationVariables before
        /// subscribers are notified, so LoginSuccess handlers can already read it.
        /// </summary>
        public void OnSuccess(LoginResult result)
        {
            int lineLength = result.TerminalPrinterLineLength;
            AppLog.Info("Terminal line length :" + lineLength);
            ApplicationVariables.IntegratedVerifonePrinterLength = lineLength;
            LoginSuccess?.Invoke(this, result);
        }

        public void OnFailure(LoginFailureResult result)
        {
            LoginFailure?.Invoke(this, result);
        }

        private LogoutParameters CreateLogoutParameters(string ecrId)
        {
            try
            {
                return new LogoutParameters.Builder().EcrId(ecrId).Build();
            }
            catch (ArgumentException ex)
            {
                return null;
            }
        }
        /// <summary>
        /// Logs out under the caller's ecrId, not PosId; a null api skips the call.
        /// </summary>
        public void Logout(IVimApi api, string ecrId)
        {
            LogoutParameters logoutParams = CreateLogoutParameters(ecrId);
            // Logout and register a listener for the response
            api?.Logout(logoutParams, this);
        }

        public void OnSuccess(LogoutResult result)
        {
            LogoutSuccess?.Invoke(this, result);
        }

        public void OnFailure(LogoutFailureResult result)
        {
            LogoutFailure?.Invoke(this, result);
        }

        /// <summary>
        /// Requests a STATIC reconciliation under PosId; returns null if the builder throws
        /// ArgumentException.
        /// </summary>
        private ReconciliationParameters CreateReconciliationParameters()
        {
            try
            {
                return new ReconciliationParameters
                                    .Builder().EcrId(PosId)
                                    .ReconciliationType(ReconciliationType.STATIC)
                                    .Build();
            }
            catch (ArgumentException ex)
            {
                return null;
            }
        }

        /// <summary>
        /// A null api skips the call; the result arrives in the ReconciliationResult overloads.
        /// </summary>
        public void StartReconciliation(IVimApi api)
        {
            ReconciliationParameters reconciliationParams = CreateReconciliationParameters();
            api?.StartReconciliation(reconciliationParams, this);
        }

        public void OnSuccess(ReconciliationResult result)
        {
            ReconciliationSuccess?.Invoke(this, result);
        }

        public void OnFailure(ReconciliationFailureResult result)
        {
            ReconciliationFailure?.Invoke(this, result);
        }
        #endregion Methods for VimConnectionServer class

        #region Admin methods
        private AdminParameters CreateAdminParameters(ServiceIdentificationType serviceIdentificationType)
        {
            try
            {
                return new AdminParameters.Builder().EcrId(PosId).ServiceIdentification(serviceIdentificationType).Build();
            }
            catch (System.ArgumentException ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Shared by the three admin actions below; each differs only in its service identification
        /// type, and all of their results arrive in the AdminResult overloads.
        /// </summary>
        private void StartAdmin(IVimApi api, ServiceIdentificationType serviceIdentificationType)
        {
            AdminParameters adminParams = CreateAdminParameters(serviceIdentificationType);
            api?.StartAdmin(adminParams, this);
        }

        public void PrintZReport(IVimApi api)
        {
            StartAdmin(api, ServiceIdentificationType.PRINT_Z_REPORT);
        }
        public void AcquirerReconciliation(IVimApi api)
        {
            StartAdmin(api, ServiceIdentificationType.ACQUIRER_RECONCILIATION);
        }
        public void PrintLastReceipt(IVimApi api)
        {
            StartAdmin(api, ServiceIdentificationType.PRINT_LAST_RECEIPT);
        }

        public void OnSuccess(AdminResult adminResult)
        {
            AdminSuccess?.Invoke(this, adminResult);
        }

        public void OnFailure(AdminFailureResult result)
        {
            AdminFailure?.Invoke(this, result);
        }

        /// <summary>
        /// Drops the subscribers of nine events: display, transaction, admin, print request,
        /// reconciliation and terminal-ready. Connection, terminal-connect, error, login, logout,
        /// transaction-status and printing subscribers stay attached.
        /// </summary>
        public void Clear()
        {
            DisplayRequest = null;
            TransactionSuccess = null;
            TransactionFailure = null;
            AdminSuccess = null;
            AdminFailure = null;
            PrintRequest = null;
            ReconciliationSuccess = null;
            ReconciliationFailure = null;
            TerminalApiReady = null;
        }

        #endregion Admin methods
    }
    #region Other classes
    /********************************************************/
    public class PaymentCardInfo
    {
        public string PaymentBrand { get; set; }                       // if available - type of payment card    
        public string MaskedPan { get; set; }                          // if available - masked card number
        public string ResultString { get; set; }                       // if available - transaction result
        public decimal AuthorizedAmount { get; set; }                  // if available - authorised amount (without tips and cashback)
        public decimal CashbackAmount { get; set; }                    // if available - cashback amount
        public decimal TipsAmount { get; set; }                        // if available - tips amount
        public string Time { get; set; }
        public string ServiceID { get; set; }
        /// <summary>
        /// ResultString starts empty rather than null; the other string properties start null and
        /// the amounts start at zero.
        /// </summary>
        public PaymentCardInfo()
        {
            ResultString = string.Empty;
        }
    }
    #endregion
}
