using TelraVan.Player.PlayableScript;

namespace PlayerLogic.Interfaces
{
    /// <summary>
    /// Able to build a script from json
    /// </summary>
    public interface IScriptBuilder
    {
        /// <summary>
        /// One overload parses JSON into a new script, and the other builds an existing script
        /// object in place.
        /// </summary>
        PlayableScript Build(string jsonScript);
        void Build(PlayableScript script);
    }
}
