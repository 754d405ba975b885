namespace Brisalin.IBOSS.PRD.Basics.DataAccess
{
    /// <summary>
    /// Creates the connection and transaction objects for a database type.
    /// </summary>
    public static class ClsDbFactory
    {
        public static IDBConnection CreateDBConnection(DataBaseType dataBaseType, string connectionString)
        {
            return new OracleDBConnection(connectionString);
        }

        public static IDBTransaction CreateDBTransaction(DataBaseType dataBaseType, string connectionString)
        {
            return new OracleDBTransaction(connectionString);
        }
    }
}
