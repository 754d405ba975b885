/*
 * Runs the Oracle reads and writes behind mould label print layouts, their item lists, label print
 * data, print logging, scrap reasons and goods search. Each write method opens an IDBTransaction,
 * binds values from cre.Properties or cre.Data and sUserInfo, runs its statements, and commits
 * only when the deciding statement reports at least one row. It rolls back on an exception and
 * disconnects in finally. Each read method opens an IDBConnection, returns a DataTable or DataSet,
 * and closes in finally. A zero row count becomes ServiceResultStatus.BusinessError. A negative
 * stored-procedure status becomes Warning with the procedure's message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Oracle.DataAccess.Client;
using Brisalin.IBOSS.PRD.Basics.DataAccess;
using Brisalin.IBOSS.PRD.WCF.DataModels;
using Brisalin.IBOSS.PRD.Service.DataModels;
using Brisalin.IBOSS.PRD.Basics.BaseResources.Constant;

namespace Brisalin.IBOSS.PRD.Service.SystemModuleLogic
{
    public partial class SystemModuleLogic
    {
        /// <summary>
        /// 保存编辑的模具标签打印格式
        /// </summary>
        /// <param name="cre">在界面上用于与业务逻辑层进行数据交换的实体</param>
        /// <param name="sUserInfo">服务引用用户信息</param>
        /// <returns>返回服务端结果的实体</returns>
        public static ServiceResultEntity SaveEditMouldLablePrintLayoutData(ClientRequestEntity cre, SUserInfo sUserInfo)
        {
            // The transaction is created before the try so that both the catch and the finally
            // block can test its ConnState.
            IDBTransaction dbTransaction = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                dbTransaction.Connect();

                // Table 0, row 0 carries the layout header (LAYOUTDATA, WIDTH, HEIGHT, LAYOUTID),
                // and table 1 carries the item rows. If table 0 is empty, this line throws, and
                // the catch rethrows the exception.
                DataRow dataRow = cre.Data.Tables[0].Rows[0];
                ServiceResultEntity sre = new ServiceResultEntity();

                string insertCommandText = @"UPDATE TP_MST_MouldLablePRINTLAYOUT t
 SET t.LAYOUTDATA = :LAYOUTDATA, t.WIDTH = :WIDTH, t.HEIGHT = :HEIGHT, t.UPDATEUSERID=:UPDATEUSERID
 WHERE t.LAYOUTID = :LAYOUTID";
                List<OracleParameter> save = new List<OracleParameter>();
                save.Add(new OracleParameter(":LAYOUTDATA", OracleDbType.Blob, dataRow["LAYOUTDATA"], ParameterDirection.Input));
                save.Add(new OracleParameter(":WIDTH", OracleDbType.Int32, dataRow["WIDTH"], ParameterDirection.Input));
                save.Add(new OracleParameter(":HEIGHT", OracleDbType.Int32, dataRow["HEIGHT"], ParameterDirection.Input));
                save.Add(new OracleParameter(":LAYOUTID", OracleDbType.Int32, dataRow["LAYOUTID"], ParameterDirection.Input));
                save.Add(new OracleParameter(":UPDATEUSERID", OracleDbType.Int32, sUserInfo.UserID, ParameterDirection.Input));

                int intReturnFlag = dbTransaction.ExecuteNonQuery(insertCommandText, save.ToArray());
                // Zero updated rows means no layout has this LAYOUTID. Returning here skips the
                // item delete, the inserts and Commit, so the items stay as they were. The finally
                // block still disconnects.
                if (intReturnFlag == 0)
                {
                    sre.Status = ServiceResultStatus.BusinessError;
                    return sre;
                }
                // Result holds the update count, for example 1 when one layout row matched.
                sre.Result = intReturnFlag;

                // Items are replaced wholesale: every item of the layout is deleted, then the
                // current set is inserted. The delete count is not checked, so a layout that had
                // no items goes through.
                insertCommandText = @"DELETE FROM TP_MST_MouldLablePRINTITEM WHERE LAYOUTID = :LAYOUTID";
                save.Clear();
                save.Add(new OracleParameter(":LAYOUTID", OracleDbType.Int32, dataRow["LAYOUTID"], ParameterDirection.Input));

                dbTransaction.ExecuteNonQuery(insertCommandText, save.ToArray());

                foreach (DataRow drItem in cre.Data.Tables[1].Rows)
                {
                    // Rows in the Deleted or Detached state are skipped. Only the rows that remain
                    // in the client's table are written back.
                    if (drItem.RowState == DataRowState.Deleted || drItem.RowState == DataRowState.Detached) continue;
                    insertCommandText = @"INSERT INTO TP_MST_MouldLablePRINTITEM(LayoutID,LayoutItemID,ItemCode)VALUES (:LayoutID,:layoutItemID,:ItemCode)";
                    save.Clear();
                    // Every item takes LAYOUTID from the header row of table 0, not from the item
                    // row, so all inserted items belong to the updated layout.
                    save.Add(new OracleParameter(":LayoutID", OracleDbType.Int32, dataRow["LAYOUTID"], ParameterDirection.Input));
                    save.Add(new OracleParameter(":layoutItemID", OracleDbType.Int32, drItem["layoutItemID"], ParameterDirection.Input));
                    save.Add(new OracleParameter(":ItemCode", OracleDbType.NVarchar2, drItem["ItemCode"], ParameterDirection.Input));

                    dbTransaction.ExecuteNonQuery(insertCommandText, save.ToArray());
                }
                // Commit comes after the last insert. A failing insert throws before this point,
                // which keeps the layout update and its item set in the same outcome.
                dbTransaction.Commit();
                return sre;
            }
            catch (Exception ex)
            {
                // Rollback runs only while the connection is open. If Connect itself threw, the
                // state is not Open and there is nothing to roll back.
                if (dbTransaction != null && dbTransaction.ConnState == System.Data.ConnectionState.Open)
                {
                    dbTransaction.Rollback();
                }
                throw ex;
            }
            finally
            {
                // The finally block runs on the early BusinessError return, on success and on an
                // exception, so the connection is released on every path.
                if (dbTransaction != null && dbTransaction.ConnState == System.Data.ConnectionState.Open)
                {
                    dbTransaction.Disconnect();
                }
            }

        }

        /// <summary>
        /// 获取模具标签打印格式信息
        /// </summary>
        /// <param name="cre">在界面上用于与业务逻辑层进行数据交换的实体</param>
        /// <param name="sUserInfo">服务引用用户信息</param>
        /// <returns>返回服务端结果的实体</returns>
        public static ServiceResultEntity GetMouldLablePrintLayoutInfo(ClientRequestEntity cre, SUserInfo sUserInfo)
        {
            IDBConnection dbConn = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                dbConn.Open();

                // The LEFT JOIN keeps a layout that has no matching goods type, with goodstypecode
                // and goodstypename returned as null.
                string selectCommandText = @"SELECT t.layoutid
      ,t.layoutname
      ,t.valueflag
      ,t.goodstypeid
      ,gt.goodstypecode
      ,gt.goodstypename
      ,t.remarks
  FROM tp_mst_MouldLableprintlayout t
 LEFT JOIN tp_mst_goodstype gt
    ON gt.goodstypeid = t.goodstypeid
 WHERE t.layoutid = :layoutid";
                List<OracleParameter> query = new List<OracleParameter>();
                // An unknown LayoutID gives an empty table, not an error. Status is left at its
                // default.
                query.Add(new OracleParameter(":layoutid", OracleDbType.Int32, cre.Properties["LayoutID"], ParameterDirection.Input));

                DataTable dt = dbConn.GetSqlResultToDt(selectCommandText, query.ToArray());

                ServiceResultEntity ser = new ServiceResultEntity();
                ser.Data = new DataSet();
                ser.Data.Tables.Add(dt);
                return ser;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (dbConn != null && dbConn.ConnState == System.Data.ConnectionState.Open)
                {
                    dbConn.Close();
                }
            }
        }

        /// <summary>
        /// 保存编辑的模具标签打印信息
        /// </summary>
        /// <param name="cre">在界面上用于与业务逻辑层进行数据交换的实体</param>
        /// <param name="sUserInfo">服务引用用户信息</param>
        /// <returns>返回服务端结果的实体</returns>
        public static ServiceResultEntity SaveEditMouldLablePrintLayoutInfo(ClientRequestEntity cre, SUserInfo sUserInfo)
        {
            IDBTransaction dbTransaction = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                dbTransaction.Connect();

                ServiceResultEntity sre = new ServiceResultEntity();

                string insertCommandText = @"UPDATE TP_MST_MouldLablePRINTLAYOUT t
 SET t.LAYOUTNAME = :LAYOUTNAME, t.GOODSTYPEID = :GOODSTYPEID, t.GOODSTYPECODE = :GOODSTYPECODE
    ,t.REMARKS = :REMARKS, t.Valueflag = :Valueflag, t.UPDATEUSERID=:UPDATEUSERID
 WHERE t.LAYOUTID = :LAYOUTID";
                List<OracleParameter> save = new List<OracleParameter>();

                // The values come from cre.Properties under the keys LayoutID, LayoutName,
                // GoodsTypeID, GoodsTypeCode, Remarks and ValueFlag. UPDATEUSERID comes from the
                // calling user.
                save.Add(new OracleParameter(":LAYOUTID", OracleDbType.Int32, cre.Properties["LayoutID"], ParameterDirection.Input));
                save.Add(new OracleParameter(":LAYOUTNAME", OracleDbType.NVarchar2, cre.Properties["LayoutName"], ParameterDirection.Input));
                save.Add(new OracleParameter(":GOODSTYPEID", OracleDbType.Int32, cre.Properties["GoodsTypeID"], ParameterDirection.Input));
                save.Add(new OracleParameter(":GOODSTYPECODE", OracleDbType.NVarchar2, cre.Properties["GoodsTypeCode"], ParameterDirection.Input));
                save.Add(new OracleParameter(":REMARKS", OracleDbType.NVarchar2, cre.Properties["Remarks"], ParameterDirection.Input));
                save.Add(new OracleParameter(":Valueflag", OracleDbType.NVarchar2, cre.Properties["ValueFlag"], ParameterDirection.Input));
                save.Add(new OracleParameter(":UPDATEUSERID", OracleDbType.Int32, sUserInfo.UserID, ParameterDirection.Input));

                int intReturnFlag = dbTransaction.ExecuteNonQuery(insertCommandText, save.ToArray());
                // Zero rows means the layout ID was not found. The method returns BusinessError
                // without committing.
                if (intReturnFlag == 0)
                {
                    sre.Status = ServiceResultStatus.BusinessError;
                    return sre;
                }
                dbTransaction.Commit();
                return sre;
            }
            catch (Exception ex)
            {
                if (dbTransaction != null && dbTransaction.ConnState == System.Data.ConnectionState.Open)
                {
                    dbTransaction.Rollback();
                }
                throw ex;
            }
            finally
            {
                if (dbTransaction != null && dbTransaction.ConnState == System.Data.ConnectionState.Open)
                {
                    dbTransaction.Disconnect();
                }
            }
        }

        /// <summary>
        /// 删除模具标签打印格式信息
        /// </summary>
        /// <param name="cre">在界面上用于与业务逻辑层进行数据交换的实体</param>
        /// <param name="sUserInfo">服务引用用户信息</param>
        /// <returns>返回服务端结果的实体</returns>
        public static ServiceResultEntity DeleteMouldLablePrintLayout(ClientRequestEntity cre, SUserInfo sUserInfo)
        {
            IDBTransaction dbTransaction = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                dbTransaction.Connect();

                ServiceResultEntity sre = new ServiceResultEntity();

                // The item rows for the layout are deleted before the layout row itself, inside
                // the same transaction.
                string deleteCommandText = "DELETE FROM TP_MST_MouldLablePrintItem t\n WHERE t.LAYOUTID = :LAYOUTID";
                string insertCommandText = "DELETE FROM TP_MST_MouldLablePRINTLAYOUT t\n WHERE t.LAYOUTID = :LAYOUTID";

                List<OracleParameter> iu = new List<OracleParameter>();
                iu.Add(new OracleParameter(":LAYOUTID", OracleDbType.Int32, cre.Properties["LayoutID"], ParameterDirection.Input));

                int intReturnFlag = dbTransaction.ExecuteNonQuery(deleteCommandText, iu.ToArray());
                // intReturnFlag is overwritten, so only the layout delete count decides the
                // outcome. For example, 3 items deleted and 0 layout rows gives 0, which leads to
                // BusinessError with no Commit.
                intReturnFlag = dbTransaction.ExecuteNonQuery(insertCommandText, iu.ToArray());

                if (intReturnFlag == 0)
                {
                    sre.Status = ServiceResultStatus.BusinessError;
                    return sre;
                }
                dbTransaction.Commit();
                return sre;
            }
            catch (Exception ex)
            {
                if (dbTransaction != null && dbTransaction.ConnState == System.Data.ConnectionState.Open)
                {
                    dbTransaction.Rollback();
                }
                throw ex;
            }
            finally
            {
                if (dbTransaction != null && dbTransaction.ConnState == System.Data.ConnectionState.Open)
                {
                    dbTransaction.Disconnect();
                }
            }
        }


        /// <summary>
        /// 获取模具标签数据
        /// </summary>
        /// <param name="cre">在界面上用于与业务逻辑层进行数据交换的实体</param>
        /// <param name="sUserInfo">服务引用用户信息</param>
        /// <returns>返回服务端结果的实体</returns>
        public static ServiceResultEntity GetMouldLablePrintDATA(ClientRequestEntity cre, SUserInfo sUserInfo)
        {
            IDBConnection dbConn = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                dbConn.Open();
                // The barcode is read from cre.Properties and converted to a string before
                // binding.
                string strBarcode =cre.Properties["Barcode"].ToString();
                ServiceResultEntity resultEntity = new ServiceResultEntity();

                List<OracleParameter> query = new List<OracleParameter>();
                // These parameter names have no colon because they bind to the arguments of the
                // stored procedure PRO_PM_GETMouldLablePrintDATA.
                query.Add(new OracleParameter("in_Barcode", OracleDbType.NVarchar2, strBarcode, ParameterDirection.Input));
                query.Add(new OracleParameter("in_AccountID", OracleDbType.Int32, sUserInfo.AccountID, ParameterDirection.Input));
                // out_Status and out_Message are read back after the call. out_Message reserves
                // 2000 characters.
                query.Add(new OracleParameter("out_Status", OracleDbType.Int32, ParameterDirection.Output));
                query.Add(new OracleParameter("out_Message", OracleDbType.NVarchar2, 2000, null, ParameterDirection.Output));
                // The two ref cursors come back as the tables of dsResult, layout data first and
                // then print data.
                query.Add(new OracleParameter("out_LayoutData", OracleDbType.RefCursor, ParameterDirection.Output));
                query.Add(new OracleParameter("out_PrintData", OracleDbType.RefCursor, ParameterDirection.Output));

                DataSet dsResult = dbConn.ExecStoredProcedure("PRO_PM_GETMouldLablePrintDATA", query.ToArray());

                // Index 2 is out_Status and index 3 is out_Message, fixed by the order of the Add
                // calls above, so reordering those calls breaks this read. A status of -1 sets
                // Warning and copies the message, while 0 or above leaves the default status.
                int i = Convert.ToInt32(query[2].Value.ToString());
                if (i < 0)
                {
                    resultEntity.Status = ServiceResultStatus.Warning;
                    resultEntity.Message = query[3].Value.ToString();
                }
                // The procedure's DataSet is returned even when the status is a Warning.
                resultEntity.Data = (dsResult);
                return resultEntity;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (dbConn != null && dbConn.ConnState == System.Data.ConnectionState.Open)
                {
                    dbConn.Close();
                }
            }
        }

        /// <summary>
        /// 保存模具标签打印记录日志
        /// </summary>
        /// <param name="cre">在界面上用于与业务逻辑层进行数据交换的实体</param>
        /// <param name="sUserInfo">服务引用用户信息</param>
        /// <returns>返回服务端结果的实体</returns>
        public static ServiceResultEntity SetMouldLablePrintLog(ClientRequestEntity cre, SUserInfo sUserInfo)
        {
            IDBTransaction dbTransaction = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                dbTransaction.Connect();

                ServiceResultEntity sre = new ServiceResultEntity();

                // One log row is written per call, recording the barcode, the layout and the
                // calling user's account and ID.
                string insertCommandText = @"INSERT INTO TP_MST_MouldLablePrintLog
  (BARCODE, LAYOUTID, ACCOUNTID, CREATEUSERID)
VALUES
  (:BARCODE, :LAYOUTID, :ACCOUNTID, :CREATEUSERID)";
                List<OracleParameter> save = new List<OracleParameter>();
                save.Add(new OracleParameter(":BARCODE", OracleDbType.NVarchar2, cre.Properties["Barcode"], ParameterDirection.Input));
                save.Add(new OracleParameter(":LAYOUTID", OracleDbType.Int32, cre.Properties["LayoutID"], ParameterDirection.Input));
                save.Add(new OracleParameter(":ACCOUNTID", OracleDbType.Int32, sUserInfo.AccountID, ParameterDirection.Input));
                save.Add(new OracleParameter(":CREATEUSERID", OracleDbType.Int32, sUserInfo.UserID, ParameterDirection.Input));

                int intReturnFlag = dbTransaction.ExecuteNonQuery(insertCommandText, save.ToArray());
                // An insert that reports zero rows returns BusinessError without committing.
                if (intReturnFlag == 0)
                {
                    sre.Status = ServiceResultStatus.BusinessError;
                    return sre;
                }
                dbTransaction.Commit();
                return sre;
            }
            catch (Exception ex)
            {
                if (dbTransaction != null && dbTransaction.ConnState == System.Data.ConnectionState.Open)
                {
                    dbTransaction.Rollback();
                }
                throw ex;
            }
            finally
            {
                if (dbTransaction != null && dbTransaction.ConnState == System.Data.ConnectionState.Open)
                {
                    dbTransaction.Disconnect();
                }
            }
        }

        /// <summary>
        /// 获取报废原因数据
        /// </summary>
        /// <param name="cre">在界面上用于与业务逻辑层进行数据交换的实体</param>
        /// <param name="sUserInfo">服务引用用户信息</param>
        /// <returns>返回服务端结果的实体</returns>
        public static ServiceResultEntity GetScrapReasonData(ClientRequestEntity cre, SUserInfo sUserInfo)
        {

            // The result and the DataSet are created outside both try blocks. The outer catch only
            // rethrows.
            ServiceResultEntity ser = new ServiceResultEntity();
            DataSet ds = new DataSet();
            try
            {
                IDBConnection dbConn = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
                try
                {
                    // Scrap reasons are limited to the caller's AccountID and sorted by DisplayNo.
                    string strSql = @"SELECT ScrapReasonID,ScrapReason,DisplayNo,ScrapType,Remarks,ValueFlag FROM TP_MST_ScrapReason " +
                                              " WHERE AccountID = :AccountID Order By DisplayNo";
                    dbConn.Open();
                    // No OracleDbType is given here, so the provider infers the type from the
                    // AccountID value.
                    OracleParameter[] parms = { new OracleParameter(":AccountID", sUserInfo.AccountID) };
                    DataTable dt = dbConn.GetSqlResultToDt(strSql, parms);
                    // The table is named TP_MST_ScrapReason so the caller can find it by that name
                    // in the DataSet.
                    dt.TableName = "TP_MST_ScrapReason";
                    // There is no finally block here. The connection is closed on the success
                    // path, and the inner catch closes it on failure.
                    dbConn.Close();
                    ds.Tables.Add(dt);
                    ser.Data = ds;
                    return ser;
                }
                catch (Exception ex)
                {
                    if (dbConn.ConnState == ConnectionState.Open)
                    {
                        dbConn.Close();
                    }
                    throw ex;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// Searches goods in one of two modes: an exact code lookup when GoodsCodeOnly is set, and
        /// otherwise the stored procedure PRO_MST_SerachGoods with every filter field.
        /// </summary>
        public static DataSet SerachGoods(SUserInfo sUserInfo, GoodsEntity goodsEntity)
        {
            IDBConnection dbConn = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                dbConn.Open();

                // A non-blank GoodsCodeOnly short-circuits the search. The result holds only the
                // goodsid column of rows whose goodscode equals it exactly. Whitespace-only input
                // falls through to the procedure search.
                if (!string.IsNullOrWhiteSpace(goodsEntity.GoodsCodeOnly))
                {
                    string strSql = "select goodsid from tp_mst_goods g where g.goodscode = :goodscode";

                    OracleParameter[] parms = { new OracleParameter(":goodscode", OracleDbType.Varchar2, goodsEntity.GoodsCodeOnly, ParameterDirection.Input) };
                    return dbConn.GetSqlResultToDs(strSql, parms); 
                }


                // These parameters bind to the procedure arguments. The last two are output ref
                // cursors that become the returned tables, rs_result and then rs_result_img.
                OracleParameter[] parameters ={new OracleParameter("account", OracleDbType.Int32, sUserInfo.AccountID, ParameterDirection.Input),
                                            new OracleParameter("goodsID", OracleDbType.Int32, goodsEntity.GoodsID, ParameterDirection.Input),
                                            new OracleParameter("goodsCode", OracleDbType.NVarchar2, goodsEntity.GoodsCode, ParameterDirection.Input),
                                            new OracleParameter("goodsName", OracleDbType.NVarchar2, goodsEntity.GoodsName, ParameterDirection.Input),
                                            new OracleParameter("goodsSpecification", OracleDbType.NVarchar2, goodsEntity.GoodsSpecification, ParameterDirection.Input),
                                            new OracleParameter("goodsModel", OracleDbType.NVarchar2, goodsEntity.GoodsModel, ParameterDirection.Input),
                                            new OracleParameter("goodsTypeCode", OracleDbType.NVarchar2, goodsEntity.GoodsTypeCode, ParameterDirection.Input),
                                            new OracleParameter("glazeTypeID", OracleDbType.Int32, goodsEntity.GlazeTypeID, ParameterDirection.Input),
                                            new OracleParameter("ceaseFlag", OracleDbType.NVarchar2, goodsEntity.CeaseFlag, ParameterDirection.Input),
                                            new OracleParameter("remarks", OracleDbType.NVarchar2, goodsEntity.Remarks, ParameterDirection.Input),
                                            new OracleParameter("valueFlag", OracleDbType.NVarchar2, goodsEntity.ValueFlag, ParameterDirection.Input),
                                            new OracleParameter("rs_result", OracleDbType.RefCursor, ParameterDirection.Output),
                                            new OracleParameter("rs_result_img", OracleDbType.RefCursor, ParameterDirection.Output)};

                foreach (var param in parameters)
                {
                    // string.Concat on one object yields "" for both null and an empty string, so
                    // either becomes DBNull. For example, GoodsName "" is sent as null, while a
                    // GoodsID of 0 gives "0" and is sent as 0. The output cursors have a null
                    // Value and pass through this check as well.
                    if (string.Concat(param.Value) == "")
                    {
                        param.Value = DBNull.Value;
                    }
                }
                var ds = dbConn.ExecStoredProcedure("PRO_MST_SerachGoods", parameters);
                return ds;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // dbConn is assigned before the try, so the finally block only needs to check its
                // state before closing.
                if (dbConn.ConnState == ConnectionState.Open)
                {
                    dbConn.Close();
                }
            }
        }
    }
}
