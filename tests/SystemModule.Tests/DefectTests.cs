/*
 * Exercises the defect master data end to end against the database. Each test fetches a table
 * through SystemModuleLogic, adds, edits or deletes rows in memory, and passes the whole table to
 * a SystemModuleDAL save method. It then reads the table back to check what was stored. Rows added
 * in memory gain their database IDs only on the next read, so the tests reload before using an ID.
 * The save methods report integer codes, and the tests fix the code each method returns for
 * success and for a duplicate code. The two Names helpers turn rows into object arrays so that
 * listings can be compared in order.
 */
using System;
using System.Data;
using Brisalin.IBOSS.PRD.Service.DataModels;
using Brisalin.IBOSS.PRD.Service.SystemModuleLogic;
using Brisalin.IBOSS.PRD.WCF.DataModels;
using Xunit;

namespace SystemModule.Tests
{
    /// <summary>
    /// Each test method writes its own rows and then asserts on the rows it wrote, mostly by
    /// filtering on codes it chose.
    /// </summary>
    public class DefectTests
    {
        /// <summary>
        /// Covers defect types, then defects tied to two of those types, then positions, and last
        /// the duplicate-code cases. The later steps reuse the crack and stain IDs, so the order of
        /// the steps matters.
        /// </summary>
        [Fact]
        public void DefectTypesDefectsAndPositionsAreAddedEditedDeletedAndListed()
        {
            SUserInfo admin = Session.Admin();
            DataTable types = SystemModuleLogic.GetAllDefectTypeInfo(admin).Tables[0];
            types.Rows.Add(Session.NewRow(types, "DefectTypeName", "Crack", "DisplayNo", 1, "ValueFlag", 1));
            types.Rows.Add(Session.NewRow(types, "DefectTypeName", "Stain", "DisplayNo", 2, "ValueFlag", 1));
            types.Rows.Add(Session.NewRow(types, "DefectTypeName", "Spare", "DisplayNo", 3, "ValueFlag", 1));
            // A successful defect type save is expected to return 1, while the defect and position
            // saves below expect 2. These codes differ from method to method.
            Assert.Equal(1, SystemModuleDAL.SaveDefectTypeData(types, admin));
            // The added rows carried no DefectTypeID, so the table is read again to pick up the
            // stored IDs.
            types = SystemModuleLogic.GetAllDefectTypeInfo(admin).Tables[0];
            int crack = (int)types.Select("DefectTypeName = 'Crack'")[0]["DefectTypeID"];
            int stain = (int)types.Select("DefectTypeName = 'Stain'")[0]["DefectTypeID"];
            types.Select("DefectTypeName = 'Stain'")[0]["DefectTypeName"] = "Glaze stain";
            // Delete only marks the row, and the save then removes it. The check below expects
            // Spare gone and Stain renamed, leaving exactly Crack and Glaze stain in table order.
            types.Select("DefectTypeName = 'Spare'")[0].Delete();
            Assert.Equal(1, SystemModuleDAL.SaveDefectTypeData(types, admin));
            Assert.Equal(new object[] { "Crack", "Glaze stain" }, Names(SystemModuleLogic.GetAllDefectTypeInfo(admin).Tables[0], "DefectTypeName"));

            DataTable defects = SystemModuleLogic.GetAllDefectInfo(admin).Tables[0];
            defects.Rows.Add(Session.NewRow(defects, "DefectCode", "D1", "DefectName", "Hairline", "DefectTypeID", crack, "DisplayNo", 1, "ValueFlag", 1));
            defects.Rows.Add(Session.NewRow(defects, "DefectCode", "D2", "DefectName", "Spot", "DefectTypeID", stain, "DisplayNo", 2, "ValueFlag", 1));
            defects.Rows.Add(Session.NewRow(defects, "DefectCode", "D3", "DefectName", "Spare", "DefectTypeID", stain, "DisplayNo", 3, "ValueFlag", 1));
            Assert.Equal(2, SystemModuleDAL.SaveDefectData(defects, admin));
            // With 1, all three codes come back here. With 0, after D3 is deleted, two come back.
            Assert.Equal(3, SystemModuleLogic.GetDefectData(1, admin).Tables[0].Select("DefectCode in ('D1', 'D2', 'D3')").Length);
            defects = SystemModuleLogic.GetAllDefectInfo(admin).Tables[0];
            defects.Select("DefectCode = 'D2'")[0]["DefectName"] = "Dark spot";
            defects.Select("DefectCode = 'D3'")[0].Delete();
            Assert.Equal(2, SystemModuleDAL.SaveDefectData(defects, admin));
            DataTable listed = SystemModuleLogic.GetDefect(admin).Tables[0];
            // Sorting by defectcode fixes the row order, so D1 and D2 line up with the expected
            // names, and D3 is absent after its deletion.
            Assert.Equal(new object[] { "Hairline", "Dark spot" }, Names(listed.Select("defectcode in ('D1', 'D2', 'D3')", "defectcode"), "defectname"));
            // The defect listing shows the type's current name, so the earlier rename of Stain is
            // visible through defect D2.
            Assert.Equal("Glaze stain", listed.Select("defectcode = 'D2'")[0]["defecttypename"]);
            Assert.Equal(2, SystemModuleLogic.GetDefectData(0, admin).Tables[0].Select("DefectCode in ('D1', 'D2', 'D3')").Length);

            DataTable positions = SystemModuleLogic.GetAllDefectPositionInfo(admin).Tables[0];
            positions.Rows.Add(Session.NewRow(positions, "DefectPositionCode", "DP1", "DefectPositionName", "Rim", "DisplayNo", 1, "ValueFlag", 1));
            positions.Rows.Add(Session.NewRow(positions, "DefectPositionCode", "DP2", "DefectPositionName", "Base", "DisplayNo", 2, "ValueFlag", 1));
            Assert.Equal(2, SystemModuleDAL.SaveDefectPositionsData(positions, admin));
            Assert.Equal(2, SystemModuleLogic.GetDefectPositionData(1, admin).Tables[0].Select("DefectPositionCode in ('DP1', 'DP2')").Length);
            positions = SystemModuleLogic.GetAllDefectPositionInfo(admin).Tables[0];
            positions.Select("DefectPositionCode = 'DP2'")[0]["DefectPositionName"] = "Foot";
            Assert.Equal(2, SystemModuleDAL.SaveDefectPositionsData(positions, admin));
            // Looking up a position by its code returns the new name of DP2.
            Assert.Equal("Foot", SystemModuleLogic.GetDefectPosition(new DefectPositionEntity { DefectPositionCode = "DP2" }, admin).Tables[0].Rows[0]["defectpositionname"]);
            Assert.Equal(2, SystemModuleLogic.GetDefectPositionData(0, admin).Tables[0].Select("DefectPositionCode in ('DP1', 'DP2')").Length);

            // From here each save adds a row whose code is already stored. Defects and positions
            // are expected to return 1 against 2 on success, and defect types -1 against 1 on
            // success.
            defects = SystemModuleLogic.GetAllDefectInfo(admin).Tables[0];
            defects.Rows.Add(Session.NewRow(defects, "DefectCode", "D1", "DefectName", "Twin", "DefectTypeID", crack, "ValueFlag", 1));
            Assert.Equal(1, SystemModuleDAL.SaveDefectData(defects, admin));
            positions = SystemModuleLogic.GetAllDefectPositionInfo(admin).Tables[0];
            positions.Rows.Add(Session.NewRow(positions, "DefectPositionCode", "DP1", "DefectPositionName", "Twin", "ValueFlag", 1));
            Assert.Equal(1, SystemModuleDAL.SaveDefectPositionsData(positions, admin));
            types = SystemModuleLogic.GetAllDefectTypeInfo(admin).Tables[0];
            types.Rows.Add(Session.NewRow(types, "DefectTypeName", "Crack", "ValueFlag", 1));
            Assert.Equal(-1, SystemModuleDAL.SaveDefectTypeData(types, admin));
        }

