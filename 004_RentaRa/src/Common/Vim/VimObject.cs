/*
 * Connects a WPF app to a payment terminal through the Verifone VIM API and acts as the one
 * listener object that the API calls back on. InitialiseVim builds the VIM instance and starts
 * terminal detection. OnTerminalConnect accepts each detected terminal, and OnTerminalReady stores
 * the terminal's serial number and API, then raises TerminalApiReady. The purchase, refund, login,
 * logout, reconciliation and admin methods each build a parameter object and hand it to that API
 * with this object as the result listener. The matching OnSuccess/OnFailure overloads report
 * outcomes through events, and terminal input prompts appear as modal dialogs on the UI thread.
 */
using Newtonsoft.Json;
using RentaRa.Common.Helpers;
using RentaRa.Views;
using RentaRa.Views.UserControls;
using System;
using System.Linq;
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

namespace RentaRa.Common.Vim {
    /// <summary>
    /// Implements every listener interface itself, so one instance receives connection, display,
    /// input, print and result callbacks for all operations it starts; subscribers see results only
    /// through the public events.
    /// </summary>
    [Obsolete]
    public class VimObject :  ITerminalConnectListener, IVimListener, IVimApiListener, ITransactionResultListener, IInputRequestListener, IDisplayRequestListener, IPrintRequestListener, ITimeoutListener, IResultListener, ILoginResultListener, ILogoutResultListener, IReconciliationResultListener, IAdminResultListener {
        /// <summary>
        /// Recomputed on each access from ApplicationPath and ends in a backslash, so it names a
        /// folder rather than a file; InitialiseVim creates that folder before handing it to the
        /// VIM config.
        /// </summary>
        private string logLocation => System.IO.Path.Combine(ApplicationPath, "VimLog\\");
        const VimConnectMode connectMode = VimConnectMode.TCP_ADDRESS;
        const VimLogLevel logLevel = VimLogLevel.DEBUG;
        const CurrencyType currencyType = CurrencyType.EUR;

        private string ecrSerial;

        /// <summary>
        /// Stays null until OnTerminalReady runs, so IsTerminalReady is false until a terminal has
        /// connected and finished configuring.
        /// </summary>
        public IVimApi terminalApi;
        public bool IsTerminalReady => terminalApi != null;

        public string ApplicationPath { get; }
        public string PosId { get; }
        public string Version { get; }

        public event PrintRequestEventHandler PrintRequest;
        public event DisplayRequestEventHandler DisplayRequest;
        public event VimEventHandler TerminalApiReady;

        private readonly ViewModel.ViewModel.LanguageDataViewModel _langDataVM = new ViewModel.ViewModel.LanguageDataViewModel();
        public VimObject(string applicationPath, string posId, string version) {
            this.ApplicationPath = applicationPath;
            this.PosId = posId;
            // A null or empty version falls back to "1", which CreateLoginParameters sends as the
            // software version.
            this.Version = string.IsNullOrEmpty(version) ? "1" : version;
        }


        /// <summary>
        /// Must run first: every other operation depends on terminalApi, which is set only by the
        /// OnTerminalReady callback that this sequence eventually triggers.
        /// </summary>
        public void InitialiseVim() {
            IVim vim = null;
            // Creates the log folder up front so the VIM logger has an existing directory to write
            // into.
            if (!System.IO.Directory.Exists(this.logLocation)) {
                System.IO.Directory.CreateDirectory(this.logLocation);
            }

            try {
                vim = VimFactory.CreateVim(new VimConfig
                    .Builder()
                    .ConnectMode(connectMode)
                    .LogLocation(this.logLocation)
                    .LogLevel(logLevel)
                    .DefaultCurrency(currencyType)
                    .Build());
            }
            catch (VimConfigException)
            {

            }
            vim.SetTerminalConnectListener(this);       //So we can do something to Accept the TerminalConnectEvent
            vim.AddVimListener(this);                   //To be informed when terminal is configured and ready for use

            // Password cannot be set as null so try and catch are used
            try {
                // Detection continues asynchronously; OnTerminalConnect and then OnTerminalReady
                // are called back later, not before this method returns.
                vim.Initialise();                           //Initialise the connection to trigger the TerminalConnectEvent when a terminal is detected
            }
            catch (InvalidOperationException) { }
        }

