/*
 * A property bag with no logic. ThermometerID and ValueFlag are nullable, so null stays apart from
 * 0, but OPTimeStamp is a plain DateTime that holds DateTime.MinValue until set. SelectUserId is a
 * string.
 */
using System;

namespace Brisalin.IBOSS.PRD.WCF.DataModels
{
    /// <summary>
    /// A thermometer and its place.
    /// </summary>
    public class ThermometerEntity
    {
        public int? ThermometerID { get; set; }

        public string BuildingNo { get; set; }

        public string FloorNo { get; set; }

        public string LocationCode { get; set; }

        public string ThermometerCode { get; set; }

        public string ManagerName { get; set; }

        public string Remarks { get; set; }

        public int? ValueFlag { get; set; }

        public string SelectUserId { get; set; }

        public DateTime OPTimeStamp { get; set; }
    }
}
