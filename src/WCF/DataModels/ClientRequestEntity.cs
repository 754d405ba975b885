using System.Collections;
using System.Data;

namespace Brisalin.IBOSS.PRD.WCF.DataModels
{
    /// <summary>
    /// A request from a client: named values and tables.
    /// </summary>
    public class ClientRequestEntity
    {
        public Hashtable Properties { get; set; } = new Hashtable();

        public DataSet Data { get; set; }

        public object Request { get; set; }
    }
}
