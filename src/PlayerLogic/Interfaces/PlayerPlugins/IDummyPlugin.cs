namespace PlayerLogic.Interfaces.PlayerPlugins
{
    /// <summary>
    /// Plugin that passes every instruction without doing anything.
    /// </summary>
    public interface IDummyPlugin : IPlayerPlugin
    {
    }
}
