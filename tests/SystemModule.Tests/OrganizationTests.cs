/*
 * Exercises the organization and account-set operations of SystemModuleLogic and SystemModuleDAL
 * against a live database reached through the Session helper. Each test signs in as the
 * administrator and builds organizations with UserTests.NewDepartment and the Child helper. It
 * saves them with SaveOrganization and reads the stored row back through Row to check codes, full
 * names, leaf flags and value flags. Expected child codes are built from the parent code read back
 * just before, so the tests hold whatever code the parent was given.
 */
using System.Data;
using Brisalin.IBOSS.PRD.Basics.Library;
using Brisalin.IBOSS.PRD.Service.DataModels;
using Brisalin.IBOSS.PRD.Service.SystemModuleLogic;
using Brisalin.IBOSS.PRD.WCF.DataModels;
using Xunit;

namespace SystemModule.Tests
{
    public class OrganizationTests
    {
        /// <summary>
        /// Builds an active (ValueFlag 1) child under the given parent, stamped with the
        /// administrator's account and user. Callers that mean an edit or a disable set
        /// OrganizationID, OrganizationCode or ValueFlag on the result afterwards.
        /// </summary>
        private static OrganizationEntity Child(SUserInfo admin, int parentID, string parentCode, string name)
        {
            return new OrganizationEntity
            {
                ParentOrganizationID = parentID, ParentOrganizationCode = parentCode, OrganizationName = name,
                Address = "-", ValueFlag = 1, in_AccountID = admin.AccountID, in_UserID = admin.UserID
            };
        }

        /// <summary>
        /// Takes the first row of the first table returned for one organization ID. Indexing
        /// Rows[0] throws when the ID has no row, so callers pass only IDs created earlier in the
        /// same test.
        /// </summary>
        private static DataRow Row(int id)
        {
            return new SystemModuleLogic().GetOrganizationRowData(id).Tables[0].Rows[0];
        }

        [Fact]
        public void ChildrenAreCreatedEditedSearchedAndTheTreeFollows()
        {
            SUserInfo admin = Session.Admin();
            int plant = UserTests.NewDepartment(admin, "Plant");
            string plantCode = (string)Row(plant)["organizationcode"];
            // A parent with no children yet offers its own code plus 001 as the next child code,
            // and the logic and DAL entry points must agree on it.
            Assert.Equal(plantCode + "001", SystemModuleLogic.GetOrganizationCode(plantCode, admin));
            Assert.Equal(plantCode + "001", SystemModuleDAL.GetOrganizationCode(plantCode, admin));

            Assert.Equal(1, SystemModuleDAL.SaveOrganization(Child(admin, plant, plantCode, "Line A")));
            Assert.Equal(1, SystemModuleDAL.SaveOrganization(Child(admin, plant, plantCode, "Line B")));
            // After two children have taken 001 and 002, the next offered code is 003, so codes
            // run in sequence under each parent.
            Assert.Equal(plantCode + "003", SystemModuleLogic.GetOrganizationCode(plantCode, admin));

            // The name search is a partial match, so "Line" finds both children. The assertion
            // below expects them in code order, and Line A is then taken from the first row.
            DataTable children = new SystemModuleLogic().SearchOrganizationData(new OrganizationEntity
            {
                in_AccountID = admin.AccountID, in_UserID = admin.UserID, OrganizationName = "Line", IsLimitAccountOrganization = true, ValueFlags = new[] { 1 }
            }).Tables[0];
            Assert.Equal(new object[] { plantCode + "001", plantCode + "002" }, new[] { children.Rows[0]["organizationcode"], children.Rows[1]["organizationcode"] });
            int lineA = (int)children.Rows[0]["organizationid"];
            // The full name chains the ancestor names with arrows down from the root. The parent
            // that now has a child stops being a leaf (0), while the new child is one (1).
            Assert.Equal("Head office→Plant→Line A", Row(lineA)["organizationfullname"]);
            Assert.Equal(0, Row(plant)["isleafnode"]);
            Assert.Equal(1, Row(lineA)["isleafnode"]);

            // Saving with an existing ID and code edits the row in place, and the renamed child's
            // full name is rebuilt from its new name.
            OrganizationEntity edit = Child(admin, plant, plantCode, "Line A1");
            edit.OrganizationID = lineA;
            edit.OrganizationCode = plantCode + "001";
            edit.Leader = "Ann";
            Assert.Equal(1, SystemModuleDAL.SaveOrganization(edit));
            Assert.Equal("Head office→Plant→Line A1", Row(lineA)["organizationfullname"]);
            Assert.Equal("Ann", Row(lineA)["leader"]);

            // Three organizations share the plant's code prefix (the plant and both children), yet
            // with arguments 1 and 1 only two come back. The request-based overload then filters
            // by the organization name given in Properties.
            Assert.Equal(2, SystemModuleLogic.GetOrganization(admin, 1, 1).Select("organizationcode like '" + plantCode + "%'").Length);
            ClientRequestEntity cre = new ClientRequestEntity();
            cre.Properties["OrganizationName"] = "Line A1";
            Assert.Single(SystemModuleLogic.GetOrganization(cre, admin).Data.Tables[0].Rows);
        }

