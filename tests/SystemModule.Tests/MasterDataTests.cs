/*
 * Tests kilns and kiln cars, dictionary entries, system settings, job titles and posts, mould
 * types and goods levels against the database. Each test fetches a table, changes it in memory,
 * saves it through SystemModuleDAL and reads it back through SystemModuleLogic. For kilns and
 * dictionary entries, a read with 1 returns rows whatever their ValueFlag, while a read with 0
 * leaves out rows whose ValueFlag is 0. Save methods report integer codes, and the tests fix the
 * code for success, for a duplicate code and for empty input.
 */
using System;
using System.Data;
using Brisalin.IBOSS.PRD.Service.DataModels;
using Brisalin.IBOSS.PRD.Service.SystemModuleLogic;
using Xunit;

namespace SystemModule.Tests
{
    public class MasterDataTests
    {
        /// <summary>
        /// Adds two kilns, adds cars to the first kiln, then edits and deletes both cars and kilns.
        /// It checks each step through the listing calls.
        /// </summary>
        [Fact]
        public void KilnsAndCarsAreAddedEditedDeletedAndListed()
        {
            SUserInfo admin = Session.Admin();
            DataTable kilns = SystemModuleLogic.GetAllKilntInfo(admin).Tables[0];
            // K1 sets InOutMinTimeIinterval and K2 leaves it out. K2 is also stored with ValueFlag
            // 0.
            kilns.Rows.Add(Session.NewRow(kilns, "KilnCode", "K1", "KilnName", "Tunnel", "KilnType", 1, "InOutMinTimeIinterval", 12.5, "ValueFlag", 1));
            kilns.Rows.Add(Session.NewRow(kilns, "KilnCode", "K2", "KilnName", "Shuttle", "KilnType", 2, "ValueFlag", 0));
            Assert.Equal(2, SystemModuleDAL.SaveKilnData(admin, kilns));

            kilns = SystemModuleLogic.GetAllKilntInfo(admin).Tables[0];
            // The interval reads back as a decimal, and K2's missing value reads as 0 rather than
            // DBNull.
            Assert.Equal(12.5m, kilns.Select("KilnCode = 'K1'")[0]["InOutMinTimeIinterval"]);
            Assert.Equal(0m, kilns.Select("KilnCode = 'K2'")[0]["InOutMinTimeIinterval"]);
            // With 0 only K1 is returned, because K2's ValueFlag is 0. With 1 both kilns come
            // back.
            Assert.Equal("K1", Session.One(SystemModuleLogic.GetKilnData(admin, 0).Tables[0].Select("KilnCode in ('K1', 'K2')"))["KilnCode"]);
            Assert.Equal(2, SystemModuleLogic.GetKilnData(admin, 1).Tables[0].Select("KilnCode in ('K1', 'K2')").Length);
            // The kiln ID is kept as text, written into the cars' KilnID column and passed to
            // GetKilnCarData as the kiln filter.
            string k1 = kilns.Select("KilnCode = 'K1'")[0]["KilnID"].ToString();

            DataTable cars = SystemModuleLogic.GetAllKilnCarInfo(admin).Tables[0];
            cars.Rows.Add(Session.NewRow(cars, "KilnID", k1, "KilnCarCode", "C1", "KilnCarName", "Car 1", "MaxGoodsNum", 40, "KilnCarNum", 1, "ValueFlag", 1));
            cars.Rows.Add(Session.NewRow(cars, "KilnID", k1, "KilnCarCode", "C2", "KilnCarName", "Car 2", "KilnCarNum", 2, "ValueFlag", 1));
            Assert.Equal(2, SystemModuleDAL.SaveKilnCarData(admin, cars));
            Assert.Equal(2, SystemModuleLogic.GetKilnCarData(admin, 1, k1).Tables[0].Rows.Count);
            cars = SystemModuleLogic.GetAllKilnCarInfo(admin).Tables[0];
            cars.Select("KilnCarCode = 'C1'")[0]["KilnCarName"] = "First car";
            cars.Select("KilnCarCode = 'C2'")[0].Delete();
            // One edit and one delete in the same table, and a successful save still returns 2.
            Assert.Equal(2, SystemModuleDAL.SaveKilnCarData(admin, cars));
            cars = SystemModuleLogic.GetKilnCarData(admin, 0, k1).Tables[0];
            Assert.Equal("First car", Session.One(cars)["KilnCarName"]);

            kilns = SystemModuleLogic.GetAllKilntInfo(admin).Tables[0];
            kilns.Select("KilnCode = 'K1'")[0]["KilnName"] = "Tunnel kiln";
            kilns.Select("KilnCode = 'K2'")[0].Delete();
            Assert.Equal(2, SystemModuleDAL.SaveKilnData(admin, kilns));
            Assert.Equal("Tunnel kiln", Session.One(SystemModuleLogic.GetAllKilntInfo(admin).Tables[0].Select("KilnCode in ('K1', 'K2')"))["KilnName"]);
        }

