/*
 * Checks the message shown in the SAP GUI status bar against the message a recorded instruction
 * expects, and can pull a parameter value out of that message. PlayInstruction validates first.
 * Only a passed result goes on to parameter extraction, and extraction can still turn it into a
 * failure. Any result that ends up not passed may then get a recorded value taken from the
 * instruction's own variables. The current message's type, id, number, text and parameters are
 * read from the connector service on every call. The type letter is mapped through a static
 * dictionary that each constructor call rebuilds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using WeltaRa.Data;
using WeltaRa.Data.Enums;
using WeltaRa.IoC;
using WeltaRa.PlayerData;
using NLog;
using EvleVio.Localization;
using PlayerLogic;
using TelraVan;
using TelraVan.Interfaces;
using TelraVan.Player;
using TelraVan.Player.PlayableScript;
using TelraVan.WebRecorder.Context;
using SapGuiConnector;

namespace Cyvovel.Player.Record.SAP {
    public class SapInstructionSystemMessageValidationPlayer : ISapInstructionSystemMessageValidationPlayer {

        private readonly ISapGuiComConnectorService sapGuiComConnectorService;
        private readonly IVariablesStringFormatter variablesStringFormatter;
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Static, so it is shared by all instances; every constructor call replaces it with an
        /// identical new dictionary.
        /// </summary>
        private static Dictionary<string, SystemMessageType> msgTypeDic;

        public SapInstructionSystemMessageValidationPlayer(ISapGuiComConnectorService sapGuiComConnectorService, IVariablesStringFormatter variablesStringFormatter) {
            this.sapGuiComConnectorService = sapGuiComConnectorService;
            this.variablesStringFormatter = variablesStringFormatter;
            // ParseToSystemMessageType reads this dictionary, so it must be filled before any
            // validation runs.
            InitSystemMessageTypeDictionary();
        }

        private void InitSystemMessageTypeDictionary() {
            // Covers the four type letters in both cases; any other string falls back to
            // SystemMessageTypeUtils.ParseToSystemMessageType.
            msgTypeDic = new Dictionary<string, SystemMessageType> {
                {"E", SystemMessageType.Error}, {"e", SystemMessageType.Error}
                , {"W", SystemMessageType.Warning}, {"w", SystemMessageType.Warning}
                , {"S", SystemMessageType.Success}, {"s", SystemMessageType.Success}
                , {"I", SystemMessageType.Information}, {"i", SystemMessageType.Information}
            };
        }

        public InstructionExecutePluginResult PlayInstruction(PlayableScriptSapInstruction sapInstruction, PlayableScriptSapStepContext stepContext) {
            // A direct cast, so passing any other instruction type throws InvalidCastException.
            PlayableScriptSapSystemMessageInstruction instruction = (PlayableScriptSapSystemMessageInstruction)sapInstruction;
            InstructionExecutePluginResult pluginResult = ValidateExpectedMsg(instruction, stepContext);
            // Extraction is only attempted on a passed result, and it can set the status to
            // Failed.
            if (pluginResult.Status == InstructionRunStatus.Passed) {
                TryUpdateAssignParameterOnResult(instruction, pluginResult);
            }
            // Runs after extraction, so a failure caused by extraction also receives the recorded
            // parameter value.
            TryUpdateAssignedParameterRecordedValueInCaseOfFailure(instruction, pluginResult);
            return pluginResult;
        }
        
        private static void TryUpdateAssignedParameterRecordedValueInCaseOfFailure(PlayableScriptSapSystemMessageInstruction instruction, InstructionExecutePluginResult pluginResult) {
            if (instruction.IsAssignedParameterInstruction &&
                pluginResult.Status != InstructionRunStatus.Passed &&
                !String.IsNullOrEmpty(instruction.MessageToValidate)) {
                // The lazy match with lookbehind and lookahead returns each text between braces
                // without the braces. For example, "Saved {a} as {b}" yields "a" and "b", and only
                // the second one is used as a variable name.
                var matches = Regex.Matches(instruction.MessageToValidate, @"(?<={).+?(?=})");
                // With fewer than two brace placeholders nothing is recorded.
                if (matches.Count > 1) {
                    PlayableScriptVariable paramVariable = instruction.Variables.FirstOrDefault(x => x.Name == matches[1].Value);
                    if (paramVariable != null) {
                        pluginResult.AssignParameterRecordedValue = paramVariable.Value;
                    }
                }
            }
        }
        
        private void TryUpdateAssignParameterOnResult(PlayableScriptSapSystemMessageInstruction instruction, InstructionExecutePluginResult pluginResult) {
            if (instruction.IsAssignedParameterInstruction) {
                string assignParameterValue = null;
                try {
                    // Exceptions from the connector are logged and swallowed rather than
                    // propagated to the caller.
                    assignParameterValue = ExtractAssignedParameterFromMessage();
                    pluginResult.AssignParameterValue = assignParameterValue;
                } catch (Exception ex) {
                    logger.ErrorException("error while Assign parameter value", ex);
                } finally {
                    // The finally block also runs after an exception, so a null or empty value
                    // from either path marks the step as failed.
                    if (String.IsNullOrEmpty(assignParameterValue)) {

                        HandleAssignParameterFailure(instruction, pluginResult);
                    }
                }
            }
        }
        
        /// <summary>
        /// Picks the longest parameter that parses as a long. For example, with parameters "ABC",
        /// "4500012" and "10", it returns "4500012". If no parameter is numeric, it returns the
        /// last non-empty one. With no parameters it returns null.
        /// </summary>
        private string ExtractAssignedParameterFromMessage() {
            string assignParameterValue = null;
            var messagesParamsList = ExtraxtMessageParamsList();
            foreach (string msg in messagesParamsList) {
                long longValue;
                // Digit strings too large for Int64 fail TryParse and are treated as non-numeric.
                if (!String.IsNullOrEmpty(msg) && Int64.TryParse(msg, out longValue)) {
                    // The comparison is strictly greater, so when two numeric values have equal
                    // length the earlier one wins.
                    if (assignParameterValue == null || msg.Length > assignParameterValue.Length) {
                        assignParameterValue = msg;
                    }
                }
            }
            if (assignParameterValue == null && messagesParamsList.Count > 0) {
                return messagesParamsList[messagesParamsList.Count - 1];
            }
            return assignParameterValue;
        }
        
        /// <summary>
        /// Queries indices 0 through 7 and drops null or empty results, so a value's position in
        /// the list can differ from its connector index.
        /// </summary>
        private List<string> ExtraxtMessageParamsList() {
            List<string> messagesParamsList = new List<string>();
            for (int i = 0; i < 0x8; i++) { //MAX_MESSAGE_PARAMS  0x8
                string paramMsg = sapGuiComConnectorService.GetMessageParam(i);
                if (!String.IsNullOrEmpty(paramMsg)) {
                    messagesParamsList.Add(paramMsg);
                }
            }
            return messagesParamsList;
        }

        /// <summary>
        /// If several variables are named "ParamName", the last one wins. If none is, the message
        /// is formatted with an empty name.
        /// </summary>
        private static void HandleAssignParameterFailure(PlayableScriptSapSystemMessageInstruction instruction, InstructionExecutePluginResult pluginResult) {
            string paramName = String.Empty;
            foreach (PlayableScriptVariable variable in instruction.Variables) {
                if (variable.Name == "ParamName") {
                    paramName = "<" + variable.Value + ">";
                }
            }
            pluginResult.Status = InstructionRunStatus.Failed;
            pluginResult.UserMessage = String.Format(CyvovelStrings.FailedRetriveAssignedParameterValue, paramName);
        }
        
        /// <summary>
        /// stepContext is not read here. Variable placeholders in the expected text are replaced
        /// with their final values before the comparison.
        /// </summary>
        private InstructionExecutePluginResult ValidateExpectedMsg(PlayableScriptSapSystemMessageInstruction sapInstruction, PlayableScriptSapStepContext stepContext) {
            SystemMessageType expectedMsgType = sapInstruction.MessageType;
            var msgText = variablesStringFormatter.FormatWithFinalValue(sapInstruction.MessageToValidate, sapInstruction.Variables);
            return ValidateMsg(expectedMsgType, sapInstruction.MessageId, sapInstruction.MessageNumber, msgText); 
        }

        /// <summary>
        /// Returns true only when the validation manager sees a message screen and no SAP message
        /// window is displayed. Any exception is logged and yields false.
        /// </summary>
        private bool IsUnsyncMessageScreen(PlayableScriptSapStepContext stepContext, bool isInActivity) {
            bool result = false;
            try {
                result = SapInstructionValidationManager.IsMessageScreen(stepContext, isInActivity) && !sapGuiComConnectorService.IsSapMessageWindowDisplayed();
            } catch (Exception ex) {
                logger.ErrorException("error while checking if IsUnsyncMessageScreen", ex);
            }
            return result;
        }
        
        private string GetMessageScreenText(PlayableScriptSapSystemMessageInstruction instruction) {
            // Returns the field's value only when its technical name is MESSTXT1, ignoring case;
            // otherwise it returns null.
            if (string.Equals("MESSTXT1", instruction.FieldDescriptor.TechName, StringComparison.CurrentCultureIgnoreCase)) {
                return instruction.FieldDescriptor.Value;
            }
            return null;
        }

        private InstructionExecutePluginResult ValidateNoMsg() {
            MessageType currentMessageType = DataUtils.getMessageType(sapGuiComConnectorService.GetMessageType());
            
            // Any status bar message type other than NONE fails, unless the connector reports that
            // the message is shown as a message window.
            if (currentMessageType != MessageType.NONE && !sapGuiComConnectorService.IsStatusBarMsgDisplayedAsMsgWindow()) {
                string messageText = sapGuiComConnectorService.GetMessageText().Trim();
                logger.Info("validating no-msg: a message was found in status bar: actual type=" + currentMessageType .ToString () + ", text=" + messageText);
                return new InstructionExecutePluginResult(InstructionRunStatus.Failed, "Unexpected message was found: " + messageText);
            }
            
            logger.Debug("validating no-msg: no msg found in status bar");
            return new InstructionExecutePluginResult(InstructionRunStatus.Passed);
        }
        
        private InstructionExecutePluginResult ValidateMsg(SystemMessageType msgType, string msgId, string msgNumber, string msgText) {
            logger.Debug("validating msg: expected type=" + msgType.ToString() + ", id=" + msgId + ", number=" + msgNumber + ", text=" + msgText);
            
            string currentMsgId = sapGuiComConnectorService.GetMessageId().Trim();
            string currentMsgNum = sapGuiComConnectorService.GetMessageNumber().Trim();
            string currentMsgText = sapGuiComConnectorService.GetMessageText().Trim();
            SystemMessageType currentMsgType = ParseToSystemMessageType(sapGuiComConnectorService.GetMessageType().Trim());

            logger.Debug("ValidateMsg: current message in status bar is: type=" + currentMsgType.ToString() + ", id=" + currentMsgId + ", number=" + currentMsgNum + ", text=" + currentMsgText);
            // Type, id and number must all match. The id and number use ordinal, case-sensitive
            // string equality.
            bool msgNumberEqual =  msgType == currentMsgType && String.Equals(msgId, currentMsgId) && String.Equals(msgNumber, currentMsgNum);
            // The expected text only has to end with the actual text, ignoring case. For example,
            // expected "Doc 42 posted" matches actual "42 posted". An empty text on either side
            // never matches.
            bool msgTextEqual = !String.IsNullOrEmpty(msgText) && !String.IsNullOrEmpty(currentMsgText) && msgText.EndsWith(currentMsgText, StringComparison.CurrentCultureIgnoreCase);
            return CalculateResult(msgNumberEqual, msgTextEqual, currentMsgType, currentMsgText);
        }
        
        /// <summary>
        /// A match on either the number or the text passes, and the passed result carries the
        /// actual text as ActualValue. On failure, the actual text appears in the message only for
        /// errors and warnings.
        /// </summary>
        private static InstructionExecutePluginResult CalculateResult(bool msgNumberEqual, bool msgTextEqual, SystemMessageType currentMsgType, string currentMsgText) {
            if (!msgNumberEqual && !msgTextEqual) {
                string errorMessage;
                if (currentMsgType == SystemMessageType.Error || currentMsgType == SystemMessageType.Warning) {
                    errorMessage = CyvovelStrings.SAPMessageAppeared + currentMsgText;
                } else {
                    errorMessage = CyvovelStrings.TheActualSAPMessageDoesnTMatchTheExpected;
                }
                return new InstructionExecutePluginResult(InstructionRunStatus.Failed, errorMessage);
            } else {
                return new InstructionExecutePluginResult(InstructionRunStatus.Passed) { ActualValue = currentMsgText };
            }
        }

        private static SystemMessageType ParseToSystemMessageType(string currentMsgTypeStr) {
            if (msgTypeDic.ContainsKey(currentMsgTypeStr)) {
                return msgTypeDic[currentMsgTypeStr];
            }
            return SystemMessageTypeUtils.ParseToSystemMessageType(currentMsgTypeStr);
        }

    }
}