        /// <summary>
        /// Accepts any terminal that connects, without checking which one it is.
        /// </summary>
        public void OnTerminalConnect(TerminalConnectEvent connectEvent) {
            connectEvent.AcceptTerminal();
        }

        /// <summary>
        /// The serial stored here feeds CreateLoginParameters, so Login sends a useful serial only
        /// after this callback has run. Exceptions are logged, not rethrown, so a failure here
        /// leaves terminalApi unset and TerminalApiReady not raised.
        /// </summary>
        public void OnTerminalReady(TerminalReadyEvent readyEvent) {
            try {
                Terminal terminal = readyEvent.Terminal;
                this.ecrSerial = terminal.TerminalInformation.SerialNumber;
                this.terminalApi = terminal.GetVimApi(this);    //This is the key API we will use for communicating with the terminal;
                this.TerminalApiReady?.Invoke(this, this.terminalApi);
            }
            catch (Exception ex) {
                AppLog.Error("VimObject", "OnTerminalReady", ex.ToString(), "");
            }
        }

        #region IVimApi Listeners




        #region IVimApiListeners

        public void OnConnectionChangedEvent(ConnectionChangedEvent connectionChangedEvent) {
            //Not needed for basic operation
        }

        public void OnCommunicationErrorEvent(CommunicationErrorEvent communicationErrorEvent) {
            //Not needed for basic operation
        }

        public void OnCardEvent(CardEvent cardEvent) {
            //Not needed for basic operation
        }

        public void OnTerminalMaintenanceEvent(MaintenanceEvent maintenanceEvent) {
            //Not needed for basic operation
        }

        public void OnBarcodeScanEvent(BarcodeScanEvent barcodeScanEvent) {
            //Not needed for basic operation
        }

        public void OnAccountSearchEvent(AccountSearchEvent accountSearchEvent) {
            //Not needed for basic operation
        }

        public void OnVimError(VimErrorEvent Event) {
            //Not needed for basic operation
        }

        #endregion

        #region IDisplayRequest Listeners

        /// <summary>
        /// Raises DisplayRequest once for each TEXT-format output in the request, passing its plain
        /// text; outputs in any other format are skipped without notice.
        /// </summary>
        public void OnDisplayRequest(DisplayRequestData displayRequestData) {
            foreach (var displayOutput in displayRequestData.DisplayOutput) {
                var displayContent = displayOutput.Content;
                if (displayContent.Format == DisplayFormatType.TEXT) {
                    ContentText plainText = displayContent.Text;
                    DisplayRequest?.Invoke(this, displayRequestData, plainText.PlainText);
                }
            }
        }

        #endregion

        #region InputRequest

