/*
 * Turns any XML-serializable object into a file and back, building an XmlSerializer for the static
 * type T on each call.
 */
using System.IO;
using System.Xml.Serialization;

namespace Bririvia.Keyboard.EyeConRCData
{
    /// <summary>
    /// 記録データのファイルを XML (XmlSerializer) で読み書きします。
    /// </summary>
    internal static class RecordDataFile
    {
        internal static void Save<T>(string path, T data)
        {
            // FileMode.Create truncates an existing file first, so a shorter document leaves no
            // old bytes behind.
            using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                new XmlSerializer(typeof(T)).Serialize(stream, data);
            }
        }

        internal static T Load<T>(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }
    }
}
