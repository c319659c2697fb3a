// Stand-in for the installer custom action's record on the install medium (the installer is not
// in this repository, and the record's format is not invented here). It refuses to read or write
// any medium: no drive counts as the install medium, so registration from it ends in the tool's
// InstallMediaNotFoundMessage.
using System;
using System.Collections.Generic;

namespace SetupBriviLioCustomAction
{
    public class InstallStreamData
    {
        public List<byte[]> InstalledHardwareIDs { get; set; } = new List<byte[]>();

        public static InstallStreamData Load(string driveRoot)
        {
            throw new NotSupportedException("The install medium's record is not available.");
        }

        public static void Save(string driveRoot, InstallStreamData data)
        {
            throw new NotSupportedException("The install medium's record is not available.");
        }

        public static string LoadAppName(string driveRoot)
        {
            throw new NotSupportedException("The install medium's record is not available.");
        }
    }
}
