namespace WeltaRa.Api.Ifc
{
    /// <summary>
    /// What an initializer hands back from InitRun; no member is read by the runner.
    /// </summary>
    public interface IGuiInitializerResult
    {
    }
}
