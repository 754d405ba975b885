/*
 * Writes two kinds of change to an Oracle database, each inside one transaction: it links goods to
 * production procedures or removes those links, and it saves the added, modified and deleted rows
 * of a scrap-reason DataTable. Both public methods get a transaction from ClsDbFactory, connect,
 * run their statements, then commit and disconnect. On an exception they roll back only if the
 * connection is still open, then rethrow. AddInParameters builds the numbered bind variables that
 * SetGoodsToProcedure splices into its IN lists.
 */
using System;  
using System.Collections.Generic;
using System.Data;
using Brisalin.IBOSS.PRD.Basics.Common; 
using Brisalin.IBOSS.PRD.Basics.DataAccess;
using Brisalin.IBOSS.PRD.WCF.DataModels;
using Brisalin.IBOSS.PRD.Service.DataModels;
using Oracle.DataAccess.Client;

namespace Brisalin.IBOSS.PRD.Service.SystemModuleLogic
{
    public partial class SystemModuleDAL
    {
        /// <summary>
        /// When Type is 1, inserts one row for each pairing of an active procedure (valueflag '1')
        /// with a listed good, skipping pairs that are already linked. Any other Type deletes links
        /// instead. ProductionLineID and ProcedureIDs narrow either statement only when present.
        /// The returned entity's Result is never set here.
        /// </summary>
        public static ServiceResultEntity SetGoodsToProcedure(ClientRequestEntity cre, SUserInfo user)
        {
            IDBTransaction dbTransaction = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            ServiceResultEntity sre = new ServiceResultEntity();
            try
            {
                dbTransaction.Connect();

                // Properties["Type"] must hold a boxed int, or the cast throws and the exception
                // goes to the catch below.
                int Type = (int)cre.Properties["Type"];
                String sql = null;
                List<OracleParameter> parameters = new List<OracleParameter>();
                if (Type == 1)
                {
                    parameters.Add(new OracleParameter(":CreateUserID", user.UserID));
                    // Parameter names come from parameters.Count, so the order of adds matters.
                    // With CreateUserID already at index 0, GoodsIDs "5, 7" become :GoodsID1 and
                    // :GoodsID2, ProductionLineID takes index 3, and ProcedureIDs "9" becomes
                    // :ProcedureID4.
                    string goodsIDs = AddInParameters(parameters, ":GoodsID", cre.Properties["GoodsIDs"]);
                    if (cre.Properties["ProductionLineID"] != null)
                        parameters.Add(new OracleParameter(":ProductionLineID", cre.Properties["ProductionLineID"]));
                    string procedureIDs = AddInParameters(parameters, ":ProcedureID", cre.Properties["ProcedureIDs"]);
                    // ON 1 = 1 pairs every matching procedure with every listed good. NOT EXISTS
                    // checks only procedure and good, so a pair already stored is never inserted
                    // twice. Each optional filter line is appended only when its property is
                    // non-null.
                    sql = @"INSERT INTO TP_PC_ProcedureGoods
  (productionlineid, procedureid, NODENO, goodsid, Createuserid)
  SELECT p.productionlineid, p.procedureid, p.NODENO, g.goodsid, :CreateUserID
    FROM tp_pc_procedure p
   INNER JOIN (SELECT goods.goodsid
                 FROM tp_mst_goods goods
                WHERE goods.goodsid IN (" + goodsIDs + @")) g
      ON 1 = 1
   WHERE p.valueflag = '1'
" + (cre.Properties["ProductionLineID"] == null ? "" : @"     AND p.productionlineid = :ProductionLineID" + "\n") + (cre.Properties["ProcedureIDs"] == null ? "" : @"     AND p.procedureid IN (" + procedureIDs + ")\n") + @"     AND NOT EXISTS (SELECT 1
            FROM TP_PC_ProcedureGoods pg
           WHERE pg.procedureid = p.procedureid
             AND pg.goodsid = g.goodsid)";
                }
                else {
                    // No CreateUserID is added in this branch, so numbering starts at zero: "5,7"
                    // gives :GoodsID0 and :GoodsID1.
                    string goodsIDs = AddInParameters(parameters, ":GoodsID", cre.Properties["GoodsIDs"]);
                    if (cre.Properties["ProductionLineID"] != null)
                        parameters.Add(new OracleParameter(":ProductionLineID", cre.Properties["ProductionLineID"]));
                    string procedureIDs = AddInParameters(parameters, ":ProcedureID", cre.Properties["ProcedureIDs"]);
                    sql = @"DELETE FROM TP_PC_ProcedureGoods pg
 WHERE pg.goodsid IN (" + goodsIDs + ")\n"+ (cre.Properties["ProductionLineID"] == null ? "" : @"     AND pg.productionlineid = :ProductionLineID" + "\n") + (cre.Properties["ProcedureIDs"] == null ? "" : @"     AND pg.procedureid IN (" + procedureIDs + ")\n");
                }
                 
                // The whole insert or delete runs as one statement, so it either succeeds or fails
                // as a unit before the commit.
                dbTransaction.ExecuteNonQuery(sql, parameters.ToArray());

                dbTransaction.Commit();
                dbTransaction.Disconnect();
            }
            catch (Exception e)
            {
                // If Connect itself failed, the connection is not open and there is nothing to
                // roll back.
                if (dbTransaction.ConnState == ConnectionState.Open)
                {
                    dbTransaction.Rollback();
                    dbTransaction.Disconnect();
                }
                throw e;
            }
            finally {
                // Disconnects a connection still left open on any path that skipped the
                // disconnects above.
                if (dbTransaction.ConnState == ConnectionState.Open)
                    dbTransaction.Disconnect();
            }
            return sre;
        }

