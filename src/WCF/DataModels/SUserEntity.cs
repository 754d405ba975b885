/*
 * A property bag with no logic. CanSmartLogin, CanPCLogin, CanLoginPRD, CanLoginMBC, IsWorker,
 * IsGroutingWorker and Ispublicbody are ints that read 0 when unset. PostID, BarcodePrinterID,
 * PLCID and both limit times are nullable, while IsValueFlag and IsLocked are strings, unlike the
 * int ValueFlag. UserJobs is a DataTable that is null until set.
 */
using System;
using System.Data;

namespace Brisalin.IBOSS.PRD.WCF.DataModels
{
    /// <summary>
    /// A user and the filters of a user search.
    /// </summary>
    public class SUserEntity
    {
        public int UserID { get; set; }

        public string UserCode { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public int OrganizationID { get; set; }

        public string LimitMAC { get; set; }

        public DateTime? LimitStartTime { get; set; }

        public DateTime? LimitEndTime { get; set; }

        public int CanSmartLogin { get; set; }

        public int CanPCLogin { get; set; }

        public int IsWorker { get; set; }

        public int IsGroutingWorker { get; set; }

        public int Ispublicbody { get; set; }

        public int? PostID { get; set; }

        public int CanLoginPRD { get; set; }

        public int CanLoginMBC { get; set; }

        public int? BarcodePrinterID { get; set; }

        public int? PLCID { get; set; }

        public string Remarks { get; set; }

        public int ValueFlag { get; set; }

        public string IsValueFlag { get; set; }

        public string IsLocked { get; set; }

        public DataTable UserJobs { get; set; }
    }
}
