using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace WeltaRa.Utils.xml
{
    /// <summary>
    /// XmlSerializer helpers for the site messages: the root element is the class name and the
    /// public fields are its elements.
    /// </summary>
    public class XmlUtil
    {
        /// <summary>
        /// Serializes the request without an XML declaration and without namespace attributes.
        /// </summary>
        public static string serielizeRequest(object request)
        {
            var serializer = new XmlSerializer(request.GetType());
            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add(string.Empty, string.Empty);
            var builder = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(builder, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                serializer.Serialize(writer, request, namespaces);
            }
            return builder.ToString();
        }

        public static object deserielizeResponse(string responseXml, Type responseType)
        {
            var serializer = new XmlSerializer(responseType);
            using (var reader = new StringReader(responseXml))
            {
                return serializer.Deserialize(reader);
            }
        }

        public static T XmlDeserializeFromString<T>(string xml)
        {
            return (T)deserielizeResponse(xml, typeof(T));
        }
    }
}