        /// <summary>
        /// Each interactive case shows a modal dialog through Dispatcher.Invoke, which blocks this
        /// callback thread until the dialog closes, so resultText or confirmationResult is set
        /// before the terminal is answered.
        /// </summary>
        public void OnInputRequest(InputRequestData requestData, IInputReceiver inputReceiver) {
            InputRequestType inputRequestType = requestData.InputType;
            var displayContent = requestData.DisplayOutput.Content;
            ContentText displayText = displayContent.Text;
            string resultText = string.Empty;
                switch (inputRequestType) {
                    case InputRequestType.PASSWORD:

                        System.Windows.Application.Current.Dispatcher.Invoke(() => {
                            UcInputPasswordBox ucInputPasswordBox = new UcInputPasswordBox(this._langDataVM.GetLangDictValue("ApplicationTitle", "SelviNix"), displayText.PlainText);
                            bool? dialogResult = ucInputPasswordBox.ShowDialog();
                            if (dialogResult == true) {
                                resultText = ucInputPasswordBox.Password;
                            }
                        });

                        // A cancelled dialog and an empty password both leave resultText empty,
                        // and both are reported to the terminal as a cancel.
                        if (string.IsNullOrEmpty(resultText)) {
                            inputReceiver.InputCancel();
                        }
                        else {
                            inputReceiver.InputText(resultText);
                        }
                        break;
                    case InputRequestType.TEXT:


                        System.Windows.Application.Current.Dispatcher.Invoke(() => {
                            UcInputBox ucInputBox = new UcInputBox(this._langDataVM.GetLangDictValue("ApplicationTitle", "SelviNix"), displayText.PlainText);
                            bool? dialogResult = ucInputBox.ShowDialog();
                            if (dialogResult == true) {
                                // The answer counts only when the dialog's OkText is exactly "ok"
                                // and the trimmed answer is not blank; for example, "  1234 " is
                                // sent as "1234", while "   " results in InputCancel.
                                if (ucInputBox.OkText == "ok" && !string.IsNullOrWhiteSpace(ucInputBox.Answer.Trim()))
                                    resultText = ucInputBox.Answer.Trim();
                            }
                        });
                        if (string.IsNullOrEmpty(resultText)) {
                            inputReceiver.InputCancel();
                        }
                        else {
                            inputReceiver.InputText(resultText);
                        }
                        break;
                    case InputRequestType.CONFIRM:
                        // Starts as NO, so any dialog result other than true, including a closed
                        // or null result, answers NO.
                        ConfirmType confirmationResult = ConfirmType.NO;

                        System.Windows.Application.Current.Dispatcher.Invoke(() => {
                            ucQuestionMessageBox ucQuestionMessageBox = new ucQuestionMessageBox(this._langDataVM.GetLangDictValue("ApplicationTitle", "SelviNix"), displayText.PlainText, this._langDataVM.GetLangDictValue("btnOk", "Ok"), this._langDataVM.GetLangDictValue("btnCancel", "Cancel"));
                            bool? dialogResult = ucQuestionMessageBox.ShowDialog();
                            confirmationResult = dialogResult == true ? ConfirmType.YES : ConfirmType.NO;
                        });
                        inputReceiver.InputConfirmation(confirmationResult);
                        break;
                    // Input types other than password, text and confirm are cancelled at once
                    // without showing anything.
                    default:
                        inputReceiver.InputCancel();
                        break;
                }
            }
        
        public void OnInputRequestAborted(InputRequestAbortedData inputRequestAbortedData) {
        }
        #endregion

        #region PrintRequest

        /// <summary>
        /// Only TEXT-format content is forwarded; PrintSuccess is reported to the terminal after
        /// the PrintRequest handlers return, and any other format is refused with PrintFailure.
        /// </summary>
        public void OnPrintRequest(PrintRequestData requestData, IPrintReceiver printReceiver) {
            PrintContent printContent = requestData.Content;
            if (printContent.Format == PrintFormatType.TEXT) {
                string plainText = printContent.Text.PlainText;
                this.PrintRequest?.Invoke(this, requestData, plainText);
                printReceiver.PrintSuccess();
            }
            else {
                printReceiver.PrintFailure();
            }
        }
        #endregion

        public void OnTimeout(TimeoutReason timeoutReason) {
        }
        #endregion

        #region Action Specific Listeners


        #region TransactionResult
        public event VimEventHandler TransactionSuccess;
        public event VimEventHandler TransactionFailure;

