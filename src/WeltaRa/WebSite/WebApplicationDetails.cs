using System.Xml.Serialization;

namespace WeltaRa.WebSite
{
    /// <summary>
    /// A web application set up on the site for recording (Oracle projects): its home and login
    /// pages.
    /// </summary>
    public class WebApplicationDetails
    {
        [XmlElement("homePage")]
        public string HomePage { get; set; }

        [XmlElement("loginPage")]
        public string LoginPage { get; set; }
    }
}
