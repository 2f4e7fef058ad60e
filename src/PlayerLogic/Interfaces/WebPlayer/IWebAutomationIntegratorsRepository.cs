/*
 * Returns an automation integrator for a given web instruction; Stop takes no arguments.
 */
using TelraVan.Player.PlayableScript;

namespace PlayerLogic.Interfaces.WebPlayer
{
    public interface IWebAutomationIntegratorsRepository
    {
        IWebAutomationIntegrator GetIntegrator(PlayableScriptWebInstruction currentInstruction);
        void Stop();
    }
}
