/*
 * Tests production lookups, report procedures, section transfers, worker groups, the monthly
 * backup job and the upgrade history through SystemModuleLogic and SystemModuleDAL. NewLine seeds
 * production lines and their procedures with raw SQL. Several tests rely on GetProdureList
 * returning a line's procedures in the order inserted, Cast then Fire. Many calls take DataSets
 * whose table order carries meaning, such as a procedure list followed by chosen targets, or a
 * group row followed by its members.
 */
using System;
using System.Data;
using Brisalin.IBOSS.PRD.Basics.BaseResources.Constant;
using Brisalin.IBOSS.PRD.Service.DataModels;
using Brisalin.IBOSS.PRD.Service.SystemModuleLogic;
using Brisalin.IBOSS.PRD.WCF.DataModels;
using Xunit;

namespace SystemModule.Tests
{
    public class ProductionTests
    {
        /// <summary>A production line with two procedures; lines are production data that this layer only reads.</summary>
        internal static int NewLine(SUserInfo admin, string code)
        {
            // The insert hands back the new line ID through a returning clause. Scalar yields it
            // as text, so it is parsed.
            int line = int.Parse(Session.Scalar("insert into tp_pc_productionline (productionlinecode, productionlinename, displayno, accountid) values ('" + code + "', 'Line " + code + "', 1, " + admin.AccountID + ") returning productionlineid"));
            // One statement inserts both procedures. Cast is node 1 with undo flag 1 and Fire is
            // node 2 with undo flag 0, and their codes are the line code followed by -1 and -2.
            Session.Scalar("insert into tp_pc_procedure (procedurecode, procedurename, productionlineid, nodeno, displayno, undoflag, accountid) values ('" + code + "-1', 'Cast', " + line + ", 1, 1, 1, " + admin.AccountID + "), ('" + code + "-2', 'Fire', " + line + ", 2, 2, 0, " + admin.AccountID + ")");
            return line;
        }

        [Fact]
        public void ThePickersListTheRowsOfTheAccount()
        {
            SUserInfo admin = Session.Admin();
            int first = NewLine(admin, "PK1");
            NewLine(admin, "PK2");
            // Grouting lines are seeded directly: GR1 has status 1 and a user, GR2 has status 2
            // and no user.
            Session.Scalar("insert into tp_pc_groutingline (groutinglinecode, groutinglinename, userid, gmouldstatus, accountid) values ('GR1', 'Grouting 1', 1, 1, 1), ('GR2', 'Grouting 2', null, 2, 1)");

            ClientRequestEntity cre = new ClientRequestEntity();
            cre.Properties["GroutingLineCode"] = "GR1";
            DataTable grouting = SystemModuleLogic.GetGroutingLine(cre, admin).Data.Tables[0];
            // Status 1 is returned by name as Running.
            Assert.Equal("Running", Session.One(grouting)["gmouldstatusname"]);
            Assert.Equal(2, SystemModuleLogic.GetGroutingLine(new ClientRequestEntity(), admin).Data.Tables[0].Rows.Count);

            // The code search is partial, so PK matches both PK1 and PK2.
            Assert.Equal(2, SystemModuleLogic.GetProductionLine(new SearchProductionLineEntity { ProductionLineCode = "PK" }, admin).Tables[0].Rows.Count);
            // ProcuteLineIDS takes IDs as text and here selects only the first line, which yields
            // its two procedures. A name search on "Line PK" finds all four procedures across both
            // lines.
            Assert.Equal("PK1", Session.One(SystemModuleLogic.GetProductionLine(new SearchProductionLineEntity { ProcuteLineIDS = first.ToString() }, admin).Tables[0])["productionlinecode"]);
            Assert.Equal(2, SystemModuleLogic.GetProdureList(new SearchProductionLineEntity { ProcuteLineIDS = first.ToString() }, admin).Tables[0].Rows.Count);
            Assert.Equal(4, SystemModuleLogic.GetProdureList(new SearchProductionLineEntity { ProductionLineName = "Line PK" }, admin).Tables[0].Rows.Count);
            Assert.Equal(3, new SystemModuleLogic().GetSYSProcessModelType().Rows.Count);
            Assert.Equal("Waiting", SystemModuleLogic.GetAuditStatus().Tables[0].Rows[0]["auditstatusname"]);
        }

