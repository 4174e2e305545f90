/*
 * Saves an object of type T to a file as XML with XmlSerializer and loads it back; the type used
 * for loading must match the saved XML.
 */
using System.IO;
using System.Xml.Serialization;
using DocumentFormat.OpenXml.Spreadsheet;

namespace QuaraVel.Core.Utilities
{
    public static class XmlObject
    {
        public static void SerializeObject<T>(T @object, string filePath)
        {
            // FileMode.Create overwrites any existing file, and FileShare.None blocks other opens
            // until writing ends.
            using (var stream = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                var serializer = new XmlSerializer(typeof(T));
                serializer.Serialize(stream, @object);
            }
        }

        public static T DeserializeXml<T>(string filePath)
        {
            if (!File.Exists(filePath))
            {
               // The exception has an empty message and carries the path as its FileName.
               throw new FileNotFoundException(string.Empty , filePath);
            }

            using (var stream = File.OpenRead(filePath))
            {
                var serializer = new XmlSerializer(typeof(T));
                return (T)serializer.Deserialize(stream);
            }
        }
    }
}
