/*
 * Adds a transaction to the inherited connection. Connect opens the connection, so inherited
 * statements keep it open and run in one transaction. Commit and Rollback clear the field, so a
 * repeated call, or a call without Connect, does nothing.
 */
using Oracle.DataAccess.Client;

namespace Brisalin.IBOSS.PRD.Basics.DataAccess
{
    /// <summary>
    /// IDBTransaction on ODP.NET: Connect opens the connection and begins the transaction.
    /// </summary>
    internal class OracleDBTransaction : OracleDBConnection, IDBTransaction
    {
        private OracleTransaction transaction;

        public OracleDBTransaction(string connectionString) : base(connectionString)
        {
        }

        public void Connect()
        {
            Open();
            transaction = connection.BeginTransaction();
        }

        public void Disconnect()
        {
            // The transaction is dropped without a commit or rollback before the connection
            // closes.
            transaction = null;
            Close();
        }

        public void Commit()
        {
            transaction?.Commit();
            transaction = null;
        }

        public void Rollback()
        {
            transaction?.Rollback();
            transaction = null;
        }
    }
}
