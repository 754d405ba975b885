/*
 * Top-level statements that return the exit code: 1 when the first table of the sign-in result has
 * no rows, otherwise 0 after printing. The first row of that table gives the account and user that
 * the user search runs as.
 */
using System;
using System.Data;
using Brisalin.IBOSS.PRD.Service.DataModels;
using Brisalin.IBOSS.PRD.Service.SystemModuleLogic;
using Brisalin.IBOSS.PRD.WCF.DataModels;

// Signs in as the first user of db/ and lists the users of its account set.
LoginRequestEntity login = new LoginRequestEntity
{
    AccountCode = "SYS", UserCode = "admin", Password = "E1DB6F0379E148A24BE84916D1457BD0",
    MACAddress = "00-00-00-00-00-00", ComputerName = Environment.MachineName, IPAddress = "127.0.0.1"
};
DataTable signedIn = SystemModuleLogic.DoLoginRefresh(login, "1").Tables[0];
if (signedIn.Rows.Count == 0)
{
    Console.WriteLine("Sign-in failed.");
    return 1;
}
DataRow me = signedIn.Rows[0];
Console.WriteLine("Signed in as {0} ({1}), {2}, session {3}", me["username"], me["usercode"], me["organizationname"], login.SessionKey);
// These are unboxing casts, so a column that comes back as another type, such as decimal, or as
// DBNull throws InvalidCastException here.
SUserInfo user = new SUserInfo { AccountID = (int)me["accountid"], AccountCode = (string)me["accountcode"], UserID = (int)me["userid"] };
foreach (DataRow row in SystemModuleLogic.SearchUserData(new SUserEntity(), user).Tables[0].Rows)
{
    Console.WriteLine("{0,-12} {1,-20} {2}", row["usercode"], row["username"], row["organizationname"]);
}
return 0;
