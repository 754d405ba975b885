/*
 * Provides Oracle data access for master-data lookups and for goods attachment and defect-position
 * records, each as a static method of the partial SystemModuleLogic class. Read methods create a
 * fresh connection from ClsDbFactory with DataManager.ConnectionString. They run either a stored
 * procedure that returns a ref cursor or a parameterised SELECT, return the resulting DataSet, and
 * close the connection in a finally block. The attachment writers open their own transaction, take
 * an ID from SEQ_MST_Attachment_ID for each new file, insert it into TP_MST_Attachment and link it
 * to a goods row in TP_MST_GoodsAttachment, then commit once after the loop or roll back on an
 * exception. SaveGoodsDefectPosition works inside a transaction the caller passes in and leaves
 * commit and cleanup to that caller.
 */
using Brisalin.IBOSS.PRD.Basics.DataAccess;
using Brisalin.IBOSS.PRD.Service.DataModels;
using Brisalin.IBOSS.PRD.WCF.DataModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Oracle.DataAccess.Client;
using System.Data;

namespace Brisalin.IBOSS.PRD.Service.SystemModuleLogic
{
	public partial class SystemModuleLogic
	{
		/// <summary>
		/// Returns the worker cursor for the caller's account as a DataSet, using a connection
		/// created for this call alone.
		/// </summary>
		public static DataSet GetWorker(SUserInfo sUserInfo)
		{
			IDBConnection idb = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
			try
			{
				idb.Open();
				OracleParameter[] op = new OracleParameter[2];
				op[0] = new OracleParameter("accountID", OracleDbType.Int32, sUserInfo.AccountID, ParameterDirection.Input);
				// The ref cursor output follows the input parameter, and the procedure's result
				// set comes back through it.
				op[1] = new OracleParameter("rs_worker", OracleDbType.RefCursor, ParameterDirection.Output);
				return idb.ExecStoredProcedure("PRO_MST_GetWorker", op);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				// The connection is closed only when it is open, so the finally does not act on a
				// connection whose Open call failed.
				if (idb.ConnState == ConnectionState.Open)
				{
					idb.Close();
				}
			}
		}

		/// <summary>
		/// Uses the same open, execute and close pattern as GetWorker, reading the jobs cursor for
		/// the caller's account.
		/// </summary>
		public static DataSet GetJobs(SUserInfo sUserInfo)
		{
			IDBConnection idb = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
			try
			{
				idb.Open();
				OracleParameter[] op = new OracleParameter[2];
				op[0] = new OracleParameter("accountID", OracleDbType.Int32, sUserInfo.AccountID, ParameterDirection.Input);
				op[1] = new OracleParameter("rs_jobs", OracleDbType.RefCursor, ParameterDirection.Output);
				return idb.ExecStoredProcedure("PRO_MST_GetJobs", op);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				if (idb.ConnState == ConnectionState.Open)
				{
					idb.Close();
				}
			}
		}

		/// <summary>
		/// Uses the same pattern as GetWorker, reading the defect cursor for the caller's account.
		/// </summary>
		public static DataSet GetDefect(SUserInfo sUserInfo)
		{
			IDBConnection idb = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
			try
			{
				idb.Open();
                OracleParameter[] op = new OracleParameter[2];
                op[0] = new OracleParameter("accountID", OracleDbType.Int32, sUserInfo.AccountID, ParameterDirection.Input);
                op[1] = new OracleParameter("rs_defect", OracleDbType.RefCursor, ParameterDirection.Output);
                return idb.ExecStoredProcedure("PRO_MST_GetDefect", op); 
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				if (idb.ConnState == ConnectionState.Open)
				{
					idb.Close();
				}
			}
		}

