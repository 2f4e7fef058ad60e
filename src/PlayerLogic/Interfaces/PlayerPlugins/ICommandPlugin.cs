namespace PlayerLogic.Interfaces.PlayerPlugins
{
    /// <summary>
    /// Plugin that runs command instructions (wait, sound, popup, script block...).
    /// </summary>
    public interface ICommandPlugin : IPlayerPlugin
    {
    }
}
