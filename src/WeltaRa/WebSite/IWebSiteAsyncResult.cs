using System;

using WeltaRa.WebSite.ResponseXml;
using WeltaRa.WebSite.RequestXml;

namespace WeltaRa.WebSite
{
    public interface IWebSiteAsyncResult
    {
        IAsyncResult     AsyncResult { get;}
        AppBaseRequest   Request   { get;}
        bool             IsWithCallback { get;}

        /// <summary>
        /// Finishes the pending call and returns the parsed response.
        /// </summary>
        AppBaseResponse endServerRequest(); //finishes the call,reads the XML response and returns the parsed object.

    }
}
