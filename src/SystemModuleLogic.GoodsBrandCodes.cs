/*
 * Creates and edits goods master records in an Oracle database, together with their per-logo SAP
 * material rows and their images, and reads those SAP rows back. AddGoods and updateGoods each use
 * one transaction. Each writes the goods row first, then replaces the goods' SAP rows with the
 * usable rows of goodsEntity.SAPInfo, then writes images, and commits only after every step
 * succeeds. An exception rolls back if the connection is open and is then rethrown. GetGoodsSAP
 * and GetGoodsSAPByEdit each run a single query on a plain connection and wrap the resulting data
 * set in a ServiceResultEntity. Both writers fill null quantities and text fields on the passed
 * entity before connecting, so the caller's object is changed even when the write later fails.
 */
using System;

namespace Brisalin.IBOSS.PRD.Service.SystemModuleLogic
{
    public partial class SystemModuleLogic
    {
        /// <summary>
        /// Inserts a new goods row under a fresh sequence ID, then its SAP rows and images, all in
        /// one transaction. Returns the sum of affected-row counts from the goods insert, the SAP
        /// delete and each SAP insert; image inserts are not added. For example, one goods row,
        /// nothing deleted and two SAP rows with material codes gives 1 + 0 + 2 = 3. The new ID is
        /// neither returned nor written back to goodsEntity.
        /// </summary>
        public static int AddGoods(Brisalin.IBOSS.PRD.Service.DataModels.SUserInfo sUserInfo, Brisalin.IBOSS.PRD.WCF.DataModels.GoodsEntity goodsEntity, System.Collections.Generic.List<Brisalin.IBOSS.PRD.WCF.DataModels.GoodsImageEntity> imgList, System.Collections.Generic.List<Brisalin.IBOSS.PRD.WCF.DataModels.GoodsAttachmentEntity> attList) {
            // Assigned only inside the try, and the catch always rethrows, so the final return is
            // reached only after a commit.
            int result;
            // Created outside the try, so an exception from the factory reaches the caller without
            // any rollback attempt.
            Brisalin.IBOSS.PRD.Basics.DataAccess.IDBTransaction iDBTransaction = Brisalin.IBOSS.PRD.Basics.DataAccess.ClsDbFactory.CreateDBTransaction(Brisalin.IBOSS.PRD.Basics.DataAccess.DataBaseType.Oracle, Brisalin.IBOSS.PRD.Basics.DataAccess.DataManager.ConnectionString);
            // Null mud and glaze quantities become 0 before binding; these two values feed the
            // MudWeight and GlazeWeight columns below.
            if (!goodsEntity.MudQuantity.HasValue) {
                goodsEntity.MudQuantity = 0m;
            }
            if (!goodsEntity.GlazeQuantity.HasValue) {
                goodsEntity.GlazeQuantity = 0m;
            }
            // Null text fields are replaced by empty strings on the caller's own entity, not on a
            // copy, so the caller sees these defaults afterwards.
            if (goodsEntity.Remarks == null) {
                goodsEntity.Remarks = "";
            }
            if (goodsEntity.GoodsSpecification == null) {
                goodsEntity.GoodsSpecification = "";
            }
            if (goodsEntity.GoodsModel == null) {
                goodsEntity.GoodsModel = "";
            }
            try {
                // Every statement from here on runs inside this one transaction, so a failure at
                // any later step undoes the goods row as well.
                iDBTransaction.Connect();
                System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
                stringBuilder.Append("select SEQ_MST_Goods_GoodsID.nextval from dual");
                // The ID is drawn first because the same value is needed as the key for the goods
                // row, the SAP rows and every image row. The sequence result comes back as a
                // string; a value outside the Int32 range makes Convert.ToInt32 throw
                // OverflowException, which lands in the catch and rolls back.
                int goodsID = System.Convert.ToInt32(iDBTransaction.GetSqlResultToStr(stringBuilder.ToString(), null));
                stringBuilder.Clear();
                // MudWeight and GlazeWeight in this column list receive the MudQuantity and
                // GlazeQuantity values defaulted above.
                stringBuilder.Append(" INSERT INTO TP_MST_GOODS");
                stringBuilder.Append("(GoodsID,GoodsCode,GoodsName,GoodsSpecification,GoodsModel,GoodsTypeID,");
                stringBuilder.Append("GlazeTypeID,MudWeight,GlazeWeight,LusterwareWeight,ProductionCycle,CeaseFlag,Goods_Line_Type,");
                stringBuilder.Append("StartingDate,AutoLossCycle,DeliverLimitCycle,PlateLimitNum,UnitPrice,ReservedDays,");
                stringBuilder.Append("PackageNum,OutletDistance,MaterialCode,MaterialRemark,printcopies,");
                stringBuilder.Append("MouldWeight,MouldCost,ScrapSumFlag,SEATCOVERCODE,");
                stringBuilder.Append("WaterLabelCode,StandardGroutingNum,MouldMaterialCode,MouldOutputCount,logoid,");
                stringBuilder.Append("Remarks,AccountID,ValueFlag,CreateUserID,UpdateUserID)");
                stringBuilder.Append("VALUES( :GoodsId, :GoodsCode, :GoodsName, :GoodsSpecification, :GoodsModel, :GoodsTypeID,");
                stringBuilder.Append(" :GlazeTypeID, :MudWeight, :GlazeWeight,:LusterwareWeight, :ProductionCycle, :CeaseFlag,:Goods_Line_Type,");
                stringBuilder.Append(" :StartingDate, :AutoLossCycle, :DeliverLimitCycle,:PlateLimitNum,:UnitPrice,:ReservedDays,");
                stringBuilder.Append(" :PackageNum, :OutletDistance, :MaterialCode,:MaterialRemark,:printcopies,");
                stringBuilder.Append(" :MouldWeight, :MouldCost,:ScrapSumFlag,:SEATCOVERCODE,");
                stringBuilder.Append(" :WaterLabelCode, :StandardGroutingNum, :MouldMaterialCode, :MouldOutputCount,:logoid,");
                stringBuilder.Append(" :Remarks, :AccountID, :ValueFlag, :CreateUserID, :UpdateUserID)");
                // AccountID is taken from the session user, not from goodsEntity, and both
                // CreateUserID and UpdateUserID get the caller's UserID.
                Oracle.DataAccess.Client.OracleParameter[] parameters = new Oracle.DataAccess.Client.OracleParameter[]
                {
                    new Oracle.DataAccess.Client.OracleParameter(":GoodsId", goodsID),
                    new Oracle.DataAccess.Client.OracleParameter(":GoodsCode", goodsEntity.GoodsCode),
                    new Oracle.DataAccess.Client.OracleParameter(":GoodsName", goodsEntity.GoodsName),
                    new Oracle.DataAccess.Client.OracleParameter(":GoodsSpecification", goodsEntity.GoodsSpecification),
                    new Oracle.DataAccess.Client.OracleParameter(":GoodsModel", goodsEntity.GoodsModel),
                    new Oracle.DataAccess.Client.OracleParameter(":GoodsTypeID", goodsEntity.GoodsTypeID),
                    new Oracle.DataAccess.Client.OracleParameter(":GlazeTypeID", goodsEntity.GlazeTypeID),
                    new Oracle.DataAccess.Client.OracleParameter(":MudWeight", goodsEntity.MudQuantity),
                    new Oracle.DataAccess.Client.OracleParameter(":GlazeWeight", goodsEntity.GlazeQuantity),
                    new Oracle.DataAccess.Client.OracleParameter(":LusterwareWeight", goodsEntity.LusterwareWeight),
                    new Oracle.DataAccess.Client.OracleParameter(":ProductionCycle", goodsEntity.ProductionCycle),
                    new Oracle.DataAccess.Client.OracleParameter(":CeaseFlag", goodsEntity.CeaseFlag),
                    new Oracle.DataAccess.Client.OracleParameter(":Goods_Line_Type", goodsEntity.GoodsLineType),
                    new Oracle.DataAccess.Client.OracleParameter(":StartingDate", goodsEntity.StartingDate),
                    new Oracle.DataAccess.Client.OracleParameter(":AutoLossCycle", goodsEntity.AutoLossCycle),
                    new Oracle.DataAccess.Client.OracleParameter(":DeliverLimitCycle", goodsEntity.DeliverLimitCycle),
                    new Oracle.DataAccess.Client.OracleParameter(":PlateLimitNum", goodsEntity.PlateLimitNum),
                    new Oracle.DataAccess.Client.OracleParameter(":ReservedDays", goodsEntity.ReservedDays),
                    new Oracle.DataAccess.Client.OracleParameter(":UnitPrice", goodsEntity.UnitPrice),
                    new Oracle.DataAccess.Client.OracleParameter(":PackageNum", goodsEntity.PackageNum),
                    new Oracle.DataAccess.Client.OracleParameter(":OutletDistance", goodsEntity.OutletDistance),
                    new Oracle.DataAccess.Client.OracleParameter(":MaterialCode", goodsEntity.MaterialCode),
                    new Oracle.DataAccess.Client.OracleParameter(":MouldWeight", goodsEntity.MouldWeight),
                    new Oracle.DataAccess.Client.OracleParameter(":MouldCost", goodsEntity.MouldCost),
                    new Oracle.DataAccess.Client.OracleParameter(":ScrapSumFlag", goodsEntity.ScrapSumFlag),
                    new Oracle.DataAccess.Client.OracleParameter(":MaterialRemark", goodsEntity.MaterialRemark),
                    new Oracle.DataAccess.Client.OracleParameter(":printcopies", goodsEntity.PrintCopies),
                    new Oracle.DataAccess.Client.OracleParameter(":SEATCOVERCODE", goodsEntity.SeatCoverCode),
                    new Oracle.DataAccess.Client.OracleParameter(":WaterLabelCode", goodsEntity.WaterLabelCode),
                    new Oracle.DataAccess.Client.OracleParameter(":StandardGroutingNum", goodsEntity.StandardGroutingNum),
                    new Oracle.DataAccess.Client.OracleParameter(":MouldMaterialCode", goodsEntity.MouldMaterialCode),
                    new Oracle.DataAccess.Client.OracleParameter(":MouldOutputCount", goodsEntity.MouldOutputCount),
                    new Oracle.DataAccess.Client.OracleParameter(":logoid", goodsEntity.LogoID),
                    new Oracle.DataAccess.Client.OracleParameter(":Remarks", goodsEntity.Remarks),
                    new Oracle.DataAccess.Client.OracleParameter(":AccountID", sUserInfo.AccountID),
                    new Oracle.DataAccess.Client.OracleParameter(":ValueFlag", goodsEntity.ValueFlag),
                    new Oracle.DataAccess.Client.OracleParameter(":CreateUserID", sUserInfo.UserID),
                    new Oracle.DataAccess.Client.OracleParameter(":UpdateUserID", sUserInfo.UserID)
                };
                // The running result starts with the goods insert count, normally 1.
                result = iDBTransaction.ExecuteNonQuery(stringBuilder.ToString(), parameters);
                // Clears any SAP rows already keyed to this ID before inserting, using the same
                // statement as updateGoods, so the stored set ends up exactly the qualifying rows
                // of SAPInfo.
                string cmdText = "delete from TP_MST_GoodsLogoSAP where goodsid = :goodsid";
                result += iDBTransaction.ExecuteNonQuery(cmdText, new Oracle.DataAccess.Client.OracleParameter[]
                {
                    new Oracle.DataAccess.Client.OracleParameter(":goodsid", goodsID)
                });
                // One command text is reused for every SAP row; only the parameter array is
                // rebuilt per row.
                cmdText = "insert into TP_MST_GOODSLOGOSAP\n  (GOODSID, LOGOID, GOODSCODE, MATERIALCODE, MATERIALREMARK, CREATEUSERID, WaterLabelCode)\nvalues\n  (:GOODSID, :LOGOID, :GOODSCODE, :MATERIALCODE, :MATERIALREMARK, :CREATEUSERID, :WaterLabelCode)";
                // SAPInfo must be a non-null table with MATERIALCODE, MATERIALREMARK, LOGOID and
                // WaterLabelCode columns. A null table or a missing column throws here, inside the
                // try, and rolls back the goods insert too.
                foreach (System.Data.DataRow dataRow in goodsEntity.SAPInfo.Rows) {
                    // Concatenating with an empty string turns a DBNull cell into an empty string,
                    // because DBNull converts to empty text, so missing values are read without
                    // throwing.
                    string materialCode = dataRow["MATERIALCODE"] + "";
                    string materialRemark = dataRow["MATERIALREMARK"] + "";
                    // Rows whose material code is empty or only whitespace are skipped and produce
                    // no SAP row. For example, a row with MATERIALCODE DBNull becomes "" and is
                    // dropped, while a row with code "A1" is written.
                    if (!string.IsNullOrWhiteSpace(materialCode)) {
                        if (string.IsNullOrEmpty(materialRemark)) {
                            // Oracle stores an empty string as NULL, so an empty remark is sent as
                            // a single space to keep a non-null value. A remark of only spaces
                            // passes unchanged, because this check is IsNullOrEmpty rather than
                            // IsNullOrWhiteSpace.
                            materialRemark = " ";
                        }
                        // LOGOID and WaterLabelCode are passed as raw cell values, so a DBNull
                        // cell binds as NULL. GOODSCODE comes from the entity, not from the row.
                        parameters = new Oracle.DataAccess.Client.OracleParameter[]
                        {
                            new Oracle.DataAccess.Client.OracleParameter(":GOODSID", goodsID),
                            new Oracle.DataAccess.Client.OracleParameter(":LOGOID", dataRow["LOGOID"]),
                            new Oracle.DataAccess.Client.OracleParameter(":GOODSCODE", goodsEntity.GoodsCode),
                            new Oracle.DataAccess.Client.OracleParameter(":MATERIALCODE", materialCode),
                            new Oracle.DataAccess.Client.OracleParameter(":MATERIALREMARK", materialRemark),
                            new Oracle.DataAccess.Client.OracleParameter(":CREATEUSERID", sUserInfo.UserID),
                            new Oracle.DataAccess.Client.OracleParameter(":WaterLabelCode", dataRow["WaterLabelCode"])
                        };
                        // Each SAP insert count is added to the result, so the return value grows
                        // with the number of qualifying rows.
                        result += iDBTransaction.ExecuteNonQuery(cmdText, parameters);
                    }
                }
                // Every image in imgList is inserted as a new row, whatever ID it carries. A null
                // imgList throws here and rolls back everything written so far.
                foreach (Brisalin.IBOSS.PRD.WCF.DataModels.GoodsImageEntity goodsImage in imgList) {
                    stringBuilder.Clear();
                    stringBuilder.Append("select SEQ_MST_GoodsImage_ID.nextval from dual");
                    // Each image draws its own sequence value inside the loop, so n images consume
                    // n IDs.
                    int goodsImageID = System.Convert.ToInt32(iDBTransaction.GetSqlResultToStr(stringBuilder.ToString(), null));
                    stringBuilder.Clear();
                    stringBuilder.Append("Insert into TP_MST_GoodsImage");
                    stringBuilder.Append("(GoodsImageID,GoodsID,Thumbnail,Image,AccountID,ValueFlag,");
                    stringBuilder.Append("CreateUserID,UpdateUserID)");
                    stringBuilder.Append(" VALUES(:GoodsImageID,:GoodsID,:Thumbnail,:Image,:AccountID,:ValueFlag,");
                    stringBuilder.Append(":CreateUserID,:UpdateUserID)");
                    // Types are given explicitly so the thumbnail and image byte data are sent as
                    // Oracle BLOBs and the IDs as Int32. AccountID again comes from the session
                    // user.
                    Oracle.DataAccess.Client.OracleParameter[] imageParameters = new Oracle.DataAccess.Client.OracleParameter[]
                    {
                        new Oracle.DataAccess.Client.OracleParameter(":GoodsImageID", Oracle.DataAccess.Client.OracleDbType.Int32, goodsImageID, System.Data.ParameterDirection.Input),
                        new Oracle.DataAccess.Client.OracleParameter(":GoodsID", Oracle.DataAccess.Client.OracleDbType.Int32, goodsID, System.Data.ParameterDirection.Input),
                        new Oracle.DataAccess.Client.OracleParameter(":Thumbnail", Oracle.DataAccess.Client.OracleDbType.Blob, goodsImage.Thumbnail, System.Data.ParameterDirection.Input),
                        new Oracle.DataAccess.Client.OracleParameter(":Image", Oracle.DataAccess.Client.OracleDbType.Blob, goodsImage.Image, System.Data.ParameterDirection.Input),
                        new Oracle.DataAccess.Client.OracleParameter(":AccountID", Oracle.DataAccess.Client.OracleDbType.Int32, sUserInfo.AccountID, System.Data.ParameterDirection.Input),
                        new Oracle.DataAccess.Client.OracleParameter(":ValueFlag", Oracle.DataAccess.Client.OracleDbType.Int32, goodsImage.ValueFlag, System.Data.ParameterDirection.Input),
                        new Oracle.DataAccess.Client.OracleParameter(":CreateUserID", Oracle.DataAccess.Client.OracleDbType.Int32, sUserInfo.UserID, System.Data.ParameterDirection.Input),
                        new Oracle.DataAccess.Client.OracleParameter(":UpdateUserID", Oracle.DataAccess.Client.OracleDbType.Int32, sUserInfo.UserID, System.Data.ParameterDirection.Input)
                    };
                    // The affected count is discarded, so image inserts never change the returned
                    // total.
                    iDBTransaction.ExecuteNonQuery(stringBuilder.ToString(), imageParameters);
                }
                // Commit happens only after the goods row, the SAP rows and all images are
                // written; Disconnect here runs only on the success path.
                iDBTransaction.Commit();
                iDBTransaction.Disconnect();
            } catch (System.Exception ex) {
                // Rollback is attempted only while the connection is open, so when Connect itself
                // failed there is nothing to undo and only the rethrow happens.
                if (iDBTransaction.ConnState == System.Data.ConnectionState.Open) {
                    iDBTransaction.Rollback();
                    iDBTransaction.Disconnect();
                }
                throw ex;
            }
            // A positive count here means the whole transaction committed.
            return result;
        }
        /// <summary>
        /// Updates an existing goods row matched by GoodsID and OPTimeStamp, replaces its SAP rows,
        /// inserts new images and re-links existing ones, all in one transaction. Returns -500 when
        /// no goods row matches. Otherwise it returns the summed counts of the goods update, the
        /// SAP delete and the SAP inserts; for example 1 updated + 3 old SAP rows deleted + 2
        /// inserted gives 6. Image writes are not counted.
        /// </summary>
        public static int updateGoods(Brisalin.IBOSS.PRD.Service.DataModels.SUserInfo sUserInfo, Brisalin.IBOSS.PRD.WCF.DataModels.GoodsEntity goodsEntity, System.Collections.Generic.List<Brisalin.IBOSS.PRD.WCF.DataModels.GoodsImageEntity> imgList, System.Collections.Generic.List<Brisalin.IBOSS.PRD.WCF.DataModels.GoodsAttachmentEntity> attList) {
            int result = 0;
            Brisalin.IBOSS.PRD.Basics.DataAccess.IDBTransaction iDBTransaction = Brisalin.IBOSS.PRD.Basics.DataAccess.ClsDbFactory.CreateDBTransaction(Brisalin.IBOSS.PRD.Basics.DataAccess.DataBaseType.Oracle, Brisalin.IBOSS.PRD.Basics.DataAccess.DataManager.ConnectionString);
            // Same defaulting as AddGoods, and it also mutates the caller's entity before any
            // database work.
            if (!goodsEntity.MudQuantity.HasValue) {
                goodsEntity.MudQuantity = 0m;
            }
            if (!goodsEntity.GlazeQuantity.HasValue) {
                goodsEntity.GlazeQuantity = 0m;
            }
            if (goodsEntity.Remarks == null) {
                goodsEntity.Remarks = "";
            }
            if (goodsEntity.GoodsSpecification == null) {
                goodsEntity.GoodsSpecification = "";
            }
            if (goodsEntity.GoodsModel == null) {
                goodsEntity.GoodsModel = "";
            }
            try {
                iDBTransaction.Connect();
                System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
                // GoodsCode is not in the SET list, so the stored code is never changed here. The
                // SAP rows written below still copy goodsEntity.GoodsCode as given, so a different
                // code on the entity lands only in those rows.
                stringBuilder.Append("update TP_MST_GOODS");
                stringBuilder.Append(" set GoodsName=:GoodsName,GoodsSpecification=:GoodsSpecification,");
                stringBuilder.Append(" GoodsModel=:GoodsModel,GoodsTypeID=:GoodsTypeID,GlazeTypeID=:GlazeTypeID,MudWeight=:MudWeight,");
                stringBuilder.Append(" GlazeWeight=:GlazeWeight,LusterwareWeight=:LusterwareWeight,ProductionCycle=:ProductionCycle,CeaseFlag=:CeaseFlag,Goods_Line_Type=:Goods_Line_Type,Remarks=:Remarks,");
                stringBuilder.Append(" StartingDate=:StartingDate, AutoLossCycle = :AutoLossCycle, DeliverLimitCycle=:DeliverLimitCycle, PlateLimitNum=:PlateLimitNum,");
                stringBuilder.Append(" UnitPrice=:UnitPrice,PackageNum=:PackageNum,OutletDistance=:OutletDistance,MaterialCode=:MaterialCode,MaterialRemark=:MaterialRemark,printcopies=:printcopies,");
                stringBuilder.Append(" MouldWeight=:MouldWeight, MouldCost=:MouldCost,ScrapSumFlag=:ScrapSumFlag, ReservedDays=:ReservedDays,SEATCOVERCODE=:SEATCOVERCODE,");
                stringBuilder.Append(" WaterLabelCode=:WaterLabelCode, StandardGroutingNum=:StandardGroutingNum,MouldMaterialCode=:MouldMaterialCode, MouldOutputCount=:MouldOutputCount,");
                stringBuilder.Append(" AccountID=:AccountID,ValueFlag=:ValueFlag,UpdateUserID=:UpdateUserID,logoid=:logoid");
                // Optimistic check: the row is updated only if its stored OPTimeStamp still equals
                // the value the caller read. A stale timestamp or an unknown GoodsID matches
                // nothing.
                stringBuilder.Append(" where GoodsID=:GoodsID and OPTimeStamp=:OPTimeStamp");
                // Unlike AddGoods, AccountID comes from goodsEntity rather than the session.
                // OPTimeStamp is typed explicitly as an Oracle TimeStamp so the WHERE comparison
                // is made against a timestamp value.
                Oracle.DataAccess.Client.OracleParameter[] parameters = new Oracle.DataAccess.Client.OracleParameter[]
                {
                    new Oracle.DataAccess.Client.OracleParameter(":GoodsName", goodsEntity.GoodsName),
                    new Oracle.DataAccess.Client.OracleParameter(":GoodsSpecification", goodsEntity.GoodsSpecification),
                    new Oracle.DataAccess.Client.OracleParameter(":GoodsModel", goodsEntity.GoodsModel),
                    new Oracle.DataAccess.Client.OracleParameter(":GoodsTypeID", goodsEntity.GoodsTypeID),
                    new Oracle.DataAccess.Client.OracleParameter(":GlazeTypeID", goodsEntity.GlazeTypeID),
                    new Oracle.DataAccess.Client.OracleParameter(":MudWeight", goodsEntity.MudQuantity),
                    new Oracle.DataAccess.Client.OracleParameter(":GlazeWeight", goodsEntity.GlazeQuantity),
                    new Oracle.DataAccess.Client.OracleParameter(":LusterwareWeight", goodsEntity.LusterwareWeight),
                    new Oracle.DataAccess.Client.OracleParameter(":ProductionCycle", goodsEntity.ProductionCycle),
                    new Oracle.DataAccess.Client.OracleParameter(":CeaseFlag", goodsEntity.CeaseFlag),
                    new Oracle.DataAccess.Client.OracleParameter(":Goods_Line_Type", goodsEntity.GoodsLineType),
                    new Oracle.DataAccess.Client.OracleParameter(":StartingDate", goodsEntity.StartingDate),
                    new Oracle.DataAccess.Client.OracleParameter(":AutoLossCycle", goodsEntity.AutoLossCycle),
                    new Oracle.DataAccess.Client.OracleParameter(":DeliverLimitCycle", goodsEntity.DeliverLimitCycle),
                    new Oracle.DataAccess.Client.OracleParameter(":PlateLimitNum", goodsEntity.PlateLimitNum),
                    new Oracle.DataAccess.Client.OracleParameter(":ReservedDays", goodsEntity.ReservedDays),
                    new Oracle.DataAccess.Client.OracleParameter(":UnitPrice", goodsEntity.UnitPrice),
                    new Oracle.DataAccess.Client.OracleParameter(":PackageNum", goodsEntity.PackageNum),
                    new Oracle.DataAccess.Client.OracleParameter(":OutletDistance", goodsEntity.OutletDistance),
                    new Oracle.DataAccess.Client.OracleParameter(":MaterialCode", goodsEntity.MaterialCode),
                    new Oracle.DataAccess.Client.OracleParameter(":MouldWeight", goodsEntity.MouldWeight),
                    new Oracle.DataAccess.Client.OracleParameter(":MouldCost", goodsEntity.MouldCost),
                    new Oracle.DataAccess.Client.OracleParameter(":ScrapSumFlag", goodsEntity.ScrapSumFlag),
                    new Oracle.DataAccess.Client.OracleParameter(":MaterialRemark", goodsEntity.MaterialRemark),
                    new Oracle.DataAccess.Client.OracleParameter(":printcopies", goodsEntity.PrintCopies),
                    new Oracle.DataAccess.Client.OracleParameter(":Remarks", goodsEntity.Remarks),
                    new Oracle.DataAccess.Client.OracleParameter(":SEATCOVERCODE", goodsEntity.SeatCoverCode),
                    new Oracle.DataAccess.Client.OracleParameter(":WaterLabelCode", goodsEntity.WaterLabelCode),
                    new Oracle.DataAccess.Client.OracleParameter(":StandardGroutingNum", goodsEntity.StandardGroutingNum),
                    new Oracle.DataAccess.Client.OracleParameter(":MouldMaterialCode", goodsEntity.MouldMaterialCode),
                    new Oracle.DataAccess.Client.OracleParameter(":MouldOutputCount", goodsEntity.MouldOutputCount),
                    new Oracle.DataAccess.Client.OracleParameter(":logoid", goodsEntity.LogoID),
                    new Oracle.DataAccess.Client.OracleParameter(":AccountID", goodsEntity.AccountID),
                    new Oracle.DataAccess.Client.OracleParameter(":ValueFlag", goodsEntity.ValueFlag),
                    new Oracle.DataAccess.Client.OracleParameter(":UpdateUserID", sUserInfo.UserID),
                    new Oracle.DataAccess.Client.OracleParameter(":OPTimeStamp", Oracle.DataAccess.Client.OracleDbType.TimeStamp, goodsEntity.OPTimeStamp, System.Data.ParameterDirection.Input),
                    new Oracle.DataAccess.Client.OracleParameter(":GoodsId", goodsEntity.GoodsID)
                };
                result = iDBTransaction.ExecuteNonQuery(stringBuilder.ToString(), parameters);
                // Zero matched rows rolls back, disconnects and returns -500 before any SAP or
                // image change. Callers can tell this apart from success, because success counts
                // are never negative.
                if (result == 0) {
                    iDBTransaction.Rollback();
                    iDBTransaction.Disconnect();
                    return -500;
                }
                // All existing SAP rows for the goods are deleted and then rebuilt from SAPInfo. A
                // SAPInfo with no usable material codes therefore leaves the goods with no SAP
                // rows at all.
                string cmdText = "delete from TP_MST_GoodsLogoSAP where goodsid = :goodsid";
                result += iDBTransaction.ExecuteNonQuery(cmdText, new Oracle.DataAccess.Client.OracleParameter[]
                {
                    new Oracle.DataAccess.Client.OracleParameter(":goodsid", goodsEntity.GoodsID)
                });
                cmdText = "insert into TP_MST_GOODSLOGOSAP\n  (GOODSID, LOGOID, GOODSCODE, MATERIALCODE, MATERIALREMARK, CREATEUSERID,WaterLabelCode)\nvalues\n  (:GOODSID, :LOGOID, :GOODSCODE, :MATERIALCODE, :MATERIALREMARK, :CREATEUSERID,:WaterLabelCode)";
                // Same row rules as AddGoods: blank codes are skipped, empty remarks become a
                // single space, and DBNull cells become empty strings or NULL parameters.
                foreach (System.Data.DataRow dataRow in goodsEntity.SAPInfo.Rows) {
                    string materialCode = dataRow["MATERIALCODE"] + "";
                    string materialRemark = dataRow["MATERIALREMARK"] + "";
                    if (!string.IsNullOrWhiteSpace(materialCode)) {
                        if (string.IsNullOrEmpty(materialRemark)) {
                            materialRemark = " ";
                        }
                        parameters = new Oracle.DataAccess.Client.OracleParameter[]
                        {
                            new Oracle.DataAccess.Client.OracleParameter(":GOODSID", goodsEntity.GoodsID),
                            new Oracle.DataAccess.Client.OracleParameter(":LOGOID", dataRow["LOGOID"]),
                            new Oracle.DataAccess.Client.OracleParameter(":GOODSCODE", goodsEntity.GoodsCode),
                            new Oracle.DataAccess.Client.OracleParameter(":MATERIALCODE", materialCode),
                            new Oracle.DataAccess.Client.OracleParameter(":MATERIALREMARK", materialRemark),
                            new Oracle.DataAccess.Client.OracleParameter(":CREATEUSERID", sUserInfo.UserID),
                            new Oracle.DataAccess.Client.OracleParameter(":WaterLabelCode", dataRow["WaterLabelCode"])
                        };
                        result += iDBTransaction.ExecuteNonQuery(cmdText, parameters);
                    }
                }
                // An image whose GoodsImageID is 0 is treated as new and inserted; any other ID is
                // treated as an existing row and updated.
                foreach (Brisalin.IBOSS.PRD.WCF.DataModels.GoodsImageEntity goodsImage in imgList) {
                    if (goodsImage.GoodsImageID == 0m) {
                        stringBuilder.Clear();
                        stringBuilder.Append("select SEQ_MST_GoodsImage_ID.nextval from dual");
                        // A new image gets its own sequence value, exactly as in AddGoods.
                        int goodsImageID = System.Convert.ToInt32(iDBTransaction.GetSqlResultToStr(stringBuilder.ToString(), null));
                        stringBuilder.Clear();
                        stringBuilder.Append("Insert into TP_MST_GoodsImage");
                        stringBuilder.Append("(GoodsImageID,GoodsID,Thumbnail,Image,AccountID,ValueFlag,");
                        stringBuilder.Append("CreateUserID,UpdateUserID)");
                        stringBuilder.Append(" VALUES(:GoodsImageID,:GoodsID,:Thumbnail,:Image,:AccountID,:ValueFlag,");
                        stringBuilder.Append(":CreateUserID,:UpdateUserID)");
                        Oracle.DataAccess.Client.OracleParameter[] imageParameters = new Oracle.DataAccess.Client.OracleParameter[]
                        {
                            new Oracle.DataAccess.Client.OracleParameter(":GoodsImageID", Oracle.DataAccess.Client.OracleDbType.Int32, goodsImageID, System.Data.ParameterDirection.Input),
                            new Oracle.DataAccess.Client.OracleParameter(":GoodsID", Oracle.DataAccess.Client.OracleDbType.Int32, goodsEntity.GoodsID, System.Data.ParameterDirection.Input),
                            new Oracle.DataAccess.Client.OracleParameter(":Thumbnail", Oracle.DataAccess.Client.OracleDbType.Blob, goodsImage.Thumbnail, System.Data.ParameterDirection.Input),
                            new Oracle.DataAccess.Client.OracleParameter(":Image", Oracle.DataAccess.Client.OracleDbType.Blob, goodsImage.Image, System.Data.ParameterDirection.Input),
                            new Oracle.DataAccess.Client.OracleParameter(":AccountID", Oracle.DataAccess.Client.OracleDbType.Int32, sUserInfo.AccountID, System.Data.ParameterDirection.Input),
                            new Oracle.DataAccess.Client.OracleParameter(":ValueFlag", Oracle.DataAccess.Client.OracleDbType.Int32, goodsImage.ValueFlag, System.Data.ParameterDirection.Input),
                            new Oracle.DataAccess.Client.OracleParameter(":CreateUserID", Oracle.DataAccess.Client.OracleDbType.Int32, sUserInfo.UserID, System.Data.ParameterDirection.Input),
                            new Oracle.DataAccess.Client.OracleParameter(":UpdateUserID", Oracle.DataAccess.Client.OracleDbType.Int32, sUserInfo.UserID, System.Data.ParameterDirection.Input)
                        };
                        iDBTransaction.ExecuteNonQuery(stringBuilder.ToString(), imageParameters);
                    } else {
                        // Existing images get only their GoodsID, AccountID, ValueFlag and
                        // UpdateUserID rewritten; Thumbnail and Image are not in the SET list, so
                        // changed picture bytes on an existing ID are not saved. AccountID here
                        // comes from the image entity. An update that matches no row does not
                        // abort the transaction.
                        stringBuilder.Clear();
                        stringBuilder.Append(" update TP_MST_GoodsImage");
                        stringBuilder.Append(" set GoodsID=:GoodsID,AccountID=:AccountID,ValueFlag=:ValueFlag,");
                        stringBuilder.Append(" UpdateUserID=:UpdateUserID");
                        stringBuilder.Append(" where GoodsImageID=:GoodsImageID");
                        Oracle.DataAccess.Client.OracleParameter[] imageParameters = new Oracle.DataAccess.Client.OracleParameter[]
                        {
                            new Oracle.DataAccess.Client.OracleParameter(":GoodsID", Oracle.DataAccess.Client.OracleDbType.Int32, goodsEntity.GoodsID, System.Data.ParameterDirection.Input),
                            new Oracle.DataAccess.Client.OracleParameter(":AccountID", Oracle.DataAccess.Client.OracleDbType.Int32, goodsImage.AccountID, System.Data.ParameterDirection.Input),
                            new Oracle.DataAccess.Client.OracleParameter(":ValueFlag", Oracle.DataAccess.Client.OracleDbType.Int32, goodsImage.ValueFlag, System.Data.ParameterDirection.Input),
                            new Oracle.DataAccess.Client.OracleParameter(":UpdateUserID", Oracle.DataAccess.Client.OracleDbType.Int32, sUserInfo.UserID, System.Data.ParameterDirection.Input),
                            new Oracle.DataAccess.Client.OracleParameter(":GoodsImageID", Oracle.DataAccess.Client.OracleDbType.Int32, goodsImage.GoodsImageID, System.Data.ParameterDirection.Input)
                        };
                        iDBTransaction.ExecuteNonQuery(stringBuilder.ToString(), imageParameters);
                    }
                }
                // Commit is reached only when the goods update matched and every later statement
                // succeeded.
                iDBTransaction.Commit();
                iDBTransaction.Disconnect();
            } catch (System.Exception ex) {
                // Same rollback-then-rethrow handling as AddGoods; the early -500 return has
                // already disconnected and never reaches this block.
                if (iDBTransaction.ConnState == System.Data.ConnectionState.Open) {
                    iDBTransaction.Rollback();
                    iDBTransaction.Disconnect();
                }
                throw ex;
            }
            return result;
        }
        /// <summary>
        /// Returns a data set of SAP material rows for one goods: the goods' own material fields
        /// plus one row per linked logo.
        /// </summary>
        public static Brisalin.IBOSS.PRD.WCF.DataModels.ServiceResultEntity GetGoodsSAP(Brisalin.IBOSS.PRD.Service.DataModels.SUserInfo sUserInfo, int goodsID) {
            // Declared null outside the try so the finally can test whether the factory call ever
            // produced a connection.
            Brisalin.IBOSS.PRD.Basics.DataAccess.IDBConnection iDBConnection = null;
            Brisalin.IBOSS.PRD.WCF.DataModels.ServiceResultEntity result;
            try {
                iDBConnection = Brisalin.IBOSS.PRD.Basics.DataAccess.ClsDbFactory.CreateDBConnection(Brisalin.IBOSS.PRD.Basics.DataAccess.DataBaseType.Oracle, Brisalin.IBOSS.PRD.Basics.DataAccess.DataManager.ConnectionString);
                // The first branch turns the goods row's own material code, remark and water label
                // into a row under a fixed label, with valueflag '1' and displayno -1. The second
                // branch adds linked SAP rows whose logo exists in tp_mst_logo; the inner join
                // drops links to missing logos. Sorting by valueflag descending then displayno
                // puts the goods row ahead of logo rows with the same valueflag and a higher
                // displayno. For example, active logos with displayno 1 and 2 come out as goods
                // row, 1, 2. An unknown goodsID yields an empty table.
                string sql = "\nselect '产品档案' logoname, g.materialcode, g.materialremark,g.WaterLabelCode, '1' valueflag, -1 displayno\n  from tp_mst_goods g\n where g.goodsid = :goodsid\nunion all\nselect to_char(l.logoname)\n      ,gls.materialcode\n      ,gls.materialremark\n      ,gls.WaterLabelCode\n      ,l.valueflag\n      ,l.displayno\n  from tp_mst_goodslogosap gls\n inner join tp_mst_logo l\n    on l.logoid = gls.logoid\n where gls.goodsid = :goodsid\n order by valueflag desc, displayno";
                Oracle.DataAccess.Client.OracleParameter[] parameters = new Oracle.DataAccess.Client.OracleParameter[]
                {
                    new Oracle.DataAccess.Client.OracleParameter(":goodsid", goodsID)
                };
                // Only Data is set; the other properties of the result keep their defaults.
                result = new Brisalin.IBOSS.PRD.WCF.DataModels.ServiceResultEntity {
                    Data = iDBConnection.GetSqlResultToDs(sql, parameters)
                };
            } catch (System.Exception) {
                // A bare throw rethrows the original exception unchanged; the finally block still
                // runs first.
                throw;
            } finally {
                // The connection is null if the factory threw, hence the null test. Close is
                // called only when the connection reports Open.
                if (iDBConnection != null && iDBConnection.ConnState == System.Data.ConnectionState.Open) {
                    iDBConnection.Close();
                }
            }
            return result;
        }
        /// <summary>
        /// Returns one row per logo that is either active or already linked to the goods, carrying
        /// the goods' SAP values where a link exists. The LOGOID, MATERIALCODE, MATERIALREMARK and
        /// WaterLabelCode columns match the names that AddGoods and updateGoods read from SAPInfo.
        /// </summary>
        public static Brisalin.IBOSS.PRD.WCF.DataModels.ServiceResultEntity GetGoodsSAPByEdit(Brisalin.IBOSS.PRD.Service.DataModels.SUserInfo sUserInfo, int goodsID) {
            Brisalin.IBOSS.PRD.Basics.DataAccess.IDBConnection iDBConnection = null;
            Brisalin.IBOSS.PRD.WCF.DataModels.ServiceResultEntity result;
            try {
                iDBConnection = Brisalin.IBOSS.PRD.Basics.DataAccess.ClsDbFactory.CreateDBConnection(Brisalin.IBOSS.PRD.Basics.DataAccess.DataBaseType.Oracle, Brisalin.IBOSS.PRD.Basics.DataAccess.DataManager.ConnectionString);
                // The goods filter sits in the join condition rather than the WHERE, so active
                // logos without a link survive with null SAP columns. Oracle sorts nulls last in
                // ascending order, so linked rows (non-null goodsid) come first, then unlinked
                // active logos, each group ordered by valueflag descending and displayno. For
                // example, active linked A, inactive linked C and active unlinked B come out as A,
                // C, B. The returned goodsid column tells linked rows from unlinked ones.
                string sql = "select l.logoid\n      ,l.logoname\n      ,gls.materialcode\n      ,gls.materialremark\n      ,gls.WaterLabelCode\n      ,gls.goodsid\n      ,l.valueflag\n  from tp_mst_logo l\n  left join tp_mst_goodslogosap gls\n    on gls.goodsid = :goodsid\n   and l.logoid = gls.logoid\n where (l.valueflag = '1' or gls.goodsid is not null)\n order by gls.goodsid, l.valueflag desc, l.displayno";
                Oracle.DataAccess.Client.OracleParameter[] parameters = new Oracle.DataAccess.Client.OracleParameter[]
                {
                    new Oracle.DataAccess.Client.OracleParameter(":goodsid", goodsID)
                };
                // The data set is wrapped exactly as in GetGoodsSAP, with only Data set.
                result = new Brisalin.IBOSS.PRD.WCF.DataModels.ServiceResultEntity {
                    Data = iDBConnection.GetSqlResultToDs(sql, parameters)
                };
            } catch (System.Exception) {
                // Rethrows the original exception unchanged after the finally closes the
                // connection.
                throw;
            } finally {
                // The same null-and-open guard as GetGoodsSAP, so a failed factory call or an
                // unopened connection skips Close.
                if (iDBConnection != null && iDBConnection.ConnState == System.Data.ConnectionState.Open) {
                    iDBConnection.Close();
                }
            }
            return result;
        }
    }
}
