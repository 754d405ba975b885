/*
 * Reads master data and per-user permission data from Oracle for the SystemModuleLogic partial
 * class: thermometers, staff, defect positions, goods types, goods and the purview flags of a
 * user. Each method opens its own connection from ClsDbFactory using DataManager.ConnectionString,
 * binds its values as Oracle parameters, runs GetSqlResultToDs, closes the connection and returns
 * the resulting DataSet. The methods share no state and can be called in any order. Most queries
 * filter on the caller's AccountID from SUserInfo. On any failure the connection is closed if it
 * is still open, and the exception is thrown again to the caller.
 */
#region NameSpace

using System;
using System.Data;
using Brisalin.IBOSS.PRD.Basics.DataAccess;
using Brisalin.IBOSS.PRD.Service.DataModels;
using Oracle.DataAccess.Client;
using Brisalin.IBOSS.PRD.WCF.DataModels;
using System.Text;

#endregion

namespace Brisalin.IBOSS.PRD.Service.SystemModuleLogic
{
    /// <summary>
    /// Class of SystemModuleLogic
    /// </summary>
    public partial class SystemModuleLogic
    {
        /// <summary>
        /// query thermometer data
        /// </summary>
        /// <param name="thermometerEntity">the query conditions</param>
        /// <param name="userInfo">user infomation</param>
        /// <returns>Dataset containing the thermometer data</returns>
        public static DataSet GetThermometer(ThermometerEntity thermometerEntity, SUserInfo userInfo)
        {
            // The connection is created before the try block so the catch block can still reach it
            // to close it; if creation itself throws, there is nothing to close.
            IDBConnection iDBConnection = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                StringBuilder querytempStr = new StringBuilder();
                // Every filter has the form "(:X is null or column = :X)", so a null field in
                // thermometerEntity turns that filter off instead of matching only nulls. A
                // ValueFlag of 2 matches rows of every flag. When SelectUserId is given, a row is
                // kept only if that user has a TP_MST_UserPurview row of type 12 whose PurviewID
                // is -1, which grants every thermometer, or equals this ThermometerID. The
                // constant Sel column is 0 on every row, and rows come back newest ID first.
                querytempStr.Append(@"Select 0 AS Sel, ThermometerID,BuildingNo,FloorNo,LocationCode,ThermometerCode,ManagerName,Remarks,AccountID,ValueFlag,CreateTime,
                               CreateUserID,UpdateTime,UpdateUserID,OPTimeStamp from TP_MST_Thermometer 
                               where (:ThermometerID is null or ThermometerID = :ThermometerID) 
                               and (:AccountID is null or AccountID = :AccountID) 
                               and (:ValueFlag is null or ValueFlag = :ValueFlag or 2 = :ValueFlag) 
                               and (:BuildingNo is null or BuildingNo = :BuildingNo) 
                               and (:FloorNo is null or FloorNo = :FloorNo) 
                               and (:LocationCode is null or LocationCode = :LocationCode) 
                               and (:ThermometerCode is null or ThermometerCode = :ThermometerCode) 
                               and (:ManagerName is null or ManagerName = :ManagerName) 
                               and (:Remarks is null or Remarks = :Remarks ) 
                               and (:SelectUserId is null 
                                        or exists (Select PurviewId from TP_MST_UserPurview
                                        where PurviewType=12 and (TP_MST_UserPurview.PurviewID = -1 or TP_MST_UserPurview.PurviewID = TP_MST_Thermometer.ThermometerID) and UserId=:SelectUserId))
                               Order by ThermometerID desc");

                // AccountID is taken from userInfo and not from thermometerEntity, so the account
                // filter always follows the calling user.
                OracleParameter[] paras = {
                  
                                              new OracleParameter(":ThermometerID",OracleDbType.Int32,thermometerEntity.ThermometerID,ParameterDirection.Input),
                                              new OracleParameter(":AccountID",OracleDbType.Int32,userInfo.AccountID,ParameterDirection.Input),
                                              new OracleParameter(":ValueFlag",OracleDbType.Int32,thermometerEntity.ValueFlag,ParameterDirection.Input),
                                              new OracleParameter(":BuildingNo",OracleDbType.NVarchar2,thermometerEntity.BuildingNo,ParameterDirection.Input),
                                              new OracleParameter(":FloorNo",OracleDbType.NVarchar2,thermometerEntity.FloorNo,ParameterDirection.Input),
                                              new OracleParameter(":LocationCode",OracleDbType.NVarchar2,thermometerEntity.LocationCode,ParameterDirection.Input),
                                              new OracleParameter(":ThermometerCode",OracleDbType.NVarchar2,thermometerEntity.ThermometerCode,ParameterDirection.Input),
                                              new OracleParameter(":ManagerName",OracleDbType.NVarchar2,thermometerEntity.ManagerName,ParameterDirection.Input),
                                              new OracleParameter(":Remarks",OracleDbType.NVarchar2,thermometerEntity.Remarks,ParameterDirection.Input),
                                              new OracleParameter(":SelectUserId",OracleDbType.NVarchar2,thermometerEntity.SelectUserId,ParameterDirection.Input)
                                          };

                // The connection is opened only after the SQL text and parameters are built, so a
                // failure while building them needs no close.
                iDBConnection.Open();

                DataSet ds = iDBConnection.GetSqlResultToDs(querytempStr.ToString(), paras);

                // The DataSet is already filled when the connection closes, so the returned data
                // does not depend on the connection.
                iDBConnection.Close();

                return ds;
            }
            catch (Exception ex)
            {
                // The failure may have happened before Open or after Close, so the connection is
                // closed only while it is still open.
                if (iDBConnection.ConnState == ConnectionState.Open)
                {
                    iDBConnection.Close();
                }
                throw ex;
            }
        }

