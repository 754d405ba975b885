namespace Brisalin.IBOSS.PRD.Basics.Library
{
    /// <summary>
    /// Kinds of data-range rights (TP_MST_UserPurview.PurviewType).
    /// </summary>
    public enum PurviewType
    {
        Organization = 1
    }
}
