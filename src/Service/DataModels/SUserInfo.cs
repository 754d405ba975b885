namespace Brisalin.IBOSS.PRD.Service.DataModels
{
    /// <summary>
    /// The signed-in user on whose behalf a call runs.
    /// </summary>
    public class SUserInfo
    {
        public int AccountID { get; set; }

        public string AccountCode { get; set; }

        public int UserID { get; set; }
    }
}
