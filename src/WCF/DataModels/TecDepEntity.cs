/*
 * A property bag with no logic. An unset GroutingDateBegin holds DateTime.MinValue rather than
 * null, and LineID and LineIDS are separate members, one an int and one a string.
 */
using System;
using System.Data;

namespace Brisalin.IBOSS.PRD.WCF.DataModels
{
    /// <summary>
    /// A transfer setting header with its settings.
    /// </summary>
    public class TecDepEntity
    {
        public int PTID { get; set; }

        public string Name { get; set; }

        public int LineID { get; set; }

        public string LineIDS { get; set; }

        public int DisplayNo { get; set; }

        public DateTime GroutingDateBegin { get; set; }

        public string Remarks { get; set; }

        public int ValueFlag { get; set; }

        public DataSet TransferSetting { get; set; }
    }
}
