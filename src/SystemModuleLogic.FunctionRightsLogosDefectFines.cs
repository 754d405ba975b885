/*
 * Reads permission, report-procedure, logo, defect and fine data from an Oracle database and
 * returns it mostly as DataSets for the service layer. Most methods follow one pattern: create a
 * connection from the shared connection string, open it, run one or two queries, close it, and
 * return the result. On any exception they close the connection if it is still open and rethrow.
 * The two user-right methods differ: they load every active function of one program, then set
 * Choose to 1 on each row the user holds directly or through a function whose level starts with
 * that row's level. Many queries are scoped to the caller's account through sUserInfo.AccountID.
 */
using System;
using System.Linq;
using System.Data;
using Oracle.DataAccess.Client;
using Brisalin.IBOSS.PRD.Basics.DataAccess;
using Brisalin.IBOSS.PRD.Service.DataModels;
using Brisalin.IBOSS.PRD.WCF.DataModels;

namespace Brisalin.IBOSS.PRD.Service.SystemModuleLogic
{
    public partial class SystemModuleLogic
    {
        /// <summary>功能项权限
        /// </summary>
        /// <param name="userID">用户编码</param>
        /// <param name="sUserInfo"></param>
        /// <returns></returns>
        public static DataSet GetUserFunctionRightInfo(int userID,SUserInfo sUserInfo)
        {
            //存放
            DataSet resultDataSet = new DataSet();
            // A new connection is made per call and is not shared with the other methods, so each
            // method opens and closes its own.
            IDBConnection dBConnection = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                // A user id below 1 returns null before the connection is opened, so callers must
                // handle null as well as an empty DataSet.
                if (userID < 1)
                {
                    return null;
                }
                dBConnection.Open();

                //系统功能项信息
                string sqlFunctionstring = "SELECT 0 Choose,FunctionCode, Functionlevel ,FunctionName,FullName,FunctionFlag,FunctionButtonFlag,0 LicensesNumber,0 UseLincenseNumber FROM TP_SYS_Function where valueflag='1' and functionprogram='1' " +
                                           " and  functioncode not like '0101%' ";
                // Loads every active function of program '1' except codes starting with '0101',
                // each with Choose preset to 0 and both licence columns preset to 0.
                DataTable dtFunction = dBConnection.GetSqlResultToDt(sqlFunctionstring, null);

                //用户已有的功能项信息
                string userRightHaveInfo = @"SELECT ur.userid, ur.Functioncode, f.functionlevel
  FROM TP_MST_UserRight ur
 INNER JOIN tp_sys_function f
    ON ur.functioncode = f.functioncode
   AND f.valueflag = '1'
   AND f.functionprogram = '1' WHERE userid = :pUserid";
                // Binds the user id as an Int32 parameter so only this user's rights are read.
                OracleParameter[] parameter ={ new OracleParameter(":pUserid", OracleDbType.Int32, userID, ParameterDirection.Input) };

                // Gets the functions this user holds; the inner join drops rights whose function
                // is inactive or belongs to another program.
                DataTable dtHaveUserRightInfo = dBConnection.GetSqlResultToDt(userRightHaveInfo, parameter);

                dBConnection.Close();

                //已有功能项：choose设为1
                foreach (DataRow dataRow in dtFunction.Rows) 
                {
                    // FunctionLevel is read as text because the match below is a prefix comparison
                    // on the level string.
                    string functionListLevel = dataRow["FunctionLevel"].ToString();
                    // A function row is marked when any held right has a level that begins with
                    // this row's level. Example: row level "01" and a held level "0103" match
                    // because "0103" is like "01%", so the row is chosen. Row level "0104" with a
                    // held level "01" does not match, so it stays 0.
                    DataRow[] drsResult = dtHaveUserRightInfo.Select("functionlevel like '" + functionListLevel + "%'");

                    if ((drsResult != null) && (drsResult.Count() > 0))
                    {
                        // Choose stays 0 unless at least one held level matched the prefix test
                        // above.
                        dataRow["Choose"] = 1;
                    }
                }


                //是否选择[所有权限]节点
                string sqlFunctionRight = "select 1 from TP_MST_UserRight where Functioncode='[ALL]' and UserID=:UserID";
                OracleParameter[] sqlParameters = { new OracleParameter(":UserID", OracleDbType.Int32, userID, ParameterDirection.Input) };
                // Checks whether the user holds the "[ALL]" code, which has its own row in
                // TP_MST_UserRight and is not part of the function list.
                DataSet result = dBConnection.GetSqlResultToDs(sqlFunctionRight, sqlParameters);
                // One returned row is enough to mean the user holds "[ALL]".
                if ((result != null) && result.Tables[0].Rows.Count > 0)
                {
                    // Appends a row with only Functioncode set to "[ALL]". Every other column is
                    // left unset, so consumers must look for this code rather than rely on Choose
                    // or the level.
                    DataRow dataRow = dtFunction.NewRow();
                    dataRow["Functioncode"] = "[ALL]";
                    dtFunction.Rows.Add(dataRow);
                }

                //添加到记录集合
                resultDataSet.Tables.Add(dtFunction);
                // The DataSet holds a single table: the marked function list, plus the "[ALL]" row
                // when it applies.
                return resultDataSet;
            }
            catch (Exception ex)
            {
                // Closes the connection only when it is still open, so the close does not run
                // twice after a failure that happened after an earlier close. The original
                // exception is then rethrown.
                if (dBConnection.ConnState == ConnectionState.Open)
                {
                    dBConnection.Close();
                }
                throw ex;
            }
        }

