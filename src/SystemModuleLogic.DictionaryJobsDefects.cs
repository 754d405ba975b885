/*
 * Read-only lookups against Oracle master tables: kiln cars, goods levels, the data dictionary,
 * system settings, jobs, posts, defects and GMould types. Each public method builds its own
 * connection from ClsDbFactory and DataManager.ConnectionString, opens it, runs a parameterized
 * select, closes it and returns the rows as a DataSet. No method shares a connection or any state
 * with another. Most queries are scoped to the caller's account through sUserInfo.AccountID, bound
 * as :AccountID. The methods taking a byte switch between returning every row (1) and only rows
 * whose valueflag is 1 (0). On any exception the connection is closed if still open and the
 * exception is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Oracle.DataAccess.Client;

using Brisalin.IBOSS.PRD.Basics.DataAccess;

using DataModelsType = Brisalin.IBOSS.PRD.Service.DataModels;
namespace Brisalin.IBOSS.PRD.Service.SystemModuleLogic
{
    /// <summary>
    /// Sytem Module Logic Layer 类
    /// </summary>
    public partial class SystemModuleLogic
    {
        /// <summary>
        /// 获取 车层号 信息
        /// </summary>
        public static DataSet GetAllKilnCarInfo(DataModels.SUserInfo sUserInfo)
{
// The connection is created before the try so the catch block can still see it and close it.
IDBConnection conn = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
try
{
// Rows are sorted by KilnCarNum first, so cars with equal numbers are ordered by KilnCarCode.
string sql = "Select KilnCarID,KilnID,KilnCarCode,KilnCarName,MaxGoodsNum,KilnCarNum,Remarks,AccountID,ValueFlag,CreateTime,CreateUserID,UpdateTime,UpdateUserID,OPTimeStamp from TP_MST_KilnCar where AccountID = :AccountID  order by KilnCarNum, KilnCarCode"; OracleParameter[] pars = new OracleParameter[] { new OracleParameter(":AccountID",sUserInfo.AccountID), };
conn.Open();
DataSet ds = conn.GetSqlResultToDs(sql, pars);
conn.Close();
return ds;
}
catch (Exception ex)
{
// Closing only when the state is Open covers a failure in conn.Open itself, where there is nothing
// to close.
if (conn.ConnState == ConnectionState.Open) conn.Close();
throw ex;
}
}
/// <summary>
        /// 得到货位级别信息
        /// </summary>
        public static DataSet GetGoodsLevelData(DataModels.SUserInfo sUserInfo, byte pValue)
{
try
{
IDBConnection conn = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
try
{
// The left join keeps goods levels that have no matching type row; for those, goodsleveltypename
// comes back null. No valueflag filter is applied, so inactive levels are included.
string sql = "select tp_mst_goodslevel.goodslevelid,tp_mst_goodslevel.goodslevelname,tp_sys_goodsleveltype.goodsleveltypename,tp_mst_goodslevel.goodsleveltypeid,tp_mst_goodslevel.issemifinishedex,tp_mst_goodslevel.sfedisplayno,tp_mst_goodslevel.isfinishedex,tp_mst_goodslevel.fedisplayno,tp_mst_goodslevel.isfinished,tp_mst_goodslevel.isscrapped,tp_mst_goodslevel.candisable,tp_mst_goodslevel.remarks,tp_mst_goodslevel.accountid,tp_mst_goodslevel.valueflag,tp_mst_goodslevel.createtime,tp_mst_goodslevel.createuserid,tp_mst_goodslevel.updatetime,tp_mst_goodslevel.updateuserid,tp_mst_goodslevel.optimestamp from tp_mst_goodslevel left join tp_sys_goodsleveltype on tp_mst_goodslevel.goodsleveltypeid = tp_sys_goodsleveltype.goodsleveltypeid where  AccountID = :AccountID"; OracleParameter[] pars = new OracleParameter[] { new OracleParameter(":AccountID",sUserInfo.AccountID), };
conn.Open();
DataSet ds = conn.GetSqlResultToDs(sql, pars);
conn.Close();
return ds;
}
catch (Exception ex)
{
if (conn.ConnState == ConnectionState.Open) conn.Close();
throw ex;
}
}
catch (Exception ex)
{
throw ex;
}
}
/// <summary>
        /// 根据货位级别类型ID查询货位级别信息
        /// </summary>
        public static DataSet GetGoodsLevelDataById(int? GoodsLevelTypeID, int? GoodsLevelID, DataModels.SUserInfo sUserInfo)
{
IDBConnection conn = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
try
{
// The connection is opened before the SQL is built, so a failure to connect happens before any
// parameters are created.
conn.Open();
StringBuilder sql = new StringBuilder();
List<OracleParameter> pars = new List<OracleParameter>();
// Only active levels (ValueFlag=1) of the caller's account are returned, whatever the optional
// filters are.
sql.Append(@"select GoodsLevelID,GoodsLevelName from TP_MST_GoodsLevel 
                        where ValueFlag=1 and AccountID=:AccountID");
pars.Add(new OracleParameter(":AccountID", sUserInfo.AccountID));

// Each optional filter adds its SQL clause and its parameter together, so text and parameter list
// stay in step. For example, with type 3 and a null level ID, the query gets only " and
// GoodsLevelTypeID=:GoodsLevelTypeID" and two parameters. With both arguments null, every active
// level of the account comes back.
if (GoodsLevelTypeID != null)
{
sql.Append(" and GoodsLevelTypeID=:GoodsLevelTypeID");
pars.Add(new OracleParameter(":GoodsLevelTypeID", GoodsLevelTypeID.Value));
}

if (GoodsLevelID != null)
{
sql.Append(" and GoodsLevelID=:GoodsLevelID");
pars.Add(new OracleParameter(":GoodsLevelID", GoodsLevelID.Value));
}

// The list is turned into an array because GetSqlResultToDs is called with an array in every other
// method here.
DataSet ds = conn.GetSqlResultToDs(sql.ToString(), pars.ToArray());
conn.Close();
return ds;
}
catch (Exception ex)
{
if (conn.ConnState == ConnectionState.Open) conn.Close();
throw ex;
}
}
/// <summary>
        /// 得到数据字典信息
        /// </summary>
        public static DataSet GetDictionaryData(byte Pvalue, string dictionaryType, DataModels.SUserInfo sUserInfo)
{
try
{
IDBConnection conn = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
try
{
string sql = string.Empty;
OracleParameter[] pars = null;
// The byte is compared through its string form, so byte 1 gives "1" and matches 1.ToString().
// Value 1 returns every entry of the dictionary type, active or not. For any value other than 0 or
// 1, sql stays empty and pars stays null, and both are passed on as they are.
if (Pvalue.ToString() == 1.ToString())
{
sql = "Select DictionaryID,DictionaryType,DictionaryValue,DisplayNo,Remarks,AccountID,ValueFlag,CreateTime,CreateUserID,UpdateTime,UpdateUserID,OPTimeStamp from TP_MST_DataDictionary where DictionaryType = :DictionaryType and AccountID = :AccountID";
pars = new OracleParameter[]{
new OracleParameter(":AccountID",sUserInfo.AccountID), new OracleParameter(":DictionaryType",dictionaryType)};
}
else if (Pvalue.ToString() == 0.ToString())
{
// With 0, only entries whose valueflag is 1 are returned. The flag is bound as the string "1"
// produced by 1.ToString().
sql = "Select DictionaryID,DictionaryType,DictionaryValue,DisplayNo,Remarks,AccountID,ValueFlag,CreateTime,CreateUserID,UpdateTime,UpdateUserID,OPTimeStamp from TP_MST_DataDictionary where valueflag = :valueflag and DictionaryType = :DictionaryType and AccountID = :AccountID";
pars = new OracleParameter[]{
new OracleParameter(":valueflag", 1.ToString()), new OracleParameter(":AccountID",sUserInfo.AccountID), new OracleParameter(":DictionaryType",dictionaryType)};
}
conn.Open();
DataSet ds = conn.GetSqlResultToDs(sql, pars);
conn.Close();
return ds;

}
catch (Exception ex)
{
if (conn.ConnState == ConnectionState.Open) conn.Close();
throw ex;
}
}
catch (Exception ex)
{
throw ex;
}
}

/// <summary>
/// Returns every dictionary entry of the account, active and inactive, across all types. Rows are
/// ordered by DictionaryType and then DisplayNo, so entries of one type are contiguous.
/// </summary>
public static DataSet GetAllDataDictionaryInfo(DataModels.SUserInfo sUserInfo)
{
IDBConnection conn = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
try
{
string sql = "Select DictionaryID,DictionaryType,DictionaryValue,DisplayNo,Remarks,AccountID,ValueFlag,CreateTime,CreateUserID,UpdateTime,UpdateUserID,OPTimeStamp from TP_MST_DataDictionary where AccountID = :AccountID order by DictionaryType,DisplayNo"; OracleParameter[] pars = new OracleParameter[] { new OracleParameter(":AccountID",sUserInfo.AccountID), };
conn.Open();
DataSet ds = conn.GetSqlResultToDs(sql, pars);
conn.Close();
return ds;
}
catch (Exception ex)
{
if (conn.ConnState == ConnectionState.Open) conn.Close();
throw ex;
}
}

/// <summary>
        /// 获取数据字典树
        /// </summary>
        public static DataSet GetDataDictionaryTreeData()
{
// The DataSet is created before the try and filled with two named tables, one per query, on the
// same open connection.
DataSet ds = new DataSet();
try
{
IDBConnection conn = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
try
{
// Neither query here is filtered by account. Only classes with PROGRAMTYPE '1' are read, and both
// queries are ordered by DisplayNo.
string selectSql = @"Select DataDictionaryClass,DataDictionaryClassName,DisplayNo from TP_SYS_DataDictionaryClass where PROGRAMTYPE = '1' Order By DisplayNo";
conn.Open();
// Neither query takes parameters, so null is passed for the parameter array.
DataTable dt = conn.GetSqlResultToDt(selectSql, null);
// The table names are set explicitly, so callers can find each table by name. The type table
// carries DataDictionaryClass, which links each type to its class row.
dt.TableName = "TP_SYS_DataDictionaryClass";
ds.Tables.Add(dt);

// Types are read for all classes, including classes excluded by the PROGRAMTYPE filter above.
selectSql = @"select DataDictionaryType,DataDictionaryTypeName,DataDictionaryClass,DisplayNo from TP_SYS_DataDictionaryType Order By DisplayNo";
DataTable dt2 = conn.GetSqlResultToDt(selectSql, null);
dt2.TableName = "TP_SYS_DataDictionaryType";
ds.Tables.Add(dt2);
conn.Close();
return ds;

}
catch (Exception ex)
{
if (conn.ConnState == ConnectionState.Open) conn.Close();
throw ex;
}
}
catch (Exception ex)
{
throw ex;
}
}

/// <summary>
        /// 获取系统设置
        /// </summary>
        public static DataSet GetSystemData(DataModels.SUserInfo sUserInfo)
{
IDBConnection conn = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
try
{
// Returns every setting row of the account. EditFlag and SettingDefaultValues come back with the
// current SettingValue.
string sql = "Select SettingCode,SettingName,CategoryName,SettingValue,SettingDefaultValues,AccountID,Remarks,Tooltip,EditFlag,UpdateTime,UpdateUserID,OPTimeStamp from TP_MST_SystemSetting where  AccountID = :AccountID"; OracleParameter[] pars = new OracleParameter[] { new OracleParameter(":AccountID",sUserInfo.AccountID), };
conn.Open();
DataSet ds = conn.GetSqlResultToDs(sql, pars);
conn.Close();
return ds;
}
catch (Exception ex)
{
if (conn.ConnState == ConnectionState.Open) conn.Close();
throw ex;
}
}

/// <summary>
        /// 根据参数code编号
        /// </summary>
        public static DataSet GetSystemSettingDataByCode(string settingcode, DataModels.SUserInfo sUserInfo)
{
IDBConnection conn = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
try
{
// The result holds at most the rows matching both the account and the exact SettingCode. If
// nothing matches, an empty table is returned rather than an error.
string sql = "Select SettingCode,SettingName,CategoryName,SettingValue,SettingDefaultValues,AccountID,Remarks,Tooltip,EditFlag,UpdateTime,UpdateUserID,OPTimeStamp from TP_MST_SystemSetting where  AccountID = :AccountID and SettingCode=:SettingCode";
OracleParameter[] pars = new OracleParameter[] { new OracleParameter(":AccountID",sUserInfo.AccountID), new OracleParameter(":SettingCode",settingcode) };
conn.Open();
DataSet ds = conn.GetSqlResultToDs(sql, pars);
conn.Close();
return ds;
}
catch (Exception ex)
{
if (conn.ConnState == ConnectionState.Open) conn.Close();
throw ex;
}
}
/// <summary>
        /// 获取参数信息
        /// </summary>
        private static void GetParameterBySystemType(string settingType, DataModels.SUserInfo sUserInfo, ref string functionName, ref string parameterName)
{
// For a null or empty code the method returns at once, leaving both ref arguments as the caller
// passed them.
if (string.IsNullOrEmpty(settingType))
{
    return;
}
// Maps a setting code to a display group and a parameter label. Codes with both the S_ and SS_
// prefixes are listed, and the match is exact and case-sensitive. For example, "S_LGN_0002" gives
// the login group with the user lock duration label.
switch (settingType)
{
    case "S_LGN_0001":
        functionName = @"系统登录";
        parameterName = "错误密码尝试登录次数";
        break;
    case "S_LGN_0002":
        functionName = @"系统登录";
        parameterName = "用户锁定时长";
        break;
    case "S_LGN_0003":
        functionName = @"系统登录";
        parameterName = "启用MAC地址认证";
        break;
    case "S_LGN_0004":
        functionName = @"系统登录";
        parameterName = "启用登录时段限制";
        break;

    case "SS_LGN_05":
        functionName = @"系统登录";
        parameterName = "启用即时通讯";
        break;

    // Codes with the CMN part are grouped under common settings, while LGN codes fall under system
    // login.
    case "SS_CMN_01":
        functionName = @"共通设置";
        parameterName = "金额小数位数";
        break;
    case "S_CMN_0003":
        functionName = @"共通设置";
        parameterName = "结算账务日期";
        break;
    case "S_CMN_0001":
        functionName = @"共通设置";
        parameterName = "默认用户密码";
        break;
    case "SS_CMN_04":
        functionName = @"共通设置";
        parameterName = "重量小数位数";
        break;
    case "S_CMN_0004":
        functionName = @"共通设置";
        parameterName = "账务时间";
        break;
    case "S_CMN_0002":
        functionName = @"共通设置";
        parameterName = "年度开始月份";
        break;
    case "SS_CMN_07":
        functionName = @"共通设置";
        parameterName = "每页显示数量";
        break;

    // Unknown codes leave functionName and parameterName unchanged, so callers should initialise
    // them before the call.
    default:
        break;
}
}
/// <summary>
        /// 得到厂内分工信息
        /// </summary>
        public static DataSet GetJobsData(byte pValue, DataModels.SUserInfo sUserInfo)
{
IDBConnection conn = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
try
{
string sql = string.Empty;
OracleParameter[] pars = null;
if (pValue.ToString() == 1.ToString())
{
// "0 as Sel" adds a constant column Sel set to 0 on every row, in front of the table's own
// columns.
sql = "Select 0 as Sel,JobsID,JobsCode,JobsName,Remarks,AccountID,ValueFlag,CreateTime,CreateUserID,UpdateTime,UpdateUserID,OPTimeStamp from TP_MST_Jobs where AccountID = :AccountID";
pars = new OracleParameter[]{
new OracleParameter(":AccountID",sUserInfo.AccountID)};
}
else if (pValue.ToString() == 0.ToString())
{
// Parameters are given in the same order as their placeholders: first valueflag, then AccountID.
sql = "Select 0 as Sel,JobsID,JobsCode,JobsName,Remarks,AccountID,ValueFlag,CreateTime,CreateUserID,UpdateTime,UpdateUserID,OPTimeStamp from TP_MST_Jobs where valueflag = :valueflag and AccountID = :AccountID";
pars = new OracleParameter[]{
new OracleParameter(":valueflag", 1.ToString()), new OracleParameter(":AccountID",sUserInfo.AccountID)};
}
conn.Open();
DataSet ds = conn.GetSqlResultToDs(sql, pars);
conn.Close();
return ds;

}
catch (Exception ex)
{
if (conn.ConnState == ConnectionState.Open) conn.Close();
throw ex;
}
}

/// <summary>
/// Unlike GetJobsData, this has no Sel column and no valueflag filter, so inactive jobs are
/// included.
/// </summary>
public static DataSet GetAllJobsInfo(DataModels.SUserInfo sUserInfo)
{
IDBConnection conn = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
try
{
string sql = "Select JobsID,JobsCode,JobsName,Remarks,AccountID,ValueFlag,CreateTime,CreateUserID,UpdateTime,UpdateUserID,OPTimeStamp from TP_MST_Jobs where AccountID = :AccountID"; OracleParameter[] pars = new OracleParameter[] { new OracleParameter(":AccountID",sUserInfo.AccountID), };
conn.Open();
DataSet ds = conn.GetSqlResultToDs(sql, pars);
conn.Close();
return ds;
}
catch (Exception ex)
{
if (conn.ConnState == ConnectionState.Open) conn.Close();
throw ex;
}
}
/// <summary>
        /// 得到职位信息
        /// </summary>
        public static DataSet GetPostData(byte pValue, DataModels.SUserInfo sUserInfo)
{
IDBConnection conn = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
try
{
string sql = string.Empty;
OracleParameter[] pars = null;
// Value 1 returns all posts of the account; value 0 returns only active ones. Any other byte
// leaves sql empty and pars null.
if (pValue.ToString() == 1.ToString())
{
sql = "Select PostID,PostCode,PostName,Remarks,AccountID,ValueFlag,CreateTime,CreateUserID,UpdateTime,UpdateUserID,OPTimeStamp from TP_MST_Post where AccountID = :AccountID";
pars = new OracleParameter[]{
new OracleParameter(":AccountID",sUserInfo.AccountID)};
}
else if (pValue.ToString() == 0.ToString())
{
sql = "Select PostID,PostCode,PostName,Remarks,AccountID,ValueFlag,CreateTime,CreateUserID,UpdateTime,UpdateUserID,OPTimeStamp from TP_MST_Post where valueflag = :valueflag and AccountID = :AccountID";
pars = new OracleParameter[]{
new OracleParameter(":valueflag", 1.ToString()), new OracleParameter(":AccountID",sUserInfo.AccountID)};
}
conn.Open();
DataSet ds = conn.GetSqlResultToDs(sql, pars);
conn.Close();
return ds;

}
catch (Exception ex)
{
if (conn.ConnState == ConnectionState.Open) conn.Close();
throw ex;
}
}

/// <summary>
/// Same rows as GetPostData with value 1: all posts of the account, active and inactive.
/// </summary>
public static DataSet GetAllPostInfo(DataModels.SUserInfo sUserInfo)
{
IDBConnection conn = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
try
{
string sql = "Select PostID,PostCode,PostName,Remarks,AccountID,ValueFlag,CreateTime,CreateUserID,UpdateTime,UpdateUserID,OPTimeStamp from TP_MST_Post where AccountID = :AccountID"; OracleParameter[] pars = new OracleParameter[] { new OracleParameter(":AccountID",sUserInfo.AccountID), };
conn.Open();
DataSet ds = conn.GetSqlResultToDs(sql, pars);
conn.Close();
return ds;
}
catch (Exception ex)
{
if (conn.ConnState == ConnectionState.Open) conn.Close();
throw ex;
}
}
/// <summary>
        /// 得到缺陷信息
        /// </summary>
        public static DataSet GetDefectData(byte pValue, DataModels.SUserInfo sUserInfo)
{
IDBConnection conn = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
try
{
string sql = string.Empty;
OracleParameter[] pars = null;
if (pValue.ToString() == 1.ToString())
{
// Defect columns are qualified with the table name because two tables are joined. The left join
// keeps defects with no matching type, whose DEFECTTYPENAME is then null.
sql = "Select 0 as Sel,TP_MST_Defect.DefectID,TP_MST_Defect.DefectCode,TP_MST_Defect.DefectName,TP_MST_Defect.Remarks,TP_MST_Defect.AccountID,TP_MST_Defect.ValueFlag,TP_MST_Defect.CreateTime,TP_MST_Defect.CreateUserID,TP_MST_Defect.UpdateTime,TP_MST_Defect.UpdateUserID,TP_MST_Defect.OPTimeStamp,TP_MST_Defect.DEFECTTYPEID,TP_MST_DEFECTTYPE.DEFECTTYPENAME from TP_MST_Defect left join TP_MST_DEFECTTYPE on TP_MST_Defect.DEFECTTYPEID=TP_MST_DEFECTTYPE.DEFECTTYPEID where TP_MST_Defect.AccountID = :AccountID";
pars = new OracleParameter[]{
new OracleParameter(":AccountID",sUserInfo.AccountID)};
}
else if (pValue.ToString() == 0.ToString())
{
// Both the valueflag filter and the account filter are applied to TP_MST_Defect, not to the joined
// type table.
sql = "Select 0 as Sel,TP_MST_Defect.DefectID,TP_MST_Defect.DefectCode,TP_MST_Defect.DefectName,TP_MST_Defect.Remarks,TP_MST_Defect.AccountID,TP_MST_Defect.ValueFlag,TP_MST_Defect.CreateTime,TP_MST_Defect.CreateUserID,TP_MST_Defect.UpdateTime,TP_MST_Defect.UpdateUserID,TP_MST_Defect.OPTimeStamp,TP_MST_Defect.DEFECTTYPEID,TP_MST_DEFECTTYPE.DEFECTTYPENAME from TP_MST_Defect left join TP_MST_DEFECTTYPE on TP_MST_Defect.DEFECTTYPEID=TP_MST_DEFECTTYPE.DEFECTTYPEID where TP_MST_Defect.valueflag = :valueflag and TP_MST_Defect.AccountID = :AccountID";
pars = new OracleParameter[]{
new OracleParameter(":valueflag", 1.ToString()), new OracleParameter(":AccountID",sUserInfo.AccountID)};
}
conn.Open();
DataSet ds = conn.GetSqlResultToDs(sql, pars);
conn.Close();
return ds;

}
catch (Exception ex)
{
if (conn.ConnState == ConnectionState.Open) conn.Close();
throw ex;
}
}

public static DataSet GetAllDefectInfo(DataModels.SUserInfo sUserInfo)
{
IDBConnection conn = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
try
{
// This reads TP_MST_Defect alone, with no Sel column and no type name. It adds displayno, which
// GetDefectData does not return.
string sql = "Select DefectID,DefectCode,DefectName,Remarks,AccountID,ValueFlag,CreateTime,CreateUserID,UpdateTime,UpdateUserID,OPTimeStamp,DefectTypeID  ,displayno from TP_MST_Defect where AccountID = :AccountID"; OracleParameter[] pars = new OracleParameter[] { new OracleParameter(":AccountID",sUserInfo.AccountID), };
conn.Open();
DataSet ds = conn.GetSqlResultToDs(sql, pars);
conn.Close();
return ds;
}
catch (Exception ex)
{
if (conn.ConnState == ConnectionState.Open) conn.Close();
throw ex;
}

}
/// <summary>
        /// 获取辊棒类型
        /// </summary>
        public static DataSet GetGMouldTypeData(byte pValue, DataModels.SUserInfo sUserInfo)
{
IDBConnection conn = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
try
{
string sql = string.Empty;
OracleParameter[] pars = null;
// Value 1 returns all GMould types of the account, including CanManyTimes; value 0 keeps only rows
// whose valueflag is 1.
if (pValue.ToString() == 1.ToString())
{
sql = "Select GMouldTypeID,GMouldTypeCode,GMouldTypeName,CanManyTimes,Remarks,AccountID,ValueFlag,CreateTime,CreateUserID,UpdateTime,UpdateUserID,OPTimeStamp from TP_MST_GMouldType where AccountID = :AccountID";
pars = new OracleParameter[]{
new OracleParameter(":AccountID",sUserInfo.AccountID)};
}
else if (pValue.ToString() == 0.ToString())
{
sql = "Select GMouldTypeID,GMouldTypeCode,GMouldTypeName,CanManyTimes,Remarks,AccountID,ValueFlag,CreateTime,CreateUserID,UpdateTime,UpdateUserID,OPTimeStamp from TP_MST_GMouldType where valueflag = :valueflag and AccountID = :AccountID";
pars = new OracleParameter[]{
new OracleParameter(":valueflag", 1.ToString()), new OracleParameter(":AccountID",sUserInfo.AccountID)};
}
conn.Open();
DataSet ds = conn.GetSqlResultToDs(sql, pars);
conn.Close();
return ds;

}
catch (Exception ex)
{
if (conn.ConnState == ConnectionState.Open) conn.Close();
throw ex;
}
}

/// <summary>
/// Returns the same columns as GetGMouldTypeData with value 1, for every row of the account.
/// </summary>
public static DataSet GetAllGMouldTypeInfo(DataModels.SUserInfo sUserInfo)
{
IDBConnection conn = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
try
{
string sql = "Select GMouldTypeID,GMouldTypeCode,GMouldTypeName,CanManyTimes,Remarks,AccountID,ValueFlag,CreateTime,CreateUserID,UpdateTime,UpdateUserID,OPTimeStamp from TP_MST_GMouldType where AccountID = :AccountID"; OracleParameter[] pars = new OracleParameter[] { new OracleParameter(":AccountID",sUserInfo.AccountID), };
conn.Open();
DataSet ds = conn.GetSqlResultToDs(sql, pars);
conn.Close();
return ds;
}
catch (Exception ex)
{
if (conn.ConnState == ConnectionState.Open) conn.Close();
throw ex;
}
}
}
}
