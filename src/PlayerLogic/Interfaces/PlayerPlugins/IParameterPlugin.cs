namespace PlayerLogic.Interfaces.PlayerPlugins
{
    /// <summary>
    /// Plugin that sets a play parameter from a parameter instruction.
    /// </summary>
    public interface IParameterPlugin : IPlayerPlugin
    {
    }
}
