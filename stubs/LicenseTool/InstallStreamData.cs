// Stand-in for the installer custom action's record on the install medium (the installer is not
// in this repository). It keeps the record in InstallStreamData.xml on the medium's root: the
// product name the medium was made for, and the hardware IDs of the PCs registered with it.
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace SetupBriviLioCustomAction
{
    public class InstallStreamData
    {
        private const string FileName = "InstallStreamData.xml";

        public string AppName { get; set; }

        public List<byte[]> InstalledHardwareIDs { get; set; } = new List<byte[]>();

        /// <summary>Reads the medium's record, or returns null when the medium has none.</summary>
        public static InstallStreamData Load(string driveRoot)
        {
            string path = Path.Combine(driveRoot, FileName);
            if (!File.Exists(path))
            {
                return null;
            }
            using (var stream = File.OpenRead(path))
            {
                return (InstallStreamData)new XmlSerializer(typeof(InstallStreamData)).Deserialize(stream);
            }
        }

        /// <summary>Writes the record to the medium.</summary>
        public static void Save(string driveRoot, InstallStreamData data)
        {
            using (var stream = File.Create(Path.Combine(driveRoot, FileName)))
            {
                new XmlSerializer(typeof(InstallStreamData)).Serialize(stream, data);
            }
        }

        /// <summary>Returns the product name the medium was made for.</summary>
        public static string LoadAppName(string driveRoot)
        {
            return Load(driveRoot).AppName;
        }
    }
}
