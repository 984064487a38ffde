// Stand-in for Verifone's VIM .NET API (Verifone.Vim.Api): the VIM configuration and its builder.
using System;
using Verifone.Vim.Api.Common;

namespace Verifone.Vim.Api.Configuration
{
    public enum VimConnectMode
    {
        INTERNET,
        SERVER,
        TCP_ADDRESS
    }

    public enum VimLogLevel
    {
        DEBUG,
        TRACE
    }

    public class VimConfigException : Exception
    {
        public VimConfigException(string message) : base(message)
        {
        }
    }

    public class VimConfig
    {
        internal VimConnectMode Mode { get; private set; }
        internal string Log { get; private set; }
        internal VimLogLevel Level { get; private set; }
        internal CurrencyType Currency { get; private set; }
        internal int MaxTerminals { get; private set; }

        public class Builder
        {
            private readonly VimConfig config = new VimConfig { MaxTerminals = 1 };

            public Builder ConnectMode(VimConnectMode connectMode)
            {
                config.Mode = connectMode;
                return this;
            }

            public Builder LogLocation(string logLocation)
            {
                config.Log = logLocation;
                return this;
            }

            public Builder LogLevel(VimLogLevel logLevel)
            {
                config.Level = logLevel;
                return this;
            }

            public Builder DefaultCurrency(CurrencyType currency)
            {
                config.Currency = currency;
                return this;
            }

            public Builder MaxNumberOfConnectedTerminals(int count)
            {
                config.MaxTerminals = count;
                return this;
            }

            public VimConfig Build()
            {
                if (string.IsNullOrEmpty(config.Log))
                {
                    throw new VimConfigException("A log location is required");
                }
                if (config.MaxTerminals < 1)
                {
                    throw new VimConfigException("At least one terminal must be allowed");
                }
                return config;
            }
        }
    }
}
