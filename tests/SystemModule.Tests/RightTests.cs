/*
 * Exercises the two sets of function rights and the data-range rights of a user against the live
 * database. Each test makes its own user and department, reads the current rights as a DataSet or
 * DataTable, marks or unmarks rows, saves through SystemModuleDAL and reads back through
 * SystemModuleLogic. The DataTables are changed in place, so each save works on the row values and
 * row states left by the steps before it.
 */
using System.Data;
using Brisalin.IBOSS.PRD.Service.DataModels;
using Brisalin.IBOSS.PRD.Service.SystemModuleLogic;
using Brisalin.IBOSS.PRD.WCF.DataModels;
using Xunit;

namespace SystemModule.Tests
{
    public class RightTests
    {
        /// <summary>
        /// Creates a department named "Dept " plus the code under the admin's account, then adds a
        /// user with that code and no jobs in it. It returns the new user id. The third test finds
        /// the department again by this exact name.
        /// </summary>
        private static int NewUser(SUserInfo admin, string code)
        {
            return SystemModuleDAL.AddUserInfo(UserTests.NewUser(code, UserTests.NewDepartment(admin, "Dept " + code)), admin);
        }

        /// <summary>
        /// Returns the FunctionCode of every row whose Choose is 1, sorted by FunctionCode. The
        /// sort matters because Assert.Equal compares the arrays in order.
        /// </summary>
        private static string[] Chosen(DataTable functions)
        {
            return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(functions.Select("Choose = 1", "FunctionCode"), r => (string)r["FunctionCode"]));
        }

        [Fact]
        public void FunctionRightsAreGrantedReadAndTakenAway()
        {
            SUserInfo admin = Session.Admin();
            int user = NewUser(admin, "r601");

            DataSet rights = SystemModuleLogic.GetUserFunctionRightInfo(user, admin);
            // A new user starts with no function chosen.
            Assert.Empty(Chosen(rights.Tables[0]));
            rights.Tables[0].Select("FunctionCode = 'F0101'")[0]["Choose"] = "1";
            rights.Tables[0].Select("FunctionCode = 'F0102'")[0]["Choose"] = "1";
            DataSet two = SystemModuleLogic.GetUserFunctionRightTwoInfo(user, admin);
            Assert.Equal(2, two.Tables[0].Rows.Count);
            two.Tables[0].Select("FunctionCode = 'P0101'")[0]["Choose"] = "1";
            // Three rows were marked, and the test expects status 3 from saving both sets
            // together.
            Assert.Equal(3, SystemModuleDAL.SaveUserFunctionTwoRight(rights, user, 0, admin, two).OperationStatus);

            // The parents F01 and P01 come back as chosen although only their children were
            // marked.
            Assert.Equal(new[] { "F01", "F0101", "F0102" }, Chosen(SystemModuleLogic.GetUserFunctionRightInfo(user, admin).Tables[0]));
            Assert.Equal(new[] { "P01", "P0101" }, Chosen(SystemModuleLogic.GetUserFunctionRightTwoInfo(user, admin).Tables[0]));
            Assert.Single(SystemModuleLogic.GetFunctionUsers("F0102", admin).Tables[0].Select("UserCode = 'r601'"));
            // The list holds two rows for r601, though F01 also reads back as chosen at 37.
            Assert.Equal(2, SystemModuleLogic.GetFunctionUsersList(admin).Tables[0].Select("UserCode = 'r601'").Length);
            Assert.Single(SystemModuleLogic.GetFunctionUsersTwoList(admin).Tables[0].Select("UserCode = 'r601'"));
            Assert.Equal(2, SystemModuleLogic.GetFunctionRight(admin).Tables.Count);

            rights = SystemModuleLogic.GetUserFunctionRightInfo(user, admin);
            rights.Tables[0].Select("FunctionCode = 'F0102'")[0]["Choose"] = "0";
            // F01 is unmarked as well, yet 48 expects it back as chosen while F0101 under it stays
            // chosen.
            rights.Tables[0].Select("FunctionCode = 'F01'")[0]["Choose"] = "0";
            Assert.Equal(4, SystemModuleDAL.SaveUserFunctionRight(rights, user, 0, admin).OperationStatus);
            Assert.Equal(new[] { "F01", "F0101" }, Chosen(SystemModuleLogic.GetUserFunctionRightInfo(user, admin).Tables[0]));
            Assert.Empty(SystemModuleLogic.GetFunctionUsers("F0102", admin).Tables[0].Select("UserCode = 'r601'"));

            DataTable list = SystemModuleLogic.GetFunctionUsersList(admin).Tables[0];
            // Marks the rows just read as unchanged, so only the row added and the row deleted
            // below are pending. The test expects the save to return 2, one for each.
            list.AcceptChanges();
            list.Rows.Add(Session.NewRow(list, "UserID", user, "FunctionCode", "F0103"));
            list.Select("UserCode = 'r601' AND FunctionCode = 'F0101'")[0].Delete();
            Assert.Equal(2, SystemModuleDAL.SaveUserFunctionRightList(list, admin).OperationStatus);
            // F0101 was deleted and F0103 added; F01 stays chosen.
            Assert.Equal(new[] { "F01", "F0103" }, Chosen(SystemModuleLogic.GetUserFunctionRightInfo(user, admin).Tables[0]));
        }

