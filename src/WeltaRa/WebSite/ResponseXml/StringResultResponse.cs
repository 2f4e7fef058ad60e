
/*
 * Response variant whose only payload is a single string result.
 */
namespace WeltaRa.WebSite.ResponseXml
{
    public class StringResultResponse : AppBaseResponse
    {
        
        public string result;
    }
}