		/// <summary>
		/// 获取货号下附件
		/// </summary>
		public static DataSet GetImageByGoodsId(SUserInfo sUserInfo,int goodsId)
		{
			IDBConnection idb = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
			try
			{
				idb.Open();
				// The account and goods ID are inputs and the result cursor is last; goodsId is
				// passed through unchecked, so the procedure decides what an unknown ID returns.
				OracleParameter[] op = new OracleParameter[3];
				op[0] = new OracleParameter("in_accountID", OracleDbType.Int32, sUserInfo.AccountID, ParameterDirection.Input);
				op[1] = new OracleParameter("in_goodsID", OracleDbType.Int32, goodsId, ParameterDirection.Input);
				op[2] = new OracleParameter("rs_result", OracleDbType.RefCursor, ParameterDirection.Output);
				return idb.ExecStoredProcedure("PRO_MST_GetImageByGoodsId", op);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				if (idb.ConnState == ConnectionState.Open)
				{
					idb.Close();
				}
			}
		}

		/// <summary>
		/// Inserts every entity in AttList as a new attachment linked to goods mainId in one
		/// transaction. It returns the number of TP_MST_Attachment rows inserted, so two entities
		/// that each insert one row give 2. An empty list runs no statements, commits and returns
		/// 0.
		/// </summary>
		public static int AddAttachment(List<GoodsAttachmentEntity> AttList,int mainId,SUserInfo userInfo)
		{
			IDBTransaction idbOpt = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle,DataManager.ConnectionString);
			try
			{
				idbOpt.Connect();
				int AttachNum = 0;
				int GoodsAttachNum = 0;
				// One builder is cleared and refilled for each statement, so only the current SQL
				// text is sent.
				StringBuilder strSql = new StringBuilder();

				foreach(GoodsAttachmentEntity gAttEntity in AttList)
				{
					strSql.Clear();
					// The sequence value is fetched before either insert, so the same AttachmentID
					// is written into both the attachment row and its link row.
					strSql.Append("select SEQ_MST_Attachment_ID.nextval from dual");
					// GetSqlResultToStr yields the sequence value as text, so it is converted back
					// to int here.
					int AttachmentID = Convert.ToInt32(idbOpt.GetSqlResultToStr(strSql.ToString(),null));

					strSql.Clear();
					strSql.Append(@"Insert into TP_MST_Attachment(AttachmentID,FileName,FilePath,AccountID,ValueFlag,
                                   CreateUserID,UpdateUserID)
                                   Values(:AttachmentID,:FileName,:FilePath,:AccountID,:ValueFlag,
                                   :CreateUserID,:UpdateUserID)");
					// ValueFlag is fixed at 1 for new rows. FileName and FilePath come straight
					// from the entity, and the current user is recorded as both creator and
					// updater.
					OracleParameter[] op = new OracleParameter[]{
						new OracleParameter(":AttachmentID",OracleDbType.Int32,AttachmentID,ParameterDirection.Input),
					    new OracleParameter(":FileName",OracleDbType.Varchar2,gAttEntity.FileName,ParameterDirection.Input),
					    new OracleParameter(":FilePath",OracleDbType.Varchar2,gAttEntity.FilePath,ParameterDirection.Input),
					    new OracleParameter(":AccountID",OracleDbType.Int32,userInfo.AccountID,ParameterDirection.Input),
					    new OracleParameter(":ValueFlag",OracleDbType.Int32,1,ParameterDirection.Input),
					    new OracleParameter(":CreateUserID",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input),
					    new OracleParameter(":UpdateUserID",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input)
					};
					AttachNum += idbOpt.ExecuteNonQuery(strSql.ToString(),op);

					strSql.Clear();
					// The link row ties goods mainId to the AttachmentID drawn above. Both inserts
					// run on idbOpt before the single Commit, so a failure here also undoes the
					// attachment insert.
					strSql.Append(@"Insert into TP_MST_GoodsAttachment(GoodsID,AttachmentID,CreateUserID,UpdateUserID)
                                   Values(:GoodsID,:AttachmentID,:CreateUserID,:UpdateUserID)");
					OracleParameter[] goodsOp = new OracleParameter[]{
						new OracleParameter(":GoodsID",OracleDbType.Int32 ,mainId,ParameterDirection.Input),
					    new OracleParameter(":AttachmentID",OracleDbType.Int32 ,AttachmentID,ParameterDirection.Input),
					    new OracleParameter(":CreateUserID",OracleDbType.Int32 ,userInfo.UserID,ParameterDirection.Input),
					    new OracleParameter(":UpdateUserID",OracleDbType.Int32 ,userInfo.UserID,ParameterDirection.Input)
					};
					GoodsAttachNum += idbOpt.ExecuteNonQuery(strSql.ToString(),goodsOp);

					strSql.Clear(); 
				}

				// The commit runs only after every entity has been written, so a failure partway
				// through keeps none of this call's rows.
				idbOpt.Commit();
				idbOpt.Disconnect();

				return AttachNum;
			}
			catch(Exception ex)
			{
				// The rollback and disconnect run only if the connection is still open, and the
				// exception is then rethrown to the caller.
				if (idbOpt.ConnState == ConnectionState.Open)
				{
					idbOpt.Rollback();
					idbOpt.Disconnect();
				}
				throw ex;
			}
		}

