/*
 * Fourteen outcome codes with implicit values 0 to 13 in declaration order, so Success is 0 and is
 * what an unset field of this type holds.
 */
namespace Brisalin.IBOSS.PRD.Basics.BaseResources.Constant
{
    /// <summary>
    /// The outcome of a service call.
    /// </summary>
    public enum ServiceResultStatus
    {
        Success,
        Failed,
        Error,
        Exception,
        Warning,
        BusinessError,
        DataConcurrencyException,
        NORMAL_NotExist,
        NoSearchResults,
        NothingUpdated,
        ObjectAlreadyExist,
        QueryZeroCount,
        SameNameEquipment,
        UpdateZeroCount
    }
}
