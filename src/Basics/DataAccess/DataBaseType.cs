namespace Brisalin.IBOSS.PRD.Basics.DataAccess
{
    /// <summary>
    /// The database products the data-access layer can open.
    /// </summary>
    public enum DataBaseType
    {
        Oracle
    }
}
