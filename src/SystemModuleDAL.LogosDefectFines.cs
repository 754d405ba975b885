/*
 * Saves edits from master-data grids to Oracle for four kinds of records, each call running inside
 * one IDBTransaction built from DataManager.ConnectionString. The three single-table saves share
 * one shape. They return 3 for an empty batch. Otherwise they check every added or modified row's
 * code against the table for the caller's AccountID, and roll back and return 1 at the first
 * clash. Only then do they issue an INSERT, UPDATE or DELETE for each row according to its
 * DataRowState, commit and return 2. The relation save instead empties both relation tables and
 * rebuilds them from the supplied rows, and every method rolls back and rethrows on an exception.
 */
using System;
using System.Linq;
using System.Data;
using Oracle.DataAccess.Client;
using Brisalin.IBOSS.PRD.Service.DataModels;
using Brisalin.IBOSS.PRD.Basics.DataAccess;

namespace Brisalin.IBOSS.PRD.Service.SystemModuleLogic
{
    public partial class SystemModuleDAL
    {
        /// <summary>
        /// Logo信息维护数据保存到数据库中
        /// </summary>
        /// <param name="datatLogoData">Logo数据</param>
        /// <param name="sUserInfo">用户信息</param>
        /// <returns>1：编码重复；2：成功；3：没有要更新的数据</returns>
        public static Int32 SaveLogoData(DataTable datatLogoData, SUserInfo sUserInfo)
        {
            // The transaction object is created before the try so that the catch and finally
            // blocks can test its ConnState; Connect is called only after the empty-input check.
            IDBTransaction dbTransaction = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                // A null table or one with no rows returns 3 before Connect. A table whose rows
                // are all Unchanged passes this check, runs no statements in either loop and ends
                // with code 2.
                if (datatLogoData == null || datatLogoData.Rows.Count <= 0)
                {
                    return 3;     // 3、没有要更新的数据;
                }
                // Only the duplicate pass can change this from 2 (to 1, followed by an early
                // return), so a save that reaches Commit always returns 2.
                Int32 returnCode = 2;
                //连接对象并开启事务,Exception在内部处理
                dbTransaction.Connect();

                #region 判断要新增的数据是否有重复的
                // Validation covers every row before any write, so a clash on the last row still
                // leaves the table untouched. The loop stops at the first clash and does not check
                // later rows; Deleted and Unchanged rows are ignored here.
                foreach (DataRow dataRow in datatLogoData.Rows)
                {
                    if (dataRow.RowState == DataRowState.Added)
                    {
                        // For a new row, any stored row with the same LogoCode under the caller's
                        // AccountID is a clash; the query is scoped per account, so other accounts
                        // may hold the same code.
                        string strSql = "SELECT Count(*) FROM tp_mst_logo WHERE AccountID = :AccountID and LogoCode =:LogoCode ";
                        OracleParameter[] inputParam = new OracleParameter[] 
						{
							new OracleParameter(":AccountID",  sUserInfo.AccountID),
                            new OracleParameter(":LogoCode",dataRow["LogoCode"].ToString()),
						};
                        // The count comes back as a string, so only the exact text "0" passes; any
                        // other result, such as "1", is treated as a clash.
                        string intRecordsCount = dbTransaction.GetSqlResultToStr(strSql, inputParam);
                        // A new row also fails when IsRepeatedInBatch returns true for its
                        // LogoCode in datatLogoData, even if the database count is "0".
                        if (!(0.ToString().Equals(intRecordsCount)) || IsRepeatedInBatch(datatLogoData, dataRow, "LogoCode"))
                        {
                            returnCode = 1;  // 1、验证没通过数据库中已经存在的此字段值;
                            break;
                        }
                    }
                    else if (dataRow.RowState == DataRowState.Modified)
                    {
                        // LogoID <> :LogoID keeps an edited row from matching its own stored
                        // record. If row 12 is renamed from A to B, it clashes only when another
                        // row of the account already holds B; leaving the code as A counts 0.
                        string strSql = "SELECT Count(*) FROM tp_mst_logo WHERE AccountID = :AccountID and LogoCode = :LogoCode and LogoID <> :LogoID";
                        OracleParameter[] inputParam = new OracleParameter[] 
						{
							new OracleParameter(":AccountID",  sUserInfo.AccountID),
                            new OracleParameter(":LogoCode",dataRow["LogoCode"]),
                            new OracleParameter(":LogoID", dataRow["LogoID"])
						};
                        string intRecordsCount = dbTransaction.GetSqlResultToStr(strSql, inputParam);
                        if (!(0.ToString().Equals(intRecordsCount)))
                        {
                            returnCode = 1;  // 1、验证没通过数据库中已经存在的此字段值;
                            break;
                        }
                    }
                }

                //// 如果出现重复则回滚并返回相应Code
                if (returnCode == 1)
                {
                    // Only SELECTs have run so far, so the rollback just ends the transaction
                    // opened by Connect, and returning before Commit keeps the batch
                    // all-or-nothing.
                    dbTransaction.Rollback();
                    dbTransaction.Disconnect();
                    return returnCode;
                }
                #endregion

                //开始数据库操作
                foreach (DataRow dataRow in datatLogoData.Rows)
                {
                    // Rows are applied in table order. Unchanged rows match none of the three
                    // branches and send nothing.
                    if (dataRow.RowState == DataRowState.Added)//新增 insert
                    {
                        // CreateTime and UpdateTime are stamped from the database clock through
                        // sysdate, while the UPDATE branch below takes UpdateTime from the
                        // application's DateTime.Now.
                        string strSql = @"INSERT INTO TP_MST_Logo (LogoCode,LogoName,Remarks,AccountID,ValueFlag,CreateTime,UpdateTime,UpdateUserID,CreateUserID,isdefault,displayno, TagCode) 
                                          VALUES (:LogoCode,:LogoName,:Remarks,:AccountID,:ValueFlag,sysdate,sysdate,:UpdateUserID,:CreateUserID,:isdefault,:displayno,:TagCode)";
                        // A blank isdefault becomes "0" and a blank displayno becomes "1". A
                        // DBNull cell also converts to "", so a new row with both cells empty is
                        // sent with isdefault 0 and displayno 1.
                        OracleParameter[] inputParam = new OracleParameter[] 
						{
							new OracleParameter(":LogoCode",dataRow["LogoCode"].ToString()),
							new OracleParameter(":LogoName",dataRow["LogoName"].ToString()),
							new OracleParameter(":Remarks",dataRow["Remarks"].ToString()),
                            new OracleParameter(":AccountID",  sUserInfo.AccountID),
							new OracleParameter(":ValueFlag",dataRow["ValueFlag"].ToString()),
							new OracleParameter(":UpdateUserID", sUserInfo.UserID),
							new OracleParameter(":CreateUserID", sUserInfo.UserID),
                            new OracleParameter(":TagCode",dataRow["TagCode"].ToString()),
                            new OracleParameter(":isdefault",dataRow["isdefault"].ToString()==""?"0":dataRow["isdefault"].ToString()),
                            new OracleParameter(":displayno",dataRow["displayno"].ToString()==""?"1":dataRow["displayno"].ToString())
						};
                        dbTransaction.ExecuteNonQuery(strSql, inputParam);   //新增
                    }
                    else if (dataRow.RowState == DataRowState.Modified) //修改 update
                    {
                        // An edited LogoCode has passed the duplicate check above and is stored here.
                        string strSql = @"UPDATE TP_MST_Logo SET  LogoCode = :LogoCode, LogoName = :LogoName, Remarks = :Remarks, AccountID = :AccountID, ValueFlag = :ValueFlag, UpdateUserID = :UpdateUserID, UpdateTime = :UpdateTime, isdefault = :isdefault, TagCode = :TagCode, displayno = :displayno WHERE LogoID = :LogoID";
                        // The listed columns are rewritten from the row's current values, and
                        // AccountID comes from sUserInfo. The same blank-to-default rule as the
                        // insert applies to isdefault and displayno.
                        OracleParameter[] inputParam = new OracleParameter[] 
						{
							new OracleParameter(":LogoCode",dataRow["LogoCode"].ToString()),
							new OracleParameter(":LogoName",dataRow["LogoName"].ToString()),
							new OracleParameter(":Remarks",dataRow["Remarks"].ToString()),
                            new OracleParameter(":AccountID",  sUserInfo.AccountID),
							new OracleParameter(":ValueFlag",dataRow["ValueFlag"].ToString()),
							new OracleParameter(":UpdateUserID", sUserInfo.UserID),
							new OracleParameter(":UpdateTime", DateTime.Now),
                            new OracleParameter(":LogoID",dataRow["LogoID"].ToString()),
                            new OracleParameter(":TagCode",dataRow["TagCode"].ToString()),
                            new OracleParameter(":isdefault",dataRow["isdefault"].ToString()==""?"0":dataRow["isdefault"].ToString()),
                            new OracleParameter(":displayno",dataRow["displayno"].ToString()==""?"1":dataRow["displayno"].ToString())
						};
                        dbTransaction.ExecuteNonQuery(strSql, inputParam);   //修改
                    }
                    else if (dataRow.RowState == DataRowState.Deleted)//删除 delete
                    {
                        // A Deleted row's current values cannot be read, so LogoID comes from
                        // DataRowVersion.Original; reading dataRow["LogoID"] here would throw
                        // DeletedRowInaccessibleException.
                        string strSql = @"DELETE TP_MST_Logo  WHERE LogoID = :LogoID";
                        OracleParameter[] inputParam = new OracleParameter[] 
						{
                             new OracleParameter(":LogoID", dataRow["LogoID", DataRowVersion.Original].ToString())
						};
                        dbTransaction.ExecuteNonQuery(strSql, inputParam);   //删除
                    }
                }

                //提交事务
                dbTransaction.Commit();
                // Disconnect follows Commit; the finally block disconnects again only if ConnState
                // is still Open.
                dbTransaction.Disconnect();
                return returnCode;
            }
            catch (Exception ex)
            {
                //回滚并断开连接
                if (dbTransaction.ConnState == ConnectionState.Open)
                {
                    // A rollback is attempted only while ConnState is Open, so a failure that
                    // leaves the connection closed goes straight to the rethrow.
                    dbTransaction.Rollback();
                    dbTransaction.Disconnect();
                }
                // The exception is rethrown, so callers see the error itself rather than one of
                // the 1/2/3 codes.
                throw ex;//抛出异常
            }
            finally
            {
                //确保断开
                if (dbTransaction.ConnState == ConnectionState.Open)
                    dbTransaction.Disconnect();
            }
        }

