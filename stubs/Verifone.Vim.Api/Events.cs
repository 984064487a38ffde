// Stand-in for Verifone's VIM .NET API (Verifone.Vim.Api): what the VIM and a terminal report on their own.
using System;
using TerminalInfo = Verifone.Vim.Api.TerminalInformation.TerminalInformation;

namespace Verifone.Vim.Api.Events
{
    public enum ConnectionChangedEventType
    {
        CONNECTION_ESTABLISHED,
        CONNECTION_LOST,
        Connected = CONNECTION_ESTABLISHED,
        Disconnected = CONNECTION_LOST
    }

    // A terminal asks to be connected; it is taken only once the ECR accepts it.
    public class TerminalConnectEvent
    {
        private readonly Action accept;

        internal TerminalConnectEvent(TerminalInfo terminalInformation, Action accept)
        {
            TerminalInformation = terminalInformation;
            this.accept = accept;
        }

        public TerminalInfo TerminalInformation { get; private set; }

        public void AcceptTerminal()
        {
            accept();
        }
    }

    public class TerminalReadyEvent
    {
        internal TerminalReadyEvent(Terminal terminal)
        {
            Terminal = terminal;
        }

        public Terminal Terminal { get; private set; }
    }

    public class ConnectionChangedEvent
    {
        public string TerminalId { get; internal set; }
        public TerminalInfo TerminalInformation { get; internal set; }
        public ConnectionChangedEventType Type { get; internal set; }
    }

    public class VimErrorEvent
    {
        public string ErrorMessage { get; internal set; }
    }

    public class CommunicationErrorEvent
    {
        public string Type { get; internal set; }
    }

    public class CardEvent
    {
    }

    public class MaintenanceEvent
    {
    }

    public class BarcodeScanEvent
    {
    }

    public class AccountSearchEvent
    {
    }

    public class TimeoutReason
    {
    }
}
