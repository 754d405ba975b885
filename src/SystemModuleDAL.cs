/*
 * Saves edits to five master tables (kilns, kiln cars, data dictionary entries, system settings
 * and jobs) from ADO.NET DataTables into Oracle, each method inside one database transaction
 * limited to the caller's account. The write loops map row states to statements: Added rows become
 * INSERTs, Modified rows become UPDATEs, Deleted rows become DELETEs keyed by their original ID,
 * and Unchanged rows are skipped. The kiln, kiln car and jobs saves first run a read-only pass
 * that rejects duplicate codes. The settings save first compares a stored timestamp. Either
 * failure rolls back and returns 1 before anything is written. The return codes are 3 for a null
 * or empty table, 1 for a rejected batch and 2 for a committed save, and exceptions are rethrown
 * after an open transaction is rolled back.
 */
using System;
using System.Data;
using Oracle.DataAccess.Client;

using Brisalin.IBOSS.PRD.Service.DataModels;
using Brisalin.IBOSS.PRD.Basics.DataAccess;
using Constant = Brisalin.IBOSS.PRD.Basics.BaseResources.Constant;

namespace Brisalin.IBOSS.PRD.Service.SystemModuleLogic
{
    /// <summary>
    /// Save关于系统设定的数据表
    /// </summary>
    public partial class SystemModuleDAL
    {
        /// <summary>
        /// 保存Kiln数据
        /// </summary>
        /// <param name="sUserInfo">有关用户的数据</param>
        /// <param name="datatKilnData">需要保存Kiln数据</param>
        /// <returns></returns>
        public static int SaveKilnData(SUserInfo sUserInfo, DataTable datatKilnData)
        {
            //事务接口
            IDBTransaction dbTransaction = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            // The method works in two passes over the same rows: a check pass that only runs
            // SELECTs, then a write pass. Nothing is written unless every checked row passes, and
            // either the whole batch commits or none of it does.
            try
            {
                // This test comes before Connect, so returning 3 here leaves no connection or
                // transaction to close.
                if (datatKilnData == null || datatKilnData.Rows.Count <= 0)
                {
                    return 3;
                }
                // 2 is the success value. The check loop sets it to 1 on the first conflict and
                // the write pass never changes it, so a save that completes returns 2.
                int iRes = 2;
                string strSQL;  //sql语句

                IDataParameter[] paramSearch;   //search用参数数组

                // From here on every exit must close the connection, which is why the rollback
                // branch, the commit branch and the catch block each call Disconnect.
                dbTransaction.Connect();


                // All checks finish before any write, so they see the table as it stood before
                // this batch, including rows the same batch is about to delete or change. Deleted
                // and Unchanged rows are not checked.
                foreach (DataRow row in datatKilnData.Rows)
                {
                    if (row.RowState == DataRowState.Added)
                    {
                        // A new code must not exist anywhere for this account, nor in another row
                        // of the same table.
                        strSQL = "SELECT Count(*) FROM TP_MST_Kiln WHERE AccountID = :AccountID and KilnCode =:KilnCode ";
                        // Every statement in this method binds AccountID from sUserInfo, so both
                        // the checks and the writes only see rows of the caller's account.
                        paramSearch = new OracleParameter[]
                        {
                            new OracleParameter(":AccountID", sUserInfo.AccountID),
                            new OracleParameter(":KilnCode", row["KilnCode"].ToString())
                        };
                        // The count comes back as a string, and only the exact text of 0 means the
                        // code is free. For example, one existing row with this code gives "1",
                        // which differs from "0" and marks a conflict.
                        string result = dbTransaction.GetSqlResultToStr(strSQL, paramSearch);
                        // IsRepeatedInBatch receives the whole table, the current row and the code
                        // column name, and a true result is treated as a conflict just like a
                        // match in the database.
                        if (0.ToString() != result || IsRepeatedInBatch(datatKilnData, row, "KilnCode"))
                        {
                            iRes = 1;
                            // Breaking at the first conflict means later rows are not checked, and
                            // the caller gets only the 1, not which row failed.
                            break;
                        }
                    }
                    else if (row.RowState == DataRowState.Modified)
                    {
                        // Excluding the row's own KilnID means a kiln that keeps its code, for
                        // example when only its name changes, counts zero and passes. Only the
                        // database is queried for modified rows, not the other rows of the batch.
                        strSQL = "SELECT Count(*) FROM TP_MST_Kiln WHERE AccountID = :AccountID and KilnCode = :KilnCode and KilnID <> :KilnID";
                        paramSearch = new OracleParameter[]
                        {
                            new OracleParameter(":AccountID", sUserInfo.AccountID),
                            new OracleParameter(":KilnCode", row["KilnCode"]),
                            new OracleParameter(":KilnID", row["KilnID"])
                        };
                        string result = dbTransaction.GetSqlResultToStr(strSQL, paramSearch);
                        if (0.ToString() != result)
                        {
                            iRes = 1;
                            break;
                        }
                    }
                }
                if (iRes == 1)
                {
                    // Only SELECTs have run at this point, so the rollback undoes no writes. It
                    // ends the transaction before the connection is closed and 1 is returned.
                    dbTransaction.Rollback();
                    dbTransaction.Disconnect();
                    return iRes;
                }

                // Rows are written in table order, and each row's RowState picks exactly one
                // statement. The continue after each statement skips the remaining state tests,
                // and Unchanged rows fall through all three tests untouched.
                foreach (DataRow row in datatKilnData.Rows)
                {
                    //添加
                    if (row.RowState == DataRowState.Added)
                    {
                        // KilnID is not in the column list, so its value is left to the database,
                        // and both timestamps come from the database clock through sysdate.
                        // Oracle's DECODE treats two nulls as equal, so an interval bound as
                        // DBNull is stored as 0 and any other value is stored as given. For
                        // example, a null TurnoverInterval is saved as 0 and 30 is saved as 30.
                        strSQL = "INSERT INTO TP_MST_Kiln (KilnCode,KilnName,KilnType,InOutMinTimeIinterval,OutMinTimeIinterval,TurnoverInterval,Remarks,AccountID,ValueFlag,CreateTime,UpdateTime,UpdateUserID,CreateUserID) VALUES (:KilnCode,:KilnName,:KilnType,decode(:InOutMinTimeIinterval, null, 0, :InOutMinTimeIinterval),decode(:OutMinTimeIinterval, null, 0, :OutMinTimeIinterval),decode(:TurnoverInterval, null, 0, :TurnoverInterval),:Remarks,:AccountID,:ValueFlag,sysdate,sysdate,:UpdateUserID,:CreateUserID)";
                        // Code, name, type, remarks and flag go through ToString, so a DBNull cell
                        // is sent as an empty string. The three interval columns pass the raw cell
                        // so that DBNull can reach the DECODE in the statement.
                        paramSearch = new OracleParameter[]
                        {
                            new OracleParameter(":KilnCode", row["KilnCode"].ToString()),
                            new OracleParameter(":KilnName", row["KilnName"].ToString()),
                            new OracleParameter(":KilnType", row["KilnType"].ToString()),
                            new OracleParameter(":InOutMinTimeIinterval", row["InOutMinTimeIinterval"]),
                            new OracleParameter(":OutMinTimeIinterval", row["OutMinTimeIinterval"]),
                            new OracleParameter(":TurnoverInterval", row["TurnoverInterval"]),
                            new OracleParameter(":Remarks", row["Remarks"].ToString()),
                            new OracleParameter(":AccountID", sUserInfo.AccountID),
                            new OracleParameter(":ValueFlag", row["ValueFlag"].ToString()),
                            new OracleParameter(":UpdateUserID", sUserInfo.UserID),
                            new OracleParameter(":CreateUserID", sUserInfo.UserID)
                        };
                        dbTransaction.ExecuteNonQuery(strSQL, paramSearch);
                        continue;
                    }
                    //修改
                    if (row.RowState == DataRowState.Modified)
                    {
                        // The WHERE clause matches on both KilnID and the caller's AccountID, so
                        // an ID from another account updates nothing. UpdateTime here comes from
                        // the application clock (DateTime.Now), unlike the sysdate used on insert,
                        // and CreateTime and CreateUserID are left unchanged.
                        strSQL = "UPDATE TP_MST_Kiln SET " +
                                 " KilnCode = :KilnCode, KilnName = :KilnName, KilnType = :KilnType, InOutMinTimeIinterval = decode(:InOutMinTimeIinterval, null, 0, :InOutMinTimeIinterval), OutMinTimeIinterval = decode(:OutMinTimeIinterval, null, 0, :OutMinTimeIinterval), TurnoverInterval = decode(:TurnoverInterval, null, 0, :TurnoverInterval), Remarks = :Remarks, AccountID = :AccountID, ValueFlag = :ValueFlag, UpdateUserID = :UpdateUserID, UpdateTime = :UpdateTime" +
                                 " WHERE KilnID = :KilnID and AccountID = :AccountID";
                        paramSearch = new OracleParameter[]
                        {
                            new OracleParameter(":KilnCode", row["KilnCode"].ToString()),
                            new OracleParameter(":KilnName", row["KilnName"].ToString()),
                            new OracleParameter(":KilnType", row["KilnType"].ToString()),
                            new OracleParameter(":InOutMinTimeIinterval", row["InOutMinTimeIinterval"]),
                            new OracleParameter(":OutMinTimeIinterval", row["OutMinTimeIinterval"]),
                            new OracleParameter(":TurnoverInterval", row["TurnoverInterval"]),
                            new OracleParameter(":Remarks", row["Remarks"].ToString()),
                            new OracleParameter(":AccountID", sUserInfo.AccountID),
                            new OracleParameter(":ValueFlag", row["ValueFlag"].ToString()),
                            new OracleParameter(":UpdateUserID", sUserInfo.UserID),
                            new OracleParameter(":UpdateTime", DateTime.Now),
                            new OracleParameter(":KilnID", row["KilnID"].ToString())
                        };
                        dbTransaction.ExecuteNonQuery(strSQL, paramSearch);
                        continue;
                    }
                    //删除
                    if (row.RowState == DataRowState.Deleted)
                    {
                        strSQL = "DELETE TP_MST_Kiln " +
                                 " WHERE KilnID = :KilnID and AccountID = :AccountID";
                        // Reading a current value from a deleted DataRow throws, so the ID is
                        // taken from the Original version, which holds the value the row had
                        // before it was deleted.
                        paramSearch = new OracleParameter[]
                        {
                            new OracleParameter(":KilnID", row["KilnID",DataRowVersion.Original].ToString()),
                            new OracleParameter(":AccountID", sUserInfo.AccountID)
                        };
                        dbTransaction.ExecuteNonQuery(strSQL, paramSearch);
                        continue;
                    }
                }
                // Commit is reached only after every row's statement succeeded, because a failing
                // statement jumps to the catch block instead. This method does not call
                // AcceptChanges, so it leaves the rows' states in the DataTable as it found them.
                dbTransaction.Commit();
                dbTransaction.Disconnect();
                return iRes;
            }
            catch (Exception e)
            {
                // Rollback and Disconnect run only while the connection is open, so an exception
                // raised before or by Connect has nothing to undo. In every case the exception is
                // then rethrown to the caller.
                if (dbTransaction.ConnState == ConnectionState.Open)
                {
                    dbTransaction.Rollback();
                    dbTransaction.Disconnect();
                }
                throw e;
            }
        }

