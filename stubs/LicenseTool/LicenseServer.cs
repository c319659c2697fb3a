// Stand-in for the online licence server, which is not in this repository. It refuses every
// registration: online registration ends in the tool's BadLicenseKey message.
namespace Bririvia.LicenseTool
{
    public static class LicenseServer
    {
        /// <summary>
        /// Asks the server to register the license key of the account for this PC's license ID.
        /// </summary>
        /// <returns>Whether the server accepted the registration.</returns>
        public static bool Register(string mailAddress, string password, string licenseKey, string licenseID)
        {
            return false;
        }
    }
}
