/*
 * Three string filters with no logic, all null until set; ProcuteLineIDS is one string rather than
 * a collection.
 */
namespace Brisalin.IBOSS.PRD.WCF.DataModels
{
    /// <summary>
    /// Filters for production lines.
    /// </summary>
    public class SearchProductionLineEntity
    {
        public string ProductionLineCode { get; set; }

        public string ProductionLineName { get; set; }

        public string ProcuteLineIDS { get; set; }
    }
}
