using PlayerLogic.Interfaces.WebPlayer;
using TelraVan.Player.PlayableScript;

namespace PlayerLogic.WebPlayer
{
    /// <summary>
    /// Performs one web action (type, key, click, select) on a found element through the browser
    /// integrator. A new executor is made for every attempt, bound to that element and instruction.
    /// </summary>
    public class WebActionExecutor
    {
        private readonly IWebAutomationIntegrator webAutomationIntegrator;
        private readonly IElementWrapper elementWrapper;
        private readonly PlayableScriptWebInstruction webInstruction;
        private readonly WebRecorderEventSimulator webRecorderEventSimulator;

        public WebActionExecutor(IWebAutomationIntegrator webAutomationIntegrator, IElementWrapper elementWrapper,
            PlayableScriptWebInstruction webInstruction, WebRecorderEventSimulator webRecorderEventSimulator)
        {
            this.webAutomationIntegrator = webAutomationIntegrator;
            this.elementWrapper = elementWrapper;
            this.webInstruction = webInstruction;
            this.webRecorderEventSimulator = webRecorderEventSimulator;
        }

        /// <summary>
        /// Types the instruction's text (its variables already formatted into it) into the
        /// element, replacing what the element held.
        /// </summary>
        public void EnterValue()
        {
            webAutomationIntegrator.PressKey(elementWrapper, webInstruction.DomElementText);
        }

        /// <summary>
        /// Sends a key to the element without clearing its value.
        /// </summary>
        public void PressKey(string key)
        {
            webAutomationIntegrator.PressKey(elementWrapper, key, false);
        }

        public void ClickElement(PlayableScriptWebInstruction instruction)
        {
            webRecorderEventSimulator.SimulateMouseClick(elementWrapper, webAutomationIntegrator);
            webAutomationIntegrator.ClickElement(elementWrapper, false, instruction.SendKeys, instruction.runByJs);
        }

        public void SelectElement(string selectedValue)
        {
            webRecorderEventSimulator.SimulateMouseClick(elementWrapper, webAutomationIntegrator, true);
            webAutomationIntegrator.SelectElement(elementWrapper, selectedValue);
        }

        public bool didLastInstructionHaveSendKeys()
        {
            return webAutomationIntegrator.didLastInstructionHadSendKeys();
        }
    }
}