        #region CreateParameters
        /// <summary>
        /// Returns null when the builder throws ArgumentException; the caller still passes that
        /// result on to StartTransaction. Also asks the terminal for a PAN token with the purchase.
        /// </summary>
        private TransactionParameters CreatePurchaseParameters(decimal amount) {
            TransactionParameters transactionParameters;
            try {
                // Uses the current local time text as the ECR transaction id, together with the
                // current timestamp.
                var transactionId = new TransactionId(DateTime.Now.ToLongTimeString(), DateTime.Now);
                TokenRequest tokenRequest = new TokenRequest
                    .Builder()
                    .Type(TokenType.PAN)
                    .Build();
                transactionParameters = new TransactionParameters
                    .PurchaseBuilder()
                    .EcrId(this.PosId)
                    .EcrTransactionId(transactionId)
                    .Amount(amount)
                    .Currency(CurrencyType.EUR)
                    .AddTokenRequest(tokenRequest)
                        .Build();
                }
            catch (ArgumentException) { transactionParameters = null; }
            return transactionParameters;
        }

        /// <summary>
        /// The amount is made positive, so a refund of -25.50 or 25.50 both send 25.50; the sign
        /// given by the caller is ignored.
        /// </summary>
        private TransactionParameters CreateRefundParameters(decimal amount) {
            TransactionParameters transactionParameters;
            try {
                var transactionId = new TransactionId(DateTime.Now.ToLongTimeString(), DateTime.Now);
                transactionParameters = new TransactionParameters
                    .RefundBuilder()
                    .EcrId(this.PosId)
                    .EcrTransactionId(transactionId)
                    .Amount(Math.Abs(amount))
                    .Currency(CurrencyType.EUR)
                    .Build();
            }
            catch (ArgumentException) { transactionParameters = null; }
            return transactionParameters;
        }
        #endregion

        #region Purchase
        /// <summary>
        /// Unlike Login and the admin methods, this calls terminalApi directly, so it needs
        /// IsTerminalReady to be true beforehand. The outcome arrives later through
        /// OnSuccess(TransactionResult) or OnFailure(TransactionFailureResult).
        /// </summary>
        public void StartPurchaseTransaction(decimal amount) {
            TransactionParameters transactionParameters = this.CreatePurchaseParameters(amount);
            this.terminalApi.StartTransaction(transactionParameters, this);
        }
        #endregion

        #region Refund
        /// <summary>
        /// Same precondition and result path as StartPurchaseTransaction, but with refund
        /// parameters.
        /// </summary>
        public void StartRefundTransaction(decimal amount) {
            TransactionParameters transactionParameters = this.CreateRefundParameters(amount);
            this.terminalApi.StartTransaction(transactionParameters, this);
        }
        #endregion

        #region IResultListeners

        /// <summary>
        /// Handles both purchase and refund success, because both are started with this object as
        /// listener; card brand, masked PAN and amounts are copied from the result.
        /// </summary>
        public void OnSuccess(TransactionResult result) {
            PaymentCardInfo paymentCardInfo = new PaymentCardInfo() {
                PaymentBrand = result.PaymentInstrumentData.CardData.PaymentBrand,
                MaskedPan = result.PaymentInstrumentData.CardData.MaskedPan,
                AuthorizedAmount = result.AuthorizedAmount,
                CashbackAmount = result.CashbackAmount,
                TipsAmount = result.TipAmount
            };

            // Takes only the first receipt, if there is one; with no receipts or no formatted
            // texts, ResultString keeps its default.
            var formattedTexts = result.Receipts?.FirstOrDefault()?.Content.Text.FormattedTexts;
            for (int i = 0; formattedTexts != null && i < formattedTexts.Count; i++) {
                if (i > 5) {
                    paymentCardInfo.ResultString += formattedTexts[i].Text;
                }
            }
            this.TransactionSuccess?.Invoke(this, paymentCardInfo);
        }


        public void OnFailure(TransactionFailureResult result) {
            // When the terminal demands a reconciliation first, a fresh login is started here. The
            // TransactionFailure event is still raised below, so the caller must retry the
            // transaction.
            if (result.Error == FailureErrorType.PRERECONCILIATION) {
                    Login();
            }
            if (result.Error == FailureErrorType.HOST_AUTHORISATION_FAILED) {
                bool getOnline = result.Online;
            }
            var tokens = result.Tokens;
            foreach (Token t in tokens) {
                TokenType type = t.Type;
                string value = t.Value;
                string expiry = t.Expiry;
                TokenSchemeId schemeId = t.SchemeId;
                EnrolmentStatus status = t.EnrolmentStatus;
            }

            // Subscribers receive only the additional-reason value, not the full failure result.
            this.TransactionFailure?.Invoke(this, result.AdditionalReason);
        }

