// Stands in for ServerConnection of SQL Server Management Objects (Microsoft.SqlServer.ConnectionInfo),
// whose package cannot be restored for net48 here: the members DBUpdater calls, on System.Data.SqlClient.
// As SQL Server's own tools do, a script is run batch by batch, split at the lines that hold only GO.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;

namespace Microsoft.SqlServer.Management.Common
{
    public class ServerConnection
    {
        private static readonly Regex BatchSeparator = new Regex(@"^\s*GO\s*$", RegexOptions.IgnoreCase | RegexOptions.Multiline);

        private SqlConnection _connection;
        private SqlTransaction _transaction;

        public string ConnectionString { get; set; }

        public void BeginTransaction()
        {
            Connect();
            _transaction = _connection.BeginTransaction();
        }

        public void CommitTransaction()
        {
            _transaction.Commit();
            Disconnect();
        }

        public void RollBackTransaction()
        {
            // a batch that failed badly may have ended the transaction on the server already
            if (_transaction != null && _transaction.Connection != null)
            {
                _transaction.Rollback();
            }
            Disconnect();
        }

        public int ExecuteNonQuery(string sqlCommand)
        {
            Connect();
            int rowsAffected = 0;
            foreach (string batch in SplitBatches(sqlCommand))
            {
                using (var command = new SqlCommand(batch, _connection, _transaction))
                {
                    command.CommandTimeout = 600; // the StatementTimeout of SMO
                    rowsAffected += Math.Max(0, command.ExecuteNonQuery());
                }
            }
            return rowsAffected;
        }

        private static List<string> SplitBatches(string script)
        {
            return BatchSeparator.Split(script).Where(batch => !string.IsNullOrWhiteSpace(batch)).ToList();
        }

        private void Connect()
        {
            if (_connection == null)
            {
                _connection = new SqlConnection(ConnectionString);
            }
            if (_connection.State != ConnectionState.Open)
            {
                _connection.Open();
            }
        }

        private void Disconnect()
        {
            _transaction = null;
            if (_connection != null)
            {
                _connection.Dispose();
                _connection = null;
            }
        }
    }
}
