/*
 * A property bag with no logic. Only the strings can be null: unset numbers read as 0, and an
 * unset OPTimeStamp holds DateTime.MinValue.
 */
using System;

namespace Brisalin.IBOSS.PRD.WCF.DataModels
{
    /// <summary>
    /// A report definition.
    /// </summary>
    public class RptProcedureEntity
    {
        public int RptProcedureID { get; set; }

        public string RptProcedureCode { get; set; }

        public string RptProcedureName { get; set; }

        public string RptProcedureTpye { get; set; }

        public int DisplayNo { get; set; }

        public DateTime OPTimeStamp { get; set; }
    }
}
