namespace TelraVan.Player
{
    /// <summary>
    /// Settings that come with an instruction to run and apply to that run only.
    /// </summary>
    public class InstructionConfiguration
    {
    }
}