        /// <summary>
        /// view the deployment of personnel
        /// </summary>
        /// <param name="userID">userid</param>
        /// <param name="sUserInfo">user information</param>
        /// <returns>Dataset containing the staff data</returns>
        public static DataSet GetDeploystaffData(int userID, SUserInfo sUserInfo)
        {
            IDBConnection iDBConnection = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                // Returns the staff records linked to the given userID within the caller's
                // account, limited to ValueFlag 1. The left joins keep a staff row even when its
                // job, organization or status has no match; those name columns are then null.
                string mySQL = "select TP_HR_Staff.Staffcode,TP_HR_Staff.Staffname,TP_HR_Staff.Staffid,TP_HR_Staff.Jobs,TP_HR_Staff.OrganizationID,TP_HR_Staff.StaffStatus,TP_MST_Jobs.Jobsname,TP_MST_Organization.Organizationname,TP_SYS_StaffStatus.Staffstatusname from TP_HR_Staff left join TP_MST_Jobs on TP_MST_Jobs.Jobsid = TP_HR_Staff.Jobs left join TP_MST_Organization on TP_MST_Organization.Organizationid = TP_HR_Staff.Organizationid left join TP_SYS_StaffStatus on TP_SYS_StaffStatus.StaffStatusID = TP_HR_Staff.StaffStatus WHERE TP_HR_Staff.AccountID = :AccountID AND TP_HR_Staff.userID = :userID  AND TP_HR_Staff.ValueFlag = 1";
                // The Oracle types of these parameters are inferred from the values, an int userID
                // and the account ID from sUserInfo.
                OracleParameter[] paras = {
                                              new OracleParameter(":AccountID",sUserInfo.AccountID),
                                              new OracleParameter(":userID",userID)
                                          };

                iDBConnection.Open();
                DataSet ds = iDBConnection.GetSqlResultToDs(mySQL, paras);

                iDBConnection.Close();

                return ds;
            }
            catch (Exception ex)
            {
                if (iDBConnection.ConnState == ConnectionState.Open)
                {
                    iDBConnection.Close();
                }
                throw ex;
            }
        }

