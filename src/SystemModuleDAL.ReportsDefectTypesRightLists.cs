/*
 * Saves client-side edits to Oracle master tables for report procedures, defect types and user
 * rights. Each public method opens its own transaction through ClsDbFactory. The save methods walk
 * the rows of the DataTables by RowState: Added rows are inserted, Modified rows are updated, and
 * Deleted rows are deleted using the row's original values. The two report methods first update
 * the header row with a matching OPTimeStamp, and they touch the child tables only when exactly
 * one header row changed. Defect-type names are checked for duplicates in a read-only first pass
 * before any write happens. The two private helpers run one read query on a transaction the caller
 * has already opened.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;

using Brisalin.IBOSS.PRD.Basics.BaseResources.Constant;
using Brisalin.IBOSS.PRD.Basics.Library;
using Brisalin.IBOSS.PRD.Basics.DataAccess;
using Brisalin.IBOSS.PRD.WCF.DataModels;
using Brisalin.IBOSS.PRD.Service.DataModels;

using Oracle.DataAccess.Client;

namespace Brisalin.IBOSS.PRD.Service.SystemModuleLogic
{
    public partial class SystemModuleDAL
    {
        /// <summary>
        /// 保存报表信息
        /// </summary>
        /// <param name="rptProcedureEntity">报表信息</param>
        /// <param name="dsSourse">保存程序信息</param>
        /// <param name="userInfo">用户信息</param>
        /// <returns>影响的行数</returns>
        public static int UpdateRptProcedure(RptProcedureEntity rptProcedureEntity, DataSet dsSourse, SUserInfo userInfo)
        {
            // Running total of affected rows across the header update and every child statement.
            // It decides commit versus rollback and is returned; for example, 1 header row plus
            // two inserts plus one delete gives 4.
            int iResult = 0;


            // The transaction object is created outside the try, so the catch and finally blocks
            // can still read its ConnState even if Connect throws.
            IDBTransaction oracleTrConn = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);


            try
            {
                oracleTrConn.Connect();



                StringBuilder sbSql = new StringBuilder();

                sbSql.Clear();
                // Because OPTimeStamp is in the WHERE clause, a caller whose copy no longer equals
                // the stored timestamp matches zero rows. That leaves iResult at 0, skips all
                // child work and ends in rollback.
                sbSql.Append(@"Update TP_MST_RptProcedure
                               Set RptProcedureCode=:RptProcedureCode,
                                   RptProcedureName=:RptProcedureName,
                                   RptProcedureType=:RptProcedureType,
                                   UpdateUserID=:UpdateUserID,
                                   displayno=:displayno
                             Where RptProcedureID=:RptProcedureID
                               And OPTimeStamp=:OPTimeStamp");

                // The parameters are listed in the same order as their placeholders appear in the
                // SQL text, so binding works whether the provider matches by name or by position.
                OracleParameter[] odpmSql ={    new OracleParameter(":RptProcedureCode", OracleDbType.NVarchar2, rptProcedureEntity.RptProcedureCode, ParameterDirection.Input),
                                                new OracleParameter(":RptProcedureName", OracleDbType.NVarchar2, rptProcedureEntity.RptProcedureName, ParameterDirection.Input),
                                                new OracleParameter(":RptProcedureType", OracleDbType.NVarchar2, rptProcedureEntity.RptProcedureTpye, ParameterDirection.Input),
                                                new OracleParameter(":UpdateUserID", OracleDbType.Int32, userInfo.UserID, ParameterDirection.Input),
                                                new OracleParameter(":displayno", OracleDbType.Int32, rptProcedureEntity.DisplayNo,ParameterDirection.Input),
                                                new OracleParameter(":RptProcedureID", OracleDbType.Int32, rptProcedureEntity.RptProcedureID, ParameterDirection.Input),
                                                new OracleParameter(":OPTimeStamp", OracleDbType.TimeStamp, rptProcedureEntity.OPTimeStamp, ParameterDirection.Input)
                                            };

                iResult = oracleTrConn.ExecuteNonQuery(sbSql.ToString(),odpmSql);


                //更新报表存储过程参数档表
                if (iResult == 1)
                {
                    // This point is reached only when the header update hit exactly one row. A
                    // null dsSourse saves the header alone.
                    if (dsSourse != null)
                    {
                        // Tables[0] feeds TP_MST_RptSProcedure and Tables[1] feeds
                        // TP_MST_RptTProcedure. A non-null dataset must therefore hold at least
                        // two tables, or the indexer throws and the whole call rolls back.
                        DataTable rptSProcedureTable = dsSourse.Tables[0];

                        // Rows are handled in table order. Unchanged rows match none of the three
                        // branches and produce no statement.
                        foreach (DataRow row in rptSProcedureTable.Rows)
                        {
                            if (row.RowState == DataRowState.Added)
                            {
                                sbSql.Clear();
                                // The new key is drawn from the sequence by a separate query on
                                // the same transaction. An Oracle sequence value is not handed
                                // back on rollback, so IDs can have gaps.
                                sbSql.Append("select SEQ_MST_RPTSPROCEDURE_ID.NEXTVAL from dual");
                                // GetSqlResultToStr returns text, so Convert.ToInt32 parses the
                                // sequence value before it is bound as Int32.
                                int iRptSProcedureID = Convert.ToInt32(oracleTrConn.GetSqlResultToStr(sbSql.ToString(),null));

                                sbSql.Clear();
                                sbSql.Append(@"Insert into TP_MST_RptSProcedure
                               (RptSProcedureID,ProcedureID,
                                ProcedureCode,ProcedureName,
                               RptProcedureID,
                               CreateUserID)
                               Values
                               (:RptSProcedureID,:ProcedureID,:ProcedureCode,
                               :ProcedureName,:RptProcedureID,:CreateUserID)");

                                // RptProcedureID is taken from the entity rather than from the
                                // row, so each inserted child is tied to the header that was just
                                // updated.
                                OracleParameter[] odpmRptSProcedure ={  new OracleParameter(":RptSProcedureID", OracleDbType.Int32, iRptSProcedureID, ParameterDirection.Input),
                                                                        new OracleParameter(":ProcedureID", OracleDbType.Int32, row["ProcedureID"], ParameterDirection.Input),
                                                                        new OracleParameter(":ProcedureCode", OracleDbType.NVarchar2, row["ProcedureCode"], ParameterDirection.Input),
                                                                        new OracleParameter(":ProcedureName", OracleDbType.NVarchar2, row["ProcedureName"], ParameterDirection.Input),
                                                                        new OracleParameter(":RptProcedureID", OracleDbType.Int32, rptProcedureEntity.RptProcedureID, ParameterDirection.Input),
                                                                        new OracleParameter(":CreateUserID", OracleDbType.Int32, userInfo.UserID, ParameterDirection.Input)
                                                                    };

                                // Each child statement's affected-row count is added to the
                                // header's 1. Any child activity therefore only raises the total.
                                iResult += oracleTrConn.ExecuteNonQuery(sbSql.ToString(),odpmRptSProcedure);
                            }
                            else if (row.RowState == DataRowState.Modified)
                            {
                                // The update keys on the row's current RptSProcedureID and leaves
                                // RptProcedureID and CreateUserID as they are stored.
                                sbSql.Clear();
                                sbSql.Append(@"Update TP_MST_RptSProcedure
                               Set ProcedureID=:ProcedureID,
                                   ProcedureCode=:ProcedureCode,
                                   ProcedureName=:ProcedureName
                             Where RptSProcedureID=:RptSProcedureID");

                                OracleParameter[] odpmRptSProcedure ={  new OracleParameter(":ProcedureID", OracleDbType.Int32, row["ProcedureID"], ParameterDirection.Input),
                                                                        new OracleParameter(":ProcedureCode", OracleDbType.NVarchar2, row["ProcedureCode"], ParameterDirection.Input),
                                                                        new OracleParameter(":ProcedureName", OracleDbType.NVarchar2, row["ProcedureName"], ParameterDirection.Input),
                                                                        new OracleParameter(":RptSProcedureID", OracleDbType.Int32, row["RptSProcedureID"], ParameterDirection.Input)
                                                                    };

                                iResult += oracleTrConn.ExecuteNonQuery(sbSql.ToString(),odpmRptSProcedure);
                            }
                            else if (row.RowState == DataRowState.Deleted)
                            {
                                sbSql.Clear();
                                sbSql.Append(@"Delete From TP_MST_RptSProcedure
                                       Where RptSProcedureID = :RptSProcedureID
                                       ");
                                // ADO.NET throws when a Deleted row's current values are read, so
                                // the key comes from DataRowVersion.Original.
                                OracleParameter[] odpmRptSProcedure = { new OracleParameter(":RptSProcedureID", OracleDbType.Int32, row["RptSProcedureID", DataRowVersion.Original], ParameterDirection.Input) };

                                iResult += oracleTrConn.ExecuteNonQuery(sbSql.ToString(), odpmRptSProcedure);
                            }
                        }


                        //更新报表T-SQL参数档信息
                        DataTable rptTProcedureTable = dsSourse.Tables[1];

                        // Second child table, handled with the same Added/Modified/Deleted
                        // branches against TP_MST_RptTProcedure and its own sequence.
                        foreach (DataRow row in rptTProcedureTable.Rows)
                        {
                            if (row.RowState == DataRowState.Added)
                            {
                                sbSql.Clear();
                                sbSql.Append("select SEQ_MST_RPTTPROCEDURE_ID.NEXTVAL from dual");
                                // Same key pattern as above: a separate NEXTVAL read, parsed to
                                // Int32, before the insert.
                                int iRptTProcedureID = Convert.ToInt32(oracleTrConn.GetSqlResultToStr(sbSql.ToString(), null));

                                sbSql.Clear();
                                sbSql.Append(@"Insert into TP_MST_RptTProcedure
                               (RptTProcedureID,ProcedureID,
                                ProcedureCode,ProcedureName,
                               RptProcedureID,
                               CreateUserID)
                               Values
                               (:RptTProcedureID,:ProcedureID,:ProcedureCode,
                               :ProcedureName,:RptProcedureID,:CreateUserID)");

                                // As with the first child table, the header ID is taken from the
                                // entity, and CreateUserID is the caller's UserID.
                                OracleParameter[] odpmRptSProcedure ={  new OracleParameter(":RptTProcedureID", OracleDbType.Int32, iRptTProcedureID, ParameterDirection.Input),
                                                                        new OracleParameter(":ProcedureID", OracleDbType.Int32, row["ProcedureID"], ParameterDirection.Input),
                                                                        new OracleParameter(":ProcedureCode", OracleDbType.NVarchar2, row["ProcedureCode"], ParameterDirection.Input),
                                                                        new OracleParameter(":ProcedureName", OracleDbType.NVarchar2, row["ProcedureName"], ParameterDirection.Input),
                                                                        new OracleParameter(":RptProcedureID", OracleDbType.Int32, rptProcedureEntity.RptProcedureID, ParameterDirection.Input),
                                                                        new OracleParameter(":CreateUserID", OracleDbType.Int32, userInfo.UserID, ParameterDirection.Input)
                                                                    };

                                iResult += oracleTrConn.ExecuteNonQuery(sbSql.ToString(), odpmRptSProcedure);
                            }
                            else if (row.RowState == DataRowState.Modified)
                            {
                                sbSql.Clear();
                                sbSql.Append(@"Update TP_MST_RptTProcedure
                               Set ProcedureID=:ProcedureID,
                                   ProcedureCode=:ProcedureCode,
                                   ProcedureName=:ProcedureName
                             Where RptTProcedureID=:RptTProcedureID");

                                // Updates change only ProcedureID, ProcedureCode and ProcedureName
                                // for the row's current RptTProcedureID.
                                OracleParameter[] odpmRptSProcedure ={  new OracleParameter(":ProcedureID", OracleDbType.Int32, row["ProcedureID"], ParameterDirection.Input),
                                                                        new OracleParameter(":ProcedureCode", OracleDbType.NVarchar2, row["ProcedureCode"], ParameterDirection.Input),
                                                                        new OracleParameter(":ProcedureName", OracleDbType.NVarchar2, row["ProcedureName"], ParameterDirection.Input),
                                                                        new OracleParameter(":RptTProcedureID", OracleDbType.Int32, row["RptTProcedureID"], ParameterDirection.Input)
                                                                    };

                                iResult += oracleTrConn.ExecuteNonQuery(sbSql.ToString(), odpmRptSProcedure);
                            }
                            else if (row.RowState == DataRowState.Deleted)
                            {
                                sbSql.Clear();
                                sbSql.Append(@"Delete From TP_MST_RptTProcedure
                                       Where RptTProcedureID = :RptTProcedureID
                                       ");
                                // The Original version is used again, because the row is Deleted
                                // and its current values cannot be read.
                                OracleParameter[] odpmRptSProcedure = { new OracleParameter(":RptTProcedureID", OracleDbType.Int32, row["RptTProcedureID", DataRowVersion.Original], ParameterDirection.Input) };

                                iResult += oracleTrConn.ExecuteNonQuery(sbSql.ToString(), odpmRptSProcedure);
                            }
                        }
                    }
                }


                // A total of 0 means the header matched nothing, for example a wrong ID or a stale
                // timestamp, so the transaction is rolled back. Any nonzero total commits, even if
                // some child statements matched no rows.
                if (iResult == 0)
                {
                    oracleTrConn.Rollback();
                    oracleTrConn.Disconnect();
                }
                else
                {
                    oracleTrConn.Commit();
                    oracleTrConn.Disconnect();
                }

                // Callers can read 0 as nothing saved and any positive value as saved.
                return iResult;
            }
            catch (Exception ex)
            {
                // Rollback is attempted only when the connection reached Open. If Connect itself
                // failed, there is no transaction to undo, and the exception is rethrown either
                // way.
                if (oracleTrConn.ConnState == ConnectionState.Open)
                {
                    oracleTrConn.Rollback();
                    oracleTrConn.Disconnect();
                }

                throw ex;
            }
            finally
            {
                // Last-chance close for any path that leaves the connection open.
                if (oracleTrConn.ConnState == ConnectionState.Open)
                    oracleTrConn.Disconnect();
            }
        }

        /// <summary>
        /// 删除报表信息
        /// </summary>
        /// <param name="rptProcedureEntity">报表信息</param>
        /// <param name="userInfo">用户信息</param>
        /// <returns>影响的行数</returns>
        public static int StopRptProcedure(RptProcedureEntity rptProcedureEntity, SUserInfo userInfo)
        {
            // Total of the header update plus every row deleted from the two child tables.
            int iResult = 0;


            IDBTransaction oracleTrConn = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            ServiceResultEntity result = new ServiceResultEntity();
            try
            {
                oracleTrConn.Connect();



                StringBuilder sbSql = new StringBuilder();

                sbSql.Clear();
                // A soft stop that sets ValueFlag to 0 instead of deleting the header. It uses the
                // same OPTimeStamp guard as UpdateRptProcedure, so a stale copy changes nothing.
                sbSql.Append(@"Update TP_MST_RptProcedure
                               Set ValueFlag = 0
                             Where RptProcedureID=:RptProcedureID
                               And OPTimeStamp=:OPTimeStamp");

                OracleParameter[] odpmSql ={    new OracleParameter(":RptProcedureID", OracleDbType.NVarchar2, rptProcedureEntity.RptProcedureID, ParameterDirection.Input),
                                                new OracleParameter(":OPTimeStamp", OracleDbType.TimeStamp, rptProcedureEntity.OPTimeStamp, ParameterDirection.Input)
                                            };

                iResult = oracleTrConn.ExecuteNonQuery(sbSql.ToString(), odpmSql);


                //更新报表存储过程参数档表
                if (iResult == 1)
                {
                    // Once the header matched, every child row of this report is removed from both
                    // child tables. These deletes may match zero rows without changing the
                    // outcome, because the header's 1 already makes the total nonzero.
                    sbSql.Clear();
                    sbSql.Append(@"Delete From TP_MST_RptSProcedure
                                       Where RptProcedureID = :RptProcedureID
                                       ");
                    // Here the ID is bound as Int32, while the header statement above binds it as
                    // NVarchar2.
                    OracleParameter[] odpmRptSProcedure = { new OracleParameter(":RptProcedureID", OracleDbType.Int32, rptProcedureEntity.RptProcedureID, ParameterDirection.Input) };

                    iResult += oracleTrConn.ExecuteNonQuery(sbSql.ToString(), odpmRptSProcedure);


                    sbSql.Clear();
                    sbSql.Append(@"Delete From TP_MST_RptTProcedure
                                       Where RptProcedureID = :RptProcedureID
                                       ");
                    OracleParameter[] odpmRptTProcedure = { new OracleParameter(":RptProcedureID", OracleDbType.Int32, rptProcedureEntity.RptProcedureID, ParameterDirection.Input) };

                    iResult += oracleTrConn.ExecuteNonQuery(sbSql.ToString(), odpmRptTProcedure);
                }

                // Commit follows when the header changed; for example, 1 header row plus 3 S rows
                // plus 2 T rows returns 6. A total of 0 rolls back.
                if (iResult == 0)
                {
                    oracleTrConn.Rollback();
                    oracleTrConn.Disconnect();
                }
                else
                {
                    oracleTrConn.Commit();
                    oracleTrConn.Disconnect();
                }

                return iResult;
            }
            catch (Exception ex)
            {
                // On failure the transaction is rolled back and the method returns 0 instead of
                // rethrowing.
                if (oracleTrConn.ConnState == ConnectionState.Open)
                {
                    oracleTrConn.Rollback();
                    oracleTrConn.Disconnect();
                }
                result.Exception = ex;
                result.Status = ServiceResultStatus.Exception;
                return 0;
            }
            finally
            {
                // Last-chance close, reached after both the normal return and the exception
                // return.
                if (oracleTrConn.ConnState == ConnectionState.Open)
                    oracleTrConn.Disconnect();
            }
        }


        /// <summary>
        /// 按accountID和上级组织编码获取当前组织的Level值
        /// </summary>
        /// <param name="oracleTrConn"></param>
        /// <param name="parentCode"></param>
        /// <param name="AccountID"></param> 
        /// <returns>当前组织的Level值</returns>
        private static int GetOrgLevelMax(IDBTransaction oracleTrConn, string parentCode, string AccountID)
        {
            try
            {
                // Child codes are those that start with parentCode and are exactly three
                // characters longer, within the given AccountID. For example, parent "001" matches
                // "001004" but neither "0010041" nor "002004". All matches share one length, so
                // MAX on strings picks the largest three-character suffix when the suffixes are
                // digits.
                string sql = "SELECT MAX(OrganizationCode) FROM TP_MST_Organization WHERE OrganizationCode " +
                        "LIKE :ParentCode || '%' AND LENGTH(OrganizationCode) = LENGTH(:ParentCodeLength) + 3 AND AccountID = :AccountID";
                // The same parentCode value is bound under two names, one for the LIKE prefix and
                // one for the LENGTH comparison.
                OracleParameter[] parameters = { new OracleParameter(":ParentCode", parentCode),
                                                 new OracleParameter(":ParentCodeLength", parentCode),
                                                 new OracleParameter(":AccountID", AccountID) };
                DataSet ds = oracleTrConn.GetSqlResultToDs(sql, parameters);
                int orgLevel = 0;
                // MAX over no matching rows still returns one row holding NULL. Convert.ToString
                // of DBNull gives an empty string, so orgLevel stays 0 in that case.
                if (ds.Tables[0].Rows.Count != 0)
                {
                    if (!string.IsNullOrEmpty(Convert.ToString(ds.Tables[0].Rows[0][0])))
                    {
                        string OrganizationCode = Convert.ToString(ds.Tables[0].Rows[0][0]);                        
                        // Only the last three characters are parsed, so "001007" gives "007" and
                        // then 7. A non-numeric suffix makes Convert.ToInt32 throw, and the catch
                        // rethrows it.
                        string strA = OrganizationCode.Substring(OrganizationCode.Length - 3);
                        orgLevel = Convert.ToInt32(strA);
                    }
                }
                // Result is the highest existing child suffix under the parent, or 0 when the
                // parent has no child of the next length.
                return orgLevel;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// 判断某一组织在所有的员工表中有员工的关联
        /// </summary>
        /// <param name="oracleTrConn"></param>
        /// <param name="organizationID"></param>
        /// <returns>如果在员工表中有员工的关联则为true,否则为false。</returns>
        private static bool IsExistStaff(IDBTransaction oracleTrConn, int organizationID, string AccountID)
        {
            try
            {
                // The query reads on the caller's open transaction, so it sees that transaction's
                // uncommitted changes.
                string sql = "SELECT STAFFID FROM TP_HR_STAFF WHERE OrganizationID = :OrganizationID";
                OracleParameter[] parameters = { new OracleParameter(":OrganizationID", organizationID) };
                DataSet ds = oracleTrConn.GetSqlResultToDs(sql, parameters);
                // True as soon as one TP_HR_STAFF row references the organization. A null dataset
                // or an empty result gives false.
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 保存缺陷类型数据
        /// </summary>
        /// <param name="dataDefectData">保存缺陷类型数据</param>
        /// <param name="sUserInfo"> 用户信息</param>
        /// <returns>成功返回1</returns>
        public static int SaveDefectTypeData(DataTable dataDefectData, SUserInfo sUserInfo)
        {
            // The transaction object is created before the empty check, but no connection is
            // opened when the method returns 0.
            IDBTransaction oracleTrConn = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                // A null or empty table returns 0 without opening a connection.
                if (dataDefectData == null || dataDefectData.Rows.Count <= 0)
                {
                    return 0;
                }
                // iResult starts at 1 and changes only to -1 on a duplicate. Write counts are not
                // added up, so a successful save returns 1 however many rows changed.
                int iResult = 1;
                oracleTrConn.Connect();
                string sql;
                OracleParameter[] parameter;
                string userCount;

                //保存前首先进行去重检查
                foreach (DataRow row in dataDefectData.Rows)
                {
                    // The first pass only reads, so any duplicate found here stops the save before
                    // a single write.
                    if (row.RowState == DataRowState.Added)
                    {
                        // For an added row, the name is counted among all stored defect types of
                        // the caller's account, whatever their ValueFlag.
                        sql = "SELECT Count(*) FROM TP_MST_DefectType WHERE AccountID = :AccountID and DefectTypeName =:DefectTypeName ";
                        parameter = new OracleParameter[] { new OracleParameter(":AccountID", sUserInfo.AccountID), 
                                                            new OracleParameter(":DefectTypeName", row["DefectTypeName"].ToString()) };
                        userCount = oracleTrConn.GetSqlResultToStr(sql, parameter);
                        // The count comes back as text and must equal "0"; for example, "1" marks
                        // a clash. A true result from IsRepeatedInBatch for the DefectTypeName
                        // column also fails the row. The first failing row ends the loop.
                        if (!(0.ToString().Equals(userCount)) || IsRepeatedInBatch(dataDefectData, row, "DefectTypeName"))
                        {
                            iResult = -1;
                            break;
                        }
                    }
                    else if (row.RowState == DataRowState.Modified)
                    {
                        // A modified row excludes its own DefectTypeID, so keeping its own name is
                        // not a clash. Checks run against stored data, so swapping two names
                        // within one batch is reported as a clash.
                        sql = "SELECT Count(*) FROM TP_MST_DefectType WHERE AccountID = :AccountID and DefectTypeName = :DefectTypeName and DefectTypeID <> :DefectTypeID";
                        parameter = new OracleParameter[] { new OracleParameter(":AccountID", sUserInfo.AccountID), 
                                                            new OracleParameter(":DefectTypeName", row["DefectTypeName"]), 
                                                            new OracleParameter(":DefectTypeID", row["DefectTypeID"]) };
                        userCount = oracleTrConn.GetSqlResultToStr(sql, parameter);
                        if (!(0.ToString().Equals(userCount)))
                        {
                            iResult = -1;
                            break;
                        }
                    }
                }
                // Nothing has been written at this point, so the rollback only ends the
                // transaction before -1 is returned.
                if (iResult == -1)
                {
                    oracleTrConn.Rollback();
                    oracleTrConn.Disconnect();
                    return iResult;  
                }

                //去重检查后进行保存操作
                foreach (DataRow row in dataDefectData.Rows)
                {
                    // The second pass writes rows in table order. Unchanged rows produce no
                    // statement.
                    if (row.RowState == DataRowState.Added)
                    {
                        // On insert, CreateTime and UpdateTime come from the database clock
                        // (sysdate), and both user columns are set to the caller.
                        sql = "INSERT INTO TP_MST_DefectType(DefectTypeName,DisplayNo,Remarks,AccountID,ValueFlag,CreateTime,UpdateTime,UpdateUserID,CreateUserID) " +
                            "VALUES (:DefectTypeName,:DisplayNo,:Remarks,:AccountID,:ValueFlag,sysdate,sysdate,:UpdateUserID,:CreateUserID)";
                        parameter = new OracleParameter[]{new OracleParameter(":DefectTypeName", row["DefectTypeName"].ToString()), 
                                                        new OracleParameter(":DisplayNo", row["DisplayNo"]), 
                                                        new OracleParameter(":Remarks", row["Remarks"].ToString()),
                                                        new OracleParameter(":AccountID", sUserInfo.AccountID),
                                                        new OracleParameter(":ValueFlag", row["ValueFlag"].ToString()),
                                                        new OracleParameter(":UpdateUserID", sUserInfo.UserID),
                                                        new OracleParameter(":CreateUserID", sUserInfo.UserID)};
                        oracleTrConn.ExecuteNonQuery(sql, parameter);
                    }
                    else if (row.RowState == DataRowState.Modified)
                    {

                        // The update also resets AccountID to the caller's account. UpdateTime is
                        // bound from the application clock (DateTime.Now) rather than sysdate.
                        sql = "UPDATE TP_MST_DefectType SET " +
                        " DefectTypeName = :DefectTypeName, " +
                        " DisplayNo = :DisplayNo, " +
                        " Remarks = :Remarks, " +
                        " AccountID = :AccountID, " +
                         " ValueFlag = :ValueFlag, " +
                        " UpdateUserID = :UpdateUserID, " +
                        " UpdateTime = :UpdateTime " +
                        " WHERE DefectTypeID = :DefectTypeID";

                        parameter = new OracleParameter[] {
                                                      new OracleParameter(":DefectTypeName", row["DefectTypeName"].ToString()), 
                                                      new OracleParameter(":DisplayNo", row["DisplayNo"]), 
                                                      new OracleParameter(":Remarks", row["Remarks"].ToString()),
                                                      new OracleParameter(":AccountID", sUserInfo.AccountID),
                                                      new OracleParameter(":ValueFlag", row["ValueFlag"].ToString()),
                                                      new OracleParameter(":UpdateUserID", sUserInfo.UserID),
                                                      new OracleParameter(":UpdateTime", DateTime.Now), 
                                                      new OracleParameter(":DefectTypeID", row["DefectTypeID"].ToString())};
                        oracleTrConn.ExecuteNonQuery(sql, parameter);

                    }
                    else if (row.RowState == DataRowState.Deleted)
                    {

                        sql = "DELETE TP_MST_DefectType " +
                        " WHERE DefectTypeID = :DefectTypeID";

                        // The key of a Deleted row is readable only through
                        // DataRowVersion.Original.
                        parameter = new OracleParameter[] { new OracleParameter(":DefectTypeID", row["DefectTypeID", DataRowVersion.Original].ToString()) };
                        oracleTrConn.ExecuteNonQuery(sql, parameter);

                    }
                }

                // The commit does not depend on how many rows each write affected. An update or
                // delete whose DefectTypeID no longer exists matches nothing and passes without
                // notice.
                oracleTrConn.Commit();
                oracleTrConn.Disconnect();
                return iResult;
            }
            catch (Exception ex)
            {
                if (oracleTrConn.ConnState == ConnectionState.Open)
                {
                    oracleTrConn.Rollback();
                    oracleTrConn.Disconnect();
                }
                throw ex;
            }
            finally
            {
                if (oracleTrConn.ConnState == ConnectionState.Open)
                    oracleTrConn.Disconnect();
            }
        }

        /// <summary>
        /// 保存用户功能权限
        /// </summary>
        /// <param name="userRightData">用户功能权限</param>
        /// <param name="sUserInfo">用户信息</param>
        /// <returns>操作结果</returns>
        public static FunRightResultEntity SaveUserFunctionRightList(DataTable userRightData, SUserInfo sUserInfo)
        {
            // OperationStatus becomes the sum of affected rows. LicenseFunctions is never changed
            // from the empty string in this method.
            FunRightResultEntity entity = new FunRightResultEntity();
            entity.OperationStatus = 0;
            entity.LicenseFunctions = "";
            IDBTransaction oracleTrConn = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                // A null or empty table returns the entity with OperationStatus 0, without
                // connecting.
                if (userRightData == null || userRightData.Rows.Count < 1)
                {
                    return entity;
                }
      
                oracleTrConn.Connect();

                foreach (DataRow row in userRightData.Rows)
                {
                    // Only Added and Deleted rows are written. Modified and Unchanged rows are
                    // ignored.
                    if (row.RowState == DataRowState.Added)
                    {
                        // Each added row grants one FunctionCode to one UserID, and CreateUserID
                        // records the caller.
                        string sqlAdd = @"INSERT INTO TP_MST_UserRight (UserID,FunctionCode,CreateUserID) VALUES (:pUserID,:pFunctionCode,:pCreateUserID)";

                        OracleParameter[] parameterAdd ={ new OracleParameter(":pUserID", OracleDbType.Int32, row["UserID"], ParameterDirection.Input), 
                                                      new OracleParameter(":pFunctionCode", OracleDbType.Varchar2, row["FunctionCode"].ToString(), ParameterDirection.Input), 
                                                      new OracleParameter(":pCreateUserID", OracleDbType.Int32, sUserInfo.UserID, ParameterDirection.Input)};

                        entity.OperationStatus += oracleTrConn.ExecuteNonQuery(sqlAdd, parameterAdd);
                    }
                    else if (row.RowState == DataRowState.Deleted)
                    {
                        string sqlDel = @"delete from TP_MST_UserRight where UserID=:UserID and FunctionCode=:FunctionCode";

                        // A Deleted row's UserID and FunctionCode are read from the Original
                        // version, and the pair picks the grant to remove.
                        OracleParameter[] parameterDel ={ new OracleParameter(":UserID", OracleDbType.Int32, row["UserID",DataRowVersion.Original], ParameterDirection.Input),
                                                      new OracleParameter(":FunctionCode", OracleDbType.Varchar2, row["FunctionCode",DataRowVersion.Original].ToString(), ParameterDirection.Input)};

                        entity.OperationStatus += oracleTrConn.ExecuteNonQuery(sqlDel, parameterDel);
                    }
                }

                // Commits even when OperationStatus is still 0.
                oracleTrConn.Commit();
                oracleTrConn.Disconnect();

                return entity;
            }
            catch (Exception ex)
            {
                if (oracleTrConn.ConnState == ConnectionState.Open)
                {
                    oracleTrConn.Rollback();
                    oracleTrConn.Disconnect();
                }
                throw ex;
            }
            finally
            {
                if (oracleTrConn.ConnState == ConnectionState.Open)
                    oracleTrConn.Disconnect();
            }
        }
        /// <summary>
        /// 保存用户权限
        /// </summary>
        /// <param name="userRightData">用户权限</param>
        /// <param name="sUserInfo">用户信息</param>
        /// <returns>影响的行数</returns>
        public static int SaveUserRightList(DataTable userRightData, SUserInfo sUserInfo)
        {
            // Sum of rows inserted and deleted in TP_MST_UserPurview.
            int iResult = 0;
            IDBTransaction oracleTrConn = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                oracleTrConn.Connect();

                // Only Added and Deleted rows produce statements. Modified and Unchanged rows are
                // skipped.
                foreach (DataRow row in userRightData.Rows)
                {
                    if (row.RowState == DataRowState.Added)
                    {
                        //去掉默认项  FlowCode,ActionRoleCode
                        if (Convert.ToInt32(row["PurviewType"]) == -99)
                            continue;
                        // Added rows whose PurviewType is -99 skip this insert entirely, so they
                        // add nothing to iResult.
                        string sqlAdd = @"INSERT INTO TP_MST_UserPurview(UserID ,PurviewID ,PurviewType  ,CreateUserID)  VALUES (:UserID ,:PurviewID ,:PurviewType ,:CreateUserID) ";

                        // Each column goes through Convert.ToInt32, so a DBNull in UserID,
                        // PurviewID or PurviewType throws and the whole batch rolls back.
                        OracleParameter[] parameterAdd ={ 
                                                           new OracleParameter(":UserID", Convert.ToInt32(row["UserID"])),
                                                           new OracleParameter(":PurviewID", Convert.ToInt32(row["PurviewID"])),
                                                           new OracleParameter(":PurviewType", Convert.ToInt32(row["PurviewType"])),
                                                           new OracleParameter(":CreateUserID", sUserInfo.UserID)
                                                      };

                        iResult += oracleTrConn.ExecuteNonQuery(sqlAdd, parameterAdd);
                    }
                    else if (row.RowState == DataRowState.Deleted)
                    {
                        // A grant is removed by the full UserID, PurviewID and PurviewType triple
                        // taken from the deleted row's Original values.
                        string sqlDel = @"delete from TP_MST_UserPurview where UserID=:UserID and PurviewID=:PurviewID and PurviewType=:PurviewType";

                        OracleParameter[] parameterDel ={ new OracleParameter(":UserID", OracleDbType.Int32, row["UserID", DataRowVersion.Original], ParameterDirection.Input), 
                                                      new OracleParameter(":PurviewID", OracleDbType.Int32, row["PurviewID", DataRowVersion.Original].ToString(), ParameterDirection.Input),
                                                      new OracleParameter(":PurviewType", OracleDbType.Int32, row["PurviewType", DataRowVersion.Original].ToString(), ParameterDirection.Input)};

                        iResult += oracleTrConn.ExecuteNonQuery(sqlDel, parameterDel);
                    }
                }

                // Commits even when no row was written, and returns that count.
                oracleTrConn.Commit();
                oracleTrConn.Disconnect();

                return iResult;
            }
            catch (Exception ex)
            {
                if (oracleTrConn.ConnState == ConnectionState.Open)
                {
                    oracleTrConn.Rollback();
                    oracleTrConn.Disconnect();
                }
                throw ex;
            }
            finally
            {
                if (oracleTrConn.ConnState == ConnectionState.Open)
                    oracleTrConn.Disconnect();
            }
        }
    }
}
