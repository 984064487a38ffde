// Stand-in for Verifone's VIM .NET API (Verifone.Vim.Api): the VIM, its terminals and the API the ECR drives them with.
// No terminal is reached over the network: each terminal the ECR creates is simulated here and answers
// from the request it gets (see TerminalApi).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Verifone.Vim.Api.Common;
using Verifone.Vim.Api.Configuration;
using Verifone.Vim.Api.Events;
using Verifone.Vim.Api.Listeners;
using Verifone.Vim.Api.Parameters;
using TerminalInfo = Verifone.Vim.Api.TerminalInformation.TerminalInformation;

namespace Verifone.Vim.Api
{
    public interface IVim
    {
        void AddVimListener(IVimListener listener);
        void SetTerminalConnectListener(ITerminalConnectListener listener);
        void Initialise();
        void CreateTerminal(TerminalInfo terminalInformation);
    }

    public interface IVimApi
    {
        void Login(LoginParameters parameters, ILoginResultListener listener);
        void Logout(LogoutParameters parameters, ILogoutResultListener listener);
        void StartTransaction(TransactionParameters parameters, ITransactionResultListener listener);
        void TransactionStatus(TransactionStatusParameters parameters, ITransactionStatusResultListener listener);
        void StartReconciliation(ReconciliationParameters parameters, IReconciliationResultListener listener);
        void StartAdmin(AdminParameters parameters, IAdminResultListener listener);
        void StartTerminalPrint(PrintParameters parameters, IPrintResultListener listener);
        void Abort(AbortParameters parameters);
    }

    public static class VimFactory
    {
        public static IVim CreateVim(VimConfig config)
        {
            if (config == null)
            {
                throw new VimConfigException("A configuration is required");
            }
            return new Vim(config);
        }
    }

    public class Terminal
    {
        private readonly object sync = new object();
        private readonly Vim vim;
        private TerminalApi api;

        internal Terminal(TerminalInfo terminalInformation, Vim vim)
        {
            TerminalInformation = terminalInformation;
            this.vim = vim;
        }

        public TerminalInfo TerminalInformation { get; private set; }

        // The terminal's API; its display, input and print requests go to the given listener.
        public IVimApi GetVimApi(IVimApiListener listener)
        {
            lock (sync)
            {
                if (api == null)
                {
                    api = new TerminalApi(this, vim);
                }
                api.Listener = listener;
                return api;
            }
        }
    }

    internal class Vim : IVim
    {
        private readonly object sync = new object();
        private readonly VimConfig config;
        private readonly List<IVimListener> listeners = new List<IVimListener>();
        private readonly List<Terminal> terminals = new List<Terminal>();
        private ITerminalConnectListener connectListener;
        private bool initialised;

        internal Vim(VimConfig config)
        {
            this.config = config;
        }

        internal CurrencyType Currency
        {
            get { return config.Currency; }
        }

        public void AddVimListener(IVimListener listener)
        {
            lock (sync)
            {
                listeners.Add(listener);
            }
        }

        public void SetTerminalConnectListener(ITerminalConnectListener listener)
        {
            connectListener = listener;
        }

        public void Initialise()
        {
            lock (sync)
            {
                if (initialised)
                {
                    throw new InvalidOperationException("The VIM is initialised already");
                }
                initialised = true;
            }
            Log("Initialised, connect mode " + config.Mode);
        }

        public void CreateTerminal(TerminalInfo terminalInformation)
        {
            if (terminalInformation == null)
            {
                throw new ArgumentNullException(nameof(terminalInformation));
            }
            Terminal terminal;
            lock (sync)
            {
                if (!initialised)
                {
                    throw new InvalidOperationException("The VIM is not initialised");
                }
                if (terminals.Exists(t => t.TerminalInformation.SerialNumber == terminalInformation.SerialNumber))
                {
                    throw new ArgumentException("Terminal " + terminalInformation.SerialNumber + " exists already");
                }
                if (terminals.Count >= config.MaxTerminals)
                {
                    throw new InvalidOperationException("No more terminals can be connected");
                }
                terminal = new Terminal(terminalInformation, this);
                terminals.Add(terminal);
            }
            Task.Run(() => Connect(terminal));
        }

        // The terminal connects; where the ECR listens for connects it must accept it, then the terminal is ready.
        private void Connect(Terminal terminal)
        {
            Log("Terminal " + terminal.TerminalInformation.SerialNumber + " connected");
            ITerminalConnectListener listener = connectListener;
            if (listener != null)
            {
                bool accepted = false;
                listener.OnTerminalConnect(new TerminalConnectEvent(terminal.TerminalInformation, () => accepted = true));
                if (!accepted)
                {
                    Log("Terminal " + terminal.TerminalInformation.SerialNumber + " not accepted by the ECR");
                    return;
                }
            }
            IVimListener[] ready;
            lock (sync)
            {
                ready = listeners.ToArray();
            }
            foreach (IVimListener vimListener in ready)
            {
                vimListener.OnTerminalReady(new TerminalReadyEvent(terminal));
            }
        }

        // The VIM log in the configured log location; at TRACE level it holds the printouts too.
        internal void Log(string text, string printout = null)
        {
            try
            {
                lock (sync)
                {
                    string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + text + Environment.NewLine;
                    if (printout != null && config.Level == VimLogLevel.TRACE)
                    {
                        line += printout;
                    }
                    File.AppendAllText(Path.Combine(config.Log, "vim.log"), line);
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                // the log is not the terminal's work: an unwritable log location leaves the terminal working
            }
        }
    }
}
