/*
 * Serves the master-data screens for worker groups and their member lists, barcode printers, PLCs
 * and mould material suppliers, always limited to the caller's AccountID from sUserInfo. The read
 * methods open a plain connection, run one SELECT, close it and return the DataSet in sre.Data.
 * The save methods use a transaction. They check names or concurrency first, then apply inserts,
 * updates and deletes, and commit. On any exception they roll back while the connection is still
 * open and rethrow. Expected business failures come back as sre.Status values such as
 * DataConcurrencyException or ObjectAlreadyExist rather than as exceptions.
 */
namespace Brisalin.IBOSS.PRD.Service.SystemModuleLogic
{
    using Brisalin.IBOSS.PRD.Basics.BaseResources.Constant;
    using Brisalin.IBOSS.PRD.Basics.DataAccess;
    using Brisalin.IBOSS.PRD.Service.DataModels;
    using Brisalin.IBOSS.PRD.WCF.DataModels;
    using Oracle.DataAccess.Client;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    public partial class SystemModuleLogic
    {
        /// <summary>
        /// Saves one worker group and its member list in a single transaction. Row 0 of Tables[0]
        /// carries the group fields. A workergroupid greater than 0 selects the edit path; 0 or a
        /// negative value selects the create path. Every row of Tables[1] supplies one member
        /// USERID. Example: workergroupid 7 with two member rows updates group 7, deletes its old
        /// members and inserts the two new ones. On success the returned sre keeps its default
        /// status.
        /// </summary>
        public static ServiceResultEntity SetWorkerGroup(ClientRequestEntity cre, SUserInfo sUserInfo)
        {

            // Created before the try block so the catch and finally blocks can still reach it. The
            // connection itself is opened inside the try, so a failed Connect also goes through
            // the catch path.
            IDBTransaction db = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);

            try
            {
                db.Connect();

                ServiceResultEntity sre = new ServiceResultEntity();
                #region 业务逻辑
                // Only the first header row is read and any further rows in Tables[0] are ignored.
                // An empty Tables[0] or a missing table throws here, before any SQL runs.
                DataRow dr = cre.Data.Tables[0].Rows[0];

                // Convert.ToInt32 throws on DBNull, so the client must always send a
                // workergroupid, using 0 or less for a new group.
                int workergroupid = Convert.ToInt32(dr["workergroupid"]);
                // One parameter list is reused for several statements, so it is cleared before
                // each later statement is built.
                List<OracleParameter> parav = new List<OracleParameter>();
                int rowCount = 0;
                if (workergroupid > 0)
                {
                    #region 修改工位组
                    string updateWorkerGroupSql =
                        @"UPDATE TP_MST_WorkerGroup wg
                           SET wg.workergroupname = :workergroupname
                              ,wg.defecttypeid    = :defecttypeid
                              ,wg.remarks         = :remarks
                              ,wg.displayno       = :displayno
                              ,wg.updateuserid    = :updateuserid
                         WHERE wg.workergroupid = :workergroupid
                           AND wg.accountid = :accountid";

                    parav.Add(new OracleParameter(":workergroupname", OracleDbType.NVarchar2, dr["workergroupname"], ParameterDirection.Input));
                    parav.Add(new OracleParameter(":defecttypeid", OracleDbType.Int32, dr["defecttypeid"], ParameterDirection.Input));
                    parav.Add(new OracleParameter(":remarks", OracleDbType.NVarchar2, dr["remarks"], ParameterDirection.Input));
                    parav.Add(new OracleParameter(":displayno", OracleDbType.Int32, dr["displayno"], ParameterDirection.Input));
                    parav.Add(new OracleParameter(":updateuserid", OracleDbType.Int32, sUserInfo.UserID, ParameterDirection.Input));
                    parav.Add(new OracleParameter(":workergroupid", OracleDbType.Int32, workergroupid, ParameterDirection.Input));
                    parav.Add(new OracleParameter(":accountid", OracleDbType.Int32, sUserInfo.AccountID, ParameterDirection.Input));
                    // The WHERE clause also matches accountid. A group id that belongs to another
                    // account therefore updates nothing and ends up in the concurrency branch
                    // below.
                    rowCount = db.ExecuteNonQuery(updateWorkerGroupSql, parav.ToArray());

                    // Zero affected rows means the group is gone or is not in this account. The
                    // method returns without committing and without touching the member rows, and
                    // the finally block still disconnects.
                    if (rowCount == 0)
                    {
                        sre.Status = ServiceResultStatus.DataConcurrencyException;

                        return sre;
                    }
                    #endregion 修改工位组

                    #region 删除名单

                    // The member list is replaced as a whole. Every existing detail row of the
                    // group is deleted here and the rows in Tables[1] are inserted afterwards, so
                    // a member missing from Tables[1] is dropped from the group.
                    string deleteSql = @"DELETE FROM TP_MST_WorkerGroupDetail wgd WHERE wgd.workergroupid = :workergroupid";

                    parav.Clear();
                    parav.Add(new OracleParameter(":workergroupid", OracleDbType.Int32, workergroupid, ParameterDirection.Input));
                    db.ExecuteNonQuery(deleteSql, parav.ToArray());
                    #endregion 删除名单

                }
                else
                {
                    #region 添加工位组

                    // The new id is taken from the sequence before the INSERT so the same value
                    // can be reused for the header row and every member row below.
                    string getMaxWorkerGroupIDSQL = "select SEQ_MST_WORKERGROUP_ID.NEXTVAL from dual";
                    workergroupid = Convert.ToInt32(db.GetSqlResultToObj(getMaxWorkerGroupIDSQL, null));

                    // New groups are always created active, with VALUEFLAG set to the literal '1'.
                    // The :USERID placeholder fills both CREATEUSERID and UPDATEUSERID.
                    string insertWorkerGroupSQL = @"INSERT INTO TP_MST_WORKERGROUP
  (WORKERGROUPID
  ,WORKERGROUPNAME
  ,DEFECTTYPEID
  ,REMARKS
  ,DISPLAYNO
  ,ACCOUNTID
  ,VALUEFLAG
  ,CREATEUSERID
  ,UPDATEUSERID)
VALUES
  (:WORKERGROUPID
  ,:WORKERGROUPNAME
  ,:DEFECTTYPEID
  ,:REMARKS
  ,:DISPLAYNO
  ,:ACCOUNTID
  ,'1'
  ,:USERID
  ,:USERID)";

                    // On this path parav is still empty, because the edit branch is the only one
                    // that adds parameters before this point.
                    parav.Add(new OracleParameter(":WORKERGROUPID", OracleDbType.Int32, workergroupid, ParameterDirection.Input));
                    parav.Add(new OracleParameter(":WORKERGROUPNAME", OracleDbType.NVarchar2, dr["workergroupname"], ParameterDirection.Input));
                    parav.Add(new OracleParameter(":DEFECTTYPEID", OracleDbType.Int32, dr["defecttypeid"], ParameterDirection.Input));
                    parav.Add(new OracleParameter(":REMARKS", OracleDbType.NVarchar2, dr["remarks"], ParameterDirection.Input));
                    parav.Add(new OracleParameter(":DISPLAYNO", OracleDbType.Int32, dr["displayno"], ParameterDirection.Input));
                    parav.Add(new OracleParameter(":USERID", OracleDbType.Int32, sUserInfo.UserID, ParameterDirection.Input));
                    parav.Add(new OracleParameter(":ACCOUNTID", OracleDbType.Int32, sUserInfo.AccountID, ParameterDirection.Input));

                    // The affected row count is not checked on the create path. A failure here
                    // surfaces only as an exception.
                    db.ExecuteNonQuery(insertWorkerGroupSQL, parav.ToArray());
                    #endregion 添加工位组

                }

                // Runs on both paths. By now workergroupid holds either the edited id or the
                // freshly drawn sequence value.
                string insertDetailSql =
                @"INSERT INTO TP_MST_WORKERGROUPDETAIL
  (WORKERGROUPID, WORKERUSERID, ACCOUNTID, CREATEUSERID, UPDATEUSERID)
VALUES
  (:WORKERGROUPID, :WORKERUSERID, :ACCOUNTID, :USERID, :USERID)";


                // Inserts one detail row per member. An empty Tables[1] leaves the group with no
                // members, and a DataSet without a second table throws here, which rolls back the
                // header change too.
                foreach (DataRow d in cre.Data.Tables[1].Rows)
                {
                    parav.Clear();
                    parav.Add(new OracleParameter(":WORKERGROUPID", OracleDbType.Int32, workergroupid, ParameterDirection.Input));
                    // The member id comes from the USERID column of each Tables[1] row and is
                    // bound as NVarchar2, while the caller's own id is bound as Int32.
                    parav.Add(new OracleParameter(":WORKERUSERID", OracleDbType.NVarchar2, d["USERID"], ParameterDirection.Input));
                    parav.Add(new OracleParameter(":ACCOUNTID", OracleDbType.Int32, sUserInfo.AccountID, ParameterDirection.Input));
                    parav.Add(new OracleParameter(":USERID", OracleDbType.Int32, sUserInfo.UserID, ParameterDirection.Input));
                    db.ExecuteNonQuery(insertDetailSql, parav.ToArray());

                }
                #endregion 业务逻辑

                // The commit happens only after the header statement and every member insert have
                // succeeded. A failure at any step therefore leaves both tables unchanged.
                db.Commit();
                return sre;
            }
            catch (Exception ex)
            {
                // A rollback is only attempted on an open connection. If Connect itself failed,
                // there is no transaction to undo.
                if (db != null && db.ConnState == ConnectionState.Open)
                {
                    db.Rollback();
                }

                throw ex;
            }
            finally
            {
                // Runs on every exit, including the early concurrency return and the rethrow, so
                // the connection is released in each case.
                if (db != null && db.ConnState == ConnectionState.Open)
                {
                    db.Disconnect();
                }
            }
        }

