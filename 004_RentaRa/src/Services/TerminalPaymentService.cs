/*
 * Drives card payments, refunds and aborts on whichever of four integrated terminal back ends the
 * caller passes in: PayPoint, Baxi, Verifone VIM or Adyen's local Terminal API. A public start,
 * return or abort call first stores exactly one connection server and validates the amount, then
 * dispatches to the matching back end. PayPoint, Baxi and Verifone report back through callback
 * handlers. Adyen is called synchronously on a worker task and its response is handled inline.
 * Every path reports to the caller through TransactionStarted, TransactionSuccessful,
 * AlertOrErrorOccured and TransactionFinished, with card data packed into PaymentCardInfo. Tips
 * are kept only when both the POS setting and the terminal's reported tip agree.
 */
using Adyen;
using Adyen.Model.Nexo;
using Adyen.Model.Terminal;
using Adyen.Security;
using Adyen.Service;
using BBS.BAXI;
using PAYPOINTAPILib;
using RentaRa.Common;
using RentaRa.Common.Baxi;
using RentaRa.Common.Enums;
using RentaRa.Common.Vim;
using RentaRa.Model.AdyenTerminal;
using RentaRa.Utils;
using RentaRa.ViewModel.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using Verifone.Vim.Api;
using Verifone.Vim.Api.Common.Receipt;
using Verifone.Vim.Api.DeviceRequests.Display;
using Verifone.Vim.Api.DeviceRequests.Print;
using Verifone.Vim.Api.Events;
using Verifone.Vim.Api.Parameters;
using Verifone.Vim.Api.Results;

namespace RentaRa.Services
{
    public partial class TerminalPaymentService
    {

        #region Private Field

        /// <summary>
        /// Amount given to the last start or return call; the Verifone, PayPoint and Baxi result
        /// handlers report it as AuthorizedAmount instead of an amount read from the terminal.
        /// </summary>
        private decimal enteredValue;
        /// <summary>
        /// Cart total of the last call; PayPoint and Baxi failure handlers treat a negative value
        /// as a return order and raise an extra return-order error.
        /// </summary>
        private decimal cartTotalValue;
        /// <summary>
        /// Fixed at construction; adds AskGratuity to Adyen payment requests and decides, through
        /// GetTipsModulesConfiguration, whether a terminal-reported tip is kept.
        /// </summary>
        private readonly bool isIntegratedTerminalTipsEnabled;
        private LanguageDataViewModel languageDictionary;
        private paypoint payPointConnectionServer;
        private BaxiConnectionServer baxiConnectionServer;
        private VimConnectionServer verifoneConnectionServer;
        private IVimApi verifoneApi;
        private AdyenConnectionServer adyenConnectionServer;
        /// <summary>
        /// Latest print text from a Baxi print event; each event overwrites it, and the next
        /// successful Baxi result uses it as the receipt text.
        /// </summary>
        private string baxiBankAxept;
        /// <summary>
        /// Set true only by a Baxi result with Result 1 and RejectionSource 0, and reset to false
        /// after a Baxi return request or a final Baxi result.
        /// </summary>
        private bool isBaxiReadyForTransaction;
        /// <summary>
        /// True when any back end is stored, but a Verifone server counts only if its VimApi is
        /// non-null, so a Verifone server without an API is treated as not configured.
        /// </summary>
        private bool IsConnectionServerAdded
        {
            get
            {
                return payPointConnectionServer != null || baxiConnectionServer != null ||
                        (verifoneConnectionServer != null && verifoneConnectionServer.VimApi != null) ||
                        adyenConnectionServer != null;
            }
        }
        /// <summary>
        /// Parameters of the Verifone transaction in progress; each start clears it before adding,
        /// so it holds at most one entry, which VerifoneLoginSuccess uses to query status after a
        /// reconnect.
        /// </summary>
        private LinkedList<TransactionParameters> verifoneTransactionParametersHistory = new LinkedList<TransactionParameters>();
        /// <summary>
        /// Guard that lets PayPointOnReturn process only the first result after each PayPoint
        /// start; reset to false just before each startTransaction call.
        /// </summary>
        private bool isPayPointResultAlreadyReceived;

        #endregion Private Field

        /// <summary>
        /// Lock object that serializes PayPointOnReturn so the guard flag is checked and set
        /// atomically.
        /// </summary>
        private object syncObject = new object();
        /// <summary>
        /// ServiceID of the pending Adyen payment; only SendPaymentRequest sets it and a successful
        /// Adyen result clears it, and SendAbortRequest uses it to name the payment being aborted.
        /// </summary>
        private string CurrentPaymentServiceId = string.Empty;

        #region Public Events

        /// <summary>
        /// Arguments are the display text and the terminal id, or an empty string when the back end
        /// gives no id.
        /// </summary>
        public event Action<string, string> DebugTextUpdated;
        /// <summary>
        /// Second argument is the terminal id for Verifone, an empty string for PayPoint and Baxi,
        /// and null for Adyen.
        /// </summary>
        public event Action<PaymentCardInfo, string> TransactionSuccessful;
        public event Action ConnectionChanged;
        public event Action TransactionStarted;
        public event Action TransactionFinished;
        public event Action<PrintRequestData, string> PrintRequest;
        /// <summary>
        /// First argument is the kind, "Error" or "Alert"; the second is the message, localized
        /// where a dictionary key is used.
        /// </summary>
        public event Action<string, string> AlertOrErrorOccured;

        #endregion Public Events

        #region Constructor

        /// <summary>
        /// Only stores the tips flag and creates the language dictionary; the connection servers
        /// are supplied later with each start or return call.
        /// </summary>
        public TerminalPaymentService(bool isIntegratedTerminalTipsEnabled)
        {
            languageDictionary = new LanguageDataViewModel();
            this.isIntegratedTerminalTipsEnabled = isIntegratedTerminalTipsEnabled;
        }

        #endregion Constructor

        #region Public Method

        /// <summary>
        /// Reset to false at the start of each payment and of each Adyen call, and set true only by
        /// a back end's success path.
        /// </summary>
        public bool IsLastTransactionSuccessful { get; private set; }

        /// <summary>
        /// Resets every back end so that at most one is stored after TryAddConnectionServer.
        /// </summary>
        private void ClearConnectionServers()
        {
            baxiConnectionServer = null;
            payPointConnectionServer = null;
            verifoneConnectionServer = null;
            verifoneApi = null;
            adyenConnectionServer = null;
        }

