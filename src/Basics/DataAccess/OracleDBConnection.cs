/*
 * Runs SQL text and stored procedures against one OracleConnection. Every public statement method
 * ends in Run, either directly or through Fill, GetSqlResultToDs or GetSqlResultToObj. Run opens a
 * closed connection for that one command and closes it afterwards, but leaves an already open
 * connection open. The connection field is protected so that the transaction subclass can begin a
 * transaction on it.
 */
using System;
using System.Data;
using Oracle.DataAccess.Client;

namespace Brisalin.IBOSS.PRD.Basics.DataAccess
{
    /// <summary>
    /// IDBConnection on ODP.NET. A statement run while the connection is closed opens it for that
    /// statement alone. Text SQL binds its parameters by name.
    /// </summary>
    internal class OracleDBConnection : IDBConnection
    {
        protected readonly OracleConnection connection;

        public OracleDBConnection(string connectionString)
        {
            connection = new OracleConnection(connectionString);
        }

        public ConnectionState ConnState
        {
            get { return connection.State; }
        }

        public void Open()
        {
            connection.Open();
        }

        public void Close()
        {
            connection.Close();
        }

        public DataSet GetSqlResultToDs(string sql, IDataParameter[] parameters = null)
        {
            return Fill(sql, parameters, CommandType.Text);
        }

        public DataTable GetSqlResultToDt(string sql, IDataParameter[] parameters)
        {
            DataSet dataSet = GetSqlResultToDs(sql, parameters);
            // This throws if the statement produced no result set, and any tables after the first
            // are dropped.
            DataTable table = dataSet.Tables[0];
            // A table belongs to at most one DataSet, so the table is detached and unnamed before
            // it is returned, which lets a caller add it to another DataSet.
            dataSet.Tables.Remove(table);
            table.TableName = string.Empty;
            return table;
        }

        public string GetSqlResultToStr(string sql, IDataParameter[] parameters)
        {
            // Convert.ToString gives an empty string both for a null scalar, when no row is
            // returned, and for DBNull.
            return Convert.ToString(GetSqlResultToObj(sql, parameters));
        }

        public object GetSqlResultToObj(string sql, IDataParameter[] parameters = null)
        {
            return Run(sql, parameters, CommandType.Text, command => command.ExecuteScalar());
        }

        public int ExecuteNonQuery(string sql, IDataParameter[] parameters = null)
        {
            return Run(sql, parameters, CommandType.Text, command => command.ExecuteNonQuery());
        }

        public DataSet ExecStoredProcedure(string procedureName, IDataParameter[] parameters)
        {
            return Fill(procedureName, parameters, CommandType.StoredProcedure);
        }

        private DataSet Fill(string text, IDataParameter[] parameters, CommandType commandType)
        {
            return Run(text, parameters, commandType, command =>
            {
                DataSet dataSet = new DataSet();
                new OracleDataAdapter(command).Fill(dataSet);
                return dataSet;
            });
        }

        private T Run<T>(string text, IDataParameter[] parameters, CommandType commandType, Func<OracleCommand, T> execute)
        {
            // This records whether this call opened the connection, so that finally closes only
            // what it opened. A connection that is already open, such as one held after Connect,
            // stays open between statements.
            bool opened = connection.State != ConnectionState.Open;
            if (opened)
            {
                connection.Open();
            }
            try
            {
                using (OracleCommand command = new OracleCommand(text, connection))
                {
                    command.CommandType = commandType;
                    // Parameters match placeholders by name, so the order of the array need not
                    // follow the SQL.
                    command.BindByName = true;
                    if (parameters != null)
                    {
                        command.Parameters.AddRange(parameters);
                    }
                    return execute(command);
                }
            }
            finally
            {
                if (opened)
                {
                    connection.Close();
                }
            }
        }
    }
}