        /// <summary>
        /// Checks that a batch containing a repeated kiln code stores none of its rows, and fixes
        /// the codes returned for null and empty input.
        /// </summary>
        [Fact]
        public void ADuplicateKilnCodeOrAnEmptyTableWritesNothing()
        {
            SUserInfo admin = Session.Admin();
            DataTable kilns = SystemModuleLogic.GetAllKilntInfo(admin).Tables[0];
            kilns.Rows.Add(Session.NewRow(kilns, "KilnCode", "KD", "KilnName", "One", "KilnType", 1, "ValueFlag", 1));
            SystemModuleDAL.SaveKilnData(admin, kilns);
            kilns = SystemModuleLogic.GetAllKilntInfo(admin).Tables[0];
            // KE is new and KD repeats a stored code. The save returns 1 and KE is not stored
            // either, so the whole batch is rejected.
            kilns.Rows.Add(Session.NewRow(kilns, "KilnCode", "KE", "KilnName", "Two", "KilnType", 1, "ValueFlag", 1));
            kilns.Rows.Add(Session.NewRow(kilns, "KilnCode", "KD", "KilnName", "Again", "KilnType", 1, "ValueFlag", 1));
            Assert.Equal(1, SystemModuleDAL.SaveKilnData(admin, kilns));
            Assert.Empty(SystemModuleLogic.GetAllKilntInfo(admin).Tables[0].Select("KilnCode = 'KE'"));
            // A null kiln table and an empty car table both return 3.
            Assert.Equal(3, SystemModuleDAL.SaveKilnData(admin, null));
            Assert.Equal(3, SystemModuleDAL.SaveKilnCarData(admin, new DataTable()));
        }

        /// <summary>
        /// Adds one active and one inactive entry of type TPC001, then turns the inactive one on
        /// and reads the dictionary tree.
        /// </summary>
        [Fact]
        public void DictionaryEntriesAreAddedEditedAndReadByTypeAndAsTheTree()
        {
            SUserInfo admin = Session.Admin();
            DataTable entries = SystemModuleLogic.GetAllDataDictionaryInfo(admin).Tables[0];
            entries.Rows.Add(Session.NewRow(entries, "DictionaryType", "TPC001", "DictionaryValue", "Matt", "DisplayNo", 1, "ValueFlag", 1));
            entries.Rows.Add(Session.NewRow(entries, "DictionaryType", "TPC001", "DictionaryValue", "Gloss", "DisplayNo", 2, "ValueFlag", 0));
            Assert.Equal(2, SystemModuleDAL.SaveDictionaryData(admin, entries));

            // With 1 both entries come back. With 0 only Matt comes back while Gloss has ValueFlag
            // 0, and after Gloss is turned on, 0 returns both.
            Assert.Equal(2, SystemModuleLogic.GetDictionaryData(1, "TPC001", admin).Tables[0].Rows.Count);
            DataTable active = SystemModuleLogic.GetDictionaryData(0, "TPC001", admin).Tables[0];
            Assert.Equal("Matt", Session.One(active)["DictionaryValue"]);
            entries = SystemModuleLogic.GetAllDataDictionaryInfo(admin).Tables[0];
            entries.Select("DictionaryValue = 'Gloss'")[0]["ValueFlag"] = 1;
            Assert.Equal(2, SystemModuleDAL.SaveDictionaryData(admin, entries));
            Assert.Equal(2, SystemModuleLogic.GetDictionaryData(0, "TPC001", admin).Tables[0].Rows.Count);

            // The tree is one DataSet whose tables are named after the class and type tables. The
            // test expects 2 classes and 3 types.
            DataSet tree = SystemModuleLogic.GetDataDictionaryTreeData();
            Assert.Equal(2, tree.Tables["TP_SYS_DataDictionaryClass"].Rows.Count);
            Assert.Equal(3, tree.Tables["TP_SYS_DataDictionaryType"].Rows.Count);
        }

