/*
 * Reply shapes, each inheriting serverTime from AppBaseResponse; public instance fields are what
 * XmlSerializer maps by default.
 */
using System;
using System.Xml.Serialization;

namespace WeltaRa.WebSite.ResponseXml {
    public class SignatureValidationResponse : AppBaseResponse {
        public Boolean result;
        public DateTime signDate;
    }
    public class BooleanResultResponse : AppBaseResponse {
        public Boolean result;
    }
    public class IntResultResponse : AppBaseResponse {
        public int result;
    }
    public class PlayerEmptyResponse : AppBaseResponse {
        /// <summary>
        /// A shared empty reply; not serialized.
        /// </summary>
        public static readonly PlayerEmptyResponse VALID = new PlayerEmptyResponse();
    }

    /// <summary>
    /// Being abstract, only the concrete subclasses can be created; serverTime stays 0 when never
    /// set.
    /// </summary>
    public abstract class AppBaseResponse {
        public long serverTime;
    }
}
