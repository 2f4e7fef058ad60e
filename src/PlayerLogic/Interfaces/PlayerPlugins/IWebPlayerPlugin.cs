namespace PlayerLogic.Interfaces.PlayerPlugins
{
    /// <summary>
    /// Plugin that plays web instructions in a browser.
    /// </summary>
    public interface IWebPlayerPlugin : IPlayerPlugin
    {
    }
}
