using System;

namespace Brisalin.IBOSS.PRD.Basics.DataAccess
{
    /// <summary>
    /// Where the service's database is. The setting SYSTEMMODULE_CONNECTION overrides the default,
    /// which points at the database on this machine.
    /// </summary>
    public static class DataManager
    {
        public static string ConnectionString
        {
            get
            {
                return Environment.GetEnvironmentVariable("SYSTEMMODULE_CONNECTION")
                    ?? "Host=127.0.0.1;Port=5432;Database=systemmodule;Username=postgres;Password=postgres";
            }
        }
    }
}
