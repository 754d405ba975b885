/*
 * Saves edited grids for three master-data tables and one header-with-settings record in Oracle,
 * each call inside one transaction from ClsDbFactory. The three table savers walk a DataTable by
 * RowState and turn Added, Modified and Deleted rows into INSERT, UPDATE and DELETE statements
 * stamped with the caller's account and user IDs. The two defect savers first run a full pass of
 * duplicate-code checks and write nothing if any check fails. SaveTransfer either inserts a header
 * and its setting rows under new sequence IDs, or updates the header and replaces all of its
 * settings. On an exception each method rolls back while the connection is open, disconnects and
 * rethrows.
 */
#region Using Directives

using System;
using System.Data;
using System.Data.OleDb;
using System.Text;
using Brisalin.IBOSS.PRD.Basics.DataAccess;
using Brisalin.IBOSS.PRD.Service.DataModels;
using Brisalin.IBOSS.PRD.WCF.DataModels;
using Oracle.DataAccess.Client;

#endregion 使用到的命名空间

namespace Brisalin.IBOSS.PRD.Service.SystemModuleLogic
{
    #region 电芯缺陷配置(组件缺陷配置)表

    /// <summary>
    /// 电芯缺陷配置(组件缺陷配置)表
    /// </summary>
    public partial class SystemModuleDAL
    {
        /// <summary>
        /// Whether another row of the table, deleted rows aside, holds the row's value in the
        /// column, so that two new rows of one batch cannot both pass a check on stored rows.
        /// </summary>
        internal static bool IsRepeatedInBatch(DataTable table, DataRow row, string column)
        {
            // Select() with no filter returns the current rows, so deleted rows drop out. The row
            // itself is among them, which is why a match count above 1 means a repeat. Values are
            // compared as strings, so DBNull and an empty string match each other. Example: three
            // added rows with codes A, B, A give two matches for either A row and one for B.
            return Array.FindAll(table.Select(), r => r[column].ToString() == row[column].ToString()).Length > 1;
        }

        /// <summary>
        /// 电芯缺陷配置(组件缺陷配置)表
        /// </summary>
        /// <param name="dataDefectData">电芯过程检验缺陷配置(组件过程检验缺陷配置)</param>
        /// <param name="sUserInfo"></param>
        /// <returns></returns>
        public static int SaveSemicheckDefect(DataTable dataDefectData, SUserInfo sUserInfo)
        {
            // The transaction object is created before the try so that the catch and finally
            // blocks can test its ConnState. The connection is opened explicitly by Connect
            // further down.
            IDBTransaction dba = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);

