/*
 * Decides whether a recorded SAP field, cell, text edit or message value still matches what the
 * GUI shows during playback, and builds the plugin result. CompareFieldWithActualValue reads the
 * actual value, normalizes it and the expected value, and compares them under date, time and
 * white-list rules. When asked, it writes the expected value into an editable field that does not
 * match, and it registers description fields in the shared test context so that later read-only
 * mismatches can be excused. Assigned-parameter instructions pass on whether a value was captured;
 * other mismatches may become skip-and-ignore.
 */
using System;
using NLog;
using EvleVio.Localization;
using WeltaRa.Data.Enums;
using WeltaRa.IoC;
using WeltaRa.Text;
using WeltaRa.PlayerData;
using TelraVan;
using TelraVan.Interfaces;
using TelraVan.Player;
using TelraVan.Player.PlayableScript;
using SapGuiConnector;
using System.Collections.Generic;

namespace Cyvovel.Player.Record.SAP
{
    public class SapInstructionValidationManager
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Shown in the skip-and-ignore message when the actual value is null or empty.
        /// </summary>
        public static readonly string BLANK = "[blank]";
        private readonly ISapGuiComConnectorService sapGuiComConnectorService;
        /// <summary>
        /// Reads cell values for instructions that are table cells; see GetActualValue.
        /// </summary>
        private readonly SapInstructionTableManager tableManager;

        public SapInstructionValidationManager(ISapGuiComConnectorService sapGuiComConnectorService , SapInstructionTableManager tableManager)
        {
            this.sapGuiComConnectorService  = sapGuiComConnectorService;
            this.tableManager               = tableManager;
        }

