/*
 * Writes a user's permission rows to Oracle inside one transaction per call. Each save method
 * deletes the user's existing rows first, then inserts one row per selected entry from the
 * supplied DataSet and sums the affected-row counts as its result. The password method hashes the
 * new password and updates the user row matched by code and by the caller's account. Every method
 * connects, commits and disconnects on success, rolls back on an exception while the connection is
 * open, and rethrows the exception.
 */
using System;
using System.Data;

//------------------------------------
//主要功能:系统模块操作类。
//------------------------------------
using Brisalin.IBOSS.PRD.Basics.DataAccess;
using Oracle.DataAccess.Client;
using Brisalin.IBOSS.PRD.Basics.Library;

using Brisalin.IBOSS.PRD.Service.DataModels;
using Brisalin.IBOSS.PRD.WCF.DataModels;

namespace Brisalin.IBOSS.PRD.Service.SystemModuleLogic
{

    public partial class SystemModuleDAL
    {

        #region 根据数据集保存用户的所有权限

        /// <summary>
        /// Rebuilds the user's TP_MST_UserPurview rows from the flagged rows of the DataSet tables
        /// and returns the total number of rows deleted plus rows inserted.
        /// </summary>
        public static int SaveUserRight(DataSet userRightData, int userID, SUserInfo sUserInfo)
        {
            int result = 0;

            // The transaction is created outside the try block so that the catch and finally
            // blocks can test its connection state.
            IDBTransaction objDBTransaction = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);

            try
            {
                objDBTransaction.Connect();

                // Removes every non-organization purview of the user, plus the organization
                // purviews whose PurviewID is an organization with ValueFlag = 1.
                // Organization-type rows pointing at other IDs are kept.
                string sqlText = "DELETE TP_MST_UserPurview WHERE UserID = :userID AND (PurviewType <>:PurviewType "
                                 + " OR (PurviewType =:PurviewType AND PurviewID IN (SELECT OrganizationID FROM TP_MST_Organization WHERE ValueFlag = 1))) ";

                OracleParameter[] paras = new OracleParameter[] 
                { 
                   new OracleParameter(":PurviewType", (int)PurviewType.Organization),
                   new OracleParameter(":userID", userID)                   
                }; 

               // result starts with the deleted-row count. Each insert below adds its own count.
               result += objDBTransaction.ExecuteNonQuery(sqlText, paras);

                DataSet ds = null;

               // The loop reads tables by index while i is below Tables.Count - 1. With three
               // tables, only tables 0 and 1 are read.
               for (int i = 0; i < userRightData.Tables.Count - 1; i++)
               {
                    foreach (DataRow dr in userRightData.Tables[i].Rows)
                    {
                        // Only rows whose RightFlag converts to true are written.
                        // Convert.ToBoolean throws on a DBNull value, which sends control to the
                        // catch block and rolls everything back.
                        if (Convert.ToBoolean(dr["RightFlag"]))
                        {
                            // A PurviewID of -1 gets an existence check first, because such a row
                            // can survive the delete above. This keeps it from being inserted
                            // twice.
                            if (Convert.ToInt32(dr["PurviewID"]) == -1)
                            {
                                sqlText = "select 1 from TP_MST_UserPurview where UserID=:UserID and PurviewID=:PurviewID and PurviewType=:PurviewType";

                                paras = new OracleParameter[]
                                { 
                                   new OracleParameter(":UserID", userID),
                                   new OracleParameter(":PurviewID", Convert.ToInt32(dr["PurviewID"])),
                                   new OracleParameter(":PurviewType", Convert.ToInt32(dr["PurviewType"]))                
                                };

                                ds = objDBTransaction.GetSqlResultToDs(sqlText, paras);
                                // The insert happens only when the lookup returned a DataSet with
                                // no rows. A null result skips the insert.
                                if(ds!=null && ds.Tables[0].Rows.Count == 0)
                                {
                                    sqlText = "INSERT INTO TP_MST_UserPurview(UserID ,PurviewID ,PurviewType  ,CreateUserID) "
                                           + " VALUES (:UserID ,:PurviewID ,:PurviewType ,:CreateUserID) ";

                                    paras = new OracleParameter[]
                                    { 
                                       new OracleParameter(":UserID", userID),
                                       new OracleParameter(":PurviewID", Convert.ToInt32(dr["PurviewID"])),
                                       new OracleParameter(":PurviewType", Convert.ToInt32(dr["PurviewType"])),                 
                                       new OracleParameter(":CreateUserID", sUserInfo.UserID) 
                                    };

                                    result += objDBTransaction.ExecuteNonQuery(sqlText, paras);
                                }
                            }
                            else
                            {
                                // Any PurviewID other than -1 is inserted without a lookup,
                                // because the delete already cleared those rows.
                                sqlText = "INSERT INTO TP_MST_UserPurview(UserID ,PurviewID ,PurviewType  ,CreateUserID) "
                                         + " VALUES (:UserID ,:PurviewID ,:PurviewType ,:CreateUserID) ";

                                paras = new OracleParameter[]
                                { 
                                   new OracleParameter(":UserID", userID),
                                   new OracleParameter(":PurviewID", Convert.ToInt32(dr["PurviewID"])),
                                   new OracleParameter(":PurviewType", Convert.ToInt32(dr["PurviewType"])),                 
                                   new OracleParameter(":CreateUserID", sUserInfo.UserID) 
                                };

                                result += objDBTransaction.ExecuteNonQuery(sqlText, paras);                                
                            }
                        }
                    }
                }					
				
                // Commit comes before Disconnect so that the deletes and inserts persist together.
                objDBTransaction.Commit();

                objDBTransaction.Disconnect();

                return result;
            }
            catch (Exception ex)
            {
                // Rollback runs only while the connection is open. An exception raised before
                // Connect succeeds therefore just propagates.
                if (objDBTransaction.ConnState == System.Data.ConnectionState.Open)
                {
                    objDBTransaction.Rollback();
                    objDBTransaction.Disconnect();
                }

                throw ex;
            }
            finally
            {
                // This repeats the disconnect for any path that left the connection open. After a
                // normal Disconnect the state is no longer Open, so nothing more happens here.
                if (objDBTransaction.ConnState == System.Data.ConnectionState.Open)
                    objDBTransaction.Disconnect();
            }
        }
        #endregion