        /// <summary>
        /// Same steps as GetUserFunctionRightInfo, but for functions of program '2', with no
        /// '0101%' exclusion, and with "[ALL2]" as the all-rights marker.
        /// </summary>
        public static DataSet GetUserFunctionRightTwoInfo(int userID, SUserInfo sUserInfo)
        {
            //存放
            DataSet resultDataSet = new DataSet();
            IDBConnection dBConnection = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                // A user id below 1 returns null, as in the program '1' version.
                if (userID < 1)
                {
                    return null;
                }
                dBConnection.Open();

                //系统功能项信息
                string sqlFunctionstring = "SELECT 0 Choose,FunctionCode, Functionlevel ,FunctionName,FullName,FunctionFlag,FunctionButtonFlag,0 LicensesNumber,0 UseLincenseNumber FROM TP_SYS_Function where valueflag='1' and functionprogram='2' ";
                // Unlike the program '1' query, no function codes are excluded here.
                DataTable dtFunction = dBConnection.GetSqlResultToDt(sqlFunctionstring, null);

                //用户已有的功能项信息
                string userRightHaveInfo = @"SELECT ur.userid, ur.Functioncode, f.functionlevel
  FROM TP_MST_UserRight ur
 INNER JOIN tp_sys_function f
    ON ur.functioncode = f.functioncode
   AND f.valueflag = '1'
   AND f.functionprogram = '2' WHERE userid = :pUserid";
                OracleParameter[] parameter ={ new OracleParameter(":pUserid", OracleDbType.Int32, userID, ParameterDirection.Input) };

                // Held rights are limited to active program '2' functions by the join condition.
                DataTable dtHaveUserRightInfo = dBConnection.GetSqlResultToDt(userRightHaveInfo, parameter);

                dBConnection.Close();

                //已有功能项：choose设为1
                foreach (DataRow dataRow in dtFunction.Rows)
                {
                    string functionListLevel = dataRow["FunctionLevel"].ToString();
                    // Same prefix rule: a row is chosen when any held level starts with this row's
                    // FunctionLevel.
                    DataRow[] drsResult = dtHaveUserRightInfo.Select("FunctionLevel like '" + functionListLevel + "%'");

                    if ((drsResult != null) && (drsResult.Count() > 0))
                    {
                        dataRow["Choose"] = 1;
                    }
                }


                //是否选择[所有权限]节点
                string sqlFunctionRight = "select 1 from TP_MST_UserRight where Functioncode='[ALL2]' and UserID=:UserID";
                OracleParameter[] sqlParameters = { new OracleParameter(":UserID", OracleDbType.Int32, userID, ParameterDirection.Input) };
                // Looks for the "[ALL2]" right for this user, the program '2' counterpart of
                // "[ALL]".
                DataSet result = dBConnection.GetSqlResultToDs(sqlFunctionRight, sqlParameters);
                if ((result != null) && result.Tables[0].Rows.Count > 0)
                {
                    // The appended row carries only Functioncode "[ALL2]"; all other columns stay
                    // unset.
                    DataRow dataRow = dtFunction.NewRow();
                    dataRow["Functioncode"] = "[ALL2]";
                    dtFunction.Rows.Add(dataRow);
                }

                //添加到记录集合
                resultDataSet.Tables.Add(dtFunction);
                return resultDataSet;
            }
            catch (Exception ex)
            {
                if (dBConnection.ConnState == ConnectionState.Open)
                {
                    dBConnection.Close();
                }
                throw ex;
            }
        }

        /// <summary>根据功能项查询用户列表
        /// </summary>
        /// <param name="functionCode">功能项编码</param>
        /// <param name="sUserInfo"></param>
        /// <returns></returns>
        public static DataSet GetFunctionUsers(string functionCode, SUserInfo sUserInfo)
        {
            // Lists the users in the caller's account who hold the given function code.
            IDBConnection dBConnection = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                dBConnection.Open();

                //已经有的用户
                string sqlHaveUserList = " SELECT B.UserCode,B.UserName,C.AccountName,TP_MST_Organization.OrganizationName FROM TP_MST_UserRight A "
                                       + " INNER JOIN TP_MST_User B ON A.UserID = B.UserID "
                                       + " INNER JOIN TP_MST_Organization  ON B.OrganizationID = TP_MST_Organization.OrganizationID "
                                       + " INNER JOIN TP_MST_Account C ON B.AccountID = C.AccountID " 
                                       + " AND C.AccountID = " + sUserInfo.AccountID + " WHERE B.ValueFlag > 0 AND A.FunctionCode = :pFunctionCode "                                
                                       + " ORDER BY C.AccountName,B.UserCode,B.UserName"; 



                // The function code is bound as an NVarchar2 parameter, while the account id is
                // joined into the SQL text in the Account join condition. Only users with
                // ValueFlag > 0 are returned, ordered by account name, user code and user name.
                OracleParameter[] parameters ={ new OracleParameter(":pFunctionCode", OracleDbType.NVarchar2, functionCode, ParameterDirection.Input) };
                DataSet dsResult = dBConnection.GetSqlResultToDs(sqlHaveUserList, parameters);

                dBConnection.Close();

                // Returns the provider's DataSet as is, so an unknown code gives an empty table
                // rather than null.
                return dsResult;
            }
            catch (Exception ex)
            {
                if (dBConnection.ConnState == ConnectionState.Open)
                {
                    dBConnection.Close();
                }
                throw ex;
            }
        }

        /// <summary>
        /// Counts what depends on a goods type: sub-types whose code starts with this code, plus
        /// goods attached to the type with exactly this code. A result of 0 means nothing hangs
        /// under it.
        /// </summary>
        public static int CheckGoodsTypeToUpdate(string GoodsTypeCode)
        {
            IDBConnection dBConnection = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                //判断货物类别关联货物数量
                string sql = @"Select Sum(Counts) from
                    (Select Count(*) as Counts from TP_MST_GOODSTYPE
                    WHERE GoodsTypeCode like :pGoodsTypeCodeLike || '%' 
                    and GoodsTypeCode != :pGoodsTypeCode
                    Union All
                    Select Count(*) as Counts from TP_MST_GOODS
                    WHERE GOODSTYPEID IN (Select GoodsTypeID from TP_MST_GOODSTYPE WHERE GoodsTypeCode = :pGoodsTypeCode))";
                // The same code value is supplied for both the LIKE prefix and the exact-match
                // placeholder.
                OracleParameter[] parameters = {
                                             new OracleParameter(":pGoodsTypeCodeLike", OracleDbType.NVarchar2, GoodsTypeCode, ParameterDirection.Input),
                                             new OracleParameter(":pGoodsTypeCode", OracleDbType.NVarchar2, GoodsTypeCode, ParameterDirection.Input)
                                            };

                dBConnection.Open();

                // Sums the two counts. Example: for code "01", if types "0101" and "0102" exist
                // and 3 goods reference type "01", the result is 2 + 3 = 5; the type "01" itself
                // is excluded from the first count. UNION ALL always yields two count rows, so the
                // sum is a number even when nothing matches.
                int count = Convert.ToInt32(dBConnection.GetSqlResultToStr(sql, parameters));

                dBConnection.Close();

                // Callers can treat any value above 0 as the type still being in use.
                return count;
            }
            catch (Exception ex)
            {
                if (dBConnection.ConnState == ConnectionState.Open)
                {
                    dBConnection.Close();
                }
                throw ex;
            }
        }

        /// <summary>获取结算项目清单
        /// </summary>
        /// <param name="rptProcedureEntity"></param>
        /// <param name="sUserInfo"></param>
        /// <returns></returns>
        public static DataSet GetRptProcedureModule(RptProcedureEntity rptProcedureEntity, SUserInfo sUserInfo)
        {
            // Loads the settlement item list through a stored procedure instead of inline SQL;
            // cleanup runs in finally, so the connection is closed on both success and failure.
            IDBConnection dBConnection = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            DataSet ds = null;
            try
            {
                dBConnection.Open();
                string procName = "PRO_MST_GetRptProcedure";
                // Passes the ID, code, name and type filters from the entity plus the caller's
                // account id, and declares a ref-cursor output that carries the rows back.
                IDataParameter[] parameter = { 
                                             new OracleParameter("in_rptProcedureId", OracleDbType.Int32, rptProcedureEntity.RptProcedureID, ParameterDirection.Input), 
                                             new OracleParameter("in_rptProcedureCode", OracleDbType.NVarchar2, rptProcedureEntity.RptProcedureCode, ParameterDirection.Input),
                                             new OracleParameter("in_rptProcedureName", OracleDbType.NVarchar2, rptProcedureEntity.RptProcedureName, ParameterDirection.Input), 
                                             new OracleParameter("in_rptProcedureType", OracleDbType.NVarchar2, rptProcedureEntity.RptProcedureTpye, ParameterDirection.Input),
                                             new OracleParameter("in_accountID", OracleDbType.Int32, sUserInfo.AccountID, ParameterDirection.Input),
                                             new OracleParameter("out_result", OracleDbType.RefCursor, ParameterDirection.Output)                                      
                                            };
                // The DataSet is built from the procedure's ref-cursor output by the connection
                // helper.
                ds = dBConnection.ExecStoredProcedure(procName, parameter);
                return ds;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs after the return value is computed or after the rethrow, so the connection
                // is closed on every path.
                if (dBConnection.ConnState == ConnectionState.Open)
                {
                    dBConnection.Close();
                }
            }
        }

        /// <summary>根据结算项目ID获结算项目详细条款
        /// </summary>
        /// <param name="rptProcedureId"></param>
        /// <returns></returns>
        public static DataSet GetRptProcedureIdByProcedureInfo(int rptProcedureId)
        {
            // Fetches the detailed terms of one settlement item by its ID through a stored
            // procedure.
            IDBConnection dBConnection = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            DataSet ds = null;
            try
            {
                dBConnection.Open();
                string procName = "PRO_MST_GetRptProcedureBYID";
                // Declares two ref-cursor outputs after the ID input, so the procedure returns two
                // result sets for one call.
                IDataParameter[] parameter = { 
                                             new OracleParameter("in_rptProcedureId", OracleDbType.Int32, rptProcedureId, ParameterDirection.Input), 
                                             new OracleParameter("out_rptSResult", OracleDbType.RefCursor, ParameterDirection.Output),
                                             new OracleParameter("out_rptTresult", OracleDbType.RefCursor, ParameterDirection.Output)                                        
                                            };
                // The connection helper executes the procedure and returns the outputs as a
                // DataSet.
                ds = dBConnection.ExecStoredProcedure(procName, parameter);
                return ds;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Same finally-based close as GetRptProcedureModule, so no catch-side close is
                // needed.
                if (dBConnection.ConnState == ConnectionState.Open)
                {
                    dBConnection.Close();
                }
            }
        }

        /// <summary>获取当前服务器物理目录
        /// </summary>
        /// <returns></returns>
        public static string GetServerPath()
        {
             try
            {
                 // Returns the base directory of the current application domain, the folder the
                 // hosting process loaded the application from.
                 return  System.AppDomain.CurrentDomain.BaseDirectory;
            }
            catch (Exception ex)
             {
                 throw ex;
            }

        }

        /// <summary>获取结算时间点
        /// </summary>
        /// <param name="userInfo"></param>
        /// <returns></returns>
        public static DataSet GetSettlementTime(SUserInfo userInfo)
        {
            IDBConnection dBConnection = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                // Reads the settlement time rows of SystemDateType 5 for the caller's account; the
                // account id is placed in the SQL text.
                string sqlText = "Select * from TP_MST_SystemDate Where SystemDateType = 5 and AccountId = " + userInfo.AccountID;
                dBConnection.Open();
                DataSet ds = dBConnection.GetSqlResultToDs(sqlText, null);
                dBConnection.Close();
                // An empty result becomes null rather than an empty DataSet, so callers must test
                // for null.
                if (ds.Tables[0].Rows.Count == 0)
                {
                    return null;
                }

                return ds;
            }
            catch (Exception ex)
            {
                if (dBConnection.ConnState == ConnectionState.Open)
                {
                    dBConnection.Close();
                }
                throw ex;
            }
        }

        /// <summary>功能项权限
        /// </summary>
        /// <param name="sUserInfo"></param>
        /// <returns></returns>
        public static DataSet GetFunctionRight(SUserInfo sUserInfo)
        {
            // Builds a DataSet with two tables and no per-user marking: table 0 holds program '1'
            // functions and table 1 holds program '2' functions.
            DataSet resultDataSet = new DataSet();
            IDBConnection dBConnection = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {               
                dBConnection.Open();

                //系统功能项信息
                string sqlFunctionstring = "SELECT 0 Choose,FunctionCode, Functionlevel ,FunctionName,FullName,FunctionFlag,FunctionButtonFlag,0 LicensesNumber,0 UseLincenseNumber FROM TP_SYS_Function where valueflag='1' and FunctionProgram = '1'";
                // Unlike GetUserFunctionRightInfo, no '0101%' codes are excluded here, and Choose
                // stays 0 on every row.
                DataTable dtOneFunction = dBConnection.GetSqlResultToDt(sqlFunctionstring, null);

                //系统功能项信息
                string sqlTwoFunctionstring = "SELECT 0 Choose,FunctionCode, Functionlevel ,FunctionName,FullName,FunctionFlag,FunctionButtonFlag,0 LicensesNumber,0 UseLincenseNumber FROM TP_SYS_Function where valueflag='1' and FunctionProgram = '2'";
                // Same columns as the first query, so both tables share one shape.
                DataTable dtTwoFunction = dBConnection.GetSqlResultToDt(sqlTwoFunctionstring, null);

                dBConnection.Close();

                // The order of these two Add calls sets the table indexes callers rely on: index 0
                // for program '1', index 1 for program '2'.
                resultDataSet.Tables.Add(dtOneFunction);
                resultDataSet.Tables.Add(dtTwoFunction);
                return resultDataSet;
            }
            catch (Exception ex)
            {
                if (dBConnection.ConnState == ConnectionState.Open)
                {
                    dBConnection.Close();
                }
                throw ex;
            }
        }

        /// <summary>获取权限管理人员信息
        /// </summary>
        /// <param name="sUserInfo"></param>
        /// <returns></returns>
        public static DataSet GetFunctionUsersList(SUserInfo sUserInfo)
        {
            // Lists user-function pairs for program 1 rights in the caller's account, with AddFlag
            // preset to 0 on each row.
            IDBConnection dBConnection = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                dBConnection.Open();

                //已经有的用户
                string sqlHaveUserList = @" SELECT B.UserID,B.UserCode,B.UserName,C.AccountName,TP_MST_Organization.OrganizationName,A.FunctionCode,0 as AddFlag
                                             FROM TP_MST_UserRight A 
                                            INNER JOIN TP_MST_User B ON A.UserID = B.UserID 
                                            INNER JOIN TP_MST_Organization  ON B.OrganizationID = TP_MST_Organization.OrganizationID 
                                            INNER JOIN TP_MST_Account C ON B.AccountID = C.AccountID 
                                            inner join tp_sys_function on  a.functioncode=tp_sys_function.functioncode
                                             and tp_sys_function.functionprogram=1
                                            AND C.AccountID = " + sUserInfo.AccountID + @" WHERE B.ValueFlag > 0 
                                             ORDER BY C.AccountName,B.UserCode,B.UserName";

                // A user appears once for each program 1 right held, so one user can span several
                // rows. Only users with ValueFlag > 0 are included.
                DataSet dsResult = dBConnection.GetSqlResultToDs(sqlHaveUserList, null);
                dBConnection.Close();
                return dsResult;
            }
            catch (Exception ex)
            {
                if (dBConnection.ConnState == ConnectionState.Open)
                {
                    dBConnection.Close();
                }
                throw ex;
            }
        }

        /// <summary>获取权限管理人员信息
        /// </summary>
        /// <param name="sUserInfo"></param>
        /// <returns></returns>
        public static DataSet GetFunctionUsersTwoList(SUserInfo sUserInfo)
        {
            // Same as GetFunctionUsersList but joins only program 2 functions.
            IDBConnection dBConnection = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                dBConnection.Open();
                // The account id is placed into the join text. Rows are ordered by account name,
                // user code and user name, with one row per held right.
                string sqlHaveUserList = @" SELECT B.UserID,B.UserCode,B.UserName,C.AccountName,TP_MST_Organization.OrganizationName,A.FunctionCode,0 as AddFlag
                                             FROM TP_MST_UserRight A 
                                            INNER JOIN TP_MST_User B ON A.UserID = B.UserID 
                                            INNER JOIN TP_MST_Organization  ON B.OrganizationID = TP_MST_Organization.OrganizationID 
                                            INNER JOIN TP_MST_Account C ON B.AccountID = C.AccountID 
                                            inner join tp_sys_function on  a.functioncode=tp_sys_function.functioncode
                                             and tp_sys_function.functionprogram=2
                                            AND C.AccountID = " + sUserInfo.AccountID + @" WHERE B.ValueFlag > 0 
                                             ORDER BY C.AccountName,B.UserCode,B.UserName";
                DataSet dsResult = dBConnection.GetSqlResultToDs(sqlHaveUserList, null);
                dBConnection.Close();
                return dsResult;
            }
            catch (Exception ex)
            {
                if (dBConnection.ConnState == ConnectionState.Open)
                {
                    dBConnection.Close();
                }
                throw ex;
            }
        }

        /// <summary>获取管理人员权限信息
        /// </summary>
        /// <param name="sUserInfo"></param>
        /// <returns></returns>
        public static DataSet GetFunctionUserPurviewList(SUserInfo sUserInfo)
        {
            // Lists each user's purview entries, both Purviewid and PURVIEWTYPE, for active users
            // in the caller's account, with AddFlag preset to 0.
            IDBConnection dBConnection = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                dBConnection.Open();

                //已经有的用户
                string sqlHaveUserList = " SELECT B.UserID,B.UserCode,B.UserName,TP_MST_Organization.OrganizationName,A.Purviewid,A.PURVIEWTYPE,0 as AddFlag "
                                          + " FROM TP_MST_UserPurview A "
                                          + " INNER JOIN TP_MST_User B ON A.UserID = B.UserID "
                                          + " INNER JOIN TP_MST_Organization  ON B.OrganizationID = TP_MST_Organization.OrganizationID "
                                          + " INNER JOIN TP_MST_Account C ON B.AccountID = C.AccountID "
                                          + " AND C.AccountID = " + sUserInfo.AccountID + " WHERE B.ValueFlag > 0  "
                                          + " ORDER BY B.UserCode,B.UserName";

                // Ordered by user code and name only, since all rows belong to one account.
                DataSet dsResult = dBConnection.GetSqlResultToDs(sqlHaveUserList, null);
                dBConnection.Close();
                return dsResult;
            }
            catch (Exception ex)
            {
                if (dBConnection.ConnState == ConnectionState.Open)
                {
                    dBConnection.Close();
                }
                throw ex;
            }
        }

        /// <summary>获取logo信息表中的所有数据
        /// </summary>
        /// <param name="sUserInfo"></param>
        /// <returns></returns>
        public static DataSet GetAllLogoInfo(SUserInfo sUserInfo)
        {
            IDBConnection dBConnection = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                // Returns every logo of the account, inactive ones included, with Sel and AddFlag
                // preset to 0. LogoNameCode is built as name then code in brackets; for example,
                // LogoName "A" and LogoCode "01" give concat("A[", "01]") = "A[01]".
                string sqlText = "Select 0 as Sel, LogoID,LogoCode,LogoName,Remarks,ValueFlag,0 as AddFlag,isdefault,concat(LogoName||'[',LogoCode||']') as LogoNameCode,displayno, TagCode from tp_mst_logo where AccountID = :AccountID order by displayno";
                // This OracleParameter constructor takes the type from the AccountID value.
                OracleParameter[] param = { new OracleParameter(":AccountID", sUserInfo.AccountID) };
                
                dBConnection.Open();
                DataSet ds = dBConnection.GetSqlResultToDs(sqlText, param);
                dBConnection.Close();
                return ds;
            }
            catch (Exception ex)
            {
                if (dBConnection.ConnState == ConnectionState.Open)
                {
                    dBConnection.Close();
                }
                throw ex;
            }
        }

        /// <summary>获取logo信息表中的所有数据
        /// </summary>
        /// <param name="sUserInfo"></param>
        /// <returns></returns>
        public static DataSet GetLogoInfo(SUserInfo sUserInfo)
        {
            IDBConnection dBConnection = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                // Only active logos (valueflag '1') are returned. Rows with a higher isdefault
                // sort first, then by displayno, so a default logo, if one exists, is row 0.
                string sqlText = @"Select LogoID,LogoCode,LogoName,isdefault,concat(LogoName||'[',LogoCode||']') as LogoNameCode from tp_mst_logo where AccountID = :AccountID and valueflag ='1' order by isdefault desc, displayno ";
                OracleParameter[] param = { new OracleParameter(":AccountID", sUserInfo.AccountID) };

                dBConnection.Open();
                DataSet ds = dBConnection.GetSqlResultToDs(sqlText, param);
                dBConnection.Close();
                return ds;
            }
            catch (Exception ex)
            {
                if (dBConnection.ConnState == ConnectionState.Open)
                {
                    dBConnection.Close();
                }
                throw ex;
            }
        }        

        /// <summary>获取瑕疵类型表中的所有数据
        /// </summary>
        /// <param name="sUserInfo"></param>
        /// <returns></returns>
        public static DataSet GetAllDefectTypeInfo(SUserInfo sUserInfo)
        {
            IDBConnection dBConnection = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                // Returns every defect type of the account, inactive ones included, with audit and
                // timestamp columns. No ORDER BY is given, so the row order is not fixed.
                string sqlText = @"Select DefectTypeID,DefectTypeName,Remarks,AccountID,ValueFlag,CreateTime,CreateUserID,UpdateTime,UpdateUserID,OPTimeStamp 
 ,displayno from TP_MST_DefectType where AccountID = :AccountID";
                OracleParameter[] param = { new OracleParameter(":AccountID", sUserInfo.AccountID) };

                dBConnection.Open();
                DataSet ds = dBConnection.GetSqlResultToDs(sqlText, param);
                dBConnection.Close();
                return ds;
            }
            catch (Exception ex)
            {
                if (dBConnection.ConnState == ConnectionState.Open)
                {
                    dBConnection.Close();
                }
                throw ex;
            }
        }

        /// <summary>获取罚款分类
        /// </summary>
        /// <param name="sUserInfo"></param>
        /// <returns></returns>
        public static DataSet GetAllDefectFine(SUserInfo sUserInfo)
        {
            IDBConnection dBConnection = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                // Returns all fine categories of the account ordered by displayno, with a sel
                // column preset to 0 for selection in the grid.
                string sqlText = "Select DefectFineID,DefectFineCode,Remarks,DisplayNo,ValueFlag,0 as sel from TP_MST_DefectFine where AccountID = :AccountID order by displayno";
                OracleParameter[] param = { new OracleParameter(":AccountID", sUserInfo.AccountID) };

                dBConnection.Open();
                DataSet ds = dBConnection.GetSqlResultToDs(sqlText, param);
                dBConnection.Close();
                return ds;
            }
            catch (Exception ex)
            {
                if (dBConnection.ConnState == ConnectionState.Open)
                {
                    dBConnection.Close();
                }
                throw ex;
            }
        }

        /// <summary>获取罚扣款分类
        /// </summary>
        /// <param name="sUserInfo"></param>
        /// <returns></returns>
        public static DataSet GetAllDefectDeduction(SUserInfo sUserInfo)
        {
            IDBConnection dBConnection = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                // Returns every column of the account's deduction categories, ordered by
                // displayno.
                string sqlText = "Select *from TP_MST_DefectDeduction where AccountID = :AccountID order by displayno";
                OracleParameter[] param = { new OracleParameter(":AccountID", sUserInfo.AccountID) };

                dBConnection.Open();
                DataSet ds = dBConnection.GetSqlResultToDs(sqlText, param);
                dBConnection.Close();
                return ds;
            }
            catch (Exception ex)
            {
                if (dBConnection.ConnState == ConnectionState.Open)
                {
                    dBConnection.Close();
                }
                throw ex;
            }
        }

        /// <summary>获取罚款分类关联处罚条例表中的所有数据
        /// </summary>
        /// <param name="sUserInfo"></param>
        /// <returns></returns>
        public static DataSet GetAllDefectFineRelation(SUserInfo sUserInfo)
        {
            IDBConnection dBConnection = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                // Left join: each relation row is kept even when no fine category matches its
                // DefectFineID, with the fine columns then null. Rows are not limited by account
                // here.
                string sqlText = "Select *from TP_MST_DefectFineRelation left join TP_MST_DefectFine on TP_MST_DefectFineRelation.DefectFineID=TP_MST_DefectFine.DefectFineID";

                dBConnection.Open();
                DataSet ds = dBConnection.GetSqlResultToDs(sqlText, null);
                dBConnection.Close();
                return ds;
            }
            catch (Exception ex)
            {
                if (dBConnection.ConnState == ConnectionState.Open)
                {
                    dBConnection.Close();
                }
                throw ex;
            }
        }

        /// <summary>获取罚扣款关联处罚条例表中的所有数据
        /// </summary>
        /// <param name="sUserInfo"></param>
        /// <returns></returns>
        public static DataSet GetAllDefectDeductionRelation(SUserInfo sUserInfo)
        {
            IDBConnection dBConnection = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                // Same left-join shape for deductions: relation rows stay even without a matching
                // deduction category.
                string sqlText = "Select *from TP_MST_DefectDeductionRelation left join TP_MST_DefectDeduction on TP_MST_DefectDeductionRelation.DefectDeductionID=TP_MST_DefectDeduction.DefectDeductionID";

                dBConnection.Open();
                DataSet ds = dBConnection.GetSqlResultToDs(sqlText, null);
                dBConnection.Close();
                return ds;
            }
            catch (Exception ex)
            {
                if (dBConnection.ConnState == ConnectionState.Open)
                {
                    dBConnection.Close();
                }
                throw ex;
            }
        }

        /// <summary>获取车间质检表中的所有数据
        /// </summary>
        /// <param name="sUserInfo"></param>
        /// <returns></returns>
        public static DataSet GetAllSemicheckDefect(SUserInfo sUserInfo)
        {
            IDBConnection dBConnection = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                // Returns the account's workshop inspection defects ordered by displayno.
                // DefectFlagName joins code and name with "->"; for example, code "D1" and name
                // "Crack" give "D1->Crack".
                string sqlText = @"Select DefectID,DefectCode,DefectName,Remarks,AccountID,ValueFlag,CreateTime,CreateUserID,
UpdateTime,UpdateUserID,OPTimeStamp,displayno,
concat(tp_mst_semicheckdefect.DefectCode||'->',tp_mst_semicheckdefect.DefectName) as DefectFlagName 
from tp_mst_semicheckdefect where AccountID =:accountID order by displayno ";
                // The account id is supplied as one parameter for the single placeholder in the
                // query.
                OracleParameter[] param = { new OracleParameter(":AccountID", sUserInfo.AccountID) };

                dBConnection.Open();
                DataSet ds = dBConnection.GetSqlResultToDs(sqlText, param);
                dBConnection.Close();
                return ds;
            }
            catch (Exception ex)
            {
                if (dBConnection.ConnState == ConnectionState.Open)
                {
                    dBConnection.Close();
                }
                throw ex;
            }
        }

    }
}