        /// <summary>
        /// get DefectPosition information
        /// </summary>
        /// <returns>Dataset containing DefectPosition data</returns>
        public static DataSet GetDefectPositionData(byte pValue, SUserInfo sUserInfo)
        {
            IDBConnection iDBConnection = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                string strQuery = string.Empty;
                OracleParameter[] paras = null;
                // pValue is compared through its string form. A value of 1 returns every defect
                // position of the account whatever its ValueFlag. A value of 0 returns only the
                // rows with ValueFlag 1. Only these two values pick a query.
                if (pValue.ToString() == "1")
                {
                    strQuery = "Select DefectPositionID,DefectPositionCode,DefectPositionName,Remarks,AccountID,ValueFlag,CreateTime,"
                            + "CreateUserID,UpdateTime,UpdateUserID,OPTimeStamp from TP_MST_DefectPosition where AccountID =:accountID";
                    paras = new OracleParameter[]{
                        new OracleParameter(":accountID",sUserInfo.AccountID)
                   };
                }
                else if (pValue.ToString() == "0")
                {
                    strQuery = "Select DefectPositionID,DefectPositionCode,DefectPositionName,Remarks,AccountID,ValueFlag,CreateTime,"
                            + "CreateUserID,UpdateTime,UpdateUserID,OPTimeStamp from TP_MST_DefectPosition where valueflag = :valueflag and AccountID =:accountID";
                    // The flag is bound as the string "1", so the filter keeps only rows whose
                    // valueflag equals 1.
                    paras = new OracleParameter[]{
                        new OracleParameter(":valueflag",1.ToString()),
                        new OracleParameter(":accountID",sUserInfo.AccountID)
                   };
                }
                iDBConnection.Open();

                DataSet ds = iDBConnection.GetSqlResultToDs(strQuery, paras);

                iDBConnection.Close();

                return ds;
            }
            catch (Exception ex)
            {
                if (iDBConnection.ConnState == ConnectionState.Open)
                {
                    iDBConnection.Close();
                }
                throw ex;
            }
        }

        /// <summary>
        /// GetAllDefectPositionData information
        /// </summary>
        /// <returns>Dataset containing DefectPosition data</returns>
        public static DataSet GetAllDefectPositionInfo(SUserInfo sUserInfo)
        {
            IDBConnection iDBConnection = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
            try
            {
                // Unlike GetDefectPositionData, this query has no ValueFlag filter and adds the
                // displayno column.
                string strQuery = "Select DefectPositionID,DefectPositionCode,DefectPositionName,Remarks,AccountID,ValueFlag,CreateTime,"
                            + "CreateUserID,UpdateTime,UpdateUserID,OPTimeStamp ,displayno from TP_MST_DefectPosition where AccountID =:accountID";
                OracleParameter[] paras = new OracleParameter[]{
                        new OracleParameter(":AccountID",sUserInfo.AccountID)
                   };
                iDBConnection.Open();

                DataSet ds = iDBConnection.GetSqlResultToDs(strQuery, paras);

                iDBConnection.Close();

                return ds;
            }
            catch (Exception ex)
            {
                if (iDBConnection.ConnState == ConnectionState.Open)
                {
                    iDBConnection.Close();
                }
                throw ex;
            }
        }

        /// <summary>
        /// get GoodsType information
        /// </summary>
        /// <returns>Dataset containing GoodsType data</returns>
        public static DataSet GetGoodsTypeData(byte pValue, SUserInfo sUserInfo)
        {
            // As in the other methods, the connection is created outside the try block so the
            // catch block can close it.
            IDBConnection iDBConnection = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);

            try
            {
                string strQuery = string.Empty;
                OracleParameter[] paras = null;
                // Same choice as in GetDefectPositionData: 1 returns all goods types of the
                // account, and 0 returns only those with ValueFlag 1. The columns include
                // GoodsTypeFullName and IsLeafNode.
                if (pValue.ToString() == "1")
                {
                    strQuery = "Select GoodsTypeID,GoodsTypeCode,GoodsTypeName,GoodsTypeFullName,IsLeafNode,Remarks,AccountID,ValueFlag,"
                                + "CreateTime,CreateUserID,UpdateTime,UpdateUserID,OPTimeStamp from TP_MST_GoodsType where AccountID =:accountID";
                    paras = new OracleParameter[]{
                      new OracleParameter(":accountID",sUserInfo.AccountID)
                    };
                }
                else if (pValue.ToString() == "0")
                {
                    strQuery = "Select GoodsTypeID,GoodsTypeCode,GoodsTypeName,GoodsTypeFullName,IsLeafNode,Remarks,AccountID,ValueFlag,"
                               + "CreateTime,CreateUserID,UpdateTime,UpdateUserID,OPTimeStamp from TP_MST_GoodsType where valueflag = :valueflag and AccountID =:accountID";
                    paras = new OracleParameter[]{
                        new OracleParameter(":valueflag",1.ToString()),
                        new OracleParameter(":accountID",sUserInfo.AccountID)
                    };
                }

                iDBConnection.Open();

                DataSet ds = iDBConnection.GetSqlResultToDs(strQuery, paras);

                iDBConnection.Close();

                return ds;
            }
            catch (Exception ex)
            {
                if (iDBConnection.ConnState == ConnectionState.Open)
                {
                    iDBConnection.Close();
                }
                throw ex;
            }
        }

        /// <summary>
        /// get GoodsType information
        /// </summary>
        /// <returns>Dataset containing GoodsType data</returns>
        public static DataSet GetAllGoodsTypeData(SUserInfo sUserInfo)
        {
            IDBConnection iDBConnection = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);

            try
            {
                // Returns every goods type of the account with no ValueFlag filter, ordered by
                // goodstypecode, so a shorter code sorts ahead of longer codes that begin with it,
                // for example "01" before "0101".
                string strQuery = "Select GoodsTypeID,GoodsTypeCode,GoodsTypeName,GoodsTypeFullName,IsLeafNode,Remarks,AccountID,ValueFlag,"
                                + "CreateTime,CreateUserID,UpdateTime,UpdateUserID,OPTimeStamp from TP_MST_GoodsType where  AccountID =:accountID order by goodstypecode";
                OracleParameter[] paras = new OracleParameter[]{
                      new OracleParameter(":accountID",sUserInfo.AccountID)
                    };

                iDBConnection.Open();

                DataSet ds = iDBConnection.GetSqlResultToDs(strQuery, paras);

                iDBConnection.Close();

                return ds;
            }
            catch (Exception ex)
            {
                if (iDBConnection.ConnState == ConnectionState.Open)
                {
                    iDBConnection.Close();
                }
                throw ex;
            }
        }

        /// <summary>
        /// GetGoodsTyperData information
        /// </summary>
        /// <returns>Dataset containing GoodsType data</returns>
        public static DataSet GetGoodsTyperData(byte pValue, string typeCode, SUserInfo sUserInfo)
        {
            try
            {


                IDBConnection iDBConnection = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);

                try
                {
                    // The flag is inverted from pValue. A pValue of 1 selects rows with ValueFlag
                    // 0, and any other pValue, such as 0, selects rows with ValueFlag 1.
                    string vestValueFlag = "1";
                    if (pValue.ToString().Equals("1"))
                    {
                        vestValueFlag = "0";
                    }
                    // Selects every column of the goods types whose code begins with typeCode and
                    // whose flag equals the value chosen above. Ordering by code puts a type ahead
                    // of the types whose codes extend it.
                    string strQuery = @" Select * from TP_MST_GoodsType " +
                    " where valueflag = :valueflag  and AccountID =:accountID " +
                    " and goodstypecode like :typeCode" +
                    " order by goodstypecode ";
                    // "%" is appended to typeCode to make the LIKE a prefix match: "01" becomes
                    // "01%" and matches "01" and "0102". A null typeCode becomes just "%" and
                    // matches every code.
                    OracleParameter[] paras = {
                                              new OracleParameter(":valueflag",vestValueFlag),
                                              new OracleParameter(":typeCode",typeCode+"%"),
                                              new OracleParameter(":accountID",sUserInfo.AccountID)
                                          };

                    // The inner try closes the connection on failure; the outer try only passes
                    // the exception on.
                    iDBConnection.Open();

                    DataSet ds = iDBConnection.GetSqlResultToDs(strQuery, paras);

                    iDBConnection.Close();

                    return ds;
                }
                catch (Exception ex)
                {
                    if (iDBConnection.ConnState == ConnectionState.Open)
                    {
                        iDBConnection.Close();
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
        /// GetGoodsTypeIDData information
        /// </summary>
        /// <returns>Dataset containing Goods data</returns>
        public static DataSet GetGoodsTypeIDData(SUserInfo sUserInfo,int GoodsTypeID)
        {
            IDBConnection iDBConnection = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);

            try
            {
                // Returns every column of the goods of one goods type within the caller's account.
                string strQuery = @"Select * from TP_MST_Goods where GoodsTypeID = :GoodsTypeID and AccountID =:accountID";
                OracleParameter[] paras = {
                    new OracleParameter(":accountID",sUserInfo.AccountID),
                    new OracleParameter(":GoodsTypeID",GoodsTypeID)
                };

                iDBConnection.Open();

                DataSet ds = iDBConnection.GetSqlResultToDs(strQuery, paras);

                iDBConnection.Close();

                return ds;
            }
            catch (Exception ex)
            {
                if (iDBConnection.ConnState == ConnectionState.Open)
                {
                    iDBConnection.Close();
                }
                throw ex;
            }
        }

        /// <summary>
        /// view userright
        /// </summary>
        /// <param name="userID">userid</param>
        /// <param name="sUserInfo">user information</param>
        /// <returns>Dataset containing user right data</returns>
        public static DataSet GetUserRightData(int userID, SUserInfo sUserInfo)
        {
            IDBConnection iDBConnection = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);

            try
            {
                // The DataSet is built by hand so that each query's table can be given its own
                // name before it is added.
                DataSet ds = new DataSet();

                // Each of the thirteen category queries follows one pattern: it lists every
                // candidate item of a category for the account and left joins the user's
                // TP_MST_UserPurview rows of one PurviewType on the item ID. RightFlag is 1 when a
                // purview row matched and 0 otherwise, because nvl turns a missing match into 0.
                // An item whose own ID is 0 would therefore always show 0. The constant
                // PurviewType column labels the rows of each query. Type 1 lists all
                // organizations.
                string mySQL1 = "select a.OrganizationID as PurviewID,a.OrganizationCode,a.OrganizationName,case (nvl(b.purviewid,0)) when 0 then 0 else 1 end as RightFlag, 1 as PurviewType from (SELECT OrganizationID, OrganizationCode,OrganizationName, 0  FROM TP_MST_Organization WHERE AccountID = :AccountID ) a  left join (SELECT * FROM TP_MST_UserPurview WHERE UserID =:UserID AND PurviewType = 1 ) b on a.OrganizationID=b.purviewid";
                // Type 2 lists only the organizations with ValueFlag 1, whereas type 1 lists them
                // all.
                string mySQL2 = "select a.OrganizationID as PurviewID,a.OrganizationCode,a.OrganizationName,case (nvl(b.purviewid,0)) when 0 then 0 else 1 end as RightFlag, 2 as PurviewType from (SELECT OrganizationID, OrganizationCode,OrganizationName, 0  FROM TP_MST_Organization WHERE ValueFlag = 1 and AccountID = :AccountID ) a  left join (SELECT * FROM TP_MST_UserPurview WHERE UserID =:UserID AND PurviewType = 2) b on a.OrganizationID=b.purviewid ";
                // Type 3 lists all users of the account except the one with UserCode 'admin'. The
                // organization name and full name come from a left join, so a user with no
                // organization is still listed.
                string mySQL3 = "select a.UserID as PurviewID,a.UserCode,a.UserName,case (nvl(b.purviewid,0)) when 0 then 0 else 1 end as RightFlag, 3 as PurviewType,a.OrganizationName,a.OrganizationFullName,a.ValueFlag from (SELECT TP_MST_User.UserID, TP_MST_User.UserCode,TP_MST_User.UserName,TP_MST_User.ValueFlag,TP_MST_Organization.OrganizationName,TP_MST_Organization.OrganizationFullName  FROM TP_MST_User left join TP_MST_Organization on TP_MST_User.ORGANIZATIONID=TP_MST_Organization.ORGANIZATIONID WHERE  TP_MST_User.AccountID = :AccountID and TP_MST_USER.UserCode != 'admin' ) a  left join (SELECT * FROM TP_MST_UserPurview WHERE UserID =:UserID AND PurviewType = 3) b on a.UserID=b.purviewid ";
                // Type 4 is the same as type 3 but keeps only users with ValueFlag 1.
                string mySQL4 = "select a.UserID as PurviewID,a.UserCode,a.UserName,case (nvl(b.purviewid,0)) when 0 then 0 else 1 end as RightFlag, 4 as PurviewType,a.OrganizationName,a.OrganizationFullName,a.ValueFlag from (SELECT TP_MST_User.UserID, TP_MST_User.UserCode,TP_MST_User.UserName,TP_MST_User.ValueFlag,TP_MST_Organization.OrganizationName,TP_MST_Organization.OrganizationFullName  FROM TP_MST_User left join TP_MST_Organization on TP_MST_User.ORGANIZATIONID=TP_MST_Organization.ORGANIZATIONID WHERE  TP_MST_User.ValueFlag=1 and TP_MST_User.AccountID = :AccountID and TP_MST_USER.UserCode != 'admin' ) a  left join (SELECT * FROM TP_MST_UserPurview WHERE UserID =:UserID AND PurviewType = 4) b on a.UserID=b.purviewid ";
                // Types 5 and 6 list grouting lines with ValueFlag 0 or 1 and differ only in the
                // PurviewType they join and report.
                string mySQL5 = "select a.Groutinglineid as PurviewID,a.Groutinglinecode,a.GroutinglineName,case (nvl(b.purviewid,0)) when 0 then 0 else 1 end as RightFlag, 5 as PurviewType,a.ValueFlag from ( select Groutinglineid,Groutinglinecode,GroutinglineName,ValueFlag from tp_pc_groutingline where tp_pc_groutingline.AccountID = :AccountID and ValueFlag in(0,1)  Order by Groutinglinecode ) a  left join (SELECT * FROM TP_MST_UserPurview WHERE UserID =:UserID AND PurviewType = 5) b on a.Groutinglineid=b.purviewid and  a.ValueFlag in(0,1)";
                string mySQL6 = "select a.Groutinglineid as PurviewID,a.Groutinglinecode,a.GroutinglineName,case (nvl(b.purviewid,0)) when 0 then 0 else 1 end as RightFlag, 6 as PurviewType,a.ValueFlag from ( select Groutinglineid,Groutinglinecode,GroutinglineName,ValueFlag from tp_pc_groutingline where tp_pc_groutingline.AccountID = :AccountID and ValueFlag in(0,1)  Order by Groutinglinecode ) a  left join (SELECT * FROM TP_MST_UserPurview WHERE UserID =:UserID AND PurviewType = 6) b on a.Groutinglineid=b.purviewid and  a.ValueFlag in(0,1)";
                // Types 7 and 8 list production lines with ValueFlag 1 and differ only in their
                // PurviewType.
                string mySQL7 = "select a.ProductionLineid as PurviewID,a.ProductionLineCode,a.ProductionLinename,case (nvl(b.purviewid,0)) when 0 then 0 else 1 end as RightFlag, 7 as PurviewType,a.ValueFlag from ( select ProductionLineid,ProductionLineCode,ProductionLinename,ValueFlag from tp_pc_productionline where tp_pc_productionline.AccountID = :AccountID and tp_pc_productionline.valueflag=1  Order by ProductionLineCode ) a  left join (SELECT * FROM TP_MST_UserPurview WHERE UserID =:UserID AND PurviewType = 7) b on a.ProductionLineid=b.purviewid ";
                string mySQL8 = "select a.ProductionLineid as PurviewID,a.ProductionLineCode,a.ProductionLinename,case (nvl(b.purviewid,0)) when 0 then 0 else 1 end as RightFlag, 8 as PurviewType,a.ValueFlag from ( select ProductionLineid,ProductionLineCode,ProductionLinename,ValueFlag from tp_pc_productionline where tp_pc_productionline.AccountID = :AccountID and ValueFlag=1 Order by ProductionLineCode ) a  left join (SELECT * FROM TP_MST_UserPurview WHERE UserID =:UserID AND PurviewType = 8) b on a.ProductionLineid=b.purviewid ";
                // Type 9 lists every procedure of the account and includes its ProductionLineid.
                string mySQL9 = "select a.Procedureid as PurviewID,a.ProcedureCode,a.Procedurename,case (nvl(b.purviewid,0)) when 0 then 0 else 1 end as RightFlag, 9 as PurviewType,a.ValueFlag,a.ProductionLineid from ( select Procedureid,ProcedureCode,Procedurename,ProductionLineid,valueflag from tp_pc_procedure where tp_pc_procedure.AccountID = :AccountID  Order by displayno) a  left join (SELECT * FROM TP_MST_UserPurview WHERE UserID =:UserID AND PurviewType = 9) b on a.Procedureid=b.purviewid ";
                // Type 10 lists only procedures with ValueFlag 1, adds the code and name of their
                // production line through a left join, and orders the final rows by displayno.
                string mySQL10 = @"select a.Procedureid as PurviewID,a.ProcedureCode,a.Procedurename,
                            a.Productionlinecode,a.Productionlinename,
                            case (nvl(b.purviewid,0)) 
                            when 0 then 0 else 1 end as RightFlag, 10 as PurviewType,a.ValueFlag,a.ProductionLineid from (
                            select tp_pc_procedure.displayno, tp_pc_procedure.Procedureid, tp_pc_procedure.ProcedureCode, tp_pc_procedure.Procedurename,
                             tp_pc_procedure.ProductionLineid, tp_pc_procedure.valueflag,TP_PC_ProductionLine.Productionlinecode,TP_PC_ProductionLine.Productionlinename from tp_pc_procedure
                            left join TP_PC_ProductionLine on tp_pc_procedure.ProductionLineID=TP_PC_ProductionLine.Productionlineid
                             where tp_pc_procedure.AccountID =:AccountID and tp_pc_procedure.valueflag=1  Order by displayno) a 
                            left join (SELECT * FROM TP_MST_UserPurview WHERE UserID =:UserID AND PurviewType = 10) b on a.Procedureid=b.purviewid
                            order by displayno";
                // Types 11 and 12 list every thermometer of the account. Type 12 is the purview
                // type that GetThermometer checks when SelectUserId is given.
                string mySQL11 = "select a.ThermometerID as PurviewID,a.ThermometerCode,a.ManagerName,case (nvl(b.purviewid,0)) when 0 then 0 else 1 end as RightFlag, 11 as PurviewType,a.ValueFlag from ( select ThermometerID,ThermometerCode,ManagerName,ValueFlag from TP_MST_Thermometer where TP_MST_Thermometer.AccountID = :AccountID  Order by ThermometerID ) a  left join (SELECT * FROM TP_MST_UserPurview WHERE UserID =:UserID AND PurviewType = 11) b on a.ThermometerID=b.purviewid ";
                string mySQL12 = "select a.ThermometerID as PurviewID,a.ThermometerCode,a.ManagerName,case (nvl(b.purviewid,0)) when 0 then 0 else 1 end as RightFlag, 12 as PurviewType,a.ValueFlag from ( select ThermometerID,ThermometerCode,ManagerName,ValueFlag from TP_MST_Thermometer where TP_MST_Thermometer.AccountID = :AccountID  Order by ThermometerID ) a  left join (SELECT * FROM TP_MST_UserPurview WHERE UserID =:UserID AND PurviewType = 12) b on a.ThermometerID=b.purviewid ";
                // Type 13 lists only the procedures with UnDoFlag 1.
                string mySQL13 = "select a.Procedureid as PurviewID,a.ProcedureCode,a.Procedurename,case (nvl(b.purviewid,0)) when 0 then 0 else 1 end as RightFlag, 13 as PurviewType,a.ValueFlag,a.ProductionLineid from ( select Procedureid,ProcedureCode,Procedurename,ProductionLineid,valueflag from tp_pc_procedure where tp_pc_procedure.AccountID = :AccountID and UnDoFlag=1 Order by displayno) a  left join (SELECT * FROM TP_MST_UserPurview WHERE UserID =:UserID AND PurviewType = 13) b on a.Procedureid=b.purviewid ";
                // One parameter array serves all thirteen category queries, since each of them
                // uses both :AccountID and :UserID.
                OracleParameter[] paras = {
                      new OracleParameter(":AccountID",sUserInfo.AccountID),
                      new OracleParameter(":UserID",userID)
                  };

                // Fetches the user's purview rows of any type whose purviewid is -1.
                // GetThermometer reads -1 as a grant of every thermometer for type 12.
                string mySQLTemp = "SELECT * FROM TP_MST_UserPurview WHERE UserID =:UserID and purviewid=-1";
                OracleParameter[] parasTemp = {
                      new OracleParameter(":UserID",userID)
                  };

                // A single open connection serves all fourteen queries, so any failure part way
                // through ends in the catch block, which closes it.
                iDBConnection.Open();

                // Copy detaches the result table from the DataSet returned by GetSqlResultToDs. A
                // DataTable can belong to only one DataSet, and adding it to ds while it still
                // belongs to another throws. The name set afterwards is the name the table has in
                // the returned set.
                DataTable viewOrg = iDBConnection.GetSqlResultToDs(mySQL1, paras).Tables[0].Copy();
                viewOrg.TableName = "ViewOrg";

                DataTable org = iDBConnection.GetSqlResultToDs(mySQL2, paras).Tables[0].Copy();
                org.TableName = "Org";

                DataTable viewUser = iDBConnection.GetSqlResultToDs(mySQL3, paras).Tables[0].Copy();
                viewUser.TableName = "ViewUser";

                DataTable user = iDBConnection.GetSqlResultToDs(mySQL4, paras).Tables[0].Copy();
                user.TableName = "User";

                DataTable viewGroutingLine = iDBConnection.GetSqlResultToDs(mySQL5, paras).Tables[0].Copy();
                viewGroutingLine.TableName = "ViewGroutingLine";

                DataTable groutingLine = iDBConnection.GetSqlResultToDs(mySQL6, paras).Tables[0].Copy();
                groutingLine.TableName = "GroutingLine";

                DataTable viewProductionLine = iDBConnection.GetSqlResultToDs(mySQL7, paras).Tables[0].Copy();
                viewProductionLine.TableName = "ViewProductionLine";

                DataTable productionLine = iDBConnection.GetSqlResultToDs(mySQL8, paras).Tables[0].Copy();
                productionLine.TableName = "ProductionLine";

                DataTable viewProcedure = iDBConnection.GetSqlResultToDs(mySQL9, paras).Tables[0].Copy();
                viewProcedure.TableName = "ViewProcedure";

                DataTable procedure = iDBConnection.GetSqlResultToDs(mySQL10, paras).Tables[0].Copy();
                procedure.TableName = "Procedure";

                DataTable viewThermometer = iDBConnection.GetSqlResultToDs(mySQL11, paras).Tables[0].Copy();
                viewThermometer.TableName = "ViewThermometer";

                DataTable thermometer = iDBConnection.GetSqlResultToDs(mySQL12, paras).Tables[0].Copy();
                thermometer.TableName = "Thermometer";

                // FunctionCode is queried before CancelProcedure but added to ds after it, so the
                // table order in ds differs from the query order.
                DataTable functioncode = iDBConnection.GetSqlResultToDs(mySQLTemp, parasTemp).Tables[0].Copy();
                functioncode.TableName = "FunctionCode";

                DataTable cancelProcedure = iDBConnection.GetSqlResultToDs(mySQL13, paras).Tables[0].Copy();
                cancelProcedure.TableName = "CancelProcedure";

                // The tables are added in fixed order, giving fourteen tables: ViewOrg at index 0
                // through Thermometer at index 11, then CancelProcedure at 12 and FunctionCode at
                // 13. Reordering these calls changes the indexes.
                ds.Tables.Add(viewOrg);
                ds.Tables.Add(org);

                ds.Tables.Add(viewUser);
                ds.Tables.Add(user);

                ds.Tables.Add(viewGroutingLine);
                ds.Tables.Add(groutingLine);

                ds.Tables.Add(viewProductionLine);
                ds.Tables.Add(productionLine);

                ds.Tables.Add(viewProcedure);
                ds.Tables.Add(procedure);

                ds.Tables.Add(viewThermometer);
                ds.Tables.Add(thermometer);

                ds.Tables.Add(cancelProcedure);

                ds.Tables.Add(functioncode);

                
                // All tables are copies, so ds stays complete after the connection closes.
                iDBConnection.Close();

                return ds;
            }

            catch (Exception ex)
            {
                // Closes the connection only while it is still open, as in the other methods, then
                // rethrows.
                if (iDBConnection.ConnState == ConnectionState.Open)
                {
                    iDBConnection.Close();
                }
                throw ex;
            }
        }
    }
}