        #region 保存用户权限根据用户ID和功能权限数据集中选中标识对TP_MST_USERRIGHT表进行更新

        /// <summary>
        /// Replaces all TP_MST_UserRight rows of the user with the function codes marked as chosen
        /// in the first table. OperationStatus holds the total number of rows deleted and inserted.
        /// </summary>
        public static FunRightResultEntity SaveUserFunctionRight(DataSet userRightData, int userID, int licenseType,SUserInfo sUserInfo)
        {
            FunRightResultEntity resultEntity = new FunRightResultEntity();
            resultEntity.OperationStatus = 0;
            resultEntity.LicenseFunctions = "";

            IDBTransaction objDBTransaction = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);

            try
            {
                // A null or empty DataSet, or a userID below 1, returns the entity with
                // OperationStatus 0 before any connection is made, so no rows are touched.
                if (userRightData == null || userRightData.Tables.Count < 1 || userID < 1)
                {
                    return resultEntity;
                }

                objDBTransaction.Connect();

                // All of the user's function rights are cleared first, so rows left unchosen in
                // the DataSet end up absent.
                string sqlText = "DELETE TP_MST_UserRight WHERE UserID = :pUserID";

                OracleParameter[] paras = new OracleParameter[] 
                { 
                 new OracleParameter(":pUserID", OracleDbType.Int32, userID, ParameterDirection.Input)
                }; 

                resultEntity.OperationStatus += objDBTransaction.ExecuteNonQuery(sqlText, paras);
      

                foreach (DataRow dr in userRightData.Tables[0].Rows)
                {
                    // Choose is compared as text. Only the exact string "1" counts as selected.
                    if (dr["Choose"].ToString() == "1")
                    {
                       
                        sqlText = "INSERT INTO TP_MST_UserRight (UserID,FunctionCode,CreateUserID) "
                                 +" VALUES (:pUserID,:pFunctionCode,:pCreateUserID)";

                        paras = new OracleParameter[] 
                        { 
                           new OracleParameter(":pUserID", OracleDbType.Int32, userID, ParameterDirection.Input),
                           new OracleParameter(":pFunctionCode", OracleDbType.Varchar2,dr["FunctionCode"].ToString(),ParameterDirection.Input),
                           new OracleParameter(":pCreateUserID", OracleDbType.Int32, sUserInfo.UserID, ParameterDirection.Input)
                        }; 

                        // Example: the user had 3 rights and 2 rows are chosen, so OperationStatus
                        // ends at 3 + 2 = 5.
                        resultEntity.OperationStatus += objDBTransaction.ExecuteNonQuery(sqlText, paras);

                    }
                }

                objDBTransaction.Commit();

                objDBTransaction.Disconnect();

                return resultEntity;
            }
            catch (Exception ex)
            {
                if (objDBTransaction.ConnState == System.Data.ConnectionState.Open)
                {
                    objDBTransaction.Rollback();
                    objDBTransaction.Disconnect();
                }

                throw ex;
            }
            finally
            {
                if (objDBTransaction.ConnState == System.Data.ConnectionState.Open)
                    objDBTransaction.Disconnect();
            }
        }

        #endregion

        #region 保存用户权限根据用户ID和功能权限数据集中选中标识对TP_MST_USERRIGHT表进行更新(交叉模块)

        /// <summary>
        /// Same replace-all save as SaveUserFunctionRight, except that it also inserts the chosen
        /// codes from a second DataSet into the same table within the same transaction.
        /// </summary>
        public static FunRightResultEntity SaveUserFunctionTwoRight(DataSet userRightData, int userID, int licenseType, SUserInfo sUserInfo, DataSet userRightTwoData)
        {
            FunRightResultEntity resultEntity = new FunRightResultEntity();
            resultEntity.OperationStatus = 0;
            resultEntity.LicenseFunctions = "";

            IDBTransaction objDBTransaction = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);

            try
            {
                if (userRightData == null || userRightData.Tables.Count < 1 || userID < 1)
                {
                    return resultEntity;
                }

                objDBTransaction.Connect();

                string sqlText = "DELETE TP_MST_UserRight WHERE UserID = :pUserID";

                OracleParameter[] paras = new OracleParameter[] 
                { 
                 new OracleParameter(":pUserID", OracleDbType.Int32, userID, ParameterDirection.Input)
                }; 

                resultEntity.OperationStatus += objDBTransaction.ExecuteNonQuery(sqlText, paras);


                foreach (DataRow dr in userRightData.Tables[0].Rows)
                {
                    // A row whose FunctionCode is "[ALL]" is inserted even when it is not chosen.
                    if (dr["Choose"].ToString() == "1" || dr["FunctionCode"].ToString() == "[ALL]")
                    {

                        sqlText = "INSERT INTO TP_MST_UserRight (UserID,FunctionCode,CreateUserID) "
                                 + " VALUES (:pUserID,:pFunctionCode,:pCreateUserID)";

                        paras = new OracleParameter[] 
                        { 
                           new OracleParameter(":pUserID", OracleDbType.Int32, userID, ParameterDirection.Input),
                           new OracleParameter(":pFunctionCode", OracleDbType.Varchar2,dr["FunctionCode"].ToString(),ParameterDirection.Input),
                           new OracleParameter(":pCreateUserID", OracleDbType.Int32, sUserInfo.UserID, ParameterDirection.Input)
                        }; 

                        resultEntity.OperationStatus += objDBTransaction.ExecuteNonQuery(sqlText, paras);

                    }
                }



                // The second DataSet is read from its first table, with "[ALL2]" playing the role
                // that "[ALL]" plays above. The guard checks only the first DataSet.
                foreach (DataRow dr in userRightTwoData.Tables[0].Rows)
                {
                    if (dr["Choose"].ToString() == "1" || dr["FunctionCode"].ToString() == "[ALL2]")
                    {

                        sqlText = "INSERT INTO TP_MST_UserRight (UserID,FunctionCode,CreateUserID) "
                                 + " VALUES (:pUserID,:pFunctionCode,:pCreateUserID)";

                        paras = new OracleParameter[] 
                        { 
                           new OracleParameter(":pUserID", OracleDbType.Int32, userID, ParameterDirection.Input),
                           new OracleParameter(":pFunctionCode", OracleDbType.Varchar2,dr["FunctionCode"].ToString(),ParameterDirection.Input),
                           new OracleParameter(":pCreateUserID", OracleDbType.Int32, sUserInfo.UserID, ParameterDirection.Input)
                        }; 

                        // The counts from both DataSets accumulate in the one OperationStatus, so
                        // the total mixes rows from both modules with the deleted-row count.
                        resultEntity.OperationStatus += objDBTransaction.ExecuteNonQuery(sqlText, paras);
 
                    }
                }



                objDBTransaction.Commit();

                objDBTransaction.Disconnect();

                return resultEntity;
            }
            catch (Exception ex)
            {
                if (objDBTransaction.ConnState == System.Data.ConnectionState.Open)
                {
                    objDBTransaction.Rollback();
                    objDBTransaction.Disconnect();
                }

                throw ex;
            }
            finally
            {
                if (objDBTransaction.ConnState == System.Data.ConnectionState.Open)
                    objDBTransaction.Disconnect();
            }
        }

        #endregion

        #region  保存用户密码根据用户编码
        /// <summary>
        /// 保存用户密码根据用户编码
        /// </summary>
        /// <param name="userPassWord">用户密码</param>
        /// <param name="userCode">用户编号</param>
        /// <param name="userName">用户姓名</param>
        /// <returns></returns>
        public static string SaveUserPassWord(string userPassWord, string userCode, string userName, SUserInfo sUserInfo)
        {
            // Updates the password column for the user identified by code within the caller's
            // account and returns the stored hash.
            IDBTransaction objDBTransaction = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);

            try
            {
                // The MD5 string is computed before connecting, so the update stores the hash
                // rather than the supplied password.
                string passWord = Encryption.GetMD5String(userPassWord);//加密操作

                objDBTransaction.Connect();

                // The update matches on both UserCode and the caller's AccountID. A code that
                // exists only under another account changes no row.
                string sqlText = " UPDATE TP_MST_User SET Password =:passWord WHERE UserCode =:UserCode and accountid=:accountid";

                OracleParameter[] paras = new OracleParameter[]
                {                   
                  new OracleParameter(":accountid",sUserInfo.AccountID),
                  new OracleParameter(":passWord",passWord),
                  new OracleParameter(":UserCode",userCode)
                };

                // The affected-row count is discarded. The method returns the hash whether or not
                // any row matched.
                objDBTransaction.ExecuteNonQuery(sqlText, paras);

                objDBTransaction.Commit();

                objDBTransaction.Disconnect();

                return passWord;
            }
            catch (Exception ex)
            {
                if (objDBTransaction.ConnState == System.Data.ConnectionState.Open)
                {
                    objDBTransaction.Rollback();
                    objDBTransaction.Disconnect();
                }

                // After rollback and disconnect, the exception is rethrown to the caller.
                throw ex;
            }
            finally
            {
                if (objDBTransaction.ConnState == System.Data.ConnectionState.Open)
                    objDBTransaction.Disconnect();
            }
        }
       
        #endregion

    }

}
