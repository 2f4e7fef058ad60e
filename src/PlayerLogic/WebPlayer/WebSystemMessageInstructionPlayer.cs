using System.Collections.Generic;
using System.Linq;
using NLog;
using OpenQA.Selenium;
using TelraVan;
using TelraVan.Player;
using TelraVan.Player.PlayableScript;
using TelraVan.WebRecorder.Context;
using WeltaRa.Data.Enums;
using PlayerLogic.Interfaces.WebPlayer;
using PlayerLogic.WebPlayer.Selenium;

namespace PlayerLogic.WebPlayer
{
    /// <summary>
    /// Checks a recorded web system message the way the recorder found it: the application's rules
    /// give the message XPaths, the first visible message with text is taken, and its type (the
    /// first type configuration whose XPath matches the message) must be the recorded type. The
    /// message text becomes the instruction's actual value.
    /// </summary>
    public class WebSystemMessageInstructionPlayer : IWebSystemMessageInstructionPlayer
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly WebInstructionErrorHandler webInstructionErrorHandler;

        public WebSystemMessageInstructionPlayer(WebInstructionErrorHandler webInstructionErrorHandler)
        {
            this.webInstructionErrorHandler = webInstructionErrorHandler;
        }

        public WebInstructionPlayerResult Play(PlayableScriptWebSystemMessageInstruction webInstruction, IWebAutomationIntegrator webAutomationIntegrator)
        {
            var seleniumIntegrator = (SeleniumIntegrator)webAutomationIntegrator;
            RulesFile appRulesFile = WebRecorderContext.CurrentContext.RuleFiles[webInstruction.Application];

            foreach (SystemMessages systemMessages in appRulesFile.SystemMessages ?? new List<SystemMessages>())
            {
                IWebElement message = seleniumIntegrator.FindElements(By.XPath(systemMessages.XpathMatchExpression))
                    .FirstOrDefault(element => element.Displayed && !string.IsNullOrEmpty(element.Text));
                if (message == null)
                {
                    continue;
                }

                SystemMessageType messageType = GetMessageType(message, systemMessages);
                string messageText = message.Text.Trim();
                Logger.Info($"System message found: {messageText}, type: {messageType}, expected type: {webInstruction.MessageType}");

                return new WebInstructionPlayerResult(messageType == webInstruction.MessageType ? InstructionRunStatus.Passed : InstructionRunStatus.Failed,
                    new SeleniumElementWrapper(message))
                {
                    ActualValue = messageText
                };
            }

            return new WebInstructionPlayerResult(InstructionRunStatus.Failed, webInstructionErrorHandler.GetElementNotFoundMessage(webInstruction));
        }

        private static SystemMessageType GetMessageType(IWebElement message, SystemMessages systemMessages)
        {
            foreach (SystemMessageTypeConfiguration typeConfiguration in systemMessages.MessageTypeList ?? new List<SystemMessageTypeConfiguration>())
            {
                if (!string.IsNullOrEmpty(typeConfiguration.MatchXPath) && message.FindElements(By.XPath(typeConfiguration.MatchXPath)).Count > 0)
                {
                    return typeConfiguration.MessageType;
                }
            }

            return SystemMessageType.Unknown;
        }
    }
}
