/*
 * Starts a card payment of the entered prefill amount on the configured integrated terminal and
 * returns without waiting for the result, which arrives later through the event handlers wired
 * here. The amount is kept in fields outside this method before the transaction starts. Every
 * branch that starts no transaction, and every exception, calls UnlockTerminalVariableSet and, for
 * the last two cases, shows a message.
 */
using System;
using BBS.BAXI;
using RentaRa.Common;
using RentaRa.Common.Enums;
using RentaRa.Views.UserControls;

namespace RentaRa.ViewModel
{
    public partial class PrefillVoucherViewModel
    {
        #region Terminal payment

        /// <summary>
        /// Takes the prefill amount with the integrated terminal of this POS (PosHandler.TerminalOperator); its result comes
        /// through the terminal's events (PayPoint, BAXI or Verifone), which save the voucher when the payment is accepted.
        /// </summary>
        private void TerminalPaymentCommandExecute()
        {
            try
            {
                // An exception from reading the amount also ends in the catch below, so bad input
                // gives the terminal error message.
                decimal value = CoreHelper.ConvertToDecimal(_txtAmount.Text.Trim());
                _integratedCustomerPaidAmount = value;
                _isCardButtonPressed = true;
                DebugText = string.Empty;

                // Trimmed and lowercased to match the enum member names, e.g. " PayPoint " becomes
                // "paypoint"; a null operator stays null and falls through to the configure
                // message.
                string terminalOperator = PosHandler.TerminalOperator?.Trim().ToLower();
                if (terminalOperator == EnumTerminalOperators.paypoint.ToString() && ApplicationVariables.PointObject != null)
                {
                    // Each handler is removed before it is added, so pressing the button again
                    // leaves one subscription and each event runs its handler once.
                    ApplicationVariables.PointObject.OnStatus -= PayPoint_OnStatus;
                    ApplicationVariables.PointObject.OnStatus += PayPoint_OnStatus;
                    ApplicationVariables.PointObject.OnReturn -= PayPoint_OnReturn;
                    ApplicationVariables.PointObject.OnReturn += PayPoint_OnReturn;
                    m_PaypointEvent -= MainPaypointEvent;
                    m_PaypointEvent += MainPaypointEvent;
                    // A false result means the purchase did not start, so the state set for this
                    // payment is released.
                    if (!startTrans(transTypes.TRANS_PURCHASE, value))
                    {
                        UnlockTerminalVariableSet();
                    }
                }
                else if (terminalOperator == EnumTerminalOperators.baxi.ToString() && ApplicationVariables.BaxiConnectionServer != null)
                {
                    if (!BaxiPayment(value))
                    {
                        UnlockTerminalVariableSet();
                    }
                }
                else if (terminalOperator == EnumTerminalOperators.verifone.ToString() && ApplicationVariables.VimConnectionServer != null && ApplicationVariables.IntegratedVimApi != null)
                {
                    ApplicationVariables.VimConnectionServer.TransactionSuccess += VimConnectionServer_TransactionSuccess;
                    ApplicationVariables.VimConnectionServer.TransactionFailure += VimConnectionServer_TransactionFailure;
                    ApplicationVariables.VimConnectionServer.DisplayRequest += VimConnectionServer_DisplayRequest;
                    ApplicationVariables.VimConnectionServer.ConnectionChanged += VimConnectionServer_ConnectionChanged;
                    // The result comes through the four handlers subscribed above.
                    ApplicationVariables.VimConnectionServer.StartPurchaseTransaction(ApplicationVariables.IntegratedVimApi, value, out _);
                }
                else
                {
                    // Reached when no operator matches or its connection object is null.
                    UnlockTerminalVariableSet();
                    new UcAlertMessageBox(_langDataVM.GetLangDictValue("msgConfigureTerminal", "Please configure terminal from Settings first."), true).ShowDialog();
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("PrefillVoucherViewModel", "TerminalPaymentCommandExecute", ex.ToString(), "");
                UnlockTerminalVariableSet();
                new UcErrorMessageBox(_langDataVM.GetLangDictValue("ProblemInTerminal", "There seems problem with terminal. please try again."), true).ShowDialog();
            }
        }

        #endregion Terminal payment
    }
}
