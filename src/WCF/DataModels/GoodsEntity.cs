/*
 * Carries one goods item as a property bag with no logic of its own. Every numeric and date
 * property is nullable, so an unset value stays null and can be told apart from 0 or a real date.
 * The codes and flags are strings that are null until set.
 */
using System;
using System.Data;

namespace Brisalin.IBOSS.PRD.WCF.DataModels
{
    /// <summary>
    /// A goods item.
    /// </summary>
    public class GoodsEntity
    {
        /// <summary>
        /// GoodsID is nullable, so null and 0 are different values here, and code that reads it
        /// must check HasValue before it takes .Value.
        /// </summary>
        public int? GoodsID { get; set; }

        public string GoodsCode { get; set; }

        public string GoodsCodeOnly { get; set; }

        public string GoodsName { get; set; }

        public string GoodsSpecification { get; set; }

        public string GoodsModel { get; set; }

        public int? GoodsTypeID { get; set; }

        public string GoodsTypeCode { get; set; }

        public int? GlazeTypeID { get; set; }

        public decimal? MudQuantity { get; set; }

        public decimal? GlazeQuantity { get; set; }

        public decimal? LusterwareWeight { get; set; }

        public int? ProductionCycle { get; set; }

        public string CeaseFlag { get; set; }

        public string GoodsLineType { get; set; }

        public DateTime? StartingDate { get; set; }

        public int? AutoLossCycle { get; set; }

        public int? DeliverLimitCycle { get; set; }

        public int? PlateLimitNum { get; set; }

        public int? ReservedDays { get; set; }

        public decimal? UnitPrice { get; set; }

        public int? PackageNum { get; set; }

        public decimal? OutletDistance { get; set; }

        public string MaterialCode { get; set; }

        public decimal? MouldWeight { get; set; }

        public decimal? MouldCost { get; set; }

        public string ScrapSumFlag { get; set; }

        public string MaterialRemark { get; set; }

        public int? PrintCopies { get; set; }

        public string SeatCoverCode { get; set; }

        public string WaterLabelCode { get; set; }

        public int? StandardGroutingNum { get; set; }

        public string MouldMaterialCode { get; set; }

        public int? MouldOutputCount { get; set; }

        public int? LogoID { get; set; }

        public int? AccountID { get; set; }

        public string Remarks { get; set; }

        /// <summary>
        /// ValueFlag holds text here, unlike the int ValueFlag of the other entities, so it must be
        /// compared as a string.
        /// </summary>
        public string ValueFlag { get; set; }

        public DateTime? OPTimeStamp { get; set; }

        /// <summary>
        /// SAPInfo is a DataTable rather than a scalar and is null until it is assigned, so reading
        /// its rows needs a null check first.
        /// </summary>
        public DataTable SAPInfo { get; set; }
    }
}
