/*
 * Saves master data for defect positions and goods types, inserts and updates thermometers, and
 * proposes the next organization code, all against Oracle through the shared transaction and
 * connection factory. The two DataTable save methods run in two passes inside one transaction. The
 * first pass checks every added or modified row for code conflicts and stops at the first one. The
 * second pass writes inserts, updates and deletes according to each row's RowState. Each method
 * commits on success, rolls back and rethrows when an exception is raised, and disconnects in
 * finally if the connection is still open.
 */
using System;
using System.Data;
using Oracle.DataAccess.Client;
using System.Text;

using Brisalin.IBOSS.PRD.Basics.DataAccess;
using Brisalin.IBOSS.PRD.Basics.Library;

using Brisalin.IBOSS.PRD.Service.DataModels;
using Brisalin.IBOSS.PRD.WCF.DataModels;

namespace Brisalin.IBOSS.PRD.Service.SystemModuleLogic
{
    public partial class SystemModuleDAL
    {

        #region 保存缺陷位置
        /// <summary>
        /// 保存缺陷位置
        /// </summary>
        /// <param name="dataDefectPositionData">缺陷位置</param>
        /// <param name="sUserInfo">用户信息</param>
        /// <returns>1：保存失败，缺陷位置代码重复；2：保存成功；3：未检测到数据行</returns>
        public static int SaveDefectPositionsData(DataTable dataDefectPositionData, SUserInfo sUserInfo)
        {
            // The transaction object is created before the try, so catch and finally can test its
            // connection state even when the method leaves before Connect is called.
            IDBTransaction dbTrans = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {

                // A null or empty table returns 3 before any connection is opened; finally then
                // finds the connection not open and does nothing.
                if (dataDefectPositionData == null || dataDefectPositionData.Rows.Count <= 0)
                {
                    return 3;
                }
                // Starts at 2 (success); only the duplicate check below changes it, to 1.
                int ret = 2;

                dbTrans.Connect();

                // Validation pass: nothing is written here, so a conflict found on any row leaves
                // the database untouched for the whole batch.
                foreach (DataRow item in dataDefectPositionData.Rows)
                {
                    if (item.RowState == DataRowState.Added)
                    {
                        // A new row conflicts if its code already exists under the caller's
                        // account, or if IsRepeatedInBatch reports it for this batch.
                        string sqlProductTypeCodeCount = "SELECT Count(*) FROM TP_MST_DefectPosition WHERE AccountID = :AccountID and DefectPositionCode =:DefectPositionCode ";
                        OracleParameter[] parmProductTypeCodeCount = new OracleParameter[]{
                            new OracleParameter(":AccountID",sUserInfo.AccountID),
                            new OracleParameter(":DefectPositionCode",item["DefectPositionCode"].ToString())
                        };
                        string productcode = dbTrans.GetSqlResultToStr(sqlProductTypeCodeCount, parmProductTypeCodeCount);
                        // The scalar count comes back as a string, so any value other than "0"
                        // counts as a conflict.
                        if (productcode != "0" || IsRepeatedInBatch(dataDefectPositionData, item, "DefectPositionCode"))
                        {
                            ret = 1;
                            break;
                        }
                    }
                    else if (item.RowState == DataRowState.Modified)
                    {
                        // A modified row may keep its own code, so its own DefectPositionID is
                        // excluded and only other rows with the same code count as duplicates.
                        string sql = "SELECT Count(*) FROM TP_MST_DefectPosition WHERE AccountID = :AccountID and DefectPositionCode = :DefectPositionCode and DefectPositionID <> :DefectPositionID";
                        OracleParameter[] parm = new OracleParameter[]{
                            new OracleParameter(":AccountID", sUserInfo.AccountID),
                            new OracleParameter(":DefectPositionCode", item["DefectPositionCode"]),
                            new OracleParameter(":DefectPositionID", item["DefectPositionID"])
                        };
                        string count = dbTrans.GetSqlResultToStr(sql, parm);
                        if (count != "0")
                        {
                            ret = 1;
                            break;
                        }
                    }
                }

                // The transaction is rolled back and closed even though nothing has been written
                // yet; the caller receives 1 and no row is saved.
                if (ret == 1)
                {
                    dbTrans.Rollback();
                    dbTrans.Disconnect();
                    return ret;
                }


                // Write pass, reached only when every row passed validation. Unchanged rows match
                // no branch and are skipped.
                foreach (DataRow item in dataDefectPositionData.Rows)
                {

                    if (item.RowState == DataRowState.Added)
                    {

                        // Create and update times come from the database clock (sysdate), and both
                        // user columns are set to the caller.
                        string addsql = "INSERT INTO TP_MST_DefectPosition " +
                                      "(DefectPositionCode,DefectPositionName,DisplayNo,Remarks,AccountID,ValueFlag,CreateTime,UpdateTime,UpdateUserID,CreateUserID) " +
                                      "VALUES (:DefectPositionCode,:DefectPositionName,:DisplayNo,:Remarks,:AccountID,:ValueFlag,sysdate,sysdate,:UpdateUserID,:CreateUserID)";

                        OracleParameter[] addparm = new OracleParameter[]
						    {
							    new OracleParameter(":DefectPositionCode", item["DefectPositionCode"].ToString()), 
							    new OracleParameter(":DefectPositionName", item["DefectPositionName"].ToString()), 
								new OracleParameter(":DisplayNo",item["DisplayNo"]), 
                                new OracleParameter(":Remarks",item["Remarks"].ToString()),
							    new OracleParameter(":AccountID",sUserInfo.AccountID),
							    new OracleParameter(":ValueFlag", item["ValueFlag"].ToString()),
							    new OracleParameter(":UpdateUserID",sUserInfo.UserID),
							    new OracleParameter(":CreateUserID",sUserInfo.UserID)
						    };

                        dbTrans.ExecuteNonQuery(addsql, addparm);
                    }
                    else if (item.RowState == DataRowState.Modified)
                    {

                        // The update takes UpdateTime from the application server clock
                        // (DateTime.Now), unlike the insert above, which uses sysdate.
                        string sql = "UPDATE TP_MST_DefectPosition SET " +
                                    " DefectPositionCode = :DefectPositionCode, DefectPositionName = :DefectPositionName, DisplayNo = :DisplayNo" +
                                    ", Remarks = :Remarks, AccountID = :AccountID, ValueFlag = :ValueFlag, UpdateUserID = :UpdateUserID" +
                                    ", UpdateTime = :UpdateTime " +
                                    "WHERE DefectPositionID = :DefectPositionID";

                        OracleParameter[] parm = new OracleParameter[]
						    {
							    new OracleParameter(":DefectPositionCode", item["DefectPositionCode"].ToString()), 
							    new OracleParameter(":DefectPositionName", item["DefectPositionName"].ToString()), 
							    new OracleParameter(":DisplayNo", item["DisplayNo"].ToString()),
							    new OracleParameter(":Remarks", item["Remarks"].ToString()),
							    new OracleParameter(":AccountID", sUserInfo.AccountID),
							    new OracleParameter(":ValueFlag", item["ValueFlag"].ToString()),
							    new OracleParameter(":UpdateUserID", sUserInfo.UserID),
							    new OracleParameter(":UpdateTime", DateTime.Now),
							    new OracleParameter(":DefectPositionID", item["DefectPositionID"].ToString()) 
						    };

                        dbTrans.ExecuteNonQuery(sql, parm);

                    }
                    else if (item.RowState == DataRowState.Deleted)
                    {
                        // A deleted DataRow throws if its current values are read, so the key is
                        // taken from DataRowVersion.Original.
                        string sql = "DELETE TP_MST_DefectPosition " +
                                     " WHERE DefectPositionID = :DefectPositionID";
                        OracleParameter[] parm = new OracleParameter[]{
                        new OracleParameter(":DefectPositionID", item["DefectPositionID",DataRowVersion.Original].ToString()) 
                        };
                        dbTrans.ExecuteNonQuery(sql, parm);
                    }
                }
                // All inserts, updates and deletes in the batch commit together. An exception on
                // any statement goes to the catch, which rolls back the whole batch.
                dbTrans.Commit();
                dbTrans.Disconnect();
                return ret;
            }
            catch (Exception ex)
            {
                // Rollback runs only if the connection is open. The exception is then rethrown to
                // the caller.
                if (dbTrans.ConnState == ConnectionState.Open)
                {
                    dbTrans.Rollback();
                    dbTrans.Disconnect();
                }
                throw ex;
            }
            finally
            {
                // Covers paths that leave the connection open, such as an exception raised before
                // the catch could close it.
                if (dbTrans.ConnState == ConnectionState.Open)
                {
                    dbTrans.Disconnect();
                }
            }

        }

