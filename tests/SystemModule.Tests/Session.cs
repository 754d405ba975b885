/*
 * Shared helpers for the tests. They sign in through the login service and build the SUserInfo
 * that the rights and user calls take. They also fill DataRows from name and value pairs and run
 * raw SQL on the Oracle database so tests can seed data and check results directly.
 */
using System.Data;
using Brisalin.IBOSS.PRD.Basics.DataAccess;
using Brisalin.IBOSS.PRD.Service.DataModels;
using Brisalin.IBOSS.PRD.Service.SystemModuleLogic;
using Brisalin.IBOSS.PRD.WCF.DataModels;

namespace SystemModule.Tests
{
    /// <summary>Signs in as the first user of db/ and reads the database directly for checks.</summary>
    public static class Session
    {
        /// <summary>
        /// The admin's sign-in password, sent exactly as it stands. Other users' passwords are sent
        /// through Encryption.GetMD5String.
        /// </summary>
        public const string AdminPassword = "E1DB6F0379E148A24BE84916D1457BD0";

        public static DataSet SignIn(string userCode, string password, string account = "SYS")
        {
            LoginRequestEntity request = new LoginRequestEntity
            {
                AccountCode = account, UserCode = userCode, Password = password,
                MACAddress = "00-11-22-33-44-55", ComputerName = "test", IPAddress = "127.0.0.1"
            };
            // Every request carries the same fixed machine details, so repeated sign-ins by one
            // user look alike apart from the credentials.
            return SystemModuleLogic.DoLoginRefresh(request, "1");
        }

        public static SUserInfo Admin()
        {
            // If sign-in fails, table 0 is empty and Rows[0] throws. The casts need accountid and
            // userid to be int columns and accountcode a string column.
            DataRow row = SignIn("admin", AdminPassword).Tables[0].Rows[0];
            return new SUserInfo { AccountID = (int)row["accountid"], AccountCode = (string)row["accountcode"], UserID = (int)row["userid"] };
        }

        /// <summary>A new row of the table with the given column, value pairs.</summary>
        public static DataRow NewRow(DataTable table, params object[] values)
        {
            DataRow row = table.NewRow();
            // Values alternate between a column name and its value. An odd count throws at
            // values[i + 1]. The row is returned unattached, so callers add it to table.Rows
            // themselves.
            for (int i = 0; i < values.Length; i += 2)
            {
                row[(string)values[i]] = values[i + 1];
            }
            return row;
        }

        /// <summary>The one row of the table, or of the rows selected.</summary>
        public static DataRow One(DataTable table)
        {
            return One(table.Select());
        }

        public static DataRow One(DataRow[] rows)
        {
            // Fails the test unless exactly one row is given.
            Xunit.Assert.Single(rows);
            return rows[0];
        }

        public static DataTable Query(string sql)
        {
            // Opens a new connection for each call. The SQL runs as given with no parameters, so
            // callers build literals into the text.
            IDBConnection db = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            return db.GetSqlResultToDt(sql, null);
        }

        public static string Scalar(string sql)
        {
            IDBConnection db = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            // The result comes back as a string. Callers pass it to int.Parse, often after an
            // insert with a returning clause.
            return db.GetSqlResultToStr(sql, null);
        }
    }
}
