/*
 * Starts the payment terminals from the values PosHandler holds, so PosHandler.Load has to have
 * run first. The integrated terminal and the multipayment terminals start in separate try blocks,
 * so an exception in one is logged and the other still starts. The integrated terminal is picked
 * by comparing the lowercased operator name with enum names. The connection object it creates goes
 * into ApplicationVariables for the rest of the program.
 */
using PAYPOINTAPILib;
using RentaRa.Common.Baxi;
using RentaRa.Common.Enums;
using RentaRa.Common.Vim;
using System;
using System.Linq;

namespace RentaRa.Common
{
    /// <summary>
    /// Starts the payment terminals of this POS after its settings are loaded: the integrated terminal the POS settings name
    /// (TerminalOperator) and the terminals of the multipayment module.
    /// </summary>
    public static class TerminalStarter
    {
        #region Public Methods

        public static void Start()
        {
            try
            {
                if (PosHandler.IsIntegratedTerminal && !string.IsNullOrEmpty(PosHandler.TerminalOperator))
                {
                    // ToLower lets "Verifone" match the name of EnumTerminalOperators.verifone. An
                    // operator matching none of the three names starts nothing and logs nothing.
                    StartIntegratedTerminal(PosHandler.TerminalOperator.ToLower());
                }
            }
            catch (Exception ex)
            {
                AppLog.Error("TerminalStarter", "StartIntegratedTerminal", ex.ToString(), "");
            }

            try
            {
                StartMultipaymentTerminals();
            }
            catch (Exception ex)
            {
                AppLog.Error("TerminalStarter", "StartMultipaymentTerminals", ex.ToString(), "");
            }
        }

        #endregion Public Methods

        #region Private Methods

        private static void StartIntegratedTerminal(string terminalOperator)
        {
            if (terminalOperator == EnumTerminalOperators.paypoint.ToString())
            {
                ApplicationVariables.PointObject = new paypoint();
            }
            else if (terminalOperator == EnumTerminalOperators.baxi.ToString())
            {
                // The Baxi object is stored in ApplicationVariables even when preparation fails;
                // that case only logs the connection type and value.
                var baxiConnectionServer = new BaxiConnectionServer();
                baxiConnectionServer.InitializeControlObject();
                if (!baxiConnectionServer.BaxiPrepareForTransaction())
                {
                    AppLog.Error("TerminalStarter", "StartIntegratedTerminal", "The Baxi terminal did not open on " + PosHandler.PointConnectionType + " " + PosHandler.PointConnectionValue, "");
                }
                ApplicationVariables.BaxiConnectionServer = baxiConnectionServer;
            }
            else if (terminalOperator == EnumTerminalOperators.verifone.ToString())
            {
                // no setting holds the terminal's serial number: the VIM is the server and the terminal connects to it
                var vimConnectionServer = new VimConnectionServer(true);
                // The handler is attached before InitialiseVim. When a terminal connects, it
                // stores the terminal API and ECR serial both on the server object and in
                // ApplicationVariables, marks the terminal Ready and only then logs in.
                vimConnectionServer.TerminalApiReady += (sender, terminalApi, ecrSerial) =>
                {
                    vimConnectionServer.VimApi = terminalApi;
                    ApplicationVariables.IntegratedVimApi = terminalApi;
                    ApplicationVariables.IntegratedEcrSerial = ecrSerial;
                    vimConnectionServer.IntegratedVerifoneStatus = EnumTerminalStatus.Ready;
                    vimConnectionServer.Login(terminalApi, ecrSerial);
                };
                ApplicationVariables.VimConnectionServer = vimConnectionServer;
                vimConnectionServer.InitialiseVim();
            }
        }

        private static void StartMultipaymentTerminals()
        {
            // Returns early unless at least one terminal has both a serial number and an IP. If
            // one does, every terminal in the list, incomplete ones included, gets the same shared
            // VimConnectionServer.
            if (!PosHandler.MultipaymentTerminalList.Any(t => !string.IsNullOrEmpty(t.SerialNumber) && !string.IsNullOrEmpty(t.Ip)))
            {
                return;
            }

            var vimConnectionServer = new VimConnectionServer();
            foreach (MultipaymentTerminalInfo terminalInfo in PosHandler.MultipaymentTerminalList)
            {
                terminalInfo.AddConnectionServer(vimConnectionServer);
            }
        }

        #endregion Private Methods
    }
}