        /// <summary>
        /// Both sides get the same cleaning: trim, then replace any text that parses as a long with
        /// its canonical decimal form. actualValue and expectedValue keep only the trimmed text,
        /// and those are what messages and the override write use.
        /// </summary>
        public InstructionExecutePluginResult CompareFieldWithActualValue(PlayableScriptSapInstruction instruction , bool shouldOverride)
        {
            var actualValue = GetActualValue(instruction);

            var cleanedActualValue        = actualValue;
            if(actualValue != null)
            {
                actualValue         = actualValue.Trim();
                cleanedActualValue  = actualValue;

                long longValue;
                // Example: " 007 " trims to "007", parses to 7 and becomes "7", so it matches an
                // expected "7"; "7A" does not parse and stays as trimmed text.
                if(long.TryParse(actualValue , out longValue))
                {
                    cleanedActualValue = Convert.ToString(longValue);
                }
            }

            // Taken from the cleaned actual value before the override branch, so it holds what the
            // GUI showed, not what may be written below. It is null for instructions that do not
            // assign a parameter.
            var assignedParameterValue = GetAssignedParameterValue(instruction , cleanedActualValue);

            var expectedValue         = SapInstructionPlayerUtil.GetValueOfField(instruction , null);
            var cleanedExpectedValue  = expectedValue;
            if(expectedValue != null)
            {
                expectedValue         = expectedValue.Trim();
                cleanedExpectedValue  = expectedValue;

                long longValue;
                if(long.TryParse(expectedValue , out longValue))
                {
                    cleanedExpectedValue = Convert.ToString(longValue);
                }
            }

            var isMatched       = CompareValues(sapGuiComConnectorService, cleanedActualValue, cleanedExpectedValue, instruction);
            //If field doesnt match then try to overrite it by setting expected value
            if(!isMatched & shouldOverride)
            {
                var fieldParams = SapInstructionPlayerUtil.CreateFieldParams(instruction , instruction.FieldDescriptor, null, 0);
                // The override key identifies the field by the current transaction, screen number
                // and program name plus the field's technical name.
                var fieldOverrideOption = new PlaybackOverrideFieldModel(sapGuiComConnectorService.GetTransaction(),
                                                                         sapGuiComConnectorService.GetScreenNumber(),
                                                                         sapGuiComConnectorService.GetProgramName(),
                                                                         instruction.FieldDescriptor.TechName);

                // Only editable fields are overwritten. A read-only field can pass here only if an
                // earlier override registered it as a description in OverridenDescsPerStep.
                if (sapGuiComConnectorService.IsChangeable(fieldParams))
                {
                    //fields which doesnt excist in the step screen but in some ancestor screen , this mechanizem makes sure the override only overide it in its ancestor screen but not in the step screen
                    if (PlayerAppContext.GetInstance().Test.OverrideFieldsToDescs.ContainsKey(fieldOverrideOption))
                    {
                        List<PlaybackOverrideFieldModel> originalFieldOverrideOptions;
                        // Registers each description mapped to this field, so that when that
                        // description is later validated as a read-only field, the else branch
                        // below counts it as matched.
                        PlayerAppContext.GetInstance().Test.OverrideFieldsToDescs.TryGetValue(fieldOverrideOption,out originalFieldOverrideOptions);
                        if(originalFieldOverrideOptions!=null) { 
                            foreach (var fieldOverrideOptionAncestor in originalFieldOverrideOptions)
                            {
                            //there is not override logic that supports multiple ancestors for a given field , we recieve a list cause we use data structure that references all ancestors
                                PlayerAppContext.GetInstance().Test.OverridenDescsPerStep[fieldOverrideOptionAncestor] = fieldOverrideOptionAncestor;
                            }
                        }

                        //overriding with the field ancestor logic applied 
                        sapGuiComConnectorService.SetFocusToField(fieldParams);
                        // Writes the trimmed expected text, not the long-normalized form. The
                        // third argument tells the connector whether the player runs in outline
                        // mode, and isMatched becomes true right after the write.
                        sapGuiComConnectorService.FillField(fieldParams, expectedValue, LaunchModeHelper.IsOutLinePlayer(PlayerAppContext.GetInstance().LaunchMode));
                        logger.Info("Actual value" + actualValue + " overriden with " + expectedValue + " for field " + fieldOverrideOption.transaction + fieldOverrideOption.screenNumber + fieldOverrideOption.fieldName + "the field appears in override fields white list");
                        isMatched = true;
                    }
                    else
                    {
                        //field exists in step screen
                        sapGuiComConnectorService.SetFocusToField(fieldParams);
                        // Same write and same forced match as above, without registering
                        // descriptions.
                        sapGuiComConnectorService.FillField(fieldParams, expectedValue, LaunchModeHelper.IsOutLinePlayer(PlayerAppContext.GetInstance().LaunchMode));
                        logger.Info("Actual value" + actualValue + " overriden with " + expectedValue + " for field " + fieldOverrideOption.transaction + fieldOverrideOption.screenNumber + fieldOverrideOption.fieldName + "the field was correlated with the expected field result");
                        isMatched = true;
                    }
                }
                else
                {
                        //ignoring field if its a description
                        if (PlayerAppContext.GetInstance().Test.OverridenDescsPerStep.ContainsKey(fieldOverrideOption))
                        {
                            logger.Info("Description value " + actualValue + " was not evalueted , the field " + fieldOverrideOption.transaction + fieldOverrideOption.screenNumber + fieldOverrideOption.fieldName + "the field appears in override fields white list as a description field");
                            isMatched = true;
                        }
                        
                }
            }
            // Built before the branches. On the skip-and-ignore path it is rebuilt with [blank] in
            // place of an empty actual value.
            string errorMessage = isMatched ? null : string.Format(CyvovelStrings.ActualExpectedValuesNotMatchMessage, actualValue, expectedValue);
            // This IoC-resolved context is used only for the auto-ignore check; the override code
            // above uses PlayerAppContext.GetInstance() directly.
            var playerAppCtx = IocContainer.Container.Resolve<IPlayerAppContext>();
            if (instruction.IsAssignedParameterInstruction)
            {
                // For assigned-parameter instructions, isMatched and errorMessage are discarded,
                // and the outcome depends only on whether a non-blank value was captured. The
                // override above may still have written the field by this point.
                return HandleAssignedParameterInstructionExecutePluginResult(instruction , assignedParameterValue , cleanedExpectedValue);
            }
            else
            {
                // Example: actual "" against expected "X" on an expected-screen instruction with
                // auto-ignore on returns SKIP_AND_IGNORE, with [blank] as the displayed actual
                // value, instead of Failed.
                if (ShouldIgnoreValidation(instruction, isMatched, playerAppCtx))
                {
                    string displayedActualValue = string.IsNullOrEmpty(actualValue) ? BLANK : actualValue;
                    errorMessage = string.Format(CyvovelStrings.ActualExpectedValuesNotMatchMessage, displayedActualValue, expectedValue);
                    return new InstructionExecutePluginResult(InstructionRunStatus.SKIP_AND_IGNORE, errorMessage) { AssignParameterValue = assignedParameterValue };
                }
                    
                return new InstructionExecutePluginResult(isMatched ? InstructionRunStatus.Passed : InstructionRunStatus.Failed,errorMessage) { AssignParameterValue = assignedParameterValue };
            }
        }

