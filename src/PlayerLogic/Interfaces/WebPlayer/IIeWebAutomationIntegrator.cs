namespace PlayerLogic.Interfaces.WebPlayer
{
    /// <summary>
    /// Web automation integrator that drives Internet Explorer.
    /// </summary>
    public interface IIeWebAutomationIntegrator : IWebAutomationIntegrator
    {
    }
}
