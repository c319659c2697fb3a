// Stand-in for the offline licence key algorithm, which is not in this repository and is not
// invented here. It refuses every key: offline registration ends in the tool's LicenseSaveError.
using System;

namespace Bririvia.LicenseTool
{
    public static class LicenseStringCryptography
    {
        public static string Encrypt(string tag, string licenseID)
        {
            throw new NotSupportedException("The offline license key algorithm is not available.");
        }
    }
}
