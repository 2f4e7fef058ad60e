/*
 * Response variant carrying only a failure reason on top of the base response.
 */
using WeltaRa.Data.Enums;

namespace WeltaRa.WebSite.ResponseXml
{
    public class PlayerFailureResponse : AppBaseResponse
    {
        
        public PlayerFailureResponseReason reason;
    }
}
