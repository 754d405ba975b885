namespace Brisalin.IBOSS.PRD.Basics.Common
{
    /// <summary>
    /// The result of a save.
    /// </summary>
    public enum ResultCode
    {
        Successful,
        UnSavedDataOrWrongData
    }
}