        /// <summary>
        /// Changes two settings, then tries to save one of them again with an older timestamp.
        /// </summary>
        [Fact]
        public void SettingsAreChangedAndAStaleRowSavesNothing()
        {
            SUserInfo admin = Session.Admin();
            DataTable settings = SystemModuleLogic.GetSystemData(admin).Tables[0];
            settings.Select("SettingCode = 'S_LGN_0001'")[0]["SettingValue"] = "3";
            settings.Select("SettingCode = 'S_CMN_0001'")[0]["SettingValue"] = "Works";
            // Two changed settings give 2 from the save.
            Assert.Equal(2, SystemModuleDAL.SaveSystemData(settings, admin));
            Assert.Equal("3", SystemModuleLogic.GetSystemSettingDataByCode("S_LGN_0001", admin).Tables[0].Rows[0]["SettingValue"]);
            Assert.Equal("Works", SystemModuleLogic.GetSystemSettingDataByCode("S_CMN_0001", admin).Tables[0].Rows[0]["SettingValue"]);

            // The row comes from the table already saved, and its OPTimeStamp is moved back a
            // minute so it no longer matches the stored version. The save returns 1 and the value
            // stays Works.
            DataRow stale = settings.Select("SettingCode = 'S_CMN_0001'")[0];
            stale["OPTimeStamp"] = ((DateTime)stale["OPTimeStamp"]).AddMinutes(-1);
            stale["SettingValue"] = "Old";
            Assert.Equal(1, SystemModuleDAL.SaveSystemData(settings, admin));
            Assert.Equal("Works", SystemModuleLogic.GetSystemSettingDataByCode("S_CMN_0001", admin).Tables[0].Rows[0]["SettingValue"]);
            Assert.Single(SystemModuleLogic.GetSettlementTime(admin).Tables[0].Rows);
        }

        /// <summary>
        /// Job titles and posts each go through add, edit, delete and a duplicate add. A final
        /// check confirms that price types exist.
        /// </summary>
        [Fact]
        public void JobTitlesAndPostsAreAddedEditedDeletedAndListed()
        {
            SUserInfo admin = Session.Admin();
            DataTable jobs = SystemModuleLogic.GetAllJobsInfo(admin).Tables[0];
            jobs.Rows.Add(Session.NewRow(jobs, "JobsCode", "J1", "JobsName", "Caster", "ValueFlag", 1));
            jobs.Rows.Add(Session.NewRow(jobs, "JobsCode", "J2", "JobsName", "Sorter", "ValueFlag", 1));
            Assert.Equal(2, SystemModuleDAL.SavetJobsData(jobs, admin));
            Assert.Equal(2, SystemModuleLogic.GetJobs(admin).Tables[0].Select("jobscode in ('J1', 'J2')").Length);
            // The table to edit comes from GetJobsData with 1 rather than GetAllJobsInfo, and it
            // still serves as input to the save.
            jobs = SystemModuleLogic.GetJobsData(1, admin).Tables[0];
            jobs.Select("JobsCode = 'J1'")[0]["JobsName"] = "Master caster";
            jobs.Select("JobsCode = 'J2'")[0].Delete();
            Assert.Equal(2, SystemModuleDAL.SavetJobsData(jobs, admin));
            Assert.Equal("Master caster", Session.One(SystemModuleLogic.GetJobsData(0, admin).Tables[0].Select("JobsCode like 'J%'"))["JobsName"]);
            jobs = SystemModuleLogic.GetAllJobsInfo(admin).Tables[0];
            // J1 is already stored, so this duplicate save returns 1. The same holds for P1 below.
            jobs.Rows.Add(Session.NewRow(jobs, "JobsCode", "J1", "JobsName", "Twin", "ValueFlag", 1));
            Assert.Equal(1, SystemModuleDAL.SavetJobsData(jobs, admin));

            DataTable posts = SystemModuleLogic.GetAllPostInfo(admin).Tables[0];
            posts.Rows.Add(Session.NewRow(posts, "PostCode", "P1", "PostName", "Day shift", "ValueFlag", 1));
            posts.Rows.Add(Session.NewRow(posts, "PostCode", "P2", "PostName", "Night shift", "ValueFlag", 1));
            Assert.Equal(2, SystemModuleDAL.SavePostData(posts, admin));
            posts = SystemModuleLogic.GetPostData(1, admin).Tables[0];
            posts.Select("PostCode = 'P1'")[0]["PostName"] = "Early shift";
            posts.Select("PostCode = 'P2'")[0].Delete();
            Assert.Equal(2, SystemModuleDAL.SavePostData(posts, admin));
            // After P2 is deleted, reading with 0 is expected to return exactly one post in the
            // whole table.
            Assert.Equal("Early shift", Session.One(SystemModuleLogic.GetPostData(0, admin).Tables[0])["PostName"]);
            posts = SystemModuleLogic.GetAllPostInfo(admin).Tables[0];
            posts.Rows.Add(Session.NewRow(posts, "PostCode", "P1", "PostName", "Twin", "ValueFlag", 1));
            Assert.Equal(1, SystemModuleDAL.SavePostData(posts, admin));
            Assert.NotEmpty(SystemModuleLogic.GetJobsPriceType().Tables[0].Rows);
        }

