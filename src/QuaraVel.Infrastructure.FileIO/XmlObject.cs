/*
 * Writes an object of type T to a file as XML and reads one back, each through a new XmlSerializer
 * built for T over a file stream that is closed when the call ends.
 */
using System.IO;
using System.Xml.Serialization;

namespace QuaraVel.Infrastructure.FileIO
{
    public static class XmlObject
    {
        public static void SerializeObject<T>(T @object, string filePath)
        {
            // FileMode.Create replaces any existing file, and FileShare.None keeps other openers
            // out while it is written.
            using (var fileStream =
                new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                var xmlSerializer = new XmlSerializer(typeof(T));
                xmlSerializer.Serialize(fileStream, @object);
            }
        }

        public static T DeserializeXml<T>(string filePath)
        {
            if (!File.Exists(filePath))
            {
                // Checked up front so a missing file reports its path.
                throw new FileNotFoundException(string.Empty, filePath);
            }

            using (var fileStream = File.OpenRead(filePath))
            {
                var serializer = new XmlSerializer(typeof(T));
                return (T) serializer.Deserialize(fileStream);
            }
        }
    }
}