        /// <summary>
        /// Accepts only the four known server types; null or any other type leaves all fields null,
        /// which raises the configure-terminal alert plus TransactionFinished and returns false.
        /// </summary>
        private bool TryAddConnectionServer(object connectionServer)
        {
            ClearConnectionServers();

            switch (connectionServer)
            {
                case paypoint connectionServer_paypoint:
                    payPointConnectionServer = connectionServer_paypoint;
                    break;

                case BaxiConnectionServer connectionServer_baxi:
                    baxiConnectionServer = connectionServer_baxi;
                    break;

                case VimConnectionServer connectionServerVim:
                    verifoneConnectionServer = connectionServerVim;
                    verifoneApi = verifoneConnectionServer.VimApi;
                    break;

                case AdyenConnectionServer connectionServer_adyen:
                    adyenConnectionServer = connectionServer_adyen;
                    break;
            }

            if (!IsConnectionServerAdded)
            {
                AlertOrErrorOccured?.Invoke("Error", languageDictionary.GetLangDictValue("msgConfigureTerminal", "Please configure terminal from Settings first."));
                TransactionFinished?.Invoke();
            }
            return IsConnectionServerAdded;
        }

        /// <summary>
        /// Returns false on every early exit, and each of those exits has already raised
        /// TransactionFinished to pair with the TransactionStarted raised first. The dispatch task
        /// is not awaited, so true means only that the terminal call was started; the outcome
        /// arrives through the events.
        /// </summary>
        public bool StartPaymentTransaction(object connectionServer, decimal paymentValue, decimal cartValue)
        {
            try
            {
                IsLastTransactionSuccessful = false;
                TransactionStarted?.Invoke();

                // Must run before validation and dispatch, because both read the server fields
                // this call sets.
                if (!TryAddConnectionServer(connectionServer))
                {
                    return false;
                }

                if (!IsValidData(paymentValue))
                {
                    return false;
                }

                // Called before the terminal request is sent, so the request goes out only after
                // the amount has passed validation.
                SubscribeOnTerminalEvents();
                enteredValue = paymentValue;
                cartTotalValue = cartValue;
                StartPaymentTransactionByIntegratedTerminal(paymentValue);
            }
            catch (Exception ex)
            {
                AppLog.Error(nameof(TerminalPaymentService), nameof(StartPaymentTransaction), ex.ToString(), "");
                AlertOrErrorOccured?.Invoke("Error", languageDictionary.GetLangDictValue("ProblemInTerminal", "There seems problem with terminal. please try again."));
                TransactionFinished?.Invoke();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Mirrors StartPaymentTransaction but does not reset IsLastTransactionSuccessful; the
        /// Adyen refund path resets it itself.
        /// </summary>
        public bool ReturnOrderTransaction(object connectionServer, decimal paymentValue, decimal cartValue)
        {
            try
            {
                TransactionStarted?.Invoke();

                if (!TryAddConnectionServer(connectionServer))
                {
                    return false;
                }

                if (!IsValidData(paymentValue))
                {
                    return false;
                }

                enteredValue = paymentValue;
                cartTotalValue = cartValue;

                SubscribeOnTerminalEvents();
                ReturnOrderTransactionByIntegratedTerminal(paymentValue);
            }
            catch (Exception ex)
            {
                AppLog.Error(nameof(TerminalPaymentService), nameof(ReturnOrderTransaction), ex.ToString(), "");
                AlertOrErrorOccured?.Invoke("Error", languageDictionary.GetLangDictValue("ProblemInTerminal", "There seems problem with terminal. please try again."));
                TransactionFinished?.Invoke();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Uses separate ifs rather than else-if, but TryAddConnectionServer leaves only one server
        /// non-null, so exactly one branch runs. The Adyen task is discarded, and its own try/catch
        /// raises the events.
        /// </summary>
        private void ReturnOrderTransactionByIntegratedTerminal(decimal paymentValue)
        {
            if (baxiConnectionServer != null)
            {
                MakeReturnByBaxi(paymentValue);
            }
            if (payPointConnectionServer != null)
            {
                MakeReturnByPayPoint(paymentValue);
            }
            if (verifoneConnectionServer != null)
            {
                MakeReturnByVerifone(paymentValue);
            }
            if (adyenConnectionServer != null)
            {
                _ = MakeReturnByAdyenAsync(paymentValue);
            }
        }

        /// <summary>
        /// Leaves history with the single refund entry so a later login can query this refund's
        /// status.
        /// </summary>
        private void MakeReturnByVerifone(decimal paymentValue)
        {
            if (!IsVimApiAdded(verifoneApi)) { return; }

            verifoneTransactionParametersHistory.Clear();
            verifoneConnectionServer.StartRefundTransaction(verifoneApi, paymentValue, out TransactionParameters transactionParameters);
            verifoneTransactionParametersHistory.AddLast(transactionParameters);
        }

        /// <summary>
        /// Refunds only when the terminal is not in bank mode; the amount is sent as negative
        /// hundredths, for example 12.50 becomes -1250. Convert.ToInt32 rounds a fractional result
        /// to the nearest even value.
        /// </summary>
        private void MakeReturnByPayPoint(decimal paymentValue)
        {
            if (payPointConnectionServer.isInBankMode == 0)
            {
                isPayPointResultAlreadyReceived = false;
                payPointConnectionServer.startTransaction(49, -Convert.ToInt32(paymentValue * 100), 0, 48, 0, 0);
            }
            else
            {
                AlertOrErrorOccured?.Invoke("Alert", languageDictionary.GetLangDictValue("msgMultipaymentTerminalIsBusy", "Terminal is busy"));
                TransactionFinished?.Invoke();
            }
        }

        private void MakeReturnByBaxi(decimal paymentValue)
        {
            baxiConnectionServer.BaxiReturn(paymentValue);
            isBaxiReadyForTransaction = false;
        }

        /// <summary>
        /// Acts on whichever server the last start or return stored, and returns true whatever the
        /// back end does.
        /// </summary>
        public bool AbortPaymentTransaction(object connectionServer)
        {
            AbortPaymentTransactionByIntegratedTerminal();
            return true;
        }

        private void AbortPaymentTransactionByIntegratedTerminal()
        {
            if (baxiConnectionServer != null)
            {
                MakeAbortByBaxi();
            }
            if (payPointConnectionServer != null)
            {
                MakeAbortByPayPoint();
            }
            if (verifoneConnectionServer != null)
            {
                MakeAbortByVerifone();
            }
            if (adyenConnectionServer != null)
            {
                _ = AbortAdyenPayment();
            }
        }

        private void MakeAbortByVerifone()
        {
            verifoneConnectionServer.Abort(verifoneApi);
        }

        /// <summary>
        /// Cancels only while isInBankMode is 1; in any other state nothing is sent and no event is
        /// raised.
        /// </summary>
        private void MakeAbortByPayPoint()
        {
            if (payPointConnectionServer.isInBankMode == 1)
            {
                payPointConnectionServer.cancelRequest();
            }
        }

        /// <summary>
        /// Only a false return from the Baxi abort raises events; a successful abort relies on the
        /// Baxi result handler to finish the transaction.
        /// </summary>
        private void MakeAbortByBaxi()
        {
            if (!baxiConnectionServer.BaxiAbortTransaction())
            {
                AlertOrErrorOccured?.Invoke("Error", "Error while transaction prevention");
                TransactionFinished?.Invoke();
            }
        }

        #endregion Public Method

        #region Private Method

        /// <summary>
        /// Rejects only zero; negative amounts pass, since return orders use them.
        /// </summary>
        private bool IsValidData(decimal paymentValue)
        {
            if (IsWrongValue(paymentValue))
            {
                AlertOrErrorOccured?.Invoke("Alert", languageDictionary.GetLangDictValue("msgEnterProperAmount", "Please enter proper amount."));
                TransactionFinished?.Invoke();
                return false;
            }
            return true;
        }

        private bool IsWrongValue(decimal value)
        {
            return value == decimal.Zero;
        }

        /// <summary>
        /// Uses else-if in the fixed order Baxi, PayPoint, Verifone, Adyen, and only the Adyen
        /// branch is awaited.
        /// </summary>
        private async Task StartPaymentTransactionByIntegratedTerminal(decimal paymentValue)
        {
            if (baxiConnectionServer != null)
            {
                MakeTransactionByBaxi(paymentValue);
            }
            else if (payPointConnectionServer != null)
            {
                MakeTransactionByPayPoint(paymentValue);
            }
            else if (verifoneConnectionServer != null)
            {
                MakeTransactionByVerifone(paymentValue);
            }
            else if (adyenConnectionServer != null)
            {
                await MakeTransactionByAdyen(paymentValue);
            }
        }

        /// <summary>
        /// Makes two blocking calls on a worker task. A card acquisition first reads the card, then
        /// a refund request reuses the acquisition's POI transaction id as its sale transaction id.
        /// </summary>
        private async Task MakeReturnByAdyenAsync(decimal paymentValue)
        {
            try
            {
                IsLastTransactionSuccessful = false;
                var client = GetAdyenClient();
                var paymentClient = new PosPaymentLocalApi(client);

                var encryptionCredentialDetails = new EncryptionCredentialDetails();
                encryptionCredentialDetails.AdyenCryptoVersion = 1;
                encryptionCredentialDetails.KeyIdentifier = PosHandler.AdyenInfo.KeyIdentifier;
                encryptionCredentialDetails.KeyVersion = 1;
                encryptionCredentialDetails.Password = PosHandler.AdyenInfo.Password;

                var response = await Task.Run<SaleToPOIResponse>(async () =>
                {
                    var serviceResponse = SendCardAcquisitionRequest(paymentClient, encryptionCredentialDetails, paymentValue);
                    var transactionId = (serviceResponse.MessagePayload as CardAcquisitionResponse).POIData.POITransactionID.TransactionID;
                    return SendReturnRequest(transactionId, paymentClient, encryptionCredentialDetails, paymentValue);
                });

                var paymentResponse = response.MessagePayload as PaymentResponse;

                // Success is raised only when the terminal also returns a receipt; a successful
                // response without a receipt raises only TransactionFinished.
                if (paymentResponse != null && paymentResponse.Response.Result == ResultType.Success)
                {
                    CurrentPaymentServiceId = string.Empty;
                    var args = new PaymentCardInfo();
                    AppLog.Info("response.Response.ErrorCondition.ToString() : " + paymentResponse.Response.ErrorCondition.ToString());
                    // Negated so the refund reports as a negative amount; a missing amount yields
                    // zero.
                    args.AuthorizedAmount = -(paymentResponse.PaymentResult?.AmountsResp?.AuthorizedAmount ?? decimal.Zero);
                    args.PaymentBrand = paymentResponse.PaymentResult?.PaymentInstrumentData?.CardData?.PaymentBrand;
                    args.MaskedPan = paymentResponse.PaymentResult?.PaymentInstrumentData?.CardData?.MaskedPAN;
                    args.Time = paymentResponse.PaymentResult?.PaymentAcquirerData?.AcquirerTransactionID?.TimeStamp.ToString();
                    args.CashbackAmount = paymentResponse.PaymentResult?.AmountsResp?.CashBackAmount ?? decimal.Zero;
                    args.TipsAmount = paymentResponse.PaymentResult?.AmountsResp?.TipAmount ?? decimal.Zero;
                    args.ResultString = paymentResponse.PaymentReceipt == null ? paymentResponse.Response.ErrorCondition.ToString() : ParsePaymentReceipt(paymentResponse.PaymentReceipt);

                    if (paymentResponse.PaymentReceipt != null)
                    {
                        IsLastTransactionSuccessful = true;

                        TransactionSuccessful?.Invoke(args, null);
                    }
                }
                else
                {
                    AlertOrErrorOccured?.Invoke("Error", $"{paymentResponse.Response.ErrorCondition}");
                }

                TransactionFinished?.Invoke();
            }
            catch (Exception ex)
            {
                // Matches the exact exception message text. On a timeout an abort is sent without
                // awaiting it, and the raw message is shown instead of the localized one.
                if (ex.Message == "HTTP Exception timeout")
                {
                    AbortAdyenPayment();
                    AlertOrErrorOccured?.Invoke("Error", ex.Message ?? "");
                    TransactionFinished?.Invoke();
                    return;
                }
                AlertOrErrorOccured?.Invoke("Error", languageDictionary.GetLangDictValue("ProblemInTerminal", "There seems problem with terminal. please try again."));
                TransactionFinished?.Invoke();
                AppLog.Info("Error occured MakeReturnByAdyenAsync : " + ex.Message);
            }
        }

        /// <summary>
        /// Math.Abs lets callers pass either sign; for example, -20 and 20 both request a refund of
        /// 20.
        /// </summary>
        private SaleToPOIResponse SendReturnRequest(string transactionId, PosPaymentLocalApi paymentClient, EncryptionCredentialDetails encryptionCredentialDetails, decimal paymentValue)
        {
            var saleToPOIRequest = new SaleToPOIRequest();

            // ServiceID is the day of month and time to the second, as eight digits, and is built
            // separately for each request.
            saleToPOIRequest.MessageHeader = new MessageHeader
            {
                MessageType = MessageType.Request,
                MessageClass = MessageClassType.Service,
                MessageCategory = MessageCategoryType.Payment,
                POIID = PosHandler.AdyenInfo.TerminalId,
                SaleID = Environment.MachineName,
                ServiceID = DateTime.Now.ToString("ddHHmmss")
            };

            saleToPOIRequest.MessagePayload = new PaymentRequest
            {
                SaleData = new SaleData
                {
                    SaleTransactionID = new TransactionIdentification
                    {
                        TransactionID = transactionId,
                        TimeStamp = DateTime.Now
                    }
                },
                PaymentData = new PaymentData
                {
                    PaymentType = PaymentType.Refund
                },
                PaymentTransaction = new PaymentTransaction
                {
                    AmountsReq = new AmountsReq
                    {
                        Currency = "NOK",
                        RequestedAmount = Math.Abs(paymentValue),
                    }
                }
            };

            var response = paymentClient.TerminalApiLocal(saleToPOIRequest, encryptionCredentialDetails);
            return response;
        }

        /// <summary>
        /// Fetches AdyenInfo from the backend only the first time it is missing and keeps it in
        /// PosHandler for later calls. A new Client is built on every call.
        /// </summary>
        private Client GetAdyenClient()
        {
            if (PosHandler.AdyenInfo == null)
            {
                var adyenService = new AdyenService(ApplicationVariables.AccessToken, ApplicationVariables.ApiUrl, ApplicationVariables.ApiHeaderName, ApplicationVariables.ApiHeaderValuePrefix);
                PosHandler.AdyenInfo = adyenService.GetAdyenInfo();
            }

            var adyenConfig = new AdyenConfig();
            return new Client(adyenConfig.Config);
        }

        /// <summary>
        /// The blocking Terminal API call runs on a worker task; the response is then mapped to
        /// PaymentCardInfo and raised as events.
        /// </summary>
        private async Task MakeTransactionByAdyen(decimal paymentValue)
        {
            try
            {
                IsLastTransactionSuccessful = false;
                var client = GetAdyenClient();
                var paymentClient = new PosPaymentLocalApi(client);

                var encryptionCredentialDetails = new EncryptionCredentialDetails();
                encryptionCredentialDetails.AdyenCryptoVersion = 1;
                encryptionCredentialDetails.KeyIdentifier = PosHandler.AdyenInfo.KeyIdentifier;
                encryptionCredentialDetails.KeyVersion = 1;
                encryptionCredentialDetails.Password = PosHandler.AdyenInfo.Password;

                var response = await Task.Run<SaleToPOIResponse>(async () =>
                {
                    return SendPaymentRequest(paymentClient, encryptionCredentialDetails, paymentValue);
                });


                var paymentResponse = response.MessagePayload as PaymentResponse;

                if (paymentResponse != null && paymentResponse.Response.Result == ResultType.Success)
                {
                    CurrentPaymentServiceId = string.Empty;
                    var args = new PaymentCardInfo();
                    // Falls back to the requested amount when the terminal omits AmountsResp.
                    args.AuthorizedAmount = paymentResponse.PaymentResult.AmountsResp?.AuthorizedAmount ?? paymentValue;
                    args.PaymentBrand = paymentResponse.PaymentResult.PaymentInstrumentData?.CardData?.PaymentBrand;
                    args.MaskedPan = paymentResponse.PaymentResult.PaymentInstrumentData?.CardData?.MaskedPAN;
                    args.Time = paymentResponse.PaymentResult.PaymentAcquirerData?.AcquirerTransactionID?.TimeStamp.ToString();
                    args.CashbackAmount = paymentResponse.PaymentResult.AmountsResp?.CashBackAmount ?? decimal.Zero;
                    args.TipsAmount = paymentResponse.PaymentResult.AmountsResp?.TipAmount ?? decimal.Zero;
                    // Tips are subtracted so AuthorizedAmount is the base amount; for example,
                    // authorized 110 with tip 10 reports 100 and tips 10.
                    if (args.TipsAmount > decimal.Zero)
                    {
                        args.AuthorizedAmount = args.AuthorizedAmount - args.TipsAmount;
                    }
                    // Without a receipt, the error condition's text is stored instead.
                    args.ResultString = paymentResponse.PaymentReceipt == null ? paymentResponse.Response.ErrorCondition.ToString() : ParsePaymentReceipt(paymentResponse.PaymentReceipt);

                    if (paymentResponse.PaymentReceipt != null)
                    {
                        IsLastTransactionSuccessful = true;

                        TransactionSuccessful?.Invoke(args, null);
                    }
                }
                else
                {
                    AlertOrErrorOccured?.Invoke("Error", $"{paymentResponse.Response.ErrorCondition}");
                }

                TransactionFinished?.Invoke();
            }
            catch (Exception ex)
            {
                if (ex.Message == "HTTP Exception timeout")
                {
                    AbortAdyenPayment();
                    AlertOrErrorOccured?.Invoke("Error", ex.Message ?? "");
                    TransactionFinished?.Invoke();
                    return;
                }
                AlertOrErrorOccured?.Invoke("Error", languageDictionary.GetLangDictValue("ProblemInTerminal", "There seems problem with terminal. please try again."));
                TransactionFinished?.Invoke();
                AppLog.Info("Error occured MakeTransactionByAdyen : " + ex.Message);
            }
        }

        /// <summary>
        /// Reads only the first receipt's lines; each non-empty decoded line is followed by "\n",
        /// and lines that decode to an empty string are dropped.
        /// </summary>
        private string ParsePaymentReceipt(PaymentReceipt[] paymentReceipt)
        {
            var paymentReceiptString = new StringBuilder();

            foreach (var outputText in paymentReceipt?.First().OutputContent.OutputText)
            {
                var text = GetTextFromUrlCode(outputText.Text);
                if (!string.IsNullOrEmpty(text))
                {
                    paymentReceiptString.Append(text);
                    paymentReceiptString.Append("\n");
                }
            }
            return paymentReceiptString.ToString();
        }

        /// <summary>
        /// Turns one URL-encoded receipt line into display text. For example,
        /// "name=Total&amp;value=100%2c00&amp;key=x" is cut at "&amp;key=" and becomes " Total:
        /// 100,00". Lines lacking "value=" or "&amp;key=" return an empty string, and a filler line
        /// returns a single space.
        /// </summary>
        private string GetTextFromUrlCode(string text)
        {
            if (text == "key=filler")
            {
                return " ";
            }

            if (!text.Contains("value=") || !text.Contains("&key="))
            {
                return "";
            }

            int index = text.IndexOf("&key=");
            // Each escape is replaced on its own, so a two-byte sequence such as "%c3%b8" becomes
            // two characters, not one. Escapes outside this table stay as they are.
            return text.Remove(index).Replace("name=", " ").Replace("&value=", ": ").Replace("%20", " ").Replace("%3a", ":").Replace("%2a", "*").Replace("%2c", ",").Replace("%c3", "Ã").Replace("%b8", "¸");
        }

        /// <summary>
        /// Stores the ServiceID before sending, so an abort issued while this call blocks can
        /// reference the payment.
        /// </summary>
        private SaleToPOIResponse SendPaymentRequest(PosPaymentLocalApi paymentClient, EncryptionCredentialDetails encryptionCredentialDetails, decimal paymentValue)
        {
            CurrentPaymentServiceId = DateTime.Now.ToString("ddHHmmss");

            var saleToPOIRequest = new SaleToPOIRequest();

            saleToPOIRequest.MessageHeader = new MessageHeader
            {
                MessageType = MessageType.Request,
                MessageClass = MessageClassType.Service,
                MessageCategory = MessageCategoryType.Payment,
                POIID = PosHandler.AdyenInfo.TerminalId,
                SaleID = Environment.MachineName,
                ServiceID = CurrentPaymentServiceId
            };

            saleToPOIRequest.MessagePayload = new PaymentRequest
            {
                SaleData = new SaleData
                {
                    SaleTransactionID = new TransactionIdentification
                    {
                        TransactionID = DateTime.Now.ToString("yyyyMMddHHmmss"),
                        TimeStamp = DateTime.Now
                    },
                    SaleToAcquirerData = new SaleToAcquirerData
                    {
                        TenderOption = isIntegratedTerminalTipsEnabled ? "ReceiptHandler,AllowPartialAuthorisation,AskGratuity" : "ReceiptHandler,AllowPartialAuthorisation"
                    }
                },
                PaymentTransaction = new PaymentTransaction
                {
                    AmountsReq = new AmountsReq
                    {
                        Currency = "NOK",
                        RequestedAmount = paymentValue
                    }
                }
            };

            var response = paymentClient.TerminalApiLocal(saleToPOIRequest, encryptionCredentialDetails);
            return response;
        }

        /// <summary>
        /// Used only by the refund path to read the card and obtain a POI transaction id before the
        /// refund request.
        /// </summary>
        private SaleToPOIResponse SendCardAcquisitionRequest(PosPaymentLocalApi paymentClient, EncryptionCredentialDetails encryptionCredentialDetails, decimal paymentValue)
        {
            var saleToPOIRequest = new SaleToPOIRequest();

            saleToPOIRequest.MessageHeader = new MessageHeader
            {
                MessageType = MessageType.Request,
                MessageClass = MessageClassType.Service,
                MessageCategory = MessageCategoryType.CardAcquisition,
                POIID = PosHandler.AdyenInfo.TerminalId,
                SaleID = Environment.MachineName,
                ServiceID = DateTime.Now.ToString("ddHHmmss")
            };

            saleToPOIRequest.MessagePayload = new CardAcquisitionRequest
            {
                SaleData = new SaleData
                {
                    SaleTransactionID = new TransactionIdentification
                    {
                        TransactionID = DateTime.Now.ToString("yyyyMMddHHmmss"),
                        TimeStamp = DateTime.Now
                    },
                    TokenRequestedType = TokenRequestedType.Customer
                },
                CardAcquisitionTransaction = new CardAcquisitionTransaction
                {
                    TotalAmount = paymentValue
                }
            };

            var response = paymentClient.TerminalApiLocal(saleToPOIRequest, encryptionCredentialDetails);
            return response;
        }

        /// <summary>
        /// The abort response is not inspected; only an exception raises TransactionFinished here.
        /// </summary>
        private async Task AbortAdyenPayment()
        {
            try
            {
                var client = GetAdyenClient();
                var paymentClient = new PosPaymentLocalApi(client);

                var encryptionCredentialDetails = new EncryptionCredentialDetails();
                encryptionCredentialDetails.AdyenCryptoVersion = 1;
                encryptionCredentialDetails.KeyIdentifier = PosHandler.AdyenInfo.KeyIdentifier;
                encryptionCredentialDetails.KeyVersion = 1;
                encryptionCredentialDetails.Password = PosHandler.AdyenInfo.Password;

                var response = await Task.Run<SaleToPOIResponse>(async () =>
                {
                    return SendAbortRequest(paymentClient, encryptionCredentialDetails);
                });
            }
            catch
            {
                TransactionFinished?.Invoke();
            }
        }

        private SaleToPOIResponse SendAbortRequest(PosPaymentLocalApi paymentClient, EncryptionCredentialDetails encryptionCredentialDetails)
        {
            var saleToPOIRequest = new SaleToPOIRequest();

            saleToPOIRequest.MessageHeader = new MessageHeader
            {
                MessageType = MessageType.Request,
                MessageClass = MessageClassType.Service,
                MessageCategory = MessageCategoryType.Abort,
                POIID = PosHandler.AdyenInfo.TerminalId,
                SaleID = Environment.MachineName,
                ServiceID = DateTime.Now.ToString("ddHHmmss")
            };

            // MessageReference names the payment to cancel by this machine's SaleID and
            // CurrentPaymentServiceId.
            saleToPOIRequest.MessagePayload = new AbortRequest
            {
                AbortReason = "MerchantAbort",
                MessageReference = new MessageReference
                {
                    MessageCategory = MessageCategoryType.Payment,
                    SaleID = Environment.MachineName,
                    ServiceID = CurrentPaymentServiceId
                }
            };

            var response = paymentClient.TerminalApiLocal(saleToPOIRequest, encryptionCredentialDetails);
            return response;
        }

        /// <summary>
        /// Clears history before adding, so only this purchase can be re-queried after a reconnect.
        /// </summary>
        private void MakeTransactionByVerifone(decimal paymentValue)
        {
            if (!IsVimApiAdded(verifoneApi)) { return; }

            verifoneTransactionParametersHistory.Clear();
            verifoneConnectionServer.StartPurchaseTransaction(verifoneApi, paymentValue, out TransactionParameters transactionParameters);
            verifoneTransactionParametersHistory.AddLast(transactionParameters);
        }

        /// <summary>
        /// Raises only the alert; callers return without sending a request.
        /// </summary>
        private bool IsVimApiAdded(IVimApi verifoneApi)
        {
            if (verifoneApi == null)
            {
                AlertOrErrorOccured?.Invoke("Error", languageDictionary.GetLangDictValue("ProblemInTerminal", "There seems problem with terminal. please try again."));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Every change is journaled, but only Connected and Disconnected are passed on, and only
        /// Disconnected raises an alert.
        /// </summary>
        private void VerifoneConnectionChanged(object sender, ConnectionChangedEvent result)
        {
            var journal = ApplicationVariables.ObjJournalModel;
            journal.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(),
                languageDictionary.GetLangDictValue(EnumJournalEventText.JournalVerifoneTPSConnectionChanged.ToString(), "Verifone connection changed") ?? "",
                UserInfoDTO.SellerId);
            if (result.Type == ConnectionChangedEventType.Disconnected)
            {
                AlertOrErrorOccured?.Invoke("Error", "Verifone lost the connection with POS");
            }
            if (result.Type == ConnectionChangedEventType.Connected ||
                result.Type == ConnectionChangedEventType.Disconnected)
            {
                ConnectionChanged?.Invoke();
            }
        }

        private void VerifonePrintRequest(object sender, PrintRequestData requestData, string plainTextPrint)
        {
            PrintRequest?.Invoke(requestData, plainTextPrint);
        }

        private void VerifoneDisplayRequest(object sender, DisplayRequestData displayRequestData, string plainTextDisplay)
        {
            DebugTextUpdated?.Invoke(plainTextDisplay, displayRequestData.TerminalId);
        }

        /// <summary>
        /// Journals the failure, reports the error and additional reason, and unsubscribes; the
        /// parameter history is left in place.
        /// </summary>
        private void VerifoneTransactionFailure(object sender, TransactionFailureResult result)
        {
            var journal = ApplicationVariables.ObjJournalModel;
            journal.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(),
                languageDictionary.GetLangDictValue(EnumJournalEventText.JournalVerifoneTPSTransactionFailure.ToString(), "Verifone transaction failed") ?? "",
                UserInfoDTO.SellerId);
            AlertOrErrorOccured?.Invoke("Error", result.Error.ToString() + ". " + result.AdditionalReason);
            TransactionFinished?.Invoke();
            UnsubscribeConnectionServersFromTerminalEvents();
        }

        /// <summary>
        /// Maps the Verifone result to PaymentCardInfo, reports the requested amount, and clears
        /// history so a later login does not re-query this transaction. Exceptions are only logged.
        /// </summary>
        private void VerifoneTransactionSuccess(object sender, TransactionResult result)
        {
            try
            {
                var journal = ApplicationVariables.ObjJournalModel;
                journal.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(),
                    languageDictionary.GetLangDictValue(EnumJournalEventText.JournalVerifoneTPSTransactionSuccess.ToString(), "Verifone transaction successful") ?? "",
                    UserInfoDTO.SellerId);
                IsLastTransactionSuccessful = true;
                var paymentData = new PaymentCardInfo();
                paymentData.PaymentBrand = result.PaymentInstrumentData.CardData.PaymentBrand;
                paymentData.MaskedPan = result.PaymentInstrumentData.CardData.MaskedPan;
                paymentData.AuthorizedAmount = enteredValue;
                paymentData.CashbackAmount = result.CashbackAmount;
                // The tip survives only when tips are enabled and the terminal reports a non-zero
                // tip.
                paymentData.TipsAmount = GetTipsAmount(result.TipAmount, GetTipsModulesConfiguration(result.TipAmount));
                paymentData.ServiceID = result.ServiceId;

                var formattedTexts = result.Receipts?.FirstOrDefault()?.Content.Text.FormattedTexts;
                for (int i = 0; formattedTexts != null && i < formattedTexts.Count; i++)
                {
                    if (i > 5)
                    {
                        paymentData.ResultString += formattedTexts[i].Text;
                    }
                }
                TransactionSuccessful?.Invoke(paymentData, result.TerminalId);
                TransactionFinished?.Invoke();
                UnsubscribeConnectionServersFromTerminalEvents();
                verifoneTransactionParametersHistory.Clear();
            }
            catch (Exception Ex)
            {
                AppLog.Error(nameof(TerminalPaymentService), nameof(VerifoneTransactionSuccess), Ex.ToString(), "");
            }
        }

        /// <summary>
        /// After a reconnect login, asks the terminal for the status of the last started
        /// transaction; the answer arrives in the two status handlers below.
        /// </summary>
        private void VerifoneLoginSuccess(object sender, LoginResult result)
        {
            if (verifoneTransactionParametersHistory.Count > 0)
            {
                verifoneConnectionServer.TransactionStatus(verifoneApi, verifoneTransactionParametersHistory.Last.Value.ServiceId);
            }
        }

        /// <summary>
        /// Reached when the status query itself fails; it reports the error and unsubscribes, as a
        /// transaction failure does.
        /// </summary>
        private void VerifoneTransactionStatusFailure(object sender, TransactionStatusFailureResult statusResult)
        {
            var journal = ApplicationVariables.ObjJournalModel;
            journal.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(),
                languageDictionary.GetLangDictValue(EnumJournalEventText.JournalVerifoneTPSTransactionStatusFailure.ToString(), "Verifone after reconnect failed") ?? "",
                UserInfoDTO.SellerId);
            AlertOrErrorOccured?.Invoke("Error", statusResult.Error.ToString() + ". " + statusResult.AdditionalReason);
            TransactionFinished?.Invoke();
            UnsubscribeConnectionServersFromTerminalEvents();
        }

        /// <summary>
        /// Treats a successful status answer like VerifoneTransactionSuccess; a failed transaction
        /// inside it raises the failure's error and reason instead.
        /// </summary>
        private void VerifoneTransactionStatusSuccess(object sender, TransactionStatusResult statusResult)
        {
            try
            {
                var journal = ApplicationVariables.ObjJournalModel;
                journal.InsertJournalEvent(EnumJournalEventCodes.Other.ToString(),
                    languageDictionary.GetLangDictValue(EnumJournalEventText.JournalVerifoneTPSTransactionStatusSuccess.ToString(), "Verifone after reconnect successful") ?? "",
                    UserInfoDTO.SellerId);
                if (statusResult.IsTransactionSuccess)
                {
                    var transactionResult = statusResult.TransactionResult;
                    IsLastTransactionSuccessful = true;
                    var paymentData = new PaymentCardInfo();
                    paymentData.PaymentBrand = transactionResult.PaymentInstrumentData.CardData.PaymentBrand;
                    paymentData.MaskedPan = transactionResult.PaymentInstrumentData.CardData.MaskedPan;
                    paymentData.AuthorizedAmount = enteredValue;
                    paymentData.CashbackAmount = transactionResult.CashbackAmount;
                    paymentData.TipsAmount = GetTipsAmount(transactionResult.TipAmount, GetTipsModulesConfiguration(transactionResult.TipAmount));
                    paymentData.ServiceID = transactionResult.ServiceId;

                    var formattedTexts = transactionResult.Receipts?.FirstOrDefault()?.Content.Text.FormattedTexts;
                    for (int i = 0; formattedTexts != null && i < formattedTexts.Count; i++)
                    {
                        if (i > 5)
                        {
                            paymentData.ResultString += formattedTexts[i].Text;
                        }
                    }
                    TransactionSuccessful?.Invoke(paymentData, transactionResult.TerminalId);
                }
                else
                {
                    AlertOrErrorOccured?.Invoke("Error", $"{statusResult.TransactionFailureResult.Error}. {statusResult.TransactionFailureResult.AdditionalReason}");
                }
                TransactionFinished?.Invoke();
                UnsubscribeConnectionServersFromTerminalEvents();
                verifoneTransactionParametersHistory.Clear();
            }
            catch (Exception Ex)
            {
                AppLog.Error(nameof(TerminalPaymentService), nameof(VerifoneTransactionSuccess), Ex.ToString(), "");
            }
        }

        /// <summary>
        /// Starts only when the terminal is open and not in bank mode, sending the amount in
        /// hundredths; for example, 99.99 becomes 9999. A closed terminal gives the not-configured
        /// error, and an open one in bank mode gives the busy alert.
        /// </summary>
        private void MakeTransactionByPayPoint(decimal enteredValue)
        {
            if (payPointConnectionServer.isInBankMode == 0 && payPointConnectionServer.isOpen == 1)
            {
                isPayPointResultAlreadyReceived = false;
                payPointConnectionServer.startTransaction(48, Convert.ToInt32(enteredValue * 100), 0, 48, 0, 0);
            }
            else if (payPointConnectionServer.isOpen == 0)
            {
                AlertOrErrorOccured?.Invoke("Error", languageDictionary.GetLangDictValue("TerminalNotConfigured", "Terminal is not configured. Set correct settings and reload application"));
                TransactionFinished?.Invoke();
            }
            else
            {
                AlertOrErrorOccured?.Invoke("Alert", languageDictionary.GetLangDictValue("msgMultipaymentTerminalIsBusy", "Terminal is busy"));
                TransactionFinished?.Invoke();
            }
        }

        /// <summary>
        /// Processes only the first result per start; the flag is set before the try, so a repeated
        /// callback or one after an exception is ignored.
        /// </summary>
        private void PayPointOnReturn()
        {
            lock (syncObject)
            {
                if (isPayPointResultAlreadyReceived)
                {
                    return;
                }
                isPayPointResultAlreadyReceived = true;
                short result = payPointConnectionServer.result;
                short accumulator = payPointConnectionServer.accumulator;
                PaypointLocalModeData payPointLocalModeData = new PaypointLocalModeData(payPointConnectionServer.localModeData);
                try
                {
                    // A result of 33 with a negative cart total raises the return-order error,
                    // then falls through to TransactionFinished.
                    if (result == 33 && cartTotalValue < 0)
                    {
                        AlertOrErrorOccured?.Invoke("Error", languageDictionary.GetLangDictValue("msgErrorReturnOrderTerminal", "Error in return order process with integrated terminal."));
                    }
                    if (result == 32)
                    {
                        // Only result 32 with accumulator 32 or 34 counts as success; every other
                        // combination just finishes and unsubscribes.
                        if (accumulator == 32 || accumulator == 34)
                        {
                            IsLastTransactionSuccessful = true;
                            var paymentData = new PaymentCardInfo();
                            paymentData.AuthorizedAmount = enteredValue;
                            // The tip is the terminal's amount minus the entered amount; for
                            // example, 110 - 100 gives 10, kept only when tips are enabled.
                            // Refunds, which have a negative entered amount, always report zero.
                            paymentData.TipsAmount = (enteredValue < 0.0M) ? 0.0M : GetTipsAmount(payPointLocalModeData.GetAmount() - enteredValue, GetTipsModulesConfiguration(payPointLocalModeData.GetAmount() - enteredValue));
                            paymentData.PaymentBrand = payPointLocalModeData.GetCardProvider();
                            paymentData.MaskedPan = payPointLocalModeData.GetPrimaryAccountNumber();
                            paymentData.ResultString = payPointConnectionServer.printNormal +
                                                        payPointConnectionServer.printSignature;
                            paymentData.Time = payPointLocalModeData.GetTime();
                            TransactionSuccessful?.Invoke(paymentData, string.Empty);
                        }
                    }
                    TransactionFinished?.Invoke();
                    UnsubscribeConnectionServersFromTerminalEvents();
                }
                catch (Exception ex)
                {
                    AppLog.Error(nameof(TerminalPaymentService), nameof(PayPointOnReturn), ex.ToString(), "");
                }
            }
        }

        /// <summary>
        /// Only status type 1 is handled; its display text is forwarded, and a case-sensitive
        /// "DUPLIKAT" match ends the transaction.
        /// </summary>
        private void PayPointOnStatus(short statusType)
        {
            //Display
            if (statusType == 1)
            {
                // Appending NewLine means an empty or null display still yields whitespace only,
                // which the next check filters out.
                string text = payPointConnectionServer.display + Environment.NewLine;
                if (!string.IsNullOrWhiteSpace(text))
                {
                    DebugTextUpdated?.Invoke(text, string.Empty);
                }
                string textLower = text;
                if (textLower.Contains("DUPLIKAT"))
                {
                    AlertOrErrorOccured?.Invoke("Error", languageDictionary.GetLangDictValue("msgDuplicatePurchase", "This purchase is a duplicate!"));
                    TransactionFinished?.Invoke();
                    UnsubscribeConnectionServersFromTerminalEvents();
                }
            }
        }

        private void MakeTransactionByBaxi(decimal enteredValue)
        {
            baxiConnectionServer.BaxiPayment(enteredValue);
        }

        /// <summary>
        /// Stored rather than raised; BaxiResultReceived attaches it to the successful payment.
        /// </summary>
        private void BaxiPrintRequest(object sender, PrintTextEventArgs args)
        {
            baxiBankAxept = args.PrintText;
        }

        private void BaxiDebugTextChanged(object sender, DisplayTextEventArgs displayTextArgs)
        {
            // Lowercased before forwarding and matching, so the duplicate check ignores case. The
            // duplicate path finishes the transaction but does not unsubscribe.
            var debugText = displayTextArgs.DisplayText.ToLower();
            DebugTextUpdated?.Invoke(debugText, string.Empty);

            if (debugText.Contains("duplikat"))
            {
                AlertOrErrorOccured?.Invoke("Error", languageDictionary.GetLangDictValue("msgDuplicatePurchase", "This purchase is a duplicate!"));
                TransactionFinished?.Invoke();
            }
        }

        /// <summary>
        /// Unsubscribes first, logs the code and text, and finishes without raising an alert, so
        /// the user sees no message for this path.
        /// </summary>
        private void BaxiErrorOccured(object sender, BaxiErrorEventArgs args)
        {
            UnsubscribeConnectionServersFromTerminalEvents();
            AppLog.Error(
                nameof(TerminalPaymentService),
                nameof(BaxiErrorOccured),
                $"Error code:{args.ErrorCode}\rError text:{args.ErrorString}\r",
                string.Empty);
            TransactionFinished?.Invoke();
        }

        /// <summary>
        /// Result 0 is success, 1 with RejectionSource 0 only marks the terminal ready, and 2 is a
        /// rejection; any other combination changes nothing.
        /// </summary>
        private void BaxiResultReceived(object sender, LocalModeEventArgs baxiResult)
        {
            if (baxiResult.Result == 0)
            {
                IsLastTransactionSuccessful = true;
                var paymentData = new PaymentCardInfo();
                // The tip arrives in hundredths; for example, 250 becomes 2.50.
                var tipAmount = (baxiResult.TipAmount != 0) ? (decimal)baxiResult.TipAmount / 100 : 0.0M;
                paymentData.AuthorizedAmount = enteredValue;
                paymentData.TipsAmount = GetTipsAmount(tipAmount, GetTipsModulesConfiguration(tipAmount));
                paymentData.MaskedPan = baxiResult.TruncatedPan;
                paymentData.PaymentBrand = baxiResult.CardIssuerName;
                paymentData.ResultString = baxiBankAxept;
                TransactionSuccessful?.Invoke(paymentData, string.Empty);
                TransactionFinished?.Invoke();
                UnsubscribeConnectionServersFromTerminalEvents();
                isBaxiReadyForTransaction = false;
            }
            if (baxiResult.Result == 1 && baxiResult.RejectionSource == 0)
            {
                isBaxiReadyForTransaction = true;
            }
            if (baxiResult.Result == 2)
            {
                if (cartTotalValue < 0)
                {
                    AlertOrErrorOccured?.Invoke("Error", languageDictionary.GetLangDictValue("msgErrorReturnOrderTerminal", "Error in return order process with integrated terminal."));
                }
                // Only these two rejection reasons from source 3 get a specific alert; other
                // rejections just finish.
                if (baxiResult.RejectionSource == 3)
                {
                    if (baxiResult.RejectionReason == "2:0")
                    {
                        AlertOrErrorOccured?.Invoke("Alert", "Avbrutt av operator.");
                    }
                    if (baxiResult.RejectionReason == "2:1")
                    {
                        AlertOrErrorOccured?.Invoke("Alert", "Avbrutt av kunde.");
                    }
                }
                TransactionFinished?.Invoke();
                UnsubscribeConnectionServersFromTerminalEvents();
                isBaxiReadyForTransaction = false;
            }
        }

        #endregion Private Method

        #region Region Tips

        /// <summary>
        /// Maps the POS tips setting and whether the terminal reported a tip to one of four cases.
        /// For example, tips enabled with tip 5 gives POSYesTerminalYes, and tips disabled with tip
        /// 0 gives POSNoTerminalNo.
        /// </summary>
        private TipsModulesConfiguration GetTipsModulesConfiguration(decimal tipsAmount)
        {
            if (isIntegratedTerminalTipsEnabled)
            {
                if (tipsAmount != decimal.Zero)
                {
                    return TipsModulesConfiguration.POSYesTerminalYes;
                }
                if (tipsAmount == decimal.Zero)
                {
                    return TipsModulesConfiguration.POSYesTerminalNo;
                }
            }
            else
            {
                if (tipsAmount != decimal.Zero)
                {
                    return TipsModulesConfiguration.POSNoTerminalYes;
                }
            }
            return TipsModulesConfiguration.POSNoTerminalNo;
        }

        /// <summary>
        /// Zeroes the tip in every case except POSYesTerminalYes, so a tip is kept only when both
        /// the POS and the terminal report one.
        /// </summary>
        private decimal GetTipsAmount(decimal tipsAmount, TipsModulesConfiguration tipsConfiguration)
        {
            switch (tipsConfiguration)
            {
                case TipsModulesConfiguration.POSNoTerminalNo:
                    tipsAmount = 0;
                    break;

                case TipsModulesConfiguration.POSNoTerminalYes:
                    tipsAmount = 0;
                    break;

                case TipsModulesConfiguration.POSYesTerminalNo:
                    tipsAmount = 0;
                    break;
            }
            return tipsAmount;
        }

        /// <summary>
        /// Names the four combinations of the POS tips setting and a non-zero terminal tip.
        /// </summary>
        private enum TipsModulesConfiguration
        {
            POSYesTerminalYes,
            POSNoTerminalYes,
            POSYesTerminalNo,
            POSNoTerminalNo
        }

        #endregion Region Tips
    }
}
