// Stand-in for ODP.NET's client types (Oracle.DataAccess.Client): only the members the code calls.
// Oracle Database cannot be had here; each command hands on to PostgreSQL 15 (with orafce) through
// Npgsql. OracleSql translates the Oracle statement forms; values are bound the way Oracle converts them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using Npgsql;
using NpgsqlTypes;

namespace Oracle.DataAccess.Client
{
    public enum OracleDbType { Blob, Char, Date, Decimal, Int16, Int32, NVarchar2, RefCursor, TimeStamp, Varchar2 }

    public sealed class OracleParameter : DbParameter
    {
        public OracleParameter(string name, object value) { ParameterName = name; Value = value; }
        public OracleParameter(string name, OracleDbType type) { ParameterName = name; OracleDbType = type; }
        public OracleParameter(string name, OracleDbType type, ParameterDirection direction) : this(name, type) { Direction = direction; }
        public OracleParameter(string name, OracleDbType type, object value, ParameterDirection direction) : this(name, type, direction) { Value = value; }
        public OracleParameter(string name, OracleDbType type, int size, object value, ParameterDirection direction) : this(name, type, value, direction) { Size = size; }

        public OracleDbType OracleDbType { get; set; }
        public override DbType DbType { get; set; }
        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        public override int Size { get; set; }
        public override string SourceColumn { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override object Value { get; set; }
        public override void ResetDbType() { }

        /// <summary>The value as PostgreSQL receives it: Oracle's '' is NULL, and text is sent untyped so that
        /// the server converts it by its use, as Oracle does.</summary>
        internal NpgsqlParameter ToNpgsql(bool inIsNull)
        {
            object v = Value;
            if (v == null || v is DBNull || (v is string s0 && s0.Length == 0))
                return new NpgsqlParameter { NpgsqlDbType = inIsNull ? NpgsqlDbType.Text : NpgsqlDbType.Unknown, Value = DBNull.Value };
            if (v is byte[] bytes)
                return new NpgsqlParameter { NpgsqlDbType = NpgsqlDbType.Bytea, Value = bytes };
            string text = v is DateTime d ? d.ToString("yyyy-MM-dd HH:mm:ss.ffffff", CultureInfo.InvariantCulture)
                : v is bool b ? (b ? "1" : "0")
                : Convert.ToString(v, CultureInfo.InvariantCulture);
            return new NpgsqlParameter { NpgsqlDbType = inIsNull ? NpgsqlDbType.Text : NpgsqlDbType.Unknown, Value = text };
        }
    }

    public sealed class OracleParameterCollection : IEnumerable<OracleParameter>
    {
        private readonly List<OracleParameter> items = new List<OracleParameter>();
        public OracleParameter this[int index] => items[index];
        public int Count => items.Count;
        public OracleParameter Add(OracleParameter parameter) { items.Add(parameter); return parameter; }
        public void AddRange(Array parameters) { foreach (object p in parameters) items.Add((OracleParameter)p); }
        public void Clear() => items.Clear();
        public IEnumerator<OracleParameter> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    public sealed class OracleConnection : IDisposable
    {
        internal readonly NpgsqlConnection Npgsql;
        internal NpgsqlTransaction Current;
        public OracleConnection(string connectionString) { Npgsql = new NpgsqlConnection(connectionString); }
        public ConnectionState State => Npgsql.State == ConnectionState.Open ? ConnectionState.Open : ConnectionState.Closed;
        public void Open() => Npgsql.Open();
        public void Close() { Current = null; Npgsql.Close(); }
        public OracleTransaction BeginTransaction() => new OracleTransaction(this);
        public void Dispose() { Close(); Npgsql.Dispose(); }
    }

    public sealed class OracleTransaction
    {
        private readonly OracleConnection connection;
        private NpgsqlTransaction transaction;
        internal OracleTransaction(OracleConnection connection)
        {
            this.connection = connection;
            transaction = connection.Current = connection.Npgsql.BeginTransaction();
        }
        public void Commit() { transaction?.Commit(); End(); }
        public void Rollback() { transaction?.Rollback(); End(); }
        private void End() { if (connection.Current == transaction) connection.Current = null; transaction = null; }
    }

    public sealed class OracleCommand : IDisposable
    {
        public OracleCommand() { }
        public OracleCommand(string commandText, OracleConnection connection) { CommandText = commandText; Connection = connection; }
        public OracleConnection Connection { get; set; }
        public string CommandText { get; set; }
        public CommandType CommandType { get; set; } = CommandType.Text;
        public bool BindByName { get; set; }
        public OracleParameterCollection Parameters { get; } = new OracleParameterCollection();
        public void Dispose() { }