        [Fact]
        public void AnOrganizationWithActiveChildrenStaffOrUsersIsNotDisabled()
        {
            SUserInfo admin = Session.Admin();
            int parent = UserTests.NewDepartment(admin, "Busy parent");
            string parentCode = (string)Row(parent)["organizationcode"];
            SystemModuleDAL.SaveOrganization(Child(admin, parent, parentCode, "Busy child"));
            // The child's ID is read back by its name, so int.Parse gets a single value only while
            // that name is unique in the table.
            int child = int.Parse(Session.Scalar("select organizationid from tp_mst_organization where organizationname = 'Busy child'"));

            OrganizationEntity disable = Child(admin, 1, "001", "Busy parent");
            disable.OrganizationID = parent;
            disable.OrganizationCode = parentCode;
            disable.ValueFlag = 0;
            // Disabling the parent is refused with -5 while it still has an active child.
            Assert.Equal(-5, SystemModuleDAL.SaveOrganization(disable));

            disable.OrganizationID = child;
            disable.OrganizationCode = parentCode + "001";
            // The child has no children, so a staff row inserted straight into the table is the
            // only blocker, and the refusal comes back as -53.
            Session.Scalar("insert into tp_hr_staff (staffcode, staffname, organizationid, accountid) values ('BS1', 'Busy', " + child + ", 1)");
            Assert.Equal(-53, SystemModuleDAL.SaveOrganization(disable));
            Session.Scalar("update tp_hr_staff set valueflag = 0 where staffcode = 'BS1'");
            // Deactivating that staff member removes the staff blocker. Adding a user to the child
            // then makes the refusal -8.
            SystemModuleDAL.AddUserInfo(UserTests.NewUser("o801", child), admin);
            Assert.Equal(-8, SystemModuleDAL.SaveOrganization(disable));
            // None of the refused saves changed the row, so the child is still active.
            Assert.Equal(1, Row(child)["valueflag"]);
        }

        [Fact]
        public void ANewAccountSetGetsItsSettingsAndAnAdministratorWhoSignsIn()
        {
            SUserInfo admin = Session.Admin();
            DataTable accounts = SystemModuleLogic.GetAllAccountInfo().Tables[0];
            // Appending one account row and saving it with the MD5 of a password must return 2.
            // The sign-in below then succeeds for ACC2 with that same hash.
            accounts.Rows.Add(Session.NewRow(accounts, "accountcode", "ACC2", "accountname", "Second", "remarks", "new"));
            Assert.Equal(2, SystemModuleDAL.SaveAccountData(accounts, Encryption.GetMD5String("start"), admin));

            DataTable signedIn = Session.SignIn("admin", Encryption.GetMD5String("start"), "ACC2").Tables[0];
            Assert.Equal("Second", signedIn.Rows[0]["accountname"]);
            SUserInfo second = new SUserInfo { AccountID = (int)signedIn.Rows[0]["accountid"], UserID = (int)signedIn.Rows[0]["userid"] };
            // The new account set already has three system data rows and two organizations, so
            // creating it also seeds settings and an organization tree.
            Assert.Equal(3, SystemModuleLogic.GetSystemData(second).Tables[0].Rows.Count);
            Assert.Equal(2, SystemModuleLogic.GetOrganization(second, 1, 0).Rows.Count);

            accounts = SystemModuleLogic.GetAllAccountInfo().Tables[0];
            accounts.Rows.Add(Session.NewRow(accounts, "accountcode", "ACC2", "accountname", "Again"));
            // A second row with the existing code ACC2 returns 1 and a null table returns 3. In
            // both cases ACC2 still appears only once.
            Assert.Equal(1, SystemModuleDAL.SaveAccountData(accounts, "x", admin));
            Assert.Equal(3, SystemModuleDAL.SaveAccountData(null, "x", admin));
            Assert.Single(SystemModuleLogic.GetAllAccountInfo().Tables[0].Select("accountcode = 'ACC2'"));
        }
    }
}
