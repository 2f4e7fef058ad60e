/*
 * Finds the element for a web instruction through a given automation integrator and returns it
 * wrapped. SetRules supplies RuleObject entries keyed by string.
 */
using TelraVan.Player.PlayableScript;
using System.Collections.Generic;
using WebRecorder.Common.Context;

namespace PlayerLogic.Interfaces.WebPlayer
{
    public interface IElementFinder
    {
        IElementWrapper Find(PlayableScriptWebInstruction instruction, IWebAutomationIntegrator webAutomationIntegrator);
        void SetRules(Dictionary<string, RuleObject> rules);
    }
}
