namespace PlayerLogic.Interfaces.WebPlayer
{
    /// <summary>
    /// Web automation integrator that drives Chrome.
    /// </summary>
    public interface IChromeWebAutomationIntegrator : IWebAutomationIntegrator
    {
    }
}