        /// <summary>
        /// On success, both the captured value and the recorded expected value are attached to the
        /// result. On failure, the message names the parameter from the variable called ParamName,
        /// wrapped in angle brackets (Value "Qty" gives "&lt;Qty&gt;"). If several variables have
        /// that name the last one wins, and if none does the name is empty.
        /// </summary>
        private  InstructionExecutePluginResult HandleAssignedParameterInstructionExecutePluginResult(PlayableScriptSapInstruction instruction , string assignedParameterValue, string expectedValue)
        {
            if (IsAssignParameterValueValid(assignedParameterValue))
            {
                return new InstructionExecutePluginResult(InstructionRunStatus.Passed , string.Empty) { AssignParameterValue = assignedParameterValue , ActualValue = assignedParameterValue,AssignParameterRecordedValue= expectedValue};
            }
            var paramName = string.Empty;
            foreach(PlayableScriptVariable parameter in instruction.Variables)
            {
                if(parameter.Name == "ParamName")
                {
                    paramName = "<" + parameter.Value + ">";
                }
            }

            var errorMessage = string.Format(CyvovelStrings.ActualValue, paramName);
            return new InstructionExecutePluginResult(InstructionRunStatus.Failed, errorMessage);

        }


        /// <summary>
        /// Get actual value of the field
        /// </summary>
        public string GetActualValue(PlayableScriptSapInstruction instruction)
        {
            string actualValue = null;
            // Element type is checked before the cell type, so a cell instruction whose element
            // type is TEXT_EDIT or MESSAGE takes those routes and not the table manager. A message
            // reads parameter 1 of the current message, and anything else is read as a regular
            // screen field.
            if (instruction.ElementType == PlayableScriptElementType.TEXT_EDIT)
            {
                actualValue = sapGuiComConnectorService.GetTextEditValue(instruction.FieldDescriptor.GuiID);
            }
            else if (instruction.ElementType == PlayableScriptElementType.MESSAGE)
            {
                actualValue = sapGuiComConnectorService.GetMessageParam(1);
            }
           
            else if (instruction is PlayableScriptSapCell)
            {
                actualValue =  tableManager.GetCellValue(instruction);
            }
            else
            {
                var fieldparams = SapInstructionPlayerUtil.CreateFieldParams(instruction , instruction.FieldDescriptor, null, 0);
                actualValue     = sapGuiComConnectorService.GetFieldValue(fieldparams);
            }
            return actualValue;
        }

        private bool IsAssignParameterValueValid(string assignedParameterValue)
        {
            // Null, empty and whitespace-only values all count as nothing captured.
            return assignedParameterValue != null && assignedParameterValue.Trim() != string.Empty;
        }

        private bool ShouldIgnoreValidation(PlayableScriptSapInstruction instruction, bool isMatched, IPlayerAppContext playerAppContext)
        {
            // Only turns a mismatch into a skip, and only for instructions flagged IsExpected
            // while the player's auto-ignore option is on.
            return !isMatched && instruction.IsExpected && playerAppContext.GetInstance().IsAutoIgnoreExpectedInstructions;
        }

        private string GetAssignedParameterValue(PlayableScriptSapInstruction instruction , string currentCheckValue)
        {
            if (!instruction.IsAssignedParameterInstruction)
            {
                return null;
            }

            return currentCheckValue;
        }

        /// <summary>
        /// Rules in order: a date-extended check relies on CompareDates alone. Otherwise, an actual
        /// value that parses as a time with a nonzero time of day, or a white-listed field, always
        /// matches. Otherwise, two non-empty values match if they are equal ignoring case and CR/LF
        /// characters ("ABC\r\n" equals "abc"), two null or empty values match, and one empty value
        /// against a non-empty one does not.
        /// </summary>
        private  bool CompareValues(ISapGuiComConnectorService sapGuiComConnectorService , string currentValue , string expectedValue , PlayableScriptSapInstruction instruction)
        {
            var isCurrentUserField = sapGuiComConnectorService.IsCurrentUserField(currentValue);
            if(instruction.IsDateExtendedCheck)
            {
                return CompareDates(currentValue, expectedValue, instruction);
            }
            else if(IsTimeField(currentValue) || instruction.IsWhiteField)
            {
                /// Time field is white listed no matter what the expected value is 
                return true;
            }
            else
            {
                if (!string.IsNullOrEmpty(currentValue) && !string.IsNullOrEmpty(expectedValue))
                {
                    //when text is not aligned in RTL sap sometimes adds `\r` or \n and it causes validation fail 
                    expectedValue = RemoveNewLines(expectedValue);
                    currentValue = RemoveNewLines(currentValue);

                    return string.Equals(currentValue, expectedValue, StringComparison.InvariantCultureIgnoreCase);
                }
                else if (string.IsNullOrEmpty(currentValue) && string.IsNullOrEmpty(expectedValue)) { return true; }
            }
            return false;
        }

