using System.Data;

namespace Brisalin.IBOSS.PRD.Basics.DataAccess
{
    /// <summary>
    /// A connection for reads and stored procedures; each statement commits on its own.
    /// </summary>
    public interface IDBConnection
    {
        ConnectionState ConnState { get; }

        void Open();

        void Close();

        DataSet GetSqlResultToDs(string sql, IDataParameter[] parameters = null);

        DataTable GetSqlResultToDt(string sql, IDataParameter[] parameters);

        string GetSqlResultToStr(string sql, IDataParameter[] parameters);

        DataSet ExecStoredProcedure(string procedureName, IDataParameter[] parameters);
    }
}
