/*
 * Provides server-side operations for barcode print layouts, barcode print data and logs, and
 * worker groups. Each operation is a static method that takes a client request and the caller's
 * user info and returns a ServiceResultEntity. Writes open an Oracle transaction, run
 * parameterized statements, commit only after every step succeeds, roll back on an exception while
 * the connection is open, and disconnect in finally. Reads open a plain connection, fill
 * DataTables from queries or a stored procedure, and close it in finally. A zero affected-row
 * count on the main statement is reported through the result status rather than an exception, and
 * user and account IDs are taken from sUserInfo instead of the request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brisalin.IBOSS.PRD.Basics.BaseResources.Constant;
using Brisalin.IBOSS.PRD.Basics.DataAccess;
using Brisalin.IBOSS.PRD.Service.DataModels;
using Brisalin.IBOSS.PRD.WCF.DataModels;
using System.Data;
using Oracle.DataAccess.Client;

namespace Brisalin.IBOSS.PRD.Service.SystemModuleLogic
{
    public partial class SystemModuleLogic
    {
        /// <summary>
        /// Saves a layout's design by updating the layout row's binary data, width and height, then
        /// replacing all of its item rows with those in the request's second table. Only the first
        /// row of table 0 is read, and it supplies LAYOUTID, LAYOUTDATA, WIDTH and HEIGHT. Table 1
        /// supplies layoutItemID and ItemCode for each item. On success, Result holds the layout
        /// update count.
        /// </summary>
        public static ServiceResultEntity SaveEditBarCodePrintLayoutData(ClientRequestEntity cre, SUserInfo sUserInfo)
        {
            IDBTransaction dbTransaction = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                dbTransaction.Connect();
                // Indexing throws if the DataSet lacks table 0 or that table is empty, and the
                // catch block rolls back and rethrows as for any other failure.
                DataRow row = cre.Data.Tables[0].Rows[0];

                ServiceResultEntity result = new ServiceResultEntity();
                String strSql = @"UPDATE TP_MST_BARCODEPRINTLAYOUT t
 SET t.LAYOUTDATA = :LAYOUTDATA, t.WIDTH = :WIDTH, t.HEIGHT = :HEIGHT, t.UPDATEUSERID=:UPDATEUSERID
 WHERE t.LAYOUTID = :LAYOUTID";
                List<OracleParameter> paramLists = new List<OracleParameter>();
                paramLists.Add(new OracleParameter(":LAYOUTDATA", OracleDbType.Blob, row["LAYOUTDATA"], ParameterDirection.Input));
                paramLists.Add(new OracleParameter(":WIDTH", OracleDbType.Int32, row["WIDTH"], ParameterDirection.Input));
                paramLists.Add(new OracleParameter(":HEIGHT", OracleDbType.Int32, row["HEIGHT"], ParameterDirection.Input));
                paramLists.Add(new OracleParameter(":LAYOUTID", OracleDbType.Int32, row["LAYOUTID"], ParameterDirection.Input));
                paramLists.Add(new OracleParameter(":UPDATEUSERID", OracleDbType.Int32, sUserInfo.UserID, ParameterDirection.Input));
                int count = dbTransaction.ExecuteNonQuery(strSql, paramLists.ToArray());
                // A zero count means no layout has this LAYOUTID, so the items are never touched
                // and Commit is not reached. The caller sees UpdateZeroCount.
                if (count == 0)
                {
                    result.Status = ServiceResultStatus.UpdateZeroCount;
                    return result;
                }
                result.Result = count;

                // Items are replaced wholesale rather than compared. Every existing item of the
                // layout is deleted, then each live row of table 1 is inserted, so table 1 must
                // hold the complete item set. Deleting zero rows is fine for a layout that has no
                // items yet.
                strSql = @"DELETE FROM TP_MST_BARCODEPRINTITEM WHERE LAYOUTID = :LAYOUTID";
                paramLists.Clear();
                paramLists.Add(new OracleParameter(":LAYOUTID", OracleDbType.Int32, row["LAYOUTID"], ParameterDirection.Input));
                dbTransaction.ExecuteNonQuery(strSql, paramLists.ToArray());

                foreach (DataRow item in cre.Data.Tables[1].Rows)
                {
                    // A Deleted row's current values cannot be read through the indexer, and such
                    // rows represent items removed on the client. Skipping them means a removed
                    // item is simply not reinserted after the wholesale delete.
                    if (item.RowState == DataRowState.Deleted || item.RowState == DataRowState.Detached)
                    {
                        continue;
                    }
                    strSql = @"INSERT INTO TP_MST_BARCODEPRINTITEM(LayoutID,LayoutItemID,ItemCode)VALUES (:LayoutID,:layoutItemID,:ItemCode)";
                    paramLists.Clear();
                    paramLists.Add(new OracleParameter(":LayoutID", OracleDbType.Int32, row["LAYOUTID"], ParameterDirection.Input));
                    paramLists.Add(new OracleParameter(":layoutItemID", OracleDbType.Int32, item["layoutItemID"], ParameterDirection.Input));
                    paramLists.Add(new OracleParameter(":ItemCode", OracleDbType.NVarchar2, item["ItemCode"], ParameterDirection.Input));
                    dbTransaction.ExecuteNonQuery(strSql, paramLists.ToArray());
                }

                // Commit comes only after the layout update, the delete and every insert have
                // succeeded, so a failing insert rolls back the whole save, including the new
                // layout data.
                dbTransaction.Commit();
                return result;
            }
            catch (Exception ex)
            {
                // The state check avoids calling Rollback when Connect itself failed and no
                // connection is open.
                if (dbTransaction != null && dbTransaction.ConnState == ConnectionState.Open)
                {
                    dbTransaction.Rollback();
                }
                throw ex;
            }
            finally
            {
                // Runs on every exit path, including the early UpdateZeroCount return and the
                // rethrow.
                if (dbTransaction != null && dbTransaction.ConnState == ConnectionState.Open)
                {
                    dbTransaction.Disconnect();
                }
            }

        }

        /// <summary>
        /// Reads one layout's header by Properties["LayoutID"], together with its goods type code
        /// and name and a logo display text. The result is a DataSet with a single table, and an
        /// unknown ID yields an empty table with the default status.
        /// </summary>
        public static ServiceResultEntity GetBarCodePrintLayoutInfo(ClientRequestEntity cre, SUserInfo sUserInfo)
        {
            IDBConnection dbConn = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                dbConn.Open();
                // The INNER JOIN drops any layout whose goodstypeid has no goods type row. The
                // LEFT JOIN keeps layouts without a logo, for which decode yields an empty
                // logoNameCode. For a logo named Red with code R1, logoNameCode is "Red[R1]".
                String strSql = @"SELECT t.layoutid
      ,t.layoutname
      ,t.valueflag
      ,t.goodstypeid
      ,gt.goodstypecode
      ,gt.goodstypename
      ,t.logoid
      ,decode(t.logoid, null, '', logo.logoname || '[' || logo.logocode || ']') logoNameCode
      ,t.remarks
  FROM tp_mst_barcodeprintlayout t
 INNER JOIN tp_mst_goodstype gt
    ON gt.goodstypeid = t.goodstypeid
  LEFT JOIN tp_mst_Logo logo
    ON logo.logoid = t.logoid
 WHERE t.layoutid = :layoutid";
                List<OracleParameter> paramLists = new List<OracleParameter>();
                paramLists.Add(new OracleParameter(":layoutid", OracleDbType.Int32, cre.Properties["LayoutID"], ParameterDirection.Input));
                DataTable dt = dbConn.GetSqlResultToDt(strSql, paramLists.ToArray());

                ServiceResultEntity result = new ServiceResultEntity();
                result.Data = new System.Data.DataSet();
                result.Data.Tables.Add(dt);
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (dbConn != null && dbConn.ConnState == ConnectionState.Open)
                {
                    dbConn.Close();
                }
            }
        }

        /// <summary>
        /// Updates a layout's header fields from cre.Properties: name, goods type ID and code,
        /// remarks, valid flag, logo and updating user. Unlike SaveEditBarCodePrintLayoutData, it
        /// leaves the layout data, size and item rows alone. The result carries only a status,
        /// because Result is never set.
        /// </summary>
        public static ServiceResultEntity SaveEditBarCodePrintLayoutInfo(ClientRequestEntity cre, SUserInfo sUserInfo)
        {
            IDBTransaction dbTransaction = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                dbTransaction.Connect();
                ServiceResultEntity result = new ServiceResultEntity();
                String strSql = @"UPDATE TP_MST_BARCODEPRINTLAYOUT t
 SET t.LAYOUTNAME = :LAYOUTNAME, t.GOODSTYPEID = :GOODSTYPEID, t.GOODSTYPECODE = :GOODSTYPECODE
    ,t.REMARKS = :REMARKS, t.Valueflag = :Valueflag, t.UPDATEUSERID=:UPDATEUSERID
    ,t.LogoID = :LogoID
 WHERE t.LAYOUTID = :LAYOUTID";

                List<OracleParameter> paramLists = new List<OracleParameter>();
                paramLists.Add(new OracleParameter(":LAYOUTID", OracleDbType.Int32, cre.Properties["LayoutID"], ParameterDirection.Input));
                paramLists.Add(new OracleParameter(":LAYOUTNAME", OracleDbType.NVarchar2, cre.Properties["LayoutName"], ParameterDirection.Input));
                paramLists.Add(new OracleParameter(":GOODSTYPEID", OracleDbType.Int32, cre.Properties["GoodsTypeID"], ParameterDirection.Input));
                paramLists.Add(new OracleParameter(":GOODSTYPECODE", OracleDbType.NVarchar2, cre.Properties["GoodsTypeCode"], ParameterDirection.Input));
                paramLists.Add(new OracleParameter(":REMARKS", OracleDbType.NVarchar2, cre.Properties["Remarks"], ParameterDirection.Input));
                paramLists.Add(new OracleParameter(":Valueflag", OracleDbType.NVarchar2, cre.Properties["ValueFlag"], ParameterDirection.Input));
                paramLists.Add(new OracleParameter(":UPDATEUSERID", OracleDbType.Int32, sUserInfo.UserID, ParameterDirection.Input));
                paramLists.Add(new OracleParameter(":LogoID", OracleDbType.Int32, cre.Properties["LogoID"], ParameterDirection.Input));
                int count = dbTransaction.ExecuteNonQuery(strSql, paramLists.ToArray());
                // UpdateZeroCount here means LayoutID matched no layout, so there is nothing to
                // commit.
                if (count == 0)
                {
                    result.Status = ServiceResultStatus.UpdateZeroCount;
                    return result;
                }

                dbTransaction.Commit();
                return result;
            }
            catch (Exception ex)
            {
                if (dbTransaction != null && dbTransaction.ConnState == ConnectionState.Open)
                {
                    dbTransaction.Rollback();
                }
                throw ex;
            }
            finally
            {
                if (dbTransaction != null && dbTransaction.ConnState == ConnectionState.Open)
                {
                    dbTransaction.Disconnect();
                }
            }
        }

        /// <summary>
        /// Deletes a layout and its item rows in one transaction. Items are removed first, so no
        /// item rows are left referring to a removed layout. Both statements bind only LAYOUTID,
        /// which lets the same parameter list be reused.
        /// </summary>
        public static ServiceResultEntity DeleteBarCodePrintLayout(ClientRequestEntity cre, SUserInfo sUserInfo)
        {
            IDBTransaction dbTransaction = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                dbTransaction.Connect();
                ServiceResultEntity result = new ServiceResultEntity();
                String strSql = @"DELETE FROM TP_MST_BarCodePrintItem t
 WHERE t.LAYOUTID = :LAYOUTID";
                List<OracleParameter> paramLists = new List<OracleParameter>();
                paramLists.Add(new OracleParameter(":LAYOUTID", OracleDbType.Int32, cre.Properties["LayoutID"], ParameterDirection.Input));
                dbTransaction.ExecuteNonQuery(strSql, paramLists.ToArray());

                strSql = @"DELETE FROM TP_MST_BARCODEPRINTLAYOUT t
 WHERE t.LAYOUTID = :LAYOUTID";
                int count = dbTransaction.ExecuteNonQuery(strSql, paramLists.ToArray());
                // The count comes from the layout delete alone. Zero means no such layout, and the
                // item delete above is then left uncommitted while UpdateZeroCount is returned.
                if (count == 0)
                {
                    result.Status = ServiceResultStatus.UpdateZeroCount;
                    return result;
                }

                dbTransaction.Commit();
                return result;
            }
            catch (Exception ex)
            {
                if (dbTransaction != null && dbTransaction.ConnState == ConnectionState.Open)
                {
                    dbTransaction.Rollback();
                }
                throw ex;
            }
            finally
            {
                if (dbTransaction != null && dbTransaction.ConnState == ConnectionState.Open)
                {
                    dbTransaction.Disconnect();
                }
            }
        }

        /// <summary>
        /// Gathers what the client needs to print one barcode by calling PRO_PM_GETBarCodePrintDATA
        /// and returning the DataSet it yields. Properties must hold Barcode and a boxed bool
        /// IsGBarcode. The cast throws if IsGBarcode is null or of another type, and ToString
        /// throws if Barcode is null.
        /// </summary>
        public static ServiceResultEntity GetBarCodePrintDATA(ClientRequestEntity cre, SUserInfo sUserInfo)
        {
            IDBConnection dbConn = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                dbConn.Open();
                string reqBarcode = cre.Properties["Barcode"].ToString();
                var isGBarcode = (bool)cre.Properties["IsGBarcode"];
                // When IsGBarcode is false, the requested value is first run through
                // FUN_CMN_GetBarCode with the caller's account ID and replaced by its result. When
                // IsGBarcode is true, the value goes to the procedure unchanged.
                if (!isGBarcode)
                {
                    var strSql = "select FUN_CMN_GetBarCode(:barcode,null,:accountid) From DUAL";
                    var paramLists = new[] { new OracleParameter(":barcode", OracleDbType.Varchar2, reqBarcode, ParameterDirection.Input),
                                             new OracleParameter(":accountid", OracleDbType.Int32, sUserInfo.AccountID, ParameterDirection.Input),
                };
                    reqBarcode = dbConn.GetSqlResultToStr(strSql, paramLists);
                }

                ServiceResultEntity result = new ServiceResultEntity();        
                var paramLists2 = new List<OracleParameter>();
                paramLists2.Add(new OracleParameter("in_Barcode", OracleDbType.NVarchar2, reqBarcode, ParameterDirection.Input));
                paramLists2.Add(new OracleParameter("in_AccountID", OracleDbType.Int32, sUserInfo.AccountID, ParameterDirection.Input));
                paramLists2.Add(new OracleParameter("in_UserID", OracleDbType.Int32, sUserInfo.UserID, ParameterDirection.Input));       
                // Output parameters are a status number, a message of up to 2000 characters and
                // two ref cursors, which the connection wrapper returns as the tables of ds.
                paramLists2.Add(new OracleParameter("out_Status", OracleDbType.Int32, ParameterDirection.Output));
                paramLists2.Add(new OracleParameter("out_Message", OracleDbType.NVarchar2, 2000, null, ParameterDirection.Output));
                paramLists2.Add(new OracleParameter("out_LayoutData", OracleDbType.RefCursor, ParameterDirection.Output));
                paramLists2.Add(new OracleParameter("out_PrintData", OracleDbType.RefCursor, ParameterDirection.Output));
                DataSet ds = dbConn.ExecStoredProcedure("PRO_PM_GETBarCodePrintDATA", paramLists2.ToArray());
                // The status and message are read by list position (3 and 4), so reordering or
                // inserting parameters before them breaks these lookups.
                int status = Convert.ToInt32(paramLists2[3].Value.ToString());
                // A negative status marks failure and carries the procedure's message, while zero
                // or any positive value counts as success. In both cases ds is attached, so the
                // client still receives whatever cursors came back.
                if (status < 0)
                {
                    result.Status = ServiceResultStatus.Failed;
                    result.Message = paramLists2[4].Value.ToString();
                }
                result.Data = ds;
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (dbConn != null && dbConn.ConnState == ConnectionState.Open)
                {
                    dbConn.Close();
                }
            }
        }

        /// <summary>
        /// Records one print event by inserting a log row with the barcode, the layout ID, the
        /// caller's account and the creating user. If the insert reports zero rows, the result is
        /// UpdateZeroCount and nothing is committed.
        /// </summary>
        public static ServiceResultEntity SetBarCodePrintLog(ClientRequestEntity cre, SUserInfo sUserInfo)
        {
            IDBTransaction dbTransaction = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                dbTransaction.Connect();
                ServiceResultEntity result = new ServiceResultEntity();
                String strSql = @"INSERT INTO TP_MST_BarCodePrintLog
  (BARCODE, LAYOUTID, ACCOUNTID, CREATEUSERID)
VALUES
  (:BARCODE, :LAYOUTID, :ACCOUNTID, :CREATEUSERID)";

                List<OracleParameter> paramLists = new List<OracleParameter>();
                paramLists.Add(new OracleParameter(":BARCODE", OracleDbType.NVarchar2, cre.Properties["Barcode"], ParameterDirection.Input));
                paramLists.Add(new OracleParameter(":LAYOUTID", OracleDbType.Int32, cre.Properties["LayoutID"], ParameterDirection.Input));
                paramLists.Add(new OracleParameter(":ACCOUNTID", OracleDbType.Int32, sUserInfo.AccountID, ParameterDirection.Input));
                paramLists.Add(new OracleParameter(":CREATEUSERID", OracleDbType.Int32, sUserInfo.UserID, ParameterDirection.Input));
                int count = dbTransaction.ExecuteNonQuery(strSql, paramLists.ToArray());
                if (count == 0)
                {
                    result.Status = ServiceResultStatus.UpdateZeroCount;
                    return result;
                }

                dbTransaction.Commit();
                return result;
            }
            catch (Exception ex)
            {
                if (dbTransaction != null && dbTransaction.ConnState == ConnectionState.Open)
                {
                    dbTransaction.Rollback();
                }
                throw ex;
            }
            finally
            {
                if (dbTransaction != null && dbTransaction.ConnState == ConnectionState.Open)
                {
                    dbTransaction.Disconnect();
                }
            }
        }

        /// <summary>
        /// Returns worker groups and the members of one group, working in two modes. If
        /// Properties["WorkerGroupDetail"] is null, the filtered group list becomes the first table
        /// and the members the second. Otherwise only the members of Properties["GroupID"] are
        /// queried and returned as the sole table.
        /// </summary>
        public static ServiceResultEntity GetWorkerGroupList(ClientRequestEntity cre, SUserInfo sUserInfo)
        {
            IDBConnection dbConn = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                dbConn.Open();
                ServiceResultEntity result = new ServiceResultEntity();
                result.Data = new System.Data.DataSet();
                //查询组
                List<OracleParameter> paramLists = new List<OracleParameter>();
                if (cre.Properties["WorkerGroupDetail"] == null)
                {
                    // Each ":x IS NULL OR ..." pair makes a filter optional, so a null property
                    // disables it. Group name and remarks match as substrings. DefectTypes is a
                    // comma list that must also start and end with a comma. With ",3,7,", a group
                    // of defect type 7 matches because ",7," is found, whereas "3,7" would match
                    // neither 3 nor 7. Rows are sorted by defect type order first, then by group
                    // order.
                    String strSql = @"SELECT wg.workergroupid
      ,wg.workergroupname
      ,wg.remarks
      ,wg.displayno
      ,wg.valueflag
      ,wg.defecttypeid
      ,dt.defecttypename
  FROM TP_MST_WorkerGroup wg
  LEFT JOIN tp_mst_defecttype dt
    ON dt.defecttypeid = wg.defecttypeid
 WHERE wg.accountid = :accountid
   AND (:workergroupid IS NULL OR wg.workergroupid = :workergroupid)
   AND (:GroupName IS NULL OR instr(wg.workergroupname, :GroupName) > 0)
   AND (:DefectTypes IS NULL OR
       instr(:DefectTypes, ','||dt.defecttypeid||',') > 0)
   AND (:remarks IS NULL OR instr(wg.remarks, :remarks) > 0)
   AND (:valueflag IS NULL OR wg.valueflag = :valueflag)
 ORDER BY dt.displayno, dt.defecttypeid, wg.displayno, wg.workergroupid";
                    paramLists.Add(new OracleParameter(":workergroupid", OracleDbType.Int32, cre.Properties["GroupID"], ParameterDirection.Input));
                    paramLists.Add(new OracleParameter(":accountid", OracleDbType.Int32, sUserInfo.AccountID, ParameterDirection.Input));
                    paramLists.Add(new OracleParameter(":GroupName", OracleDbType.NVarchar2, cre.Properties["GroupName"], ParameterDirection.Input));
                    paramLists.Add(new OracleParameter(":DefectTypes", OracleDbType.NVarchar2, cre.Properties["DefectTypes"], ParameterDirection.Input));
                    paramLists.Add(new OracleParameter(":remarks", OracleDbType.NVarchar2, cre.Properties["Remarks"], ParameterDirection.Input));
                    paramLists.Add(new OracleParameter(":valueflag", OracleDbType.NVarchar2, cre.Properties["valueflag"], ParameterDirection.Input));
                    DataTable dtGroup = dbConn.GetSqlResultToDt(strSql, paramLists.ToArray());

                    // When no GroupID was requested, the first group in the sort order is chosen,
                    // and its ID is written back into cre.Properties for the member query below to
                    // read. An empty list returns QueryZeroCount with a DataSet that holds no
                    // tables.
                    if (cre.Properties["GroupID"] == null)
                    {
                        if (dtGroup == null || dtGroup.Rows.Count == 0)
                        {
                            result.Status = ServiceResultStatus.QueryZeroCount;
                            return result;
                        }
                        cre.Properties["GroupID"] = dtGroup.Rows[0]["workergroupid"];
                    }

                    result.Data.Tables.Add(dtGroup);
                }
                //查询组明细
                String strSql2 = @"SELECT u.userid, u.usercode, u.username
  FROM TP_MST_WorkerGroupDetail wgd
  LEFT JOIN tp_mst_user u
    ON u.userid = wgd.workeruserid
 WHERE wgd.workergroupid = :workergroupid
 ORDER BY u.usercode";
                // In detail mode the caller must supply GroupID. A null value makes the equality
                // test match nothing and yields an empty table. The LEFT JOIN keeps members whose
                // user row is missing, with null user columns, and these sort by the null
                // usercode.
                paramLists.Clear();
                paramLists.Add(new OracleParameter(":workergroupid", OracleDbType.Int32, cre.Properties["GroupID"], ParameterDirection.Input));
                DataTable dt2 = dbConn.GetSqlResultToDt(strSql2, paramLists.ToArray());
                result.Data.Tables.Add(dt2);
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (dbConn != null && dbConn.ConnState == ConnectionState.Open)
                {
                    dbConn.Close();
                }
            }
        }

        /// <summary>
        /// Sets a group's valid flag from Properties["ValueFlag"] and records the updating user,
        /// for the group given by Properties["GroupID"]. If no group has that ID the result is
        /// UpdateZeroCount; otherwise the change is committed, and Result is never set.
        /// </summary>
        public static ServiceResultEntity SetWorkerGroupValueFlag(ClientRequestEntity cre, SUserInfo sUserInfo)
        {
            IDBTransaction dbTransaction = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                dbTransaction.Connect();
                ServiceResultEntity result = new ServiceResultEntity();
                String strSql = @"UPDATE TP_MST_WorkerGroup SET ValueFlag = :ValueFlag, UpdateUserID = :UpdateUserID " +
                                @" WHERE workergroupid = :workergroupid";

                List<OracleParameter> paramLists = new List<OracleParameter>();               
                paramLists.Add(new OracleParameter(":ValueFlag", OracleDbType.NVarchar2, cre.Properties["ValueFlag"], ParameterDirection.Input));
                paramLists.Add(new OracleParameter(":UpdateUserID", OracleDbType.Int32, sUserInfo.UserID, ParameterDirection.Input));
                paramLists.Add(new OracleParameter(":workergroupid", OracleDbType.Int32, cre.Properties["GroupID"], ParameterDirection.Input));
                int count = dbTransaction.ExecuteNonQuery(strSql, paramLists.ToArray());
                if (count == 0)
                {
                    result.Status = ServiceResultStatus.UpdateZeroCount;
                    return result;
                }

                dbTransaction.Commit();
                return result;
            }
            catch (Exception ex)
            {
                if (dbTransaction != null && dbTransaction.ConnState == ConnectionState.Open)
                {
                    dbTransaction.Rollback();
                }
                throw ex;
            }
            finally
            {
                if (dbTransaction != null && dbTransaction.ConnState == ConnectionState.Open)
                {
                    dbTransaction.Disconnect();
                }
            }
        }
    }
}
