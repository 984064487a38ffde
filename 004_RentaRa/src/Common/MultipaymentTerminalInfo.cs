/*
 * Represents one payment terminal as a bindable view model and runs its payment sequence through a
 * VimConnectionServer. AddConnectionServer subscribes to the server's events and creates the
 * terminal. TerminalApiReady then supplies the VimApi and marks the terminal Ready.
 * StartTransaction or StartReconciliation records what is pending and logs in; LoginSuccess starts
 * a purchase, refund or reconciliation. A successful transaction leads to a status check and then
 * a logout, which returns the terminal to Ready, while failures set Error. Every server handler
 * runs on the UI dispatcher through InvokeAction and ignores events whose terminal id or serial
 * differs from SerialNumber, except ErrorEvent and TransactionStatusFailure.
 */
using System;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight;
using RentaRa.Common.Enums;
using RentaRa.Common.Vim;
using System.Collections.Generic;
using RentaRa.Model.VM;
using System.IO;
using BriraDor;
using Verifone.Vim.Api;
using Verifone.Vim.Api.Common.Receipt;
using Verifone.Vim.Api.DeviceRequests.Display;
using Verifone.Vim.Api.DeviceRequests.Print;
using Verifone.Vim.Api.Events;
using Verifone.Vim.Api.Parameters;
using Verifone.Vim.Api.Results;

namespace RentaRa.Common
{
    /// <summary>
    /// Status is the state the UI watches. transactionAmount, isReconciliation, isAlreadyLogin and
    /// isLogoutRetried carry the pending operation from one server callback to the next.
    /// </summary>
    public class MultipaymentTerminalInfo : ViewModelBase
    {
        private string _name;
        private EnumTerminalStatus _status;
        /// <summary>
        /// The icon paths are rebuilt from ApplicationVariables.ApplicationPath on every access, so
        /// a change to that path is picked up without recreating the object.
        /// </summary>
        private string InitializedImage =>
            Path.Combine(ApplicationVariables.ApplicationPath, @"Icons\terminal_60x60_grey.png");

        private string BusyImage => Path.Combine(ApplicationVariables.ApplicationPath, @"Icons\terminal_60x60_yellow.png");

        private string ReadyImage =>
            Path.Combine(ApplicationVariables.ApplicationPath, @"Icons\terminal_60x60_green.png");

        private string ErrorImage =>
            Path.Combine(ApplicationVariables.ApplicationPath, @"Icons\terminal_60x60_red.png");

        /// <summary>
        /// Stays null until TerminalApiReady arrives for this serial; Login, Logout, Abort and the
        /// transaction starters pass whatever value it holds at the time.
        /// </summary>
        public IVimApi VimApi { get; set; }

        public VimConnectionServer ConnectionServer { get; set; }

        public event VimTransactionSuccessEventHandler TransactionSuccess;
        public event VimTransactionFailureEventHandler TransactionFailure;
        public event DisplayRequestEventHandler DisplayRequest;
        public event PrintRequestEventHandler PrintRequest;


        /// <summary>
        /// Raised first thing on a transaction failure for this terminal, before the amount is
        /// reset or a logout is sent, with the failing result's TerminalId.
        /// </summary>
        public delegate void FreeCapturedBoard(MultipaymentTerminalInfo sender, string terminalId);
        public event FreeCapturedBoard OnFailureFreeBoard;

        public int Index { get; set; }

        public string Name
        {
            get => _name;
            set
            {
                // Set returns true only when the value really changes, and ButtonText falls back
                // to Index when Name is empty, so the button label is refreshed together with
                // Name.
                if (Set(() => Name, ref _name, value)) RaisePropertyChanged(() => ButtonText);
            }
        }

        public string SerialNumber { get; set; }

        public string Ip { get; set; }

        public EnumTerminalStatus Status
        {
            get => _status;
            set
            {
                // ButtonImage and StatusChanged react only to an actual change of state; assigning
                // the current Status again does nothing.
                if (Set(() => Status, ref _status, value))
                {
                    RaisePropertyChanged(() => ButtonImage);
                    StatusChanged();
                }
            }
        }

        private void StatusChanged()
        {
            // Leaving Error clears the message. Handlers that report an error therefore set Status
            // to Error, which keeps the message.
            if (Status != EnumTerminalStatus.Error) ErrorMessage = string.Empty;
        }

