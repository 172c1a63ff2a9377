/*
 * Rebuilds an object of type T from an XML string with XmlSerializer, which expects list roots
 * such as ArrayOfStorageItemMobile.
 */
using System.IO;
using System.Xml.Serialization;

namespace BraveNor.Utilities
{
    public static class XMLSerializer
    {
        public static T Deserialize<T>(string xml)
        {
            using (StringReader reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
