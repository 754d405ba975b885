/*
 * Adds, finds, edits, locks and unlocks users, and changes a user's password. It also checks the
 * refusals for a bad organization. The helpers build a department under organization 1 and a
 * SUserEntity whose password is the MD5 string of "pw" plus the code, so a test can sign in as
 * that user later.
 */
using System.Data;
using Brisalin.IBOSS.PRD.Basics.Library;
using Brisalin.IBOSS.PRD.Service.DataModels;
using Brisalin.IBOSS.PRD.Service.SystemModuleLogic;
using Brisalin.IBOSS.PRD.WCF.DataModels;
using Xunit;

namespace SystemModule.Tests
{
    public class UserTests
    {
        /// <summary>
        /// Saves a department under organization 1 and reads its id back by name, so each caller
        /// passes a name no other test uses.
        /// </summary>
        internal static int NewDepartment(SUserInfo admin, string name)
        {
            OrganizationEntity org = new OrganizationEntity
            {
                ParentOrganizationID = 1, ParentOrganizationCode = "001", OrganizationName = name, Address = "-",
                ValueFlag = 1, in_AccountID = admin.AccountID, in_UserID = admin.UserID
            };
            Assert.Equal(1, SystemModuleDAL.SaveOrganization(org));
            return int.Parse(Session.Scalar("select organizationid from tp_mst_organization where organizationname = '" + name + "'"));
        }

        /// <summary>
        /// The jobs go into a one-column JobsID table, one row per id, and an empty table when none
        /// are given.
        /// </summary>
        internal static SUserEntity NewUser(string code, int organizationID, params int[] jobs)
        {
            DataTable userJobs = new DataTable();
            userJobs.Columns.Add("JobsID", typeof(int));
            foreach (int job in jobs)
            {
                userJobs.Rows.Add(job);
            }
            return new SUserEntity
            {
                UserCode = code, UserName = "Name " + code, Password = Encryption.GetMD5String("pw" + code),
                OrganizationID = organizationID, ValueFlag = 1, CanPCLogin = 1, IsWorker = 1, UserJobs = userJobs
            };
        }

        [Fact]
        public void UsersAreAddedFoundEditedAndSignInWithANewPassword()
        {
            SUserInfo admin = Session.Admin();
            int dept = NewDepartment(admin, "Users dept");
            int job = int.Parse(Session.Scalar("insert into tp_mst_jobs (jobscode, jobsname, accountid) values ('UJ1', 'Moulder', 1) returning jobsid"));

            int first = SystemModuleDAL.AddUserInfo(NewUser("u201", dept, job), admin);
            int second = SystemModuleDAL.AddUserInfo(NewUser("u202", dept), admin);
            // New user ids increase in the order the users are added.
            Assert.True(first > 0 && second > first);

            DataTable found = SystemModuleLogic.SearchUserData(new SUserEntity { UserCode = "u20" }, admin).Tables[0];
            // The code "u20" matches both users, and the results come in code order.
            Assert.Equal(new object[] { "u201", "u202" }, new[] { found.Rows[0]["usercode"], found.Rows[1]["usercode"] });
            Assert.Single(SystemModuleLogic.SearchUserData(new SUserEntity { UserName = "Name u202" }, admin).Tables[0].Rows);
            Assert.Single(SystemModuleLogic.IsExistsUserCode("u201", admin).Tables[0].Rows);
            Assert.Single(SystemModuleLogic.GetUserIsWorker(new SUserEntity { UserCode = "u202" }, admin).Tables[0].Rows);
            Hashtable_Worker(admin);

            DataSet row = SystemModuleLogic.GetUserRowData(first);
            Assert.Equal("u201", row.Tables[0].Rows[0]["usercode"]);
            Assert.Equal("Moulder", row.Tables["dtJobs"].Rows[0]["jobsname"]);
            Assert.Equal("UJ1", SystemModuleLogic.GetJobByUserId(first).Tables[0].Rows[0]["userjobscode"]);
            Assert.Equal(job, SystemModuleLogic.GetAllJobsByUserID(first, admin).Tables[0].Rows[0]["jobs"]);

            SUserEntity edit = NewUser("u201", dept);
            edit.UserID = first;
            edit.UserName = "Renamed";
            Assert.True(SystemModuleDAL.EditUserInfo(edit, admin) > 0);
            Assert.Equal("Renamed", SystemModuleLogic.GetUserRowData(first).Tables[0].Rows[0]["username"]);
            // The edit was built with no jobs, so the user's job link is gone afterwards.
            Assert.Empty(SystemModuleLogic.GetJobByUserId(first).Tables[0].Rows);

            // The new password is passed in plain text, yet the sign-in below succeeds with its
            // MD5 string and the old password no longer works.
            SystemModuleDAL.SaveUserPassWord("secret", "u201", "Renamed", admin);
            Assert.Single(Session.SignIn("u201", Encryption.GetMD5String("secret")).Tables[0].Rows);
            Assert.Empty(Session.SignIn("u201", Encryption.GetMD5String("pwu201")).Tables[0].Rows);
        }

        private static void Hashtable_Worker(SUserInfo admin)
        {
            ClientRequestEntity cre = new ClientRequestEntity();
            // Filters by IsWorker and by the code "u20"; both users were made with IsWorker 1.
            cre.Properties["IsWorker"] = "1";
            cre.Properties["UserCode"] = "u20";
            DataTable workers = SystemModuleLogic.GetUser(cre, admin).Data.Tables[0];
            Assert.Equal(2, workers.Rows.Count);
        }

        [Fact]
        public void ALockedUserIsUnlocked()
        {
            SUserInfo admin = Session.Admin();
            int user = SystemModuleDAL.AddUserInfo(NewUser("u401", NewDepartment(admin, "Lock dept")), admin);
            // Five wrong passwords leave the user unable to sign in even with the right one.
            for (int i = 0; i < 5; i++)
            {
                Session.SignIn("u401", "wrong");
            }
            string password = Encryption.GetMD5String("pwu401");
            Assert.Empty(Session.SignIn("u401", password).Tables[0].Rows);

            Assert.Equal(1, SystemModuleDAL.UnlockUserStatus(user, admin));
            // After the unlock, a single wrong attempt still lets the right password in.
            Session.SignIn("u401", "wrong");
            Assert.Single(Session.SignIn("u401", password).Tables[0].Rows);
        }

        [Fact]
        public void AUserOutsideAnOrganizationBelowTheTopIsRefused()
        {
            SUserInfo admin = Session.Admin();
            // An unknown organization gives -1, and organization 1 itself gives -2. Neither user
            // is created.
            Assert.Equal(-1, SystemModuleDAL.AddUserInfo(NewUser("u301", 999999), admin));
            Assert.Equal(-2, SystemModuleDAL.AddUserInfo(NewUser("u302", 1), admin));
            Assert.Empty(SystemModuleLogic.IsExistsUserCode("u301", admin).Tables[0].Rows);
        }
    }
}
