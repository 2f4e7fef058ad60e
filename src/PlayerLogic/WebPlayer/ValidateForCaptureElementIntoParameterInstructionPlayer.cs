using System.Linq;
using NLog;
using OpenQA.Selenium;
using TelraVan.Player;
using TelraVan.Player.PlayableScript;
using WeltaRa.Data.Enums;
using PlayerLogic.Interfaces.WebPlayer;

namespace PlayerLogic.WebPlayer
{
    /// <summary>
    /// Captures a found element's value into a play parameter, like the capture player, and
    /// validates it against the value captured when recording. The instruction's variable holds
    /// the name of the element attribute to read (it is not resolved as a variable); without one
    /// the element's value or text is read.
    /// </summary>
    public class ValidateForCaptureElementIntoParameterInstructionPlayer : IValidateFromCaptureElementIntoParameterInstructionPlayer
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public WebInstructionPlayerResult Play(PlayableScriptWebValidateAndCaptureParameterFromElementInstruction webInstruction, IElementWrapper elementWrapper)
        {
            var element = (IWebElement)elementWrapper.Element;
            var attributeVariable = webInstruction.Variables?.FirstOrDefault(variable => !variable.IsAssignToParameter && !string.IsNullOrEmpty(variable.Value));
            string capturedValue = attributeVariable != null
                ? element.GetAttribute(attributeVariable.Value)
                : CaptureElementIntoParameterInstructionPlayer.GetElementValue(element);

            string expectedValue = webInstruction.CaptureElementIntoParameterInfo?.CapturedValue;
            bool isValid = expectedValue == null || expectedValue == capturedValue;
            Logger.Info($"Validated captured element value: {capturedValue}, expected: {expectedValue}, valid: {isValid}");

            return new WebInstructionPlayerResult(isValid ? InstructionRunStatus.Passed : InstructionRunStatus.Failed, elementWrapper)
            {
                AssignParameterValue = capturedValue,
                ActualValue = capturedValue
            };
        }
    }
}
