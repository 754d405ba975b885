/*
 * Reads production master data and barcode print layouts from Oracle, and saves new layouts. Each
 * method creates its own connection from ClsDbFactory with DataManager.ConnectionString, runs one
 * or more parameterized queries, and returns the rows either as a DataSet or wrapped in a
 * ServiceResultEntity. Several lookups are limited to the caller's AccountID taken from SUserInfo.
 * The older methods close the connection on the success path and again in the catch block when it
 * is still open. The barcode layout methods close it in a finally block instead.
 * SaveAddBarCodePrintLayoutData is the one writer here: it uses a transaction so that a layout
 * header and its item rows are committed or rolled back together.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using Brisalin.IBOSS.PRD.Basics.BaseResources.Constant;
using Brisalin.IBOSS.PRD.Basics.DataAccess;
using Brisalin.IBOSS.PRD.Service.DataModels;
using Brisalin.IBOSS.PRD.WCF.DataModels;
using Oracle.DataAccess.Client;

namespace Brisalin.IBOSS.PRD.Service.SystemModuleLogic
{
    public partial class SystemModuleLogic
    {
        /// <summary>
        /// Returns the defect position rows of the caller's account in displayno order. It adds a
        /// computed DefectPositionFlagName that joins code and name with '-&gt;', so code 'A1' and
        /// name 'Top' give 'A1-&gt;Top'.
        /// </summary>
        public static DataSet GetAllScdefectPosition(SUserInfo sUserInfo)
        {
            // Each call creates its own connection object, so no connection state carries over
            // between calls.
            IDBConnection dbConnection = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);

            try
            {
                string sql = @"Select DefectPositionID,DefectPositionCode,DefectPositionName,Remarks,AccountID,ValueFlag,CreateTime,CreateUserID, UpdateTime,UpdateUserID,OPTimeStamp,displayno, concat(tp_mst_scdefectposition.DefectPositionCode||'->',tp_mst_scdefectposition.DefectPositionName) as DefectPositionFlagName from tp_mst_scdefectposition where AccountID =:accountID order by displayno";
                OracleParameter[] parameters = { new OracleParameter(":AccountID", sUserInfo.AccountID) };
                dbConnection.Open();
                DataSet ds = dbConnection.GetSqlResultToDs(sql, parameters);
                dbConnection.Close();
                return ds;
            }
            catch (Exception ex)
            {
                // The connection is closed only when the failure happened after it opened. If Open
                // itself threw, the state is not Open and the close is skipped. The caught
                // exception is then rethrown to the caller.
                if (dbConnection.ConnState == ConnectionState.Open)
                {
                    dbConnection.Close();
                }
                throw ex;
            }

        }

        /// <summary>
        /// Merges two lookup tables into one list without an account filter. Rows from
        /// TP_SYS_SemiCheckType get Semichecktype 1 and rows from TP_SYS_ReSemiCheckType get 2, so
        /// a caller can tell which table an id came from even when both tables use the same id
        /// value.
        /// </summary>
        public static DataSet GetSemiCheckType()
        {
            IDBConnection dbConnection = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);

            try
            {
                // UNION removes duplicate rows, but the constant 1 or 2 keeps rows from the two
                // tables distinct. The result columns take their names from the first select. The
                // query has no ORDER BY, so row order is not defined here.
                string sql = @"select TP_SYS_SemiCheckType.Semichecktypeid,TP_SYS_SemiCheckType.Semichecktypename,
                                        TP_SYS_SemiCheckType.Displayno,1 as Semichecktype from TP_SYS_SemiCheckType
                                        union 
                                    select TP_SYS_ReSemiCheckType.Resemichecktypeid,TP_SYS_ReSemiCheckType.Resemichecktypename,
                                        TP_SYS_ReSemiCheckType.Displayno, 2 as Semichecktype from TP_SYS_ReSemiCheckType";
                dbConnection.Open();
                DataSet ds = dbConnection.GetSqlResultToDs(sql, null);
                dbConnection.Close();
                return ds;
            }
            catch (Exception ex)
            {
                if (dbConnection.ConnState == ConnectionState.Open)
                {
                    dbConnection.Close();
                }
                throw ex;
            }

        }

        #region 技术工序
        /// <summary>
        /// 获取所有技术工序
        /// </summary>
        /// <returns></returns>
        public static DataSet GetAllTecDepInfo(SUserInfo sUserInfo)
        {
            // Lists the account's TP_MST_TecDep rows in DisplayNo order. No ValueFlag condition is
            // applied, so rows of every ValueFlag value are returned.
            IDBConnection dbConnection = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);

            try
            {
                string sql = @"Select ID,Name,TypeFlag,TechnologyFlag,DisplayNo,Remarks,ValueFlag from TP_MST_TecDep where AccountID = :AccountID order by DisplayNo";
                OracleParameter[] parameters = { new OracleParameter(":AccountID", sUserInfo.AccountID) };
                dbConnection.Open();
                DataSet ds = dbConnection.GetSqlResultToDs(sql, parameters);
                dbConnection.Close();
                return ds;
            }
            catch (Exception ex)
            {
                if (dbConnection.ConnState == ConnectionState.Open)
                {
                    dbConnection.Close();
                }
                throw ex;
            }
        }

        /// <summary>
        /// 获得所有调拨信息列表
        /// </summary>
        /// <param name="tecDepEntity"></param>
        /// <param name="sUserInfo"></param>
        /// <returns></returns>
        public static DataSet GetTransfer(TecDepEntity tecDepEntity, SUserInfo sUserInfo)
        {
            // Builds the query from a fixed account filter plus one optional clause for each
            // filled field of tecDepEntity. Each clause and its parameter are appended together,
            // so the parameters stay in the same order as their placeholders appear in the SQL.
            IDBConnection dbConnection = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);

            try
            {
                var lstPara = new List<OracleParameter>();
                lstPara.Add(new OracleParameter(":AccountID", OracleDbType.Int32, sUserInfo.AccountID, ParameterDirection.Input));

                // The LEFT JOIN keeps transfers whose LineID has no matching production line; for
                // those rows ProductionLineName comes back null.
                string sql = @"Select T.PTID,
                                            T.Name,
                                            P.ProductionLineName,
                                            T.GroutingDateBegin,
                                            T.DisplayNo,
                                            T.Remarks,
                                            T.ValueFlag 
                                    from TP_MST_RPT_Transfer T
                                    left join TP_PC_ProductionLine P
                                    on T.LineID=P.ProductionLineID
                                    where  T.AccountID = :AccountID ";

                if (!string.IsNullOrEmpty(tecDepEntity.Name))
                {
                    sql += @"  AND instr(T.Name,:Name)>0";
                    lstPara.Add(new OracleParameter(":Name", OracleDbType.NVarchar2, tecDepEntity.Name, ParameterDirection.Input));
                }
                if (!string.IsNullOrEmpty(tecDepEntity.LineIDS))
                {
                    sql += " AND instr(','||:LineIDS||',',','||P.ProductionLineID||',')>0 ";
                    lstPara.Add(new OracleParameter(":LineIDS", OracleDbType.NVarchar2, tecDepEntity.LineIDS, ParameterDirection.Input));
                }
                if (!string.IsNullOrEmpty(tecDepEntity.Remarks))
                {
                    sql += @"  AND instr(T.Remarks,:Remarks)>0";
                    lstPara.Add(new OracleParameter(":Remarks", OracleDbType.NVarchar2, tecDepEntity.Remarks, ParameterDirection.Input));
                }
                // The value 2 means "any flag". Every other value, such as 0 or 1, keeps only rows
                // whose ValueFlag is exactly that value.
                if (tecDepEntity.ValueFlag != 2)
                {
                    sql += @"  AND T.ValueFlag=:ValueFlag";
                    lstPara.Add(new OracleParameter(":ValueFlag", OracleDbType.Int32, tecDepEntity.ValueFlag, ParameterDirection.Input));
                }

                // Sorted descending by DisplayNo, unlike the other lists in this class, which sort
                // ascending.
                sql += " order by DisplayNo desc";

                dbConnection.Open();
                DataSet ds = dbConnection.GetSqlResultToDs(sql, lstPara.ToArray());
                dbConnection.Close();
                return ds;

            }
            catch (Exception ex)
            {
                if (dbConnection.ConnState == ConnectionState.Open)
                {
                    dbConnection.Close();
                }
                throw ex;
            }
        }

        /// <summary>
        /// 根据PTID获得调拨信息
        /// </summary>
        /// <param name="PTID"></param>
        /// <returns></returns>
        public static DataSet GetTransferInfo(int PTID, SUserInfo sUserInfo)
        {
            // Returns the setting rows of one transfer, selected by PTID alone. Left joins resolve
            // the procedure, previous procedure and out/in department ids to names, so a row with
            // a missing or unmatched id still appears, with a null name.
            IDBConnection dbConnection = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);

            try
            {
                var lstPara = new List<OracleParameter>();
                lstPara.Add(new OracleParameter(":PTID", OracleDbType.Int32, PTID, ParameterDirection.Input));
                // The out department name is returned under the column Name. GetTransferEditInfo
                // returns the same value as OutName, so callers of the two methods must read
                // different column names.
                string sql = @"Select P1.ProcedureName,
										P2.ProcedureName as PerProcedureName,
										OutTecDep.Name,
										InTecDep.Name as InName,
										TS.DisplayNo
									from TP_MST_RPT_TransferSetting TS
									left join tp_pc_procedure P1
									on TS.ProcedureID=P1.ProcedureID
									left join tp_pc_procedure P2
									on TS.PERPROCEDUREID=P2.ProcedureID
									left join TP_MST_TecDep OutTecDep
									on TS.OUTTECDEPID=OutTecDep.ID
									left join TP_MST_TecDep InTecDep
									on TS.INTECDEPID=InTecDep.ID
									where  TS.PTID = :PTID order by TS.DisplayNo";

                dbConnection.Open();
                DataSet ds = dbConnection.GetSqlResultToDs(sql, lstPara.ToArray());
                dbConnection.Close();
                return ds;
            }
            catch (Exception ex)
            {
                if (dbConnection.ConnState == ConnectionState.Open)
                {
                    dbConnection.Close();
                }
                throw ex;
            }
        }

        /// <summary>
        /// 根据PTID获得调拨信息
        /// </summary>
        /// <param name="PTID"></param>
        /// <returns></returns>
        public static DataSet GetTransferEditInfo(int PTID, SUserInfo sUserInfo)
        {
            // Returns one DataSet with two named tables. TP_MST_RPT_Transfer holds the header,
            // including the raw LineID. TP_MST_RPT_TransferSetting holds the setting rows, with
            // the raw procedure and department ids next to their names. The result therefore
            // carries both the ids and their display text.
            IDBConnection dbConnection = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);

            try
            {
                var lstPara = new List<OracleParameter>();
                lstPara.Add(new OracleParameter(":PTID", OracleDbType.Int32, PTID, ParameterDirection.Input));

                string sql = @"
                                   Select T.PTID,
                                            T.Name,
                                            T.LineID,
                                            P.ProductionLineName,
                                            T.GroutingDateBegin,
                                            T.DisplayNo,
                                            T.Remarks,
                                            T.ValueFlag 
                                    from TP_MST_RPT_Transfer T
                                    left join TP_PC_ProductionLine P
                                    on T.LineID=P.ProductionLineID
                                    where  T.PTID = :PTID
                                    ";

                string sql1 = @"Select 
                                            TS.PROCEDUREID,
                                            TS.PERPROCEDUREID,
                                            TS.OUTTECDEPID,
                                            TS.INTECDEPID,
                                            P1.ProcedureName,
                                            P2.ProcedureName as PerProcedureName,
                                            OutTecDep.Name as OutName,
                                            InTecDep.Name as InName,
                                            TS.DisplayNo
                                    from TP_MST_RPT_TransferSetting TS
                                    left join tp_pc_procedure P1
                                    on TS.ProcedureID=P1.ProcedureID
                                    left join tp_pc_procedure P2
                                    on TS.PERPROCEDUREID=P2.ProcedureID
                                    left join TP_MST_TecDep OutTecDep
                                    on TS.OUTTECDEPID=OutTecDep.ID
                                    left join TP_MST_TecDep InTecDep
                                    on TS.INTECDEPID=InTecDep.ID
                                    where  TS.PTID = :PTID order by  TS.DisplayNo";

                dbConnection.Open();
                // The result set is assembled by hand so that each query's table can be renamed
                // and collected in one DataSet.
                DataSet dsResult = new DataSet();

                var ds = dbConnection.GetSqlResultToDs(sql, lstPara.ToArray());
                // Renaming lets callers look the tables up by name rather than by index. Copy is
                // needed because a DataTable that already belongs to ds cannot be added to another
                // DataSet.
                ds.Tables[0].TableName = "TP_MST_RPT_Transfer";
                dsResult.Tables.Add(ds.Tables[0].Copy());

                var ds1 = dbConnection.GetSqlResultToDs(sql1, lstPara.ToArray());
                ds1.Tables[0].TableName = "TP_MST_RPT_TransferSetting";
                dsResult.Tables.Add(ds1.Tables[0].Copy());

                // When PTID matches nothing, both tables are still added, empty, rather than the
                // method failing.
                dbConnection.Close();
                return dsResult;
            }
            catch (Exception ex)
            {
                if (dbConnection.ConnState == ConnectionState.Open)
                {
                    dbConnection.Close();
                }
                throw ex;
            }
        }
        #endregion

        /// <summary>
        /// 条码打印模板列表
        /// </summary>
        /// <param name="cre"></param>
        /// <param name="sUserInfo"></param>
        /// <returns></returns>
        public static ServiceResultEntity GetBarCodePrintLayoutList(ClientRequestEntity cre, SUserInfo sUserInfo)
        {
            // Searches the account's print layouts using optional filters read from
            // cre.Properties. Each filter is written as ':x IS NULL OR ...', so a null property
            // switches that filter off without changing the SQL text.
            IDBConnection dbConnection = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                dbConnection.Open();

                // goodstypecode uses instr(...)=1, a prefix match: '01' matches '0102' but not
                // '1001'. logos must carry leading and trailing commas; ',5,8,' matches logoid 8
                // through ',8,'. A layout without a logo produces ',,', so it is found only when
                // the list contains ',,'. logonamecode is 'name[code]', for example 'Main[L01]',
                // or '' (which Oracle treats as null) when there is no logo. In the ORDER BY, a
                // missing logocode sorts as a single space, which puts logo-less layouts before
                // most codes rather than last as nulls would.
                string sql = @"SELECT t.layoutid
      ,t.layoutname
      ,t.width
      ,t.height
      ,gt.goodstypename
      ,gt.goodstypecode
      ,decode(t.logoid, null, '', logo.logoname || '[' || logo.logocode || ']') logonamecode
      ,t.remarks
      ,t.valueflag
  FROM tp_mst_barcodeprintlayout t
 INNER JOIN tp_mst_goodstype gt
    ON gt.goodstypeid = t.goodstypeid
  LEFT JOIN tp_mst_Logo logo
    ON logo.logoid = t.logoid
 WHERE t.accountid = :accountid
   AND (:layoutname IS NULL OR instr(t.layoutname, :layoutname) > 0)
   AND (:goodstypecode IS NULL OR
       instr(gt.goodstypecode, :goodstypecode) = 1)
   AND (:remarks IS NULL OR instr(t.remarks, :remarks) > 0)
   AND (:valueflag IS NULL OR t.valueflag = :valueflag)
   AND (:logos IS NULL OR instr(:logos, ','|| t.logoid ||',') > 0)
 ORDER BY gt.goodstypecode, decode(logo.logocode, null, ' ',logo.logocode)";

                List<OracleParameter> lstPara = new List<OracleParameter>();
                lstPara.Add(new OracleParameter(":accountid", OracleDbType.Int32, sUserInfo.AccountID, ParameterDirection.Input));
                lstPara.Add(new OracleParameter(":layoutname", OracleDbType.NVarchar2, cre.Properties["layoutname"], ParameterDirection.Input));
                lstPara.Add(new OracleParameter(":goodstypecode", OracleDbType.NVarchar2, cre.Properties["goodstypecode"], ParameterDirection.Input));
                lstPara.Add(new OracleParameter(":remarks", OracleDbType.NVarchar2, cre.Properties["remarks"], ParameterDirection.Input));
                lstPara.Add(new OracleParameter(":valueflag", OracleDbType.NVarchar2, cre.Properties["valueflag"], ParameterDirection.Input));
                lstPara.Add(new OracleParameter(":logos", OracleDbType.NVarchar2, cre.Properties["logos"], ParameterDirection.Input));


                var dt = dbConnection.GetSqlResultToDt(sql, lstPara.ToArray());
                ServiceResultEntity serviceResultEntity = new ServiceResultEntity();
                // An empty result is reported as Status NoSearchResults, and Data is not assigned.
                // Callers must check Status before reading Data.
                if (dt == null || dt.Rows.Count == 0)
                {
                    serviceResultEntity.Status = ServiceResultStatus.NoSearchResults;
                    return serviceResultEntity;
                }
                serviceResultEntity.Data = new DataSet();
                serviceResultEntity.Data.Tables.Add(dt);
                return serviceResultEntity;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The finally block closes the connection on every exit path: the early
                // NoSearchResults return, the normal return and a rethrown exception.
                if (dbConnection != null && dbConnection.ConnState == ConnectionState.Open)
                {
                    dbConnection.Close();
                }
            }
        }

        /// <summary>
        /// Reports in Result whether any layout already uses the given goods type and logo,
        /// returning true when at least one row matches. A null LogoID matches only layouts that
        /// also have no logo, because 't.logoid = null' is never true in SQL. When layoutid is
        /// supplied, that layout itself is excluded so it cannot conflict with itself. When
        /// layoutid is null, every matching layout counts.
        /// </summary>
        public static ServiceResultEntity IsExistBarCodePrintLayout(ClientRequestEntity cre, SUserInfo sUserInfo)
        {
            IDBConnection dbConnection = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                dbConnection.Open();

                string sql = @"SELECT t.layoutid
  FROM tp_mst_barcodeprintlayout t
 WHERE t.goodstypeid = :goodstypeid
   AND ((:logoid is null and t.logoid is null) or (t.logoid = :logoid))
   AND (:layoutid is null or :layoutid <> t.layoutid)";

                List<OracleParameter> lstPara = new List<OracleParameter>();
                // The property keys are read with the exact casing shown ('GoodsTypeID',
                // 'layoutid', 'LogoID'), which differs from the keys used in the list search.
                lstPara.Add(new OracleParameter(":goodstypeid", OracleDbType.Int32, cre.Properties["GoodsTypeID"], ParameterDirection.Input));
                lstPara.Add(new OracleParameter(":layoutid", OracleDbType.Int32, cre.Properties["layoutid"], ParameterDirection.Input));
                lstPara.Add(new OracleParameter(":logoid", OracleDbType.Int32, cre.Properties["LogoID"], ParameterDirection.Input));

                var dt = dbConnection.GetSqlResultToDt(sql, lstPara.ToArray());
                ServiceResultEntity serviceResultEntity = new ServiceResultEntity();
                if (dt == null || dt.Rows.Count == 0)
                {
                    serviceResultEntity.Result = false;
                    return serviceResultEntity;
                }

                serviceResultEntity.Result = true;
                return serviceResultEntity;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (dbConnection != null && dbConnection.ConnState == ConnectionState.Open)
                {
                    dbConnection.Close();
                }
            }
        }

        /// <summary>
        /// 获取条码打印项目列表
        /// </summary>
        /// <param name="cre"></param>
        /// <param name="sUserInfo"></param>
        /// <returns></returns>
        public static ServiceResultEntity GetBarCodePrintItem(ClientRequestEntity cre, SUserInfo sUserInfo)
        {
            // Returns the whole catalogue of printable items in displayno order, with no filter.
            // An empty catalogue still comes back as Data, without a NoSearchResults status.
            IDBConnection dbConnection = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                dbConnection.Open();

                string sql = @"SELECT s.itemcode
      ,s.itemname
      ,s.itemsample
      ,s.itemstyle
      ,s.controlcode
      ,s.displayno
  FROM tp_sys_barcodeprintitem s
 ORDER BY s.displayno";

                var ds = dbConnection.GetSqlResultToDs(sql, null);
                ServiceResultEntity serviceResultEntity = new ServiceResultEntity();
                serviceResultEntity.Data = ds;
                return serviceResultEntity;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (dbConnection != null && dbConnection.ConnState == ConnectionState.Open)
                {
                    dbConnection.Close();
                }
            }
        }

        /// <summary>
        /// 获取打印模板基本信息
        /// </summary>
        /// <param name="cre"></param>
        /// <param name="sUserInfo"></param>
        /// <returns></returns>
        public static ServiceResultEntity GetBarCodePrintLayout(ClientRequestEntity cre, SUserInfo sUserInfo)
        {
            // Loads one layout as two unnamed tables in Data, so callers find them by position.
            // Table 0 holds the header, including the layoutdata blob and the goods type and logo
            // ids. Table 1 holds the items placed on the layout, with their catalogue names,
            // samples and styles. An unknown LayoutID gives empty tables rather than a status.
            IDBConnection dbConnection = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                dbConnection.Open();

                // The INNER JOIN to tp_mst_goodstype means a layout whose goods type row is
                // missing is not returned at all. Unlike the list query, logoName here is labelled
                // logoName rather than logonamecode.
                string sql = @"SELECT t.layoutid
      ,t.layoutname
      ,t.layoutdata
      ,t.goodstypeid
      ,gt.goodstypecode
      ,gt.goodstypename
      ,t.logoid
      ,decode(t.logoid, null, '', logo.logoname || '[' || logo.logocode || ']') logoName
      ,t.width
      ,t.height
      ,t.remarks
  FROM tp_mst_barcodeprintlayout t
 INNER JOIN tp_mst_goodstype gt
    ON gt.goodstypeid = t.goodstypeid
  LEFT JOIN tp_mst_logo logo
    ON logo.logoid = t.logoid
 WHERE t.layoutid = :layoutid";

                List<OracleParameter> lstPara = new List<OracleParameter>();
                lstPara.Add(new OracleParameter(":layoutid", OracleDbType.Int32, cre.Properties["LayoutID"], ParameterDirection.Input));

                var dt = dbConnection.GetSqlResultToDt(sql, lstPara.ToArray());

                ServiceResultEntity serviceResultEntity = new ServiceResultEntity();
                serviceResultEntity.Data = new DataSet();
                serviceResultEntity.Data.Tables.Add(dt);

                string sql2 = @"SELECT t.layoutid
      ,t.layoutitemid
      ,t.itemcode
      ,s.itemname
      ,s.itemsample
      ,s.itemstyle
      ,s.controlcode
  FROM tp_mst_barcodeprintitem t
 INNER JOIN tp_sys_barcodeprintitem s
    ON s.itemcode = t.itemcode
 WHERE t.layoutid = :layoutid";

                // The same :layoutid parameters are passed again. The inner join drops any placed
                // item whose itemcode is not in tp_sys_barcodeprintitem.
                var dt2 = dbConnection.GetSqlResultToDt(sql2, lstPara.ToArray());
                serviceResultEntity.Data.Tables.Add(dt2);
                return serviceResultEntity;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (dbConnection != null && dbConnection.ConnState == ConnectionState.Open)
                {
                    dbConnection.Close();
                }
            }
        }

        /// <summary>
        /// 新增条码打印模板
        /// </summary>
        /// <param name="cre"></param>
        /// <param name="sUserInfo"></param>
        /// <returns></returns>
        public static ServiceResultEntity SaveAddBarCodePrintLayoutData(ClientRequestEntity cre, SUserInfo sUserInfo)
        {
            // Inserts one layout header and its item rows in a single transaction and returns the
            // new layout id in Result. cre.Data must hold the header in row 0 of table 0 and the
            // items in table 1.
            IDBTransaction dbTransaction = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                dbTransaction.Connect();
                DataRow dataRowMaster = cre.Data.Tables[0].Rows[0];

                // The id is drawn from the sequence before inserting, so the same value can be
                // written to the header and to every item row and returned to the caller. Oracle
                // does not give a sequence value back on rollback, so a failed save still uses up
                // an id.
                string sql = "select SEQ_MST_BARCODEPRINTLAYOUT_ID.Nextval from dual";
                var layoutId = Convert.ToInt32(dbTransaction.GetSqlResultToObj(sql, null));
                ServiceResultEntity serviceResultEntity = new ServiceResultEntity();
                // Result is set before the insert, so the new id is also present in a
                // NothingUpdated response.
                serviceResultEntity.Result = layoutId;

                sql = @"INSERT INTO TP_MST_BARCODEPRINTLAYOUT
  (LAYOUTID
  ,LAYOUTNAME
  ,LAYOUTDATA
  ,GOODSTYPEID
  ,GOODSTYPECODE
  ,LOGOID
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
  ,:LOGOID
  ,:WIDTH
  ,:HEIGHT
  ,:REMARKS
  ,:ACCOUNTID
  ,:CREATEUSERID
  ,:CREATEUSERID)";

                List<OracleParameter> lstPara = new List<OracleParameter>();
                lstPara.Add(new OracleParameter(":LAYOUTID", OracleDbType.Int32, layoutId, ParameterDirection.Input));
                lstPara.Add(new OracleParameter(":LAYOUTNAME", OracleDbType.NVarchar2, dataRowMaster["LAYOUTNAME"], ParameterDirection.Input));
                // The layout content is bound as an Oracle Blob, so the row must hold binary data.
                lstPara.Add(new OracleParameter(":LAYOUTDATA", OracleDbType.Blob, dataRowMaster["LAYOUTDATA"], ParameterDirection.Input));
                lstPara.Add(new OracleParameter(":GOODSTYPEID", OracleDbType.Int32, dataRowMaster["GOODSTYPEID"], ParameterDirection.Input));
                lstPara.Add(new OracleParameter(":GOODSTYPECODE", OracleDbType.NVarchar2, dataRowMaster["GOODSTYPECODE"], ParameterDirection.Input));
                // A DBNull LOGOID stores a layout without a logo, which the search and existence
                // queries treat as a separate case from any logo id.
                lstPara.Add(new OracleParameter(":LOGOID", OracleDbType.Int32, dataRowMaster["LOGOID"], ParameterDirection.Input));
                lstPara.Add(new OracleParameter(":WIDTH", OracleDbType.Int32, dataRowMaster["WIDTH"], ParameterDirection.Input));
                lstPara.Add(new OracleParameter(":HEIGHT", OracleDbType.Int32, dataRowMaster["HEIGHT"], ParameterDirection.Input));
                lstPara.Add(new OracleParameter(":REMARKS", OracleDbType.NVarchar2, dataRowMaster["REMARKS"], ParameterDirection.Input));
                lstPara.Add(new OracleParameter(":ACCOUNTID", OracleDbType.Int32, sUserInfo.AccountID, ParameterDirection.Input));
                // The insert text uses :CREATEUSERID for both CREATEUSERID and UPDATEUSERID.
                lstPara.Add(new OracleParameter(":CREATEUSERID", OracleDbType.Int32, sUserInfo.UserID, ParameterDirection.Input));

                var result1 = dbTransaction.ExecuteNonQuery(sql, lstPara.ToArray());
                // If the header insert affects no rows, the method returns NothingUpdated before
                // any item is inserted and without calling Commit.
                if (result1 == 0)
                {
                    serviceResultEntity.Status = ServiceResultStatus.NothingUpdated;
                    return serviceResultEntity;
                }

                // Rows marked Deleted or Detached are skipped, so rows removed on the client are
                // not inserted. Reading the fields of a Deleted row would also throw
                // DeletedRowInaccessibleException.
                foreach (DataRow dataRow in cre.Data.Tables[1].Rows)
                {
                    if (dataRow.RowState == DataRowState.Deleted || dataRow.RowState == DataRowState.Detached)
                    {
                        continue;
                    }

                    sql = "INSERT INTO TP_MST_BARCODEPRINTITEM(LayoutID,LayoutItemID,ItemCode)VALUES (:LayoutID,:layoutItemID,:ItemCode)";
                    lstPara.Clear();
                    lstPara.Add(new OracleParameter(":LayoutID", OracleDbType.Int32, layoutId, ParameterDirection.Input));
                    // layoutItemID is taken from the client row as it stands; no item id is
                    // generated here.
                    lstPara.Add(new OracleParameter(":layoutItemID", OracleDbType.Int32, dataRow["layoutItemID"], ParameterDirection.Input));
                    lstPara.Add(new OracleParameter(":ItemCode", OracleDbType.NVarchar2, dataRow["ItemCode"], ParameterDirection.Input));

                    // Item insert counts are not checked. An exception here goes to the catch
                    // block, which also rolls back the header insert.
                    dbTransaction.ExecuteNonQuery(sql, lstPara.ToArray());
                }
                // Commit runs only after the header and all items are written, so the layout and
                // its items become visible together.
                dbTransaction.Commit();
                return serviceResultEntity;
            }
            catch (Exception ex)
            {
                // Rollback runs only while the connection is still open, and the exception is
                // rethrown afterwards.
                if (dbTransaction != null && dbTransaction.ConnState == ConnectionState.Open)
                {
                    dbTransaction.Rollback();
                }
                throw ex;
            }
            finally
            {
                // Disconnect releases the connection after a commit, a rollback or the early
                // NothingUpdated return.
                if (dbTransaction != null && dbTransaction.ConnState == ConnectionState.Open)
                {
                    dbTransaction.Disconnect();
                }
            }
        }
    }




}
