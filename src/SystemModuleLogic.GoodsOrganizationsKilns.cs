/*
 * Read-only lookups for a service layer: each method pulls master or production data (goods, goods
 * types, organizations, users, mould types, grouting lines, production lines, kilns, kiln cars,
 * process model types) from Oracle, scoped to the caller's account through sUserInfo.AccountID
 * where the method takes one. The static search methods read optional filter strings from the
 * request's Properties, append a SQL clause and a bound parameter for each non-empty one, and wrap
 * the resulting DataSet in a ServiceResultEntity. Other methods call stored procedures that return
 * a ref cursor, or run fixed queries and return the DataSet or its first table directly.
 * GetOrganizationCode instead derives the next free child organization code from the existing
 * codes. Each method creates its own connection and closes it before returning or rethrowing, so
 * no state is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Oracle.DataAccess.Client;
using System.Linq;

namespace Brisalin.IBOSS.PRD.Service.SystemModuleLogic
{   
    /// <summary>
    /// 系统管理类
    /// </summary>
    public partial class SystemModuleLogic
    {
        #region 获取流程类型
        /// <summary>
        /// 获取流程类型
        /// </summary>
        /// <returns></returns>
        public DataTable GetSYSProcessModelType()
        {
            // Uses the Oracle client directly rather than the IDBConnection wrapper used by the
            // static methods; the using block disposes the connection on every exit path.
            using (Oracle.DataAccess.Client.OracleConnection conn = new Oracle.DataAccess.Client.OracleConnection(Basics.DataAccess.DataManager.ConnectionString))
            {
                conn.Open();
                Oracle.DataAccess.Client.OracleCommand cmd = new Oracle.DataAccess.Client.OracleCommand();
                cmd.Connection = conn;

                try
                {
                    // The procedure returns its rows through a single output ref cursor named
                    // rs_result, which the adapter reads as a result set.
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = "PRO_SYS_GetProcessModelType";
                    IDataParameter[] parameters = new Oracle.DataAccess.Client.OracleParameter[]
                    {
                        new Oracle.DataAccess.Client.OracleParameter("rs_result", Oracle.DataAccess.Client.OracleDbType.RefCursor)
                    };
                    cmd.Parameters.AddRange(parameters);
                    // Parameters default to Input direction, so the cursor is switched to Output
                    // before Fill runs; Fill then turns the returned cursor into a table of ds.
                    cmd.Parameters[0].Direction = ParameterDirection.Output;

                    Oracle.DataAccess.Client.OracleDataAdapter adapter = new Oracle.DataAccess.Client.OracleDataAdapter(cmd);
                    DataSet ds = new DataSet();
                    adapter.Fill(ds);

                    // Parameters are cleared and the command disposed before returning; the
                    // connection itself is left to the finally and using blocks.
                    cmd.Parameters.Clear();
                    cmd.Dispose();
                    // Only the first table, built from the cursor, is returned to the caller.
                    return ds.Tables[0];
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    // Closes the connection early when it is still open; the using block disposes
                    // it afterwards either way.
                    if (conn.State != ConnectionState.Closed && conn != null)
                    {
                        conn.Close();
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Searches active goods of the caller's account; GoodsCode and GoodsName from
        /// cre.Properties each narrow the result by substring match when non-empty, and rows are
        /// ordered by goods code.
        /// </summary>
        public static Brisalin.IBOSS.PRD.WCF.DataModels.ServiceResultEntity GetGoods(Brisalin.IBOSS.PRD.WCF.DataModels.ClientRequestEntity cre,Service.DataModels.SUserInfo sUserInfo)
        {
            // The wrapper connection is created but not opened in this method; the finally closes
            // it only if ConnState reports Open after the query.
            Basics.DataAccess.IDBConnection dbCon = Basics.DataAccess.ClsDbFactory.CreateDBConnection(Basics.DataAccess.DataBaseType.Oracle
                , Basics.DataAccess.DataManager.ConnectionString);
            try
            {
                Brisalin.IBOSS.PRD.WCF.DataModels.ServiceResultEntity sre = new Brisalin.IBOSS.PRD.WCF.DataModels.ServiceResultEntity();

                // Appending an empty string turns a null property value into "", so a missing
                // filter and a blank one both skip their clause below.
                string strGoodsCode = cre.Properties["GoodsCode"] + "";
                string strGoodsName = cre.Properties["GoodsName"] + "";
                // Both flags are compared as the text '1'; SEL is a constant 0 column added to
                // every row. The trailing line break lets further AND clauses be appended
                // directly.
                string sql = @" SELECT 0 AS SEL, GOODSID, GOODSCODE, GOODSNAME, GOODSSPECIFICATION
  FROM TP_MST_GOODS
 WHERE VALUEFLAG = '1'
   AND CEASEFLAG = '1'
   AND ACCOUNTID = :accountID
";
                List<OracleParameter> parList = new List<OracleParameter>();
                // The account parameter is always added first, and later clauses and their
                // parameters are appended in the same order, so each placeholder lines up with its
                // parameter by position as well as by name.
                parList.Add(new OracleParameter(":accountID", Oracle.DataAccess.Client.OracleDbType.Int32, sUserInfo.AccountID, System.Data.ParameterDirection.Input));

                if (!string.IsNullOrEmpty(strGoodsCode))
                {
                    // Substring match: a code of A12 becomes the pattern %A12%, which matches
                    // AA123 as well as A12. Wildcard characters in the input are passed through
                    // unchanged.
                    sql += @" AND GOODSCODE LIKE :goodsCode
";
                    parList.Add(new OracleParameter(":goodsCode", Oracle.DataAccess.Client.OracleDbType.Varchar2
                        , "%" + strGoodsCode + "%", System.Data.ParameterDirection.Input));
                }

                if (!string.IsNullOrEmpty(strGoodsName))
                {
                    sql += @" AND GOODSNAME LIKE :goodsName
";
                    parList.Add(new OracleParameter(":goodsName", Oracle.DataAccess.Client.OracleDbType.Varchar2
                        , "%" + strGoodsName + "%", System.Data.ParameterDirection.Input));
                }

                // ORDER BY must stay the last clause, so it is appended only after every optional
                // filter.
                sql += @" ORDER BY GOODSCODE";

                // Only Data is set on sre; it holds the wrapper's DataSet as returned.
                sre.Data = dbCon.GetSqlResultToDs(sql, parList.ToArray());
                return sre;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Runs on both success and failure, so a connection the wrapper left open is
                // closed before the result or the exception leaves the method.
                if (dbCon.ConnState == ConnectionState.Open)
                {
                    dbCon.Close();
                }
            }
        }

        /// <summary>
        /// Same search pattern as GetGoods over goods types, with an optional leaf-only filter;
        /// GoodsTypeFullName is returned alongside code and name.
        /// </summary>
        public static Brisalin.IBOSS.PRD.WCF.DataModels.ServiceResultEntity GetGoodsType(Brisalin.IBOSS.PRD.WCF.DataModels.ClientRequestEntity cre, Service.DataModels.SUserInfo sUserInfo)
        {
            Basics.DataAccess.IDBConnection dbCon = Basics.DataAccess.ClsDbFactory.CreateDBConnection(Basics.DataAccess.DataBaseType.Oracle
                , Basics.DataAccess.DataManager.ConnectionString);
            try
            {
                Brisalin.IBOSS.PRD.WCF.DataModels.ServiceResultEntity sre = new Brisalin.IBOSS.PRD.WCF.DataModels.ServiceResultEntity();

                string strGoodsTypeCode = cre.Properties["GoodsTypeCode"] + "";
                string strGoodsTypeName = cre.Properties["GoodsTypeName"] + "";
                // Only the exact text "1" turns on the leaf filter; any other value, including
                // empty, returns leaf and non-leaf types alike.
                string strLeafNode = cre.Properties["IsLeafNode"] + "";
                string sql = @"SELECT  0 AS SEL,
       GOODSTYPEID,
       GOODSTYPECODE,
       GOODSTYPENAME,
       GOODSTYPEFULLNAME
  FROM TP_MST_GOODSTYPE
 WHERE VALUEFLAG = 1
 AND ACCOUNTID = :accountID
";
                List<OracleParameter> parList = new List<OracleParameter>();
                parList.Add(new OracleParameter(":accountID", Oracle.DataAccess.Client.OracleDbType.Int32, sUserInfo.AccountID, System.Data.ParameterDirection.Input));

                if ("1".Equals(strLeafNode))
                {
                    // This clause is a literal with no placeholder, so it adds nothing to parList
                    // and does not shift the parameter order.
                    sql += @" AND ISLEAFNODE = 1
";
                }

                if (!string.IsNullOrEmpty(strGoodsTypeCode))
                {
                    sql += @" AND GOODSTYPECODE LIKE :goodsTypeCode
";
                    parList.Add(new OracleParameter(":goodsTypeCode", Oracle.DataAccess.Client.OracleDbType.Varchar2
                        , "%" + strGoodsTypeCode + "%", System.Data.ParameterDirection.Input));
                }

                if (!string.IsNullOrEmpty(strGoodsTypeName))
                {
                    sql += @" AND GOODSTYPENAME LIKE :goodsTypeName
";
                    parList.Add(new OracleParameter(":goodsTypeName", Oracle.DataAccess.Client.OracleDbType.Varchar2
                        , "%" + strGoodsTypeName + "%", System.Data.ParameterDirection.Input));
                }

                sql += @" ORDER BY GOODSTYPECODE";

                sre.Data = dbCon.GetSqlResultToDs(sql, parList.ToArray());
                return sre;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (dbCon.ConnState == ConnectionState.Open)
                {
                    dbCon.Close();
                }
            }
        }

        /// <summary>
        /// Searches active organizations of the caller's account by code and name substrings,
        /// optionally only leaf nodes, in the same way GetGoodsType searches goods types.
        /// </summary>
        public static Brisalin.IBOSS.PRD.WCF.DataModels.ServiceResultEntity GetOrganization(Brisalin.IBOSS.PRD.WCF.DataModels.ClientRequestEntity cre, Service.DataModels.SUserInfo sUserInfo)
        {
            Basics.DataAccess.IDBConnection dbCon = Basics.DataAccess.ClsDbFactory.CreateDBConnection(Basics.DataAccess.DataBaseType.Oracle
                , Basics.DataAccess.DataManager.ConnectionString);
            try
            {
                Brisalin.IBOSS.PRD.WCF.DataModels.ServiceResultEntity sre = new Brisalin.IBOSS.PRD.WCF.DataModels.ServiceResultEntity();

                string strOrganizationCode = cre.Properties["OrganizationCode"] + "";
                string strOrganizationName = cre.Properties["OrganizationName"] + "";
                // Read the same way as in GetGoodsType: only "1" restricts the result to
                // ISLEAFNODE = 1.
                string strLeafNode = cre.Properties["IsLeafNode"] + "";
                string sql = @"SELECT 0 AS SEL,
       ORGANIZATIONID,
       ORGANIZATIONCODE,
       ORGANIZATIONNAME,
       ORGANIZATIONFULLNAME
  FROM TP_MST_ORGANIZATION
 WHERE VALUEFLAG = 1
   AND ACCOUNTID = :accountID
";
                List<OracleParameter> parList = new List<OracleParameter>();
                parList.Add(new OracleParameter(":accountID", Oracle.DataAccess.Client.OracleDbType.Int32, sUserInfo.AccountID, System.Data.ParameterDirection.Input));

                if ("1".Equals(strLeafNode))
                {
                    sql += @" AND ISLEAFNODE = 1
";
                }

                if (!string.IsNullOrEmpty(strOrganizationCode))
                {
                    sql += @" AND ORGANIZATIONCODE LIKE :OrganizationCode
";
                    parList.Add(new OracleParameter(":OrganizationCode", Oracle.DataAccess.Client.OracleDbType.Varchar2
                        , "%" + strOrganizationCode + "%", System.Data.ParameterDirection.Input));
                }

                if (!string.IsNullOrEmpty(strOrganizationName))
                {
                    sql += @" AND ORGANIZATIONNAME LIKE :OrganizationName
";
                    parList.Add(new OracleParameter(":OrganizationName", Oracle.DataAccess.Client.OracleDbType.Varchar2
                        , "%" + strOrganizationName + "%", System.Data.ParameterDirection.Input));
                }

                sql += @" ORDER BY ORGANIZATIONCODE";

                sre.Data = dbCon.GetSqlResultToDs(sql, parList.ToArray());
                return sre;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (dbCon.ConnState == ConnectionState.Open)
                {
                    dbCon.Close();
                }
            }
        }

        /// <summary>
        /// Lists active users of the account, leaving out the system and admin codes, with optional
        /// worker-only, code and name filters.
        /// </summary>
        public static Brisalin.IBOSS.PRD.WCF.DataModels.ServiceResultEntity GetUser(Brisalin.IBOSS.PRD.WCF.DataModels.ClientRequestEntity cre, Service.DataModels.SUserInfo sUserInfo)
        {
            Basics.DataAccess.IDBConnection dbCon = Basics.DataAccess.ClsDbFactory.CreateDBConnection(Basics.DataAccess.DataBaseType.Oracle
                , Basics.DataAccess.DataManager.ConnectionString);
            try
            {
                Brisalin.IBOSS.PRD.WCF.DataModels.ServiceResultEntity sre = new Brisalin.IBOSS.PRD.WCF.DataModels.ServiceResultEntity();

                string strUserCode = cre.Properties["UserCode"] + "";
                string strUserName = cre.Properties["UserName"] + "";
                string strIsWorker = cre.Properties["IsWorker"] + "";
                // Two display columns are built in SQL: a user named N with code C01 gives
                // USERNAMECode "N[C01]" and USERCodeNAME "[C01]N". LOWER makes the exclusion
                // case-insensitive, so ADMIN and System are left out too. This text ends without a
                // line break, so each appended clause relies on its own leading space.
                string sql = @"SELECT 0 AS SEL, U.USERID, U.USERCODE, U.USERNAME, U.USERNAME||'['|| U.USERCODE||']' USERNAMECode, '['|| U.USERCODE||']'||U.USERNAME USERCodeNAME 
  FROM TP_MST_USER U
 WHERE U.ACCOUNTID = :accountID
   AND U.VALUEFLAG = 1
   AND LOWER(U.USERCODE) <> 'system'
   AND LOWER(U.USERCODE) <> 'admin'";

                List<OracleParameter> parList = new List<OracleParameter>();
                parList.Add(new OracleParameter(":accountID", Oracle.DataAccess.Client.OracleDbType.Int32, sUserInfo.AccountID, System.Data.ParameterDirection.Input));

                // Only the text "1" limits the list to users with ISWORKER = 1.
                if ("1".Equals(strIsWorker))
                {
                    sql += @" AND U.ISWORKER = 1
";
                }

                if (!string.IsNullOrEmpty(strUserCode))
                {
                    sql += @" AND U.USERCODE LIKE :UserCode
";
                    parList.Add(new OracleParameter(":UserCode", Oracle.DataAccess.Client.OracleDbType.Varchar2
                        , "%" + strUserCode + "%", System.Data.ParameterDirection.Input));
                }

                if (!string.IsNullOrEmpty(strUserName))
                {
                    sql += @" AND U.USERNAME LIKE :UserName
";
                    parList.Add(new OracleParameter(":UserName", Oracle.DataAccess.Client.OracleDbType.Varchar2
                        , "%" + strUserName + "%", System.Data.ParameterDirection.Input));
                }

                // USERCODE resolves to the U table's column, since TP_MST_USER is the only table
                // in the FROM clause.
                sql += @" ORDER BY USERCODE";

                sre.Data = dbCon.GetSqlResultToDs(sql, parList.ToArray());
                return sre;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (dbCon.ConnState == ConnectionState.Open)
                {
                    dbCon.Close();
                }
            }
        }

        /// <summary>
        /// Searches active mould types of the account; CanManyTimes set to "1" keeps only types
        /// with CANMANYTIMES = 1, and code and name filters match by substring.
        /// </summary>
        public static Brisalin.IBOSS.PRD.WCF.DataModels.ServiceResultEntity GetGMouldType(Brisalin.IBOSS.PRD.WCF.DataModels.ClientRequestEntity cre, Service.DataModels.SUserInfo sUserInfo)
        {
            Basics.DataAccess.IDBConnection dbCon = Basics.DataAccess.ClsDbFactory.CreateDBConnection(Basics.DataAccess.DataBaseType.Oracle
                , Basics.DataAccess.DataManager.ConnectionString);
            try
            {
                Brisalin.IBOSS.PRD.WCF.DataModels.ServiceResultEntity sre = new Brisalin.IBOSS.PRD.WCF.DataModels.ServiceResultEntity();

                string strGMouldTypeCode = cre.Properties["GMouldTypeCode"] + "";
                string strGMouldTypeName = cre.Properties["GMouldTypeName"] + "";
                string strCanManyTimes = cre.Properties["CanManyTimes"] + "";

                // The base query ends on the account placeholder with no line break; every
                // appended clause starts with a space, so the text still joins correctly.
                string sql = @" SELECT 0 AS SEL, GMOULDTYPEID, GMOULDTYPECODE, GMOULDTYPENAME, CANMANYTIMES
  FROM TP_MST_GMOULDTYPE
 WHERE VALUEFLAG = 1
   AND ACCOUNTID = :accountID";
                List<OracleParameter> parList = new List<OracleParameter>();
                parList.Add(new OracleParameter(":accountID", Oracle.DataAccess.Client.OracleDbType.Int32, sUserInfo.AccountID, System.Data.ParameterDirection.Input));


                if ("1".Equals(strCanManyTimes))
                {
                    sql += @" AND CANMANYTIMES = 1
";
                }

                if (!string.IsNullOrEmpty(strGMouldTypeCode))
                {
                    sql += @" AND GMOULDTYPECODE LIKE :GMouldTypeCode
";
                    parList.Add(new OracleParameter(":GMouldTypeCode", Oracle.DataAccess.Client.OracleDbType.Varchar2
                        , "%" + strGMouldTypeCode + "%", System.Data.ParameterDirection.Input));
                }

                if (!string.IsNullOrEmpty(strGMouldTypeName))
                {
                    sql += @" AND GMOULDTYPENAME LIKE :GMouldTypeName
";
                    parList.Add(new OracleParameter(":GMouldTypeName", Oracle.DataAccess.Client.OracleDbType.Varchar2
                        , "%" + strGMouldTypeName + "%", System.Data.ParameterDirection.Input));
                }

                sql += @" ORDER BY GMOULDTYPECODE";

                sre.Data = dbCon.GetSqlResultToDs(sql, parList.ToArray());
                return sre;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (dbCon.ConnState == ConnectionState.Open)
                {
                    dbCon.Close();
                }
            }
        }

        /// <summary>
        /// Searches active grouting lines of the account together with the code of their user and
        /// the name of their mould status, filtered by line code, line name and user code
        /// substrings.
        /// </summary>
        public static Brisalin.IBOSS.PRD.WCF.DataModels.ServiceResultEntity GetGroutingLine(Brisalin.IBOSS.PRD.WCF.DataModels.ClientRequestEntity cre, Service.DataModels.SUserInfo sUserInfo)
        {
            Basics.DataAccess.IDBConnection dbCon = Basics.DataAccess.ClsDbFactory.CreateDBConnection(Basics.DataAccess.DataBaseType.Oracle
                , Basics.DataAccess.DataManager.ConnectionString);
            try
            {
                Brisalin.IBOSS.PRD.WCF.DataModels.ServiceResultEntity sre = new Brisalin.IBOSS.PRD.WCF.DataModels.ServiceResultEntity();

                string aGroutingLineCode = cre.Properties["GroutingLineCode"] + "";
                string aGroutingLineName = cre.Properties["GroutingLineName"] + "";
                string aUserCode = cre.Properties["UserCode"] + "";

                // Left joins keep lines that have no user or no matching status; those rows show
                // null USERCODE or GMOULDSTATUSNAME.
                string sql = @"SELECT 0 AS SEL,
       GROUT.GROUTINGLINEID,
       GROUT.GROUTINGLINECODE,
       GROUT.GROUTINGLINENAME,
       GUSER.USERCODE,
       STATUS.GMOULDSTATUSNAME,
       GROUT.CREATETIME
  FROM TP_PC_GROUTINGLINE GROUT
  LEFT JOIN TP_MST_USER GUSER
    ON GROUT.USERID = GUSER.USERID
  LEFT JOIN TP_SYS_GMOULDSTATUS STATUS
    ON GROUT.GMOULDSTATUS = STATUS.GMOULDSTATUSID
 WHERE GROUT.VALUEFLAG = 1
   AND GROUT.ACCOUNTID = :accountID
";
                List<OracleParameter> parList = new List<OracleParameter>();
                parList.Add(new OracleParameter(":accountID", Oracle.DataAccess.Client.OracleDbType.Int32, sUserInfo.AccountID, System.Data.ParameterDirection.Input));

                if (!string.IsNullOrEmpty(aGroutingLineCode))
                {
                    sql += @" AND GROUT.GroutingLineCode LIKE :GroutingLineCode
";
                    parList.Add(new OracleParameter(":GroutingLineCode", Oracle.DataAccess.Client.OracleDbType.Varchar2
                        , "%" + aGroutingLineCode + "%", System.Data.ParameterDirection.Input));
                }


                if (!string.IsNullOrEmpty(aGroutingLineName))
                {
                    sql += @" AND GROUT.GroutingLineName LIKE :GroutingLineName
";
                    parList.Add(new OracleParameter(":GroutingLineName", Oracle.DataAccess.Client.OracleDbType.Varchar2
                        , "%" + aGroutingLineName + "%", System.Data.ParameterDirection.Input));
                }

                // Filtering on GUSER.UserCode drops lines without a user, because a null code
                // never satisfies LIKE, so for this search the left join behaves like an inner
                // join.
                if (!string.IsNullOrEmpty(aUserCode))
                {
                    sql += @" AND GUSER.UserCode LIKE :UserCode
";
                    parList.Add(new OracleParameter(":UserCode", Oracle.DataAccess.Client.OracleDbType.Varchar2
                        , "%" + aUserCode + "%", System.Data.ParameterDirection.Input));
                }

                sql += @" ORDER BY GROUT.GROUTINGLINECODE";

                sre.Data = dbCon.GetSqlResultToDs(sql, parList.ToArray());
                return sre;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (dbCon.ConnState == ConnectionState.Open)
                {
                    dbCon.Close();
                }
            }
        }

        /// <summary>
        /// Hands the production line search to a stored procedure that takes code, name, an ID list
        /// and the account, and returns its ref cursor output as a DataSet.
        /// </summary>
        public static DataSet GetProductionLine(Brisalin.IBOSS.PRD.WCF.DataModels.SearchProductionLineEntity productionLineEntity, Service.DataModels.SUserInfo sUserInfo)
        {
            Basics.DataAccess.IDBConnection dbCon = Basics.DataAccess.ClsDbFactory.CreateDBConnection(Basics.DataAccess.DataBaseType.Oracle
                , Basics.DataAccess.DataManager.ConnectionString);
            try
            {
                // Unlike the query-based searches, the connection is opened explicitly before the
                // procedure runs.
                dbCon.Open();
                // Code, name and the ID list are passed as Varchar2 exactly as the entity holds
                // them; any matching or splitting of them happens inside the procedure.
                Oracle.DataAccess.Client.OracleParameter[] parameters = new Oracle.DataAccess.Client.OracleParameter[]
                {
                    new Oracle.DataAccess.Client.OracleParameter("in_productionLineCode",Oracle.DataAccess.Client.OracleDbType.Varchar2,productionLineEntity.ProductionLineCode,System.Data.ParameterDirection.Input),
                    new Oracle.DataAccess.Client.OracleParameter("in_productionLineName",Oracle.DataAccess.Client.OracleDbType.Varchar2,productionLineEntity.ProductionLineName,ParameterDirection.Input),
                    new Oracle.DataAccess.Client.OracleParameter("in_productionLineIDS",Oracle.DataAccess.Client.OracleDbType.Varchar2,productionLineEntity.ProcuteLineIDS,ParameterDirection.Input),
                    new Oracle.DataAccess.Client.OracleParameter("in_accountID",Oracle.DataAccess.Client.OracleDbType.Int32,sUserInfo.AccountID,ParameterDirection.Input),
                    new Oracle.DataAccess.Client.OracleParameter("out_result",Oracle.DataAccess.Client.OracleDbType.RefCursor,ParameterDirection.Output)
                };
                // The whole DataSet is returned, not just its first table.
                DataSet ds = dbCon.ExecStoredProcedure("PRO_PC_GetProductionLin", parameters);
                return ds;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (dbCon.ConnState == ConnectionState.Open)
                {
                    dbCon.Close();
                }
            }
        }

        /// <summary>
        /// Overload of GetGoodsType that ignores request filters and asks a stored procedure for
        /// the account's goods types by value flag and leaf flag, returning one table.
        /// </summary>
        public static DataTable GetGoodsType(Service.DataModels.SUserInfo sUserInfo, int valueFlag, int leafFlag)
        {
            Basics.DataAccess.IDBConnection dbCon = Basics.DataAccess.ClsDbFactory.CreateDBConnection(Basics.DataAccess.DataBaseType.Oracle
                , Basics.DataAccess.DataManager.ConnectionString);
            try
            {
                dbCon.Open();
                Oracle.DataAccess.Client.OracleParameter[] parameters = new Oracle.DataAccess.Client.OracleParameter[]
                {
                    new Oracle.DataAccess.Client.OracleParameter("in_accountID",sUserInfo.AccountID),
                    new Oracle.DataAccess.Client.OracleParameter("in_valueFlag",valueFlag),
                    new Oracle.DataAccess.Client.OracleParameter("in_leafFlag",leafFlag),
                    new Oracle.DataAccess.Client.OracleParameter("out_result",Oracle.DataAccess.Client.OracleDbType.RefCursor)
                };

                // The cursor parameter was created without a direction, so it is set to Output
                // here, before the procedure runs.
                parameters[3].Direction = ParameterDirection.Output;
                DataSet ds = dbCon.ExecStoredProcedure("PRO_MST_GetGoodsType", parameters);
                // Only the first table, filled from the procedure's cursor, is returned.
                return ds.Tables[0];
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (dbCon.ConnState == ConnectionState.Open)
                {
                    dbCon.Close();
                }
            }
        }

        /// <summary>
        /// Derives the next child code under a parent organization code, where each level adds
        /// three digits to its parent's code.
        /// </summary>
        public static string GetOrganizationCode(string v_parentOrganizationCode, Service.DataModels.SUserInfo sUserInfo)
        {
            Basics.DataAccess.IDBConnection dbCon = Basics.DataAccess.ClsDbFactory.CreateDBConnection(Basics.DataAccess.DataBaseType.Oracle
                , Basics.DataAccess.DataManager.ConnectionString);
            try
            {
                dbCon.Open();
                //如果父级编号没有子级节点
                //将按父级节点编号+001升序
                //如果有子级节点
                //获得最大子级节点编号+1
                string sql = @"select  Max(OrganizationCode) " +
                    "from TP_MST_Organization " +
                    " where OrganizationCode like :parentCodeLike || '%'" +
                    " and length(OrganizationCode) = length(:parentCodeLength)+3" +
                    " and AccountID = :accountID";
                // The parent code is bound twice under two names because it appears in two places
                // in the SQL, once for the prefix and once for the length.
                Oracle.DataAccess.Client.OracleParameter[] parameters = new Oracle.DataAccess.Client.OracleParameter[]
                {
                    new Oracle.DataAccess.Client.OracleParameter(":parentCodeLike",Oracle.DataAccess.Client.OracleDbType.Varchar2,v_parentOrganizationCode,ParameterDirection.Input),
                    new Oracle.DataAccess.Client.OracleParameter(":parentCodeLength",Oracle.DataAccess.Client.OracleDbType.Varchar2,v_parentOrganizationCode,ParameterDirection.Input),
                    new Oracle.DataAccess.Client.OracleParameter(":accountID",Oracle.DataAccess.Client.OracleDbType.Int32,sUserInfo.AccountID,ParameterDirection.Input)
                };
                DataSet ds = dbCon.GetSqlResultToDs(sql, parameters);
                // Closed as soon as the query returns; the code is then built in memory. There is
                // no finally, so on success this is the only close.
                dbCon.Close();
                string strCode = "";
                // Max over no matching rows still yields one row holding null; DBNull converts to
                // an empty string, so strCode stays empty both then and when no rows come back at
                // all.
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    strCode = ds.Tables[0].Rows[0][0].ToString();
                }

                if (strCode == "")
                {
                    // With no children the first child gets suffix 001: parent 001 gives 001001.
                    strCode = strCode + v_parentOrganizationCode + "001";
                }
                else
                {
                    string strTempCode = "";
                    // The last three digits of the highest child are incremented: max 001007 gives
                    // 7 + 1 = 8.
                    strTempCode = Convert.ToString(Convert.ToInt32(strCode.Substring(strCode.Length - 3)) + 1);
                    // Padding with leading zeros and keeping the last three characters restores a
                    // three-digit suffix: 8 becomes 0008, then 008, giving 001008. A suffix of 999
                    // becomes 1000, padded to 0001000, and ends as 000.
                    strCode = "000" + strTempCode;
                    strCode = v_parentOrganizationCode + strCode.Substring(strCode.Length - 3);
                }
                return strCode;
            }
            catch (Exception ex)
            {
                // With no finally, the catch closes a still-open connection itself before
                // rethrowing.
                if (dbCon.ConnState == ConnectionState.Open)
                {
                    dbCon.Close();
                }
                throw ex;
            }
        }

        /// <summary>
        /// 获得窑炉
        /// </summary>
        /// <param name="pValue">0获得全部有效 1获得全部</param>
        /// <returns></returns>
        public static DataSet  GetKilnData(Service.DataModels.SUserInfo sUserInfo, Byte pValue)
        {
            // Builds one of two kiln queries depending on pValue, then runs it on an explicitly
            // opened connection.
            Basics.DataAccess.IDBConnection dbCon = Basics.DataAccess.ClsDbFactory.CreateDBConnection(Basics.DataAccess.DataBaseType.Oracle
                , Basics.DataAccess.DataManager.ConnectionString);
            try
            {
                string sql = string.Empty;
                Oracle.DataAccess.Client.OracleParameter[] parameters = null;
                // pValue is compared through its text form, so only the byte values 1 and 0 select
                // a query. Value 1 returns every kiln of the account, active or not, with a
                // constant Sel column of 0 first.
                if (pValue.ToString() == 1.ToString())
                {
                    sql = "Select 0 as Sel, KilnID,KilnCode,KilnName,KilnType,Remarks,AccountID,ValueFlag,CreateTime,CreateUserID,UpdateTime,UpdateUserID,OPTimeStamp from TP_MST_Kiln where AccountID = :AccountID";

                    parameters = new Oracle.DataAccess.Client.OracleParameter[]
                    {
                        new Oracle.DataAccess.Client.OracleParameter(":AccountID",sUserInfo.AccountID)
                    };
                }
                else if (pValue.ToString() == 0.ToString())
                {
                    // Value 0 returns only kilns with valueflag 1 and has no Sel column, so the
                    // two modes give different column sets. For any other pValue, sql stays empty
                    // and parameters stays null when the query call below runs.
                    sql = "Select KilnID,KilnCode,KilnName,KilnType,Remarks,AccountID,ValueFlag,CreateTime,CreateUserID,UpdateTime,UpdateUserID,OPTimeStamp from TP_MST_Kiln where valueflag = :valueflag and AccountID = :AccountID";

                    parameters = new Oracle.DataAccess.Client.OracleParameter[]
                    {
                        new Oracle.DataAccess.Client.OracleParameter(":valueflag",1.ToString()),
                        new Oracle.DataAccess.Client.OracleParameter(":AccountID",sUserInfo.AccountID)
                    };
                }

                dbCon.Open();
                DataSet ds = dbCon.GetSqlResultToDs(sql, parameters);
                // On success the connection is closed here; the catch covers the failure path,
                // since there is no finally.
                dbCon.Close();

                return ds;
            }
            catch (Exception ex)
            {
                if (dbCon.ConnState == ConnectionState.Open)
                {
                    dbCon.Close();
                }
                throw ex;
            }
        }

        /// <summary>
        /// Returns every kiln of the account regardless of valueflag, with the three interval
        /// columns and without the Sel column that GetKilnData adds in mode 1.
        /// </summary>
        public static DataSet GetAllKilntInfo(Service.DataModels.SUserInfo sUserInfo)
        {
            Basics.DataAccess.IDBConnection dbCon = Basics.DataAccess.ClsDbFactory.CreateDBConnection(Basics.DataAccess.DataBaseType.Oracle
                , Basics.DataAccess.DataManager.ConnectionString);
            try
            {
                string sql = "Select KilnID,KilnCode,KilnName,KilnType,INOUTMINTIMEIINTERVAL,OUTMINTIMEIINTERVAL,TurnoverInterval,Remarks,AccountID,ValueFlag,CreateTime,CreateUserID,UpdateTime,UpdateUserID,OPTimeStamp from TP_MST_Kiln where AccountID = :AccountID";

                Oracle.DataAccess.Client.OracleParameter[] parameters = new Oracle.DataAccess.Client.OracleParameter[]
                    {
                        new Oracle.DataAccess.Client.OracleParameter(":AccountID",sUserInfo.AccountID)
                    };

                dbCon.Open();
                DataSet ds = dbCon.GetSqlResultToDs(sql, parameters);
                dbCon.Close();

                return ds;
            }
            catch (Exception ex)
            {
                if (dbCon.ConnState == ConnectionState.Open)
                {
                    dbCon.Close();
                }
                throw ex;
            }
        }

        /// <summary>
        /// 获取窑车
        /// </summary>
        /// <param name="pValue">0全部有效 1全部</param>
        /// <returns></returns>
        public static DataSet GetKilnCarData(Service.DataModels.SUserInfo sUserInfo, Byte pValue,string kilnID)
        {
            // Kiln cars are always restricted to one kiln and the account; pValue picks between
            // all cars and active ones as in GetKilnData, and any other value leaves sql empty and
            // parameters null.
            try
            {
                // The connection is created inside the outer try, so an exception from the factory
                // itself reaches only the outer handler, which rethrows it.
                Basics.DataAccess.IDBConnection dbCon = Basics.DataAccess.ClsDbFactory.CreateDBConnection(Basics.DataAccess.DataBaseType.Oracle
                    , Basics.DataAccess.DataManager.ConnectionString);
                try
                {
                    string sql = string.Empty;
                    Oracle.DataAccess.Client.OracleParameter[] parameters = null;
                    if (pValue.ToString() == 1.ToString())
                    {
                        sql = "Select KilnCarID,KilnID,KilnCarCode,KilnCarName,MaxGoodsNum,Remarks,AccountID,ValueFlag,CreateTime,CreateUserID,UpdateTime,UpdateUserID,OPTimeStamp from TP_MST_KilnCar where KilnID = :KilnID and AccountID = :AccountID";

                        parameters = new Oracle.DataAccess.Client.OracleParameter[]
                        {
                            new Oracle.DataAccess.Client.OracleParameter(":KilnID",kilnID),
                            new Oracle.DataAccess.Client.OracleParameter(":AccountID",sUserInfo.AccountID)
                        };
                    }
                    else if (pValue.ToString() == 0.ToString())
                    {
                        // Same columns as the first branch with only the valueflag = 1 condition
                        // added, so here both modes return the same column set, unlike
                        // GetKilnData.
                        sql = "Select KilnCarID,KilnID,KilnCarCode,KilnCarName,MaxGoodsNum,Remarks,AccountID,ValueFlag,CreateTime,CreateUserID,UpdateTime,UpdateUserID,OPTimeStamp from TP_MST_KilnCar where valueflag = :valueflag and KilnID = :KilnID and AccountID = :AccountID";

                            parameters = new Oracle.DataAccess.Client.OracleParameter[]
                        {
                            new Oracle.DataAccess.Client.OracleParameter(":valueflag",1.ToString()),
                            new Oracle.DataAccess.Client.OracleParameter(":KilnID",kilnID),
                            new Oracle.DataAccess.Client.OracleParameter(":AccountID",sUserInfo.AccountID)
                        };
                    }

                    dbCon.Open();
                    DataSet ds = dbCon.GetSqlResultToDs(sql, parameters);
                    dbCon.Close();

                    return ds;
                }
                catch (Exception ex)
                {
                    // The inner catch closes a still-open connection before rethrowing; the outer
                    // catch then rethrows again with no further cleanup.
                    if (dbCon.ConnState == ConnectionState.Open)
                    {
                        dbCon.Close();
                    }
                    throw ex;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

    }
}