        [Fact]
        public void AReportIsAddedEditedStoppedAndReadBack()
        {
            SUserInfo admin = Session.Admin();
            NewLine(admin, "RP1");
            DataTable procedures = SystemModuleLogic.GetProdureList(new SearchProductionLineEntity { ProductionLineCode = "RP1" }, admin).Tables[0];
            DataSet lists = new DataSet();
            // Clone copies the schema only, so Targets starts empty. ImportRow then copies Fire
            // (row 1) into it, giving the same schema as the copied procedure list in table 0.
            DataTable targets = procedures.Clone();
            targets.TableName = "Targets";
            lists.Tables.Add(procedures.Copy());
            lists.Tables.Add(targets);
            lists.Tables[1].ImportRow(procedures.Rows[1]);
            RptProcedureEntity report = new RptProcedureEntity { RptProcedureCode = "R1", RptProcedureName = "Daily output", RptProcedureTpye = "1", DisplayNo = 1 };
            // Sending only the procedure list, with no targets table, must save nothing and return
            // 0. The same report is then saved with both tables and must return 4.
            Assert.Equal(0, SystemModuleDAL.AddRptProcedure(report, new DataSet { Tables = { procedures.Copy() } }, admin));
            Assert.Equal(4, SystemModuleDAL.AddRptProcedure(report, lists, admin));

            // The header is read back by code for its ID and timestamp. The timestamp is placed on
            // the entity for the update and is read again before the stop below.
            DataRow header = Session.One(SystemModuleLogic.GetRptProcedureModule(new RptProcedureEntity { RptProcedureCode = "R1" }, admin).Tables[0]);
            report.RptProcedureID = (int)header["rptprocedureid"];
            report.OPTimeStamp = (DateTime)header["optimestamp"];
            // Table 0 holds the report's two procedure rows, and table 1 holds its single target,
            // Fire.
            DataSet steps = SystemModuleLogic.GetRptProcedureIdByProcedureInfo(report.RptProcedureID);
            Assert.Equal(2, steps.Tables[0].Rows.Count);
            Assert.Equal("Fire", Session.One(steps.Tables[1])["procedurename"]);

            // Deleting one procedure row and renaming the target in the same DataSet sends one
            // delete and one change. Together with the renamed header, the update returns 3.
            steps.Tables[0].Rows[0].Delete();
            steps.Tables[1].Rows[0]["procedurename"] = "Kiln";
            report.RptProcedureName = "Daily kiln output";
            Assert.Equal(3, SystemModuleDAL.UpdateRptProcedure(report, steps, admin));
            steps = SystemModuleLogic.GetRptProcedureIdByProcedureInfo(report.RptProcedureID);
            Assert.Single(steps.Tables[0].Rows);
            Assert.Equal("Kiln", steps.Tables[1].Rows[0]["procedurename"]);
            // A null DataSet updates nothing and returns 0.
            Assert.Equal(0, SystemModuleDAL.UpdateRptProcedure(report, null, admin));

            header = SystemModuleLogic.GetRptProcedureModule(new RptProcedureEntity { RptProcedureCode = "R1" }, admin).Tables[0].Rows[0];
            Assert.Equal("Daily kiln output", header["rptprocedurename"]);
            report.OPTimeStamp = (DateTime)header["optimestamp"];
            // Stopping sets the header's valueflag to 0, which the read-back confirms.
            Assert.True(SystemModuleDAL.StopRptProcedure(report, admin) > 0);
            Assert.Equal(0, SystemModuleLogic.GetRptProcedureModule(new RptProcedureEntity { RptProcedureCode = "R1" }, admin).Tables[0].Rows[0]["valueflag"]);
        }