            try
            {
                // A null or empty table returns 3 before any connection is opened, so the rollback
                // and disconnect logic in the catch and finally blocks has nothing to release. Return
                // codes: 1 means a duplicate code was found, 2 means the save succeeded, 3 means
                // no input.
                if (dataDefectData == null || dataDefectData.Rows.Count <= 0)
                {
                    return 3;//无5操作
                }
                // The result stays 2 unless a clash is found. It is also returned, after a commit
                // with no statements, when every row is Unchanged.
                int returnCode = 2;

                // Connect runs only after the empty check, so the early return of 3 never leaves a
                // connection behind.
                dba.Connect();

                // Validation pass: every check runs before any write, so a clash on a later row
                // leaves no earlier row written. Unchanged and Deleted rows are not checked.
                foreach (DataRow rows in dataDefectData.Rows)
                {
                    if (rows.RowState == DataRowState.Added)
                    {
                        // New rows have no DefectID yet, so any existing row with the same code in
                        // the same account, or another row of this table, counts as a clash. The
                        // check is scoped to the account, so the same code may exist under another
                        // account.
                        string selectSql = "SELECT Count(*) FROM tp_mst_semicheckdefect WHERE AccountID = :AccountID and DefectCode =:DefectCode ";
                        IDataParameter[] parameters =
                        {
                            new OracleParameter(":AccountID", sUserInfo.AccountID),
                            new OracleParameter(":DefectCode", rows["DefectCode"].ToString())
                        };
                        string scount = dba.GetSqlResultToStr(selectSql, parameters);
                        // The count comes back as a string, so any value other than "0" is a
                        // clash. Example: a stored code A in this account and an added row with
                        // code A give "1", and the method returns 1. Two added rows both coded B
                        // give "0" here, but IsRepeatedInBatch catches them.
                        if (scount != "0" || IsRepeatedInBatch(dataDefectData, rows, "DefectCode"))
                        {
                            returnCode = 1;//说明:标识重复
                            // Stops at the first clash, and later rows are not checked.
                            break;
                        }
                    }
                    else if (rows.RowState == DataRowState.Modified)
                    {
                        // Excluding the row's own DefectID lets a modified row keep its current
                        // code without matching itself. Any other stored row already holding the
                        // new code still counts. Modified rows are not compared with the other
                        // rows of the batch.
                        string selectSql = "SELECT Count(*) FROM tp_mst_semicheckdefect WHERE AccountID = :AccountID and DefectCode = :DefectCode and DefectID <> :DefectID";
                        IDataParameter[] parameters =
                        {
                            new OracleParameter(":AccountID", sUserInfo.AccountID),
                            new OracleParameter(":DefectCode", rows["DefectCode"]),
                            new OracleParameter(":DefectID", rows["DefectID"])
                        };
                        string scount = dba.GetSqlResultToStr(selectSql, parameters);
                        if (scount != "0")
                        {
                            returnCode = 1;//有重复
                            break;
                        }
                    }
                }
                // Nothing has been written at this point, so the rollback only closes the
                // transaction before 1 is returned.
                if (returnCode == 1)
                {
                    dba.Rollback();
                    dba.Disconnect();
                    return returnCode;
                }
                // Write pass: the RowState of each row picks one statement, and Unchanged rows are
                // skipped. Every statement shares the transaction, so they become visible together
                // at Commit.
                foreach (DataRow row in dataDefectData.Rows)
                {
                    if (row.RowState == DataRowState.Added)
                    {
                        // DefectID is not in the column list, so its value is left to the
                        // database. CreateTime and UpdateTime take the database clock through
                        // sysdate, and both user IDs come from sUserInfo.
                        string addSql = "INSERT INTO tp_mst_semicheckdefect (DefectCode,DefectName,Remarks,DisplayNo,AccountID,ValueFlag,CreateTime,UpdateTime,UpdateUserID,CreateUserID) VALUES (:DefectCode,:DefectName,:Remarks,:DisplayNo,:AccountID,:ValueFlag,sysdate,sysdate,:UpdateUserID,:CreateUserID)";
                        IDataParameter[] parameters =
                        {
                            new OracleParameter(":DefectCode", row["DefectCode"].ToString()),
                            new OracleParameter(":DefectName", row["DefectName"].ToString()),
                            new OracleParameter(":Remarks", row["Remarks"].ToString()),
                            new OracleParameter(":DisplayNo", row["DisplayNo"]),
                            new OracleParameter(":AccountID", sUserInfo.AccountID),
                            new OracleParameter(":ValueFlag", row["ValueFlag"].ToString()),
                            new OracleParameter(":UpdateUserID", sUserInfo.UserID),
                            new OracleParameter(":CreateUserID", sUserInfo.UserID)
                        };
                        dba.ExecuteNonQuery(addSql, parameters);
                    }
                    else if (row.RowState == DataRowState.Modified)
                    {
                        // UpdateTime here is bound from the application clock (DateTime.Now), not
                        // sysdate. AccountID is rewritten with the caller's account, and
                        // CreateTime and CreateUserID are left as stored.
                        var updateSql = "UPDATE tp_mst_semicheckdefect SET " +
                                        " DefectCode = :DefectCode, DefectName = :DefectName, Remarks = :Remarks, DisplayNo = :DisplayNo, AccountID = :AccountID, ValueFlag = :ValueFlag, UpdateUserID = :UpdateUserID, UpdateTime = :UpdateTime WHERE DefectID = :DefectID";
                        IDataParameter[] parameters =
                        {
                            new OracleParameter(":DefectCode", row["DefectCode"].ToString()),
                            new OracleParameter(":DefectName", row["DefectName"].ToString()),
                            new OracleParameter(":Remarks", row["Remarks"].ToString()),
                            new OracleParameter(":DisplayNo", row["DisplayNo"]),
                            new OracleParameter(":AccountID", sUserInfo.AccountID),
                            new OracleParameter(":ValueFlag", row["ValueFlag"].ToString()),
                            new OracleParameter(":UpdateUserID", sUserInfo.UserID),
                            new OracleParameter(":UpdateTime", DateTime.Now),
                            new OracleParameter(":DefectID", row["DefectID"].ToString())
                        };
                        dba.ExecuteNonQuery(updateSql, parameters);
                    }
                    else if (row.RowState == DataRowState.Deleted)
                    {
                        // A deleted DataRow throws when its current values are read, so the key is
                        // read from the Original version. The WHERE clause filters on DefectID
                        // alone.
                        var deleteSql = "DELETE tp_mst_semicheckdefect  WHERE DefectID = :DefectID";
                        IDataParameter[] parameters =
                        {
                            new OracleParameter(":DefectID", row["DefectID", DataRowVersion.Original].ToString())
                        };
                        dba.ExecuteNonQuery(deleteSql, parameters);
                    }
                }
                // One commit covers every insert, update and delete of the pass. If any statement
                // threw, control has gone to the catch and none of them are kept.
                dba.Commit();
                dba.Disconnect();
                return returnCode;
            }
            catch (Exception ex)
            {
                // ConnState is tested because the exception may come from Connect itself or from a
                // point where no transaction is open.
                if (dba.ConnState == ConnectionState.Open)
                {
                    dba.Rollback();
                    dba.Disconnect();
                }
                // The exception reaches the caller after cleanup, so no return code is produced on
                // this path.
                throw ex;
            }
            finally
            {
                // On the normal return paths Disconnect has already run, so this runs only when a
                // path left the connection open.
                if (dba.ConnState == ConnectionState.Open) dba.Disconnect();
            }

        }

