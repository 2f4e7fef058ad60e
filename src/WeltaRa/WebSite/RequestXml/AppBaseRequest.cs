/*
 * Abstract base for requests: carries a uid field and makes each subclass state its response type
 * and upload flag.
 */
using System;
using System.Xml.Serialization;

namespace WeltaRa.WebSite.RequestXml
{
   public abstract class AppBaseRequest
    {
        public string uid;
       
         [XmlIgnore]
        public abstract global::System.Type ResponseType{
            get;
        }
        [XmlIgnore]
        public abstract bool IsUploadRequest{
            get;
        }
     

    }
}
