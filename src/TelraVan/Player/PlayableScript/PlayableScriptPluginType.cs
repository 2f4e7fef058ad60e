namespace TelraVan.Player.PlayableScript
{
    /// <summary>
    /// Enum with available types of plugins.
    /// </summary>
    public enum PlayableScriptPluginType
    {
        /// <summary>
        /// Represents no plugin type
        /// </summary>
        NONE,
        /// <summary>
        /// SAP plugin type
        /// </summary>
        SAP,
        /// <summary>
        /// Members from here on have no DOCUMENTER counterpart, unlike EngineTypes.
        /// </summary>
        WEB,
        MANUAL,
        COMMAND,
        RANDOM,
        /// <summary>
        /// Each plugin type has an EngineTypes member with the same name.
        /// </summary>
        PARAMETER
    }
}