        #endregion

        #region 保存物料信息
        /// <summary>
        /// 保存物料列表录入的数据
        /// </summary>
        /// <param name="dataGoodsTypeData">物料</param>
        /// <param name="sUserInfo">用户信息</param>
        /// <returns>1：保存失败，物料代码重复；2：保存成功；3：未检测到数据行；4：不能有子节点(代码)</returns>
        public static int SaveGoodsTypeData(DataTable dataGoodsTypeData, SUserInfo sUserInfo)
        {
            // Follows the same two-pass, single-transaction pattern as SaveDefectPositionsData,
            // adding a parent-node check that returns 4 and maintenance of the leaf flag and full
            // name.
            IDBTransaction dbTrans = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                if (dataGoodsTypeData == null || dataGoodsTypeData.Rows.Count <= 0)
                {
                    return 3;
                }
                int ret = 2;

                dbTrans.Connect();

                foreach (DataRow item in dataGoodsTypeData.Rows)
                {
                    if (item.RowState == DataRowState.Added)
                    {
                        string sqlProductTypeCodeCount = "SELECT Count(*) FROM TP_MST_GoodsType WHERE AccountID = :AccountID and goodstypecode =:goodstypecode ";
                        OracleParameter[] parmProductTypeCodeCount = new OracleParameter[]{
                            new OracleParameter(":AccountID",sUserInfo.AccountID),
                            new OracleParameter(":goodstypecode",item["goodstypecode"].ToString())
                        };
                        string productcode = dbTrans.GetSqlResultToStr(sqlProductTypeCodeCount, parmProductTypeCodeCount);
                        // Duplicate rule for new goods types: the code must be new for the account
                        // and must not be reported by IsRepeatedInBatch for this batch.
                        if (productcode != "0" || IsRepeatedInBatch(dataGoodsTypeData, item, "goodstypecode"))
                        {
                            ret = 1;
                            break;
                        }
                        // Goods type codes are hierarchical in three-character steps, so the
                        // parent code is the code minus its last three characters. For example,
                        // "001002" gives "001". A code shorter than three characters makes
                        // Substring throw, which the catch turns into a rollback.
                        string code = item["goodstypecode"].ToString().Substring(0, item["goodstypecode"].ToString().Length - 3);
                        // Counts the goods attached to the parent type. A type that already holds
                        // goods may not receive child types.
                        string  goodsTypesql = @"select count(*) from Tp_Mst_Goods
                                         where goodstypeid = (select distinct goodsTypeId from tp_mst_goodstype where GoodstypeCode = :GoodstypeCode and accountid=:accountid)";
                        OracleParameter[] goodsTypeparm = new OracleParameter[]{
                            new OracleParameter(":AccountID",sUserInfo.AccountID),
                            new OracleParameter(":GoodstypeCode",code)
                        };
                        string goodsTypecode = dbTrans.GetSqlResultToStr(goodsTypesql, goodsTypeparm);
                        if (goodsTypecode != "0")
                        {
                            // 4 means the parent already has goods. Like 1, it stops validation
                            // and rolls back the whole batch.
                            ret = 4;
                            break;
                        }

                       
                    }
                    else if (item.RowState == DataRowState.Modified)
                    {
                        string sql = "SELECT Count(*) FROM TP_MST_GoodsType WHERE AccountID = :AccountID and Goodstypecode = :goodstypecode and GoodsTypeID <> :goodsTypeID";
                        OracleParameter[] parm = new OracleParameter[]{
                            new OracleParameter(":AccountID", sUserInfo.AccountID),
                            new OracleParameter(":goodstypecode", item["goodstypecode"]),
                            new OracleParameter(":goodsTypeID", item["goodsTypeID"])
                        };
                        string count = dbTrans.GetSqlResultToStr(sql, parm);
                        if (count != "0")
                        {
                            ret = 1;
                            break;
                        }
                    }
                }

                // Both failure codes, 1 and 4, end the call here without writing anything.
                if (ret == 1 || ret==4)
                {
                    dbTrans.Rollback();
                    dbTrans.Disconnect();
                    return ret;
                }


                foreach (DataRow item in dataGoodsTypeData.Rows)
                {

                    if (item.RowState == DataRowState.Added)
                    {

                        // A newly inserted type is always a leaf (IsLeafNode 1). ValueFlag is not
                        // part of this insert.
                        string addsql = "INSERT INTO TP_MST_GoodsType " +
                                      "(GoodsTypeCode,GoodsTypeName,GoodsTypeFullName,Remarks,AccountID,CreateTime,UpdateTime,UpdateUserID,CreateUserID,IsLeafNode) " +
                                      "VALUES (:goodsTypeCode,:goodsTypeName,:goodsTypeFullName,:Remarks,:AccountID,sysdate,sysdate,:UpdateUserID,:CreateUserID,1)";

                        OracleParameter[] addparm = new OracleParameter[]
						    {
							    new OracleParameter(":goodsTypeCode", item["goodsTypeCode"].ToString()), 
							    new OracleParameter(":goodsTypeName", item["goodsTypeName"].ToString()), 
							    new OracleParameter(":goodsTypeFullName", item["goodsTypeFullName"].ToString()), 
                                new OracleParameter(":Remarks",item["Remarks"].ToString()),
							    new OracleParameter(":AccountID",sUserInfo.AccountID),
							    new OracleParameter(":UpdateUserID",sUserInfo.UserID),
							    new OracleParameter(":CreateUserID",sUserInfo.UserID)
						    };

                        dbTrans.ExecuteNonQuery(addsql, addparm);

                        // After the child is inserted, its parent, found by the same
                        // three-character truncation, is marked as no longer a leaf (IsLeafNode
                        // 0).
                        addsql = " update TP_MST_GoodsType SET IsLeafNode =0 " +
                                     " where GoodsTypeCode = :goodsTypeCode " + 	
                                     " and AccountID = :accountID";

                        addparm = new OracleParameter[]
						    {
							    new OracleParameter(":goodsTypeCode",item["goodsTypeCode"].ToString().Substring(0,item["goodsTypeCode"].ToString().Length-3)), 
                                new OracleParameter(":accountID",sUserInfo.AccountID)
						    };
                        dbTrans.ExecuteNonQuery(addsql, addparm);
                        
                    }
                    else if (item.RowState == DataRowState.Modified)
                    {

                        // The code is not in the SET list, so editing a row changes its name, full
                        // name, remarks and flag but never its GoodsTypeCode.
                        string sql = "UPDATE TP_MST_GoodsType SET " +
                                    " GoodsTypeName = :goodsTypeName, GoodsTypeFullName = :GoodsTypeFullName," +
                                    "  Remarks = :Remarks" +
                                    ", AccountID = :AccountID, ValueFlag = :ValueFlag, UpdateUserID = :UpdateUserID" +
                                    ", UpdateTime = :UpdateTime " +
                                    "WHERE GoodsTypeID = :goodsTypeID";

                        // The full name is the chain of ancestor names joined by '→'. Only the
                        // last segment belongs to this row, so it is replaced with the new name.
                        // For example, "A→B→C" with the name changed to "D" becomes "A→B→D".
                        string[] t = item["GoodsTypeFullName"].ToString().Split('→');
                        // The old full name is captured before the rewrite because the descendant
                        // update below searches for this exact text.
                        string oldGoodsTypeFullName=item["GoodsTypeFullName"].ToString();
                        #region 当修改了物料名称时，物料全名作相应的改变
                        if (t.Length != 0)
                        {
                            if (t[t.Length - 1] != item["goodsTypeName"].ToString())
                            {
                                t[t.Length - 1] = item["goodsTypeName"].ToString();
                            }
                            string p = "";
                            for (int i = 0; i < t.Length; i++)
                            {
                                if (i == t.Length - 1) p += t[i];
                                else p = p + t[i] + "→";
                            }
                            // The rebuilt full name is written back into the caller's DataRow, so
                            // the table passed in shows the new value after the call.
                            item["GoodsTypeFullName"] = p;
                        }
                        #endregion


                        OracleParameter[] parm = new OracleParameter[]
						    {

							    new OracleParameter(":goodsTypeName", item["goodsTypeName"].ToString()), 
							    new OracleParameter(":GoodsTypeFullName", item["GoodsTypeFullName"].ToString()), 
							    new OracleParameter(":Remarks",item["Remarks"].ToString()), 
							    new OracleParameter(":AccountID",sUserInfo.AccountID),
							    new OracleParameter(":ValueFlag",item["ValueFlag"].ToString()),
							    new OracleParameter(":UpdateUserID",sUserInfo.UserID),
							    new OracleParameter(":UpdateTime", DateTime.Now),
							    new OracleParameter(":goodsTypeID",item["goodsTypeID"].ToString()) 
						    };

                        dbTrans.ExecuteNonQuery(sql, parm);

                        #region 更改相关的子物料的物料的全名

                        // Descendants are found by code prefix: every type of the same account
                        // whose code starts with this row's code, excluding the row itself.
                        string childSql="select * from TP_MST_GoodsType\r\n"+
                                             "where TP_MST_GoodsType.AccountID=:AccountID and TP_MST_GoodsType.GoodsTypeCode like :GoodsTypeCode || '%' and  GoodsTypeID<>:GoodsTypeID";
                        OracleParameter[] childParm = new OracleParameter[]
                            {
                                new OracleParameter(":AccountID", sUserInfo.AccountID),
                                new OracleParameter(":GoodsTypeCode", item["GoodsTypeCode"].ToString()),
                                new OracleParameter(":GoodsTypeID", item["goodsTypeID"].ToString())
                            };
                        DataSet childds = dbTrans.GetSqlResultToDs(childSql, childParm);
                        if (childds != null && childds.Tables[0].Rows.Count > 0)
                        {
                            for (int i = 0; i < childds.Tables[0].Rows.Count; i++)
                            {
                                // Each descendant's full name has the old prefix text replaced
                                // with the new one. For example, an old "A→B" and a new "A→X" turn
                                // a child "A→B→C" into "A→X→C". These statements run in the same
                                // transaction as the parent update.
                                string sql1 = @"update TP_MST_GoodsType set GoodsTypeFullName=replace(GoodsTypeFullName,:oldGoodsTypeFullName,:newGoodsTypeFullName)
                                                  where GoodsTypeID=:GoodsTypeID";

                                OracleParameter[] parm1 = new OracleParameter[]
						        {
							         new OracleParameter(":oldGoodsTypeFullName", oldGoodsTypeFullName), 
							         new OracleParameter(":newGoodsTypeFullName", item["GoodsTypeFullName"].ToString()), 
							         new OracleParameter(":GoodsTypeID", childds.Tables[0].Rows[i]["GoodsTypeID"].ToString())
						        };

                                dbTrans.ExecuteNonQuery(sql1, parm1);

                            }
                        }

                        #endregion
                    }
                    else if (item.RowState == DataRowState.Deleted)
                    {
                        // A delete removes only this row by its original ID. Descendant rows and
                        // the parent's leaf flag are not touched here.
                        string sql = "DELETE TP_MST_GoodsType " +
                                     " WHERE GoodsTypeID = :goodsTypeID";
                        OracleParameter[] parm = new OracleParameter[]{
                        new OracleParameter(":goodsTypeID", item["goodsTypeID",DataRowVersion.Original].ToString()) 
                        };
                        dbTrans.ExecuteNonQuery(sql, parm);
                    }
                }
                // Commits the parent updates, the leaf-flag changes and the descendant renames
                // together with the row writes.
                dbTrans.Commit();
                dbTrans.Disconnect();
                return ret;
            }
            catch (Exception ex)
            {
                if (dbTrans.ConnState == ConnectionState.Open)
                {
                    dbTrans.Rollback();
                    dbTrans.Disconnect();
                }
                throw ex;
            }
            finally
            {
                if (dbTrans.ConnState == ConnectionState.Open)
                {
                    dbTrans.Disconnect();
                }
            }

        } 
     
