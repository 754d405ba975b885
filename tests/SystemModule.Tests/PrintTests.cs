/*
 * Tests the device lists (barcode printers, PLCs and mould material suppliers), the barcode and
 * mould label layouts, and the print data and print logs of SystemModuleLogic. Device tests share
 * Devices, which receives the three service methods as Call delegates so that one add, rename and
 * duplicate script runs for each device kind. Layout tests send a two-table request built by
 * Layout (a master row plus item rows) and key/value requests built by Properties, then add,
 * check, list, edit and delete layouts. Print-data tests insert a barcode with raw SQL and read it
 * back together with the layout that matches its goods.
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
    public class PrintTests
    {
        /// <summary>
        /// Matches the static SystemModuleLogic device methods (request and user in,
        /// ServiceResultEntity out), so their method groups can be passed straight to Devices.
        /// </summary>
        private delegate ServiceResultEntity Call(ClientRequestEntity cre, SUserInfo user);

        /// <summary>
        /// Sends the DataSet that owns the table, so the save receives the whole set with its row
        /// states. A table outside any DataSet would give a null Data.
        /// </summary>
        private static ClientRequestEntity Request(DataTable table)
        {
            return new ClientRequestEntity { Data = table.DataSet };
        }

        /// <summary>Adds two devices, renames one, and checks the duplicate name and the empty request.</summary>
        private static void Devices(Call getAll, Call get, Call save, string name, ServiceResultStatus duplicate, params object[] extra)
        {
            // The first read must hold no rows for this account, because the later asserts count
            // exactly two rows and treat rows 0 and 1 as the ones added here.
            SUserInfo admin = Session.Admin();
            DataTable devices = getAll(new ClientRequestEntity(), admin).Data.Tables[0];
            // Session.NewRow is given the extra column/value pairs, such as the PLC's IP and port.
            // Only its ItemArray is added, so the new row belongs to this table, and its name,
            // display number and active flag are then set by index.
            devices.Rows.Add(Session.NewRow(devices, extra).ItemArray);
            devices.Rows[0][name] = "Dev 1";
            devices.Rows[0]["DisplayNo"] = 1;
            devices.Rows[0]["ValueFlag"] = 1;
            devices.Rows.Add(Session.NewRow(devices, extra).ItemArray);
            devices.Rows[1][name] = "Dev 2";
            devices.Rows[1]["DisplayNo"] = 2;
            devices.Rows[1]["ValueFlag"] = 1;
            // Both new rows go to the service in a single save, which must report Success.
            Assert.Equal(ServiceResultStatus.Success, save(Request(devices), admin).Status);

            devices = getAll(new ClientRequestEntity(), admin).Data.Tables[0];
            Assert.Equal(2, devices.Rows.Count);
            // Select returns the live row, so renaming it marks it modified for the next save. The
            // active list from get then shows both names in display-number order.
            devices.Select(name + " = 'Dev 2'")[0][name] = "Dev two";
            save(Request(devices), admin);
            DataTable active = get(new ClientRequestEntity(), admin).Data.Tables[0];
            Assert.Equal(new object[] { "Dev 1", "Dev two" }, new[] { active.Rows[0][name], active.Rows[1][name] });

            devices = getAll(new ClientRequestEntity(), admin).Data.Tables[0];
            // A third row reuses the name Dev 1. The save must return the duplicate status passed
            // in for this device kind, and the count staying at two shows the rejected save wrote
            // nothing.
            devices.Rows.Add(Session.NewRow(devices, extra).ItemArray);
            devices.Rows[2][name] = "Dev 1";
            devices.Rows[2]["ValueFlag"] = 1;
            ServiceResultEntity twin = save(Request(devices), admin);
            Assert.Equal(duplicate, twin.Status);
            Assert.Equal(2, getAll(new ClientRequestEntity(), admin).Data.Tables[0].Rows.Count);
            // A request with no Data at all must not report Success.
            Assert.NotEqual(ServiceResultStatus.Success, save(new ClientRequestEntity(), admin).Status);
        }

        [Fact]
        public void BarcodePrintersAreAddedEditedAndListed()
        {
            // Printers and PLCs report a duplicate name as ObjectAlreadyExist, while suppliers
            // report it as SameNameEquipment.
            Devices(SystemModuleLogic.GetAllBarcodePrinter, SystemModuleLogic.GetBarcodePrinter, SystemModuleLogic.SaveBarcodePrinter, "PrinterName", ServiceResultStatus.ObjectAlreadyExist);
        }

        [Fact]
        public void PLCsAreAddedEditedAndListed()
        {
            // PLC rows also carry IP and PORT, filled for every new row through the extra pairs.
            // The first active PLC then reads back the stored IP.
            Devices(SystemModuleLogic.GetAllPLC, SystemModuleLogic.GetPLC, SystemModuleLogic.SavePLC, "PLCName", ServiceResultStatus.ObjectAlreadyExist, "IP", "10.0.0.1", "PORT", 502);
            Assert.Equal("10.0.0.1", SystemModuleLogic.GetPLC(new ClientRequestEntity(), Session.Admin()).Data.Tables[0].Rows[0]["IP"]);
        }

        [Fact]
        public void MouldMaterialSuppliersAreAddedEditedAndListed()
        {
            Devices(SystemModuleLogic.GetAllMouldMaterialSuppliers, SystemModuleLogic.GetMouldMaterialSuppliers, SystemModuleLogic.SaveMouldMaterialSuppliers, "SupplierName", ServiceResultStatus.SameNameEquipment);
        }

        /// <summary>
        /// Builds a layout request. Table 0 holds one master row: ID 0 adds a layout and an
        /// existing ID edits it, while a goods type of 0 and a null logo both become DBNull. Table
        /// 1 holds one row per item code, numbered from 1.
        /// </summary>
        private static ClientRequestEntity Layout(int layoutID, string name, int goodsType, string goodsTypeCode, object logo, params string[] items)
        {
            DataTable master = new DataTable("Layout");
            foreach (string column in new[] { "LAYOUTID", "LAYOUTNAME", "LAYOUTDATA", "GOODSTYPEID", "GOODSTYPECODE", "LOGOID", "WIDTH", "HEIGHT", "REMARKS" })
            {
                // LAYOUTDATA is typed byte[] so the binary payload keeps its type. Every other
                // column is object and takes whatever value is passed.
                master.Columns.Add(column, column == "LAYOUTDATA" ? typeof(byte[]) : typeof(object));
            }
            master.Rows.Add(layoutID, name, new byte[] { 1, 2, 3, (byte)name.Length }, goodsType == 0 ? DBNull.Value : goodsType, goodsTypeCode, logo ?? DBNull.Value, 80, 40, "layout " + name);
            DataTable lines = new DataTable("Items");
            lines.Columns.Add("layoutItemID", typeof(int));
            lines.Columns.Add("ItemCode");
            for (int i = 0; i < items.Length; i++)
            {
                lines.Rows.Add(i + 1, items[i]);
            }
            ClientRequestEntity cre = new ClientRequestEntity { Data = new DataSet() };
            cre.Data.Tables.Add(master);
            cre.Data.Tables.Add(lines);
            return cre;
        }

        private static ClientRequestEntity Properties(params object[] pairs)
        {
            ClientRequestEntity cre = new ClientRequestEntity();
            // The arguments must come in name/value pairs, since each pass reads pairs[i + 1] as
            // the value for pairs[i].
            for (int i = 0; i < pairs.Length; i += 2)
            {
                cre.Properties[(string)pairs[i]] = pairs[i + 1];
            }
            return cre;
        }

        [Fact]
        public void BarcodeLayoutsAreAddedEditedFilteredAndDeleted()
        {
            SUserInfo admin = Session.Admin();
            int type = GoodsTests.NewGoodsType(admin, "001400", "Layout goods");
            int logo = GoodsTests.NewLogo(admin, "BL1", "Layout brand");
            Assert.Equal(5, SystemModuleLogic.GetBarCodePrintItem(new ClientRequestEntity(), admin).Data.Tables[0].Rows.Count);

            // Result of an add carries the new layout ID. Both layouts share one goods type, and
            // only the second has a logo.
            int plain = (int)SystemModuleLogic.SaveAddBarCodePrintLayoutData(Layout(0, "Plain", type, "001400", null, "barcode", "goodscode"), admin).Result;
            int branded = (int)SystemModuleLogic.SaveAddBarCodePrintLayoutData(Layout(0, "Branded", type, "001400", logo, "barcode", "logoname"), admin).Result;
            // A layout exists for this goods type and logo pair. Giving the branded layout's own
            // ID as layoutid makes the same check false, so the check skips the layout named by
            // that ID.
            Assert.Equal(true, SystemModuleLogic.IsExistBarCodePrintLayout(Properties("GoodsTypeID", type, "LogoID", logo), admin).Result);
            Assert.Equal(false, SystemModuleLogic.IsExistBarCodePrintLayout(Properties("GoodsTypeID", type, "LogoID", logo, "layoutid", branded), admin).Result);

            // Listing by goods type code returns both layouts in the order they were added. The
            // logo column joins name and code as name[code].
            DataTable list = SystemModuleLogic.GetBarCodePrintLayoutList(Properties("goodstypecode", "001400"), admin).Data.Tables[0];
            Assert.Equal(new object[] { "Plain", "Branded" }, new[] { list.Rows[0]["layoutname"], list.Rows[1]["layoutname"] });
            Assert.Equal("Layout brand[BL1]", list.Rows[1]["logonamecode"]);
            // The logos filter takes IDs wrapped in commas and matches only the branded layout.
            Assert.Equal("Branded", Session.One(SystemModuleLogic.GetBarCodePrintLayoutList(Properties("logos", "," + logo + ","), admin).Data.Tables[0])["layoutname"]);
            // Table 1 of a layout holds its item rows, two for the plain layout.
            Assert.Equal(2, SystemModuleLogic.GetBarCodePrintLayout(Properties("LayoutID", plain), admin).Data.Tables[1].Rows.Count);

            // Saving the layout data again with three item codes replaces the item set, so the
            // count rises from two to three. The info save then changes header fields such as the
            // name.
            Assert.Equal(ServiceResultStatus.Success, SystemModuleLogic.SaveEditBarCodePrintLayoutData(Layout(plain, "Plain", type, "001400", null, "barcode", "goodscode", "printdate"), admin).Status);
            Assert.Equal(3, SystemModuleLogic.GetBarCodePrintLayout(Properties("LayoutID", plain), admin).Data.Tables[1].Rows.Count);
            SystemModuleLogic.SaveEditBarCodePrintLayoutInfo(Properties("LayoutID", plain, "LayoutName", "Plain 2", "GoodsTypeID", type, "GoodsTypeCode", "001400", "Remarks", "edited", "ValueFlag", "1"), admin);
            Assert.Equal("Plain 2", SystemModuleLogic.GetBarCodePrintLayoutInfo(Properties("LayoutID", plain), admin).Data.Tables[0].Rows[0]["layoutname"]);

            SystemModuleLogic.DeleteBarCodePrintLayout(Properties("LayoutID", branded), admin);
            // After the branded layout is deleted, only the renamed plain layout is listed for
            // that goods type.
            Assert.Equal("Plain 2", Session.One(SystemModuleLogic.GetBarCodePrintLayoutList(Properties("goodstypecode", "001400"), admin).Data.Tables[0])["layoutname"]);
        }

        [Fact]
        public void ABarcodeInProductionGetsItsLayoutAndPrintDataAndIsLogged()
        {
            SUserInfo admin = Session.Admin();
            int type = GoodsTests.NewGoodsType(admin, "001500", "Printed goods");
            int logo = GoodsTests.NewLogo(admin, "PB1", "Print brand");
            int goods = GoodsTests.NewGoods(admin, "G500", type, logo);
            int layout = (int)SystemModuleLogic.SaveAddBarCodePrintLayoutData(Layout(0, "Print", type, "001500", logo, "barcode"), admin).Result;
            // The barcode is inserted straight into the in-production table for goods whose type
            // and logo match the layout saved above.
            Session.Scalar("insert into tp_pm_inproduction (barcode, goodsid, accountid) values ('100000500', " + goods + ", 1)");

            // The G-barcode and the ordinary lookup must both return that layout in table 0 and
            // the goods' material code in table 1.
            foreach (bool isGBarcode in new[] { true, false })
            {
                ServiceResultEntity data = SystemModuleLogic.GetBarCodePrintDATA(Properties("Barcode", "100000500", "IsGBarcode", isGBarcode), admin);
                Assert.Equal(ServiceResultStatus.Success, data.Status);
                Assert.Equal(layout, data.Data.Tables[0].Rows[0]["layoutid"]);
                Assert.Equal("M-G500", data.Data.Tables[1].Rows[0]["materialcode"]);
            }
            SystemModuleLogic.SetBarCodePrintLog(Properties("Barcode", "100000500", "LayoutID", layout), admin);
            // Logging a print writes exactly one row for that barcode and layout.
            Assert.Equal("1", Session.Scalar("select count(*) from tp_mst_barcodeprintlog where barcode = '100000500' and layoutid = " + layout));

            // An unknown barcode returns Failed with a message that contains the barcode.
            ServiceResultEntity unknown = SystemModuleLogic.GetBarCodePrintDATA(Properties("Barcode", "999", "IsGBarcode", true), admin);
            Assert.Equal(ServiceResultStatus.Failed, unknown.Status);
            Assert.Contains("999", unknown.Message);
        }

        [Fact]
        public void MouldLabelLayoutsAreAddedEditedFilteredAndDeleted()
        {
            SUserInfo admin = Session.Admin();
            int type = GoodsTests.NewGoodsType(admin, "001600", "Moulded goods");
            Assert.Equal(4, SystemModuleLogic.GetMouldLablePrintItem(new ClientRequestEntity(), admin).Data.Tables[0].Rows.Count);

            // Goods type 0 and a null code make the first layout general, while the second belongs
            // to one goods type. IsExist finds that typed layout unless its own ID is given as
            // layoutid.
            int general = (int)SystemModuleLogic.SaveAddMouldLablePrintLayoutData(Layout(0, "General", 0, null, null, "barcode"), admin).Result;
            int typed = (int)SystemModuleLogic.SaveAddMouldLablePrintLayoutData(Layout(0, "Typed", type, "001600", null, "barcode", "goodscode"), admin).Result;
            Assert.Equal(true, SystemModuleLogic.IsExistMouldLablePrintLayout(Properties("GoodsTypeID", type), admin).Result);
            Assert.Equal(false, SystemModuleLogic.IsExistMouldLablePrintLayout(Properties("GoodsTypeID", type, "layoutid", typed), admin).Result);

            // The unfiltered list may also hold layouts from other tests, so only the two names
            // created here are counted.
            Assert.Equal(2, SystemModuleLogic.GetMouldLablePrintLayoutList(new ClientRequestEntity(), admin).Data.Tables[0].Select("layoutname in ('General', 'Typed')").Length);
            // Filtering by goods type code returns the typed layout alone, without the general
            // one.
            Assert.Equal("Typed", Session.One(SystemModuleLogic.GetMouldLablePrintLayoutList(Properties("goodstypecode", "001600"), admin).Data.Tables[0])["layoutname"]);
            Assert.Equal(2, SystemModuleLogic.GetMouldLablePrintLayout(Properties("LayoutID", typed), admin).Data.Tables[1].Rows.Count);

            // Re-saving the data with a single item code cuts the items from two to one.
            SystemModuleLogic.SaveEditMouldLablePrintLayoutData(Layout(typed, "Typed", type, "001600", null, "barcode"), admin);
            Assert.Single(SystemModuleLogic.GetMouldLablePrintLayout(Properties("LayoutID", typed), admin).Data.Tables[1].Rows);
            SystemModuleLogic.SaveEditMouldLablePrintLayoutInfo(Properties("LayoutID", typed, "LayoutName", "Typed 2", "GoodsTypeID", type, "GoodsTypeCode", "001600", "Remarks", "edited", "ValueFlag", "1"), admin);
            Assert.Equal("Typed 2", SystemModuleLogic.GetMouldLablePrintLayoutInfo(Properties("LayoutID", typed), admin).Data.Tables[0].Rows[0]["layoutname"]);

            SystemModuleLogic.DeleteMouldLablePrintLayout(Properties("LayoutID", general), admin);
            // After the general layout is deleted, only the renamed typed layout remains among the
            // names looked for.
            Assert.Equal("Typed 2", Session.One(SystemModuleLogic.GetMouldLablePrintLayoutList(new ClientRequestEntity(), admin).Data.Tables[0].Select("layoutname in ('General', 'Typed 2')"))["layoutname"]);
        }

        [Fact]
        public void AMouldBarcodeGetsItsLabelDataAndIsLogged()
        {
            SUserInfo admin = Session.Admin();
            int type = GoodsTests.NewGoodsType(admin, "001700", "Mould goods");
            int goods = GoodsTests.NewGoods(admin, "G700", type, GoodsTests.NewLogo(admin, "MB1", "Mould brand"));
            int layout = (int)SystemModuleLogic.SaveAddMouldLablePrintLayoutData(Layout(0, "Mould", type, "001700", null, "barcode", "suppliername"), admin).Result;
            // The mould row carries its own supplier name, and the label data returns it in table
            // 1.
            Session.Scalar("insert into tp_pm_mould (barcode, goodsid, suppliername, accountid) values ('M700', " + goods + ", 'Gypsum Co', 1)");

            ServiceResultEntity data = SystemModuleLogic.GetMouldLablePrintDATA(Properties("Barcode", "M700"), admin);
            Assert.Equal(layout, data.Data.Tables[0].Rows[0]["layoutid"]);
            Assert.Equal("Gypsum Co", data.Data.Tables[1].Rows[0]["suppliername"]);
            SystemModuleLogic.SetMouldLablePrintLog(Properties("Barcode", "M700", "LayoutID", layout), admin);
            Assert.Equal("1", Session.Scalar("select count(*) from tp_mst_mouldlableprintlog where barcode = 'M700'"));

            // An unknown mould barcode returns Warning, not the Failed of the production-barcode
            // path, and its message contains the barcode.
            ServiceResultEntity unknown = SystemModuleLogic.GetMouldLablePrintDATA(Properties("Barcode", "M999"), admin);
            Assert.Equal(ServiceResultStatus.Warning, unknown.Status);
            Assert.Contains("M999", unknown.Message);
        }
    }
}