        /// <summary>
        /// 保存KilnCar数据
        /// </summary>
        /// <param name="sUserInfo">有关用户的数据</param>
        /// <param name="datatKilnCarData">需要保存KilnCar数据</param>
        /// <returns></returns>
        public static int SaveKilnCarData(SUserInfo sUserInfo, DataTable datatKilnCarData)
        {
            //事务接口
            IDBTransaction dbTransaction = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            // Uses the same two-pass scheme and return codes as SaveKilnData, applied to kiln
            // cars: a KilnCarCode must be unique within the account, checked against the database
            // and, for new rows, also against the rest of the batch.
            try
            {
                if (datatKilnCarData == null || datatKilnCarData.Rows.Count <= 0)
                {
                    return 3;
                }
                int iRes = 2;
                string strSQL;  //sql语句

                IDataParameter[] paramSearch;   //search用参数数组

                dbTransaction.Connect();


                foreach (DataRow row in datatKilnCarData.Rows)
                {
                    if (row.RowState == DataRowState.Added)
                    {
                        strSQL = "SELECT Count(*) FROM TP_MST_KilnCar WHERE AccountID = :AccountID and KilnCarCode =:KilnCarCode ";
                        paramSearch = new OracleParameter[]
                        {
                            new OracleParameter(":AccountID", sUserInfo.AccountID),
                            new OracleParameter(":KilnCarCode", row["KilnCarCode"].ToString())
                        };
                        string result = dbTransaction.GetSqlResultToStr(strSQL, paramSearch);
                        // As for kilns, an added row fails if the database already has its code or
                        // if IsRepeatedInBatch reports the code in the table passed in.
                        if (0.ToString() != result || IsRepeatedInBatch(datatKilnCarData, row, "KilnCarCode"))
                        {
                            iRes = 1;
                            break;
                        }
                    }
                    else if (row.RowState == DataRowState.Modified)
                    {
                        // The car's own KilnCarID is excluded so that an unchanged code does not
                        // collide with itself.
                        strSQL = "SELECT Count(*) FROM TP_MST_KilnCar WHERE AccountID = :AccountID and KilnCarCode = :KilnCarCode and KilnCarID <> :KilnCarID";
                        paramSearch = new OracleParameter[]
                        {
                            new OracleParameter(":AccountID", sUserInfo.AccountID),
                            new OracleParameter(":KilnCarCode", row["KilnCarCode"]),
                            new OracleParameter(":KilnCarID", row["KilnCarID"])
                        };
                        string result = dbTransaction.GetSqlResultToStr(strSQL, paramSearch);
                        if (0.ToString() != result)
                        {
                            iRes = 1;
                            break;
                        }
                    }
                }
                if (iRes == 1)
                {
                    dbTransaction.Rollback();
                    dbTransaction.Disconnect();
                    return iRes;
                }

                foreach (DataRow row in datatKilnCarData.Rows)
                {
                    //添加
                    if (row.RowState == DataRowState.Added)
                    {
                        strSQL = "INSERT INTO TP_MST_KilnCar (KilnID,KilnCarCode,KilnCarName,MaxGoodsNum,KilnCarNum,Remarks,AccountID,ValueFlag,CreateTime,UpdateTime,UpdateUserID,CreateUserID) VALUES (:KilnID,:KilnCarCode,:KilnCarName,:MaxGoodsNum,:KilnCarNum,:Remarks,:AccountID,:ValueFlag,sysdate,sysdate,:UpdateUserID,:CreateUserID)";
                        // Null handling for MaxGoodsNum happens in C# here rather than through
                        // DECODE: a null or DBNull cell becomes 0 before binding, so an empty
                        // value is stored as 0. KilnCarNum is passed as the raw cell, DBNull
                        // included, and KilnID is bound as text through ToString.
                        paramSearch = new OracleParameter[]
                        {
                            new OracleParameter(":KilnID", row["KilnID"].ToString()),
                            new OracleParameter(":KilnCarCode", row["KilnCarCode"].ToString()),
                            new OracleParameter(":KilnCarName", row["KilnCarName"].ToString()),
                            new OracleParameter(":MaxGoodsNum",  (row["MaxGoodsNum"] != null && row["MaxGoodsNum"] != DBNull.Value ? row["MaxGoodsNum"] : 0)),
                            new OracleParameter(":KilnCarNum", row["KilnCarNum"]),
                            new OracleParameter(":Remarks", row["Remarks"].ToString()),
                            new OracleParameter(":AccountID", sUserInfo.AccountID),
                            new OracleParameter(":ValueFlag", row["ValueFlag"].ToString()),
                            new OracleParameter(":UpdateUserID", sUserInfo.UserID),
                            new OracleParameter(":CreateUserID", sUserInfo.UserID)
                        };
                        dbTransaction.ExecuteNonQuery(strSQL, paramSearch);
                        continue;
                    }
                    //修改
                    if (row.RowState == DataRowState.Modified)
                    {
                        // KilnID is rewritten along with the code and name, so an update can move
                        // a car to another kiln. The same defaulting of MaxGoodsNum to 0 applies.
                        strSQL = "UPDATE TP_MST_KilnCar SET " +
                                 " KilnID = :KilnID, KilnCarCode = :KilnCarCode, KilnCarName = :KilnCarName, MaxGoodsNum = :MaxGoodsNum, KilnCarNum = :KilnCarNum, Remarks = :Remarks, AccountID = :AccountID, ValueFlag = :ValueFlag, UpdateUserID = :UpdateUserID, UpdateTime = :UpdateTime" +
                                 " WHERE KilnCarID = :KilnCarID and AccountID = :AccountID";
                        paramSearch = new OracleParameter[]
                        {
                            new OracleParameter(":KilnID", row["KilnID"].ToString()),
                            new OracleParameter(":KilnCarCode", row["KilnCarCode"].ToString()),
                            new OracleParameter(":KilnCarName", row["KilnCarName"].ToString()),
                            new OracleParameter(":MaxGoodsNum", (row["MaxGoodsNum"] != null && row["MaxGoodsNum"] != DBNull.Value ? row["MaxGoodsNum"] : 0)),
                            new OracleParameter(":KilnCarNum", row["KilnCarNum"]),
                            new OracleParameter(":Remarks", row["Remarks"].ToString()),
                            new OracleParameter(":AccountID", sUserInfo.AccountID),
                            new OracleParameter(":ValueFlag", row["ValueFlag"].ToString()),
                            new OracleParameter(":UpdateUserID", sUserInfo.UserID),
                            new OracleParameter(":UpdateTime", DateTime.Now),
                            new OracleParameter(":KilnCarID", row["KilnCarID"].ToString())
                        };
                        dbTransaction.ExecuteNonQuery(strSQL, paramSearch);
                        continue;
                    }
                    //删除
                    if (row.RowState == DataRowState.Deleted)
                    {
                        strSQL = "DELETE TP_MST_KilnCar " +
                                 " WHERE KilnCarID = :KilnCarID and AccountID = :AccountID";
                        // The Original version is used because a deleted row's current KilnCarID
                        // cannot be read.
                        paramSearch = new OracleParameter[]
                        {
                            new OracleParameter(":KilnCarID", row["KilnCarID",DataRowVersion.Original].ToString()),
                            new OracleParameter(":AccountID", sUserInfo.AccountID)
                        };
                        dbTransaction.ExecuteNonQuery(strSQL, paramSearch);
                        continue;
                    }
                }
                // Reached only when every statement succeeded, so the kiln car batch is saved as a
                // whole.
                dbTransaction.Commit();
                dbTransaction.Disconnect();
                return iRes;
            }
            catch (Exception e)
            {
                // Same cleanup as the kiln save: roll back and close only an open connection, then
                // rethrow.
                if (dbTransaction.ConnState == ConnectionState.Open)
                {
                    dbTransaction.Rollback();
                    dbTransaction.Disconnect();
                }
                throw e;
            }
        }

