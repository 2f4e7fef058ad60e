using System;
using System.Net;

namespace WeltaRa.WebSite
{
    /// <summary>
    /// The proxy the user entered in the settings dialog, with the credentials entered there.
    /// </summary>
    public class CustomWebProxy : WebProxy
    {
        public CustomWebProxy(Uri address) : base(address)
        {
        }

        public void SetCredentials(ICredentials credentials)
        {
            Credentials = credentials;
        }
    }
}