        /// <summary>
        /// Returns the active barcode printers of the caller's account, those with valueflag '1',
        /// sorted by displayno. Only the id, name, remarks and display order columns are included,
        /// which suits selection lists.
        /// </summary>
        public static ServiceResultEntity GetBarcodePrinter(ClientRequestEntity cre, SUserInfo sUserInfo)
        {
            // A plain connection with no transaction is enough because this method only reads.
            IDBConnection db = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                #region 业务逻辑
                ServiceResultEntity sre = new ServiceResultEntity();
                string sql = "Select PrinterID,PrinterName,Remarks,displayno " +
                             " from TP_MST_BarCodePrinter " +
                             " where AccountID = :AccountID and valueflag = '1' order by displayno";

                // The parameter is built from the value alone, so its Oracle type is inferred from
                // sUserInfo.AccountID.
                OracleParameter[] param = new OracleParameter[] { new OracleParameter(":AccountID", sUserInfo.AccountID) };
                db.Open();
                DataSet ds = db.GetSqlResultToDs(sql, param);

                // The connection is closed on the success path before the result is wrapped. The
                // catch block closes it only if it is still open.
                db.Close();

                sre.Data = ds;
                #endregion 业务逻辑
                return sre;
            }
            catch (Exception ex)
            {
                if (db.ConnState == ConnectionState.Open)
                {
                    db.Close();
                }

                throw ex;
            }

        }

        /// <summary>
        /// Unlike GetBarcodePrinter, this returns inactive printers as well and adds AccountID,
        /// ValueFlag and the create, update and timestamp audit columns. It is the full list used
        /// for maintenance.
        /// </summary>
        public static ServiceResultEntity GetAllBarcodePrinter(ClientRequestEntity cre, SUserInfo sUserInfo)
        {
            IDBConnection db = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                #region 业务逻辑
                ServiceResultEntity sre = new ServiceResultEntity();
                string sql = "Select PrinterID,PrinterName,Remarks,AccountID,ValueFlag,CreateTime,CreateUserID,UpdateTime,UpdateUserID,OPTimeStamp  ,displayno " +
                             " from TP_MST_BarCodePrinter " +
                             " where AccountID = :AccountID order by displayno";

                OracleParameter[] param = new OracleParameter[] { new OracleParameter(":AccountID", sUserInfo.AccountID) };
                db.Open();
                DataSet ds = db.GetSqlResultToDs(sql, param);

                db.Close();

                sre.Data = ds;
                #endregion 业务逻辑
                return sre;
            }
            catch (Exception ex)
            {
                if (db.ConnState == ConnectionState.Open)
                {
                    db.Close();
                }

                throw ex;
            }
        }

        /// <summary>
        /// Applies a batch of client-side edits to barcode printers. Tables[0] is a DataTable whose
        /// RowState marks each row as Added, Modified or Deleted. The first pass checks name
        /// uniqueness for Added and Modified rows. The second pass writes the changes. So no write
        /// happens unless every changed row passes its check. Unchanged rows are skipped in both
        /// passes.
        /// </summary>
        public static ServiceResultEntity SaveBarcodePrinter(ClientRequestEntity cre, SUserInfo sUserInfo)
        {
            IDBTransaction db = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                ServiceResultEntity sre = new ServiceResultEntity();
                #region 业务逻辑
                // Missing or empty input returns DataConcurrencyException before any connection is
                // opened, so nothing needs closing here.
                if (cre == null || cre.Data == null || cre.Data.Tables.Count == 0 || cre.Data.Tables[0].Rows.Count == 0)
                {
                    sre.Status = ServiceResultStatus.DataConcurrencyException;
                    return sre;
                }
                db.Connect();
                //检查名称是否已经存在
                foreach (DataRow item in cre.Data.Tables[0].Rows)
                {
                    if (item.RowState == DataRowState.Added)
                    {
                        // For a new row, any printer in the account with the same name counts,
                        // whether it is active or not.
                        string sqlCheck = "SELECT Count(*) FROM TP_MST_BarCodePrinter WHERE AccountID = :AccountID and PrinterName =:PrinterName ";
                        OracleParameter[] paramCheck = new OracleParameter[]{
                    new OracleParameter(":AccountID",sUserInfo.AccountID),
                    new OracleParameter(":PrinterName",item["PrinterName"].ToString()),
                };
                        string count = db.GetSqlResultToStr(sqlCheck, paramCheck);

                        // The count comes back as a string and is compared with "0". The row is
                        // also rejected when SystemModuleDAL.IsRepeatedInBatch returns true for
                        // its PrinterName within the submitted table. Example: two Added rows both
                        // named P1 fail on the first one, even if P1 is not yet in the database.
                        if (!(0.ToString().Equals(count)) || SystemModuleDAL.IsRepeatedInBatch(cre.Data.Tables[0], item, "PrinterName"))
                        {
                            // This runs before any write, so the rollback only ends the
                            // transaction. The conflicting name is returned in sre.Message so the
                            // client can point to it.
                            db.Rollback();
                            db.Disconnect();
                            sre.Status = ServiceResultStatus.ObjectAlreadyExist;
                            sre.Message = item["PrinterName"].ToString();
                            return sre;
                        }
                    }
                    else if (item.RowState == DataRowState.Modified)
                    {
                        // For an edited row, the row's own PrinterID is excluded, so keeping the
                        // unchanged name does not count as a duplicate.
                        string sqlCheck = "SELECT Count(*) FROM TP_MST_BarCodePrinter WHERE AccountID = :AccountID and PrinterName = :PrinterName and PrinterID <> :PrinterID";
                        OracleParameter[] paramCheck = new OracleParameter[]{
                    new OracleParameter(":AccountID",sUserInfo.AccountID),
                    new OracleParameter(":PrinterName",item["PrinterName"]),
                    new OracleParameter(":PrinterID",item["PrinterID"])
                };
                        string count = db.GetSqlResultToStr(sqlCheck, paramCheck);

                        if (!(0.ToString().Equals(count)))
                        {
                            db.Rollback();
                            db.Disconnect();
                            sre.Status = ServiceResultStatus.ObjectAlreadyExist;
                            sre.Message = item["PrinterName"].ToString();
                            return sre;
                        }
                    }


                }


                // This second pass walks the rows in table order and sends one statement per
                // changed row inside the same transaction.
                foreach (DataRow item in cre.Data.Tables[0].Rows)
                {
                    if (item.RowState == DataRowState.Added)
                    {
                        // PrinterID is not in the column list. ValueFlag is taken from the row as
                        // sent, so a new printer can be stored as inactive.
                        string sqlInsert = "INSERT INTO TP_MST_BarCodePrinter(PrinterName,DisplayNo,Remarks,AccountID,ValueFlag,UpdateUserID,CreateUserID) VALUES (:PrinterName,:DisplayNo,:Remarks,:AccountID,:ValueFlag,:UserID,:UserID)";
                        OracleParameter[] paramInsert = new OracleParameter[] { 
                             new OracleParameter(":PrinterName", item["PrinterName"].ToString()),
                             new OracleParameter(":DisplayNo", item["DisplayNo"]),
                             new OracleParameter(":Remarks", item["Remarks"].ToString()),
                             new OracleParameter(":AccountID", sUserInfo.AccountID),
                             new OracleParameter(":ValueFlag", item["ValueFlag"].ToString()),
                             new OracleParameter(":UserID", sUserInfo.UserID)
                        };
                        db.ExecuteNonQuery(sqlInsert, paramInsert);
                    }
                    else if (item.RowState == DataRowState.Modified)
                    {
                        // AccountID is rewritten with the caller's account. Because the WHERE
                        // clause also requires that account, a PrinterID from another account
                        // changes nothing.
                        string sqlUpdate = "UPDATE TP_MST_BarCodePrinter SET " +
                                     " PrinterName = :PrinterName, " +
                                     " DisplayNo = :DisplayNo, " +
                                     " Remarks = :Remarks, " +
                                     " AccountID = :AccountID, " +
                                     " ValueFlag = :ValueFlag, " +
                                     " UpdateUserID = :UpdateUserID " +
                                     " WHERE PrinterID = :PrinterID AND AccountID = :AccountID";
                        OracleParameter[] paramUpdate = new OracleParameter[] { 
                             new OracleParameter(":PrinterName", item["PrinterName"]),
                             new OracleParameter(":DisplayNo", item["DisplayNo"]),
                             new OracleParameter(":Remarks", item["Remarks"]),
                             new OracleParameter(":AccountID", sUserInfo.AccountID),
                             new OracleParameter(":ValueFlag", item["ValueFlag"]),
                             new OracleParameter(":UpdateUserID", sUserInfo.UserID),
                             new OracleParameter(":PrinterID", item["PrinterID"])
                        };
                        db.ExecuteNonQuery(sqlUpdate, paramUpdate);
                    }
                    else if (item.RowState == DataRowState.Deleted)
                    {
                        // The values of a Deleted DataRow can only be read through
                        // DataRowVersion.Original. Reading the current version throws, which is
                        // why the key below is taken that way.
                        string sqlDelete = "DELETE TP_MST_BarCodePrinter  WHERE PrinterID = :PrinterID AND AccountID = :AccountID";
                        OracleParameter[] paramDelete = new OracleParameter[] { 
                             new OracleParameter(":PrinterID", item["PrinterID", DataRowVersion.Original].ToString()),
                             new OracleParameter(":AccountID", sUserInfo.AccountID)
                        };
                        db.ExecuteNonQuery(sqlDelete, paramDelete);
                    }
                }
                // The commit and disconnect happen inside the try block. If Commit throws, the
                // catch block rolls back and disconnects while the connection is still open.
                db.Commit();
                db.Disconnect();
                #endregion 业务逻辑
                return sre;
            }
            catch (Exception ex)
            {
                // Rolls back every statement already sent in this batch, so a failed row leaves
                // all the earlier rows of the same request unapplied too.
                if (db.ConnState == ConnectionState.Open)
                {
                    db.Rollback();
                    db.Disconnect();
                }

                throw ex;
            }
        }

        /// <summary>
        /// Returns the active PLCs of the caller's account, those with valueflag '1', sorted by
        /// displayno. It includes the IP, port and description needed to address them.
        /// </summary>
        public static ServiceResultEntity GetPLC(ClientRequestEntity cre, SUserInfo sUserInfo)
        {
            IDBConnection db = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                #region 业务逻辑
                ServiceResultEntity sre = new ServiceResultEntity();
                // The IP and PORT values are passed through exactly as stored and are not
                // validated or converted here.
                string sql = "Select PLCID,PLCName,IP, PORT, PLCDescription, Remarks,displayno " +
                             " from TP_MST_PLC " +
                             " where AccountID = :AccountID and valueflag = '1' order by displayno";

                OracleParameter[] param = new OracleParameter[] { new OracleParameter(":AccountID", sUserInfo.AccountID) };
                db.Open();
                DataSet ds = db.GetSqlResultToDs(sql, param);

                db.Close();

                sre.Data = ds;
                #endregion 业务逻辑
                return sre;
            }
            catch (Exception ex)
            {
                if (db.ConnState == ConnectionState.Open)
                {
                    db.Close();
                }

                throw ex;
            }

        }

        /// <summary>
        /// The full PLC list for maintenance. It includes inactive rows, with ValueFlag and the
        /// audit columns added to the fields GetPLC returns.
        /// </summary>
        public static ServiceResultEntity GetAllPLC(ClientRequestEntity cre, SUserInfo sUserInfo)
        {
            IDBConnection db = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                #region 业务逻辑
                ServiceResultEntity sre = new ServiceResultEntity();
                string sql = "Select PLCID,PLCName,IP, PORT, PLCDescription,Remarks,AccountID,ValueFlag,CreateTime,CreateUserID,UpdateTime,UpdateUserID,OPTimeStamp  ,displayno " +
                             " from TP_MST_PLC " +
                             " where AccountID = :AccountID order by displayno";

                OracleParameter[] param = new OracleParameter[] { new OracleParameter(":AccountID", sUserInfo.AccountID) };
                db.Open();
                DataSet ds = db.GetSqlResultToDs(sql, param);

                db.Close();

                sre.Data = ds;
                #endregion 业务逻辑
                return sre;
            }
            catch (Exception ex)
            {
                if (db.ConnState == ConnectionState.Open)
                {
                    db.Close();
                }

                throw ex;
            }
        }

        /// <summary>
        /// Follows the same two-pass pattern as SaveBarcodePrinter on TP_MST_PLC. Every Added or
        /// Modified PLCName is checked against the account first, then the changes are written and
        /// committed together. The first duplicate found ends the call with ObjectAlreadyExist and
        /// the name in sre.Message.
        /// </summary>
        public static ServiceResultEntity SavePLC(ClientRequestEntity cre, SUserInfo sUserInfo)
        {
            IDBTransaction db = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                ServiceResultEntity sre = new ServiceResultEntity();
                #region 业务逻辑
                // Empty input is reported with the same DataConcurrencyException status that
                // SaveBarcodePrinter uses. No connection is opened.
                if (cre == null || cre.Data == null || cre.Data.Tables.Count == 0 || cre.Data.Tables[0].Rows.Count == 0)
                {
                    sre.Status = ServiceResultStatus.DataConcurrencyException;
                    return sre;
                }
                db.Connect();
                //检查名称是否已经存在
                foreach (DataRow item in cre.Data.Tables[0].Rows)
                {
                    if (item.RowState == DataRowState.Added)
                    {
                        string sqlCheck = "SELECT Count(*) FROM TP_MST_PLC WHERE AccountID = :AccountID and PLCName =:PLCName ";
                        OracleParameter[] paramCheck = new OracleParameter[]{
                    new OracleParameter(":AccountID",sUserInfo.AccountID),
                    new OracleParameter(":PLCName",item["PLCName"].ToString()),
                };
                        string count = db.GetSqlResultToStr(sqlCheck, paramCheck);

                        // A new name fails if it already exists in the account, active or not, or
                        // if SystemModuleDAL.IsRepeatedInBatch returns true for PLCName within the
                        // submitted table.
                        if (!(0.ToString().Equals(count)) || SystemModuleDAL.IsRepeatedInBatch(cre.Data.Tables[0], item, "PLCName"))
                        {
                            db.Rollback();
                            db.Disconnect();
                            sre.Status = ServiceResultStatus.ObjectAlreadyExist;
                            sre.Message = item["PLCName"].ToString();
                            return sre;
                        }
                    }
                    else if (item.RowState == DataRowState.Modified)
                    {
                        // Excludes the PLC's own PLCID, so renaming a PLC to its current name
                        // passes the check.
                        string sqlCheck = "SELECT Count(*) FROM TP_MST_PLC WHERE AccountID = :AccountID and PLCName = :PLCName and PLCID <> :PLCID";
                        OracleParameter[] paramCheck = new OracleParameter[]{
                    new OracleParameter(":AccountID",sUserInfo.AccountID),
                    new OracleParameter(":PLCName",item["PLCName"]),
                    new OracleParameter(":PLCID",item["PLCID"])
                };
                        string count = db.GetSqlResultToStr(sqlCheck, paramCheck);

                        if (!(0.ToString().Equals(count)))
                        {
                            db.Rollback();
                            db.Disconnect();
                            sre.Status = ServiceResultStatus.ObjectAlreadyExist;
                            sre.Message = item["PLCName"].ToString();
                            return sre;
                        }
                    }


                }


                foreach (DataRow item in cre.Data.Tables[0].Rows)
                {
                    if (item.RowState == DataRowState.Added)
                    {
                        // IP, Port and PLCDescription are bound from the row values as they are,
                        // so DBNull values from the client are sent as database nulls.
                        string sqlInsert = "INSERT INTO TP_MST_PLC(PLCName,IP,Port,PLCDescription,DisplayNo,Remarks,AccountID,ValueFlag,UpdateUserID,CreateUserID) VALUES (:PLCName,:IP,:Port,:PLCDescription,:DisplayNo,:Remarks,:AccountID,:ValueFlag,:UserID,:UserID)";
                        OracleParameter[] paramInsert = new OracleParameter[] { 
                             new OracleParameter(":PLCName", item["PLCName"].ToString()),
                             new OracleParameter(":IP", item["IP"]),
                             new OracleParameter(":Port", item["Port"]),
                             new OracleParameter(":PLCDescription", item["PLCDescription"]),
                             new OracleParameter(":DisplayNo", item["DisplayNo"]),
                             new OracleParameter(":Remarks", item["Remarks"].ToString()),
                             new OracleParameter(":AccountID", sUserInfo.AccountID),
                             new OracleParameter(":ValueFlag", item["ValueFlag"].ToString()),
                             new OracleParameter(":UserID", sUserInfo.UserID)
                        };
                        db.ExecuteNonQuery(sqlInsert, paramInsert);
                    }
                    else if (item.RowState == DataRowState.Modified)
                    {
                        // Every editable column is overwritten from the row, not only the changed
                        // ones. The account filter in the WHERE clause keeps PLCs of other
                        // accounts untouched.
                        string sqlUpdate = "UPDATE TP_MST_PLC SET " +
                                     " PLCName = :PLCName, " +
                                     " IP = :IP, " +
                                     " Port = :Port, " +
                                     " PLCDescription = :PLCDescription, " +
                                     " DisplayNo = :DisplayNo, " +
                                     " Remarks = :Remarks, " +
                                     " AccountID = :AccountID, " +
                                     " ValueFlag = :ValueFlag, " +
                                     " UpdateUserID = :UpdateUserID " +
                                     " WHERE PLCID = :PLCID AND AccountID = :AccountID";
                        OracleParameter[] paramUpdate = new OracleParameter[] { 
                             new OracleParameter(":PLCName", item["PLCName"].ToString()),
                             new OracleParameter(":IP", item["IP"]),
                             new OracleParameter(":Port", item["Port"]),
                             new OracleParameter(":PLCDescription", item["PLCDescription"]),
                             new OracleParameter(":DisplayNo", item["DisplayNo"]),
                             new OracleParameter(":Remarks", item["Remarks"]),
                             new OracleParameter(":AccountID", sUserInfo.AccountID),
                             new OracleParameter(":ValueFlag", item["ValueFlag"]),
                             new OracleParameter(":UpdateUserID", sUserInfo.UserID),
                             new OracleParameter(":PLCID", item["PLCID"])
                        };
                        db.ExecuteNonQuery(sqlUpdate, paramUpdate);
                    }
                    else if (item.RowState == DataRowState.Deleted)
                    {
                        // The key comes from the Original version because a Deleted DataRow
                        // exposes no current values.
                        string sqlDelete = "DELETE TP_MST_PLC  WHERE PLCID = :PLCID AND AccountID = :AccountID";
                        OracleParameter[] paramDelete = new OracleParameter[] { 
                             new OracleParameter(":PLCID", item["PLCID", DataRowVersion.Original].ToString()),
                             new OracleParameter(":AccountID", sUserInfo.AccountID)
                        };
                        db.ExecuteNonQuery(sqlDelete, paramDelete);
                    }
                }
                // All inserts, updates and deletes of the batch become visible together here.
                db.Commit();
                db.Disconnect();
                #endregion 业务逻辑
                return sre;
            }
            catch (Exception ex)
            {
                if (db.ConnState == ConnectionState.Open)
                {
                    db.Rollback();
                    db.Disconnect();
                }

                throw ex;
            }
        }

        /// <summary>
        /// Returns the active mould material suppliers of the caller's account, those with
        /// valueflag '1', sorted by displayno. It follows the same read pattern as
        /// GetBarcodePrinter and GetPLC.
        /// </summary>
        public static ServiceResultEntity GetMouldMaterialSuppliers(ClientRequestEntity cre, SUserInfo sUserInfo)
        {
            IDBConnection db = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                #region 业务逻辑
                ServiceResultEntity sre = new ServiceResultEntity();
                string sql = "Select SupplierID,SupplierName,Remarks,displayno " +
                             " from TP_MST_MouldMaterialSuppliers " +
                             " where AccountID = :AccountID and valueflag = '1' order by displayno";

                OracleParameter[] param = new OracleParameter[] { new OracleParameter(":AccountID", sUserInfo.AccountID) };
                db.Open();
                DataSet ds = db.GetSqlResultToDs(sql, param);

                db.Close();

                sre.Data = ds;
                #endregion 业务逻辑
                return sre;
            }
            catch (Exception ex)
            {
                if (db.ConnState == ConnectionState.Open)
                {
                    db.Close();
                }

                throw ex;
            }

        }

        /// <summary>
        /// Returns every supplier of the account, including inactive ones, with ValueFlag and the
        /// audit columns for the maintenance screen.
        /// </summary>
        public static ServiceResultEntity GetAllMouldMaterialSuppliers(ClientRequestEntity cre, SUserInfo sUserInfo)
        {
            IDBConnection db = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                #region 业务逻辑
                ServiceResultEntity sre = new ServiceResultEntity();
                string sql = "Select SupplierID,SupplierName,Remarks,displayno,AccountID,ValueFlag,CreateTime,CreateUserID,UpdateTime,UpdateUserID,OPTimeStamp  " +
                             " from TP_MST_MouldMaterialSuppliers " +
                             " where AccountID = :AccountID order by displayno";

                OracleParameter[] param = new OracleParameter[] { new OracleParameter(":AccountID", sUserInfo.AccountID) };
                db.Open();
                DataSet ds = db.GetSqlResultToDs(sql, param);

                db.Close();

                sre.Data = ds;
                #endregion 业务逻辑
                return sre;
            }
            catch (Exception ex)
            {
                // Closes the connection only if the failure happened after Open succeeded. The
                // exception is then rethrown to the caller.
                if (db.ConnState == ConnectionState.Open)
                {
                    db.Close();
                }

                throw ex;
            }
        }

    }
}
