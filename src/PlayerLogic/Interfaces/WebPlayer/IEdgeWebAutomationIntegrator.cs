namespace PlayerLogic.Interfaces.WebPlayer
{
    /// <summary>
    /// Web automation integrator that drives Edge.
    /// </summary>
    public interface IEdgeWebAutomationIntegrator : IWebAutomationIntegrator
    {
    }
}
