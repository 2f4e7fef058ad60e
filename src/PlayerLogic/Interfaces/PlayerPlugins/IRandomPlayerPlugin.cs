namespace PlayerLogic.Interfaces.PlayerPlugins
{
    /// <summary>
    /// Plugin that passes or fails instructions at random, by the player settings.
    /// </summary>
    public interface IRandomPlayerPlugin : IPlayerPlugin
    {
    }
}
