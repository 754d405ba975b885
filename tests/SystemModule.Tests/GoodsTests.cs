/*
 * Tests goods master data and the goods type tree against the database. Three internal helpers
 * create a goods type, a logo and a goods item, and each returns the stored ID. Each helper adds
 * through the system module and then reads back by code, because the new ID is only known after
 * the save. A goods type needs its parent code already stored, and a goods item needs an existing
 * type and logo, so callers create them in that order. The tests then check searches, renames,
 * images, attachments, defect positions, stale updates and assignment to a production line.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Brisalin.IBOSS.PRD.Basics.DataAccess;
using Brisalin.IBOSS.PRD.Service.DataModels;
using Brisalin.IBOSS.PRD.Service.SystemModuleLogic;
using Brisalin.IBOSS.PRD.WCF.DataModels;
using Xunit;

namespace SystemModule.Tests
{
    public class GoodsTests
    {
        /// <summary>
        /// The parent code is the code minus its last three characters, so "001100001" has parent
        /// "001100" and "001100" has parent "001". The parent row must already exist, or the Select
        /// index throws. The full name is the parent's full name, an arrow, then the new name, and
        /// a successful save is expected to return 2.
        /// </summary>
        internal static int NewGoodsType(SUserInfo admin, string code, string name)
        {
            DataTable types = SystemModuleLogic.GetAllGoodsTypeData(admin).Tables[0];
            string parent = code.Substring(0, code.Length - 3);
            string parentName = (string)types.Select("GoodsTypeCode = '" + parent + "'")[0]["GoodsTypeFullName"];
            types.Rows.Add(Session.NewRow(types, "GoodsTypeCode", code, "GoodsTypeName", name, "GoodsTypeFullName", parentName + "→" + name));
            Assert.Equal(2, SystemModuleDAL.SaveGoodsTypeData(types, admin));
            return (int)SystemModuleLogic.GetAllGoodsTypeData(admin).Tables[0].Select("GoodsTypeCode = '" + code + "'")[0]["GoodsTypeID"];
        }

        internal static int NewLogo(SUserInfo admin, string code, string name)
        {
            DataTable logos = SystemModuleLogic.GetAllLogoInfo(admin).Tables[0];
            // TagCode is "T" followed by the logo code, so LG2 gets TLG2. The save's return value
            // is not checked.
            logos.Rows.Add(Session.NewRow(logos, "LogoCode", code, "LogoName", name, "ValueFlag", 1, "isdefault", 0, "displayno", 1, "TagCode", "T" + code));
            SystemModuleDAL.SaveLogoData(logos, admin);
            return (int)SystemModuleLogic.GetAllLogoInfo(admin).Tables[0].Select("LogoCode = '" + code + "'")[0]["LogoID"];
        }

        internal static int NewGoods(SUserInfo admin, string code, int goodsType, int logo, params GoodsImageEntity[] images)
        {
            // Loads the SAP table with goods ID 0. Only the row whose logoid matches the chosen
            // logo gets a material code, such as "M-G100" for G100; every other row gets an empty
            // string.
            DataTable sap = SystemModuleLogic.GetGoodsSAPByEdit(admin, 0).Data.Tables[0];
            foreach (DataRow row in sap.Rows)
            {
                row["materialcode"] = (int)row["logoid"] == logo ? "M-" + code : "";
            }
            GoodsEntity goods = new GoodsEntity
            {
                GoodsCode = code, GoodsName = "Goods " + code, GoodsTypeID = goodsType, LogoID = logo, CeaseFlag = "1",
                ValueFlag = "1", MaterialCode = "GM-" + code, SeatCoverCode = "S1", PrintCopies = 2, SAPInfo = sap
            };
            // The result of AddGoods is not used, and the new goods ID is read back by searching
            // on the code.
            SystemModuleLogic.AddGoods(admin, goods, new List<GoodsImageEntity>(images), new List<GoodsAttachmentEntity>());
            return (int)Session.One(SystemModuleLogic.SerachGoods(admin, new GoodsEntity { GoodsCode = code }).Tables[0])["goodsid"];
        }

        /// <summary>
        /// Builds a parent type with two subtypes and hangs two goods on the parent. It then
        /// renames the parent and checks the counts, the full names and the duplicate-code result.
        /// </summary>
        [Fact]
        public void TheGoodsTypeTreeIsBuiltRenamedAndCounted()
        {
            SUserInfo admin = Session.Admin();
            int basins = NewGoodsType(admin, "001100", "Basins");
            NewGoodsType(admin, "001100001", "Wall basins");
            NewGoodsType(admin, "001100002", "Pedestal basins");
            DataTable types = SystemModuleLogic.GetAllGoodsTypeData(admin).Tables[0];
            // With two children added, 001100 is no longer a leaf.
            Assert.Equal(0, types.Select("GoodsTypeCode = '001100'")[0]["IsLeafNode"]);
            // The count for 001100 rises from 2 with the two subtypes to 4 after two goods items
            // are added to it.
            Assert.Equal(2, SystemModuleLogic.CheckGoodsTypeToUpdate("001100"));
            int logo = NewLogo(admin, "TL1", "Basin brand");
            NewGoods(admin, "G110", basins, logo);
            NewGoods(admin, "G111", basins, logo);
            Assert.Equal(4, SystemModuleLogic.CheckGoodsTypeToUpdate("001100"));

            // Only the parent is renamed. The tree below shows that the children's full names
            // follow it, from "Goods types→Basins→Wall basins" to "Goods types→Sinks→Wall basins".
            types.Select("GoodsTypeCode = '001100'")[0]["GoodsTypeName"] = "Sinks";
            Assert.Equal(2, SystemModuleDAL.SaveGoodsTypeData(types, admin));
            DataTable tree = SystemModuleLogic.GetGoodsTyperData(0, "001100", admin).Tables[0];
            Assert.Equal(new object[] { "Goods types→Sinks", "Goods types→Sinks→Wall basins", "Goods types→Sinks→Pedestal basins" },
                new[] { tree.Rows[0]["goodstypefullname"], tree.Rows[1]["goodstypefullname"], tree.Rows[2]["goodstypefullname"] });
            // This overload returns two of the three types with the 001100 prefix, matching the
            // two rows the request with IsLeafNode "1" returns next.
            Assert.Equal(2, SystemModuleLogic.GetGoodsType(admin, 1, 1).Select("goodstypecode like '001100*'").Length);
            ClientRequestEntity cre = new ClientRequestEntity();
            cre.Properties["GoodsTypeCode"] = "001100";
            cre.Properties["IsLeafNode"] = "1";
            Assert.Equal(2, SystemModuleLogic.GetGoodsType(cre, admin).Data.Tables[0].Rows.Count);
            // With 1, all three types under the prefix come back, the parent included.
            Assert.Equal(3, SystemModuleLogic.GetGoodsTypeData(1, admin).Tables[0].Select("goodstypecode like '001100*'").Length);

            types = SystemModuleLogic.GetAllGoodsTypeData(admin).Tables[0];
            // 001100001 is already stored, so the save is expected to return 1 instead of 2.
            types.Rows.Add(Session.NewRow(types, "GoodsTypeCode", "001100001", "GoodsTypeName", "Twin", "GoodsTypeFullName", "Twin"));
            Assert.Equal(1, SystemModuleDAL.SaveGoodsTypeData(types, admin));
        }

        [Fact]
        public void LogosAreAddedEditedAndListed()
        {
            SUserInfo admin = Session.Admin();
            NewLogo(admin, "LG1", "Brand one");
            int second = NewLogo(admin, "LG2", "Brand two");
            DataTable logos = SystemModuleLogic.GetAllLogoInfo(admin).Tables[0];
            logos.Select("LogoID = " + second)[0]["LogoName"] = "Brand 2";
            logos.Select("LogoID = " + second)[0]["isdefault"] = 1;
            // Changing the code leaves TagCode as it was set at creation, and the check below
            // still expects TLG2.
            logos.Select("LogoID = " + second)[0]["LogoCode"] = "LG2B";
            SystemModuleDAL.SaveLogoData(logos, admin);
            DataTable active = SystemModuleLogic.GetLogoInfo(admin).Tables[0];
            // Active logos list their name followed by the code in brackets. The test expects the
            // logo just marked as default to be the first row.
            Assert.Equal("Brand 2[LG2B]", active.Rows[0]["LogoNameCode"]);
            Assert.Equal("TLG2", SystemModuleLogic.GetAllLogoInfo(admin).Tables[0].Select("LogoID = " + second)[0]["TagCode"]);

            logos = SystemModuleLogic.GetAllLogoInfo(admin).Tables[0];
            // LG1 is already stored, so this duplicate save returns 1.
            logos.Rows.Add(Session.NewRow(logos, "LogoCode", "LG1", "LogoName", "Twin", "ValueFlag", 1));
            Assert.Equal(1, SystemModuleDAL.SaveLogoData(logos, admin));
        }

        [Fact]
        public void GoodsWithBrandCodesImagesAttachmentsAndPositionsAreSavedAndUpdated()
        {
            SUserInfo admin = Session.Admin();
            int type = NewGoodsType(admin, "001200", "Toilets");
            int logo = NewLogo(admin, "GL1", "Goods brand");
            // A 70000-byte image filled from a fixed seed gives the same bytes on every run, and
            // the read below compares it byte for byte.
            byte[] picture = new byte[70000];
            new Random(1).NextBytes(picture);
            int first = NewGoods(admin, "G100", type, logo, new GoodsImageEntity { Image = picture, Thumbnail = new byte[] { 1, 2 }, ValueFlag = 1 });
            NewGoods(admin, "G101", type, logo);

            Assert.Equal(2, SystemModuleLogic.SerachGoods(admin, new GoodsEntity { GoodsTypeCode = "001200" }).Tables[0].Rows.Count);
            Assert.Equal(2, SystemModuleLogic.GetGoodsTypeIDData(admin, type).Tables[0].Rows.Count);
            Assert.Equal("M-G100", Session.One(SystemModuleLogic.GetGoodsSAPByEdit(admin, first).Data.Tables[0].Select("goodsid = " + first))["materialcode"]);
            Assert.Equal(2, SystemModuleLogic.GetGoodsSAP(admin, first).Data.Tables[0].Rows.Count);
            DataRow image = Session.One(SystemModuleLogic.GetImageByGoodsId(admin, first).Tables[0]);
            Assert.Equal(picture, (byte[])image["image"]);
            ClientRequestEntity cre = new ClientRequestEntity();
            // The code is given as a pattern ending in %, and both G100 and G101 are expected to
            // match.
            cre.Properties["GoodsCode"] = "G10%";
            Assert.Equal(2, SystemModuleLogic.GetGoods(cre, admin).Data.Tables[0].Rows.Count);

            // This row's optimestamp lets the first update succeed. The same entity is reused
            // below once that value is out of date.
            DataRow row = SystemModuleLogic.SerachGoods(admin, new GoodsEntity { GoodsCode = "G100" }).Tables[0].Rows[0];
            GoodsEntity edit = new GoodsEntity
            {
                GoodsID = first, GoodsCode = "G100", GoodsName = "Renamed", GoodsTypeID = type, LogoID = logo, CeaseFlag = "1", ValueFlag = "1",
                AccountID = admin.AccountID, OPTimeStamp = (DateTime)row["optimestamp"], SAPInfo = SystemModuleLogic.GetGoodsSAPByEdit(admin, first).Data.Tables[0]
            };
            // The existing image is sent with ValueFlag 0 and a new one is added. Afterwards only
            // the new one-byte image is returned for the goods item.
            List<GoodsImageEntity> images = new List<GoodsImageEntity>
            {
                new GoodsImageEntity { GoodsImageID = (int)image["goodsimageid"], AccountID = admin.AccountID, ValueFlag = 0 },
                new GoodsImageEntity { Image = new byte[] { 9 }, Thumbnail = new byte[] { 9 }, ValueFlag = 1 }
            };
            Assert.True(SystemModuleLogic.updateGoods(admin, edit, images, new List<GoodsAttachmentEntity>()) > 0);
            Assert.Equal("Renamed", SystemModuleLogic.SerachGoods(admin, new GoodsEntity { GoodsCode = "G100" }).Tables[0].Rows[0]["goodsname"]);
            Assert.Equal(new byte[] { 9 }, (byte[])Session.One(SystemModuleLogic.GetImageByGoodsId(admin, first).Tables[0])["image"]);

            edit.GoodsName = "Stale";
            // edit still carries the timestamp from before the successful update, so updateGoods
            // returns -500 and the name stays Renamed.
            Assert.Equal(-500, SystemModuleLogic.updateGoods(admin, edit, new List<GoodsImageEntity>(), new List<GoodsAttachmentEntity>()));
            Assert.Equal("Renamed", SystemModuleLogic.SerachGoods(admin, new GoodsEntity { GoodsCode = "G100" }).Tables[0].Rows[0]["goodsname"]);

            Assert.Equal(2, SystemModuleLogic.AddAttachment(new List<GoodsAttachmentEntity>
            {
                new GoodsAttachmentEntity { FileName = "a.pdf", FilePath = "/files/a.pdf" },
                new GoodsAttachmentEntity { FileName = "b.pdf", FilePath = "/files/b.pdf" }
            }, first, admin));
            DataTable attachments = SystemModuleLogic.GetAttachmentByGoodsId(first).Tables[0];
            Assert.Equal(2, attachments.Rows.Count);
            // IsUpdateAdd 0 with ValueFlag 0 removes a.pdf from the listing, and IsUpdateAdd 1
            // adds c.pdf. Sorted by filename, b.pdf and c.pdf remain.
            SystemModuleLogic.UpdateAttachment(new List<GoodsAttachmentEntity>
            {
                new GoodsAttachmentEntity { AttachmentID = (int)attachments.Select("filename = 'a.pdf'")[0]["attachmentid"], IsUpdateAdd = 0, ValueFlag = 0 },
                new GoodsAttachmentEntity { FileName = "c.pdf", FilePath = "/files/c.pdf", IsUpdateAdd = 1 }
            }, first, admin);
            attachments = SystemModuleLogic.GetAttachmentByGoodsId(first).Tables[0];
            Assert.Equal(new object[] { "b.pdf", "c.pdf" }, new[] { attachments.Select("", "filename")[0]["filename"], attachments.Select("", "filename")[1]["filename"] });

            DataTable positions = SystemModuleLogic.GetAllDefectPositionInfo(admin).Tables[0];
            positions.Rows.Add(Session.NewRow(positions, "DefectPositionCode", "GP1", "DefectPositionName", "Lid", "ValueFlag", 1));
            positions.Rows.Add(Session.NewRow(positions, "DefectPositionCode", "GP2", "DefectPositionName", "Bowl", "ValueFlag", 1));
            SystemModuleDAL.SaveDefectPositionsData(positions, admin);
            // Searching with the code "GP" returns both GP1 and GP2.
            DataTable all = SystemModuleLogic.GetDefectPosition(new DefectPositionEntity { DefectPositionCode = "GP" }, admin).Tables[0];
            // SaveGoodsDefectPosition works inside a transaction supplied by the caller. The test
            // opens an Oracle transaction on the configured connection, then commits and
            // disconnects before reading the positions back through a separate call.
            IDBTransaction tran = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            tran.Connect();
            Assert.Equal(2, SystemModuleLogic.SaveGoodsDefectPosition(tran, new List<int> { (int)all.Rows[0]["defectpositionid"], (int)all.Rows[1]["defectpositionid"] }, first, admin));
            tran.Commit();
            tran.Disconnect();
            Assert.Equal(2, SystemModuleLogic.getGoodsDefectPositionByGoodsId(first).Tables[0].Rows.Count);
        }

        /// <summary>
        /// Assigns two goods to a new line's procedures twice over, then removes one of them and
        /// counts the rows in tp_pc_proceduregoods.
        /// </summary>
        [Fact]
        public void GoodsAreAssignedToTheProceduresOfALineOnceAndRemoved()
        {
            SUserInfo admin = Session.Admin();
            int type = NewGoodsType(admin, "001300", "Tanks");
            int logo = NewLogo(admin, "PL1", "Line brand");
            int a = NewGoods(admin, "G300", type, logo);
            int b = NewGoods(admin, "G301", type, logo);
            int line = ProductionTests.NewLine(admin, "LN1");

            ClientRequestEntity cre = new ClientRequestEntity();
            // Type 1 assigns the comma-separated goods IDs to the procedures of the given line.
            cre.Properties["Type"] = 1;
            cre.Properties["GoodsIDs"] = a + "," + b;
            cre.Properties["ProductionLineID"] = line;
            SystemModuleDAL.SetGoodsToProcedure(cre, admin);
            // The same assignment is sent twice, and the count after both calls is expected to be
            // 4.
            SystemModuleDAL.SetGoodsToProcedure(cre, admin);
            string assigned = "select count(*) from tp_pc_proceduregoods where productionlineid = " + line;
            Assert.Equal("4", Session.Scalar(assigned));

            // Type 2 removes the listed goods. Four rows for two goods drop to two once b is
            // removed, so each goods item has two rows on this line and none remain for b.
            cre.Properties["Type"] = 2;
            cre.Properties["GoodsIDs"] = b.ToString();
            SystemModuleDAL.SetGoodsToProcedure(cre, admin);
            Assert.Equal("2", Session.Scalar(assigned));
            Assert.Equal("0", Session.Scalar(assigned + " and goodsid = " + b));
        }
    }
}
