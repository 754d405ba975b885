/*
 * Writes organization and user records to an Oracle database. Each public method opens its own
 * IDBTransaction from ClsDbFactory and runs its commands through it. A method commits once its
 * statements have run, and rolls back in its catch or finally block when an exception leaves the
 * connection open. SaveOrganization either updates an organization or inserts a child under a
 * parent, then rebuilds the leaf flag and the arrow-joined full name of every organization in the
 * account. AddUserInfo and EditUserInfo validate the target organization, write the TP_MST_User
 * row and rewrite its job rows. AddUserStaff applies a DataTable's pending row changes to
 * TP_MST_UserStaff, and UnlockUserStatus clears a login lock.
 */
using System;
using System.Data;
using Brisalin.IBOSS.PRD.Basics.DataAccess;
using Brisalin.IBOSS.PRD.Basics.Library;
using Brisalin.IBOSS.PRD.WCF.DataModels;
using Oracle.DataAccess.Client;
using Brisalin.IBOSS.PRD.Service.DataModels;

namespace Brisalin.IBOSS.PRD.Service.SystemModuleLogic
{
    public partial class SystemModuleDAL
    {
        #region 组织机构

        /// <summary>
        /// 保存组织机构
        /// </summary>
        /// <param name="organization">组织机构对象</param>
        /// <returns>更新笔数</returns>
        public static int SaveOrganization(OrganizationEntity organization)
        {
            // Stays 0 for a null entity and for every refused insert (missing or inactive parent,
            // depth limit, sibling limit), so 0 covers all of these as well as an update that
            // matched no row.
            int iRet = 0;

            if (organization == null)
            {
                return iRet;
            }

            // The transaction object is created before the try so that the catch and finally
            // blocks can inspect its connection state.
            IDBTransaction iDbTrans = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                iDbTrans.Connect();

                string detailSql;
                // A positive OrganizationID selects the update path; zero or a negative value
                // selects insertion of a new child under ParentOrganizationID.
                if (organization.OrganizationID > 0)
                {
                    #region 修改机构
                    //修改机构判断是否有变化
                    if (organization.ValueFlag == 0)
                    {
                        // These three checks run only when the save sets ValueFlag to 0, refusing
                        // it while active descendants (-5), active staff (-53) or active users
                        // (-8) remain, in that order. Codes grow three characters per level, so
                        // any longer active code with this code as prefix is in the subtree: for
                        // 001002, row 001002005 matches but 001002 itself does not.
                        string sOrgSql = "SELECT OrganizationCode "
                        + " FROM TP_MST_Organization  WHERE OrganizationCode LIKE :OrganizationCode || '%' "
                        + " AND LENGTH(OrganizationCode) >" + organization.OrganizationCode.Length
                        + " AND ValueFlag = 1 AND AccountID =:AccountID";
                        IDataParameter[] ParametersOrgSql = {
                            new OracleParameter(":OrganizationCode", organization.OrganizationCode),
                            new OracleParameter(":AccountID", organization.in_AccountID)
                    };

                        DataSet dsOrgSql = iDbTrans.GetSqlResultToDs(sOrgSql, ParametersOrgSql);
                        if (dsOrgSql != null && dsOrgSql.Tables.Count > 0 && dsOrgSql.Tables[0].Rows.Count > 0)
                        {
                            // Returning here leaves the transaction uncommitted and the finally
                            // block rolls it back, which discards nothing because no write has
                            // happened yet.
                            return -5;
                        }

                        //判断部门下有无员工
                        string sStaffSql = "SELECT STAFFID FROM TP_HR_STAFF WHERE OrganizationID =:OrganizationID "
                           + " AND ValueFlag = 1";
                        IDataParameter[] ParametersStaffSql = {
                            new OracleParameter(":OrganizationID",organization.OrganizationID)
                        };

                        DataSet dsStaffSql = iDbTrans.GetSqlResultToDs(sStaffSql, ParametersStaffSql);
                        if (dsStaffSql != null && dsStaffSql.Tables.Count > 0 && dsStaffSql.Tables[0].Rows.Count > 0)
                        {
                            return -53;
                        }

                        //判断部门下有无用户
                        string sUserSql = "SELECT UserID FROM TP_MST_User WHERE OrganizationID =:OrganizationID "
                           + " AND ValueFlag = 1";
                        IDataParameter[] ParametersUserSql = {
                            new OracleParameter(":OrganizationID",organization.OrganizationID)
                        };

                        DataSet dsUserSql = iDbTrans.GetSqlResultToDs(sUserSql, ParametersUserSql);
                        if (dsUserSql != null && dsUserSql.Tables.Count > 0 && dsUserSql.Tables[0].Rows.Count > 0)
                        {
                            return -8;
                        }
                    }
                    

                    // Rewrites every editable column, including OrganizationCode and ValueFlag;
                    // the OrganizationFullName written here is replaced afterwards by the
                    // full-path rebuild below.
                    detailSql = "UPDATE TP_MST_Organization SET OrganizationCode = :organizationCode,"
                        + "OrganizationName = :organizationName,"
                        + "OrganizationFullName = :organizationFullName,"
                        + "Leader = :leader,"
                        + "LetterMarket = :letterMarket,"
                        + "Telephone = :telephone,"
                        + "Address = :address,"
                        + "AccountID = :accountID,"
                        + "UpdateUserID =" + organization.in_UserID + ",ValueFlag=" + organization.ValueFlag + ",remarks=:remarks"
                        + " WHERE OrganizationID = :organizationID";

                    IDataParameter[] parametersDetailSql = {
                                                                new OracleParameter(":organizationCode",organization.OrganizationCode),
                                                                new OracleParameter(":organizationName",organization.OrganizationName),
                                                                new OracleParameter(":organizationFullName",organization.OrganizationFullName),
                                                                new OracleParameter(":leader",organization.Leader),
                                                                new OracleParameter(":letterMarket",organization.LetterMarket),
                                                                new OracleParameter(":telephone",organization.Telephone),
                                                                new OracleParameter(":address",organization.Address),
                                                                new OracleParameter(":accountID",organization.in_AccountID),
                                                                new OracleParameter(":remarks",organization.Remarks),
                                                                new OracleParameter(":organizationID",organization.OrganizationID)
                                                          };
                    #endregion
                    // iRet becomes the number of rows updated, 1 for an existing ID and 0 if no
                    // row has it, and is what the method returns on success.
                    iRet = iDbTrans.ExecuteNonQuery(detailSql, parametersDetailSql);
                }
                else
                {
                    //先判断新增的机构是否父节点是无效状态，如果是无效状态那么不允许新增子节点
                    string sOrgValue = "SELECT ValueFlag FROM TP_MST_Organization WHERE OrganizationID = " + organization.ParentOrganizationID;
                    // The parent's ValueFlag is read first; a missing parent row, an empty value
                    // or a flag of 0 all leave isValue false, and the insert is refused with 0.
                    DataSet dsOrgValue = iDbTrans.GetSqlResultToDs(sOrgValue, null);
                    bool isValue = false;

                    if (dsOrgValue.Tables[0].Rows.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(dsOrgValue.Tables[0].Rows[0][0] + ""))
                        {
                            // Any nonzero integer counts as active, e.g. 1 gives true and 0 gives
                            // false.
                            isValue = Convert.ToBoolean(Convert.ToInt32(dsOrgValue.Tables[0].Rows[0][0]));
                        }
                    }

                    if (isValue == false)
                    {
                        return iRet;
                    }

                    #region 级数添加判断
                    // Each level adds three characters to a code, so a parent code of length 21 is
                    // already at level 7 (21 / 3 = 7) and may not receive children, while a code
                    // of length 18 (level 6) still may.
                    if (7 <= organization.ParentOrganizationCode.Length / 3)
                    {//大于第七级进行判断
                        return iRet;
                    }

                    // Refuses the insert when GetOrgLevelMax reports 999 or more for the parent
                    // code in this account; the generated child suffix below is three digits wide.
                    if (999 <= GetOrgLevelMax(iDbTrans, organization.ParentOrganizationCode, organization.in_AccountID.ToString()))
                    {//同级机构数达到上限
                        return iRet;
                    }
                    #endregion

                    #region 物理添加
                    //物理添加
                    detailSql = "INSERT INTO TP_MST_Organization (OrganizationCode,OrganizationName,OrganizationFullName,Leader,LetterMarket,Telephone,Address,AccountID,ValueFlag,Remarks,CreateUserID,UpdateUserID,ISLEAFNODE) "
                        + "VALUES (:OrganizationCode,:organizationName,:organizationFullName,:leader,:letterMarket,:telephone,:address,:accountID,:valueFlag,:remarks,:createUserID,:updateUserID,1)";
                    //判断父节点下有没有子机构用parentcode+
                    string sOrgSql = "";
                    // The parent's code is reloaded by ID within the account rather than taken
                    // from ParentOrganizationCode, and becomes the prefix of the new code.
                    string sOrgPaths = "SELECT  OrganizationCode FROM TP_MST_Organization WHERE OrganizationID = " + organization.ParentOrganizationID + " and AccountID = " + organization.in_AccountID;
                    DataSet dsOrgPaths = iDbTrans.GetSqlResultToDs(sOrgPaths, null);

                    if (dsOrgPaths != null && dsOrgPaths.Tables[0].Rows.Count > 0)
                    {
                        sOrgSql = dsOrgPaths.Tables[0].Rows[0]["OrganizationCode"].ToString();
                    }

                    // Finds the largest direct child code: same prefix as the parent and exactly
                    // three characters longer, so grandchildren are excluded. Because sibling
                    // codes have equal length and zero-padded digits, the string MAX is also the
                    // numerically largest.
                    string sOrgUseful = "select  Max(OrganizationCode) from TP_MST_Organization  where OrganizationCode like :parentCode || '%'"
                                        + "and length(OrganizationCode) = length(:parentCodeLength)+3" + "and AccountID = " + organization.in_AccountID;
                    // Both binds carry the parent code, one for the prefix match and one for the
                    // length comparison.
                    IDataParameter[] parametersOrgUseful = {
                                                                new OracleParameter(":parentCode",sOrgSql),
                                                                new OracleParameter(":parentCodeLength",sOrgSql)
                                                           };
                    DataSet dsOrgUseful = iDbTrans.GetSqlResultToDs(sOrgUseful, parametersOrgUseful);
                    string sorgdate = "";
                    if (dsOrgUseful != null && dsOrgUseful.Tables[0].Rows.Count > 0)
                    {
                        // MAX over no matching rows still returns one row holding NULL, and
                        // DBNull.ToString gives an empty string, so the check below treats that as
                        // "no children yet".
                        sorgdate = dsOrgUseful.Tables[0].Rows[0][0].ToString();
                    }
                    if (sorgdate == "")
                    {
                        // The first child gets suffix 001, e.g. parent 001002 gives 001002001.
                        sorgdate += sOrgSql + "001";
                    }
                    else
                    {
                        string as1 = "";
                        // Increments the last three digits and re-pads them: max child 001002007
                        // gives 7 + 1 = 8, then "0008", then "008", so the new code is 001002008.
                        as1 = Convert.ToString(Convert.ToInt32(sorgdate.Substring(sorgdate.Length - 3)) + 1);
                        sorgdate = "000" + as1;
                        sorgdate = sOrgSql + sorgdate.Substring(sorgdate.Length - 3);
                    }
                    // OrganizationFullName is bound to OrganizationName here, not to the entity's
                    // full name; the rebuild below sets the real path. ISLEAFNODE is inserted as 1
                    // for the same reason.
                    IDataParameter[] parametersDetailSql = {
                                                                new OracleParameter(":OrganizationCode",sorgdate),
                                                                new OracleParameter(":organizationName",organization.OrganizationName),
                                                                new OracleParameter(":organizationFullName",organization.OrganizationName),
                                                                new OracleParameter(":leader",organization.Leader),
                                                                new OracleParameter(":letterMarket",organization.LetterMarket),
                                                                new OracleParameter(":telephone",organization.Telephone),
                                                                new OracleParameter(":address",organization.Address),
                                                                new OracleParameter(":accountID",organization.in_AccountID),
                                                                new OracleParameter(":valueFlag",organization.ValueFlag),
                                                                new OracleParameter(":remarks",organization.Remarks),
                                                                new OracleParameter(":createUserID",organization.in_UserID),
                                                                new OracleParameter(":updateUserID",organization.in_UserID)
                                                           };
                    #endregion
                    // iRet is the insert count, normally 1.
                    iRet = iDbTrans.ExecuteNonQuery(detailSql, parametersDetailSql);
                }

