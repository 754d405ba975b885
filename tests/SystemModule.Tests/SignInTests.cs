/*
 * Checks that the admin can sign in, and checks the five tables that sign-in returns. It also
 * checks that signing in again changes the stored session key, and that a wrong password or
 * account gets an empty user table. It also reads the account lists and the server path.
 */
using System.Data;
using Brisalin.IBOSS.PRD.Service.SystemModuleLogic;
using Xunit;

namespace SystemModule.Tests
{
    public class SignInTests
    {
        [Fact]
        public void FirstUserSignsInRefreshesItsSessionAndListsAccounts()
        {
            DataSet ds = Session.SignIn("admin", Session.AdminPassword);

            // Sign-in returns five tables. Table 0 holds the user and its organization, and table
            // 3 is expected to have 13 rows.
            Assert.Equal(5, ds.Tables.Count);
            Assert.Equal("admin", ds.Tables[0].Rows[0]["usercode"]);
            Assert.Equal("Head office", ds.Tables[0].Rows[0]["organizationname"]);
            Assert.NotEmpty(ds.Tables[1].Rows);
            Assert.Equal(2, ds.Tables[2].Rows.Count);
            Assert.Equal(13, ds.Tables[3].Rows.Count);
            Assert.NotEmpty(ds.Tables[4].Rows);

            string key = Session.Scalar("select sessionkey from tp_mst_userlogin where userid = 1");
            Session.SignIn("admin", Session.AdminPassword);
            // Each sign-in writes a new session key to tp_mst_userlogin.
            Assert.NotEqual(key, Session.Scalar("select sessionkey from tp_mst_userlogin where userid = 1"));

            Assert.Single(SystemModuleLogic.GetAccountInfo(false).Tables[0].Select("accountcode = 'SYS'"));
            // With true, the SYS account is left out; with false, it is listed.
            Assert.Empty(SystemModuleLogic.GetAccountInfo(true).Tables[0].Select("accountcode = 'SYS'"));
            Assert.NotEmpty(SystemModuleLogic.GetAllAccountInfo().Tables[0].Select("accountcode = 'SYS'"));
            Assert.False(string.IsNullOrEmpty(SystemModuleLogic.GetServerPath()));
        }

        [Fact]
        public void AWrongPasswordOrAccountGetsNoSession()
        {
            DataSet ds = Session.SignIn("admin", "wrong");
            // A failed sign-in still returns all five tables, but the user table and table 2 are
            // empty.
            Assert.Equal(5, ds.Tables.Count);
            Assert.Empty(ds.Tables[0].Rows);
            Assert.Empty(ds.Tables[2].Rows);
            Assert.Empty(Session.SignIn("admin", Session.AdminPassword, "NOSUCH").Tables[0].Rows);
        }
    }
}
