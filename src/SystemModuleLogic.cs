/*
 * Reads login, user, job, staff, account, purview and organization data from an Oracle database
 * and returns each result as a DataSet or DataTable. Each method opens its own connection, runs
 * one stored procedure or parameterized SQL text, and closes the connection before returning, so
 * no connection or state is shared between calls. Two access paths are used: the IDBConnection
 * wrapper from ClsDbFactory with ExecStoredProcedure or GetSqlResultToDs, and a raw
 * OracleConnection/OracleCommand filled through an OracleDataAdapter. Stored procedures return
 * their rows through output RefCursor parameters, which become tables in the returned DataSet.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Oracle.DataAccess.Client;
using Brisalin.IBOSS.PRD.WCF.DataModels;
using Brisalin.IBOSS.PRD.Basics.DataAccess;
using Brisalin.IBOSS.PRD.Service.DataModels;

namespace Brisalin.IBOSS.PRD.Service.SystemModuleLogic
{
    public partial class SystemModuleLogic
    {
        /// <summary>
        /// Runs PRO_SYS_DoLogin with a freshly generated session key and passes actionType through
        /// as in_LoginType. The five RefCursor outputs (organization, navigation, rights, range
        /// rights, functions) become the tables of the returned DataSet. The Int16 out_LoginStatus
        /// is not read in this method, so any status check is left to ExecStoredProcedure or to the
        /// caller.
        /// </summary>
        public static DataSet DoLoginRefresh(LoginRequestEntity requestEntity, string actionType)
        {
            LoginResultEntity resultEntity = new LoginResultEntity();

            IDBConnection db = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);

            try
            {
                DataSet dsResult = new DataSet();

                // The new GUID is written back onto requestEntity, so after the call the caller
                // holds the same SessionKey that was sent to the procedure as in_SessionKey.
                requestEntity.SessionKey = Guid.NewGuid().ToString();

                const string strProcedureName = "PRO_SYS_DoLogin";

                // Keep this order in step with the procedure's parameter list. Inputs come first
                // and the six outputs come last, each output declared with its direction and type
                // so the wrapper can read it back.
                IDataParameter[] oracleParams =
                {
                    new OracleParameter("in_AccountCode", requestEntity.AccountCode),
                    new OracleParameter("in_UserCode", requestEntity.UserCode), 
                    new OracleParameter("in_UserPassword", requestEntity.Password), 
                    new OracleParameter("in_MAC", requestEntity.MACAddress), 
                    new OracleParameter("in_SessionKey", requestEntity.SessionKey),
                    new OracleParameter("in_ComputerName", requestEntity.ComputerName), 
                    new OracleParameter("in_IP", requestEntity.IPAddress), 
                    new OracleParameter("in_LoginType", actionType), 
                    new OracleParameter("out_LoginStatus", OracleDbType.Int16, ParameterDirection.Output), 
                    new OracleParameter("out_UserOrganization", OracleDbType.RefCursor, ParameterDirection.Output), 
                    new OracleParameter("out_Navigation", OracleDbType.RefCursor, ParameterDirection.Output), 
                    new OracleParameter("out_UserRightData", OracleDbType.RefCursor, ParameterDirection.Output), 
                    new OracleParameter("out_UserRangeRightData", OracleDbType.RefCursor, ParameterDirection.Output),
                    new OracleParameter("out_Function", OracleDbType.RefCursor, ParameterDirection.Output)
                };

                db.Open();

                dsResult = db.ExecStoredProcedure(strProcedureName, oracleParams);

                db.Close();

                return dsResult;
            }
            finally
            {
                // Runs on both success and failure. If ExecStoredProcedure throws, the connection
                // is still open, and it is closed here before the exception propagates.
                if (db.ConnState == ConnectionState.Open)
                {
                    db.Close();
                }
            }
        }

        /// <summary>
        /// Searches users with the filters in requestEntity, scoped to the caller's account and
        /// user ID from sUserInfo, through PRO_MST_SearchUser. The matching rows come back through
        /// the rs_result cursor.
        /// </summary>
        public static DataSet SearchUserData(SUserEntity requestEntity, SUserInfo sUserInfo)
        {
            IDBConnection db = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);

            try
            {
                db.Open();

                // rs_result is the ninth entry (index 8), placed between in_isWorker and
                // in_ValueFlag, and its direction is set by that index after the array is built.
                // Inserting or moving a parameter ahead of it would make a different parameter the
                // output.
                IDataParameter[] oracleParams =
                {
                    new OracleParameter("in_accountID", sUserInfo.AccountID),
                    new OracleParameter("in_userID", sUserInfo.UserID),
                    new OracleParameter("in_userCode", requestEntity.UserCode),
                    new OracleParameter("in_userName", requestEntity.UserName),
                    new OracleParameter("in_organizationID", requestEntity.OrganizationID),
                    new OracleParameter("in_remarks", requestEntity.Remarks), 
                    new OracleParameter("in_limitMAC", requestEntity.LimitMAC), 
                    new OracleParameter("in_isWorker", requestEntity.IsWorker), 
                    new OracleParameter("rs_result", OracleDbType.RefCursor),
                    new OracleParameter("in_ValueFlag", requestEntity.IsValueFlag),
                    new OracleParameter("in_IsLocked", requestEntity.IsLocked)
                };

                ((OracleParameter)oracleParams[8]).Direction = ParameterDirection.Output;

                // The returned DataSet holds the rows read from the rs_result cursor.
                DataSet dsResult = db.ExecStoredProcedure("PRO_MST_SearchUser", oracleParams);

                return dsResult;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // Closes the connection whether the procedure succeeded or threw.
                if (db.ConnState == ConnectionState.Open)
                {
                    db.Close();
                }
            }
        }

        /// <summary>
        /// Looks up UserCode within the caller's account through PRO_MST_GetUserCode. The cursor
        /// rows are returned unchanged, and the caller decides from them whether the code already
        /// exists.
        /// </summary>
        public static DataSet IsExistsUserCode(string UserCode, SUserInfo sUserInfo)
        {
            IDBConnection db = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);

            try
            {
                db.Open();

                // The cursor is the last entry (index 3), and the index-based direction assignment
                // below depends on that position.
                IDataParameter[] oracleParams =
                {
                    new OracleParameter("in_accountID", sUserInfo.AccountID),
                    new OracleParameter("in_userID", sUserInfo.UserID),
                    new OracleParameter("in_userCode", UserCode),
                    new OracleParameter("rs_result", OracleDbType.RefCursor)
                };

                ((OracleParameter)oracleParams[3]).Direction = ParameterDirection.Output;

                DataSet dsResult = db.ExecStoredProcedure("PRO_MST_GetUserCode", oracleParams);

                return dsResult;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if (db.ConnState == ConnectionState.Open)
                {
                    db.Close();
                }
            }
        }

        /// <summary>
        /// Same pattern as IsExistsUserCode, but it checks ProductionWorkCode through
        /// PRO_MST_GetWorkCode. The method makes no decision itself; the caller interprets the
        /// returned rows.
        /// </summary>
        public static DataSet IsExistWorkCode(string ProductionWorkCode, SUserInfo sUserInfo)
        {
            IDBConnection db = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);

            try
            {
                db.Open();

                IDataParameter[] oracleParams =
                {
                    new OracleParameter("in_accountID", sUserInfo.AccountID),
                    new OracleParameter("in_userID", sUserInfo.UserID),
                    new OracleParameter("in_workrCode", ProductionWorkCode),
                    new OracleParameter("rs_result", OracleDbType.RefCursor)
                };

                ((OracleParameter)oracleParams[3]).Direction = ParameterDirection.Output;

                DataSet dsResult = db.ExecStoredProcedure("PRO_MST_GetWorkCode", oracleParams);

                return dsResult;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if (db.ConnState == ConnectionState.Open)
                {
                    db.Close();
                }
            }
        }

        /// <summary>
        /// Builds one DataSet from two queries on the same connection. PRO_MST_GetUserRowData fills
        /// the user's data first, and a join of TP_MST_UserJobs with TP_MST_Jobs then appends the
        /// user's job rows as a table named dtJobs.
        /// </summary>
        public static DataSet GetUserRowData(int UserID)
        {
            using (OracleConnection conn = new OracleConnection(DataManager.ConnectionString))
            {
                // The connection is opened here on purpose. A DataAdapter leaves an already open
                // connection open after Fill, so the same connection stays open for the second
                // query.
                conn.Open();

                OracleCommand cmd = new OracleCommand();
                cmd.Connection = conn;

                try
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = "PRO_MST_GetUserRowData";

                    IDataParameter[] parameters =
                    {
                        new OracleParameter("in_userID", UserID), 
                        new OracleParameter("rs_result", OracleDbType.RefCursor)
                    };

                    cmd.Parameters.AddRange(parameters);

                    // BindByName is left at its default, so ODP.NET binds by position. rs_result
                    // must stay second to match the procedure's signature.
                    cmd.Parameters[1].Direction = ParameterDirection.Output;
                    OracleDataAdapter adapter = new OracleDataAdapter(cmd);
                    DataSet ds = new DataSet();
                    adapter.Fill(ds);
                    cmd.Parameters.Clear();
                    cmd.Dispose();

                    OracleCommand cmdJobs = new OracleCommand();
                    cmdJobs.CommandType = CommandType.Text;
                    // Every job row linked to the user is returned together with the job's name,
                    // code and remarks. Link rows without a matching TP_MST_Jobs row are dropped
                    // by the inner join.
                    cmdJobs.CommandText = @" Select uj.*,j.JobsName,j.JobsCode,j.Remarks from TP_MST_UserJobs uj
                              Inner join TP_MST_Jobs j On uj.JobsID = j.JobsID where uj.UserID=:UserID";
                    cmdJobs.Parameters.Add(new OracleParameter(":UserID", UserID));
                    cmdJobs.Connection = conn;
                    OracleDataAdapter adapterJobs = new OracleDataAdapter(cmdJobs);
                    DataSet dsJobs = new DataSet();
                    adapterJobs.Fill(dsJobs);
                    cmdJobs.Dispose();

                    // Copy is required because a DataTable can belong to only one DataSet, so
                    // adding dsJobs.Tables[0] to ds directly would throw.
                    if (dsJobs.Tables.Count > 0)
                    {
                        DataTable dataTable = dsJobs.Tables[0].Copy();
                        // Both Fill calls name their first table "Table" by default. Renaming the
                        // copy avoids a duplicate-name clash in ds and lets callers look the jobs
                        // up as ds.Tables["dtJobs"].
                        dataTable.TableName = "dtJobs";
                        ds.Tables.Add(dataTable);
                    }

                    return ds;
                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    if (conn.State != ConnectionState.Closed && conn != null)
                    {
                        conn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the jobs assigned to UserId, with the columns renamed to UserJobsID,
        /// UserJobsCode and UserJobsName. Because of the IN subquery, a job linked to the user more
        /// than once still appears only once.
        /// </summary>
        public static DataSet GetJobByUserId(int UserId)
        {
            IDBConnection db = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);

            try
            {
                db.Open();

                StringBuilder sql = new StringBuilder();
                sql.Append(@"Select JobsID as UserJobsID,JobsCode as UserJobsCode,JobsName as UserJobsName 
                        from TP_MST_Jobs where JobsID in 
                        (Select JobsID From TP_MST_UserJobs where UserID=:UserID) ");

                IDataParameter[] parameters = new OracleParameter[] 
                {
                    new OracleParameter(":UserID", UserId)
                };

                DataSet ds = db.GetSqlResultToDs(sql.ToString(), parameters);

                return ds;
            }
            catch (Exception e)
            {
                if (db.ConnState == ConnectionState.Open)
                {
                    db.Close();
                }

                throw e;
            }
            finally
            {
                if (db.ConnState == ConnectionState.Open)
                {
                    db.Close();
                }
            }
            
        }

        /// <summary>
        /// Returns each staff member linked to UserId through TP_MST_USERSTAFF. The link ID is
        /// exposed as INFOID, along with the staff member's code, name, job and status name.
        /// </summary>
        public static DataSet GetUserStaffByUserId(int UserId)
        {
            IDBConnection db = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);

            try
            {
                db.Open();

                StringBuilder sql = new StringBuilder();
                // TP_MST_JOBS is joined twice. J is the job recorded on the user-staff link (the
                // USERJOBS* columns), and SJ is the staff member's own job (JOBSNAME). Because
                // every join is inner, a link row is left out if its link job, staff row, staff
                // job or staff status is missing.
                sql.Append("SELECT USF.USERSTAFFID    AS INFOID,\n" +
                           "       USF.USERID,\n" +
                           "       USF.UJOBSID        AS USERJOBSID,\n" +
                           "       USF.STAFFID,\n" +
                           "       USF.OPTIMESTAMP,\n" +
                           "       J.JOBSNAME         AS USERJOBSNAME,\n" +
                           "       J.JOBSCODE         AS USERJOBSCODE,\n" +
                           "       S.STAFFCODE,\n" +
                           "       S.STAFFNAME,\n" +
                           "       SJ.JOBSNAME,\n" +
                           "       SS.STAFFSTATUSNAME\n" +
                           "  FROM TP_MST_USERSTAFF USF\n" +
                           " INNER JOIN TP_MST_JOBS J\n" +
                           "    ON USF.UJOBSID = J.JOBSID\n" +
                           " INNER JOIN TP_HR_STAFF S\n" +
                           "    ON USF.STAFFID = S.STAFFID\n" +
                           " INNER JOIN TP_MST_JOBS SJ\n" +
                           "    ON S.JOBS = SJ.JOBSID\n" +
                           " INNER JOIN TP_SYS_STAFFSTATUS SS\n" +
                           "    ON S.STAFFSTATUS = SS.STAFFSTATUSID\n" +
                           " WHERE USF.USERID = :USERID");

                IDataParameter[] parameters = new OracleParameter[] 
                {
                    new OracleParameter(":USERID", UserId)
                };

                DataSet ds = db.GetSqlResultToDs(sql.ToString(), parameters);

                return ds;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if (db.ConnState == ConnectionState.Open)
                {
                    db.Close();
                }
            }

        }

        /// <summary>
        /// Returns the full TP_HR_Staff rows for staff linked to UserId. Only rows with ValueFlag =
        /// 1 and StaffStatus 1 or 2 are included, so linked staff with any other flag or status are
        /// left out.
        /// </summary>
        public static DataSet GetStaffByUserId(int UserId)
        {
            IDBConnection db = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);

            try
            {
                db.Open();

                StringBuilder sql = new StringBuilder();
                sql.Append(@"Select * from TP_HR_Staff where StaffID in 
                        (Select StaffID From TP_MST_UserStaff where UserID=:UserID)
                        And ValueFlag = 1 And (StaffStatus = 1 or StaffStatus = 2) ");

                IDataParameter[] parameters = new OracleParameter[] 
                {
                    new OracleParameter(":UserID", UserId)
                };

                DataSet ds = db.GetSqlResultToDs(sql.ToString(), parameters);

                return ds;
            }
            catch (Exception e)
            {
                if (db.ConnState == ConnectionState.Open)
                {
                    db.Close();
                }

                throw e;
            }
            finally
            {
                if (db.ConnState == ConnectionState.Open)
                {
                    db.Close();
                }
            }
        }

        /// <summary>
        /// pValue selects which accounts are returned. true queries valueflag = '0' and false
        /// queries valueflag = '1'. For example, GetAccountInfo(true) returns only the flag-0
        /// accounts, ordered by AccountCode.
        /// </summary>
        public static DataSet GetAccountInfo(bool pValue)
        {
            IDBConnection db = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);

            try
            {
                string flag = "1";
                if (pValue)
                {
                    flag = "0";
                }
                string sql = "Select * From TP_MST_Account Where valueflag = :valueflag ORDER BY ValueFlag DESC,AccountCode";

                IDataParameter[] oracleParams = new IDataParameter[]
                   {
                     new OracleParameter(":valueflag", flag)
                   };

                db.Open();

                DataSet ds = db.GetSqlResultToDs(sql, oracleParams);

                // The success path closes the connection before returning. There is no finally
                // block here, so the catch block below is what closes it on failure.
                db.Close();

                return ds;
            }
            catch (Exception e)
            {
                if (db.ConnState == ConnectionState.Open)
                {
                    db.Close();
                }

                throw e;
            }
        }

        /// <summary>
        /// Returns every account regardless of flag. ValueFlag DESC puts higher flags first, so
        /// with flags 1 and 0 all flag-1 accounts come before flag-0 accounts, each group sorted by
        /// AccountCode.
        /// </summary>
        public static DataSet GetAllAccountInfo()
        {
            IDBConnection db = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);

            try
            {
                string sql = "Select * From TP_MST_Account ORDER BY ValueFlag DESC,AccountCode";

                db.Open();

                // null is passed as the parameter list because this query has no placeholders.
                DataSet ds = db.GetSqlResultToDs(sql, null);

                db.Close();

                return ds;
            }
            catch (Exception e)
            {
                if (db.ConnState == ConnectionState.Open)
                {
                    db.Close();
                }

                throw e;
            }
        }

        /// <summary>
        /// Returns the tp_mst_user rows in the caller's account whose UserCode matches and whose
        /// IsWorker is 1. An empty table means no worker user has that code in that account.
        /// </summary>
        public static DataSet GetUserIsWorker(SUserEntity requestEntity, SUserInfo sUserInfo)
        {
            IDBConnection db = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);

            try
            {
                db.Open();

                string sql = "select * from tp_mst_user where AccountID=:AccountID and UserCode=:UserCode and IsWorker=1";

                IDataParameter[] parameters = new OracleParameter[] { 
                    new OracleParameter(":AccountID", sUserInfo.AccountID),
                    new OracleParameter(":UserCode", requestEntity.UserCode) 
                };

                DataSet ds = db.GetSqlResultToDs(sql, parameters);

                return ds;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if (db.ConnState == ConnectionState.Open)
                {
                    db.Close();
                }
            }

        }

        /// <summary>
        /// Returns only the PurviewID column of the rows matching both PurviewType and UserID. The
        /// parameters are supplied in the same order as their placeholders appear in the SQL.
        /// </summary>
        public static DataSet GetUserPurview(int PurviewType, int UserID)
        {
            IDBConnection db = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);

            try
            {
                db.Open();

                StringBuilder sql = new StringBuilder();
                sql.Append(@"Select PurviewID from TP_MST_UserPurview where PurviewType= :PurviewType and UserID = :UserID");

                IDataParameter[] parameters = new OracleParameter[] 
                {
                    new OracleParameter(":PurviewType", PurviewType),
                    new OracleParameter(":UserID", UserID)
                };

                DataSet ds = db.GetSqlResultToDs(sql.ToString(), parameters);

                return ds;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if (db.ConnState == ConnectionState.Open)
                {
                    db.Close();
                }
            }
            
        }

        /// <summary>
        /// Returns the user's jobs that belong to the caller's account. The job ID is exposed as a
        /// column named Jobs, next to JobsName and JobsCode.
        /// </summary>
        public static DataSet GetAllJobsByUserID(int UserID,SUserInfo sUserInfo)
        {
            IDBConnection db = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);

            try
            {
                db.Open();

                StringBuilder sql = new StringBuilder();
                // The filter on TP_MST_Jobs.Accountid in the WHERE clause discards rows where the
                // left join found no job, because their Accountid is null. In effect this returns
                // only links that have a matching job in this account.
                sql.Append(@"select 
                                    TP_MST_UserJobs.Userid,
                                    TP_MST_Jobs.JobsID as Jobs,
                                    TP_MST_Jobs.JobsName,
                                    TP_MST_Jobs.JobsCode
                                    from TP_MST_UserJobs
                                    left join TP_MST_Jobs
                                    on TP_MST_UserJobs.JobsID=TP_MST_Jobs.JobsID
                                    where TP_MST_UserJobs.Userid=:UserId and TP_MST_Jobs.Accountid=:Accountid
                                    ");
                IDataParameter[] parameters = new OracleParameter[]{
                    new OracleParameter(":Accountid",sUserInfo.AccountID),
                    new OracleParameter(":UserId",UserID)
                };

                DataSet ds = db.GetSqlResultToDs(sql.ToString(), parameters);

                return ds;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if (db.ConnState == ConnectionState.Open)
                {
                    db.Close();
                }
            }
        }

        /// <summary>
        /// Runs PRO_MST_GetOrganization for the caller's account, passing valueFlag and leafFlag
        /// straight to the procedure. Only the first table that Fill builds from the rs_result
        /// cursor is returned, not the DataSet.
        /// </summary>
        public static DataTable GetOrganization(SUserInfo sUserInfo, int valueFlag, int leafFlag)
        {
            using (OracleConnection conn = new OracleConnection(DataManager.ConnectionString))
            {
                conn.Open();

                OracleCommand cmd = new OracleCommand();
                cmd.Connection = conn;

                try
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = "PRO_MST_GetOrganization";

                    IDataParameter[] parameters =
                    {
                        new OracleParameter("accountID", sUserInfo.AccountID),
                        new OracleParameter("valueFlag", valueFlag), 
                        new OracleParameter("leafFlag", leafFlag), 
                        new OracleParameter("rs_result", OracleDbType.RefCursor)
                    };
                    cmd.Parameters.AddRange(parameters);

                    // rs_result is the fourth parameter (index 3). Binding is by position, so this
                    // index and the array order must match the procedure.
                    cmd.Parameters[3].Direction = ParameterDirection.Output;
                    OracleDataAdapter adapter = new OracleDataAdapter(cmd);
                    DataSet ds = new DataSet();
                    adapter.Fill(ds);
                    cmd.Parameters.Clear();
                    cmd.Dispose();

                    return ds.Tables[0];
                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    if (conn.State != ConnectionState.Closed && conn != null)
                    {
                        conn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Instance method that searches organizations through PRO_MST_SearchOrganization. The
        /// filter fields of requestEntity are passed as inputs, and the caller's account and user
        /// IDs are taken from requestEntity rather than from an SUserInfo.
        /// </summary>
        public DataSet SearchOrganizationData(OrganizationEntity requestEntity)
        {
            using (OracleConnection conn = new OracleConnection(DataManager.ConnectionString))
            {
                conn.Open();

                OracleCommand cmd = new OracleCommand();
                cmd.Connection = conn;

                try
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = "PRO_MST_SearchOrganization";

                    string valueFlags_param = string.Empty;

                    // in_valueFlags receives the text form of the single flag when ValueFlags has
                    // exactly one element. It receives an empty string when ValueFlags is null or
                    // has zero or several elements. For example, {1} gives "1", while {0, 1} gives
                    // "".
                    if(requestEntity.ValueFlags != null && requestEntity.ValueFlags.Length == 1)
                    {
                        for(int i =0;i<requestEntity.ValueFlags.Length;i++)
                        {
                            if(i == 0)
                            {
                                valueFlags_param += requestEntity.ValueFlags[i];
                            }
                            else
                            {
                                valueFlags_param += requestEntity.ValueFlags[i];
                            }
                        }
                    }

                    // The three boolean options are sent as 1 or 0. The fifteen parameters are
                    // bound by position, and rs_result is last at index 14, which the direction
                    // assignment below depends on.
                    IDataParameter[] parameters =
                    {
                        new OracleParameter("in_accountID", requestEntity.in_AccountID),
                        new OracleParameter("in_userID", requestEntity.in_UserID), 
                        new OracleParameter("in_operateOrganization", requestEntity.OperateOrganization ? 1 : 0), 
                        new OracleParameter("in_isLimitAccountOrganization", requestEntity.IsLimitAccountOrganization ? 1 : 0), 
                        new OracleParameter("in_isOnlyDisplayEnd", requestEntity.IsOnlyDisplayEnd ? 1 : 0), 
                        new OracleParameter("in_organizationID", requestEntity.OrganizationID), 
                        new OracleParameter("in_organizationCode", requestEntity.OrganizationCode),
                        new OracleParameter("in_organizationName", requestEntity.OrganizationName),
                        new OracleParameter("in_leader", requestEntity.Leader), 
                        new OracleParameter("in_letterMarket", requestEntity.LetterMarket),
                        new OracleParameter("in_telephone", requestEntity.Telephone),
                        new OracleParameter("in_address", requestEntity.Address),
                        new OracleParameter("in_remarks", requestEntity.Remarks),
                        new OracleParameter("in_valueFlags",valueFlags_param),
                        new OracleParameter("rs_result", OracleDbType.RefCursor)
                    };
                    cmd.Parameters.AddRange(parameters);

                    cmd.Parameters[14].Direction = ParameterDirection.Output;
                    OracleDataAdapter adapter = new OracleDataAdapter(cmd);
                    DataSet ds = new DataSet();
                    adapter.Fill(ds);
                    cmd.Parameters.Clear();
                    cmd.Dispose();

                    return ds;
                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    if (conn.State != ConnectionState.Closed && conn != null)
                    {
                        conn.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Instance method that fetches the data for one organization by ID through
        /// PRO_MST_GetOrganizationRowData. It returns the whole DataSet filled from the rs_result
        /// cursor.
        /// </summary>
        public DataSet GetOrganizationRowData(int OrganizationID)
        {
            using (OracleConnection conn = new OracleConnection(DataManager.ConnectionString))
            {
                conn.Open();

                OracleCommand cmd = new OracleCommand();
                cmd.Connection = conn;

                try
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = "PRO_MST_GetOrganizationRowData";

                    IDataParameter[] parameters =
                    {
                        new OracleParameter("in_organizationID", OrganizationID), 
                        new OracleParameter("rs_result", OracleDbType.RefCursor)
                    };

                    cmd.Parameters.AddRange(parameters);

                    // rs_result is the second parameter. Since binding is by position, the
                    // procedure must declare its cursor output second as well.
                    cmd.Parameters[1].Direction = ParameterDirection.Output;
                    OracleDataAdapter adapter = new OracleDataAdapter(cmd);
                    DataSet ds = new DataSet();
                    adapter.Fill(ds);
                    cmd.Parameters.Clear();
                    cmd.Dispose();

                    return ds;
                }
                catch (Exception e)
                {
                    throw e;
                }
                finally
                {
                    if (conn.State != ConnectionState.Closed && conn != null)
                    {
                        conn.Close();
                    }
                }
            }
        }

    }
}