                //更新全路径和叶子节点对应内容
                string updatePaths = "select t.organizationid from tp_mst_organization t where t.accountid = " + organization.in_AccountID + " order by t.organizationcode";
                // After either path, every organization in the account, active or not, is
                // revisited in code order. These updates share the transaction, so they see the
                // uncommitted row just written and are undone together with it on failure.
                DataTable dtOrgids = iDbTrans.GetSqlResultToDt(updatePaths, null);
                if (dtOrgids != null && dtOrgids.Rows.Count > 0)
                {
                    foreach (DataRow dro in dtOrgids.Rows)
                    {
                        // ISLEAFNODE becomes '1' when exactly one active row in the account has a
                        // code starting with this code, which for an active organization means it
                        // has no active descendants. The full name joins the names of all rows
                        // whose code is a prefix of this one, in code order with '→' and
                        // regardless of ValueFlag, e.g. 001 HQ, 001002 Plant, 001002003 Line A
                        // gives "HQ→Plant→Line A".
                        updatePaths = "UPDATE tp_mst_organization t"
                                        + "\nSET t.isleafnode ="
                                        + "\n(SELECT decode(COUNT(tlf.organizationid),1,'1','0') FROM tp_mst_organization tlf WHERE t.accountid = tlf.accountid AND tlf.valueflag = '1' AND INSTR(tlf.organizationcode,t.organizationcode)=1 ),"
                                        + "\nt.organizationfullname ="
                                        + "\n(SELECT listagg(to_char(tfn.organizationname),'→') within GROUP (ORDER BY tfn.organizationcode) FROM tp_mst_organization tfn WHERE t.accountid = tfn.accountid AND INSTR(t.organizationcode,tfn.organizationcode)=1 )"
                                        + "\nWHERE t.organizationid = :organizationid";

                        IDataParameter[] parametersPath = {
                                                              new OracleParameter(":organizationid",dro["organizationid"])
                                                          };

                        // Row counts from the rebuild are discarded; the method still returns only
                        // the count from the main update or insert.
                        iDbTrans.ExecuteNonQuery(updatePaths, parametersPath);
                    }
                }

