namespace PlayerLogic.Interfaces.PlayerPlugins
{
    /// <summary>
    /// Plugin that plays SAP GUI instructions.
    /// </summary>
    public interface ISapPlayerPlugin : IPlayerPlugin
    {
    }
}