        /// <summary>
        /// Creates one defect, two fines and two deductions. It relates both fines and one
        /// deduction to the defect in a single save, then checks the relations and the
        /// duplicate-code results.
        /// </summary>
        [Fact]
        public void FinesAndDeductionsAreRelatedToDefects()
        {
            SUserInfo admin = Session.Admin();
            DataTable defects = SystemModuleLogic.GetAllDefectInfo(admin).Tables[0];
            // This defect is given no DefectTypeID, and the save's return value is not checked.
            defects.Rows.Add(Session.NewRow(defects, "DefectCode", "F-D1", "DefectName", "Chip", "DisplayNo", 1, "ValueFlag", 1));
            SystemModuleDAL.SaveDefectData(defects, admin);
            // The defect ID is read straight from tp_mst_defect with SQL, returned as text and
            // parsed.
            int defect = int.Parse(Session.Scalar("select defectid from tp_mst_defect where defectcode = 'F-D1'"));

            DataTable fines = SystemModuleLogic.GetAllDefectFine(admin).Tables[0];
            fines.Rows.Add(Session.NewRow(fines, "DefectFineCode", "5", "DisplayNo", 1, "ValueFlag", 1));
            fines.Rows.Add(Session.NewRow(fines, "DefectFineCode", "10", "DisplayNo", 2, "ValueFlag", 1));
            Assert.Equal(2, SystemModuleDAL.SaveDefectFineData(fines, admin));
            DataTable deductions = SystemModuleLogic.GetAllDefectDeduction(admin).Tables[0];
            deductions.Rows.Add(Session.NewRow(deductions, "DefectDeductionNum", "1", "DisplayNo", 1, "ValueFlag", 1));
            deductions.Rows.Add(Session.NewRow(deductions, "DefectDeductionNum", "2", "DisplayNo", 2, "ValueFlag", 1));
            Assert.Equal(2, SystemModuleDAL.SaveDefectDeduction(deductions, admin));
            // Both tables are reloaded so their rows carry the stored DefectFineID and
            // DefectDeductionID values used for the relations.
            fines = SystemModuleLogic.GetAllDefectFine(admin).Tables[0];
            deductions = SystemModuleLogic.GetAllDefectDeduction(admin).Tables[0];
            Assert.Equal(new object[] { "5", "10" }, Names(fines, "DefectFineCode"));

            DataTable fineRelations = SystemModuleLogic.GetAllDefectFineRelation(admin).Tables[0];
            foreach (DataRow fine in fines.Rows)
            {
                // One relation row per fine, so the defect ends up with two fine relations.
                fineRelations.Rows.Add(Session.NewRow(fineRelations, "DefectID", defect, "DefectFineID", fine["DefectFineID"]));
            }
            DataTable deductionRelations = SystemModuleLogic.GetAllDefectDeductionRelation(admin).Tables[0];
            // Rows[1] is the second row of the reloaded deductions. The check below expects its
            // number to be "2", which holds when rows come back in the order they were added.
            deductionRelations.Rows.Add(Session.NewRow(deductionRelations, "DefectID", defect, "DefectDeductionID", deductions.Rows[1]["DefectDeductionID"]));
            // Fine and deduction relations are saved together in one call, and its return value is
            // not checked.
            SystemModuleDAL.SaveDefectRelation(fineRelations, deductionRelations, admin);
            Assert.Equal(2, SystemModuleLogic.GetAllDefectFineRelation(admin).Tables[0].Select("DefectID = " + defect).Length);
            // The deduction relation listing carries DefectDeductionNum, so the number is checked
            // without a second lookup.
            Assert.Equal("2", Session.One(SystemModuleLogic.GetAllDefectDeductionRelation(admin).Tables[0].Select("DefectID = " + defect))["DefectDeductionNum"]);

            // Fine code "5" is already stored, so adding it again is expected to return 1 rather
            // than the 2 of a clean save. Deduction number "1" behaves the same way.
            fines.Rows.Add(Session.NewRow(fines, "DefectFineCode", "5", "DisplayNo", 3, "ValueFlag", 1));
            Assert.Equal(1, SystemModuleDAL.SaveDefectFineData(fines, admin));
            deductions.Rows.Add(Session.NewRow(deductions, "DefectDeductionNum", "1", "DisplayNo", 3, "ValueFlag", 1));
            Assert.Equal(1, SystemModuleDAL.SaveDefectDeduction(deductions, admin));
        }

