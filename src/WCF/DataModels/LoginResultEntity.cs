namespace Brisalin.IBOSS.PRD.WCF.DataModels
{
    /// <summary>
    /// The result of a sign-in.
    /// </summary>
    public class LoginResultEntity
    {
    }
}