        #endregion

        #region 电芯缺陷位置配置(组件缺陷位置配置)表
        /// <summary>
        /// Follows the same two-pass flow as SaveSemicheckDefect for tp_mst_scdefectposition, keyed
        /// by DefectPositionID and checked on DefectPositionCode within the caller's account. It
        /// returns 3 for a null or empty table and 2 after a commit. It returns 1 when a code
        /// clashes with a stored row or, for added rows, with another row of the batch.
        /// </summary>
        public static int SaveScdefectPosition(DataTable dataDefectData, SUserInfo sUserInfo)
        {
            IDBTransaction dba = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);

            try
            {
                // A null or empty table returns 3 before Connect, so there is nothing to release.
                if (dataDefectData == null || dataDefectData.Rows.Count <= 0)
                {
                    return 3;//无5操作
                }
                int returnCode = 2;

                dba.Connect();

                // All checks finish before any write, so a clash found on any row leaves the table
                // untouched.
                foreach (DataRow rows in dataDefectData.Rows)
                {
                    if (rows.RowState == DataRowState.Added)
                    {
                        // An added row is counted against stored codes of the same account and is
                        // also checked against the rest of the batch.
                        string selectSql = "SELECT Count(*) FROM tp_mst_scdefectposition WHERE AccountID = :AccountID and DefectPositionCode =:DefectPositionCode ";
                        IDataParameter[] parameters =
                        {
                            new OracleParameter(":AccountID", sUserInfo.AccountID),
                            new OracleParameter(":DefectPositionCode", rows["DefectPositionCode"].ToString())
                        };
                        string scount = dba.GetSqlResultToStr(selectSql, parameters);
                        if (scount != "0" || IsRepeatedInBatch(dataDefectData, rows, "DefectPositionCode"))
                        {
                            returnCode = 1;//说明:标识重复
                            break;
                        }
                    }
                    else if (rows.RowState == DataRowState.Modified)
                    {
                        // The own-ID exclusion lets an edited row keep its code. Modified rows are
                        // checked only against stored rows, not against other rows of the batch.
                        string selectSql = "SELECT Count(*) FROM tp_mst_scdefectposition WHERE AccountID = :AccountID and DefectPositionCode = :DefectPositionCode and DefectPositionID <> :DefectPositionID";
                        IDataParameter[] parameters =
                        {
                            new OracleParameter(":AccountID", sUserInfo.AccountID),
                            new OracleParameter(":DefectPositionCode", rows["DefectPositionCode"]),
                            new OracleParameter(":DefectPositionID", rows["DefectPositionID"])
                        };
                        string scount = dba.GetSqlResultToStr(selectSql, parameters);
                        if (scount != "0")
                        {
                            returnCode = 1;//有重复
                            break;
                        }
                    }
                }
                // This branch is reached before any write, so the rollback discards nothing.
                if (returnCode == 1)
                {
                    dba.Rollback();
                    dba.Disconnect();
                    return returnCode;
                }
                // Only Added, Modified and Deleted rows produce a statement, and each one runs in
                // the shared transaction.
                foreach (DataRow row in dataDefectData.Rows)
                {
                    if (row.RowState == DataRowState.Added)
                    {
                        // DefectPositionID is not inserted and is left to the database. Both
                        // timestamps come from sysdate.
                        string addSql = "INSERT INTO tp_mst_scdefectposition (DefectPositionCode,DefectPositionName,Remarks,DisplayNo,AccountID,ValueFlag,CreateTime,UpdateTime,UpdateUserID,CreateUserID) VALUES (:DefectPositionCode,:DefectPositionName,:Remarks,:DisplayNo,:AccountID,:ValueFlag,sysdate,sysdate,:UpdateUserID,:CreateUserID)";
                        IDataParameter[] parameters =
                        {
                            new OracleParameter(":DefectPositionCode", row["DefectPositionCode"].ToString()),
                            new OracleParameter(":DefectPositionName", row["DefectPositionName"].ToString()),
                            new OracleParameter(":Remarks", row["Remarks"].ToString()),
                            new OracleParameter(":DisplayNo", row["DisplayNo"]),
                            new OracleParameter(":AccountID", sUserInfo.AccountID),
                            new OracleParameter(":ValueFlag", row["ValueFlag"].ToString()),
                            new OracleParameter(":UpdateUserID", sUserInfo.UserID),
                            new OracleParameter(":CreateUserID", sUserInfo.UserID)
                        };
                        dba.ExecuteNonQuery(addSql, parameters);
                    }
                    else if (row.RowState == DataRowState.Modified)
                    {
                        // AccountID is reset to the caller's account. UpdateTime comes from
                        // DateTime.Now, and the creation columns are not touched.
                        var updateSql = "UPDATE tp_mst_scdefectposition SET " +
                                        " DefectPositionCode = :DefectPositionCode, DefectPositionName = :DefectPositionName, Remarks = :Remarks, DisplayNo = :DisplayNo, AccountID = :AccountID, ValueFlag = :ValueFlag, UpdateUserID = :UpdateUserID, UpdateTime = :UpdateTime WHERE DefectPositionID = :DefectPositionID";
                        IDataParameter[] parameters =
                        {
                            new OracleParameter(":DefectPositionCode", row["DefectPositionCode"].ToString()),
                            new OracleParameter(":DefectPositionName", row["DefectPositionName"].ToString()),
                            new OracleParameter(":Remarks", row["Remarks"].ToString()),
                            new OracleParameter(":DisplayNo", row["DisplayNo"]),
                            new OracleParameter(":AccountID", sUserInfo.AccountID),
                            new OracleParameter(":ValueFlag", row["ValueFlag"].ToString()),
                            new OracleParameter(":UpdateUserID", sUserInfo.UserID),
                            new OracleParameter(":UpdateTime", DateTime.Now),
                            new OracleParameter(":DefectPositionID", row["DefectPositionID"].ToString())
                        };
                        dba.ExecuteNonQuery(updateSql, parameters);
                    }
                    else if (row.RowState == DataRowState.Deleted)
                    {
                        // The key is read from the Original version because a deleted row's
                        // current values cannot be read.
                        var deleteSql = "DELETE tp_mst_scdefectposition  WHERE DefectPositionID = :DefectPositionID";
                        IDataParameter[] parameters =
                        {
                            new OracleParameter(":DefectPositionID", row["DefectPositionID", DataRowVersion.Original].ToString())
                        };
                        dba.ExecuteNonQuery(deleteSql, parameters);
                    }
                }
                // Reached only when every statement succeeded, so all of the pass's changes are
                // committed together.
                dba.Commit();
                dba.Disconnect();
                return returnCode;
            }
            catch (Exception ex)
            {
                // A rollback is attempted only while connected, and then the exception is
                // rethrown.
                if (dba.ConnState == ConnectionState.Open)
                {
                    dba.Rollback();
                    dba.Disconnect();
                }
                throw ex;
            }
            finally
            {
                if (dba.ConnState == ConnectionState.Open) dba.Disconnect();
            }

        }
        #endregion 组件缺陷位置配置

        #region 工序技术段配置(TP_MST_TecDep)
        /// <summary>
        /// 工序技术段配置(TP_MST_TecDep)
        /// </summary>
        /// <param name="sUserInfo">登陆用户</param>
        /// <param name="datatData">存放用户新增的数据(包括:修改和新增的数据)</param>
        /// <returns></returns>
        public static int SaveTecDepData(SUserInfo sUserInfo, DataTable datatData)
        {
            // Unlike the two defect savers, this method runs no duplicate check. Each changed row
            // is written directly, so it returns 3 for no input or 2 after a commit.
            IDBTransaction dba = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);

            try
            {
                // A null or empty table returns 3 before any connection is opened.
                if (datatData == null || datatData.Rows.Count <= 0)
                {
                    return 3;//无5操作
                }
                int returnCode = 2;

                dba.Connect();

                // A single pass both decides and writes, because there is nothing to validate
                // first. Unchanged rows are skipped.
                foreach (DataRow row in datatData.Rows)
                {
                    if (row.RowState == DataRowState.Added)
                    {
                        // An empty DisplayNo is bound as "0", so a blank cell is stored as zero
                        // instead of an empty string. The ID column is left to the database, and
                        // both timestamps use sysdate.
                        string insertString = "INSERT INTO TP_MST_TecDep (Name,TypeFlag,TechnologyFlag,DisplayNo,Remarks,AccountID,ValueFlag,CreateTime,UpdateTime,UpdateUserID,CreateUserID) VALUES (:Name,:TypeFlag,:TechnologyFlag,:DisplayNo,:Remarks,:AccountID,:ValueFlag,sysdate,sysdate,:UpdateUserID,:CreateUserID)";
                        OracleParameter[] insertParameters = new OracleParameter[]{
                            new OracleParameter(":Name",row["Name"].ToString()),
                            new OracleParameter(":TypeFlag",row["TypeFlag"].ToString()),
                            new OracleParameter(":TechnologyFlag",row["TechnologyFlag"].ToString()),
                            new OracleParameter(":DisplayNo",row["DisplayNo"].ToString()==""?"0":row["DisplayNo"].ToString()),
                            new OracleParameter(":Remarks",row["Remarks"].ToString()),
                            new OracleParameter(":AccountID",sUserInfo.AccountID),
                            new OracleParameter(":ValueFlag",row["ValueFlag"].ToString()),
                            new OracleParameter(":UpdateUserID",sUserInfo.UserID),
                            new OracleParameter(":CreateUserID",sUserInfo.UserID),
                        };
                        dba.ExecuteNonQuery(insertString, insertParameters);
                    }
                    else if (row.RowState == DataRowState.Modified)
                    {
                        // The key column is ID. The same blank-to-"0" rule applies to DisplayNo,
                        // and CreateTime and CreateUserID are not updated.
                        string updateString = "UPDATE TP_MST_TecDep SET " +
                            " Name = :Name, TypeFlag = :TypeFlag, TechnologyFlag = :TechnologyFlag, DisplayNo = :DisplayNo, Remarks = :Remarks, AccountID = :AccountID, ValueFlag = :ValueFlag, UpdateUserID = :UpdateUserID, UpdateTime = :UpdateTime WHERE ID = :ID";
                        OracleParameter[] updateParameter = new OracleParameter[]{
                            
                            new OracleParameter(":Name",row["Name"].ToString()),
                            new OracleParameter(":TypeFlag",row["TypeFlag"].ToString()),
                            new OracleParameter(":TechnologyFlag",row["TechnologyFlag"].ToString()),
                            new OracleParameter(":DisplayNo",row["DisplayNo"].ToString()==""?"0":row["DisplayNo"].ToString()),
                            new OracleParameter(":Remarks",row["Remarks"].ToString()),
                            new OracleParameter(":AccountID",sUserInfo.AccountID),
                            new OracleParameter(":ValueFlag",row["ValueFlag"].ToString()),
                            new OracleParameter(":UpdateUserID",sUserInfo.UserID),
                            new OracleParameter(":UpdateTime",DateTime.Now),
                            new OracleParameter(":ID",row["ID"].ToString()),
                        };
                        dba.ExecuteNonQuery(updateString, updateParameter);
                    }
                    else if (row.RowState == DataRowState.Deleted)
                    {
                        // A deleted row only exposes its Original version, which is why the ID is
                        // read from it.
                        string deleteString = "DELETE TP_MST_TecDep  WHERE ID = :ID";
                        OracleParameter[] deleteParameters = new OracleParameter[]{
                            new OracleParameter(":ID",row["ID",DataRowVersion.Original].ToString()),
                        };
                        dba.ExecuteNonQuery(deleteString, deleteParameters);
                    }
                }
                // The commit makes every insert, update and delete of the table visible together.
                dba.Commit();
                dba.Disconnect();
                return returnCode;
            }
            catch (Exception ex)
            {
                // Rolls back and disconnects only if the failure happened while connected, then
                // rethrows.
                if (dba.ConnState == ConnectionState.Open)
                {
                    dba.Rollback();
                    dba.Disconnect();
                }
                throw ex;
            }
            finally
            {
                if (dba.ConnState == ConnectionState.Open) dba.Disconnect();
            }

        }
        #endregion

        // 工序段已流转信息主从表保存
        #region
        public static int SaveTransfer(TecDepEntity tecDepEntity, SUserInfo user)
        {
            // eff1 holds the header's affected-row count and eff2 the sum over all setting rows.
            // Both must be nonzero for a commit.
            int eff1 = 0, eff2 = 0;
            IDBTransaction dba = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                // A PTID of 0 marks a new transfer. Any other value is taken as the key of a
                // stored header to update.
                dba.Connect();
                if (tecDepEntity.PTID == 0)
                {
                    StringBuilder strsql = new StringBuilder();

                    // The header key is drawn from the sequence first, so the same PTID can be
                    // written into the header and into every setting row within this transaction.
                    strsql.Append(@"select SEQ_MST_RPT_Transfer_ID.nextval from dual");
                    int PTID = Convert.ToInt32(dba.GetSqlResultToStr(strsql.ToString(), null));
                    strsql.Clear();

                    strsql.Append(@"Insert into TP_MST_RPT_Transfer");
                    strsql.Append(@"(PTID,Name,LineID,DisplayNo,GroutingDateBegin,");
                    strsql.Append(@" Remarks,AccountID,ValueFlag,");
                    strsql.Append(@"CreateUserID,UpdateUserID)");
                    strsql.Append(@"values(:PTID,:Name,:LineID,:DisplayNo,:GroutingDateBegin,");
                    strsql.Append(@":Remarks,:AccountID,:ValueFlag,");
                    strsql.Append(@":CreateUserID,:UpdateUserID)");

                    // The parameters are typed explicitly, with Int32 for IDs and flags, NVarchar2
                    // for text and Date for GroutingDateBegin, so conversion happens at bind time.
                    IDataParameter[] insertParameters = new OracleParameter[]{
                        new OracleParameter(":PTID",OracleDbType.Int32,PTID,ParameterDirection.Input),
                        new OracleParameter(":Name",OracleDbType.NVarchar2,tecDepEntity.Name,ParameterDirection.Input),
                        new OracleParameter(":LineID",OracleDbType.Int32,tecDepEntity.LineID,ParameterDirection.Input),
                        new OracleParameter(":DisplayNo",OracleDbType.Int32,tecDepEntity.DisplayNo,ParameterDirection.Input),
                        new OracleParameter(":GroutingDateBegin",OracleDbType.Date,tecDepEntity.GroutingDateBegin,ParameterDirection.Input),
                        new OracleParameter(":Remarks",OracleDbType.NVarchar2,tecDepEntity.Remarks,ParameterDirection.Input),
                        new OracleParameter(":AccountID",OracleDbType.Int32,user.AccountID,ParameterDirection.Input),
                        new OracleParameter(":ValueFlag",OracleDbType.Int32,tecDepEntity.ValueFlag,ParameterDirection.Input),
                        new OracleParameter(":CreateUserID",OracleDbType.Int32,user.UserID,ParameterDirection.Input),
                        new OracleParameter(":UpdateUserID",OracleDbType.Int32,user.UserID,ParameterDirection.Input),
                    };
                    // The insert normally affects one row, which makes eff1 = 1.
                    eff1 = dba.ExecuteNonQuery(strsql.ToString(), insertParameters);


                    // One setting row is inserted for each row of the first table of
                    // TransferSetting. The DataRow state is not consulted, so every row is
                    // inserted, deleted ones included only if they are still in Rows.
                    foreach (DataRow row in tecDepEntity.TransferSetting.Tables[0].Rows)
                    {
                        strsql.Clear();

                        strsql.Append(@"select SEQ_MST_RPT_TransferSetting_ID.nextval from dual");
                        // Each setting row takes its own sequence value before its insert.
                        var PTSID = Convert.ToInt32(dba.GetSqlResultToStr(strsql.ToString(), null));
                        strsql.Clear();

                        strsql.Append(@"Insert into TP_MST_RPT_TransferSetting");
                        strsql.Append(@"(PTSID,PTID,PROCEDUREID,OUTTECDEPID,INTECDEPID,PERPROCEDUREID,AccountID,DisplayNo)");
                        strsql.Append(@"Values(:PTSID,:PTID,:PROCEDUREID,:OUTTECDEPID,:INTECDEPID,:PERPROCEDUREID,:AccountID,:DisplayNo)");

                        IDbDataParameter[] insertParameters1 = new OracleParameter[]{
                        new OracleParameter(":PTSID",OracleDbType.Int32,PTSID,ParameterDirection.Input),
                        new OracleParameter(":PTID",OracleDbType.Int32,PTID,ParameterDirection.Input),
                        new OracleParameter(":PROCEDUREID",OracleDbType.Int32,row["PROCEDUREID"],ParameterDirection.Input),
                        new OracleParameter(":OUTTECDEPID",OracleDbType.Int32,row["OUTTECDEPID"],ParameterDirection.Input),
                        new OracleParameter(":INTECDEPID",OracleDbType.Int32,row["INTECDEPID"],ParameterDirection.Input),
                        new OracleParameter(":PERPROCEDUREID",OracleDbType.Int32,row["PERPROCEDUREID"],ParameterDirection.Input),
                        new OracleParameter(":AccountID",OracleDbType.Int32,user.AccountID,ParameterDirection.Input),
                        new OracleParameter(":DisplayNo",OracleDbType.Int32,row["DisplayNo"],ParameterDirection.Input)
                    };
                        // Counts accumulate, so with three setting rows eff2 ends at 3.
                        eff2 += dba.ExecuteNonQuery(strsql.ToString(), insertParameters1);
                    }


                }
                else
                {
                    // For an existing header the fields are updated, then every setting of this
                    // PTID is deleted and the incoming rows are reinserted. After a commit, the
                    // stored settings match TransferSetting row for row.
                    StringBuilder strsql = new StringBuilder();

                    strsql.Append(@"Update TP_MST_RPT_Transfer");
                    strsql.Append(@" Set  Name=:Name,");
                    strsql.Append(@" LineID=:LineID,");
                    strsql.Append(@" DisplayNo=:DisplayNo,");
                    strsql.Append(@" GroutingDateBegin=:GroutingDateBegin,");
                    strsql.Append(@" Remarks=:Remarks,");
                    strsql.Append(@" ValueFlag=:ValueFlag,");
                    strsql.Append(@" UpdateUserID=:UpdateUserID ");
                    // AccountID, CreateUserID and any creation time are not part of the update, so
                    // they keep their stored values.
                    strsql.Append(@" where PTID =:PTID");




                    IDataParameter[] editParameters = new OracleParameter[]{
                        new OracleParameter(":PTID",OracleDbType.Int32,tecDepEntity.PTID,ParameterDirection.Input),
                        new OracleParameter(":Name",OracleDbType.NVarchar2,tecDepEntity.Name,ParameterDirection.Input),
                        new OracleParameter(":LineID",OracleDbType.Int32,tecDepEntity.LineID,ParameterDirection.Input),
                        new OracleParameter(":DisplayNo",OracleDbType.Int32,tecDepEntity.DisplayNo,ParameterDirection.Input),
                        new OracleParameter(":GroutingDateBegin",OracleDbType.Date,tecDepEntity.GroutingDateBegin,ParameterDirection.Input),
                        new OracleParameter(":Remarks",OracleDbType.NVarchar2,tecDepEntity.Remarks,ParameterDirection.Input),
                        new OracleParameter(":ValueFlag",OracleDbType.Int32,tecDepEntity.ValueFlag,ParameterDirection.Input),
                        new OracleParameter(":UpdateUserID",OracleDbType.Int32,user.UserID,ParameterDirection.Input),
                    };
                    // eff1 is the number of headers matched by PTID, and 0 means no stored header
                    // has that key.
                    eff1 = dba.ExecuteNonQuery(strsql.ToString(), editParameters);



                    strsql.Clear();

                    // The delete count is not added to eff2. Removing the old settings is
                    // therefore not enough for a commit; at least one new setting row must be
                    // inserted.
                    strsql.Append(@"delete from  TP_MST_RPT_TransferSetting where  PTID =:PTID");

                    editParameters = new OracleParameter[]{
                        new OracleParameter(":PTID",OracleDbType.Int32,tecDepEntity.PTID,ParameterDirection.Input),
                    };
                    dba.ExecuteNonQuery(strsql.ToString(), editParameters);


                    // The incoming settings are reinserted under the existing PTID, each with a
                    // fresh PTSID.
                    foreach (DataRow row in tecDepEntity.TransferSetting.Tables[0].Rows)
                    {
                        strsql.Clear();

                        strsql.Append(@"select SEQ_MST_RPT_TransferSetting_ID.nextval from dual");
                        // Each setting row takes a new sequence value, so reinserted settings
                        // never reuse their old PTSID.
                        int PTSID = Convert.ToInt32(dba.GetSqlResultToStr(strsql.ToString(), null));
                        strsql.Clear();

                        strsql.Append(@"Insert into TP_MST_RPT_TransferSetting");
                        strsql.Append(@"(PTSID,PTID,PROCEDUREID,OUTTECDEPID,INTECDEPID,PERPROCEDUREID,AccountID,DisplayNo)");
                        strsql.Append(@"Values(:PTSID,:PTID,:PROCEDUREID,:OUTTECDEPID,:INTECDEPID,:PERPROCEDUREID,:AccountID,:DisplayNo)");

                        IDbDataParameter[] insertParameters1 = new OracleParameter[]{
                        new OracleParameter(":PTSID",OracleDbType.Int32,PTSID,ParameterDirection.Input),
                        new OracleParameter(":PTID",OracleDbType.Int32,tecDepEntity.PTID,ParameterDirection.Input),
                        new OracleParameter(":PROCEDUREID",OracleDbType.Int32,row["PROCEDUREID"],ParameterDirection.Input),
                        new OracleParameter(":OUTTECDEPID",OracleDbType.Int32,row["OUTTECDEPID"],ParameterDirection.Input),
                        new OracleParameter(":INTECDEPID",OracleDbType.Int32,row["INTECDEPID"],ParameterDirection.Input),
                        new OracleParameter(":PERPROCEDUREID",OracleDbType.Decimal,row["PERPROCEDUREID"],ParameterDirection.Input),
                        new OracleParameter(":AccountID",OracleDbType.Int32,user.AccountID,ParameterDirection.Input),
                        new OracleParameter(":DisplayNo",OracleDbType.Int32,row["DisplayNo"],ParameterDirection.Input)
                    };
                        // eff2 counts only these reinserts, not the delete above.
                        eff2 += dba.ExecuteNonQuery(strsql.ToString(), insertParameters1);
                    }
                }
                // An empty settings table leaves eff2 at 0 and rolls the whole save back, header
                // included. A header update that matches no PTID does the same through eff1. In
                // both cases no exception is raised, and the method returns 0.
                if (eff1 == 0 || eff2 == 0)
                {
                    // eff1 is zeroed so that the caller sees 0 even when the header statement
                    // itself affected a row.
                    eff1 = 0;
                    dba.Rollback();
                    dba.Disconnect();
                }
                else
                {
                    // Example: a new transfer with three setting rows gives eff1 = 1 and eff2 = 3,
                    // so the save is committed and 1 is returned.
                    dba.Commit();
                    dba.Disconnect();
                }
            }
            catch (Exception ex)
            {
                // An exception at any step, including a sequence read or a conversion of a row
                // value, lands here. The partial header and settings are rolled back while
                // connected.
                if (dba.ConnState == ConnectionState.Open)
                {
                    dba.Rollback();
                    dba.Disconnect();
                }

                // The exception is rethrown, so the return below is not reached on this path.
                throw ex;
            }
            finally
            {
                // Disconnects only if a path above left the connection open.
                if (dba.ConnState == ConnectionState.Open) dba.Disconnect();
            }
            // The method returns the header row count: 1 when committed, 0 when rolled back.
            return eff1;
        }
        #endregion
    }
}
