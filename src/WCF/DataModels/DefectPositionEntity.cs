/*
 * A plain property bag with no logic; the non-nullable ID reads as 0 until it is set.
 */
namespace Brisalin.IBOSS.PRD.WCF.DataModels
{
    /// <summary>
    /// A defect position.
    /// </summary>
    public class DefectPositionEntity
    {
        public int DefectPositionID { get; set; }

        public string DefectPositionCode { get; set; }

        public string DefectPositionName { get; set; }
    }
}