        #endregion

        #region 温度计
        /// <summary>
        /// 新增温度计
        /// </summary>
        /// <param name="thermometerEntity">温度计信息</param>
        /// <param name="userInfo">用户信息</param>
        /// <returns>1：保存成功</returns>
        public static int AddThermometerEntity(ThermometerEntity thermometerEntity, SUserInfo userInfo)
        {
            // Each thermometer call opens its own transaction, so the sequence read and the insert
            // commit or roll back as one unit.
            IDBTransaction dbTrans = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                // The return value is fixed at 1. Any failure surfaces as a rethrown exception
                // instead of a status code.
                int ret = 1;
                dbTrans.Connect();
                StringBuilder sbSql = new StringBuilder();

                sbSql.Clear();
                // The new key is drawn from the database sequence before the insert, so the ID is
                // known on the client and is passed to the insert explicitly.
                sbSql.Append("select SEQ_MST_THERMOMETER_ID.nextval from dual");
                // The sequence value comes back as a string and is converted to Int32. A value
                // outside Int32 range would throw and go to the catch.
                int thermometerID = Convert.ToInt32(dbTrans.GetSqlResultToStr(sbSql.ToString(), null));
                
                sbSql.Clear();
                // CreateTime, UpdateTime and OPTimeStamp are not listed, so their values come from
                // whatever the table defines.
                sbSql.Append(@"Insert into TP_MST_Thermometer
                               (ThermometerID,BuildingNo,FloorNo,
                               LocationCode,ThermometerCode,ManagerName,Remarks,ValueFlag,AccountID,CreateUserID,UpdateUserID)
                               Values
                               (:ThermometerID,:BuildingNo,:FloorNo,
                               :LocationCode,:ThermometerCode,:ManagerName,:Remarks,:ValueFlag,:AccountID,:CreateUserID,:UpdateUserID)");
                OracleParameter[] param = new OracleParameter[]
                {
                    new OracleParameter(":ThermometerID",OracleDbType.Int32,thermometerID,ParameterDirection.Input),
                    new OracleParameter(":BuildingNo",OracleDbType.Varchar2,thermometerEntity.BuildingNo,ParameterDirection.Input),
                    new OracleParameter(":FloorNo",OracleDbType.Varchar2,thermometerEntity.FloorNo,ParameterDirection.Input),
                    new OracleParameter(":LocationCode",OracleDbType.Varchar2,thermometerEntity.LocationCode,ParameterDirection.Input),
                    new OracleParameter(":Remarks",OracleDbType.Varchar2,thermometerEntity.Remarks,ParameterDirection.Input),
                    new OracleParameter(":ThermometerCode",OracleDbType.Varchar2,thermometerEntity.ThermometerCode,ParameterDirection.Input),
                    new OracleParameter(":ManagerName",OracleDbType.Varchar2,thermometerEntity.ManagerName,ParameterDirection.Input),
                    new OracleParameter(":ValueFlag",OracleDbType.Int32,thermometerEntity.ValueFlag,ParameterDirection.Input),
                    new OracleParameter(":AccountID",OracleDbType.Int32,userInfo.AccountID,ParameterDirection.Input),
                    new OracleParameter(":CreateUserID",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input),
                    new OracleParameter(":UpdateUserID",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input)
                };
                // A constraint violation, such as a duplicate code, raises an exception here and
                // rolls back the transaction, so the sequence value read above goes unused.
                dbTrans.ExecuteNonQuery(sbSql.ToString(), param);

                // Commit then disconnect. The finally block only closes a connection that is still
                // open.
                dbTrans.Commit();
                dbTrans.Disconnect();
                return ret;
            }
            catch (Exception ex)
            {
                if (dbTrans.ConnState == ConnectionState.Open)
                {
                    dbTrans.Rollback();
                    dbTrans.Disconnect();
                }
                throw ex;
            }
            finally
            {
                if (dbTrans.ConnState == ConnectionState.Open)
                {
                    dbTrans.Disconnect();
                }
            }
        }

