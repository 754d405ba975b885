/*
 * A property bag with no logic. An unset Status is Success, the zero value of the enum, so a
 * result built without setting Status reads as successful.
 */
using System;
using System.Data;
using Brisalin.IBOSS.PRD.Basics.BaseResources.Constant;

namespace Brisalin.IBOSS.PRD.WCF.DataModels
{
    /// <summary>
    /// The result of a service call.
    /// </summary>
    public class ServiceResultEntity
    {
        public ServiceResultStatus Status { get; set; }

        public string Message { get; set; }

        public object Result { get; set; }

        public DataSet Data { get; set; }

        public Exception Exception { get; set; }
    }
}
