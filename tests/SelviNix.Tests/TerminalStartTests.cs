/*
 * Checks that TerminalStarter.Start creates only the connection object of the operator named in
 * PosHandler and leaves the other two ApplicationVariables slots empty.
 */
using System;
using System.Linq;
using PAYPOINTAPILib;
using RentaRa.Common;
using RentaRa.Common.Baxi;
using RentaRa.Common.Vim;
using Xunit;

namespace SelviNix.Tests
{
    /// <summary>
    /// The start of the integrated payment terminal: the one the POS settings name is the one the payment screens read.
    /// </summary>
    public class TerminalStartTests
    {
        [Theory]
        [InlineData("PayPoint", typeof(paypoint))]
        [InlineData("baxi", typeof(BaxiConnectionServer))]
        [InlineData("verifone", typeof(VimConnectionServer))]
        public void TheTerminalTheSettingsNameIsStartedAndNoOther(string terminalOperator, Type expected)
        {
            PosHandler.IsIntegratedTerminal = true;
            PosHandler.TerminalOperator = terminalOperator;
            PosHandler.PointConnectionType = "TCP";
            try
            {
                TerminalStarter.Start();

                // These are the three slots in which Start can store a terminal, and exactly one
                // must be set, with the operator's type.
                object[] started = new object[] { ApplicationVariables.PointObject, ApplicationVariables.BaxiConnectionServer, ApplicationVariables.VimConnectionServer };
                Assert.Equal(new[] { expected }, started.Where(s => s != null).Select(s => s.GetType()).ToArray());
            }
            finally
            {
                // The terminal is closed and every slot and setting cleared, so the next case and
                // later tests begin with no terminal.
                ApplicationVariables.BaxiConnectionServer?.CloseTerminal();
                ApplicationVariables.PointObject = null;
                ApplicationVariables.BaxiConnectionServer = null;
                ApplicationVariables.VimConnectionServer = null;
                PosHandler.IsIntegratedTerminal = false;
                PosHandler.TerminalOperator = null;
            }
        }
    }
}
