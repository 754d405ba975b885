/*
 * Serves both as an organization record and as a search filter, with no logic. Its int and bool
 * members cannot be null, so a filter left unset passes 0 or false rather than nothing. ValueFlags
 * takes an array, next to the single ValueFlag, and is null until set.
 */
namespace Brisalin.IBOSS.PRD.WCF.DataModels
{
    /// <summary>
    /// An organization and the filters of an organization search.
    /// </summary>
    public class OrganizationEntity
    {
        public int OrganizationID { get; set; }

        public string OrganizationCode { get; set; }

        public string OrganizationName { get; set; }

        public string OrganizationFullName { get; set; }

        public string ParentOrganizationCode { get; set; }

        public int ParentOrganizationID { get; set; }

        public string Leader { get; set; }

        public string LetterMarket { get; set; }

        public string Telephone { get; set; }

        public string Address { get; set; }

        public string Remarks { get; set; }

        public int ValueFlag { get; set; }

        public int[] ValueFlags { get; set; }

        public bool OperateOrganization { get; set; }

        public bool IsLimitAccountOrganization { get; set; }

        public bool IsOnlyDisplayEnd { get; set; }

        public int in_AccountID { get; set; }

        public int in_UserID { get; set; }
    }
}
