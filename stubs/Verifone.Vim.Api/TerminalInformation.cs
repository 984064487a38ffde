// Stand-in for Verifone's VIM .NET API (Verifone.Vim.Api): how a terminal is named and reached.
using System;
using System.Net;
using Verifone.Vim.Api.TerminalInformation.TerminalConnection;

namespace Verifone.Vim.Api.TerminalInformation
{
    public class TerminalInformation
    {
        public string SerialNumber { get; private set; }

        // The terminal answers under its serial number.
        public string TerminalId
        {
            get { return SerialNumber; }
        }

        internal TcpTerminalConnection Connection { get; private set; }

        public class Builder
        {
            private readonly TerminalInformation information = new TerminalInformation();

            public Builder SerialNumber(string serialNumber)
            {
                information.SerialNumber = serialNumber;
                return this;
            }

            public Builder TerminalConnection(TcpTerminalConnection connection)
            {
                information.Connection = connection;
                return this;
            }

            public TerminalInformation Build()
            {
                if (string.IsNullOrEmpty(information.SerialNumber))
                {
                    throw new ArgumentException("A terminal serial number is required");
                }
                return information;
            }
        }
    }
}

namespace Verifone.Vim.Api.TerminalInformation.TerminalConnection
{
    public enum ConnectionInitiationType
    {
        CLIENT,
        WE_INITIATE
    }

    public enum ConnectionManagementType
    {
        ONESHOT,
        AUTOMATIC
    }

    public class TcpTerminalConnection
    {
        internal IPEndPoint Address { get; private set; }
        internal ConnectionInitiationType Initiation { get; private set; }
        internal ConnectionManagementType Management { get; private set; }

        public class Builder
        {
            private readonly TcpTerminalConnection connection = new TcpTerminalConnection();

            public Builder SocketAddress(IPEndPoint address)
            {
                connection.Address = address;
                return this;
            }

            public Builder ConnectionInitiationType(ConnectionInitiationType initiation)
            {
                connection.Initiation = initiation;
                return this;
            }

            public Builder ConnectionManagementType(ConnectionManagementType management)
            {
                connection.Management = management;
                return this;
            }

            public TcpTerminalConnection Build()
            {
                if (connection.Address == null)
                {
                    throw new ArgumentException("A socket address is required");
                }
                return connection;
            }
        }
    }
}
