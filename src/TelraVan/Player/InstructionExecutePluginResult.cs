/*
 * Holds the outcome of running one instruction. It carries a run status plus optional text for a
 * user message, an error subject, an actual value and assigned parameter values; any of these can
 * stay null.
 */
using WeltaRa.Data.Enums;

namespace TelraVan.Player
{
       public class InstructionExecutePluginResult
        {
            public InstructionExecutePluginResult()
            {
                
            }
            public InstructionExecutePluginResult(InstructionRunStatus status, string userMessage)
            {
                Status = status;
                UserMessage = userMessage;
            }

            /// <summary>
            /// Only the status is set here, so UserMessage and the other strings stay null.
            /// </summary>
            public InstructionExecutePluginResult(InstructionRunStatus status)
            {
                Status = status;
            }

            public InstructionRunStatus Status { get; set; }

            public string UserMessage { get; set; }

            public string ErrorSubject { get; set; }

            public string ActualValue { get; set; }

            public string AssignParameterValue { get; set; }

            public string AssignParameterRecordedValue { get; set; }

            public override string ToString()
            {
                // Leaves out AssignParameterRecordedValue. Null properties print as empty text,
                // and the dashes mark where the user message starts and ends.
                return $"Status: {Status}, ErrorSubject: {ErrorSubject}, ActualValue: {ActualValue}, AssignParameterValue: {AssignParameterValue}, UserMessage: --- {UserMessage} ---";
            }

        }

}
