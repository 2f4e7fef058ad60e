namespace TelraVan.Player.PlayableScript
{
    /// <summary>
    /// List of Engines that given step instruction can be run with.
    /// </summary>
    public enum EngineTypes
    {
        /// <summary>
        /// Engine that runs a given step; compare PlayableScriptPluginType.
        /// </summary>
        SAP,

        WEB,

        MANUAL,
      
        /// <summary>
        /// Spelled DOCUMENTOR here, while PlayableScriptInstructionType uses DOCUMENTER.
        /// </summary>
        UNIVERSAL_DOCUMENTOR,

        COMMAND,

        DISPLAY,

        RANDOM,

        PARAMETER
    }
}
