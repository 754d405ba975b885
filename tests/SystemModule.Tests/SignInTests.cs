using System.Data;
using Brisalin.IBOSS.PRD.Service.SystemModuleLogic;
using Xunit;

namespace SystemModule.Tests
{
    public class SignInTests
    {
        [Fact]
        public void FirstUserSignsInAndGetsItsRows()
        {
            DataSet ds = Session.SignIn("admin", Session.AdminPassword);

            Assert.Equal(5, ds.Tables.Count);
            Assert.Equal("admin", ds.Tables[0].Rows[0]["usercode"]);
            Assert.Equal("Head office", ds.Tables[0].Rows[0]["organizationname"]);
            Assert.NotEmpty(ds.Tables[1].Rows);
            Assert.Equal(2, ds.Tables[2].Rows.Count);
            Assert.Equal(13, ds.Tables[3].Rows.Count);
            Assert.NotEmpty(ds.Tables[4].Rows);
        }
    }
}
