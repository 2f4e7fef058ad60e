/*
 * Reads a whole UTF-8 string from a stream and deserializes it into a response object. If the text
 * contains an opening tag named after PlayerFailureResponse, that type is used instead of the
 * requested one, so callers must check the returned type. Read, parse and empty-input failures all
 * surface as SerializationException.
 */
using WeltaRa.Utils.xml;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;

namespace WeltaRa.WebSite.ResponseXml
{
    public class ResponseXmlSerielizer
    {
      
        public static AppBaseResponse deserielizeResponse(global::System.IO.Stream inputStream,Type responseType)
        {
            AppBaseResponse retValue=null;
            string responseXmlStr = null;
            try
            {
                responseXmlStr = WeltaRa.Utils.IOUtil.readUtf8StringFromStream(inputStream);

            }
            catch (Exception e)
            {
                throw new SerializationException("Error reading response from stream.",e);
                
            }
            if (!string.IsNullOrEmpty(responseXmlStr))
            {
                

                var playerFailureResponseStr = "<" + typeof(PlayerFailureResponse).Name;

                // A plain substring test: text containing "<PlayerFailureResponse" anywhere, even
                // nested inside another element, picks the failure type.
                Type responseTypeToDeserielize = responseXmlStr.Contains(playerFailureResponseStr) ?typeof( PlayerFailureResponse):responseType;

                try
                {
                    retValue = (AppBaseResponse)WeltaRa.Utils.xml.XmlUtil.deserielizeResponse(responseXmlStr, responseTypeToDeserielize);
                }
                catch (Exception e)
                {
                    throw new SerializationException("Error deserializing response.", e);
                }

            }
            else
            {

                // Null or empty text is treated as an error rather than returning null.
                throw new SerializationException("Error deserializing response.");
            }
            return retValue;
         
        }
       
    }
}
