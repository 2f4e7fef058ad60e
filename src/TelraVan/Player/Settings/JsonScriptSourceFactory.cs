/*
 * Picks where the player's JSON script comes from. A settings flag chooses between the local-file
 * handler and the remote handler. Both handlers are supplied through the constructor and kept for
 * the factory's lifetime, so each call returns one of these same two instances.
 */
using TelraVan.Interfaces.Player;

namespace TelraVan.Player.Settings
{
    public class JsonScriptSourceFactory : IJsonScriptSourceFactory
    {
        private readonly IPlayerSettingsProvider _playerSettingsProvider;
        private readonly ILocalJsonScriptHandler _localJsonScriptHandler;
        private readonly IRemoteJsonScriptHandler _remoteJsonScriptHandler;

        public JsonScriptSourceFactory(IPlayerSettingsProvider playerSettingsProvider,
            ILocalJsonScriptHandler localJsonScriptHandler,
            IRemoteJsonScriptHandler remoteJsonScriptHandler)
        {
            _playerSettingsProvider = playerSettingsProvider;
            _localJsonScriptHandler = localJsonScriptHandler;
            _remoteJsonScriptHandler = remoteJsonScriptHandler;
        }

        public IJsonScriptSourceHandler GetJsonFileScriptHandler()
        {
            IJsonScriptSourceHandler jsonScriptHandler = null;

            // GetSettings is called on each request rather than cached, so the choice follows
            // whatever the provider returns at that moment.
            if (_playerSettingsProvider.GetSettings().ReadScriptFromLocalJsonFile)
            {
                jsonScriptHandler = _localJsonScriptHandler;
            }
            else
            {
                // A false flag, the only other case, always selects the remote handler.
                jsonScriptHandler = _remoteJsonScriptHandler;
            }

            return jsonScriptHandler;
        }
    }
}
