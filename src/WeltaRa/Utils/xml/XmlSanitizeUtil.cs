using System.Text;
using System.Xml;

namespace WeltaRa.Utils.xml
{
    public class XmlSanitizeUtil
    {
        /// <summary>
        /// Removes the characters that XML 1.0 does not allow, so that XmlDocument can load the
        /// text.
        /// </summary>
        public static string SanitizeXmlString(string xml)
        {
            if (xml == null)
            {
                return null;
            }
            var builder = new StringBuilder(xml.Length);
            for (int i = 0; i < xml.Length; i++)
            {
                char c = xml[i];
                if (XmlConvert.IsXmlChar(c))
                {
                    builder.Append(c);
                }
                else if (i + 1 < xml.Length && XmlConvert.IsXmlSurrogatePair(xml[i + 1], c))
                {
                    builder.Append(c).Append(xml[i + 1]);
                    i++;
                }
            }
            return builder.ToString();
        }
    }
}