        #endregion

        #endregion

        #region Login

        #region CreateParameters

        /// <summary>
        /// Declares the ECR capabilities (card, ticket, input, display, print, advertisement, event
        /// notification) that this class answers through its listeners. The serial is prefixed text
        /// plus the terminal serial captured in OnTerminalReady.
        /// </summary>
        private LoginParameters CreateLoginParameters() {
            LoginParameters loginParameters;
            try {
                loginParameters = new LoginParameters
                    .Builder()
                    .EcrId(this.PosId)
                    .SoftwareManufacturer("Verifone")
                    .SoftwareName("VimApp")
                    .SoftwareVersion(this.Version)
                    .EcrSerial("MyGlobalUniqueEcrID: " + this.ecrSerial)
                        .AddEcrCapability(EcrCapabilitiesType.CARD)
                    .AddEcrCapability(EcrCapabilitiesType.TICKET)
                    .AddEcrCapability(EcrCapabilitiesType.INPUT)
                    .AddEcrCapability(EcrCapabilitiesType.DISPLAY)
                    .AddEcrCapability(EcrCapabilitiesType.PRINT)
                    .AddEcrCapability(EcrCapabilitiesType.ADVERTISEMENT)
                    .AddEcrCapability(EcrCapabilitiesType.EVENT_NOTIFICATION)
                    .EcrLanguage(LanguageType.SYSTEM_DEFAULT)
                    .Build();
            }
            catch (ArgumentException) { loginParameters = null; }
            return loginParameters;
        }
        #endregion

        /// <summary>
        /// Does nothing when no terminal is ready. The login result is received by the LoginResult
        /// overloads, which take no further action.
        /// </summary>
        public void Login() {
            LoginParameters loginParameters = this.CreateLoginParameters();
            this.terminalApi?.Login(loginParameters, this);
        }

        #region LoginListeners

        public void OnSuccess(LoginResult result) {
            //Nothing to do for Basic Operation
        }

        public void OnFailure(LoginFailureResult result) {
        }
        #endregion

        #endregion

        #region Logout

        #region CreateParameters
        /// <summary>
        /// Builds logout parameters from the POS id only, returning null if the builder rejects
        /// them.
        /// </summary>
        private LogoutParameters CreateLogoutParameters() {
            LogoutParameters loginParameters;
            try {
                loginParameters = new LogoutParameters
                    .Builder()
                    .EcrId(this.PosId)
                    .Build();
            }
            catch (ArgumentException) { loginParameters = null; }
            return loginParameters;
        }
        #endregion

        /// <summary>
        /// Like Login, this is a no-op until terminalApi is set, and its outcome is not passed on
        /// to subscribers.
        /// </summary>
        public void Logout() {
            LogoutParameters loginLogoutParameters = this.CreateLogoutParameters();
            this.terminalApi?.Logout(loginLogoutParameters, this);
        }

        #region LogoutListeners

        public void OnSuccess(LogoutResult result) {
            //Nothing to do for Basic Operation
        }

        public void OnFailure(LogoutFailureResult result) {
        }

        #endregion

        #endregion

        #region Reconciliation


        #region CreateParameters
        /// <summary>
        /// Always asks for a GLOBAL reconciliation.
        /// </summary>
        private ReconciliationParameters CreateReconciliationParameters() {
            ReconciliationParameters reconciliationParameters;
            try {
                reconciliationParameters = new ReconciliationParameters
                    .Builder()
                    .EcrId(this.PosId)
                    .ReconciliationType(ReconciliationType.GLOBAL)
                    .Build();
            }
            catch (ArgumentException) { reconciliationParameters = null; }
            return reconciliationParameters;
        }