        public int ExecuteNonQuery()
        {
            if (CommandType == CommandType.StoredProcedure) { CallProcedure(new DataSet()); return -1; }
            using (NpgsqlCommand cmd = Translate()) return cmd.ExecuteNonQuery();
        }

        public object ExecuteScalar()
        {
            using (NpgsqlCommand cmd = Translate()) return cmd.ExecuteScalar();
        }

        internal void Fill(DataSet dataSet)
        {
            if (CommandType == CommandType.StoredProcedure) { CallProcedure(dataSet); return; }
            using (NpgsqlCommand cmd = Translate())
            using (NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(cmd)) adapter.Fill(dataSet);
        }

        private NpgsqlCommand Translate()
        {
            List<OracleSql.Placeholder> found;
            string sql = OracleSql.Translate(CommandText, out found);
            NpgsqlCommand cmd = new NpgsqlCommand(sql, Connection.Npgsql, Connection.Current);
            for (int i = 0; i < found.Count; i++)
            {
                OracleParameter p = BindByName ? Find(found[i].Name) : (i < Parameters.Count ? Parameters[i] : null);
                // ODP.NET raises an OracleException carrying ORA-01008 when a placeholder has no
                // parameter, but this stub throws InvalidOperationException with that text, so a
                // catch for OracleException does not see it.
                if (p == null) throw new InvalidOperationException("ORA-01008: not all variables bound (" + found[i].Name + ")");
                cmd.Parameters.Add(p.ToNpgsql(found[i].InIsNull));
            }
            return cmd;
        }

        private OracleParameter Find(string name)
        {
            foreach (OracleParameter p in Parameters)
                if (string.Equals(p.ParameterName.TrimStart(':'), name, StringComparison.OrdinalIgnoreCase)) return p;
            return null;
        }

        /// <summary>Calls the procedure with its parameters in declaration order: scalar outputs are written
        /// back into their parameters and each RefCursor output becomes one table of the DataSet.</summary>
        private void CallProcedure(DataSet dataSet)
        {
            NpgsqlTransaction own = Connection.Current == null ? Connection.Npgsql.BeginTransaction() : null;
            try
            {
                List<string> args = new List<string>();
                NpgsqlCommand call = new NpgsqlCommand { Connection = Connection.Npgsql, Transaction = Connection.Current ?? own };
                foreach (OracleParameter p in Parameters)
                {
                    // Only Output parameters are read back in this stub. An InputOutput parameter
                    // is sent as input and keeps its old value, whereas ODP.NET writes the result
                    // back into InputOutput parameters.
                    if (p.Direction == ParameterDirection.Output) { args.Add("NULL"); continue; }
                    call.Parameters.Add(p.ToNpgsql(false));
                    args.Add("$" + call.Parameters.Count);
                }
                List<OracleSql.Placeholder> none;
                call.CommandText = OracleSql.Translate("CALL " + CommandText + "(" + string.Join(", ", args) + ")", out none);
                List<object> outputs = new List<object>();
                using (call)
                using (NpgsqlDataReader reader = call.ExecuteReader())
                    if (reader.Read())
                        for (int i = 0; i < reader.FieldCount; i++) outputs.Add(reader.GetValue(i));
                int next = 0;
                foreach (OracleParameter p in Parameters)
                {
                    if (p.Direction != ParameterDirection.Output) continue;
                    object value = next < outputs.Count ? outputs[next++] : DBNull.Value;
                    if (p.OracleDbType != OracleDbType.RefCursor) { p.Value = value; continue; }
                    DataTable table = new DataTable();
                    if (!(value is DBNull))
                        using (NpgsqlCommand fetch = new NpgsqlCommand("FETCH ALL FROM \"" + value + "\"", Connection.Npgsql, Connection.Current ?? own))
                        using (NpgsqlDataAdapter adapter = new NpgsqlDataAdapter(fetch)) adapter.Fill(table);
                    // A RefCursor output holds the cursor name as a string in this stub, where
                    // ODP.NET gives an OracleRefCursor object.
                    p.Value = value;
                    dataSet.Tables.Add(table);
                }
                own?.Commit();
            }
            catch
            {
                own?.Rollback();
                throw;
            }
        }
    }

    public sealed class OracleDataAdapter
    {
        private readonly OracleCommand command;
        public OracleDataAdapter(OracleCommand selectCommand) { command = selectCommand; }
        /// <summary>
        /// Returns 0 whatever was loaded, unlike ODP.NET, whose Fill returns the number of rows
        /// added.
        /// </summary>
        public int Fill(DataSet dataSet) { command.Fill(dataSet); return 0; }
    }
}