        [Fact]
        public void SectionsAndATransferAreSavedSearchedAndRead()
        {
            SUserInfo admin = Session.Admin();
            int line = NewLine(admin, "TR1");
            DataTable sections = SystemModuleLogic.GetAllTecDepInfo(admin).Tables[0];
            // The sections table must start empty for this account, because exactly two rows are
            // expected after the two new ones are saved.
            sections.Rows.Add(Session.NewRow(sections, "Name", "Casting", "TypeFlag", 1, "TechnologyFlag", 1, "DisplayNo", 1, "ValueFlag", 1));
            sections.Rows.Add(Session.NewRow(sections, "Name", "Firing", "TypeFlag", 1, "TechnologyFlag", 2, "DisplayNo", 2, "ValueFlag", 1));
            SystemModuleDAL.SaveTecDepData(admin, sections);
            sections = SystemModuleLogic.GetAllTecDepInfo(admin).Tables[0];
            Assert.Equal(2, sections.Rows.Count);

            DataTable procedures = SystemModuleLogic.GetProdureList(new SearchProductionLineEntity { ProductionLineCode = "TR1" }, admin).Tables[0];
            DataTable settings = new DataTable();
            // Transfer settings form one int table of procedure, out-section, in-section, previous
            // procedure and display number.
            foreach (string column in new[] { "PROCEDUREID", "OUTTECDEPID", "INTECDEPID", "PERPROCEDUREID", "DisplayNo" })
            {
                settings.Columns.Add(column, typeof(int));
            }
            // Fire (procedure row 1) moves from Casting to Firing, with Cast (row 0) as its
            // previous procedure.
            settings.Rows.Add(procedures.Rows[1]["procedureid"], sections.Rows[0]["ID"], sections.Rows[1]["ID"], procedures.Rows[0]["procedureid"], 1);
            DataSet transferSetting = new DataSet();
            transferSetting.Tables.Add(settings);
            TecDepEntity transfer = new TecDepEntity { Name = "Cast to kiln", LineID = line, DisplayNo = 1, GroutingDateBegin = new DateTime(2026, 1, 1), Remarks = "first", ValueFlag = 1, TransferSetting = transferSetting };
            // A settings table with the right columns but no rows saves nothing and returns 0.
            Assert.Equal(0, SystemModuleDAL.SaveTransfer(new TecDepEntity { Name = "No steps", LineID = line, TransferSetting = new DataSet { Tables = { settings.Clone() } } }, admin));
            Assert.Equal(1, SystemModuleDAL.SaveTransfer(transfer, admin));

            // The search matches part of the name and takes line IDs as text. Searching with
            // ValueFlag 2 still finds the transfer saved with ValueFlag 1.
            DataRow found = Session.One(SystemModuleLogic.GetTransfer(new TecDepEntity { Name = "kiln", LineIDS = line.ToString(), ValueFlag = 2 }, admin).Tables[0]);
            Assert.Equal("Line TR1", found["productionlinename"]);
            transfer.PTID = (int)found["ptid"];
            transfer.Remarks = "edited";
            // The transfer's setting rows are deleted with SQL before it is saved again under its
            // PTID. The edit therefore starts from a transfer that has no settings and must still
            // return 1.
            Session.Scalar("delete from tp_mst_rpt_transfersetting where ptid = " + transfer.PTID);
            Assert.Equal(1, SystemModuleDAL.SaveTransfer(transfer, admin));
            Assert.Equal("edited", Session.One(SystemModuleLogic.GetTransfer(new TecDepEntity { Remarks = "edit", ValueFlag = 1 }, admin).Tables[0])["remarks"]);
            // The info row joins the procedure name and the in-section name of the saved setting.
            DataRow info = Session.One(SystemModuleLogic.GetTransferInfo(transfer.PTID, admin).Tables[0]);
            Assert.Equal("Fire", info["procedurename"]);
            Assert.Equal("Firing", info["inname"]);
            Assert.NotEmpty(SystemModuleLogic.GetTransferEditInfo(transfer.PTID, admin).Tables[0].Rows);
        }

        [Fact]
        public void WorkerGroupsAreAddedEditedDisabledAndSearched()
        {
            SUserInfo admin = Session.Admin();
            int dept = UserTests.NewDepartment(admin, "Workers dept");
            // AddUserInfo returns the new user ID, and those IDs are used as workers below. The
            // worker list is then matched with the DataTable wildcard pattern w90*.
            int w1 = SystemModuleDAL.AddUserInfo(UserTests.NewUser("w901", dept), admin);
            int w2 = SystemModuleDAL.AddUserInfo(UserTests.NewUser("w902", dept), admin);
            Assert.Equal(2, SystemModuleLogic.GetWorker(admin).Tables[0].Select("usercode like 'w90*'").Length);

            Assert.Equal(ServiceResultStatus.Success, SystemModuleLogic.SetWorkerGroup(Group(0, "Team A", w1, w2), admin).Status);
            // Saving as user w1 records w1 as the creator of Team B's detail rows, which raw SQL
            // confirms.
            SystemModuleLogic.SetWorkerGroup(Group(0, "Team B", w2), new SUserInfo { AccountID = admin.AccountID, UserID = w1 });
            Assert.Equal(w1.ToString(), Session.Scalar("select d.createuserid from tp_mst_workergroupdetail d join tp_mst_workergroup g on g.workergroupid = d.workergroupid where g.workergroupname = 'Team B'"));
            ServiceResultEntity found = SystemModuleLogic.GetWorkerGroupList(Search("Team A", null), admin);
            int teamA = (int)Session.One(found.Data.Tables[0])["workergroupid"];
            // Table 1 of the list holds the group's members, two for Team A.
            Assert.Equal(2, found.Data.Tables[1].Rows.Count);

            // Saving under Team A's existing ID renames the group and leaves w1 as its only
            // member.
            SystemModuleLogic.SetWorkerGroup(Group(teamA, "Team A1", w1), admin);
            found = SystemModuleLogic.GetWorkerGroupList(Search("Team A1", null), admin);
            Assert.Equal("w901", Session.One(found.Data.Tables[1])["usercode"]);

            ClientRequestEntity flag = new ClientRequestEntity();
            flag.Properties["GroupID"] = teamA;
            flag.Properties["ValueFlag"] = "0";
            SystemModuleLogic.SetWorkerGroupValueFlag(flag, admin);
            // With valueflag "1" in the search, the disabled group gives QueryZeroCount. Enabling
            // it again brings back a single row.
            Assert.Equal(ServiceResultStatus.QueryZeroCount, SystemModuleLogic.GetWorkerGroupList(Search("Team A1", "1"), admin).Status);
            flag.Properties["ValueFlag"] = "1";
            SystemModuleLogic.SetWorkerGroupValueFlag(flag, admin);
            Assert.Single(SystemModuleLogic.GetWorkerGroupList(Search("Team A1", "1"), admin).Data.Tables[0].Rows);

            // Saving under an ID that has no group row returns DataConcurrencyException.
            Assert.Equal(ServiceResultStatus.DataConcurrencyException, SystemModuleLogic.SetWorkerGroup(Group(999999, "Gone", w1), admin).Status);
        }

