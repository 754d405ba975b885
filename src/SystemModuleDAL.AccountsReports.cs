/*
 * Writes account sets and report procedure groups to Oracle through an IDBTransaction built by
 * ClsDbFactory from DataManager.ConnectionString. SaveAccountData first checks the AccountCode of
 * added and modified rows without writing anything. It then creates each added account along with
 * its default organizations, administrator user, settings, dates, goods types, goods levels and a
 * settlement type, and it updates each modified account. AddRptProcedure inserts one report
 * procedure header and links the rows of two DataSet tables to it. Both methods run all their
 * statements on one db object and finish with a single Commit or Rollback followed by Disconnect,
 * and new keys come from Oracle sequences read before each insert that needs them.
 */
namespace Brisalin.IBOSS.PRD.Service.SystemModuleLogic
{
    using Oracle.DataAccess.Client;
    using System;
    using System.Data;
    using Brisalin.IBOSS.PRD.Service.DataModels;
    using Brisalin.IBOSS.PRD.WCF.DataModels;
    using Brisalin.IBOSS.PRD.Basics.DataAccess;

    /// <summary>
    /// 系统模块数据访问类
    /// </summary>
    public partial class SystemModuleDAL
    {
        /// <summary>
        /// 保存账套数据信息
        /// </summary>
        /// <param name="accountData">待保存的信息数据</param>
        /// <param name="defaultPassword">管理员默认密码</param>
        /// <param name="sUserInfo">当前用户信息</param>
        /// <returns>2代表成功 1代表账套编码重复 3代表无数据</returns>
        public static int SaveAccountData(DataTable accountData,
                                          string defaultPassword,
                                          SUserInfo sUserInfo)
        {
            // Each call creates its own db object, so nothing is shared between calls. It is
            // created before the try so that the catch and finally blocks can check its ConnState.
            IDBTransaction db = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                // Empty or null input returns 3 before Connect is called, so no connection is ever
                // opened and the finally block has nothing to close.
                if (accountData == null || accountData.Rows.Count <= 0)
                {
                    return 3;
                }
                // Holds the result through both passes. It stays 2 unless the check pass finds a
                // duplicate code, in which case it becomes 1 and no writes are made.
                var rUUID = 2;
                db.Connect();

                // This first pass only reads. Every row is checked before any insert or update, so
                // a conflict in the last row still blocks the writes for earlier rows. Unchanged
                // and Deleted rows are skipped here and in the second pass, so column values of
                // deleted rows are never read.
                foreach (DataRow dr in accountData.Rows)
                {
                    if (dr.RowState == DataRowState.Added)
                    {
                        string strSearch =
                            "SELECT Count(*) FROM TP_MST_Account WHERE AccountCode = :accountCode";
                        OracleParameter[] paraSearch =
                            {
                                new OracleParameter(":accountCode" , dr["AccountCode"].ToString())
                            };
                        // Count(*) comes back as text, so the test compares against "0". Any other
                        // text, including a count above one, counts as a conflict.
                        string i = db.GetSqlResultToStr(strSearch,
                                                                        paraSearch);
                        // A new row conflicts when its code already exists in TP_MST_Account, or
                        // when IsRepeatedInBatch returns true for the whole table, this row and
                        // the column name. The first conflict ends the loop.
                        if (i != "0" || IsRepeatedInBatch(accountData, dr, "AccountCode"))
                        {
                            rUUID = 1;
                            break;
                        }
                    }
                    else if (dr.RowState == DataRowState.Modified)
                    {
                        // For an edited row, the row's own AccountID is excluded, so keeping its
                        // current code is not a conflict; a code held by any other stored account
                        // is. Codes of other rows in the same batch are not compared in this
                        // branch.
                        string strSearch =
                                                   "SELECT Count(*) FROM TP_MST_Account WHERE AccountCode = :accountCode and AccountID <> :accountID";
                        OracleParameter[] paraSearch =
                           {
                               new OracleParameter(":accountCode" , dr["AccountCode"].ToString()),
                               new OracleParameter(":accountID" , dr["AccountID"])
                           };
                        string i = db.GetSqlResultToStr(strSearch,
                                                        paraSearch);
                        if (i != "0")
                        {
                            rUUID = 1;
                            break;
                        }
                    }
                }

                // On a conflict, Rollback runs before any write has been made on this connection.
                // The method then returns 1 without entering the second pass.
                if (rUUID == 1)
                {
                    db.Rollback();
                    db.Disconnect();
                    return rUUID;
                }
                // These hold the sequence values for the current added row. Each is assigned again
                // in every Added branch before use, so values never carry over from one row to the
                // next.
                string accountID = "";
                string organizationID = "";
                string userID = "";
                foreach (DataRow dr in accountData.Rows)
                {
                    if (dr.RowState == DataRowState.Added)
                    {
                        // The account key is read from the sequence first because the same value
                        // is needed as AccountID in every later insert for this row.
                        accountID = db.GetSqlResultToStr("SELECT SEQ_MST_ACCOUNT_ACCOUNTID.nextval FROM dual", null);
                        string strAdd = "INSERT INTO TP_MST_Account " +
                                        "(AccountId,AccountCode,AccountName,Remarks,ValueFlag,CreateUserID,UpdateUserID) VALUES " +
                                        "(:accountId,:accountCode,:accountName,:remarks,:valueFlag,:createUserID,:updateUserID)";
                        // New accounts always get ValueFlag "1", and both user columns are set to
                        // the caller's UserID.
                        OracleParameter[] paraAdd =
                            {
                                new OracleParameter(":accountId" , OracleDbType.Int32 , accountID , ParameterDirection.Input) ,
                                new OracleParameter(":accountCode" , OracleDbType.Varchar2 , dr["AccountCode"].ToString() , ParameterDirection.Input) ,
                                new OracleParameter(":accountName" , OracleDbType.NVarchar2 , dr["AccountName"].ToString() , ParameterDirection.Input) ,
                                new OracleParameter(":remarks" , OracleDbType.NVarchar2 , dr["Remarks"].ToString() , ParameterDirection.Input) ,
                                new OracleParameter(":valueFlag" , OracleDbType.Char , "1" , ParameterDirection.Input) ,
                                new OracleParameter(":createUserID" , OracleDbType.Int32 , sUserInfo.UserID , ParameterDirection.Input) ,
                                new OracleParameter(":updateUserID" , OracleDbType.Int32 , sUserInfo.UserID , ParameterDirection.Input)
                            };
                        db.ExecuteNonQuery(strAdd, paraAdd);

                        //创建账套时，把部门一并创建出来
                        organizationID = db.GetSqlResultToStr("SELECT SEQ_MST_ORGANIZATION_ID.nextval FROM dual", null);
                        string strSaveOrganization = "INSERT INTO TP_MST_Organization " +
                                                     "(OrganizationID,OrganizationCode,OrganizationName,OrganizationFullName,Address,AccountID,ValueFlag,CreateUserID,UpdateUserID,IsLeafNode) VALUES " +
                                                     "(:organizationID,:organizationCode,:organizationName,:organizationfullName,:address,:accountID,:valueFlag,:createUserID,:updateUserID,:isLeafNode)";
                        // Convert.ToInt32 on the sequence text throws once the sequence passes
                        // 2147483647. That exception reaches the catch, and the whole batch is
                        // rolled back.
                        OracleParameter[] paraSaveOrganization =
                            {
                                new OracleParameter(":organizationID" , Convert.ToInt32(organizationID)) ,
                                new OracleParameter(":organizationCode" , "001") , 
                                 new OracleParameter(":organizationName" , dr["AccountName"].ToString()) ,
                                new OracleParameter(":organizationfullName" ,dr["AccountName"].ToString()) ,

                                new OracleParameter(":address" , "-") ,
                                new OracleParameter(":accountID" , Convert.ToInt32(accountID)) ,
                                new OracleParameter(":valueFlag" , "1") ,
                                new OracleParameter(":createUserID" , sUserInfo.UserID) ,
                                new OracleParameter(":updateUserID" , sUserInfo.UserID),
                                new OracleParameter(":isLeafNode" , "0")

                            };
                        db.ExecuteNonQuery(strSaveOrganization, paraSaveOrganization);
                        //创建部门

                        var neworganizationID = db.GetSqlResultToStr("SELECT SEQ_MST_ORGANIZATION_ID.nextval FROM dual", null);
                        string strSaveOrganization1 = "INSERT INTO TP_MST_Organization " +
                                                     "(OrganizationID,OrganizationCode,OrganizationName,OrganizationFullName,Address,AccountID,ValueFlag,CreateUserID,UpdateUserID,IsLeafNode) VALUES " +
                                                     "(:organizationID,:organizationCode,:organizationName,:organizationfullName,:address,:accountID,:valueFlag,:createUserID,:updateUserID,:isLeafNode)";
                        OracleParameter[] paraSaveOrganization1 =
                            {
                                new OracleParameter(":organizationID" , Convert.ToInt32(neworganizationID)) ,
                                new OracleParameter(":organizationCode" , "001001") , 
                                 new OracleParameter(":organizationName" , dr["AccountName"].ToString()) ,
                                new OracleParameter(":organizationfullName" ,dr["AccountName"].ToString()+"→"+dr["AccountName"].ToString()) ,

                                new OracleParameter(":address" , "-") ,
                                new OracleParameter(":accountID" , Convert.ToInt32(accountID)) ,
                                new OracleParameter(":valueFlag" , "1") ,
                                new OracleParameter(":createUserID" , sUserInfo.UserID) ,
                                new OracleParameter(":updateUserID" , sUserInfo.UserID),
                                new OracleParameter(":isLeafNode" , "1")

                            };
                        db.ExecuteNonQuery(strSaveOrganization1, paraSaveOrganization1);

                        //创建账套时，创建一个管理员用户
                        userID = db.GetSqlResultToStr("SELECT SEQ_MST_USER_USERID.nextval FROM dual", null);
                        string strSaveUser = "INSERT INTO TP_MST_User " +
                                             "(UserID,UserCode,UserName,Password,OrganizationID,AccountID,AccountCode,ValueFlag,CreateUserID,UpdateUserID,CanSmartLogin,CanPCLogin,IsWorker) VALUES " +
                                             "(:userID,:userCode,:UserName,:Password,:organizationID,:accountID,:accountCode,:valueFlag,:createUserID,:updateUserID,'0','1','0')";
                        OracleParameter[] paraSaveUser =
                            {
                                new OracleParameter(":userID" , Convert.ToInt32(userID)) ,
                                new OracleParameter(":userCode" , "admin") ,
                                new OracleParameter(":UserName" , "系统管理员") ,
                                new OracleParameter(":Password" , defaultPassword) ,
                                new OracleParameter(":organizationID" , Convert.ToInt32(organizationID)) ,
                                new OracleParameter(":accountID" , Convert.ToInt32(accountID)) ,
                                new OracleParameter(":accountCode" , dr["AccountCode"].ToString()) ,
                                new OracleParameter(":valueFlag" , "1") ,
                                new OracleParameter(":createUserID" , sUserInfo.UserID) ,
                                new OracleParameter(":updateUserID" , sUserInfo.UserID)
                            };
                        db.ExecuteNonQuery(strSaveUser, paraSaveUser);


                        #region  将默认初始参数写入账套

                        //系统参数
                        string strSaveSystemSetting = "INSERT INTO TP_MST_SYSTEMSETTING " +
                                                      "(SETTINGCODE,SETTINGNAME,CATEGORYNAME,SETTINGVALUE,"
                                                      + "SETTINGDEFAULTVALUES,ACCOUNTID,REMARKS,TOOLTIP,EDITFLAG,UPDATEUSERID) SELECT "
                                                      + "SETTINGCODE,SETTINGNAME,CATEGORYNAME,SETTINGDEFAULTVALUES,"
                                                      + "SETTINGDEFAULTVALUES,:accountID,"
                                  + "REMARKS,TOOLTIP,EDITFLAG,:updateUserID FROM TP_MST_SystemSetting  "
                                  + "WHERE AccountID = :systemaccountID";

                        var paraSystemSetting = new OracleParameter[] {new OracleParameter(":accountID", Convert.ToInt32(accountID)), 
                            new OracleParameter(":updateUserID",sUserInfo.UserID), 
                        new OracleParameter(":systemaccountID",sUserInfo.AccountID)};
                        db.ExecuteNonQuery(strSaveSystemSetting, paraSystemSetting);

                        //系统日期数
                        string strSystemDate = "INSERT INTO TP_MST_SYSTEMDATE "
                                              + "(SYSTEMDATETYPE,DATEVALUE,REMARKS,ACCOUNTID,UPDATEUSERID) "
                                              + "SELECT SYSTEMDATETYPE,TRUNC(sysdate),REMARKS,:accountid,"
                                             + ":UPDATEUSERID FROM TP_MST_SYSTEMDATE WHERE AccountID = :sysaccountid";
                        var paraSystemData = new OracleParameter[] { new OracleParameter(":accountid", Convert.ToInt32(accountID)), new OracleParameter(":UPDATEUSERID",sUserInfo.UserID), 
                        new OracleParameter(":sysaccountid",sUserInfo.AccountID)};
                        db.ExecuteNonQuery(strSystemDate, paraSystemData);


                        //为账套生成对应的产品分类
                        string strKind1 = "INSERT INTO TP_MST_GoodsType (GOODSTYPECODE,GOODSTYPENAME,GOODSTYPEFULLNAME,ISLEAFNODE,REMARKS,ACCOUNTID,VALUEFLAG,CREATEUSERID,UPDATEUSERID) " +
                       " VALUES( '001','产品类别','产品类别','0',null,:accountid,'1',:createUserid,:updateUserid)";

                        var paraKind1 = new OracleParameter[] { new OracleParameter(":accountid", Convert.ToInt32(accountID)),
                            new OracleParameter(":createUserid",sUserInfo.UserID),
                             new OracleParameter(":updateUserid",sUserInfo.UserID)
                        };
                        db.ExecuteNonQuery(strKind1, paraKind1);


                        string strKind2 = "INSERT INTO TP_MST_GoodsType (GOODSTYPECODE,GOODSTYPENAME,GOODSTYPEFULLNAME,ISLEAFNODE,REMARKS,ACCOUNTID,VALUEFLAG,CREATEUSERID,UPDATEUSERID) " +
                       " VALUES( '001001','大件','产品类别→大件','1',null,:accountid,'1',:createUserid,:updateUserid)";

                        var paraKind2 = new OracleParameter[] { new OracleParameter(":accountid", Convert.ToInt32(accountID)),
                            new OracleParameter(":createUserid",sUserInfo.UserID),
                             new OracleParameter(":updateUserid",sUserInfo.UserID)
                        };
                        db.ExecuteNonQuery(strKind2, paraKind2);


                        string strKind3 = "INSERT INTO TP_MST_GoodsType (GOODSTYPECODE,GOODSTYPENAME,GOODSTYPEFULLNAME,ISLEAFNODE,REMARKS,ACCOUNTID,VALUEFLAG,CREATEUSERID,UPDATEUSERID) " +
                       " VALUES( '001002','小件','产品类别→小件','1',null,:accountid,'1',:createUserid,:updateUserid)";

                        var paraKind3 = new OracleParameter[] { new OracleParameter(":accountid", Convert.ToInt32(accountID)),
                            new OracleParameter(":createUserid",sUserInfo.UserID),
                             new OracleParameter(":updateUserid",sUserInfo.UserID)
                        };
                        db.ExecuteNonQuery(strKind3, paraKind3);


                        //写入初始化等级到账套下的名称表
                        string strSaveLevelName = "INSERT INTO TP_MST_GoodsLevel (GoodsLevelName,"
                                              + "GoodsLevelTypeID,IsSemiFinishedEx,SFEDisplayNo,IsFinishedEx,"
                                              + "FEDisplayNo,IsFinished,IsScrapped,CanDisable,Remarks,AccountID,"
                                              + "ValueFlag,CreateUserID,UpdateUserID)  SELECT GoodsLevelTypeName,GoodsLevelTypeID,"
                                              + "IsSemiFinishedEx,SFEDisplayNo,IsFinishedEx,FEDisplayNo,IsFinished,"
                                              + "IsScrapped,CanDisable,Remarks,:accountID,'1',:createUserid,:updateUserid FROM TP_SYS_GoodsLevelType";

                        var paraSaveLevelName = new OracleParameter[] { new OracleParameter(":accountID", Convert.ToInt32(accountID)),
                            new OracleParameter(":createUserid",sUserInfo.UserID),
                             new OracleParameter(":updateUserid",sUserInfo.UserID)
                        };
                        db.ExecuteNonQuery(strSaveLevelName, paraSaveLevelName);

                        //付款方式 报销
                        string strBg = @"insert into TB_MST_SETTLEMENTTYPE
                              (SETTLEMENTTYPENAME,
                               ISCURRENCYSETTLEMENT,
                               REMARKS,
                               ACCOUNTID,
                               VALUEFLAG,
                               CREATEUSERID,
                               UPDATEUSERID,
                               SUBJECTID)
                            values
                              ('(报销)', '0', '报销平账时用', :ACCOUNTID, '9', :createUserid, :createUserid, null)";

                        var paraBg = new OracleParameter[] { new OracleParameter(":ACCOUNTID", Convert.ToInt32(accountID)),
                            new OracleParameter(":createUserid",sUserInfo.UserID)
                        };
                        db.ExecuteNonQuery(strBg, paraBg);

                        #endregion

                    }
                    else if (dr.RowState == DataRowState.Modified)
                    {
                        // AccountCode is not in the SET list, so an edited row keeps its stored
                        // code even though the check pass tested it. ValueFlag is taken from the
                        // row here, not fixed as it is for new accounts.
                        string strUpdate = "UPDATE TP_MST_Account SET " +
                                            " AccountName = :accountName, Remarks = :remarks, ValueFlag = :valueFlag, UpdateUserID = :updateUserID WHERE AccountID = :accountID";
                        OracleParameter[] paraUpdate =
                            {
                                new OracleParameter(":accountName" , dr["AccountName"].ToString()) ,
                                new OracleParameter(":remarks" , dr["Remarks"].ToString()) ,
                                new OracleParameter(":valueFlag" , dr["ValueFlag"].ToString()) ,
                                new OracleParameter(":updateUserID" , sUserInfo.UserID) ,
                                new OracleParameter(":accountID" , dr["AccountID"].ToString())
                            };
                        db.ExecuteNonQuery(strUpdate, paraUpdate);
                    }
                }
                // Commit runs only after every row has been written, so all accounts in the batch
                // and their dependent rows are saved together.
                db.Commit();
                db.Disconnect();
                return rUUID;
            }
            catch (Exception ex)
            {
                // Rollback is tried only while the connection is open. The exception is then
                // thrown again, so callers see the failure rather than a result code.
                if (db.ConnState == ConnectionState.Open)
                {
                    db.Rollback();
                    db.Disconnect();
                }
                throw ex;
            }
            finally
            {
                // Closes a connection still left open on any exit path. After the explicit
                // Disconnect calls above, this check finds it already closed.
                if (db.ConnState == ConnectionState.Open)
                    db.Disconnect();
            }
        }

