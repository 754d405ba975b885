/*
 * Server-side handlers for several setup screens, each taking a ClientRequestEntity and the
 * caller's SUserInfo and returning a ServiceResultEntity. Reads open a plain connection, run one
 * or two queries, put the rows in the result's Data and close the connection. Writes open a
 * transaction, commit on success, and roll back when an exception leaves the connection open.
 * Supplier and label-layout rows are scoped by sUserInfo.AccountID. The monthly backup handlers
 * read and change a single Oracle scheduler job. Saving suppliers checks every added or modified
 * row before writing any of them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Oracle.DataAccess.Client;
using Brisalin.IBOSS.PRD.Basics.DataAccess;
using Brisalin.IBOSS.PRD.Basics.BaseResources.Constant;
using Brisalin.IBOSS.PRD.Service.DataModels;
using Brisalin.IBOSS.PRD.WCF.DataModels;

namespace Brisalin.IBOSS.PRD.Service.SystemModuleLogic
{

    /// <summary>
    /// 模具参数设定模块数据处理类
    /// </summary>
    public partial class SystemModuleLogic
    {
        #region 供应商管理
        /// <summary>
        /// Applies a batch of supplier rows in two passes inside one transaction. The first pass
        /// checks names. The second pass inserts, updates or deletes each row according to its
        /// RowState, and skips unchanged rows. On the first duplicate the method returns
        /// SameNameEquipment with the offending name in Message, and nothing from the batch is
        /// written.
        /// </summary>
        public static ServiceResultEntity SaveMouldMaterialSuppliers(ClientRequestEntity cre, SUserInfo sUserInfo)
        {
            // Created before the try so the catch can still roll it back; no connection is made
            // until Connect is called.
            IDBTransaction tran = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                string strSql;
                string result;
                OracleParameter[] param;
                ServiceResultEntity result1 = new ServiceResultEntity();
                // A missing request, a missing DataSet, no tables or an empty first table returns
                // Error before any connection is opened.
                if (cre == null || cre.Data == null || cre.Data.Tables.Count == 0 || cre.Data.Tables[0].Rows.Count == 0)
                {
                    result1.Status = ServiceResultStatus.Error;
                    return result1;
                }
                tran.Connect();
                foreach (DataRow dr in cre.Data.Tables[0].Rows)
                {
                    if (dr.RowState == DataRowState.Added)
                    {
                        // An added row clashes with any existing supplier of the same name in this
                        // account, and with another row of the same name in this table, since
                        // nothing is written until the second loop.
                        strSql = @"SELECT Count(*) FROM TP_MST_MouldMaterialSuppliers WHERE AccountID = :AccountID and SupplierName =:SupplierName ";
                        param = new OracleParameter[]
                        {
                            new OracleParameter(":AccountID",sUserInfo.AccountID),
                            new OracleParameter(":SupplierName",dr["SupplierName"].ToString())
                        };
                        // The count comes back as a string, so any value other than "0" means the
                        // name is already taken in this account.
                        result = tran.GetSqlResultToStr(strSql, param);
                        if (!"0".Equals(result) || SystemModuleDAL.IsRepeatedInBatch(cre.Data.Tables[0], dr, "SupplierName"))
                        {
                            // No write has run yet, so the rollback only releases the open
                            // transaction before the early return.
                            tran.Rollback();
                            tran.Disconnect();
                            result1.Status = ServiceResultStatus.SameNameEquipment;
                            result1.Message = dr["SupplierName"].ToString();
                            return result1;
                        }
                    }
                    else if (dr.RowState == DataRowState.Modified)
                    {
                        // A modified row is compared only against other suppliers, because its own
                        // SupplierID is excluded. For example, if supplier 5 keeps the name "A",
                        // the count is 0; if it is renamed to a name used by supplier 8, the count
                        // is 1 and the save is refused.
                        strSql = @"SELECT Count(*) FROM TP_MST_MouldMaterialSuppliers WHERE AccountID = :AccountID and SupplierName = :SupplierName and SupplierID <> :SupplierID";
                        param = new OracleParameter[]
                        {
                            new OracleParameter(":AccountID",sUserInfo.AccountID),
                            new OracleParameter(":SupplierName",dr["SupplierName"]),
                            new OracleParameter(":SupplierID",dr["SupplierID"])
                        };
                        result = tran.GetSqlResultToStr(strSql, param);
                        if (!"0".Equals(result))
                        {
                            tran.Rollback();
                            tran.Disconnect();
                            result1.Status = ServiceResultStatus.SameNameEquipment;
                            result1.Message = dr["SupplierName"].ToString();
                            return result1;
                        }
                    }
                }

                // This pass is reached only when every added and modified row passed its check. If
                // row 10 fails, rows 1 to 9 are never written either.
                foreach (DataRow dr in cre.Data.Tables[0].Rows)
                {

                    if (dr.RowState == DataRowState.Added)
                    {
                        // The same user ID goes into both CreateUserID and UpdateUserID, so a new
                        // supplier starts with the creator as its last updater.
                        strSql = @"INSERT INTO TP_MST_MouldMaterialSuppliers(SupplierName,DisplayNo,Remarks,AccountID,ValueFlag,UpdateUserID,CreateUserID) VALUES (:SupplierName,:DisplayNo,:Remarks,:AccountID,:ValueFlag,:UserID,:UserID)";

                        param = new OracleParameter[]{
                            new OracleParameter(":SupplierName",dr["SupplierName"].ToString()),
                            new OracleParameter(":DisplayNo",dr["DisplayNo"]),
                            new OracleParameter(":Remarks",dr["Remarks"].ToString()),
                            new OracleParameter(":AccountID",sUserInfo.AccountID),
                            new OracleParameter(":ValueFlag",dr["ValueFlag"].ToString()),
                            new OracleParameter(":UserID",sUserInfo.UserID)
                            };
                        tran.ExecuteNonQuery(strSql, param);
                    }
                    else if (dr.RowState == DataRowState.Modified)
                    {
                        // AccountID is in the WHERE clause as well as the SET list, so a
                        // SupplierID belonging to another account matches no row and nothing is
                        // changed.
                        strSql = @"UPDATE TP_MST_MouldMaterialSuppliers SET  SupplierName = :SupplierName, DisplayNo = :DisplayNo, Remarks = :Remarks, AccountID = :AccountID, ValueFlag = :ValueFlag, UpdateUserID = :UpdateUserID WHERE SupplierID = :SupplierID AND AccountID = :AccountID";
                        param = new OracleParameter[]{
                            new OracleParameter(":SupplierName",dr["SupplierName"].ToString()),
                            new OracleParameter(":DisplayNo",dr["DisplayNo"]),
                            new OracleParameter(":Remarks",dr["Remarks"]),
                            new OracleParameter(":AccountID",sUserInfo.AccountID),
                            new OracleParameter(":ValueFlag",dr["ValueFlag"]),
                            new OracleParameter(":UpdateUserID",sUserInfo.UserID),
                            new OracleParameter(":SupplierID",dr["SupplierID"])
                        };
                        tran.ExecuteNonQuery(strSql, param);
                    }
                    else if (dr.RowState == DataRowState.Deleted)
                    {
                        // Deleted rows can only be read through their Original version; reading
                        // dr["SupplierID"] directly on a deleted DataRow throws
                        // DeletedRowInaccessibleException.
                        strSql = @"DELETE TP_MST_MouldMaterialSuppliers  WHERE SupplierID = :SupplierID AND AccountID = :AccountID";
                        param = new OracleParameter[]{
                            new OracleParameter(":SupplierID",dr["SupplierID",DataRowVersion.Original].ToString()),
                            new OracleParameter(":AccountID",sUserInfo.AccountID)
                        };
                        tran.ExecuteNonQuery(strSql, param);
                    }
                }
                // The commit makes every insert, update and delete of the batch visible together.
                tran.Commit();
                tran.Disconnect();
                return result1;
            }
            catch (Exception ex)
            {
                // If the failure came before Connect, or the connection is already closed, there
                // is nothing to roll back, so this step is skipped before rethrowing.
                if (tran.ConnState == ConnectionState.Open)
                {
                    tran.Rollback();
                    tran.Disconnect();
                }
                throw ex;
            }
        }
        #endregion
        #region 模具系统数据设定 start
        /// <summary>
        /// 获取月度备份任务的配置信息
        /// </summary>
        public static ServiceResultEntity GetMST040101(ClientRequestEntity cre, SUserInfo sUserInfo)
        {
            // Returns the current settings of the monthly backup scheduler job as a DataSet. If
            // the job does not exist, the table is empty.
            IDBConnection conn = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                ServiceResultEntity result = new ServiceResultEntity();
                string strSql;
                DataSet ds;
                // USER_SCHEDULER_JOBS lists only jobs owned by the connecting schema, so the job
                // must belong to the account in the connection string. LAST_START_DATE and
                // NEXT_RUN_DATE let the screen show when the job last ran and when it runs next.
                strSql = @"SELECT JOB_NAME, REPEAT_INTERVAL, LAST_START_DATE, NEXT_RUN_DATE, ENABLED
  FROM USER_SCHEDULER_JOBS
 WHERE JOB_NAME = 'BAKUP_INPRODUCTION_BYMONTH'";

                conn.Open();

                ds = conn.GetSqlResultToDs(strSql);

                result.Data = ds;

                conn.Close();
                return result;
            }
            catch (Exception ex)
            {
                if (conn.ConnState == ConnectionState.Open)
                {
                    conn.Close();
                }
                throw ex;
            }
        }

        /// <summary>
        /// 设置月度备份任务的配置信息
        /// </summary>
        public static ServiceResultEntity SetMST040101(ClientRequestEntity cre, SUserInfo sUserInfo)
        {
            // Reconfigures the monthly backup job from the request. cre.Request carries the new
            // repeat interval. The Enabled, DeleteMonthBackup and Run properties act as "1" flags.
            // The steps run in order: set the interval, enable or disable the job, optionally
            // delete this month's backup rows, then optionally start the job.
            IDBTransaction tran = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                ServiceResultEntity result = new ServiceResultEntity();

                // An empty interval string is treated as invalid input and returns Error before
                // connecting.
                if (cre == null || cre.Request == null || cre.Request.ToString() == "")
                {
                    result.Status = ServiceResultStatus.Error;
                    return result;
                }

                string strSql;

                tran.Connect();

                OracleParameter[] param;
                // The parameter names "name", "attribute" and "value" bind by name to the
                // arguments of DBMS_SCHEDULER.SET_ATTRIBUTE, which sets the job's repeat_interval
                // to the client's calendar string.
                param = new OracleParameter[] {
                                    new OracleParameter("name","BAKUP_INPRODUCTION_BYMONTH"), 
                                    new OracleParameter("attribute","repeat_interval"), 
                                    new OracleParameter("value",cre.Request.ToString()) 
                                    };

                tran.ExecStoredProcedure("sys.dbms_scheduler.set_attribute" ,param);

                param = new OracleParameter[] { 
                                    new OracleParameter("name","BAKUP_INPRODUCTION_BYMONTH"), 
                                    };

                // Only the exact string "1" enables the job; any other value disables it.
                if (cre.Properties["Enabled"].ToString() == "1")
                {
                    tran.ExecStoredProcedure("sys.dbms_scheduler.enable",param);
                }
                else
                {
                    tran.ExecStoredProcedure("sys.dbms_scheduler.disable", param);
                }

                if (cre.Properties["DeleteMonthBackup"].ToString() == "1")
                {
                    // trunc(sysdate, 'mm') is the first day of the current month. Run on the 17th
                    // of a month, it removes only rows whose backupmonth is the 1st of that month,
                    // so earlier months' backups stay.
                    strSql=@"delete from tp_pm_inproduction_bakbymonth inpb where inpb.backupmonth = trunc(sysdate, 'mm')";
                    tran.ExecuteNonQuery(strSql);
                }

                if (cre.Properties["Run"].ToString() == "1")
                {
                    // Passing false for use_current_session runs the job in a background scheduler
                    // session. This call therefore does not wait for the backup to finish before
                    // committing and returning.
                    strSql = @"begin
sys.dbms_scheduler.run_job('BAKUP_INPRODUCTION_BYMONTH', false);
end;";
                    tran.ExecuteNonQuery(strSql);
                }
                tran.Commit();
                tran.Disconnect();
                return result;
            }
            catch (Exception ex)
            {
                if (tran.ConnState == ConnectionState.Open)
                {
                    tran.Rollback();
                    tran.Disconnect();
                }
                throw ex;
            }
        }

        #endregion 模具系统数据设定 end


        #region 系统升级记录 start

        /// <summary>
        /// 获取系统升级记录
        /// </summary>
        public static ServiceResultEntity GetSYS0211(ClientRequestEntity cre, SUserInfo sUserInfo)
        {
            // Reads the system upgrade history for display.
            IDBConnection conn = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                ServiceResultEntity result = new ServiceResultEntity();
                string strSql;
                DataSet ds;
                // The left join keeps a release that has no description lines, with null desno and
                // description. A release with several lines appears once per line. Releases are
                // listed newest first by releaseid, and each release's lines follow in desno
                // order. releaseid 0 is excluded.
                strSql = @"SELECT ur.version, ur.releasedate, ur.upgradetime, ud.desno, ud.description
  FROM t_sys_upgraderecord ur
  LEFT JOIN t_sys_upgradedescription ud
    ON ud.releaseid = ur.releaseid
 WHERE ur.releaseid <> 0
 ORDER BY ur.releaseid DESC, ud.desno";

                conn.Open();

                ds = conn.GetSqlResultToDs(strSql);

                result.Data = ds;

                conn.Close();
                return result;
            }
            catch (Exception ex)
            {
                if (conn.ConnState == ConnectionState.Open)
                {
                    conn.Close();
                }
                throw ex;
            }
        }



        #endregion 系统升级记录 end

        #region 模具标签打印模板 Start
        /// <summary>
        /// Lists the account's mould label print layouts, filtered by optional request properties.
        /// A null property disables its filter. The connection is opened inside the try, and the
        /// finally closes it whether the method returns or throws.
        /// </summary>
        public static ServiceResultEntity GetMouldLablePrintLayoutList(ClientRequestEntity cre, SUserInfo sUserInfo)
        {
            IDBConnection conn = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);

            try
            {
                conn.Open();
                string strSql;
                // Layout name and remarks match anywhere in the text (instr > 0), while goods type
                // code must match from the start (instr = 1). For example, "01" matches "0102" but
                // not "1001". When a code filter is given, layouts with no goods type drop out,
                // because instr on a null code is null.
                strSql = @"SELECT t.layoutid
      ,t.layoutname
      ,t.width
      ,t.height
      ,gt.goodstypename
      ,gt.goodstypecode
      ,t.remarks
      ,t.valueflag
  FROM tp_mst_MouldLableprintlayout t
  LEFT JOIN tp_mst_goodstype gt
    ON gt.goodstypeid = t.goodstypeid
 WHERE t.accountid = :accountid
   AND (:layoutname IS NULL OR instr(t.layoutname, :layoutname) > 0)
   AND (:goodstypecode IS NULL OR
       instr(gt.goodstypecode, :goodstypecode) = 1)
   AND (:remarks IS NULL OR instr(t.remarks, :remarks) > 0)
   AND (:valueflag IS NULL OR t.valueflag = :valueflag)
 ORDER BY gt.goodstypecode";

                List<OracleParameter> param = new List<OracleParameter>();
                param.Add(new OracleParameter(":accountid", OracleDbType.Int32, sUserInfo.AccountID, ParameterDirection.Input));
                param.Add(new OracleParameter(":layoutname", OracleDbType.NVarchar2, cre.Properties["layoutname"], ParameterDirection.Input));
                param.Add(new OracleParameter(":goodstypecode", OracleDbType.NVarchar2, cre.Properties["goodstypecode"], ParameterDirection.Input));
                param.Add(new OracleParameter(":remarks", OracleDbType.NVarchar2, cre.Properties["remarks"], ParameterDirection.Input));
                param.Add(new OracleParameter(":valueflag", OracleDbType.NVarchar2, cre.Properties["valueflag"], ParameterDirection.Input));
                DataTable dtMouldLablePrintLayoutList = conn.GetSqlResultToDt(strSql, param.ToArray());

                ServiceResultEntity result = new ServiceResultEntity();
                // No matching layout gives NORMAL_NotExist with Data left unset, rather than an
                // empty table.
                if (dtMouldLablePrintLayoutList == null || dtMouldLablePrintLayoutList.Rows.Count == 0)
                {
                    result.Status = ServiceResultStatus.NORMAL_NotExist;
                    return result;
                }

                // The table is wrapped in a new DataSet because the result carries data only as a
                // DataSet.
                result.Data = new DataSet();
                result.Data.Tables.Add(dtMouldLablePrintLayoutList);

                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (conn != null && conn.ConnState == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Reports through Result whether the requested goods type is already used by another
        /// layout of the account. Result is true when at least one layout ID comes back and false
        /// otherwise; Status is not set here.
        /// </summary>
        public static ServiceResultEntity IsExistMouldLablePrintLayout(ClientRequestEntity cre, SUserInfo sUserInfo)
        {
            IDBConnection conn = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);

            try
            {
                conn.Open();
                string strSql;
                // Checks whether another layout of the account already uses the same goods type;
                // both null counts as a match, and when layoutid is given that layout itself is
                // excluded so editing keeps its own type.
                strSql = @"SELECT t.layoutid
  FROM tp_mst_MouldLableprintlayout t
 WHERE  ((:goodstypeid is null and t.goodstypeid is null) or (t.goodstypeid = :goodstypeid))
   AND (:layoutid is null or :layoutid <> t.layoutid)
   AND t.accountid = :accountid";

                List<OracleParameter> param = new List<OracleParameter>();
                // GoodsTypeID and layoutid are read from the request properties. A null layoutid
                // means a new layout, so every layout of that goods type counts.
                param.Add(new OracleParameter(":goodstypeid", OracleDbType.Int32, cre.Properties["GoodsTypeID"], ParameterDirection.Input));
                param.Add(new OracleParameter(":layoutid", OracleDbType.Int32, cre.Properties["layoutid"], ParameterDirection.Input));
                param.Add(new OracleParameter(":accountid", OracleDbType.Int32, sUserInfo.AccountID, ParameterDirection.Input));
                DataTable dtMouldLablePrintLayoutList = conn.GetSqlResultToDt(strSql, param.ToArray());

                ServiceResultEntity result = new ServiceResultEntity();
                if (dtMouldLablePrintLayoutList == null || dtMouldLablePrintLayoutList.Rows.Count == 0)
                {
                    result.Result = false;
                    return result;
                }
                result.Result = true;
                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (conn != null && conn.ConnState == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }



        /// <summary>
        /// Returns the whole label item catalog, ordered by displayno, so the designer can offer
        /// each item with its name, sample, style and control code. The catalog is shared and is
        /// not filtered by account.
        /// </summary>
        public static ServiceResultEntity GetMouldLablePrintItem(ClientRequestEntity cre, SUserInfo sUserInfo)
        {

            IDBConnection conn = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);

            try
            {
                conn.Open();
                string strSql;
                strSql = @"SELECT s.itemcode
      ,s.itemname
      ,s.itemsample
      ,s.itemstyle
      ,s.controlcode
      ,s.displayno
  FROM tp_sys_MouldLableprintitem s
 ORDER BY s.displayno";

                DataSet dsMouldLablePrintItem = conn.GetSqlResultToDs(strSql);

                ServiceResultEntity result = new ServiceResultEntity();
                result.Data = dsMouldLablePrintItem;

                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (conn != null && conn.ConnState == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Loads one layout for editing as two tables. Table 0 holds the layout header, with at
        /// most one row for this account. Table 1 holds the layout's items, joined to the catalog
        /// for their names, samples, styles and control codes.
        /// </summary>
        public static ServiceResultEntity GetMouldLablePrintLayout(ClientRequestEntity cre, SUserInfo sUserInfo)
        {
            IDBConnection conn = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);

            try
            {
                conn.Open();
                string strSql;
                strSql = @"SELECT t.layoutid
      ,t.layoutname
      ,t.layoutdata
      ,t.goodstypeid
      ,gt.goodstypecode
      ,gt.goodstypename
      ,t.width
      ,t.height
      ,t.remarks
  FROM tp_mst_MouldLableprintlayout t
 LEFT JOIN tp_mst_goodstype gt
    ON gt.goodstypeid = t.goodstypeid
 WHERE t.layoutid = :layoutid
   AND t.accountid = :accountid";
                List<OracleParameter> param = new List<OracleParameter>();
                // The same two parameters serve both queries, since both use :layoutid and
                // :accountid.
                param.Add(new OracleParameter(":layoutid", OracleDbType.Int32, cre.Properties["LayoutID"], ParameterDirection.Input));
                param.Add(new OracleParameter(":accountid", OracleDbType.Int32, sUserInfo.AccountID, ParameterDirection.Input));

                DataTable dtLayout = conn.GetSqlResultToDt(strSql, param.ToArray());

                ServiceResultEntity result = new ServiceResultEntity();
                result.Data = new DataSet();
                // The header table is added even when it is empty, so the caller can always index
                // Tables[0] and Tables[1].
                result.Data.Tables.Add(dtLayout);

                // The inner join drops any layout item whose itemcode has no catalog entry. The
                // EXISTS clause limits items to layouts of the caller's account, because the item
                // rows are matched here by layoutid alone.
                strSql = @"SELECT t.layoutid
      ,t.layoutitemid
      ,t.itemcode
      ,s.itemname
      ,s.itemsample
      ,s.itemstyle
      ,s.controlcode
  FROM tp_mst_MouldLableprintitem t
 INNER JOIN tp_sys_MouldLableprintitem s
    ON s.itemcode = t.itemcode
 WHERE t.layoutid = :layoutid
   AND EXISTS (SELECT 1
          FROM tp_mst_MouldLableprintlayout l
         WHERE l.layoutid = t.layoutid
           AND l.accountid = :accountid)";

                DataTable dtItem = conn.GetSqlResultToDt(strSql, param.ToArray());
                result.Data.Tables.Add(dtItem);

                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (conn != null && conn.ConnState == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Inserts a new layout from Tables[0].Rows[0] and its items from Tables[1] in one
        /// transaction. It returns the new layout ID in Result.
        /// </summary>
        public static ServiceResultEntity SaveAddMouldLablePrintLayoutData(ClientRequestEntity cre, SUserInfo sUserInfo)
        {
            IDBTransaction tran = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                tran.Connect();

                DataRow dr = cre.Data.Tables[0].Rows[0];

                // The ID is drawn from the sequence before the insert so the item rows can
                // reference it and the caller can receive it. A sequence value is consumed even if
                // the save later fails, so layout IDs can have gaps.
                string strSql = "select SEQ_MST_MouldLblPRINTLAYOUT_ID.Nextval from dual";
                int seq = Convert.ToInt32(tran.GetSqlResultToObj(strSql));
                ServiceResultEntity result = new ServiceResultEntity();
                result.Result = seq;

                strSql = @"INSERT INTO TP_MST_MouldLablePRINTLAYOUT
  (LAYOUTID
  ,LAYOUTNAME
  ,LAYOUTDATA
  ,GOODSTYPEID
  ,GOODSTYPECODE
  ,WIDTH
  ,HEIGHT
  ,REMARKS
  ,ACCOUNTID
  ,CREATEUSERID
  ,UPDATEUSERID)
VALUES
  (:LAYOUTID
  ,:LAYOUTNAME
  ,:LAYOUTDATA
  ,:GOODSTYPEID
  ,:GOODSTYPECODE
  ,:WIDTH
  ,:HEIGHT
  ,:REMARKS
  ,:ACCOUNTID
  ,:CREATEUSERID
  ,:CREATEUSERID)";

                List<OracleParameter> param = new List<OracleParameter>();
                param.Add(new OracleParameter(":LAYOUTID", OracleDbType.Int32, seq, ParameterDirection.Input));
                param.Add(new OracleParameter(":LAYOUTNAME", OracleDbType.NVarchar2, dr["LAYOUTNAME"], ParameterDirection.Input));
                // The layout design is passed as a BLOB value taken straight from the row.
                param.Add(new OracleParameter(":LAYOUTDATA", OracleDbType.Blob, dr["LAYOUTDATA"], ParameterDirection.Input));
                param.Add(new OracleParameter(":GOODSTYPEID", OracleDbType.Int32, dr["GOODSTYPEID"], ParameterDirection.Input));
                param.Add(new OracleParameter(":GOODSTYPECODE", OracleDbType.NVarchar2, dr["GOODSTYPECODE"], ParameterDirection.Input));
                param.Add(new OracleParameter(":WIDTH", OracleDbType.Int32, dr["WIDTH"], ParameterDirection.Input));
                param.Add(new OracleParameter(":HEIGHT", OracleDbType.Int32, dr["HEIGHT"], ParameterDirection.Input));
                param.Add(new OracleParameter(":REMARKS", OracleDbType.NVarchar2, dr["REMARKS"], ParameterDirection.Input));
                param.Add(new OracleParameter(":ACCOUNTID", OracleDbType.Int32, sUserInfo.AccountID, ParameterDirection.Input));
                param.Add(new OracleParameter(":CREATEUSERID", OracleDbType.Int32, sUserInfo.UserID, ParameterDirection.Input));

                int res = tran.ExecuteNonQuery(strSql, param.ToArray());
                // When no row was inserted, the method returns Error without committing; Result
                // still holds the drawn sequence value.
                if (res == 0)
                {
                    result.Status = ServiceResultStatus.Error;
                    return result;
                };

                foreach (DataRow drItem in cre.Data.Tables[1].Rows)
                {
                    // Deleted rows cannot be read and detached rows are not part of the table, so
                    // only live item rows are inserted.
                    if (drItem.RowState == DataRowState.Deleted || drItem.RowState == DataRowState.Detached) continue;

                    strSql = @"INSERT INTO TP_MST_MouldLablePRINTITEM(LayoutID,LayoutItemID,ItemCode)VALUES (:LayoutID,:layoutItemID,:ItemCode)";
                    // The list is emptied and reused so each item insert gets exactly its three
                    // parameters.
                    param.Clear();
                    param.Add(new OracleParameter(":LayoutID", OracleDbType.Int32, seq, ParameterDirection.Input));
                    param.Add(new OracleParameter(":layoutItemID", OracleDbType.Int32, drItem["layoutItemID"], ParameterDirection.Input));
                    param.Add(new OracleParameter(":ItemCode", OracleDbType.NVarchar2, drItem["ItemCode"], ParameterDirection.Input));

                    tran.ExecuteNonQuery(strSql, param.ToArray());
                }

                // The commit makes the layout and all its items visible together; the finally then
                // disconnects.
                tran.Commit();
                return result;
            }
            catch (Exception ex)
            {
                // The rollback undoes the layout insert and any items already written. It runs
                // only while the connection is open, so a failure before Connect skips straight to
                // the rethrow.
                if (tran != null && tran.ConnState == ConnectionState.Open)
                {
                    tran.Rollback();
                }
                throw ex;
            }
            finally
            {
                if (tran != null && tran.ConnState == ConnectionState.Open)
                {
                    tran.Disconnect();
                }
            }
        }
        #endregion 模具标签打印模板 end
    }
}
