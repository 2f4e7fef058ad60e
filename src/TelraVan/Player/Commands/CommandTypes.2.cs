namespace TelraVan.Player.Commands
{
    /// <summary>
    /// Command types that represents every available action.
    /// </summary>
    public enum CommandTypes
    {
        /// <summary>
        /// Every kind of command instruction the player can run.
        /// </summary>
        SLEEP,

        SOUND,

        OPEN_URL,

        OPEN_EMAIL,

        POPUP,

        GET_VALUE,

        RUN_SCRIPT,

        SCRIPT_BLOCK,

        /// <summary>
        /// Makes the player skip the instruction that comes next.
        /// </summary>
        SKIP_NEXT_INSTRUCTION,

        VALIDATE
    }
}