        /// <summary>
        /// Inserts a report procedure header for the caller's account. When dsSourse is given, it
        /// also adds one child row per row of the first table and of the second table. The method
        /// returns the total number of rows affected by all inserts; 0 means the work was rolled
        /// back, either because nothing was inserted or because an error occurred.
        /// </summary>
        public static int AddRptProcedure(RptProcedureEntity rptProcedureEntity,
                                          DataSet dsSourse, SUserInfo userInfo)
        {
            // Adds up the affected-row counts of every insert. For a header with two rows in
            // Tables[0] and three in Tables[1], each inserting one row, i ends at 1 + 2 + 3 = 6.
            int i = 0;
            IDBTransaction db = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                db.Connect();
                System.Text.StringBuilder sbSql = new System.Text.StringBuilder();
                sbSql.Clear();
                // The header key is read from its sequence first because the child rows in both
                // tables refer to it.
                sbSql.Append("select SEQ_MST_RPTPROCEDURE_ID.NEXTVAL from dual");
                var rptProcedureId = Convert.ToInt32(db.GetSqlResultToStr(sbSql.ToString(), null));

                sbSql.Clear();
                sbSql.Append(@"Insert into TP_MST_RptProcedure
                               (RptProcedureID,RptProcedureCode,RptProcedureName,RptProcedureType,
                               AccountID,
                               CreateUserID,UpdateUserID,displayno)
                               Values
                               (:RptProcedureID,:RptProcedureCode,:RptProcedureName,
                               :RptProcedureType,:AccountID,                               
                               :CreateUserID,:UpdateUserID,:displayno)");
                // AccountID and both user ids come from userInfo. The entity supplies only the
                // code, name, type and display number.
                OracleParameter[] paras1 ={
                    new OracleParameter(":RptProcedureID", OracleDbType.Int32, rptProcedureId, ParameterDirection.Input) ,
                    new OracleParameter(":RptProcedureCode", OracleDbType.NVarchar2, 
                    rptProcedureEntity.RptProcedureCode, ParameterDirection.Input) ,
                    new OracleParameter(":RptProcedureName", OracleDbType.NVarchar2, 
                     rptProcedureEntity.RptProcedureName, ParameterDirection.Input) ,
                    new OracleParameter(":RptProcedureType", OracleDbType.NVarchar2, 
                     rptProcedureEntity.RptProcedureTpye, ParameterDirection.Input) ,
                    new OracleParameter(":AccountID", OracleDbType.Int32, 
                     userInfo.AccountID, ParameterDirection.Input) ,
                     new OracleParameter(":CreateUserID", OracleDbType.Int32, 
                     userInfo.UserID, ParameterDirection.Input) ,
                      new OracleParameter(":UpdateUserID", OracleDbType.Int32, 
                      userInfo.UserID, ParameterDirection.Input),
                      new OracleParameter(":displayno", OracleDbType.Int32, 
                      rptProcedureEntity.DisplayNo, ParameterDirection.Input)
                 };

                i = db.ExecuteNonQuery(sbSql.ToString(), paras1);

                // When dsSourse is null, only the header is inserted. When it is not null, both
                // Tables[0] and Tables[1] must exist; a missing table throws, and the catch turns
                // that into a rollback and a return of 0.
                if (dsSourse != null)
                {
                    DataTable procedures = dsSourse.Tables[0];
                    foreach (DataRow procedure in procedures.Rows)
                    {
                        sbSql.Clear();
                        sbSql.Append("select SEQ_MST_RPTSPROCEDURE_ID.NEXTVAL from dual");
                        // Each child row reads a fresh sequence value, which costs one extra query
                        // per row.
                        var rptSProcedureId = Convert.ToInt32(db.GetSqlResultToStr(sbSql.ToString(), null));

                        sbSql.Clear();
                        sbSql.Append(@"Insert into TP_MST_RptSProcedure
                               (RptSProcedureID,ProcedureID,
                                ProcedureCode,ProcedureName,
                               RptProcedureID,
                               CreateUserID)
                               Values
                               (:RptSProcedureID,:ProcedureID,:ProcedureCode,
                               :ProcedureName,:RptProcedureID,:CreateUserID)");

                        // Column values are passed as objects straight from the source row, so a
                        // DBNull in the DataSet is passed on unchanged.
                        OracleParameter[] paras2 ={
                        new OracleParameter(":RptSProcedureID", OracleDbType.Int32, rptSProcedureId, ParameterDirection.Input) ,
                        new OracleParameter(":ProcedureID", OracleDbType.Int32, 
                        procedure["ProcedureID"], ParameterDirection.Input) ,
                        new OracleParameter(":ProcedureCode", OracleDbType.NVarchar2, 
                         procedure["ProcedureCode"], ParameterDirection.Input) ,
                        new OracleParameter(":ProcedureName", OracleDbType.NVarchar2, 
                         procedure["ProcedureName"], ParameterDirection.Input) ,
                        new OracleParameter(":RptProcedureID", OracleDbType.Int32, 
                         rptProcedureId, ParameterDirection.Input) ,
                         new OracleParameter(":CreateUserID", OracleDbType.Int32, 
                         userInfo.UserID, ParameterDirection.Input)
                    };
                        i += db.ExecuteNonQuery(sbSql.ToString(), paras2);
                    }
                }
                if (dsSourse != null)
                {
                    DataTable procedures = dsSourse.Tables[1];
                    foreach (DataRow procedure in procedures.Rows)
                    {
                        sbSql.Clear();
                        sbSql.Append("select SEQ_MST_RPTTPROCEDURE_ID.NEXTVAL from dual");
                        // Rows of the second table take keys from their own sequence,
                        // SEQ_MST_RPTTPROCEDURE_ID, although the local variable reuses the name
                        // from the first loop.
                        var rptSProcedureId = Convert.ToInt32(db.GetSqlResultToStr(sbSql.ToString(), null));

                        sbSql.Clear();
                        sbSql.Append(@"Insert into TP_MST_RptTProcedure
                               (RptTProcedureID,ProcedureID,
                                ProcedureCode,ProcedureName,
                               RptProcedureID,
                               CreateUserID)
                               Values
                               (:RptTProcedureID,:ProcedureID,:ProcedureCode,
                               :ProcedureName,:RptProcedureID,:CreateUserID)");

                        OracleParameter[] paras2 ={
                        new OracleParameter(":RptTProcedureID", OracleDbType.Int32, rptSProcedureId, ParameterDirection.Input) ,
                        new OracleParameter(":ProcedureID", OracleDbType.Int32, 
                        procedure["ProcedureID"], ParameterDirection.Input) ,
                        new OracleParameter(":ProcedureCode", OracleDbType.NVarchar2, 
                         procedure["ProcedureCode"], ParameterDirection.Input) ,
                        new OracleParameter(":ProcedureName", OracleDbType.NVarchar2, 
                         procedure["ProcedureName"], ParameterDirection.Input) ,
                        new OracleParameter(":RptProcedureID", OracleDbType.Int32, 
                         rptProcedureId, ParameterDirection.Input) ,
                         new OracleParameter(":CreateUserID", OracleDbType.Int32, 
                         userInfo.UserID, ParameterDirection.Input)
                    };
                        i += db.ExecuteNonQuery(sbSql.ToString(), paras2);
                    }
                }
                // A total of 0 means not even the header insert reported a row, so the work is
                // rolled back instead of committed.
                if (i == 0)
                {
                    db.Rollback();
                    db.Disconnect();
                }
                else
                {
                    db.Commit();
                    db.Disconnect();
                }
                return i;
            }
            catch
            {
                // On an error with an open connection, the work is rolled back and no exception
                // reaches the caller. The caller sees 0, as for any save that is rolled back.
                i = 0;
                if (db.ConnState == ConnectionState.Open)
                {
                    db.Rollback();
                    db.Disconnect();
                    return i;
                }
            }
            finally
            {
                if (db.ConnState == ConnectionState.Open)
                    db.Disconnect();
            }
            // Reached when the catch ran while the connection was not open. Since i was set to 0
            // there, the caller gets 0 and no exception.
            return i;
        }
    }
}
