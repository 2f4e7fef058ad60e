/*
 * Empty abstract base that groups player responses under AppBaseResponse.
 */
using WeltaRa.WebSite.ResponseXml;

namespace WeltaRa.PlayerData
{
    public abstract class PlayerBaseResponse : AppBaseResponse
    {
    }
}