        [Fact]
        public void AMissingUserOrAnEmptySetSavesNoFunctionRights()
        {
            SUserInfo admin = Session.Admin();
            DataSet rights = SystemModuleLogic.GetUserFunctionRightInfo(1, admin);
            // A user id of 0, an empty DataSet and an empty DataTable each save nothing and report
            // status 0.
            Assert.Equal(0, SystemModuleDAL.SaveUserFunctionRight(rights, 0, 0, admin).OperationStatus);
            Assert.Equal(0, SystemModuleDAL.SaveUserFunctionRight(new DataSet(), 1, 0, admin).OperationStatus);
            Assert.Equal(0, SystemModuleDAL.SaveUserFunctionRightList(new DataTable(), admin).OperationStatus);
            Assert.Null(SystemModuleLogic.GetUserFunctionRightInfo(0, admin));
            // The admin still has its two rows in tp_mst_userright after the failed saves.
            Assert.Equal(2, Session.Query("select * from tp_mst_userright where userid = 1").Rows.Count);
        }

        [Fact]
        public void DataRangeRightsAreGivenReadAndReplaced()
        {
            SUserInfo admin = Session.Admin();
            int user = NewUser(admin, "r701");
            // Reads the id of the department that NewUser made, straight from the table by its
            // name.
            int dept = int.Parse(Session.Scalar("select organizationid from tp_mst_organization where organizationname = 'Dept r701'"));
            // Makes the production line whose procedure RL7-1 is flagged below.
            ProductionTests.NewLine(admin, "RL7");

            DataSet ranges = SystemModuleLogic.GetUserRightData(user, admin);
            Assert.Equal(14, ranges.Tables.Count);
            ranges.Tables["ViewOrg"].Select("PurviewID = " + dept)[0]["RightFlag"] = 1;
            ranges.Tables["ViewOrg"].Select("PurviewID = 1")[0]["RightFlag"] = 1;
            ranges.Tables[2].Select("PurviewID = " + user)[0]["RightFlag"] = 1;
            ranges.Tables["CancelProcedure"].Select("ProcedureCode = 'RL7-1'")[0]["RightFlag"] = 1;
            // Four flags were set, and the save is expected to return 4.
            Assert.Equal(4, SystemModuleDAL.SaveUserRight(ranges, user, admin));

            Assert.Equal(2, SystemModuleLogic.GetUserPurview(1, user).Tables[0].Rows.Count);
            // The flag set in Tables[2] reads back as purview type 3, with the user's own id.
            Assert.Equal(user, SystemModuleLogic.GetUserPurview(3, user).Tables[0].Rows[0]["purviewid"]);
            Assert.Equal(2, SystemModuleLogic.GetUserRightData(user, admin).Tables["ViewOrg"].Select("RightFlag = 1").Length);
            // The list shows one row per saved flag: two ViewOrg flags, the user flag and the
            // procedure flag.
            Assert.Equal(4, SystemModuleLogic.GetFunctionUserPurviewList(admin).Tables[0].Select("UserCode = 'r701'").Length);

            ranges = SystemModuleLogic.GetUserRightData(user, admin);
            ranges.Tables["ViewOrg"].Select("PurviewID = 1")[0]["RightFlag"] = 0;
            // Saving again with the flag for organization 1 cleared leaves only the department
            // under type 1. The type 13 row kept from the first save is still there.
            SystemModuleDAL.SaveUserRight(ranges, user, admin);
            Assert.Equal(dept, SystemModuleLogic.GetUserPurview(1, user).Tables[0].Rows[0]["purviewid"]);
            Assert.Single(SystemModuleLogic.GetUserPurview(1, user).Tables[0].Rows);
            Assert.Single(SystemModuleLogic.GetUserPurview(13, user).Tables[0].Rows);

            DataTable list = SystemModuleLogic.GetFunctionUserPurviewList(admin).Tables[0];
            list.AcceptChanges();
            // Adds a type 7 row with id -1 and a type -99 row, and deletes the type 3 row. The
            // test expects 2 from these three pending changes and afterwards checks only the type
            // 7 row and the deletion.
            list.Rows.Add(Session.NewRow(list, "UserID", user, "PurviewID", -1, "PurviewType", 7));
            list.Rows.Add(Session.NewRow(list, "UserID", user, "PurviewID", 5, "PurviewType", -99));
            list.Select("UserCode = 'r701' AND PurviewType = 3")[0].Delete();
            Assert.Equal(2, SystemModuleDAL.SaveUserRightList(list, admin));
            Assert.Equal(-1, SystemModuleLogic.GetUserPurview(7, user).Tables[0].Rows[0]["purviewid"]);
            Assert.Empty(SystemModuleLogic.GetUserPurview(3, user).Tables[0].Rows);
        }
    }
}
