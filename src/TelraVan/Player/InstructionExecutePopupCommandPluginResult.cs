/*
 * Carries a plugin instruction's run status and user message, plus a popup type and parameter
 * name.
 */
using WeltaRa.Data.Enums;

namespace TelraVan.Player {
    public class InstructionExecutePopupCommandPluginResult : InstructionExecutePluginResult {
        public InstructionExecutePopupCommandPluginResult(InstructionRunStatus status, string userMessage) :
            base(status, userMessage) {
        }

        public InstructionExecutePopupCommandPluginResult(InstructionRunStatus status) :
            base(status) {
        }

        /// <summary>
        /// Only this constructor sets Type and ParameterName; the other two leave them at their
        /// defaults, with ParameterName null.
        /// </summary>
        public InstructionExecutePopupCommandPluginResult(InstructionRunStatus status, PopupType type, string userMessage, string parameterName) :
            base(status, userMessage) {
            Type = type;
            ParameterName = parameterName;
        }

        public PopupType Type { get; set; }
        public string ParameterName { get; set; }
    }
}