        public string ErrorMessage { get; set; }

        public MultipaymentTerminalInfo(int index, string name, string serialNumber, string ip)
        {
            Index = index;
            Name = name;
            SerialNumber = serialNumber;
            Ip = ip;
            // Every terminal starts Disabled, which hides its button, until CreateTerminal finds
            // both a serial and an IP.
            Status = EnumTerminalStatus.Disabled;
        }

        public string ButtonText
        {
            get
            {
                // Example: Name null and Index 3 gives "3"; Name "Till" gives "Till".
                if (!string.IsNullOrEmpty(Name)) return Name;
                return Index.ToString();
            }
        }

        public string ButtonImage
        {
            get
            {
                switch (Status)
                {
                    // Disabled and Initialized share the grey icon; a Status outside the listed
                    // cases yields null.
                    case EnumTerminalStatus.Disabled:
                        return InitializedImage;
                    case EnumTerminalStatus.Initialized:
                        return InitializedImage;
                    case EnumTerminalStatus.Ready:
                        return ReadyImage;
                    case EnumTerminalStatus.Busy:
                        return BusyImage;
                    case EnumTerminalStatus.Error:
                        return ErrorImage;
                    default:
                        return null;
                }
            }
        }

        public Visibility ButtonVisibility
        {
            get
            {
                // Only Disabled hides the button; Initialized, Ready, Busy and Error all show it.
                if (Status == EnumTerminalStatus.Disabled)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Must be called before Login, Logout, Clear, Abort or any transaction, since those
        /// dereference ConnectionServer.
        /// </summary>
        public void AddConnectionServer(VimConnectionServer vimConnectionServer)
        {
            ConnectionServer = vimConnectionServer;
            CreateTerminal();
        }

        private void CreateTerminal()
        {
            // Without both a serial number and an IP nothing is subscribed and the terminal stays
            // Disabled. Each qualifying call adds another set of handlers to the server.
            if (!string.IsNullOrEmpty(SerialNumber) && !string.IsNullOrEmpty(Ip))
            {
                Status = EnumTerminalStatus.Initialized;
                ConnectionServer.TerminalApiReady += ConnectionServer_TerminalApiReady;
                ConnectionServer.ConnectionChanged += ConnectionServer_ConnectionChanged;
                ConnectionServer.TerminalConnect += ConnectionServer_TerminalConnect;
                ConnectionServer.ErrorEvent += ConnectionServer_ErrorEvent;
                ConnectionServer.LoginSuccess += ConnectionServer_LoginSuccess;
                ConnectionServer.LoginFailure += ConnectionServer_LoginFailure;
                ConnectionServer.LogoutSuccess += ConnectionServer_LogoutSuccess;
                ConnectionServer.LogoutFailure += ConnectionServer_LogoutFailure;

                ConnectionServer.TransactionSuccess += ConnectionServer_TransactionSuccess;
                ConnectionServer.TransactionFailure += ConnectionServer_TransactionFailure;
                ConnectionServer.DisplayRequest += ConnectionServer_DisplayRequest;
                ConnectionServer.PrintRequest += ConnectionServer_PrintRequest;

                ConnectionServer.TransactionStatusSuccess += ConnectionServer_TransactionStatusSuccess;
                ConnectionServer.TransactionStatusFailure += ConnectionServer_TransactionStatusFailure;

                // The terminal is created only after all handlers are attached, so events the
                // server raises for it reach this object.
                ConnectionServer.CreateTerminal(SerialNumber, Ip);
            }
        }

        public void Login()
        {
            ConnectionServer.Login(VimApi, SerialNumber);
        }

        public void Logout(string ecrId)
        {
            ConnectionServer.Logout(VimApi, ecrId);
        }

        public void Clear()
        {
            AppLog.Info($"Terminal {SerialNumber}-{Index} Clear ");
            ConnectionServer.Clear();
        }

        public void Abort()
        {
            AppLog.Info($"Terminal {SerialNumber}-{Index} Abort ");
            ConnectionServer.Abort(VimApi);
        }

        private void StartPurchaseTransaction(decimal amount)
        {
            // The transaction parameters returned through out are discarded; results arrive only
            // through the TransactionSuccess and TransactionFailure handlers.
            ConnectionServer.StartPurchaseTransaction(VimApi, amount, out var transactionParam);
        }

        private void StartReturnTransaction(decimal amount)
        {
            // The amount is passed on unchanged, so it is negative here, as chosen by the
            // LoginSuccess branch.
            ConnectionServer.StartRefundTransaction(VimApi, amount, out var transactionParam);
        }

        private void StartReconciliationTransaction()
        {
            ConnectionServer.StartReconciliation(VimApi);
        }

        public void TransactionStatusCheck(string orgTransactionServiceId)
        {
            // Called after a successful transaction with its ServiceId; TransactionStatusSuccess
            // then decides whether to log out.
            ConnectionServer.TransactionStatus(VimApi, orgTransactionServiceId);
        }

        public void StartTransaction(decimal amount)
        {
            // Only records the request and logs in; the real transaction starts in
            // ConnectionServer_LoginSuccess. For example, 12.50 starts a purchase, -5 starts a
            // refund, and 0 only logs in and ends Ready.
            Status = EnumTerminalStatus.Busy;
            isAlreadyLogin = false;
            transactionAmount = amount;
            isReconciliation = false;
            Login();

        }

        /// <summary>
        /// Nonzero while a purchase or refund is pending; the success and failure handlers reset it
        /// to 0 so their follow-up steps run once per transaction.
        /// </summary>
        private decimal transactionAmount = 0;
        private bool isReconciliation = false;
        /// <summary>
        /// Toggled by LogoutFailure so that a logout is retried only on every other failure.
        /// </summary>
        private bool isLogoutRetried = false;

        public void StartReconciliation()
        {
            Status = EnumTerminalStatus.Busy;
            isAlreadyLogin = false;
            // A zero amount with isReconciliation set is the only combination that makes
            // LoginSuccess start a reconciliation.
            transactionAmount = 0;
            isReconciliation = true;
            Login();
        }

        private void ConnectionServer_LoginSuccess(object sender, LoginResult result)
        {
            InvokeAction(() =>
            {
                if (SerialNumber != result.TerminalSerialNumber) return;
                AppLog.Info($"Terminal {SerialNumber}-{Index} Login success ");

                isAlreadyLogin = true;
                // The sign of transactionAmount picks the operation: positive means purchase,
                // negative means refund, and zero means reconciliation only when isReconciliation
                // is set. Otherwise the login alone puts the terminal in Ready.
                if (transactionAmount > 0)
                {
                    Status = EnumTerminalStatus.Busy;
                    StartPurchaseTransaction(transactionAmount);
                }
                else if (transactionAmount < 0)
                {
                    Status = EnumTerminalStatus.Busy;
                    StartReturnTransaction(transactionAmount);
                }
                else  if (transactionAmount == 0 && isReconciliation)
                {
                    Status = EnumTerminalStatus.Busy;
                    StartReconciliationTransaction();
                }
                else
                    Status = EnumTerminalStatus.Ready;

            });
        }

        private void ConnectionServer_ErrorEvent(object sender, VimErrorEvent args)
        {
            // No serial check here, so any error event from the server sets this terminal to Error
            // and replaces its message.
            InvokeAction(() =>
            {
                AppLog.Info($"Terminal {SerialNumber}-{Index} Connection server error event ");
                ErrorMessage = args.ErrorMessage;
                Status = EnumTerminalStatus.Error;

            });
        }

        private void ConnectionServer_TerminalConnect(object sender, TerminalConnectEvent args)
        {
            InvokeAction(() =>
            {
                // A connect event only marks the terminal Ready; VimApi is set separately in
                // TerminalApiReady.
                if (args.TerminalInformation.SerialNumber != SerialNumber) return;

                AppLog.Info($"Terminal {SerialNumber}-{Index} terminal connect ");
                Status = EnumTerminalStatus.Ready;
            });
        }

        /// <summary>
        /// Three states: false after a start request, true once login succeeded, and null after a
        /// disconnect has already turned a pending transaction into Error, so further Disconnected
        /// events do not repeat it.
        /// </summary>
        private bool? isAlreadyLogin { get; set; }

        private void ConnectionServer_ConnectionChanged(object sender, ConnectionChangedEvent args)
        {
            InvokeAction(() =>
            {
                if (args.TerminalInformation.SerialNumber != SerialNumber) return;

                AppLog.Info($"Terminal {SerialNumber}-{Index} Connection сhanged args.Type={args.Type}");
                if (args.Type == ConnectionChangedEventType.Disconnected)
                {
                    // Only a disconnect while an amount is pending and login has not yet succeeded
                    // counts as an error. Example: StartTransaction(10) and then Disconnected
                    // before LoginSuccess gives Error. Disconnects during reconciliation, where
                    // the amount is 0, are ignored.
                    if (transactionAmount != 0 && isAlreadyLogin == false)
                    {
                        isAlreadyLogin = null;
                        Status = EnumTerminalStatus.Error;
                        ErrorMessage = args.Type.ToString();
                    }
                }
            });
        }

        private void ConnectionServer_TerminalApiReady(object sender, IVimApi terminalApi, string ecrSerial)
        {
            InvokeAction(() =>
            {
                if (ecrSerial != SerialNumber) return;

                AppLog.Info($"Terminal {SerialNumber}-{Index} terminal api ready ");
                // The API received here is the one every later server call from this object uses.
                VimApi = terminalApi;
                Status = EnumTerminalStatus.Ready;
            });
        }

        private void ConnectionServer_PrintRequest(object sender, PrintRequestData requestData, string text)
        {
            InvokeAction(() =>
            {
                if (SerialNumber != requestData.TerminalId) return;

                AppLog.Info($"Terminal {SerialNumber}-{Index} Print Request");
                // Listeners get the request before Status becomes Busy.
                PrintRequest?.Invoke(this, requestData, text);
                Status = EnumTerminalStatus.Busy;
            });
        }

        private void ConnectionServer_DisplayRequest(object sender, DisplayRequestData displayRequestData, string text)
        {
            InvokeAction(() =>
            {
                if (SerialNumber != displayRequestData.TerminalId) return;

                AppLog.Info($"Terminal {SerialNumber}-{Index} Display Request");
                DisplayRequest?.Invoke(this, displayRequestData, text);
                Status = EnumTerminalStatus.Busy;
            });
        }


        private void ConnectionServer_TransactionFailure(object sender, TransactionFailureResult result)
        {
            InvokeAction(() =>
            {
                if (result.TerminalId != SerialNumber) return;

                // The board is released before the logout and the failure event, so listeners of
                // TransactionFailure see it already freed.
                OnFailureFreeBoard?.Invoke(this, result.TerminalId);

                AppLog.Info($"Terminal {SerialNumber}-{Index} Transaction Failure reason={result.AdditionalReason}");

                isReconciliation = false;
                // A logout is sent only if an amount was pending; reconciliation failures, where
                // the amount is 0, skip it. Clearing the amount first keeps a repeated failure
                // from sending a second logout.
                if(transactionAmount != 0)
                {
                    transactionAmount = 0;
                    Logout(result.EcrId);
                }
                

                ErrorMessage = result.AdditionalReason;
                TransactionFailure?.Invoke(this, result);

                // Set last, so a later LogoutSuccess leaves Error in place because it does not
                // replace Error with Ready.
                Status = EnumTerminalStatus.Error;
            });
        }

        private void ConnectionServer_TransactionSuccess(object sender, TransactionResult result)
        {
            InvokeAction(() =>
            {
                if (SerialNumber != result.TerminalId) return;

                AppLog.Info($"Terminal {SerialNumber}-{Index} Transaction Success ");
                PaymentCardInfo paymentCardInfo = new PaymentCardInfo();
                paymentCardInfo.PaymentBrand = result.PaymentInstrumentData.CardData.PaymentBrand;
                paymentCardInfo.MaskedPan = result.PaymentInstrumentData.CardData.MaskedPan;
                paymentCardInfo.AuthorizedAmount = result.AuthorizedAmount;
                paymentCardInfo.CashbackAmount = result.CashbackAmount;
                paymentCardInfo.TipsAmount = result.TipAmount;
                var formattedTexts = result.Receipts?.FirstOrDefault()?.Content.Text.FormattedTexts;
                for (int i = 0; formattedTexts != null && i < formattedTexts.Count; i++)
                {
                    if (i > 5)
                        paymentCardInfo.ResultString += formattedTexts[i].Text;
                }
                TransactionSuccess?.Invoke(this, paymentCardInfo);

                // Status stays as it is here. A purchase or refund continues with a status check,
                // whose success leads to a logout and then Ready. Clearing the amount first keeps
                // a repeated success event from starting a second check.
                if(transactionAmount != 0)
                {
                    transactionAmount = 0;
                    TransactionStatusCheck(result.ServiceId);
                }

            });
        }

        private void ConnectionServer_LogoutSuccess(object sender, LogoutResult result)
        {
            InvokeAction(() =>
            {
                if (result.TerminalId != SerialNumber) return;

                AppLog.Info($"Terminal {SerialNumber}-{Index} Logout Success ");
                // Resetting the toggle means the next logout failure is retried again.
                isLogoutRetried = false;
                // Returns to Ready only when no error has been recorded meanwhile.
                if(Status != EnumTerminalStatus.Error) Status = EnumTerminalStatus.Ready;
            });
        }

        private void ConnectionServer_LogoutFailure(object sender, LogoutFailureResult result)
        {
            InvokeAction(() =>
            {
                if (result.TerminalId != SerialNumber) return;

                AppLog.Info($"Terminal {SerialNumber}-{Index} Logout Failure error={result.AdditionalReason}");
                // Alternates: the first failure retries, the second does not, the third retries
                // again, and so on.
                isLogoutRetried = !isLogoutRetried;
                if (isLogoutRetried) Logout(result.EcrId);
            });
        }

        private void ConnectionServer_LoginFailure(object sender, LoginFailureResult result)
        {
            InvokeAction(() =>
            {
                if (result.TerminalId != SerialNumber) return;
                // While a purchase or refund is pending, each login failure sends another Login,
                // and the terminal is still marked Error below. Reconciliation, with an amount of
                // 0, is not retried.
                if(transactionAmount != 0)
                    Login();

                AppLog.Info($"Terminal {SerialNumber}-{Index} Connection server LoginFailure error={result.AdditionalReason} ");
                ErrorMessage = result.AdditionalReason;
                Status = EnumTerminalStatus.Error;
            });
        }

        private void ConnectionServer_TransactionStatusFailure(object sender, TransactionStatusFailureResult statusresult)
        {
            // Only logs; there is no serial filter or dispatch here, and Status is left unchanged.
            AppLog.Info($"Terminal {SerialNumber}-{Index} Transaction Status Failure ");
        }
        private void ConnectionServer_TransactionStatusSuccess(object sender, TransactionStatusResult statusResult)
        {
            InvokeAction(() =>
            {
                if (statusResult.TerminalId != SerialNumber) return;

                AppLog.Info($"Terminal {SerialNumber}-{Index} Connection server Transaction Status Success");
                // A status that does not report success leaves the terminal without a logout, so
                // its Status is not returned to Ready by this path.
                if (statusResult.IsTransactionSuccess)
                {
                    Logout(statusResult.EcrId);
                }
            });
        }

        /// <summary>
        /// Always creates ten terminals, indexes 1 to 10, from the numbered settings, or an empty
        /// list when the multipayment module is inactive. Slots without a serial or IP are still
        /// included and stay Disabled and hidden.
        /// </summary>
        public static List<MultipaymentTerminalInfo> FillMultipaymentTerminalList(SettingsVM settings)
        {
            List<MultipaymentTerminalInfo> list = new List<MultipaymentTerminalInfo>();
            if (ModulesHandler.IsActiveMultipayment)
            {
                list.Add(new MultipaymentTerminalInfo(1, settings.MultipaymentTerminalName1,
                    settings.MultipaymentTerminalSerialNumber1, settings.MultipaymentTerminalIp1));
                list.Add(new MultipaymentTerminalInfo(2, settings.MultipaymentTerminalName2,
                    settings.MultipaymentTerminalSerialNumber2, settings.MultipaymentTerminalIp2));
                list.Add(new MultipaymentTerminalInfo(3, settings.MultipaymentTerminalName3,
                    settings.MultipaymentTerminalSerialNumber3, settings.MultipaymentTerminalIp3));
                list.Add(new MultipaymentTerminalInfo(4, settings.MultipaymentTerminalName4,
                    settings.MultipaymentTerminalSerialNumber4, settings.MultipaymentTerminalIp4));
                list.Add(new MultipaymentTerminalInfo(5, settings.MultipaymentTerminalName5,
                    settings.MultipaymentTerminalSerialNumber5, settings.MultipaymentTerminalIp5));
                list.Add(new MultipaymentTerminalInfo(6, settings.MultipaymentTerminalName6,
                    settings.MultipaymentTerminalSerialNumber6, settings.MultipaymentTerminalIp6));
                list.Add(new MultipaymentTerminalInfo(7, settings.MultipaymentTerminalName7,
                    settings.MultipaymentTerminalSerialNumber7, settings.MultipaymentTerminalIp7));
                list.Add(new MultipaymentTerminalInfo(8, settings.MultipaymentTerminalName8,
                    settings.MultipaymentTerminalSerialNumber8, settings.MultipaymentTerminalIp8));
                list.Add(new MultipaymentTerminalInfo(9, settings.MultipaymentTerminalName9,
                    settings.MultipaymentTerminalSerialNumber9, settings.MultipaymentTerminalIp9));
                list.Add(new MultipaymentTerminalInfo(10, settings.MultipaymentTerminalName10,
                    settings.MultipaymentTerminalSerialNumber10, settings.MultipaymentTerminalIp10));
            }

            return list;
        }

        /// <summary>
        /// Same ten-slot construction as the SettingsVM overload, read from PosSettings.
        /// </summary>
        public static List<MultipaymentTerminalInfo> FillMultipaymentTerminalList(PosSettings settings)
        {
            List<MultipaymentTerminalInfo> list = new List<MultipaymentTerminalInfo>();
            if (ModulesHandler.IsActiveMultipayment)
            {
                list.Add(new MultipaymentTerminalInfo(1, settings.MultipaymentTerminalName1,
                    settings.MultipaymentTerminalSerialNumber1, settings.MultipaymentTerminalIp1));
                list.Add(new MultipaymentTerminalInfo(2, settings.MultipaymentTerminalName2,
                    settings.MultipaymentTerminalSerialNumber2, settings.MultipaymentTerminalIp2));
                list.Add(new MultipaymentTerminalInfo(3, settings.MultipaymentTerminalName3,
                    settings.MultipaymentTerminalSerialNumber3, settings.MultipaymentTerminalIp3));
                list.Add(new MultipaymentTerminalInfo(4, settings.MultipaymentTerminalName4,
                    settings.MultipaymentTerminalSerialNumber4, settings.MultipaymentTerminalIp4));
                list.Add(new MultipaymentTerminalInfo(5, settings.MultipaymentTerminalName5,
                    settings.MultipaymentTerminalSerialNumber5, settings.MultipaymentTerminalIp5));
                list.Add(new MultipaymentTerminalInfo(6, settings.MultipaymentTerminalName6,
                    settings.MultipaymentTerminalSerialNumber6, settings.MultipaymentTerminalIp6));
                list.Add(new MultipaymentTerminalInfo(7, settings.MultipaymentTerminalName7,
                    settings.MultipaymentTerminalSerialNumber7, settings.MultipaymentTerminalIp7));
                list.Add(new MultipaymentTerminalInfo(8, settings.MultipaymentTerminalName8,
                    settings.MultipaymentTerminalSerialNumber8, settings.MultipaymentTerminalIp8));
                list.Add(new MultipaymentTerminalInfo(9, settings.MultipaymentTerminalName9,
                    settings.MultipaymentTerminalSerialNumber9, settings.MultipaymentTerminalIp9));
                list.Add(new MultipaymentTerminalInfo(10, settings.MultipaymentTerminalName10,
                    settings.MultipaymentTerminalSerialNumber10, settings.MultipaymentTerminalIp10));
            }

            return list;
        }

        private void InvokeAction(Action action)
        {
            try
            {
                // Dispatcher.Invoke runs the action on the UI thread and waits for it, so handlers
                // run one at a time on that thread.
                if (Application.Current != null)
                    Application.Current.Dispatcher.Invoke((Action)(() => action()));
                else
                {
                    // Without a running application the action is dropped, and the server is
                    // cleared and detached, so later calls that use ConnectionServer would find it
                    // null.
                    ConnectionServer?.Clear();
                    ConnectionServer = null;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the action or the dispatch are logged and not rethrown, so a
                // failing handler does not reach the connection server.
                AppLog.Error("MultipaymentTerminalInfo", "InvokeAction - " + action.ToString(), ex.ToString(), "");
            }
        }
    }
}