        /// <summary>
        /// 保存数据字典数据
        /// </summary>
        /// <param name="sUserInfo">有关用户的数据</param>
        /// <param name="dataDictionaryData">需要保存数据字典数据</param>
        /// <returns></returns>
        public static int SaveDictionaryData(SUserInfo sUserInfo, DataTable dataDictionaryData)
        {
            //事务接口
            IDBTransaction dbTransaction = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            // This method has no check pass: every Added, Modified or Deleted row is written
            // directly, so the only results are 3 for an empty table and 2 after commit. A
            // database error in any statement is rethrown after rollback.
            try
            {
                if (dataDictionaryData == null || dataDictionaryData.Rows.Count <= 0)
                {
                    return 3;
                }
                // Nothing in this method changes iRes, so any save that completes returns 2.
                int iRes = 2;
                string strSQL;  //sql语句

                IDataParameter[] paramSearch;   //search用参数数组

                dbTransaction.Connect();

                foreach (DataRow row in dataDictionaryData.Rows)
                {
                    //添加
                    if (row.RowState == DataRowState.Added)
                    {
                        // DictionaryID is not supplied, so it is left to the database. DisplayNo
                        // is bound as text through ToString, and both timestamps come from
                        // sysdate.
                        strSQL = "INSERT INTO TP_MST_DataDictionary (DictionaryType,DictionaryValue,DisplayNo,Remarks,AccountID,ValueFlag,CreateTime,UpdateTime,UpdateUserID,CreateUserID) VALUES (:DictionaryType,:DictionaryValue,:DisplayNo,:Remarks,:AccountID,:ValueFlag,sysdate,sysdate,:UpdateUserID,:CreateUserID)";
                        paramSearch = new OracleParameter[]
                        {
                            new OracleParameter(":DictionaryType", row["DictionaryType"].ToString()),
                            new OracleParameter(":DictionaryValue", row["DictionaryValue"].ToString()),
                            new OracleParameter(":DisplayNo", row["DisplayNo"].ToString()),
                            new OracleParameter(":Remarks", row["Remarks"].ToString()),
                            new OracleParameter(":AccountID", sUserInfo.AccountID),
                            new OracleParameter(":ValueFlag", row["ValueFlag"].ToString()),
                            new OracleParameter(":UpdateUserID", sUserInfo.UserID),
                            new OracleParameter(":CreateUserID", sUserInfo.UserID)
                        };
                        dbTransaction.ExecuteNonQuery(strSQL, paramSearch);
                        continue;
                    }
                    //修改
                    if (row.RowState == DataRowState.Modified)
                    {
                        // Type and value can both be rewritten, and the row is matched by
                        // DictionaryID within the caller's account.
                        strSQL = "UPDATE TP_MST_DataDictionary SET " +
                                 " DictionaryType = :DictionaryType, DictionaryValue = :DictionaryValue, DisplayNo = :DisplayNo, Remarks = :Remarks, AccountID = :AccountID, ValueFlag = :ValueFlag, UpdateUserID = :UpdateUserID, UpdateTime = :UpdateTime" +
                                 " WHERE DictionaryID = :DictionaryID and AccountID = :AccountID";
                        paramSearch = new OracleParameter[]
                        {
                            new OracleParameter(":DictionaryType", row["DictionaryType"].ToString()),
                            new OracleParameter(":DictionaryValue", row["DictionaryValue"].ToString()),
                            new OracleParameter(":DisplayNo", row["DisplayNo"].ToString()),
                            new OracleParameter(":Remarks", row["Remarks"].ToString()),
                            new OracleParameter(":AccountID", sUserInfo.AccountID),
                            new OracleParameter(":ValueFlag", row["ValueFlag"].ToString()),
                            new OracleParameter(":UpdateUserID", sUserInfo.UserID),
                            new OracleParameter(":UpdateTime", DateTime.Now),
                            new OracleParameter(":DictionaryID", row["DictionaryID"].ToString())
                        };
                        dbTransaction.ExecuteNonQuery(strSQL, paramSearch);
                        continue;
                    }
                    //删除
                    if (row.RowState == DataRowState.Deleted)
                    {
                        strSQL = "DELETE TP_MST_DataDictionary " +
                                 " WHERE DictionaryID = :DictionaryID and AccountID = :AccountID";
                        // The ID comes from the Original version because the deleted row's current
                        // values are inaccessible.
                        paramSearch = new OracleParameter[]
                        {
                            new OracleParameter(":DictionaryID", row["DictionaryID",DataRowVersion.Original].ToString()),
                            new OracleParameter(":AccountID", sUserInfo.AccountID)
                        };
                        dbTransaction.ExecuteNonQuery(strSQL, paramSearch);
                        continue;
                    }
                }
                // Commit happens only after all dictionary statements succeeded.
                dbTransaction.Commit();
                dbTransaction.Disconnect();
                return iRes;
            }
            catch (Exception e)
            {
                if (dbTransaction.ConnState == ConnectionState.Open)
                {
                    dbTransaction.Rollback();
                    dbTransaction.Disconnect();
                }
                throw e;
            }
        }