        /// <summary>
        /// Splits the string form of value on commas and trims each piece. For each piece it adds a
        /// parameter named name plus the list's current count, then returns the names joined by
        /// commas. Because the suffix is a running count, names stay unique across several calls on
        /// the same list. A null value adds nothing and returns an empty string. Empty pieces, as
        /// in "5,,7", still become empty-string parameters.
        /// </summary>
        private static string AddInParameters(List<OracleParameter> parameters, string name, object value)
        {
            List<string> names = new List<string>();
            if (value != null)
            {
                foreach (string id in value.ToString().Split(','))
                {
                    string paramName = name + parameters.Count;
                    parameters.Add(new OracleParameter(paramName, id.Trim()));
                    names.Add(paramName);
                }
            }
            return string.Join(",", names);
        }

        /// <summary>
        /// Chooses the statement by each row's RowState: Added rows are inserted, Modified rows are
        /// updated by ScrapReasonID, and Deleted rows are deleted. Rows in any other state are
        /// skipped. All rows share one transaction, so a failure on any row rolls back every row. A
        /// null or empty table returns UnSavedDataOrWrongData without connecting.
        /// </summary>
        public static ServiceResultEntity SaveScrapReasonData(System.Data.DataTable ScrapReasonData, SUserInfo sUserInfo)
        {
            ServiceResultEntity sre = new ServiceResultEntity();
            IDBTransaction dbTransaction = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                if (ScrapReasonData == null || ScrapReasonData.Rows.Count <= 0)
                {
                    sre.Result = ResultCode.UnSavedDataOrWrongData;
                    return sre;
                }
                // Result is set before the loop. On failure the exception is rethrown, so this
                // value is not returned.
                sre.Result = ResultCode.Successful;
                dbTransaction.Connect();
                foreach (DataRow currentDataRow in ScrapReasonData.Rows)
                {
                    if (currentDataRow.RowState == DataRowState.Added)
                    {
                        // Concatenating with "" turns DBNull or null values into empty strings.
                        // AccountID and the user IDs come from sUserInfo, not from the row.
                        string newInsertStringSql = @"INSERT INTO TP_MST_ScrapReason (ScrapReason,ScrapType,DisplayNo,Remarks,AccountID,ValueFlag,UpdateUserID,CreateUserID) VALUES (:ScrapReason,:ScrapType,:DisplayNo,:Remarks,:AccountID,:ValueFlag,:UpdateUserID,:CreateUserID)";
                        OracleParameter[] oracleInsertParameters = new OracleParameter[]
                        {
                        new OracleParameter(":ScrapReason", currentDataRow["ScrapReason"] + ""), 
                        new OracleParameter(":ScrapType", currentDataRow["ScrapType"] + ""), 
                        new OracleParameter(":DisplayNo", currentDataRow["DisplayNo"] + ""), 
                        new OracleParameter(":Remarks", currentDataRow["Remarks"] + ""), 
                        new OracleParameter(":AccountID", sUserInfo.AccountID), 
                        new OracleParameter(":ValueFlag", currentDataRow["ValueFlag"] + ""),
                        new OracleParameter(":UpdateUserID", sUserInfo.UserID), 
                        new OracleParameter(":CreateUserID", sUserInfo.UserID)                       
                        };
                        dbTransaction.ExecuteNonQuery(newInsertStringSql, oracleInsertParameters); 

                    }
                    else
                    {
                        if (currentDataRow.RowState == DataRowState.Modified)
                        {
                            // ScrapType is not part of the SET list, so an edit to it in the row
                            // is not written.
                            string newUpdateStringSql = @"UPDATE TP_MST_ScrapReason SET  ScrapReason = :ScrapReason, DisplayNo = :DisplayNo, Remarks = :Remarks, AccountID = :AccountID, ValueFlag = :ValueFlag, UpdateUserID = :UpdateUserID  WHERE ScrapReasonID = :ScrapReasonID";
                            OracleParameter[] oracleUpdateParameters = new OracleParameter[]
                            {
                            new OracleParameter(":ScrapReason",currentDataRow["ScrapReason"] + ""), 
                            new OracleParameter(":DisplayNo", currentDataRow["DisplayNo"] + ""), 
                            new OracleParameter(":Remarks",  currentDataRow["Remarks"] + ""), 
                            new OracleParameter(":AccountID", sUserInfo.AccountID), 
                            new OracleParameter(":ValueFlag",  currentDataRow["ValueFlag"] + ""),
                            new OracleParameter(":UpdateUserID", sUserInfo.UserID), 
                            new OracleParameter(":ScrapReasonID", currentDataRow["ScrapReasonID"])
                            };
 
                            dbTransaction.ExecuteNonQuery(newUpdateStringSql, oracleUpdateParameters); 
                        }
                        else
                        {
                            if (currentDataRow.RowState == DataRowState.Deleted)
                            {
                                string newDeleteStringSql = @"DELETE TP_MST_ScrapReason  WHERE ScrapReasonID = :ScrapReasonID";
                                // A deleted row throws when its current values are read, so the
                                // Original version supplies the key.
                                OracleParameter[] oracleDeleteParameters = new OracleParameter[] { 
                                new OracleParameter(":ScrapReasonID", currentDataRow["ScrapReasonID",DataRowVersion.Original]) }; 

                                dbTransaction.ExecuteNonQuery(newDeleteStringSql, oracleDeleteParameters); 
                            }
                        }
                    }
                }
                // Commits only after every row's statement has run.
                dbTransaction.Commit();
                dbTransaction.Disconnect();
                return sre;
            }
            catch(Exception e)
            {
                // This method has no finally, so both the success path and this path disconnect
                // explicitly.
                if (dbTransaction.ConnState == ConnectionState.Open)
                {
                    dbTransaction.Rollback();
                    dbTransaction.Disconnect();
                }
                throw e;
            }
        }

    }
}