        /// <summary>
        /// Adds two mould types, renames one, and checks the listings and the duplicate-code
        /// result.
        /// </summary>
        [Fact]
        public void MouldTypesAreAddedEditedAndListed()
        {
            SUserInfo admin = Session.Admin();
            DataTable types = SystemModuleLogic.GetAllGMouldTypeInfo(admin).Tables[0];
            // CanManyTimes is written as the text "1" or "0".
            types.Rows.Add(Session.NewRow(types, "GMouldTypeCode", "M1", "GMouldTypeName", "Plaster", "CanManyTimes", "1", "ValueFlag", 1));
            types.Rows.Add(Session.NewRow(types, "GMouldTypeCode", "M2", "GMouldTypeName", "Resin", "CanManyTimes", "0", "ValueFlag", 1));
            Assert.Equal(2, SystemModuleDAL.SavetGMouldTypeData(types, admin));
            types = SystemModuleLogic.GetGMouldTypeData(1, admin).Tables[0];
            types.Select("GMouldTypeCode = 'M2'")[0]["GMouldTypeName"] = "High-pressure resin";
            Assert.Equal(2, SystemModuleDAL.SavetGMouldTypeData(types, admin));
            DataRow m2 = SystemModuleLogic.GetGMouldType(admin).Tables[0].Select("gmouldtypecode = 'M2'")[0];
            Assert.Equal("High-pressure resin", m2["gmouldtypename"]);
            // The value read back is compared through ToString, so the check holds whatever type
            // the column has.
            Assert.Equal("0", m2["canmanytimes"].ToString());
            Assert.Equal(2, SystemModuleLogic.GetGMouldType(new Brisalin.IBOSS.PRD.WCF.DataModels.ClientRequestEntity(), admin).Data.Tables[0].Rows.Count);
            types = SystemModuleLogic.GetAllGMouldTypeInfo(admin).Tables[0];
            types.Rows.Add(Session.NewRow(types, "GMouldTypeCode", "M1", "GMouldTypeName", "Twin", "ValueFlag", 1));
            // M1 is already stored, so the duplicate save returns 1, and the count that follows
            // still finds two types.
            Assert.Equal(1, SystemModuleDAL.SavetGMouldTypeData(types, admin));
            Assert.Equal(2, SystemModuleLogic.GetGMouldTypeData(0, admin).Tables[0].Rows.Count);
        }

        /// <summary>
        /// Edits an existing goods level and reads it back by type, by ID and through the level
        /// listing.
        /// </summary>
        [Fact]
        public void GoodsLevelsAreEditedAndReadByTypeAndID()
        {
            SUserInfo admin = Session.Admin();
            DataTable levels = SystemModuleLogic.GetGoodsLevelData(admin, 1).Tables[0];
            // Changes the level whose GoodsLevelTypeID is 2, giving it a new name and setting
            // IsSemiFinishedEx.
            DataRow second = levels.Select("GoodsLevelTypeID = 2")[0];
            second["GoodsLevelName"] = "B grade";
            second["IsSemiFinishedEx"] = 1;
            Assert.Equal(2, SystemModuleDAL.SaveGoodsLevelData(levels, admin));

            // The lookup filters by type when the first argument is given and by level ID when the
            // second one is, and each lookup returns one row.
            DataTable byType = SystemModuleLogic.GetGoodsLevelDataById(2, null, admin).Tables[0];
            Assert.Equal("B grade", Session.One(byType)["GoodsLevelName"]);
            Assert.Single(SystemModuleLogic.GetGoodsLevelDataById(null, (int)second["GoodsLevelID"], admin).Tables[0].Rows);
            // For level type 1 the first two rows carry DefectFlagName "B grade" and "Scrap", so
            // the renamed level shows up under that column.
            Assert.Equal(new object[] { "B grade", "Scrap" }, new[] { SystemModuleLogic.GetGoodsLevel(1, admin).Tables[0].Rows[0]["DefectFlagName"], SystemModuleLogic.GetGoodsLevel(1, admin).Tables[0].Rows[1]["DefectFlagName"] });
            Assert.Equal(2, SystemModuleLogic.GetGoodsLevel(2, admin).Tables[0].Rows.Count);
        }
    }
}
