namespace PlayerLogic.Interfaces.PlayerPlugins
{
    /// <summary>
    /// Plugin for instructions the user performs by hand.
    /// </summary>
    public interface IManualPlugin : IPlayerPlugin
    {
    }
}