        /// <summary>
        /// 保存系统设定数据
        /// </summary>
        /// <param name="sUserInfo">有关用户的数据</param>
        /// <param name="datatSystemData">需要保存系统设定数据</param>
        /// <returns></returns>
        public static int SaveSystemData(DataTable datatSystemData, SUserInfo sUserInfo)
        {
            // The parameter order here is the table first, then the user. The check pass reads
            // each row's stored OPTimeStamp and stops the save with 1 when it no longer matches
            // the value the row carries. The write pass then updates only Modified rows, and only
            // their SettingValue and UpdateUserID.
            IDBTransaction dbTransaction = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                if (datatSystemData == null || datatSystemData.Rows.Count <= 0)
                {
                    return 3;
                }
                int iRes = 2;
                string strSql = string.Empty;
                IDataParameter[] paramSearch;
                dbTransaction.Connect();
                //校验时间戳
                foreach (DataRow row in datatSystemData.Rows)
                {
                    // Unlike the other check passes, this loop runs for rows of every state,
                    // Unchanged ones included, looking up the stored timestamp by SettingCode in
                    // the caller's account.
                    strSql = "SELECT OPTimeStamp FROM TP_MST_SystemSetting WHERE AccountID = :AccountID and SettingCode = :SettingCode ";
                    paramSearch = new OracleParameter[]
                    {
                         new OracleParameter(":AccountID", sUserInfo.AccountID),
                         new OracleParameter(":SettingCode", row["SettingCode"])
                    };
                    string sResult = dbTransaction.GetSqlResultToStr(strSql, paramSearch);
                    // Both sides are compared as text, so the row's OPTimeStamp must render
                    // through ToString exactly as GetSqlResultToStr returns the stored value. A
                    // difference in any character stops the save.
                    if (sResult != row["OPTimeStamp"].ToString())
                    {
                        iRes = 1;
                        break;
                    }

                }
                if (iRes == 1)
                {
                    // Only the timestamp SELECTs have run, so this rollback just ends the
                    // transaction before 1 is returned.
                    dbTransaction.Rollback();
                    dbTransaction.Disconnect();
                    return iRes;
                }

                strSql = string.Empty;
                // Added and Deleted rows are not written here; only Modified rows reach the
                // UPDATE.
                foreach (DataRow row in datatSystemData.Rows)
                {
                    //修改
                    if (row.RowState == DataRowState.Modified)
                    {
                        // string.Equals with an object argument is true only when the cell holds a
                        // string equal to the text of AdditionalYieldRate. That setting is
                        // therefore never updated by this method, even when modified, though its
                        // timestamp is still checked above.
                        if (Constant.SettingType.AdditionalYieldRate.ToString().Equals(row["SettingCode"]))
                        {
                            continue;
                        }
                        // The statement sets only SettingValue and UpdateUserID, matched by
                        // SettingCode within the caller's account.
                        strSql = "UPDATE TP_MST_SystemSetting SET SettingValue = :SettingValue, UpdateUserID = :UpdateUserID " +
                                   "WHERE SettingCode = :SettingCode and AccountID = :AccountID ";
                        paramSearch = new OracleParameter[]
                        {
                             new OracleParameter(":SettingValue", row["SettingValue"].ToString()),
                             new OracleParameter(":UpdateUserID", sUserInfo.UserID),
                             new OracleParameter(":AccountID", sUserInfo.AccountID),
                             new OracleParameter(":SettingCode", row["SettingCode"].ToString())
                        };
                        dbTransaction.ExecuteNonQuery(strSql, paramSearch);
                    }
                }
                // All modified settings are committed together, or none are if any statement
                // throws.
                dbTransaction.Commit();
                dbTransaction.Disconnect();
                return iRes;
            }
            catch (Exception e)
            {
                if (dbTransaction.ConnState == ConnectionState.Open)
                {
                    dbTransaction.Rollback();
                    dbTransaction.Disconnect();
                }
                throw e;
            }
        }

