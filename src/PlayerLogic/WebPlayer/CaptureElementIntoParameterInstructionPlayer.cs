using NLog;
using OpenQA.Selenium;
using TelraVan.Player;
using TelraVan.Player.PlayableScript;
using WeltaRa.Data.Enums;
using PlayerLogic.Interfaces.WebPlayer;

namespace PlayerLogic.WebPlayer
{
    /// <summary>
    /// Captures the value of a found element into a play parameter: the value of an input,
    /// textarea or select, the text of any other element. The instruction player stores the
    /// returned AssignParameterValue under the instruction's parameter name.
    /// </summary>
    public class CaptureElementIntoParameterInstructionPlayer : ICaptureElementIntoParameterInstructionPlayer
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public WebInstructionPlayerResult Play(PlayableScriptWebCaptureParameterFromElementInstruction webInstruction, IElementWrapper elementWrapper)
        {
            string capturedValue = GetElementValue((IWebElement)elementWrapper.Element);
            Logger.Info($"Captured element value: {capturedValue}");

            return new WebInstructionPlayerResult(InstructionRunStatus.Passed, elementWrapper)
            {
                AssignParameterValue = capturedValue,
                ActualValue = capturedValue
            };
        }

        internal static string GetElementValue(IWebElement element)
        {
            string tagName = element.TagName.ToLowerInvariant();
            if (tagName == "input" || tagName == "textarea" || tagName == "select")
            {
                return element.GetAttribute("value");
            }

            return element.Text;
        }
    }
}