        /// <summary>
        /// DefectFine信息维护数据保存到数据库中
        /// </summary>
        /// <param name="dataDefectFineData">缺陷扣罚数据</param>
        /// <param name="sUserInfo">用户信息</param>
        /// <returns>1：编码重复；2：成功；3：没有要更新的数据</returns>
        public static Int32 SaveDefectFineData(DataTable dataDefectFineData, SUserInfo sUserInfo)
        {
            // Same save contract as SaveLogoData, applied to TP_MST_DefectFine: DefectFineCode is
            // the per-account unique code and DefectFineID is the row key.
            IDBTransaction dbTransaction = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                // A null or empty table returns 3 before Connect, so no transaction is started.
                if (dataDefectFineData == null || dataDefectFineData.Rows.Count <= 0)
                {
                    return 3;     // 3、没有要更新的数据;
                }
                Int32 returnCode = 2;
                //连接对象并开启事务,Exception在内部处理
                dbTransaction.Connect();

                #region 判断要新增的数据是否有重复的
                // All Added and Modified rows are checked before any write, and the loop stops at
                // the first clash.
                foreach (DataRow dataRow in dataDefectFineData.Rows)
                {
                    if (dataRow.RowState == DataRowState.Added)
                    {
                        // A new DefectFineCode clashes if the account already has it, meaning the
                        // count is anything but "0".
                        string strSql = "SELECT Count(*) FROM TP_MST_DefectFine WHERE AccountID = :AccountID and DefectFineCode =:DefectFineCode ";
                        OracleParameter[] inputParam = new OracleParameter[] 
						{
							new OracleParameter(":AccountID",  sUserInfo.AccountID),
                            new OracleParameter(":DefectFineCode",dataRow["DefectFineCode"].ToString()),
						};
                        string intRecordsCount = dbTransaction.GetSqlResultToStr(strSql, inputParam);
                        // Besides the database count, IsRepeatedInBatch is consulted for the new
                        // row's DefectFineCode within dataDefectFineData; either condition sets
                        // code 1.
                        if (!(0.ToString().Equals(intRecordsCount)) || IsRepeatedInBatch(dataDefectFineData, dataRow, "DefectFineCode"))
                        {
                            returnCode = 1;  // 1、验证没通过数据库中已经存在的此字段值;
                            break;
                        }
                    }
                    else if (dataRow.RowState == DataRowState.Modified)
                    {
                        // Excluding the row's own DefectFineID means an edit that keeps code F01
                        // on row 3 counts 0. Changing it to F02 while row 8 of the same account
                        // holds F02 counts 1 and fails the whole batch.
                        string strSql = "SELECT Count(*) FROM TP_MST_DefectFine WHERE AccountID = :AccountID and DefectFineCode = :DefectFineCode and DefectFineID <> :DefectFineID";
                        OracleParameter[] inputParam = new OracleParameter[] 
						{
							new OracleParameter(":AccountID",  sUserInfo.AccountID),
                            new OracleParameter(":DefectFineCode",dataRow["DefectFineCode"]),
                            new OracleParameter(":DefectFineID", dataRow["DefectFineID"])
						};
                        string intRecordsCount = dbTransaction.GetSqlResultToStr(strSql, inputParam);
                        if (!(0.ToString().Equals(intRecordsCount)))
                        {
                            returnCode = 1;  // 1、验证没通过数据库中已经存在的此字段值;
                            break;
                        }
                    }
                }

                //// 如果出现重复则回滚并返回相应Code
                if (returnCode == 1)
                {
                    // No writes have been issued yet, so the rollback only ends the transaction,
                    // and the caller gets 1.
                    dbTransaction.Rollback();
                    dbTransaction.Disconnect();
                    return returnCode;
                }
                #endregion

                //开始数据库操作
                foreach (DataRow dataRow in dataDefectFineData.Rows)
                {
                    // The write loop runs only after the whole table has passed validation.
                    if (dataRow.RowState == DataRowState.Added)//新增 insert
                    {
                        // DisplayNo is passed as the cell's text with no default, so a blank cell
                        // is sent as an empty string. CreateTime and UpdateTime use sysdate.
                        string strSql = @"INSERT INTO TP_MST_DefectFine (DefectFineCode,DisplayNo,Remarks,AccountID,ValueFlag,CreateTime,UpdateTime,UpdateUserID,CreateUserID) 
                                          VALUES (:DefectFineCode,:DisplayNo,:Remarks,:AccountID,:ValueFlag,sysdate,sysdate,:UpdateUserID,:CreateUserID)";
                        OracleParameter[] inputParam = new OracleParameter[] 
						{
							new OracleParameter(":DefectFineCode",dataRow["DefectFineCode"].ToString()),
							new OracleParameter(":DisplayNo",dataRow["DisplayNo"].ToString()),
							new OracleParameter(":Remarks",dataRow["Remarks"].ToString()),
                            new OracleParameter(":AccountID",  sUserInfo.AccountID),
							new OracleParameter(":ValueFlag",dataRow["ValueFlag"].ToString()),
							new OracleParameter(":UpdateUserID", sUserInfo.UserID),
							new OracleParameter(":CreateUserID", sUserInfo.UserID)
						};
                        dbTransaction.ExecuteNonQuery(strSql, inputParam);   //新增
                    }
                    else if (dataRow.RowState == DataRowState.Modified) //修改 update
                    {
                        // UpdateTime here is the application's DateTime.Now, not sysdate, so
                        // inserts and edits are stamped from different clocks.
                        string strSql = @"UPDATE TP_MST_DefectFine SET  DefectFineCode = :DefectFineCode, DisplayNo = :DisplayNo, Remarks = :Remarks, AccountID = :AccountID, ValueFlag = :ValueFlag, UpdateUserID = :UpdateUserID, UpdateTime = :UpdateTime WHERE DefectFineID = :DefectFineID";
                        OracleParameter[] inputParam = new OracleParameter[] 
						{
							new OracleParameter(":DefectFineCode",dataRow["DefectFineCode"].ToString()),
							new OracleParameter(":DisplayNo",dataRow["DisplayNo"].ToString()),
							new OracleParameter(":Remarks",dataRow["Remarks"].ToString()),
                            new OracleParameter(":AccountID",  sUserInfo.AccountID),
							new OracleParameter(":ValueFlag",dataRow["ValueFlag"].ToString()),
							new OracleParameter(":UpdateUserID", sUserInfo.UserID),
							new OracleParameter(":UpdateTime", DateTime.Now),
                            new OracleParameter(":DefectFineID",dataRow["DefectFineID"].ToString())
						};
                        dbTransaction.ExecuteNonQuery(strSql, inputParam);   //修改
                    }
                    else if (dataRow.RowState == DataRowState.Deleted)//删除 delete
                    {
                        // DefectFineID is read from the Original version because a Deleted row
                        // exposes no current values.
                        string strSql = @"DELETE TP_MST_DefectFine  WHERE DefectFineID = :DefectFineID";
                        OracleParameter[] inputParam = new OracleParameter[] 
						{
                             new OracleParameter(":DefectFineID", dataRow["DefectFineID", DataRowVersion.Original].ToString())
						};
                        dbTransaction.ExecuteNonQuery(strSql, inputParam);   //删除
                    }
                }

                //提交事务
                dbTransaction.Commit();
                // Disconnect runs after Commit; the finally block repeats it only if ConnState is
                // still Open.
                dbTransaction.Disconnect();
                return returnCode;
            }
            catch (Exception ex)
            {
                //回滚并断开连接
                if (dbTransaction.ConnState == ConnectionState.Open)
                {
                    // Rollback runs only on an open connection; otherwise the exception is
                    // rethrown without it.
                    dbTransaction.Rollback();
                    dbTransaction.Disconnect();
                }
                // Callers receive the exception, not a return code.
                throw ex;//抛出异常
            }
            finally
            {
                //确保断开
                if (dbTransaction.ConnState == ConnectionState.Open)
                    dbTransaction.Disconnect();
            }
        }

        /// <summary>
        /// DefectDeduction信息维护数据保存到数据库中
        /// </summary>
        /// <param name="dataDefectDeduction">缺陷扣分数据</param>
        /// <param name="sUserInfo">用户信息</param>
        /// <returns>1：编码重复；2：成功；3：没有要更新的数据</returns>
        public static Int32 SaveDefectDeduction(DataTable dataDefectDeduction, SUserInfo sUserInfo)
        {
            // Follows SaveDefectFineData for TP_MST_DefectDeduction, with DefectDeductionNum as
            // the per-account code and DefectDeductionID as the row key; the return codes are the
            // same 1, 2 and 3.
            IDBTransaction dbTransaction = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                // An empty or null table returns 3 without connecting.
                if (dataDefectDeduction == null || dataDefectDeduction.Rows.Count <= 0)
                {
                    return 3;     // 3、没有要更新的数据;
                }
                Int32 returnCode = 2;
                //连接对象并开启事务,Exception在内部处理
                dbTransaction.Connect();

                #region 判断要新增的数据是否有重复的
                // Duplicate checks for all Added and Modified rows come before any INSERT, UPDATE
                // or DELETE, so a failed check writes nothing.
                foreach (DataRow dataRow in dataDefectDeduction.Rows)
                {
                    if (dataRow.RowState == DataRowState.Added)
                    {
                        // A new DefectDeductionNum already stored for the account fails the batch.
                        string strSql = "SELECT Count(*) FROM TP_MST_DefectDeduction WHERE AccountID = :AccountID and DefectDeductionNum =:DefectDeductionNum ";
                        OracleParameter[] inputParam = new OracleParameter[] 
						{
							new OracleParameter(":AccountID",  sUserInfo.AccountID),
                            new OracleParameter(":DefectDeductionNum",dataRow["DefectDeductionNum"].ToString()),
						};
                        string intRecordsCount = dbTransaction.GetSqlResultToStr(strSql, inputParam);
                        // The new row also fails if IsRepeatedInBatch returns true for its
                        // DefectDeductionNum in dataDefectDeduction.
                        if (!(0.ToString().Equals(intRecordsCount)) || IsRepeatedInBatch(dataDefectDeduction, dataRow, "DefectDeductionNum"))
                        {
                            returnCode = 1;  // 1、验证没通过数据库中已经存在的此字段值;
                            break;
                        }
                    }
                    else if (dataRow.RowState == DataRowState.Modified)
                    {
                        // The <> on DefectDeductionID lets a row keep its own number; only another
                        // record with the same number under this AccountID counts as a clash.
                        string strSql = "SELECT Count(*) FROM TP_MST_DefectDeduction WHERE AccountID = :AccountID and DefectDeductionNum = :DefectDeductionNum and DefectDeductionID <> :DefectDeductionID";
                        OracleParameter[] inputParam = new OracleParameter[] 
						{
							new OracleParameter(":AccountID",  sUserInfo.AccountID),
                            new OracleParameter(":DefectDeductionNum",dataRow["DefectDeductionNum"]),
                            new OracleParameter(":DefectDeductionID", dataRow["DefectDeductionID"])
						};
                        string intRecordsCount = dbTransaction.GetSqlResultToStr(strSql, inputParam);
                        // Any count text other than "0" aborts the pass.
                        if (!(0.ToString().Equals(intRecordsCount)))
                        {
                            returnCode = 1;  // 1、验证没通过数据库中已经存在的此字段值;
                            break;
                        }
                    }
                }

                //// 如果出现重复则回滚并返回相应Code
                if (returnCode == 1)
                {
                    // Rolling back before any write and returning 1 leaves the table exactly as it
                    // was.
                    dbTransaction.Rollback();
                    dbTransaction.Disconnect();
                    return returnCode;
                }
                #endregion

                //开始数据库操作
                foreach (DataRow dataRow in dataDefectDeduction.Rows)
                {
                    // Each row is dispatched by its RowState; Unchanged rows are skipped.
                    if (dataRow.RowState == DataRowState.Added)//新增 insert
                    {
                        // Both timestamps come from sysdate, and CreateUserID and UpdateUserID
                        // both come from sUserInfo.UserID.
                        string strSql = @"INSERT INTO TP_MST_DefectDeduction (DefectDeductionNum,DisplayNo,Remarks,AccountID,ValueFlag,CreateTime,UpdateTime,UpdateUserID,CreateUserID) 
                                          VALUES (:DefectDeductionNum,:DisplayNo,:Remarks,:AccountID,:ValueFlag,sysdate,sysdate,:UpdateUserID,:CreateUserID)";
                        OracleParameter[] inputParam = new OracleParameter[] 
						{
							new OracleParameter(":DefectDeductionNum",dataRow["DefectDeductionNum"].ToString()),
							new OracleParameter(":DisplayNo",dataRow["DisplayNo"].ToString()),
							new OracleParameter(":Remarks",dataRow["Remarks"].ToString()),
                            new OracleParameter(":AccountID",  sUserInfo.AccountID),
							new OracleParameter(":ValueFlag",dataRow["ValueFlag"].ToString()),
							new OracleParameter(":UpdateUserID", sUserInfo.UserID),
							new OracleParameter(":CreateUserID", sUserInfo.UserID)
						};
                        dbTransaction.ExecuteNonQuery(strSql, inputParam);   //新增
                    }
                    else if (dataRow.RowState == DataRowState.Modified) //修改 update
                    {
                        // AccountID is rewritten from sUserInfo, so a saved edit ends up under the
                        // caller's account.
                        string strSql = @"UPDATE TP_MST_DefectDeduction SET  DefectDeductionNum = :DefectDeductionNum, DisplayNo = :DisplayNo, Remarks = :Remarks, AccountID = :AccountID, ValueFlag = :ValueFlag, UpdateUserID = :UpdateUserID, UpdateTime = :UpdateTime WHERE DefectDeductionID = :DefectDeductionID";
                        OracleParameter[] inputParam = new OracleParameter[] 
						{
							new OracleParameter(":DefectDeductionNum",dataRow["DefectDeductionNum"].ToString()),
							new OracleParameter(":DisplayNo",dataRow["DisplayNo"].ToString()),
							new OracleParameter(":Remarks",dataRow["Remarks"].ToString()),
                            new OracleParameter(":AccountID",  sUserInfo.AccountID),
							new OracleParameter(":ValueFlag",dataRow["ValueFlag"].ToString()),
							new OracleParameter(":UpdateUserID", sUserInfo.UserID),
							new OracleParameter(":UpdateTime", DateTime.Now),
                            new OracleParameter(":DefectDeductionID",dataRow["DefectDeductionID"].ToString())
						};
                        dbTransaction.ExecuteNonQuery(strSql, inputParam);   //修改
                    }
                    else if (dataRow.RowState == DataRowState.Deleted)//删除 delete
                    {
                        // The key comes from DataRowVersion.Original, the only version a Deleted
                        // row still holds.
                        string strSql = @"DELETE TP_MST_DefectDeduction  WHERE DefectDeductionID = :DefectDeductionID";
                        OracleParameter[] inputParam = new OracleParameter[] 
						{
                             new OracleParameter(":DefectDeductionID", dataRow["DefectDeductionID", DataRowVersion.Original].ToString())
						};
                        dbTransaction.ExecuteNonQuery(strSql, inputParam);   //删除
                    }
                }

                //提交事务
                dbTransaction.Commit();
                // After Commit the connection is closed, and returnCode is 2.
                dbTransaction.Disconnect();
                return returnCode;
            }
            catch (Exception ex)
            {
                //回滚并断开连接
                if (dbTransaction.ConnState == ConnectionState.Open)
                {
                    // A rollback only happens while the connection is still Open.
                    dbTransaction.Rollback();
                    dbTransaction.Disconnect();
                }
                // The exception propagates to the caller after the rollback.
                throw ex;//抛出异常
            }
            finally
            {
                //确保断开
                if (dbTransaction.ConnState == ConnectionState.Open)
                    dbTransaction.Disconnect();
            }
        }

        /// <summary>
        /// 绑定缺陷与扣罚的关系
        /// </summary>
        /// <param name="dataDefectFineRelation">缺陷与扣罚关系</param>
        /// <param name="dataDefectDeductionRelation">缺陷与扣分关系</param>
        /// <param name="sUserInfo">用户信息</param>
        /// <returns>删除的原有关系行数</returns>
        public static Int32 SaveDefectRelation(DataTable dataDefectFineRelation, DataTable dataDefectDeductionRelation, SUserInfo sUserInfo)
        {
            // Unlike the three saves above, this one has no empty-input return: it always
            // connects, clears both relation tables and rebuilds them. All of this runs in one
            // transaction, so a failure rolls back to the old rows.
            IDBTransaction dbTransaction = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                // returnCode adds up only what ExecuteNonQuery returns for the two deletes; the
                // inserts below do not add to it. For example, 4 from the first delete plus 6 from
                // the second returns 10.
                Int32 returnCode = 0;
                //连接对象并开启事务,Exception在内部处理
                dbTransaction.Connect();

                // There is no WHERE clause, so every row of TP_MST_DefectFineRelation is removed,
                // whatever the input contains, before the supplied rows are written back.
                string strSql = "delete from TP_MST_DefectFineRelation";
                returnCode = returnCode + dbTransaction.ExecuteNonQuery(strSql);

                // The deduction relation table is cleared the same way before any inserts.
                strSql = "delete from TP_MST_DefectDeductionRelation";
                returnCode = returnCode + dbTransaction.ExecuteNonQuery(strSql);

                //开始数据库操作
                foreach (DataRow dataRow in dataDefectFineRelation.Rows)
                {
                    // Rows marked Deleted are not reinserted. Unchanged, Added and Modified rows
                    // are all written back, since the table was just emptied.
                    if (dataRow.RowState != DataRowState.Deleted)
                    {
                        // The inserts share this transaction, so this lookup sees pairs inserted
                        // earlier in the loop. Two input rows with DefectID 5 and DefectFineID 7
                        // produce one stored row, and the second is skipped.
                        strSql = "select 1 from TP_MST_DefectFineRelation where DefectID=:DefectID and DefectFineID=:DefectFineID";
                        OracleParameter[] inputParam = new OracleParameter[] 
						{
							new OracleParameter(":DefectID",  dataRow["DefectID"].ToString()),
                            new OracleParameter(":DefectFineID",  dataRow["DefectFineID"].ToString())
						};
                        DataSet ds = dbTransaction.GetSqlResultToDs(strSql, inputParam);
                        // When GetSqlResultToDs returns null, the row is skipped without an
                        // insert.
                        if (ds != null && ds.Tables[0].Rows.Count == 0)
                        {
                            //查询结果为空，说明不存在该行数据，进行插入操作
                            strSql = @"INSERT INTO TP_MST_DefectFineRelation (DefectID,DefectFineID,UpdateUserID,CreateUserID) 
                                          VALUES (:DefectID,:DefectFineID,:UpdateUserID,:CreateUserID)";
                            inputParam = new OracleParameter[] 
						    {
							    new OracleParameter(":DefectID",  dataRow["DefectID"].ToString()),
                                new OracleParameter(":DefectFineID",  dataRow["DefectFineID"].ToString()),
							    new OracleParameter(":UpdateUserID", sUserInfo.UserID),
							    new OracleParameter(":CreateUserID", sUserInfo.UserID)
						    };
                            dbTransaction.ExecuteNonQuery(strSql, inputParam);   //新增
                        }
                    }
                }

                // The deduction links are rebuilt the same way after the fine links. A null
                // dataDefectFineRelation or dataDefectDeductionRelation throws inside the try, so
                // the catch rolls back both deletes.
                foreach (DataRow dataRow in dataDefectDeductionRelation.Rows)
                {
                    if (dataRow.RowState != DataRowState.Deleted)
                    {
                        // The pair of DefectID and DefectDeductionID is checked for an existing
                        // row before inserting.
                        strSql = "select 1 from TP_MST_DefectDeductionRelation where DefectID=:DefectID and DefectDeductionID=:DefectDeductionID";
                        OracleParameter[] inputParam = new OracleParameter[] 
						{
							new OracleParameter(":DefectID",  dataRow["DefectID"].ToString()),
                            new OracleParameter(":DefectDeductionID",  dataRow["DefectDeductionID"].ToString())
						};
                        DataSet ds = dbTransaction.GetSqlResultToDs(strSql, inputParam);
                        // An empty result means the pair is not yet stored in this transaction.
                        if (ds != null && ds.Tables[0].Rows.Count == 0)
                        {
                            //查询结果为空，说明不存在该行数据，进行插入操作
                            strSql = @"INSERT INTO TP_MST_DefectDeductionRelation (DefectID,DefectDeductionID,UpdateUserID,CreateUserID) 
                                          VALUES (:DefectID,:DefectDeductionID,:UpdateUserID,:CreateUserID)";
                            inputParam = new OracleParameter[] 
						    {
							    new OracleParameter(":DefectID",  dataRow["DefectID"].ToString()),
                                new OracleParameter(":DefectDeductionID",  dataRow["DefectDeductionID"].ToString()),
							    new OracleParameter(":UpdateUserID", sUserInfo.UserID),
							    new OracleParameter(":CreateUserID", sUserInfo.UserID)
						    };
                            dbTransaction.ExecuteNonQuery(strSql, inputParam);   //新增
                        }
                    }
                }


                //提交事务
                dbTransaction.Commit();
                // Commit makes the deletes and the reinserted rows take effect together.
                dbTransaction.Disconnect();
                // The returned value counts the removed relation rows, not the rows inserted.
                return returnCode;
            }
            catch (Exception ex)
            {
                //回滚并断开连接
                if (dbTransaction.ConnState == ConnectionState.Open)
                {
                    // Rolling back here also undoes both full-table deletes.
                    dbTransaction.Rollback();
                    dbTransaction.Disconnect();
                }
                // The exception is rethrown to the caller after the rollback.
                throw ex;//抛出异常
            }
            finally
            {
                //确保断开
                if (dbTransaction.ConnState == ConnectionState.Open)
                    dbTransaction.Disconnect();
            }
        }
    }
}