        /// <summary>
        /// Semi-check defects and positions follow the same fetch, edit, save and reload cycle. The
        /// test then checks duplicates both against stored rows and within a single batch.
        /// </summary>
        [Fact]
        public void SemiCheckDefectsAndPositionsAreAddedEditedAndListed()
        {
            SUserInfo admin = Session.Admin();
            // Three semi-check types are expected to exist before the test adds anything.
            Assert.Equal(3, SystemModuleLogic.GetSemiCheckType().Tables[0].Rows.Count);
            DataTable defects = SystemModuleLogic.GetAllSemicheckDefect(admin).Tables[0];
            defects.Rows.Add(Session.NewRow(defects, "DefectCode", "SD1", "DefectName", "Bubble", "DisplayNo", 1, "ValueFlag", 1));
            defects.Rows.Add(Session.NewRow(defects, "DefectCode", "SD2", "DefectName", "Pinhole", "DisplayNo", 2, "ValueFlag", 1));
            Assert.Equal(2, SystemModuleDAL.SaveSemicheckDefect(defects, admin));
            defects = SystemModuleLogic.GetAllSemicheckDefect(admin).Tables[0];
            defects.Select("DefectCode = 'SD2'")[0]["DefectName"] = "Pin hole";
            Assert.Equal(2, SystemModuleDAL.SaveSemicheckDefect(defects, admin));
            Assert.Equal(new object[] { "Bubble", "Pin hole" }, Names(SystemModuleLogic.GetAllSemicheckDefect(admin).Tables[0], "DefectName"));

            DataTable positions = SystemModuleLogic.GetAllScdefectPosition(admin).Tables[0];
            positions.Rows.Add(Session.NewRow(positions, "DefectPositionCode", "SP1", "DefectPositionName", "Edge", "DisplayNo", 1, "ValueFlag", 1));
            positions.Rows.Add(Session.NewRow(positions, "DefectPositionCode", "SP2", "DefectPositionName", "Centre", "DisplayNo", 2, "ValueFlag", 1));
            Assert.Equal(2, SystemModuleDAL.SaveScdefectPosition(positions, admin));
            positions = SystemModuleLogic.GetAllScdefectPosition(admin).Tables[0];
            positions.Select("DefectPositionCode = 'SP1'")[0]["DefectPositionName"] = "Outer edge";
            Assert.Equal(2, SystemModuleDAL.SaveScdefectPosition(positions, admin));
            Assert.Equal(new object[] { "Outer edge", "Centre" }, Names(SystemModuleLogic.GetAllScdefectPosition(admin).Tables[0], "DefectPositionName"));

            // This reuses the table loaded before the rename. SD1 is already stored, so the save
            // is expected to return 1.
            defects.Rows.Add(Session.NewRow(defects, "DefectCode", "SD1", "DefectName", "Twin", "ValueFlag", 1));
            Assert.Equal(1, SystemModuleDAL.SaveSemicheckDefect(defects, admin));
            defects = SystemModuleLogic.GetAllSemicheckDefect(admin).Tables[0];
            // Two new rows share the code SD3 within one batch. The save returns 1 and the count
            // check below stays at 2, so neither SD3 row is stored, not even Crack.
            defects.Rows.Add(Session.NewRow(defects, "DefectCode", "SD3", "DefectName", "Crack", "ValueFlag", 1));
            defects.Rows.Add(Session.NewRow(defects, "DefectCode", "SD3", "DefectName", "Twin", "ValueFlag", 1));
            Assert.Equal(1, SystemModuleDAL.SaveSemicheckDefect(defects, admin));
            Assert.Equal(2, SystemModuleLogic.GetAllSemicheckDefect(admin).Tables[0].Rows.Count);
            // SP2 is already stored, so this duplicate position is expected to return 1.
            positions.Rows.Add(Session.NewRow(positions, "DefectPositionCode", "SP2", "DefectPositionName", "Twin", "ValueFlag", 1));
            Assert.Equal(1, SystemModuleDAL.SaveScdefectPosition(positions, admin));
        }