        /// <summary>
        /// 保存工作组数据
        /// </summary>
        /// <param name="datatJobsData">工作组数据</param>
        /// <param name="sUserInfo">用户信息</param>
        /// <returns></returns>
        public static int SavetJobsData(DataTable datatJobsData, SUserInfo sUserInfo)
        {
            //事务接口
            IDBTransaction dbTransaction = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            // Follows the same two-pass pattern and return codes as SaveKilnData, applied to jobs:
            // a JobsCode must be unique within the account, and added rows are also checked
            // against the batch. The table is the first parameter, as in SaveSystemData.
            try
            {
                if (datatJobsData == null || datatJobsData.Rows.Count <= 0)
                {
                    return 3;
                }
                int iRes = 2;
                string strSQL;  //sql语句

                IDataParameter[] paramSearch;   //search用参数数组

                dbTransaction.Connect();


                foreach (DataRow row in datatJobsData.Rows)
                {
                    if (row.RowState == DataRowState.Added)
                    {
                        strSQL = "SELECT Count(*) FROM TP_MST_Jobs WHERE AccountID = :AccountID and JobsCode =:JobsCode ";
                        paramSearch = new OracleParameter[]
                        {
                            new OracleParameter(":AccountID", sUserInfo.AccountID),
                            new OracleParameter(":JobsCode", row["JobsCode"].ToString())
                        };
                        string result = dbTransaction.GetSqlResultToStr(strSQL, paramSearch);
                        // An added job fails if its code is already stored for the account or if
                        // IsRepeatedInBatch reports it within the table.
                        if (0.ToString() != result || IsRepeatedInBatch(datatJobsData, row, "JobsCode"))
                        {
                            iRes = 1;
                            break;
                        }
                    }
                    else if (row.RowState == DataRowState.Modified)
                    {
                        // The job's own JobsID is excluded so that keeping the same code passes.
                        strSQL = "SELECT Count(*) FROM TP_MST_Jobs WHERE AccountID = :AccountID and JobsCode = :JobsCode and JobsID <> :JobsID";
                        paramSearch = new OracleParameter[]
                        {
                            new OracleParameter(":AccountID", sUserInfo.AccountID),
                            new OracleParameter(":JobsCode", row["JobsCode"]),
                            new OracleParameter(":JobsID", row["JobsID"])
                        };
                        string result = dbTransaction.GetSqlResultToStr(strSQL, paramSearch);
                        if (0.ToString() != result)
                        {
                            iRes = 1;
                            break;
                        }
                    }
                }
                if (iRes == 1)
                {
                    dbTransaction.Rollback();
                    dbTransaction.Disconnect();
                    return iRes;
                }

                foreach (DataRow row in datatJobsData.Rows)
                {
                    //添加
                    if (row.RowState == DataRowState.Added)
                    {
                        // JobsID is not supplied, so it is left to the database, and both
                        // timestamps come from sysdate.
                        strSQL = "INSERT INTO TP_MST_Jobs (JobsCode,JobsName,Remarks,AccountID,ValueFlag,CreateTime,UpdateTime,UpdateUserID,CreateUserID) VALUES (:JobsCode,:JobsName,:Remarks,:AccountID,:ValueFlag,sysdate,sysdate,:UpdateUserID,:CreateUserID)";
                        paramSearch = new OracleParameter[]
                        {
                            new OracleParameter(":JobsCode", row["JobsCode"].ToString()),
                            new OracleParameter(":JobsName", row["JobsName"].ToString()),
                            new OracleParameter(":Remarks", row["Remarks"].ToString()),
                            new OracleParameter(":AccountID", sUserInfo.AccountID),
                            new OracleParameter(":ValueFlag", row["ValueFlag"].ToString()),
                            new OracleParameter(":UpdateUserID", sUserInfo.UserID),
                            new OracleParameter(":CreateUserID", sUserInfo.UserID)
                        };
                        dbTransaction.ExecuteNonQuery(strSQL, paramSearch);
                        continue;
                    }
                    //修改
                    if (row.RowState == DataRowState.Modified)
                    {
                        // The row is matched by JobsID within the account, and UpdateTime comes
                        // from the application clock.
                        strSQL = "UPDATE TP_MST_Jobs SET " +
                                 " JobsCode = :JobsCode, JobsName = :JobsName, Remarks = :Remarks, AccountID = :AccountID, ValueFlag = :ValueFlag, UpdateUserID = :UpdateUserID, UpdateTime = :UpdateTime" +
                                 " WHERE JobsID = :JobsID and AccountID = :AccountID";
                        paramSearch = new OracleParameter[]
                        {
                            new OracleParameter(":JobsCode", row["JobsCode"].ToString()),
                            new OracleParameter(":JobsName", row["JobsName"].ToString()),
                            new OracleParameter(":Remarks", row["Remarks"].ToString()),
                            new OracleParameter(":AccountID", sUserInfo.AccountID),
                            new OracleParameter(":ValueFlag", row["ValueFlag"].ToString()),
                            new OracleParameter(":UpdateUserID", sUserInfo.UserID),
                            new OracleParameter(":UpdateTime", DateTime.Now),
                            new OracleParameter(":JobsID", row["JobsID"].ToString())
                        };
                        dbTransaction.ExecuteNonQuery(strSQL, paramSearch);
                        continue;
                    }
                    //删除
                    if (row.RowState == DataRowState.Deleted)
                    {
                        strSQL = "DELETE TP_MST_Jobs " +
                                 " WHERE JobsID = :JobsID and AccountID = :AccountID";
                        // The Original version supplies the ID because the deleted row's current
                        // values cannot be read.
                        paramSearch = new OracleParameter[]
                        {
                            new OracleParameter(":JobsID", row["JobsID",DataRowVersion.Original].ToString()),
                            new OracleParameter(":AccountID", sUserInfo.AccountID)
                        };
                        dbTransaction.ExecuteNonQuery(strSQL, paramSearch);
                        continue;
                    }
                }
                // Commit follows only after every job statement succeeded.
                dbTransaction.Commit();
                dbTransaction.Disconnect();
                return iRes;
            }
            catch (Exception e)
            {
                // Cleanup mirrors the other methods: roll back and disconnect an open connection,
                // then rethrow.
                if (dbTransaction.ConnState == ConnectionState.Open)
                {
                    dbTransaction.Rollback();
                    dbTransaction.Disconnect();
                }
                throw e;
            }
        }
    }
}