                // Commit comes only after the rebuild, so a failure in any step keeps neither the
                // organization write nor the path changes.
                iDbTrans.Commit();
                iDbTrans.Disconnect();

            }
            catch (Exception ex)
            {
                // On failure the transaction is rolled back if the connection is still open, and
                // the exception is rethrown to the caller.
                if (iDbTrans.ConnState == ConnectionState.Open)
                {
                    iDbTrans.Rollback();
                    iDbTrans.Disconnect();
                }
                throw ex;
            }
            finally
            {
                // Covers the early returns inside the try, which never reach Commit.
                if (iDbTrans.ConnState == ConnectionState.Open)
                {
                    iDbTrans.Rollback();
                    iDbTrans.Disconnect();

                }
            }

            return iRet;
        }
        #endregion

        #region Sys_009 设置使用者


        /// <summary>
        /// 添加使用者
        /// </summary>
        /// <param name="userInfo">使用者信息</param>  
        /// <returns>使用者ID</returns>
        public static int AddUserInfo(SUserEntity userInfo,SUserInfo sUserInfo)
        {
            // Returns 0 for a null entity, -1 when the organization ID matches no row, -2 when the
            // organization's code is three characters long (a first-level organization), otherwise
            // the new user's ID.
            int iRet = 0;
            if (userInfo == null)
            {
                return iRet;
            }

            IDBTransaction iDbTrans = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            // Connect runs before the try block, so a connection failure propagates without
            // entering the catch or finally blocks.
            iDbTrans.Connect();
            try 
            {
                //判断传入的机构是否为叶子机构
                #region 判断部门类型的
                string sOrgLeafSql = "SELECT OrganizationCode FROM TP_MST_Organization WHERE OrganizationID = :organizationID";
                IDataParameter[] ParametersOrgLeafSql = {
                        new OracleParameter(":organizationID",userInfo.OrganizationID)
                };
                DataSet dsOrgLeafSql = iDbTrans.GetSqlResultToDs(sOrgLeafSql, ParametersOrgLeafSql);
                if (dsOrgLeafSql.Tables[0].Rows.Count != 0)
                {
                    // A code of length 3 is a first-level organization, and a user may not be
                    // attached to one.
                    if (dsOrgLeafSql.Tables[0].Rows[0][0].ToString().Length == 3)
                    {
                        return -2;
                    }
                }
                else
                {
                    // The organization ID does not exist; the finally block rolls back the
                    // still-empty transaction.
                    return -1;
                }
                #endregion

                //獲取至新用戶ID
                string sUserIDNext = iDbTrans.GetSqlResultToStr("Select seq_mst_user_userid.nextval from dual", null);
                //新增使用者
                int iInsertUserCO = 0;
                // The ID was drawn from the sequence before the insert so the same value keys the
                // user row, its job rows and the copied rights. An Oracle sequence value is not
                // returned on rollback, so a failed save leaves a gap in user IDs.
                string sSql = "INSERT INTO TP_MST_User (UserID,UserCode,UserName,Password,OrganizationID,AccountID,AccountCode,ValueFlag,CreateUserID,UpdateUserID,CreateTime,UpdateTime,LimitMAC,LimitStartTime,LimitEndTime,CanSmartLogin,CanPCLogin,IsWorker,IsGroutingWorker,Remarks,ispublicbody,post,canloginprd,canloginmbc,BarcodePrinterID,PLCID) "
                            + "VALUES( :userID,:userCode,:UserName,:Password,:organizationID,:accountID,:accountCode,:valueFlag,:createUserID,:updateUserID,sysdate,sysdate,:LimitMAC,:LimitStartTime,:LimitEndTime,:CanSmartLogin,:CanPCLogin,:IsWorker,:IsGroutingWorker,:Remarks,:ispublicbody,:post,:canloginprd,:canloginmbc,:BarcodePrinterID,:PLCID)";
                // AccountID, AccountCode and the creator and updater IDs come from the calling
                // session's sUserInfo, not from the entity being saved.
                IDataParameter[] parameters = {
                    new OracleParameter(":userID", sUserIDNext),
                    new OracleParameter(":userCode", userInfo.UserCode),
                    new OracleParameter(":UserName", userInfo.UserName),
                    new OracleParameter(":Password", userInfo.Password),
                    new OracleParameter(":organizationID", userInfo.OrganizationID),
                    new OracleParameter(":accountID", sUserInfo.AccountID),
                    new OracleParameter(":accountCode", sUserInfo.AccountCode),
                    new OracleParameter(":valueFlag", userInfo.ValueFlag),
                    new OracleParameter(":createUserID", sUserInfo.UserID),
                    new OracleParameter(":updateUserID", sUserInfo.UserID),
                    new OracleParameter(":LimitMAC", userInfo.LimitMAC),
                    new OracleParameter(":LimitStartTime", userInfo.LimitStartTime),
                    new OracleParameter(":LimitEndTime", userInfo.LimitEndTime),
                    new OracleParameter(":CanSmartLogin", userInfo.CanSmartLogin),
                    new OracleParameter(":CanPCLogin", userInfo.CanPCLogin),
                    new OracleParameter(":IsWorker", userInfo.IsWorker),
                    new OracleParameter(":IsGroutingWorker", userInfo.IsGroutingWorker),
                    new OracleParameter(":Remarks", userInfo.Remarks),
                    new OracleParameter(":ispublicbody", userInfo.Ispublicbody),
                    new OracleParameter(":post", userInfo.PostID),
                    new OracleParameter(":canloginprd", userInfo.CanLoginPRD),
                    new OracleParameter(":canloginmbc", userInfo.CanLoginMBC),
                    new OracleParameter(":BarcodePrinterID", userInfo.BarcodePrinterID),
                    new OracleParameter(":PLCID", userInfo.PLCID)
                };                               
                
                iInsertUserCO = iDbTrans.ExecuteNonQuery(sSql, parameters);

                //添加职务
                int iInsertJobCO = 0;
                // Rows marked Deleted are skipped because their current values cannot be read, and
                // rows with a null JobsID are skipped too, so only actual job selections are
                // inserted.
                foreach (DataRow dr in userInfo.UserJobs.Rows)
                {
                    if (dr.RowState != DataRowState.Deleted)
                    {
                        if (dr["JobsID"]== System.DBNull.Value)
                            continue;

                        string sUserJobSql = @"Insert into TP_MST_UserJobs(UserID,JobsID,CreateUserID)
                            Values(:UserID,:JobsID,:CreateUserID)";
                        IDataParameter[] jobParameters ={
                                                     new OracleParameter(":UserID",sUserIDNext),
                                                     new OracleParameter(":JobsID",dr["JobsID"].ToString()),
                                                     new OracleParameter(":CreateUserID",sUserInfo.UserID)
                                                    };

                        // Each inserted job row is keyed by the new sequence ID, not by
                        // userInfo.UserID, which has another role below.
                        iInsertJobCO += iDbTrans.ExecuteNonQuery(sUserJobSql, jobParameters);
                     }
                }

                // The sequence string is converted once here; it is both the returned ID and the
                // target of the copies below.
                int insertuserid = Convert.ToInt32(sUserIDNext);
                // For a new user, a positive userInfo.UserID names an existing user whose function
                // rights and purviews are copied to the new one, each copied row stamped with the
                // session user as creator; zero or less copies nothing.
                if (userInfo.UserID > 0)
                {
                    //添加功能
                    IDataParameter[] syscopyparameters ={
                                                     new OracleParameter(":newuserid",insertuserid),
                                                     new OracleParameter(":oruserid",userInfo.UserID),
                                                     new OracleParameter(":createuserid",sUserInfo.UserID)
                                                    };
                    string systemcopy = @"insert into tp_mst_userright
  (userid, functioncode, createuserid)
select :newuserid, functioncode, :createuserid from tp_mst_userright ur
 where ur.userid = :oruserid";

                    // Both copy statements use the same three bind names, so one parameter array
                    // serves both.
                    iDbTrans.ExecuteNonQuery(systemcopy, syscopyparameters);
                    //添加而权限
                    string typecopy = @"insert into tp_mst_userpurview
  (userid, purviewid, purviewtype, createuserid)
select :newuserid, purviewid, purviewtype, :createuserid from tp_mst_userpurview up
 where up.userid = :oruserid";

                    iDbTrans.ExecuteNonQuery(typecopy, syscopyparameters);
                }
                // Commit follows the job rows and the copies, so the user is created together with
                // them or not at all.
                iDbTrans.Commit();
                iDbTrans.Disconnect();

                return insertuserid;
               
            }
            catch (Exception ex)
            {
                // No rollback here; the finally block does it while the connection is still open.
                throw ex;
            }
            finally 
            {
                if (iDbTrans.ConnState == ConnectionState.Open)
                {
                    iDbTrans.Rollback();
                    iDbTrans.Disconnect();

                }
            }
           
        }

        /// <summary>
        /// 添加授权工序
        /// </summary>
        /// <param name="UserId">授权工序集合</param>  
        /// <returns>操作成功数</returns>
        public static int AddUserStaff(int UserId,DataTable StaffTable,SUserInfo userInfo)
        {
            // Applies the pending changes in StaffTable to TP_MST_UserStaff for user UserId,
            // choosing the statement from each row's RowState. Unchanged rows are left alone, and
            // the return value is the sum of affected rows.
            IDBTransaction iDbTrans = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                iDbTrans.Connect();

                //已建立授权工序的員工授权
                int iRet = 0;
                foreach (DataRow dr in StaffTable.Rows)
                {
                    // Added rows without a StaffID are skipped; the row's UserJobsID is stored as
                    // UJobsID and the account comes from the session.
                    if (dr.RowState == DataRowState.Added)
                    {
                        if (dr["StaffID"] == System.DBNull.Value)
                            continue;
                        string staffInfoSql = @"Insert into TP_MST_UserStaff(UserID,UJobsID,StaffID,AccountID,CreateUserID,UpdateUserID)
                            Values(:UserID,:UJobsID,:StaffID,:AccountID,:CreateUserID,:UpdateUserID)";
                        IDataParameter[] parameters = {
                                                     new OracleParameter(":UserID",UserId),
                                                     new OracleParameter(":UJobsID",dr["UserJobsID"].ToString()),
                                                     new OracleParameter(":StaffID",dr["StaffID"].ToString()),
                                                     new OracleParameter(":AccountID",userInfo.AccountID),
                                                     new OracleParameter(":CreateUserID",userInfo.UserID),
                                                     new OracleParameter(":UpdateUserID",userInfo.UserID)};

                        iRet += iDbTrans.ExecuteNonQuery(staffInfoSql, parameters);
                    }
                    else if (dr.RowState == DataRowState.Deleted)
                    {
                        string sUserSql = "Delete from TP_MST_UserStaff Where UserStaffID=:UserStaffID";
                        // A Deleted row exposes only its original values, so its key must be read
                        // with DataRowVersion.Original; reading the current version would throw.
                        IDataParameter[] parameters ={
                                                     new OracleParameter(":UserStaffID",dr["InfoID",DataRowVersion.Original].ToString())
                                         };

                        iRet += iDbTrans.ExecuteNonQuery(sUserSql, parameters);
                    }
                    else if (dr.RowState == DataRowState.Modified)
                    {
                        // Modified rows update the link identified by the row's current InfoID and
                        // refresh UpdateTime with the database clock.
                        string sUserSql = @"Update TP_MST_UserStaff
                                              Set UJobsID=:UJobsID,
                                              StaffID=:StaffID,
                                              UpdateUserID=:UpdateUserID,
                                              UpdateTime=sysdate
                                              Where UserStaffID=:UserStaffID";
                        IDataParameter[] parameters = {
                                                     new OracleParameter(":UJobsID",dr["UserJobsId"].ToString()),
                                                     new OracleParameter(":StaffID",dr["StaffID"].ToString()),
                                                     new OracleParameter(":UpdateUserID",userInfo.UserID),
                                                     new OracleParameter(":UserStaffID",dr["InfoID"].ToString())
                                         };

                        iRet += iDbTrans.ExecuteNonQuery(sUserSql, parameters);
                    }
                }

                // All inserts, deletes and updates commit together; if any statement throws, the
                // finally block rolls every one of them back.
                iDbTrans.Commit();
                iDbTrans.Disconnect();

                return iRet;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (iDbTrans.ConnState == ConnectionState.Open)
                {
                    iDbTrans.Rollback();
                    iDbTrans.Disconnect();
                }
            }

        }

        /// <summary>
        /// 编辑使用者
        /// </summary>
        /// <param name="userInfo">使用者信息</param>  
        /// <returns>更新笔数</returns>
        public static int EditUserInfo(SUserEntity userInfo,SUserInfo sUserInfo)
        {
            // Uses the same organization checks and return codes as AddUserInfo, but commits
            // before returning them; nothing has been written at that point.
            int iRet = 0;
            if (userInfo == null)
            {
                return iRet;
            }

            IDBTransaction iDbTrans = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            iDbTrans.Connect();
            try
            {
                //判断传入的机构是否为叶子机构
                #region 判断部门类型的
                string sOrgLeafSql = "SELECT OrganizationCode FROM TP_MST_Organization WHERE OrganizationID = :organizationID";
                IDataParameter[] ParametersOrgLeafSql = {
                        new OracleParameter(":organizationID",userInfo.OrganizationID)
                };
                DataSet dsOrgLeafSql = iDbTrans.GetSqlResultToDs(sOrgLeafSql, ParametersOrgLeafSql);
                if (dsOrgLeafSql.Tables[0].Rows.Count != 0)
                {
                    if (dsOrgLeafSql.Tables[0].Rows[0][0].ToString().Length == 3)
                    {
                        iDbTrans.Commit();
                        iDbTrans.Disconnect();
                        return -2;
                    }
                }
                else
                {
                    iDbTrans.Commit();
                    iDbTrans.Disconnect();
                    return -1;
                }
                #endregion

                //编辑使用者
                string sSql = "update TP_MST_User set  UserCode=:UserCode,UserName=:UserName,OrganizationID=:OrganizationID,LimitMAC=:LimitMAC,LimitStartTime=:LimitStartTime,LimitEndTime=:LimitEndTime,CanSmartLogin=:CanSmartLogin,CanPCLogin=:CanPCLogin,Remarks=:Remarks,AccountID=:AccountID,AccountCode=:AccountCode,ValueFlag=:ValueFlag,UpdateTime=sysdate,IsWorker=:IsWorker,IsGroutingWorker=:IsGroutingWorker,ispublicbody=:ispublicbody,post=:post,canloginprd=:canloginprd,canloginmbc=:canloginmbc,BarcodePrinterID=:BarcodePrinterID,PLCID=:PLCID,UpdateUserID=:UpdateUserID where UserID=" + userInfo.UserID;
                // The user row is matched by userInfo.UserID, and iRet keeps this update's row
                // count, which is the method's return value.
                IDataParameter[] parameters = {
                    new OracleParameter(":UserCode", userInfo.UserCode),
                    new OracleParameter(":UserName", userInfo.UserName),
                    new OracleParameter(":OrganizationID", userInfo.OrganizationID),
                    new OracleParameter(":LimitMAC", userInfo.LimitMAC),
                    new OracleParameter(":LimitStartTime", userInfo.LimitStartTime),
                    new OracleParameter(":LimitEndTime", userInfo.LimitEndTime),
                    new OracleParameter(":CanSmartLogin", userInfo.CanSmartLogin),
                    new OracleParameter(":CanPCLogin", userInfo.CanPCLogin),
                    new OracleParameter(":Remarks", userInfo.Remarks),
                    new OracleParameter(":AccountID", sUserInfo.AccountID),
                    new OracleParameter(":AccountCode", sUserInfo.AccountCode),
                    new OracleParameter(":ValueFlag", userInfo.ValueFlag),
                    new OracleParameter(":UpdateUserID", sUserInfo.UserID),
                    new OracleParameter(":IsWorker", userInfo.IsWorker),
                    new OracleParameter(":IsGroutingWorker", userInfo.IsGroutingWorker),
                    new OracleParameter(":ispublicbody", userInfo.Ispublicbody),
                    new OracleParameter(":post", userInfo.PostID),
                    new OracleParameter(":canloginprd", userInfo.CanLoginPRD),
                    new OracleParameter(":canloginmbc", userInfo.CanLoginMBC),
                    new OracleParameter(":BarcodePrinterID", userInfo.BarcodePrinterID),
                    new OracleParameter(":PLCID", userInfo.PLCID)
                };

                iRet = iDbTrans.ExecuteNonQuery(sSql, parameters);

                //编辑职务

                string useriddelete = "Delete from TP_MST_UserJobs where UserID=" + userInfo.UserID;

                // Jobs are replaced as a whole: every existing job row of the user is deleted,
                // then each non-deleted row with a JobsID is inserted again. So Added, Modified
                // and Unchanged rows are treated alike, and an empty table leaves the user with no
                // jobs.
                int iJobCO = iDbTrans.ExecuteNonQuery(useriddelete, null);

                int iInsertJobCO = 0;
                foreach (DataRow dr in userInfo.UserJobs.Rows)
                {
                    if (dr.RowState != DataRowState.Deleted)
                    {
                        if (dr["JobsID"] == System.DBNull.Value)
                            continue;

                        string sUserJobSql = @"Insert into TP_MST_UserJobs(UserID,JobsID,CreateUserID)
                            Values(:UserID,:JobsID,:CreateUserID)";
                        IDataParameter[] jobParameters ={
                                                     new OracleParameter(":UserID",userInfo.UserID),
                                                     new OracleParameter(":JobsID",dr["JobsID"].ToString()),
                                                     new OracleParameter(":CreateUserID",sUserInfo.UserID)
                                                    };

                        iInsertJobCO += iDbTrans.ExecuteNonQuery(sUserJobSql, jobParameters);
                    }

                }

                // The user update, the job delete and the job inserts commit as one unit.
                iDbTrans.Commit();
                iDbTrans.Disconnect();

                return iRet;
            }
            catch (Exception ex)
            {
                // Rollback happens in the catch because the finally block of this method only
                // disconnects.
                if (iDbTrans.ConnState == ConnectionState.Open)
                {
                    iDbTrans.Rollback();
                    iDbTrans.Disconnect();
                }
                throw ex;
            }
            finally
            {
                if (iDbTrans.ConnState == ConnectionState.Open)
                    iDbTrans.Disconnect();
            }
        }
        #endregion

        #region  Sys_010  解锁帐户

        /// <summary>
        /// 解锁帐户
        /// </summary>
        /// <param name="UserID">用户ID</param>  
        /// <returns>更新笔数</returns>
        public static int UnlockUserStatus(int UserID,SUserInfo sUserInfo)
        {
            // Returns the number of login rows unlocked; 0 means the user has no row in
            // tp_mst_userlogin.
            int iRet = 0;

            IDBTransaction iDbTrans = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle, DataManager.ConnectionString);
            iDbTrans.Connect();
            try
            {
                //编辑使用者
               string sSql = "update tp_mst_userlogin set locktime=null,islocked=0 where userid=:userid";
               // Sets locktime to NULL and islocked to 0 for that user; the ID is bound as an
               // explicit Int32 input parameter.
               IDataParameter[] parameters = {
               new OracleParameter(":userid", OracleDbType.Int32, UserID, ParameterDirection.Input)
                };

               iRet=iDbTrans.ExecuteNonQuery(sSql, parameters);
               
                iDbTrans.Commit();
                iDbTrans.Disconnect();

                return iRet;
            }
            catch (Exception ex)
            {
                // Rolls back and disconnects before rethrowing, since the finally block here only
                // disconnects.
                if (iDbTrans.ConnState == ConnectionState.Open)
                {
                    iDbTrans.Rollback();
                    iDbTrans.Disconnect();
                }
                throw ex;
            }
            finally
            {
                if (iDbTrans.ConnState == ConnectionState.Open)
                    iDbTrans.Disconnect();
            }
        }
        #endregion




    }
}
