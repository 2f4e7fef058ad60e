/*
 * Declares GetJson and WriteJson, the two members that satisfy both IRemoteJsonScriptHandler and
 * IJsonScriptSourceHandler.
 */
using TelraVan.Interfaces.Player;
using System;

namespace TelraVan.Player.Settings
{
    public class RemoteJsonScriptHandler : IRemoteJsonScriptHandler, IJsonScriptSourceHandler
    {
        public string GetJson()
        {
            throw new NotImplementedException();
        }

        public void WriteJson(string json)
        {
            throw new NotImplementedException();
        }
    }
}
