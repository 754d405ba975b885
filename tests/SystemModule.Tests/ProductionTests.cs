using System.Data;
using Brisalin.IBOSS.PRD.Service.DataModels;
using Brisalin.IBOSS.PRD.Service.SystemModuleLogic;
using Brisalin.IBOSS.PRD.WCF.DataModels;
using Xunit;

namespace SystemModule.Tests
{
    public class ProductionTests
    {
        /// <summary>A production line with two procedures; lines are production data that this layer only reads.</summary>
        internal static int NewLine(SUserInfo admin, string code)
        {
            int line = int.Parse(Session.Scalar("insert into tp_pc_productionline (productionlinecode, productionlinename, displayno, accountid) values ('" + code + "', 'Line " + code + "', 1, " + admin.AccountID + ") returning productionlineid"));
            Session.Scalar("insert into tp_pc_procedure (procedurecode, procedurename, productionlineid, nodeno, displayno, undoflag, accountid) values ('" + code + "-1', 'Cast', " + line + ", 1, 1, 1, " + admin.AccountID + "), ('" + code + "-2', 'Fire', " + line + ", 2, 2, 0, " + admin.AccountID + ")");
            return line;
        }
    }
}
