/*
 * Holds the current PlayableScript, built from JSON by the script builder. SetScript replaces it
 * from a given string, and GetScript builds it on first use from the JSON file handler's content
 * when none has been set. Writes go through _lockObj. GetScript checks for null again inside the
 * lock, so a caller that waited on the lock uses the script another caller has already built.
 */
using PlayerLogic.Interfaces;
using TelraVan.Player.PlayableScript;
using TelraVan.Interfaces.Player;

namespace PlayerLogic
{
    public class ScriptProvider : IScriptProvider
    {
        private PlayableScript _script;
        private readonly object _lockObj = new object();

        protected PlayableScript Script
        {
            get { return _script; }
            set
            {
                lock (_lockObj)
                {
                    _script = value;
                }
            }
        }

        private readonly IJsonScriptSourceFactory _jsonScriptSourceFactory;
        private readonly IScriptBuilder _builder;

        public ScriptProvider(IJsonScriptSourceFactory jsonScriptSourceFactory, IScriptBuilder builder)
        {
            _jsonScriptSourceFactory = jsonScriptSourceFactory;
            _builder = builder;
        }

        public void SetScript(string playableScriptJson)
        {
            // Building happens before the lock is taken, so only the assignment is serialized; if
            // the builder throws, the previous script stays in place.
            Script = BuildScript(playableScriptJson);
        }

        public PlayableScript GetScript()
        {
            if (_script == null)
            {
                lock (_lockObj)
                {
                    if (_script == null)
                    {
                        _script = BuildScript();
                    }
                }
            }

            return _script;
        }

        private PlayableScript BuildScript()
        {
            string json = _jsonScriptSourceFactory.GetJsonFileScriptHandler().GetJson();
            return BuildScript(json);
        }

        private PlayableScript BuildScript(string scriptJson)
        {
            return _builder.Build(scriptJson);
        }
    }
}