        /// <summary>
        /// Scrap reasons are added, the second one is renamed, and the list is compared in order.
        /// Neither save's return value is checked.
        /// </summary>
        [Fact]
        public void ScrapReasonsAreAddedEditedAndListed()
        {
            SUserInfo admin = Session.Admin();
            ClientRequestEntity cre = new ClientRequestEntity();
            DataTable reasons = SystemModuleLogic.GetScrapReasonData(cre, admin).Data.Tables[0];
            reasons.Rows.Add(Session.NewRow(reasons, "ScrapReason", "Broken", "ScrapType", "1", "DisplayNo", 1, "ValueFlag", 1));
            reasons.Rows.Add(Session.NewRow(reasons, "ScrapReason", "Lost", "ScrapType", "2", "DisplayNo", 2, "ValueFlag", 1));
            SystemModuleDAL.SaveScrapReasonData(reasons, admin);
            reasons = SystemModuleLogic.GetScrapReasonData(cre, admin).Data.Tables[0];
            // Rows[1] is Lost only if rows come back in insertion order, which the final assertion
            // also assumes.
            reasons.Rows[1]["ScrapReason"] = "Missing";
            SystemModuleDAL.SaveScrapReasonData(reasons, admin);
            Assert.Equal(new object[] { "Broken", "Missing" }, Names(SystemModuleLogic.GetScrapReasonData(cre, admin).Data.Tables[0], "ScrapReason"));
        }