        /// <summary>
        /// 修改温度计
        /// </summary>
        /// <param name="thermometerEntity">温度计信息</param>
        /// <param name="userInfo">用户信息</param>
        /// <returns>1：保存成功；0：数据已被他人修改</returns>
        public static int UpdateThermometerEntity(ThermometerEntity thermometerEntity, SUserInfo userInfo)
        {
            // Uses the same transaction pattern as AddThermometerEntity but returns the
            // affected-row count instead of a fixed value.
            IDBTransaction dbTrans = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                // Returns the updated row count: 1, or 0 when the row changed since it was read.
                // Failures surface as exceptions.
                int ret;
                dbTrans.Connect();
                StringBuilder sbSql = new StringBuilder();

                // OPTimeStamp in the WHERE clause means the row is updated only if it has not
                // changed since it was read. When the stamp differs, zero rows are affected, no
                // exception is raised here and 0 is returned.
                sbSql.Append(@"Update TP_MST_Thermometer
                               Set BuildingNo=:BuildingNo,
                                   FloorNo=:FloorNo,
                                   LocationCode=:LocationCode,
                                   ThermometerCode=:ThermometerCode,
                                   ManagerName=:ManagerName,
                                   ValueFlag=:ValueFlag,
                                   Remarks=:Remarks,
                                   UpdateUserID=:UpdateUserID
                             Where ThermometerID=:ThermometerID
                               And OPTimeStamp=:OPTimeStamp");
                OracleParameter[] param = new OracleParameter[]
                {
                    new OracleParameter(":BuildingNo",OracleDbType.Varchar2,thermometerEntity.BuildingNo,ParameterDirection.Input),
                    new OracleParameter(":FloorNo",OracleDbType.Varchar2,thermometerEntity.FloorNo,ParameterDirection.Input),
                    new OracleParameter(":LocationCode",OracleDbType.Varchar2,thermometerEntity.LocationCode,ParameterDirection.Input),
                    new OracleParameter(":ThermometerCode",OracleDbType.Varchar2,thermometerEntity.ThermometerCode,ParameterDirection.Input),
                    new OracleParameter(":ManagerName",OracleDbType.Varchar2,thermometerEntity.ManagerName,ParameterDirection.Input),
                    new OracleParameter(":ValueFlag",OracleDbType.Int32,thermometerEntity.ValueFlag,ParameterDirection.Input),
                    new OracleParameter(":Remarks",OracleDbType.Varchar2,thermometerEntity.Remarks,ParameterDirection.Input),
                    new OracleParameter(":UpdateUserID",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input),
                    new OracleParameter(":ThermometerID",OracleDbType.Int32,thermometerEntity.ThermometerID,ParameterDirection.Input),
                    new OracleParameter(":OPTimeStamp",OracleDbType.TimeStamp,thermometerEntity.OPTimeStamp,ParameterDirection.Input)
                };
                ret = dbTrans.ExecuteNonQuery(sbSql.ToString(), param);

                // The commit runs even when no row matched, so a stale OPTimeStamp is reported
                // only through the return value and never through an exception.
                dbTrans.Commit();
                dbTrans.Disconnect();
                return ret;
            }
            catch (Exception ex)
            {
                if (dbTrans.ConnState == ConnectionState.Open)
                {
                    dbTrans.Rollback();
                    dbTrans.Disconnect();
                }
                throw ex;
            }
            finally
            {
                if (dbTrans.ConnState == ConnectionState.Open)
                {
                    dbTrans.Disconnect();
                }
            }
        }
        #endregion
        /// <summary>
        /// 获取组织机构编码
        /// </summary>
        /// <param name="v_parentOrganizationCode">上级组织机构编码</param>
        /// <param name="sUserInfo">用户信息</param>
        /// <returns>返回组织机构编码</returns>
        public static string GetOrganizationCode(string v_parentOrganizationCode, SUserInfo sUserInfo)
        {
            // Read-only, so it uses a plain connection rather than a transaction.
            IDBConnection dbConn = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                dbConn.Open();
                // Selects the highest existing direct child code: codes that start with the parent
                // code and are exactly three characters longer, under the caller's account. For
                // example, parent "001" matches "001001" and "001002" but not "001002001".
                string sql = "select  Max(OrganizationCode) from TP_MST_Organization " +
                             " where OrganizationCode like :ParentCode || '%'" +
                             " and length(OrganizationCode) = length(:ParentCodeLength)+3" +
                             " and AccountID = :AccountID";
                // The parent code is bound twice, once for the prefix match and once so the SQL
                // can compute its length.
                OracleParameter[] parm = new OracleParameter[]{
                    new OracleParameter(":ParentCode", v_parentOrganizationCode),
                    new OracleParameter(":ParentCodeLength", v_parentOrganizationCode),
                    new OracleParameter(":AccountID", sUserInfo.AccountID)
                };
                DataSet ds = dbConn.GetSqlResultToDs(sql, parm);
               
                // The connection is closed as soon as the data is read, because the rest of the
                // method only handles strings in memory.
                dbConn.Close();

                string max = "";
                // Max() with no matching rows still returns one row whose value is null. It reads
                // back as an empty string, so the "first child" branch below handles it.
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    max = ds.Tables[0].Rows[0][0].ToString();
                }
                // With no existing children, the first child code is the parent code plus "001".
                // For example, "001" gives "001001".
                if (max == "")
                {
                    max = max + v_parentOrganizationCode + "001";
                }
                else
                {
                    string lastOrg = "";

                    // Takes the last three digits of the highest code and adds one. For example,
                    // "001002" gives 2 + 1 = 3.
                    lastOrg = Convert.ToString(Convert.ToInt32(max.Substring(max.Length - 3)) + 1);
                    // Prefixing "000" and then keeping the last three characters pads the number
                    // back to three digits. For example, "3" becomes "0003", which gives "003", so
                    // the result is "001003".
                    max = "000" + lastOrg;
                    max = v_parentOrganizationCode + max.Substring(max.Length - 3);
                }

                return max;
            }
            catch (Exception ex)
            {
                if (dbConn.ConnState == ConnectionState.Open)
                {
                    dbConn.Close();
                }
                throw ex;
            }
            finally
            {
                if (dbConn.ConnState == ConnectionState.Open)
                {
                    dbConn.Close();
                }
            }
        }
    }
}
