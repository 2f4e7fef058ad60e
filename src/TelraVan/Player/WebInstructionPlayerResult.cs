/*
 * Carries the outcome of playing one web instruction: a run status and, optionally, the element
 * that was found and a message for the user, on top of the fields inherited from
 * InstructionExecutePluginResult. Every constructor sets Status; members a constructor doesn't
 * take keep their defaults.
 */
using PlayerLogic.Interfaces.WebPlayer;
using WeltaRa.Data.Enums;

namespace TelraVan.Player
{
    public class WebInstructionPlayerResult : InstructionExecutePluginResult
    {
        public IElementWrapper ElementFound { get; set; }

        public WebInstructionPlayerResult(InstructionRunStatus status)
        {
            Status = status;
        }

        public WebInstructionPlayerResult(InstructionRunStatus status, IElementWrapper element)
        {
            Status = status;
            ElementFound = element;
        }

        public WebInstructionPlayerResult(InstructionRunStatus status, string userMessage)
        {
            Status = status;
            UserMessage = userMessage;
        }

        public WebInstructionPlayerResult(InstructionRunStatus status, string userMessage, IElementWrapper element)
        {
            Status = status;
            ElementFound = element;
            UserMessage = userMessage;
        }

        public override string ToString()
        {
            // The user message is wrapped in dashes so that an empty or whitespace-only message
            // stays visible in the output.
            return $@"Status: {Status}, ErrorSubject: {ErrorSubject}, ActualValue: {ActualValue}, AssignParameterValue: {AssignParameterValue}, UserMessage: --- {UserMessage} ---, ElementFound: {ElementFound}";
        }
    }
}