        private static ClientRequestEntity Search(string name, string valueFlag)
        {
            ClientRequestEntity cre = new ClientRequestEntity();
            cre.Properties["GroupName"] = name;
            cre.Properties["valueflag"] = valueFlag;
            return cre;
        }

        /// <summary>
        /// Builds a group request: table 0 holds one group row (ID 0 adds a group, an existing ID
        /// edits it) and table 1 holds one USERID row per worker. The group columns are untyped, so
        /// they default to string: the ID and display number are stored as text and the null defect
        /// type as DBNull.
        /// </summary>
        private static ClientRequestEntity Group(int id, string name, params int[] workers)
        {
            DataTable group = new DataTable();
            foreach (string column in new[] { "workergroupid", "workergroupname", "defecttypeid", "remarks", "displayno" })
            {
                group.Columns.Add(column);
            }
            group.Rows.Add(id, name, null, "group " + name, 1);
            DataTable members = new DataTable();
            members.Columns.Add("USERID", typeof(int));
            foreach (int worker in workers)
            {
                members.Rows.Add(worker);
            }
            ClientRequestEntity cre = new ClientRequestEntity { Data = new DataSet() };
            cre.Data.Tables.Add(group);
            cre.Data.Tables.Add(members);
            return cre;
        }

        [Fact]
        public void TheMonthlyBackupJobIsSetEnabledAndRun()
        {
            SUserInfo admin = Session.Admin();
            Session.Scalar("insert into tp_pm_inproduction (barcode, goodsid, accountid) values ('BK1', 1, 1), ('BK2', 1, 1)");
            // The schedule travels in Request as a recurrence rule, with the enabled,
            // delete-backup and run switches in Properties. The same request is sent twice, and
            // the two seeded barcodes still count two in the monthly backup table.
            ClientRequestEntity cre = new ClientRequestEntity { Request = "FREQ=MONTHLY;BYMONTHDAY=2" };
            cre.Properties["Enabled"] = "0";
            cre.Properties["DeleteMonthBackup"] = "1";
            cre.Properties["Run"] = "1";
            SystemModuleLogic.SetMST040101(cre, admin);
            SystemModuleLogic.SetMST040101(cre, admin);

            // The job reads back its repeat interval, its disabled state and a last start date, so
            // Run started it even though Enabled was 0.
            DataRow job = Session.One(SystemModuleLogic.GetMST040101(new ClientRequestEntity(), admin).Data.Tables[0]);
            Assert.Equal("FREQ=MONTHLY;BYMONTHDAY=2", job["repeat_interval"]);
            Assert.Equal("FALSE", job["enabled"]);
            Assert.NotEqual(DBNull.Value, job["last_start_date"]);
            Assert.Equal("2", Session.Scalar("select count(*) from tp_pm_inproduction_bakbymonth where barcode like 'BK%'"));

            // An empty schedule returns Error.
            Assert.Equal(ServiceResultStatus.Error, SystemModuleLogic.SetMST040101(new ClientRequestEntity { Request = "" }, admin).Status);
        }

        [Fact]
        public void UpgradeHistoryListsReleasesNewestFirst()
        {
            DataTable history = SystemModuleLogic.GetSYS0211(new ClientRequestEntity(), Session.Admin()).Data.Tables[0];
            // Releases come newest first, and one version can appear on more than one row.
            Assert.Equal(new object[] { "1.1.0", "1.1.0", "1.0.0" }, new[] { history.Rows[0]["version"], history.Rows[1]["version"], history.Rows[2]["version"] });
        }
    }
}