		/// <summary>
		/// Applies a mixed list to goods mainId in one transaction. Entities with IsUpdateAdd 0
		/// have their ValueFlag changed, and any other value is inserted as a new attachment in the
		/// same way as AddAttachment. The return value adds updated and inserted TP_MST_Attachment
		/// rows together.
		/// </summary>
		public static int UpdateAttachment(List<GoodsAttachmentEntity> AttList,int mainId,SUserInfo userInfo)
		{
			IDBTransaction idbOpt = ClsDbFactory.CreateDBTransaction(DataBaseType.Oracle,DataManager.ConnectionString);
			try
			{
				idbOpt.Connect();
				int AttachNum = 0;
				int GoodsAttachNum = 0;
				StringBuilder strSql = new StringBuilder();

				foreach(GoodsAttachmentEntity gAttEntity in AttList)
				{
					OracleParameter[] op;
					// IsUpdateAdd 0 marks an existing attachment, which is found through the
					// entity's AttachmentID.
					if(gAttEntity.IsUpdateAdd == 0){
						strSql.Clear();
						strSql.Append(@"Update TP_MST_Attachment set ValueFlag = :ValueFlag,UpdateUserID=:UpdateUserID
                                    Where AttachmentID = :AttachmentID");
						// Here ValueFlag comes from the entity, while the insert branch always
						// writes 1.
						op = new OracleParameter[]{
						   new OracleParameter(":ValueFlag",OracleDbType.Int32,gAttEntity.ValueFlag,ParameterDirection.Input),
						   new OracleParameter(":UpdateUserID",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input),
						   new OracleParameter(":AttachmentID",OracleDbType.Int32,gAttEntity.AttachmentID,ParameterDirection.Input)
						};
						AttachNum += idbOpt.ExecuteNonQuery(strSql.ToString(),op);

						strSql.Clear();
						// This update reuses op, because :ValueFlag, :UpdateUserID and
						// :AttachmentID appear in the same order as in the attachment update. It
						// matches on AttachmentID alone, so every link row for that attachment
						// changes whatever goods it points to, and mainId plays no part in this
						// branch.
						strSql.Append(@"Update TP_MST_GoodsAttachment
                                   Set ValueFlag = :ValueFlag,UpdateUserID=:UpdateUserID
                                   Where AttachmentID = :AttachmentID");
						GoodsAttachNum += idbOpt.ExecuteNonQuery(strSql.ToString(),op);

						strSql.Clear();
					}else{
						// This insert branch takes a new sequence ID, writes an attachment row
						// with ValueFlag 1, then writes a link row to mainId.
						strSql.Clear();
						strSql.Append("select SEQ_MST_Attachment_ID.nextval from dual");
						int AttachmentID = Convert.ToInt32(idbOpt.GetSqlResultToStr(strSql.ToString(),null));

						strSql.Clear();
						strSql.Append(@"Insert into TP_MST_Attachment(AttachmentID,FileName,FilePath,AccountID,ValueFlag,
                                    CreateUserID,UpdateUserID)
                                    Values(:AttachmentID,:FileName,:FilePath,:AccountID,:ValueFlag,
                                    :CreateUserID,:UpdateUserID)");
						op = new OracleParameter[]{
						    new OracleParameter(":AttachmentID",OracleDbType.Int32,AttachmentID,ParameterDirection.Input),
						    new OracleParameter(":FileName",OracleDbType.Varchar2,gAttEntity.FileName,ParameterDirection.Input),
						    new OracleParameter(":FilePath",OracleDbType.Varchar2,gAttEntity.FilePath,ParameterDirection.Input),
						    new OracleParameter(":AccountID",OracleDbType.Int32,userInfo.AccountID,ParameterDirection.Input),
						    new OracleParameter(":ValueFlag",OracleDbType.Int32,1,ParameterDirection.Input),
						    new OracleParameter(":CreateUserID",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input),
						    new OracleParameter(":UpdateUserID",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input)
						};
						AttachNum += idbOpt.ExecuteNonQuery(strSql.ToString(),op);

						strSql.Clear();
						strSql.Append(@"Insert into TP_MST_GoodsAttachment(GoodsID,AttachmentID,CreateUserID,UpdateUserID)
                                   Values(:GoodsID,:AttachmentID,:CreateUserID,:UpdateUserID)");
						OracleParameter[] goodsOp = new OracleParameter[]{
						   new OracleParameter(":GoodsID",OracleDbType.Int32 ,mainId,ParameterDirection.Input),
						   new OracleParameter(":AttachmentID",OracleDbType.Int32 ,AttachmentID,ParameterDirection.Input),
						   new OracleParameter(":CreateUserID",OracleDbType.Int32 ,userInfo.UserID,ParameterDirection.Input),
						   new OracleParameter(":UpdateUserID",OracleDbType.Int32 ,userInfo.UserID,ParameterDirection.Input)
						};
						GoodsAttachNum += idbOpt.ExecuteNonQuery(strSql.ToString(),goodsOp);

						strSql.Clear();   
					}
				}

				// A single commit covers every update and insert in the list, so a failure in any
				// entity leaves none applied.
				idbOpt.Commit();
				idbOpt.Disconnect();

				return AttachNum;
			}
			catch(Exception ex)
			{
				if (idbOpt.ConnState == ConnectionState.Open)
				{
					idbOpt.Rollback();
					idbOpt.Disconnect();
				}
				throw ex;
			}
		}

		/// <summary>
		/// Returns the GoodsID and all attachment columns for each active link row of one goods.
		/// Only goodsAtt.ValueFlag is tested, so the attachment row's own ValueFlag does not filter
		/// the result, and no account condition applies.
		/// </summary>
		public static DataSet GetAttachmentByGoodsId(int goodsId)
		{
			IDBConnection idb = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
			try
			{
				idb.Open();
				string sqlstr = @"Select goodsAtt.GoodsID,att.* from TP_MST_GoodsAttachment goodsAtt
                                  Inner join TP_MST_Attachment att
                                  On goodsAtt.AttachmentID = att.AttachmentID
                                  Where goodsAtt.ValueFlag = 1 and goodsAtt.GoodsID = :GoodsID";
				OracleParameter[] op = new OracleParameter[]{
					new OracleParameter(":GoodsID",OracleDbType.Int32,goodsId,ParameterDirection.Input)
				};
				return idb.GetSqlResultToDs(sqlstr,op);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				if (idb.ConnState == ConnectionState.Open)
				{
					idb.Close();
				}
			}
		}

		/// <summary>
		/// 额外分色 缺陷位置
		/// </summary>
		public static DataSet GetDefectPosition(DefectPositionEntity dpEntity, SUserInfo userInfo)
		{
			IDBConnection idb = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
			try
			{
				idb.Open();
				// The ID, code and name from dpEntity go to the procedure as inputs along with the
				// account, and PRO_MST_GetDefectPosition decides how each is matched.
				OracleParameter[] op = new OracleParameter[5];
				op[0] = new OracleParameter("in_DefectPositionID", OracleDbType.Int32, dpEntity.DefectPositionID, ParameterDirection.Input);
				op[1] = new OracleParameter("in_DefectPositionCode", OracleDbType.Varchar2, dpEntity.DefectPositionCode, ParameterDirection.Input);
				op[2] = new OracleParameter("in_DefectPositionName", OracleDbType.Varchar2, dpEntity.DefectPositionName, ParameterDirection.Input);
				op[3] = new OracleParameter("in_AccountID", OracleDbType.Int32, userInfo.AccountID, ParameterDirection.Input);
				op[4] = new OracleParameter("out_rs_defect", OracleDbType.RefCursor, ParameterDirection.Output);
				return idb.ExecStoredProcedure("PRO_MST_GetDefectPosition", op);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				if (idb.ConnState == ConnectionState.Open)
				{
					idb.Close();
				}
			}
		}

		/// <summary>
		/// 根据goodsId 获取货号额外分色时记录的缺陷位置集合
		/// </summary>
		public static DataSet getGoodsDefectPositionByGoodsId(int GoodsId)
		{
			IDBConnection idb = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
			try
			{
				idb.Open();
				// Returns every defect-position link for the goods, with code, name and remarks
				// joined from TP_MST_DefectPosition; no ValueFlag or account filter is applied.
				string sqlstr = @"select gdp.*,dp.DefectPositionCode,dp.DefectPositionName,dp.Remarks
                        from TP_MST_GoodsDefectPosition gdp
                        inner join TP_MST_DefectPosition dp
                        on gdp.DefectPositionID=dp.DefectPositionID
                        where gdp.GoodsID=:GoodsID";
				OracleParameter[] op = new OracleParameter[]{
					new OracleParameter(":GoodsID",OracleDbType.Int32,GoodsId,ParameterDirection.Input)
				};
				return idb.GetSqlResultToDs(sqlstr,op);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				if (idb.ConnState == ConnectionState.Open)
				{
					idb.Close();
				}
			}
		}

		/// <summary>
		/// 保存goods的缺陷位置
		/// </summary>
		public static int SaveGoodsDefectPosition(IDBTransaction oracleTrConn, List<int> dpList,int GoodsId, SUserInfo userInfo)
		{
			// Runs on the caller's transaction and never commits, rolls back or disconnects, so
			// the caller owns all three. It returns the summed insert counts, an empty list gives
			// 0, and a repeated ID is inserted once per occurrence.
			try
			{
				int i = 0;
				foreach(int did in dpList)
				{
					// CreateTime is taken from the database's sysdate rather than from the
					// application clock.
					string insertsql = @"Insert into TP_MST_GoodsDefectPosition(GoodsID,DefectPositionID,
                        CreateTime,CreateUserID) Values(:GoodsID,:DefectPositionID,sysdate,:CreateUserID)";
					OracleParameter[] op = new OracleParameter[3];
					op[0] = new OracleParameter(":GoodsID",OracleDbType.Int32,GoodsId,ParameterDirection.Input);
					op[1] = new OracleParameter(":DefectPositionID",OracleDbType.Int32,did,ParameterDirection.Input);
					op[2] = new OracleParameter(":CreateUserID",OracleDbType.Int32,userInfo.UserID,ParameterDirection.Input);
					i += oracleTrConn.ExecuteNonQuery(insertsql,op);
				}
				return i;
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		public static DataSet GetGMouldType(SUserInfo userInfo)
		{
			IDBConnection idb = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
			try
			{
				idb.Open();
				OracleParameter[] op = new OracleParameter[3];
				op[0] = new OracleParameter("in_accountID", OracleDbType.Int32, userInfo.AccountID, ParameterDirection.Input);
				// in_valueFlag is always 1 here, so the caller cannot ask for mould types with
				// another flag value.
				op[1] = new OracleParameter("in_valueFlag", OracleDbType.Int32, 1, ParameterDirection.Input);
				op[2] = new OracleParameter("out_result", OracleDbType.RefCursor, ParameterDirection.Output);
				return idb.ExecStoredProcedure("PRO_MST_GetMouldType", op);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				if (idb.ConnState == ConnectionState.Open)
				{
					idb.Close();
				}
			}
		}

		public static DataSet GetGoodsLevel(int type,SUserInfo userInfo)
		{
			IDBConnection idb = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
			try
			{
				idb.Open();
				string sqlstr = "";
				// Types 1 and 3 both select semi-finished levels ordered by SFEDisplayNo, type 2
				// selects finished levels ordered by FEDisplayNo, and any other type leaves sqlstr
				// empty. The level columns are aliased DefectFlagID and DefectFlagName for the
				// caller.
				if(type == 1 || type == 3)
				{
					sqlstr = @"select GoodsLevelID as DefectFlagID,GoodsLevelName as DefectFlagName,GoodsLevelTypeID from TP_MST_GoodsLevel where IsSemiFinishedEx=1 and AccountID=:AccountID and ValueFlag=1 order by SFEDisplayNo";
				}else if(type == 2){
					sqlstr = @"select GoodsLevelID as DefectFlagID,GoodsLevelName as DefectFlagName,GoodsLevelTypeID from TP_MST_GoodsLevel where IsFinishedEx=1 and AccountID=:AccountID and ValueFlag=1 order by FEDisplayNo";
				}
				OracleParameter[] op = new OracleParameter[]{
					new OracleParameter(":AccountID",userInfo.AccountID)
				};
				return idb.GetSqlResultToDs(sqlstr,op);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				if (idb.ConnState == ConnectionState.Open)
				{
					idb.Close();
				}
			}
		}

		public static DataSet GetAuditStatus()
		{
			IDBConnection idb = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
			try
			{
				idb.Open();
				// Returns every audit status with no filter, ordered by DisplayNo.
				string sqlstr = @"Select * from TP_SYS_AuditStatus Order by DisplayNo";
				return idb.GetSqlResultToDs(sqlstr,null);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				if (idb.ConnState == ConnectionState.Open)
				{
					idb.Close();
				}
			}
		}

		public static DataSet GetProdureList(SearchProductionLineEntity productionLineEntity,SUserInfo sUserInfo)
		{
			IDBConnection idb = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
			try
			{
				idb.Open();
				OracleParameter[] op = new OracleParameter[5];
				// The production line code, name and ProcuteLineIDS are bound to the
				// procedure-named NVarchar2 inputs of PRO_PC_GetProcedureList, followed by the
				// account and then the output cursor.
				op[0] = new OracleParameter("in_procedureCode", OracleDbType.NVarchar2, productionLineEntity.ProductionLineCode, ParameterDirection.Input);
				op[1] = new OracleParameter("in_procedureName", OracleDbType.NVarchar2, productionLineEntity.ProductionLineName, ParameterDirection.Input);
				op[2] = new OracleParameter("in_procedureIDS", OracleDbType.NVarchar2, productionLineEntity.ProcuteLineIDS, ParameterDirection.Input);
				op[3] = new OracleParameter("in_accountID", OracleDbType.Int32, sUserInfo.AccountID, ParameterDirection.Input);
				op[4] = new OracleParameter("out_result", OracleDbType.RefCursor, ParameterDirection.Output);
				return idb.ExecStoredProcedure("PRO_PC_GetProcedureList", op);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				if (idb.ConnState == ConnectionState.Open)
				{
					idb.Close();
				}
			}
		}
		/// <summary>
		/// 工价类型
		/// </summary>
		public static DataSet GetJobsPriceType()
		{
			IDBConnection idb = ClsDbFactory.CreateDBConnection(DataBaseType.Oracle, DataManager.ConnectionString);
			try
			{
				idb.Open();
				// Returns every price type with no filter, ordered by DisplayNo, on a connection
				// closed in finally.
				string sqlstr = @"Select * from TP_SYS_JobsPriceType Order by DisplayNo";
				return idb.GetSqlResultToDs(sqlstr,null);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			finally
			{
				if (idb.ConnState == ConnectionState.Open)
				{
					idb.Close();
				}
			}
		}
	}
}