        /// <summary>
        /// Two thermometers are added and searched with several filters. An update is then sent
        /// twice with the same timestamp to show that the second one is rejected.
        /// </summary>
        [Fact]
        public void ThermometersAreAddedSearchedAndAStaleUpdateIsLost()
        {
            SUserInfo admin = Session.Admin();
            SystemModuleDAL.AddThermometerEntity(new ThermometerEntity { BuildingNo = "B1", FloorNo = "1", LocationCode = "L1", ThermometerCode = "T1", ManagerName = "Bo", Remarks = "east", ValueFlag = 1 }, admin);
            SystemModuleDAL.AddThermometerEntity(new ThermometerEntity { BuildingNo = "B2", FloorNo = "2", LocationCode = "L2", ThermometerCode = "T2", ManagerName = "Al", Remarks = "west", ValueFlag = 1 }, admin);

            // An entity with no fields set matches both thermometers.
            Assert.Equal(2, SystemModuleLogic.GetThermometer(new ThermometerEntity(), admin).Tables[0].Rows.Count);
            DataRow t2 = Session.One(SystemModuleLogic.GetThermometer(new ThermometerEntity { BuildingNo = "B2" }, admin).Tables[0]);
            Assert.Equal("Al", t2["ManagerName"]);
            Assert.Equal("west", t2["Remarks"]);
            // SelectUserId "1" with ValueFlag 2 is expected to match both thermometers.
            Assert.Equal(2, SystemModuleLogic.GetThermometer(new ThermometerEntity { SelectUserId = "1", ValueFlag = 2 }, admin).Tables[0].Rows.Count);

            // OPTimeStamp is copied from the row just read, so the first update matches the stored
            // version.
            ThermometerEntity fresh = new ThermometerEntity
            {
                ThermometerID = (int)t2["ThermometerID"], OPTimeStamp = (DateTime)t2["OPTimeStamp"], BuildingNo = "B2", FloorNo = "3",
                LocationCode = "L2", ThermometerCode = "T2", ManagerName = "Al", Remarks = "west", ValueFlag = 1
            };
            Assert.Equal(1, SystemModuleDAL.UpdateThermometerEntity(fresh, admin));
            fresh.FloorNo = "9";
            // The entity still holds the timestamp from before the first update. This second
            // update is expected to change 0 rows, and FloorNo stays "3" rather than "9".
            Assert.Equal(0, SystemModuleDAL.UpdateThermometerEntity(fresh, admin));
            Assert.Equal("3", Session.One(SystemModuleLogic.GetThermometer(new ThermometerEntity { ThermometerID = fresh.ThermometerID }, admin).Tables[0])["FloorNo"]);
        }

        /// <summary>
        /// Returns the column values of the table's current rows in table order. Select with no
        /// filter leaves out rows marked as deleted.
        /// </summary>
        private static object[] Names(DataTable table, string column)
        {
            return Names(table.Select(), column);
        }

        /// <summary>
        /// Copies the named column of each row into an object array, so Assert.Equal can compare it
        /// element by element with an array of expected values.
        /// </summary>
        private static object[] Names(DataRow[] rows, string column)
        {
            object[] names = new object[rows.Length];
            for (int i = 0; i < names.Length; i++)
            {
                names[i] = rows[i][column];
            }
            return names;
        }
    }
}
