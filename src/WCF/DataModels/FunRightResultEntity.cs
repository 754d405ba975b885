namespace Brisalin.IBOSS.PRD.WCF.DataModels
{
    /// <summary>
    /// The result of saving function rights.
    /// </summary>
    public class FunRightResultEntity
    {
        public int OperationStatus { get; set; }

        public string LicenseFunctions { get; set; }
    }
}