        #endregion

        #region StartReconciliation
        public event VimEventHandler ReconciliationSuccess;
        public event VimEventHandler ReconciliationFailure;

        /// <summary>
        /// The full ReconciliationResult or failure result is passed unchanged to the
        /// ReconciliationSuccess or ReconciliationFailure subscribers.
        /// </summary>
        public void StartReconciliation() {
            ReconciliationParameters reconciliationParameters = this.CreateReconciliationParameters();
            this.terminalApi?.StartReconciliation(reconciliationParameters, this);
        }

        #region ReconciliationListeners
        public void OnSuccess(ReconciliationResult result) {
            this.ReconciliationSuccess?.Invoke(this, result);
        }

        public void OnFailure(ReconciliationFailureResult result) {
            this.ReconciliationFailure?.Invoke(this, result);
        }

        #endregion

        #endregion

        #endregion

        #region Admin

        #region CreateParameters
        /// <summary>
        /// One builder serves every admin operation; only the service type differs between the
        /// public entry points below.
        /// </summary>
        private AdminParameters CreateAdminParameters(ServiceIdentificationType serviceIdentificationType) {
            AdminParameters adminParameters;
            try {
                adminParameters = new AdminParameters
                    .Builder()
                    .EcrId(this.PosId)
                    .ServiceIdentification(serviceIdentificationType)
                    .Build();
            }
            catch (ArgumentException) { adminParameters = null; }
            return adminParameters;
        }

        #endregion

        #region StartAdmin
        public event VimEventHandler AdminSuccess;
        public event VimEventHandler AdminFailure;

        /// <summary>
        /// Shared path for the three public admin operations; it is skipped when no terminal is
        /// ready, and results come back through the AdminResult overloads.
        /// </summary>
        private void StartAdmin(ServiceIdentificationType serviceIdentificationType) {
            AdminParameters adminParameters = this.CreateAdminParameters(serviceIdentificationType);
            this.terminalApi?.StartAdmin(adminParameters, this);
        }

        /// <summary>
        /// Requests the terminal's totals printout as the admin service.
        /// </summary>
        public void PrintZReport() {
            this.StartAdmin(ServiceIdentificationType.PRINT_TOTALS);
        }

        /// <summary>
        /// Card reconciliation runs as an admin service, separate from StartReconciliation.
        /// </summary>
        public void AcquirerReconciliation() {
            this.StartAdmin(ServiceIdentificationType.CARD_RECONCILIATION);
        }

        public void PrintLastReceipt() {
            this.StartAdmin(ServiceIdentificationType.PRINT_LAST_RECEIPT);
        }

        #region AdminListeners

        /// <summary>
        /// Admin success and failure from any of the three admin operations arrive here, so
        /// subscribers cannot tell from the event which operation it was, other than by the result
        /// content.
        /// </summary>
        public void OnSuccess(AdminResult adminResult) {
            this.AdminSuccess?.Invoke(this, adminResult);
        }

        public void OnFailure(AdminFailureResult result) {
            this.AdminFailure?.Invoke(this, result);
        }

        #endregion

        #endregion

        #endregion

        #endregion

        /// <summary>
        /// Aborts any running action on the VIM API.
        /// This will result in an abort notification being sent to the terminal and any operation occurring will be interrupted.
        /// In all cases the object on which the method was called will result in a failure notification being received through the relative listener.
        /// </summary>
        public void Abort() {
            // The parameters are built even when no terminal is ready; the abort itself is sent
            // only if terminalApi is set.
            AbortParameters abortParameters = new AbortParameters
                .Builder()
                .EcrId(this.PosId)
                .Build();
            this.terminalApi?.Abort(abortParameters);
        }

        /// <summary>
        /// clear all registered event on VimObject
        /// </summary>
        public void Clear() {
            // Only the event subscriptions are removed. terminalApi and the listener registrations
            // stay in place, so callbacks still arrive but are no longer passed to anyone.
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
    }
}