        private bool CompareDates(string currentValue, string expectedValue, PlayableScriptSapInstruction instruction)
        {
            // The actual value is always parsed with the current user's date format. For
            // expression instructions the expected value uses that format too; otherwise it uses
            // the format stored on the instruction. A missing format or a parse failure on either
            // side returns false.
            var currentUserFormat = PlayerAppContext.GetInstance().CurrentUserFormats.DateFormat;

            SapDateFormat instructionFormat;
            if(instruction.IsExpression)
            {
                instructionFormat = currentUserFormat;
            }
            else
            {
                instructionFormat = instruction.DateFormatAsObject;
            }

            DateTime cellDate;
            DateTime expectedDate;
            return instructionFormat != null &&
                   currentUserFormat != null &&
                   instructionFormat.TryConvertStringToDate(expectedValue, out expectedDate) &&
                   currentUserFormat.TryConvertStringToDate(currentValue, out cellDate) &&
                   cellDate == expectedDate;
        }

        private bool IsTimeField(string currentValue)
        {
            DateTime timeField;
            // DateTime.TryParse uses the current culture. "14:05:00" parses with a nonzero time of
            // day and returns true, while "00:00:00" or a date-only value parses at midnight and
            // returns false.
            if (!string.IsNullOrEmpty(currentValue) && DateTime.TryParse(currentValue, out timeField))
            {
                return timeField.TimeOfDay.TotalSeconds > 0;
            }
            return false;
        }
        /// <summary>
        /// Removes the new lines from string.
        /// </summary>
        /// <param name="text">The text.</param>
        private string RemoveNewLines(string text)
        {
            // Removes every CR and LF anywhere in the text, not only at the ends; null or empty
            // input is returned unchanged.
            var resultValue = text;
            if (!string.IsNullOrEmpty(text))
            {
                resultValue = resultValue.Replace("\r", "");
                resultValue = resultValue.Replace("\n", "");
            }
            return resultValue;
        }

        #region shared validations
        /// <summary>
        /// False for a null instruction or one whose first operation is GUI; otherwise true.
        /// </summary>
        public static bool ActivityValidateFirstInstructionIsNotGuiOperation(PlayableScriptBaseInstruction firstInstruction)
        {
            if (firstInstruction == null)
            {
                return false;
            }

            if (firstInstruction is PlayableScriptSapOperationInstruction &&
                                                ((PlayableScriptSapOperationInstruction)firstInstruction).OperationType == PlayableScriptOperationType.GUI)
            {
                return false;
            }
            return true;
        }

        public static bool ExpectedValidateIsMessageScreen(PlayableScriptStep step)
        {
            // A context that is not a PlayableScriptSapStepContext becomes null here, and
            // IsMessageScreen then fails inside its try, logs the error and returns false.
            var stepContext = step.StepContext as PlayableScriptSapStepContext;
            return IsMessageScreen(stepContext, false);
        }

        /// <summary>
        /// Determines if the given screen has the following program name "SAPMSDYP" and screen number 10
        /// Which represents "stand alone" message screen.
        /// </summary>
        /// <param name="isInActivity">if set to <c>true</c>, checks if activity screen is a mesasge screen. Otherwise, checks expected screen..</param>
        /// <returns>
        ///   <c>true</c> if it's a message screen; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsMessageScreen(PlayableScriptSapStepContext stepContext, bool isInActivity)
        {
            bool isMesssageScreen = false;
            try
            {
                var screenData = isInActivity ? stepContext.ActivityScreenData : stepContext.ExpectedScreenData;
                if (screenData != null)
                {
                    const string messageScreenProgram = "SAPMSDYP";
                    const int messageScreenNumber = 10;

                    // The program name is compared ignoring case under the current culture, and
                    // the screen number must match as well.
                    if (string.Equals(messageScreenProgram, screenData.ProgramName, StringComparison.CurrentCultureIgnoreCase) && messageScreenNumber == screenData.ScreenNumber)
                    {
                        isMesssageScreen = true;
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception, including one from a null stepContext, is logged and reported as
                // not a message screen.
                logger.ErrorException("error while checking if step is a message screen" , e);
            }
            return isMesssageScreen;
        } 
        #endregion
    }


}
