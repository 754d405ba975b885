using System.Data;

namespace Brisalin.IBOSS.PRD.Basics.DataAccess
{
    /// <summary>
    /// A connection whose statements run in one transaction from Connect until Commit or Rollback.
    /// </summary>
    public interface IDBTransaction
    {
        ConnectionState ConnState { get; }

        void Connect();

        void Disconnect();

        void Commit();

        void Rollback();

        int ExecuteNonQuery(string sql, IDataParameter[] parameters = null);

        DataSet GetSqlResultToDs(string sql, IDataParameter[] parameters);

        DataTable GetSqlResultToDt(string sql, IDataParameter[] parameters);

        string GetSqlResultToStr(string sql, IDataParameter[] parameters);

        object GetSqlResultToObj(string sql, IDataParameter[] parameters = null);

        DataSet ExecStoredProcedure(string procedureName, IDataParameter[] parameters);
    }
}
