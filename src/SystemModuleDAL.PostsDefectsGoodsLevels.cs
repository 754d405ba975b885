/*
 * Saves edited master-data grids to Oracle. Each public method takes a DataTable whose row states
 * mark pending changes, and applies them to one table inside a single transaction limited to the
 * caller's AccountID. The post, defect and tool-type savers follow one pattern: connect, check new
 * and edited rows for code collisions, roll back and return 1 on the first collision, and
 * otherwise write the Added, Modified and Deleted rows, commit and return 2, or return 3 for a
 * null table. The goods-level saver sends an UPDATE for every row and returns 2, while the staff
 * saver links staff to a user or unlinks them and returns the count of affected rows. On any
 * exception the method rolls back the open transaction and rethrows to the caller.
 */
using System;
using Brisalin.IBOSS.PRD.Service.DataModels;
using System.Data;
using Brisalin.IBOSS.PRD.Basics.DataAccess;
using Oracle.DataAccess.Client;
namespace Brisalin.IBOSS.PRD.Service.SystemModuleLogic
{
    public partial class SystemModuleDAL
    {
        /// <summary>
        /// 岗位资料保存sql
        /// </summary>
        /// <param name="datatPostData"></param>
        /// <param name="sUserInfo"></param>
        /// <returns></returns>
        public static int SavePostData(DataTable datatPostData, SUserInfo sUserInfo)
        {
            // The count query's result arrives as text, so this zero is compared through its
            // string form "0". For example, a stored count of 1 comes back as "1", does not match,
            // and marks the row as a duplicate.
            const int NO_REPEAT = 0;
            // The transaction object is created before the try so the catch can inspect its
            // connection state. No connection is opened until Connect is called below.
            IDBTransaction pIDBTrans = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                // A null table returns 3 before Connect is called, so this path needs no rollback
                // or disconnect.
                if (datatPostData == null)
                {
                    return 3;
                }
                // 2 is the success code returned after commit. The only other value it can take is
                // 1, set when a duplicate code is found.
                int returnCode = 2;
                // The checks and the writes both run on this one connection, so they share a
                // single transaction.
                pIDBTrans.Connect();              
                // Every uniqueness check runs before any write, so a duplicate code leaves the
                // database untouched. The check compares against stored rows and against the
                // other rows in the same table.
                foreach (DataRow drow in datatPostData.Rows)
                {
                    // Only new and edited rows are checked. Deleted rows cannot cause a code
                    // collision, and Unchanged rows are skipped in both loops.
                    if (drow.RowState == DataRowState.Added)
                    {
                        // A new row has no stored PostID yet, so any stored post in the same
                        // account with the same code counts as a collision.
                        string strSql = @"SELECT Count(*) FROM TP_MST_Post WHERE AccountID = :AccountID and PostCode =:PostCode ";
                        OracleParameter[] param = new OracleParameter[]
                            {                                                                            
                                    new OracleParameter(":AccountID",sUserInfo.AccountID),
                                    new OracleParameter(":PostCode",drow["PostCode"].ToString()),
                            };
                        string strRepetition = pIDBTrans.GetSqlResultToStr(strSql, param);
                        // A new row is rejected when the database already holds its code, or when
                        // IsRepeatedInBatch reports a match on the PostCode column for this row
                        // within the table.
                        if (!NO_REPEAT.ToString().Equals(strRepetition) || IsRepeatedInBatch(datatPostData, drow, "PostCode"))
                        {
                            returnCode = 1;
                            // The scan stops at the first collision. Later rows are not examined
                            // because the whole save is abandoned.
                            break;
                        }                        
                    }
                    else if (drow.RowState == DataRowState.Modified)
                    {
                        // An edited row may keep its own code, so the row's own PostID is left out
                        // of the count. Only a different post in the account with the same code is
                        // counted.
                        string strSql1 = @"SELECT Count(*) FROM TP_MST_Post WHERE AccountID = :AccountID and PostCode = :PostCode and PostID <> :PostID";
                        OracleParameter[] param = new OracleParameter[]
                           {
                               new OracleParameter(":AccountID",sUserInfo.AccountID),
                                   new OracleParameter(":PostCode",drow["PostCode"]),
                                    new OracleParameter(":PostID",drow["PostID"]), 
                           };
                        string strRepetition = pIDBTrans.GetSqlResultToStr(strSql1, param);
                        // Here only stored rows are consulted, through the count returned above.
                        if (!NO_REPEAT.ToString().Equals(strRepetition))
                        {
                            returnCode = 1;
                            break;
                        }
                    }
                }
                // 判断是否重复
                if (returnCode == 1)
                {
                    // Nothing has been written yet, but the connection is open, so it is rolled
                    // back and closed before 1 is returned to report the duplicate.
                    pIDBTrans.Rollback();
                    pIDBTrans.Disconnect();
                    return returnCode;
                }                
                // 修改DB的函数                
                foreach (DataRow drow in datatPostData.Rows)
                {
                    // All three row states are handled in one loop, so inserts, updates and
                    // deletes are applied in table row order within the same transaction.
                    if (drow.RowState == DataRowState.Added)
                    {
                        // CreateTime and UpdateTime both take the database's sysdate, and both
                        // user columns are set to the caller's UserID. PostID is not part of the
                        // insert.
                        string strSql = @"INSERT INTO TP_MST_Post (PostCode,PostName,Remarks,AccountID,ValueFlag,CreateTime,UpdateTime,UpdateUserID,CreateUserID) VALUES (:PostCode,:PostName,:Remarks,:AccountID,:ValueFlag,sysdate,sysdate,:UpdateUserID,:CreateUserID)";
                        // Each cell goes through ToString, so a DBNull cell is bound as an empty
                        // string rather than as a typed null.
                        OracleParameter[] param = new OracleParameter[]
                            {
                                    new OracleParameter(":PostCode",drow["PostCode"].ToString()),
									new OracleParameter(":PostName",drow["PostName"].ToString()),
									new OracleParameter(":Remarks",drow["Remarks"].ToString()),
									new OracleParameter(":AccountID",sUserInfo.AccountID),
									new OracleParameter(":ValueFlag",drow["ValueFlag"].ToString()),
									new OracleParameter(":UpdateUserID",sUserInfo.UserID),
									new OracleParameter(":CreateUserID",sUserInfo.UserID)
                            };
                        pIDBTrans.ExecuteNonQuery(strSql, param);

                    }
                    else if (drow.RowState == DataRowState.Modified)
                    {
                        // The WHERE clause repeats the account filter, so only a PostID inside the
                        // caller's account is changed. UpdateTime here comes from the application
                        // clock through DateTime.Now, not from sysdate as in the insert.
                        string strSql = @"UPDATE TP_MST_Post SET  PostCode = :PostCode, PostName = :PostName, Remarks = :Remarks, AccountID = :AccountID, ValueFlag = :ValueFlag, UpdateUserID = :UpdateUserID, UpdateTime = :UpdateTime WHERE PostID = :PostID AND AccountID = :pAccountID";
                        OracleParameter[] param = new OracleParameter[]
                            {
                                    new OracleParameter(":PostCode",drow["PostCode"].ToString()),
									new OracleParameter(":PostName",drow["PostName"].ToString()),
									new OracleParameter(":Remarks",drow["Remarks"].ToString()),
									new OracleParameter(":AccountID",sUserInfo.AccountID),
									new OracleParameter(":ValueFlag",drow["ValueFlag"].ToString()),
									new OracleParameter(":UpdateUserID",sUserInfo.UserID),
									new OracleParameter(":UpdateTime",DateTime.Now),
                                    new OracleParameter(":PostID",drow["PostID"].ToString()),
                                    new OracleParameter(":pAccountID",sUserInfo.AccountID)
                            };
                        // The affected-row count returned by ExecuteNonQuery is not checked, so
                        // returnCode stays 2 whatever this update matched.
                        pIDBTrans.ExecuteNonQuery(strSql, param);
                    }
                    else if (drow.RowState == DataRowState.Deleted)
                    {

                        // The current values of a Deleted row cannot be read, so the key is taken
                        // from the Original version recorded before the deletion.
                        string strSql = @"DELETE TP_MST_Post  WHERE PostID = :PostID AND AccountID = :AccountID";
                        OracleParameter[] param = new OracleParameter[]
                            {
                                   
                                    new OracleParameter(":PostID",drow["PostID",DataRowVersion.Original].ToString()),
                                    new OracleParameter(":AccountID",sUserInfo.AccountID)
                            };
                        pIDBTrans.ExecuteNonQuery(strSql, param);
                    }
                }
                // Commit is reached only after every row has been written without an exception. At
                // this point returnCode is still 2.
                pIDBTrans.Commit();
                pIDBTrans.Disconnect();
                return returnCode;
            }
            catch (Exception ex)
            {
                // If Connect itself failed, the connection is not open and there is nothing to
                // roll back. Only an open connection is rolled back and closed.
                if (pIDBTrans.ConnState == System.Data.ConnectionState.Open)
                {
                    pIDBTrans.Rollback();
                    pIDBTrans.Disconnect();
                }
                // The exception is rethrown after cleanup, so the caller sees the failure as an
                // exception rather than as a return code.
                throw ex;
            }
        }

