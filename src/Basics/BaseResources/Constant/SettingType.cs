namespace Brisalin.IBOSS.PRD.Basics.BaseResources.Constant
{
    /// <summary>
    /// System setting codes.
    /// </summary>
    public enum SettingType
    {
        AdditionalYieldRate
    }
}
