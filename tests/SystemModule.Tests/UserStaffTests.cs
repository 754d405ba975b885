/*
 * Links a new user to staff rows and then manages deployed staff for it. Jobs and staff are
 * inserted with raw SQL. The empty tables read for the user give the schema that new rows are
 * added to, and each save works from the row states: added, changed or deleted.
 */
using System.Data;
using Brisalin.IBOSS.PRD.Service.DataModels;
using Brisalin.IBOSS.PRD.Service.SystemModuleLogic;
using Xunit;

namespace SystemModule.Tests
{
    public class UserStaffTests
    {
        [Fact]
        public void AUserIsLinkedToStaffChangedAndUnlinked()
        {
            SUserInfo admin = Session.Admin();
            int dept = UserTests.NewDepartment(admin, "Staff dept");
            int user = SystemModuleDAL.AddUserInfo(UserTests.NewUser("u501", dept), admin);
            // Seeds a job directly; the returning clause gives its id for the staff rows and
            // links.
            int job = int.Parse(Session.Scalar("insert into tp_mst_jobs (jobscode, jobsname, accountid) values ('SJ1', 'Glazer', 1) returning jobsid"));
            int[] staff = new int[3];
            for (int i = 0; i < 3; i++)
            {
                // Makes staff S500 to S502 in the test department with that job.
                staff[i] = int.Parse(Session.Scalar("insert into tp_hr_staff (staffcode, staffname, jobs, staffstatus, organizationid, accountid) values ('S50" + i + "', 'Staff " + i + "', " + job + ", 1, " + dept + ", 1) returning staffid"));
            }

            DataTable links = SystemModuleLogic.GetUserStaffByUserId(user).Tables[0];
            links.Rows.Add(Session.NewRow(links, "staffid", staff[0], "userjobsid", job));
            links.Rows.Add(Session.NewRow(links, "staffid", staff[1], "userjobsid", job));
            Assert.Equal(2, SystemModuleDAL.AddUserStaff(user, links, admin));

            links = SystemModuleLogic.GetUserStaffByUserId(user).Tables[0];
            Assert.Equal(2, links.Rows.Count);
            links.Rows[0]["staffid"] = staff[2];
            links.Rows[1].Delete();
            // One row changed and one deleted, and both count toward the expected 2.
            Assert.Equal(2, SystemModuleDAL.AddUserStaff(user, links, admin));
            links = SystemModuleLogic.GetUserStaffByUserId(user).Tables[0];
            Assert.Single(links.Rows);
            Assert.Equal("S502", links.Rows[0]["staffcode"]);
            // GetStaffByUserId agrees with the link table after the change.
            Assert.Equal("S502", SystemModuleLogic.GetStaffByUserId(user).Tables[0].Rows[0]["staffcode"]);

            DataTable deployed = SystemModuleLogic.GetDeploystaffData(user, admin).Tables[0];
            // A new user starts with no deployed staff.
            Assert.Empty(deployed.Rows);
            deployed.Rows.Add(Session.NewRow(deployed, "staffid", staff[0]));
            deployed.Rows.Add(Session.NewRow(deployed, "staffid", staff[1]));
            Assert.Equal(2, SystemModuleDAL.SaveDeploystaffData(user, deployed, admin));
            deployed = SystemModuleLogic.GetDeploystaffData(user, admin).Tables[0];
            Assert.Equal(2, deployed.Rows.Count);
            deployed.Rows[0].Delete();
            // Deleting one of the two rows saves one change.
            Assert.Equal(1, SystemModuleDAL.SaveDeploystaffData(user, deployed, admin));
            Assert.Single(SystemModuleLogic.GetDeploystaffData(user, admin).Tables[0].Rows);
        }
    }
}
