/*
 * A property bag for a sign-in request with no logic. Every property is a string, so the password
 * and MAC address travel as text and unset values are null.
 */
namespace Brisalin.IBOSS.PRD.WCF.DataModels
{
    /// <summary>
    /// A sign-in or session refresh request.
    /// </summary>
    public class LoginRequestEntity
    {
        public string AccountCode { get; set; }

        public string UserCode { get; set; }

        public string Password { get; set; }

        public string MACAddress { get; set; }

        public string SessionKey { get; set; }

        public string ComputerName { get; set; }

        public string IPAddress { get; set; }
    }
}