        /// <summary>
        /// 不良项目资料保存sql
        /// </summary>
        /// <param name="dataDefectData"></param>
        /// <param name="sUserInfo"></param>
        /// <returns></returns>
        public static int SaveDefectData(DataTable dataDefectData, SUserInfo sUserInfo)
        {
            // Same sentinel as in SavePostData: the textual count is matched against "0".
            const int NO_REPEAT = 0;
            IDBTransaction pIDBTrans = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                // A null table returns 3 before any connection is opened.
                if (dataDefectData == null)
                {
                    return 3;
                }
                int returnCode = 2;
                pIDBTrans.Connect();
                // This first pass only reads. Each new or edited defect is checked for a code
                // collision before any row is written.
                foreach (DataRow drow in dataDefectData.Rows)
                {
                    if (drow.RowState == DataRowState.Added)
                    {
                        string strSql = @"SELECT Count(*) FROM TP_MST_Defect WHERE AccountID = :AccountID and DefectCode =:DefectCode ";
                        OracleParameter[] param = new OracleParameter[]
                            {                                                                            
                                    new OracleParameter(":AccountID",sUserInfo.AccountID),
                                    new OracleParameter(":DefectCode",drow["DefectCode"].ToString()),
                            };
                        string strRepetition = pIDBTrans.GetSqlResultToStr(strSql, param);
                        // For a new defect, either a stored match in the account or a match that
                        // IsRepeatedInBatch reports on the DefectCode column sets code 1.
                        if (!NO_REPEAT.ToString().Equals(strRepetition) || IsRepeatedInBatch(dataDefectData, drow, "DefectCode"))
                        {
                            returnCode = 1;
                            break;
                        }
                        
                    }
                    else if (drow.RowState == DataRowState.Modified)
                    {
                        // The defect's own DefectID is left out of the count, so saving an edited
                        // row under its unchanged code is not reported as a duplicate.
                        string strSql1 = @"SELECT Count(*) FROM TP_MST_Defect WHERE AccountID = :AccountID and DefectCode = :DefectCode and DefectID <> :DefectID";
                        OracleParameter[] param = new OracleParameter[]
                           {
                               new OracleParameter(":AccountID",sUserInfo.AccountID),
                                   new OracleParameter(":DefectCode",drow["DefectCode"]),
                                    new OracleParameter(":DefectID",drow["DefectID"]), 
                           };
                        string strRepetition = pIDBTrans.GetSqlResultToStr(strSql1, param);
                        if (!NO_REPEAT.ToString().Equals(strRepetition))
                        {
                            returnCode = 1;
                            break;
                        }
                    }                    
                }
                // 判断是否重复
                if (returnCode == 1)
                {
                    // No writes have been made. The transaction is rolled back and closed, and the
                    // caller receives 1.
                    pIDBTrans.Rollback();
                    pIDBTrans.Disconnect();
                    return returnCode;
                }
                // 修改DB的函数                
                foreach (DataRow drow in dataDefectData.Rows)
                {
                    if (drow.RowState == DataRowState.Added)
                    {
                        // Besides the fields it shares with posts, a defect row carries DisplayNo
                        // and DefectTypeID. DisplayNo is bound as the raw cell value instead of
                        // its ToString text.
                        string strSql = @"INSERT INTO TP_MST_Defect(DefectCode,DefectName,DisplayNo,Remarks,AccountID,ValueFlag,CreateTime,UpdateTime,UpdateUserID,CreateUserID,DefectTypeID) VALUES (:DefectCode,:DefectName,:DisplayNo,:Remarks,:AccountID,:ValueFlag,sysdate,sysdate,:UpdateUserID,:CreateUserID,:DefectTypeID)";
                        OracleParameter[] param = new OracleParameter[]
                            {
                                    new OracleParameter(":DefectCode",drow["DefectCode"].ToString()),
									new OracleParameter(":DefectName",drow["DefectName"].ToString()),
                                    new OracleParameter(":DisplayNo",drow["DisplayNo"]),
									new OracleParameter(":Remarks",drow["Remarks"].ToString()),
									new OracleParameter(":AccountID",sUserInfo.AccountID),
									new OracleParameter(":ValueFlag",drow["ValueFlag"].ToString()),									
									new OracleParameter(":UpdateUserID",sUserInfo.UserID),
									new OracleParameter(":CreateUserID",sUserInfo.UserID),
                                    new OracleParameter(":DefectTypeID",drow["DefectTypeID"].ToString())                                    
							};
                        // The affected-row count of the insert is not used.
                        pIDBTrans.ExecuteNonQuery(strSql, param);

                    }
                    else if (drow.RowState == DataRowState.Modified)
                    {
                        // The update rewrites every editable column, including DisplayNo and
                        // DefectTypeID, and is limited to the caller's account through pAccountID.
                        string strSql = @"UPDATE TP_MST_Defect SET  DefectCode = :DefectCode, DefectName = :DefectName, DisplayNo = :DisplayNo, Remarks = :Remarks, AccountID = :AccountID, ValueFlag = :ValueFlag, UpdateUserID = :UpdateUserID, UpdateTime = :UpdateTime, DefectTypeID = :DefectTypeID WHERE DefectID = :DefectID AND AccountID = :pAccountID";
                        OracleParameter[] param = new OracleParameter[]
                            {
                                    new OracleParameter(":DefectCode",drow["DefectCode"].ToString()),
									new OracleParameter(":DefectName",drow["DefectName"].ToString()),
                                    new OracleParameter(":DisplayNo",drow["DisplayNo"]),
									new OracleParameter(":Remarks",drow["Remarks"].ToString()),
									new OracleParameter(":AccountID",sUserInfo.AccountID),
									new OracleParameter(":ValueFlag",drow["ValueFlag"].ToString()),									
									new OracleParameter(":UpdateUserID",sUserInfo.UserID),
									new OracleParameter(":UpdateTime",DateTime.Now),
                                    new OracleParameter(":DefectID",drow["DefectID"].ToString()),
                                    new OracleParameter(":DefectTypeID",drow["DefectTypeID"].ToString()),
                                    new OracleParameter(":pAccountID",sUserInfo.AccountID)
                                                                        
                            };
                        // As with posts, the number of rows updated does not change the return
                        // code.
                        pIDBTrans.ExecuteNonQuery(strSql, param);
                    }
                    else if (drow.RowState == DataRowState.Deleted)
                    {

                        // The key is read from the Original version because a deleted row's
                        // current values cannot be accessed.
                        string strSql = @"DELETE TP_MST_Defect  WHERE DefectID = :DefectID AND AccountID = :AccountID";
                        OracleParameter[] param = new OracleParameter[]
                            {
                                   
                                    new OracleParameter(":DefectID",drow["DefectID",DataRowVersion.Original].ToString()),
                                    new OracleParameter(":AccountID",sUserInfo.AccountID)
                            };
                        pIDBTrans.ExecuteNonQuery(strSql, param);
                    }
                }
                // The commit covers every insert, update and delete made in the loop above. The
                // method returns 2.
                pIDBTrans.Commit();
                pIDBTrans.Disconnect();
                return returnCode;
            }
            catch (Exception ex)
            {
                // Rollback and disconnect run only when the connection reached the open state
                // before the failure.
                if (pIDBTrans.ConnState == System.Data.ConnectionState.Open)
                {
                    pIDBTrans.Rollback();
                    pIDBTrans.Disconnect();
                }
                throw ex;
            }
        }

        /// <summary>
        /// 治工具类型资料保存
        /// </summary>
        /// <param name="datatGMouldTypeData"></param>
        /// <param name="sUserInfo"></param>
        /// <returns></returns>
        public static int SavetGMouldTypeData(DataTable datatGMouldTypeData, SUserInfo sUserInfo)
        {
            // The textual count from each check is compared with "0", as in the other savers.
            const int NO_REPEAT = 0;
            IDBTransaction pIDBTrans = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                // A null table returns 3 without connecting. The finally block below still runs,
                // but finds no open connection.
                if (datatGMouldTypeData == null)
                {
                    return 3;
                }
                int returnCode = 2;
                pIDBTrans.Connect();              
                foreach (DataRow drow in datatGMouldTypeData.Rows)
                {
                    if (drow.RowState == DataRowState.Added)
                    {
                        // A new tool-type code must not already exist anywhere in the caller's
                        // account.
                        string strSql = @"SELECT Count(*) FROM TP_MST_GMouldType WHERE AccountID = :AccountID and GMouldTypeCode =:GMouldTypeCode ";
                        OracleParameter[] param = new OracleParameter[]
                            {                                                                            
                                    new OracleParameter(":AccountID",sUserInfo.AccountID),
                                    new OracleParameter(":GMouldTypeCode",drow["GMouldTypeCode"].ToString()),
                            };
                        string strRepetition = pIDBTrans.GetSqlResultToStr(strSql, param);
                        // The stored count and IsRepeatedInBatch on the GMouldTypeCode column are
                        // both consulted for a new row. Either one sets code 1.
                        if (!NO_REPEAT.ToString().Equals(strRepetition) || IsRepeatedInBatch(datatGMouldTypeData, drow, "GMouldTypeCode"))
                        {
                            returnCode = 1;
                            break;
                        }                        
                    }
                    else if (drow.RowState == DataRowState.Modified)
                    {
                        // The row's own GMouldTypeID is left out, so an edited row that keeps its
                        // code passes the check.
                        string strSql1 = @"SELECT Count(*) FROM TP_MST_GMouldType WHERE AccountID = :AccountID and GMouldTypeCode = :GMouldTypeCode and GMouldTypeID <> :GMouldTypeID";
                        OracleParameter[] param = new OracleParameter[]
                           {
                               new OracleParameter(":AccountID",sUserInfo.AccountID),
                                   new OracleParameter(":GMouldTypeCode",drow["GMouldTypeCode"]),
                                    new OracleParameter(":GMouldTypeID",drow["GMouldTypeID"]), 
                           };
                        string strRepetition = pIDBTrans.GetSqlResultToStr(strSql1, param);
                        if (!NO_REPEAT.ToString().Equals(strRepetition))
                        {
                            returnCode = 1;
                            break;
                        }
                    }                    
                }
                // 判断是否重复
                if (returnCode == 1)
                {
                    // The transaction is rolled back and closed with nothing written, and 1 is
                    // returned. The finally block then sees no open connection.
                    pIDBTrans.Rollback();
                    pIDBTrans.Disconnect();
                    return returnCode;
                }
                // 修改DB的函数                
                foreach (DataRow drow in datatGMouldTypeData.Rows)
                {
                    if (drow.RowState == DataRowState.Added)
                    {
                        // Unlike the other two tables, this insert also carries CanManyTimes,
                        // which is converted before binding.
                        string strSql = @"INSERT INTO TP_MST_GMouldType (GMouldTypeCode,GMouldTypeName,CanManyTimes,Remarks,AccountID,ValueFlag,CreateTime,UpdateTime,UpdateUserID,CreateUserID) VALUES (:GMouldTypeCode,:GMouldTypeName,:CanManyTimes,:Remarks,:AccountID,:ValueFlag,sysdate,sysdate,:UpdateUserID,:CreateUserID)";
                        OracleParameter[] param = new OracleParameter[]
                            {
                                    new OracleParameter(":GMouldTypeCode",drow["GMouldTypeCode"].ToString()),
									new OracleParameter(":GMouldTypeName",drow["GMouldTypeName"].ToString()),
                                    new OracleParameter(":CanManyTimes",(drow["CanManyTimes"].ToString()=="True" ? "1" : drow["CanManyTimes"].ToString()=="False" ? "0" : drow["CanManyTimes"].ToString())),
									new OracleParameter(":Remarks",drow["Remarks"].ToString()),
									new OracleParameter(":AccountID",sUserInfo.AccountID),
									new OracleParameter(":ValueFlag",drow["ValueFlag"].ToString()),
									new OracleParameter(":UpdateUserID",sUserInfo.UserID),
									new OracleParameter(":CreateUserID",sUserInfo.UserID)
                            };
                        pIDBTrans.ExecuteNonQuery(strSql, param);

                    }
                    else if (drow.RowState == DataRowState.Modified)
                    {
                        // The update applies the same CanManyTimes conversion as the insert, so
                        // both paths store the flag in the same form.
                        string strSql = @"UPDATE TP_MST_GMouldType SET  GMouldTypeCode = :GMouldTypeCode, GMouldTypeName = :GMouldTypeName, CanManyTimes = :CanManyTimes, Remarks = :Remarks, AccountID = :AccountID, ValueFlag = :ValueFlag, UpdateUserID = :UpdateUserID, UpdateTime = :UpdateTime WHERE GMouldTypeID = :GMouldTypeID AND AccountID = :pAccountID";
                        OracleParameter[] param = new OracleParameter[]
                            {
                                    new OracleParameter(":GMouldTypeCode",drow["GMouldTypeCode"].ToString()),
									new OracleParameter(":GMouldTypeName",drow["GMouldTypeName"].ToString()),
									new OracleParameter(":CanManyTimes",(drow["CanManyTimes"].ToString()=="True" ? "1" : drow["CanManyTimes"].ToString()=="False" ? "0" : drow["CanManyTimes"].ToString())),
									new OracleParameter(":Remarks",drow["Remarks"].ToString()),
									new OracleParameter(":AccountID",sUserInfo.AccountID),
									new OracleParameter(":ValueFlag",drow["ValueFlag"].ToString()),
									new OracleParameter(":UpdateUserID",sUserInfo.UserID),
									new OracleParameter(":UpdateTime",DateTime.Now),
                                    new OracleParameter(":GMouldTypeID",drow["GMouldTypeID"].ToString()),
                                    new OracleParameter(":pAccountID",sUserInfo.AccountID)
                            };
                        pIDBTrans.ExecuteNonQuery(strSql, param);
                    }
                    else if (drow.RowState == DataRowState.Deleted)
                    {

                        // The delete is limited to the caller's account. Its key comes from the
                        // Original version of the deleted row.
                        string strSql = @"DELETE TP_MST_GMouldType  WHERE GMouldTypeID = :GMouldTypeID AND AccountID = :AccountID";
                        OracleParameter[] param = new OracleParameter[]
                            {
                                   
                                    new OracleParameter(":GMouldTypeID",drow["GMouldTypeID",DataRowVersion.Original].ToString()),
                                    new OracleParameter(":AccountID",sUserInfo.AccountID)
                            };
                        pIDBTrans.ExecuteNonQuery(strSql, param);
                    }
                }
                // Commit is followed by an explicit Disconnect, so the finally block normally has
                // nothing left to close.
                pIDBTrans.Commit();
                pIDBTrans.Disconnect();
                return returnCode;
            }
            catch (Exception ex)
            {
                // The exception is rethrown after rollback, and the finally block then runs as
                // well.
                if (pIDBTrans.ConnState == System.Data.ConnectionState.Open)
                {
                    pIDBTrans.Rollback();
                    pIDBTrans.Disconnect();
                }
                throw ex;
            }
            finally
            {
                // The finally block runs on every exit, including the early returns above. The
                // state check limits Disconnect to a connection that is still open at that point.
                if (pIDBTrans.ConnState == System.Data.ConnectionState.Open)
                    pIDBTrans.Disconnect();
            }
        }

        /// <summary>
        /// 物料状态保存
        /// </summary>
        /// <param name="datatGoodsLevelData"></param>
        /// <param name="sUserInfo"></param>
        /// <returns></returns>
        public static int SaveGoodsLevelData(DataTable datatGoodsLevelData, SUserInfo sUserInfo)
        {
            // 保存--返回结果
            int resultNum = 2;
            // Unlike the savers above, this method has no uniqueness pass and no 1 or 3 result. It
            // goes straight to writing.
            IDBTransaction pIDBTrans = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {

                // All updates run in one transaction, so a failure on any row rolls back every row
                // before it.
                pIDBTrans.Connect();
               
                // Every row in the table receives an UPDATE keyed by GoodsLevelID and the account,
                // whatever its RowState. This method never inserts or deletes goods levels.
                foreach (DataRow drow in datatGoodsLevelData.Rows)
                {
                    // Flags and display numbers are bound as the text of each cell. If a cell
                    // holds a boolean, its text "True" or "False" is sent as is, with no
                    // conversion like the one applied to CanManyTimes.
                    string strSql = @"UPDATE tp_mst_goodslevel SET  GoodsLevelName = :GoodsLevelName, GoodsLevelTypeID = :GoodsLevelTypeID, IsSemiFinishedEx = :IsSemiFinishedEx, SFEDisplayNo = :SFEDisplayNo, IsFinishedEx = :IsFinishedEx, FEDisplayNo = :FEDisplayNo, IsFinished = :IsFinished, IsScrapped = :IsScrapped, CanDisable = :CanDisable, Remarks = :Remarks, AccountID = :AccountID, ValueFlag = :ValueFlag, UpdateUserID = :UpdateUserID, UpdateTime = :UpdateTime WHERE GoodsLevelID = :GoodsLevelID AND AccountID = :pAccountID";
                    OracleParameter[] param = new OracleParameter[]
										{ 
											    new OracleParameter(":GoodsLevelName",drow["GoodsLevelName"].ToString()),
									            new OracleParameter(":GoodsLevelTypeID",drow["GoodsLevelTypeID"].ToString()),
									            new OracleParameter(":IsSemiFinishedEx",drow["IsSemiFinishedEx"].ToString()),
									            new OracleParameter(":SFEDisplayNo",drow["SFEDisplayNo"].ToString()),
									            new OracleParameter(":IsFinishedEx",drow["IsFinishedEx"].ToString()),
									            new OracleParameter(":FEDisplayNo",drow["FEDisplayNo"].ToString()),
									            new OracleParameter(":IsFinished",drow["IsFinished"].ToString()),
									            new OracleParameter(":IsScrapped",drow["IsScrapped"].ToString()),
									            new OracleParameter(":CanDisable",drow["CanDisable"].ToString()),
									            new OracleParameter(":Remarks",drow["Remarks"].ToString()),
									            new OracleParameter(":AccountID",sUserInfo.AccountID),
									            new OracleParameter(":ValueFlag",drow["ValueFlag"].ToString()),
									            new OracleParameter(":UpdateUserID",sUserInfo.UserID),
									            new OracleParameter(":UpdateTime",DateTime.Now),
                                                new OracleParameter(":GoodsLevelID",drow["GoodsLevelID"].ToString()),
                                                new OracleParameter(":pAccountID",sUserInfo.AccountID)
										};
                    // The affected-row count is not collected. An ID that matches no row in the
                    // account changes nothing and raises no error.
                    pIDBTrans.ExecuteNonQuery(strSql, param);
                }
                // resultNum is never changed, so a committed save always returns 2.
                pIDBTrans.Commit();
                pIDBTrans.Disconnect();
                return resultNum;
            }
            catch (Exception ex)
            {
                // A failed update rolls back the rows already written in this batch, and the
                // exception is rethrown.
                if (pIDBTrans.ConnState == System.Data.ConnectionState.Open)
                {
                    pIDBTrans.Rollback();
                    pIDBTrans.Disconnect();
                }
                throw ex;
            }
            finally
            {
                // This only closes a connection that is still open, for example when Rollback
                // itself threw.
                if (pIDBTrans.ConnState == System.Data.ConnectionState.Open)
                    pIDBTrans.Disconnect();
            }
        }
        /// <summary>
        /// 部署人员保存
        /// </summary>
        /// <param name="dataDeploystaffData"></param>
        /// <param name="sUserInfo"></param>
        /// <returns></returns>
        public static int SaveDeploystaffData(int userID, DataTable dataDeploystaffData, SUserInfo sUserInfo)
        {
            // Running total of rows affected by each UPDATE, returned to the caller. For example,
            // two added staff and one removed, each matching one row, give 3.
            int total = 0;
            IDBTransaction pIDBTrans = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {

                pIDBTrans.Connect();
                // An Added row links its staff record to userID and a Deleted row unlinks it.
                // Modified and Unchanged rows are ignored.
                foreach (DataRow drow in dataDeploystaffData.Rows)
                {                    
                    if (drow.RowState == DataRowState.Added)
                    {
                        #region 部署人员资料插入
                        // Convert.ToInt32 throws on a DBNull StaffID. The exception lands in the
                        // catch and rolls back the whole batch.
                        int staffID = Convert.ToInt32(drow["StaffID"]);
                        // Linking sets the staff record's UserID to the userID argument, not to
                        // the caller in sUserInfo, and only within the caller's account.
                        string strSql = @"UPDATE TP_HR_Staff SET UserID=:pUuserID Where StaffID = :pStaffID And AccountID = :pAccountID";
                        // These parameters are declared as Int32 with an explicit input direction,
                        // unlike the untyped string parameters in the other savers.
                        OracleParameter[] param = new OracleParameter[]
					{ 
						new OracleParameter(":pUuserID", OracleDbType.Int32,userID,ParameterDirection.Input),
                    new OracleParameter(":pStaffID", OracleDbType.Int32,staffID,ParameterDirection.Input),
                    new OracleParameter(":pAccountID", OracleDbType.Int32,sUserInfo.AccountID,ParameterDirection.Input),
			        };
                        // The total grows by however many staff rows match. A StaffID outside the
                        // account adds 0.
                        total = total + pIDBTrans.ExecuteNonQuery(strSql, param);
                        #endregion
                    }
                    else if (drow.RowState == DataRowState.Deleted)
                    {

                        #region 部署人员资料删除
                        // Because the row is deleted, StaffID is read from the Original version.
                        // It is turned into text and then parsed back into an integer.
                        int StaffID = Convert.ToInt32(drow["StaffID", DataRowVersion.Original].ToString());
                        // Removing a staff member from the deployment sets their UserID to null.
                        // The staff record itself is kept.
                        string strSql = @"UPDATE TP_HR_Staff SET UserID=null Where StaffID = :pStaffID And AccountID = :pAccountID";
                        OracleParameter[] param = new OracleParameter[]
					{                    
                    new OracleParameter(":pStaffID", OracleDbType.Int32,StaffID,ParameterDirection.Input),
                    new OracleParameter(":pAccountID", OracleDbType.Int32,sUserInfo.AccountID,ParameterDirection.Input),
			        };
                        total = total + pIDBTrans.ExecuteNonQuery(strSql, param);
                        #endregion
                    }
                }
                // The links and unlinks take effect together at commit. If an exception is thrown
                // before this point, none of them persist.
                pIDBTrans.Commit();
                pIDBTrans.Disconnect();
                // The caller receives the number of rows changed rather than a status code. An
                // empty table returns 0.
                return total;
            }
            catch (Exception ex)
            {
                // On failure the partial total is discarded, and the rethrown exception replaces
                // any count.
                if (pIDBTrans.ConnState == System.Data.ConnectionState.Open)
                {
                    pIDBTrans.Rollback();
                    pIDBTrans.Disconnect();
                }
                throw ex;
            }
            finally
            {
                // This runs after every return and throw, and closes the connection only if it is
                // still open.
                if (pIDBTrans.ConnState == System.Data.ConnectionState.Open)
                    pIDBTrans.Disconnect();
            }
        }

    }
}
