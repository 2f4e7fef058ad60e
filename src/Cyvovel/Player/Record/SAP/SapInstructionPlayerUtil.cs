/*
 * Static helpers used while replaying recorded SAP GUI instructions. GetValueOfField substitutes
 * variables into a field's recorded value. It then builds the recorded formats from the
 * instruction and its step context and hands both to GetFormatSafeValue. That method converts
 * dates through the date format objects and numbers through the separator pairs in
 * SetConstantsByFormat. The other helpers drive the connector service: focusing a field, bringing
 * the SAP window forward, restoring toggle buttons and activating a tab; most of them log
 * connector errors instead of rethrowing, while ActivateTab lets them through.
 */
using NLog;
using WeltaRa.IoC;
using WeltaRa.PlayerData;
using WeltaRa.Text;
using TelraVan;
using TelraVan.Interfaces;
using TelraVan.Interfaces.Player;
using TelraVan.Player;
using TelraVan.Player.PlayableScript;
using SapGuiConnector;
using PlayerLogic;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Cyvovel.Player.Record.SAP
{
    public class SapInstructionPlayerUtil
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Set to true only inside ActivateSapWindow's try block and reset in its finally, so it is
        /// false again after any outcome; being static, it is shared by every caller.
        /// </summary>
        private static bool isDuringActivateSap = false;
        /// <summary>
        /// Starts true and is cleared by ActivateSapWindow only after ActivateSap returns without
        /// throwing; nothing in this class sets it back to true.
        /// </summary>
        private static bool shouldActivateSap = true;

        #region get field params
        /// <summary>
        /// Returns the text to type into the field: variables are replaced with their final values,
        /// then the result is converted from the recorded formats to the current user's formats. A
        /// null formatted value throws ArgumentException naming the step and instruction index.
        /// </summary>
        public static string GetValueOfField(PlayableScriptSapInstruction instruction, PlayableScriptStepContext stepContext = null)
        {
            string formattedValue = IocContainer.Container.Resolve<IVariablesStringFormatter>().FormatWithFinalValue(instruction.FieldDescriptor.Value, instruction.Variables);
            if (formattedValue == null)
            {
                throw new ArgumentException(string.Format("Could not find value variable in step {0} instruction {1}.", instruction.ParentStep.Index, instruction.Index));
            }

            UserFormatsData source = GetRecordedUsersFormats(instruction, stepContext);

            return GetFormatSafeValue(formattedValue, instruction, source, PlayerAppContext.GetInstance().CurrentUserFormats);
        }

        private static UserFormatsData GetRecordedUsersFormats(PlayableScriptSapInstruction instruction, PlayableScriptStepContext stepContext)
        {
            // An explicitly passed context takes precedence over the parent step's; the date
            // format comes from the instruction and the decimal format from this context.
            PlayableScriptSapStepContext instructionStepContext = stepContext == null
                                                                    ? instruction.ParentStep.StepContext as PlayableScriptSapStepContext
                                                                    : stepContext as PlayableScriptSapStepContext;

            return new UserFormatsData()
            {
                DateFormat = instruction.DateFormatAsObject,
                DecimalFormat = instructionStepContext.UserDecimalFormat,
            };
        }

        /// <summary>
        /// Returns null when instruction is null; otherwise the field's TechName fills both the
        /// name and the last argument, alongside the instruction's SAP types and containers and the
        /// given table and row.
        /// </summary>
        public static FieldParams CreateFieldParams(TelraVan.Player.PlayableScript.PlayableScriptSapInstruction instruction, TelraVan.Player.PlayableScript.PlayableScriptFieldDescriptor field, TableParams tableParams, int rowNumber)
        {
            FieldParams fieldParams = null;
            if (instruction != null)
            {
                fieldParams = new FieldParams(field.TechName, instruction.SapTypes, instruction.Containers,
                    tableParams, rowNumber, field.TechName);
            }
            return fieldParams;
        }

        #endregion get field params
        /// <summary>
        /// Focuses the field that held the cursor without activating the SAP window; a null field
        /// does nothing, and a field that cannot be found is only logged as a warning.
        /// </summary>
        public static void SetFocusToFieldWithCursor(ISapGuiComConnectorService sapConnectorService, PlayableScriptSapInstruction Instruction, PlayableScriptFieldDescriptor fieldWithCursor)
        {
            try
            {
                if (fieldWithCursor != null)
                {
                    SetFocusToField(sapConnectorService, Instruction, fieldWithCursor, toActivateSap: false);
                }
            }
            catch (InputNotFoundException)
            {
                if (fieldWithCursor != null)
                {
                    logger.Warn("cannot set focus to field with cursor before running operation, the field cannot be found: " + fieldWithCursor.Label);
                }
            }
        }

        /// <summary>
        /// Builds field params with no table params and row -1, asks the connector to focus the
        /// field, then optionally brings the SAP window forward. Any exception is logged and
        /// swallowed, so callers cannot tell whether focusing worked.
        /// </summary>
        public static void SetFocusToField(ISapGuiComConnectorService sapConnectorService, PlayableScriptSapInstruction instruction, PlayableScriptFieldDescriptor field, bool toActivateSap)
        {
            try
            {
                if (field != null)
                {
                    logger.Debug("setting focus to field: " + field.Label);
                    FieldParams fieldParams = CreateFieldParams(instruction, field, null, -1);
                    sapConnectorService.SetFocusToField(fieldParams);
                    if (toActivateSap)
                    {
                        ActivateSapWindow(sapConnectorService);
                    }
                }
            }
            catch (Exception exception)
            {
                if (field != null)
                {
                    logger.ErrorException("Error while set focus to field: " + field.Label, exception);
                }
            }
        }

        public static void ActivateSapWindow(ISapGuiComConnectorService sapConnectorService)
        {
            try
            {
                isDuringActivateSap = true;

                if (logger.IsDebugEnabled)
                {
                    logger.Debug("Before activating sap");
                }

                sapConnectorService.ActivateSap();
                // Reached only when ActivateSap returned; an exception skips this line and leaves
                // the flag unchanged.
                shouldActivateSap = false;
            }
            catch (Exception exception)
            {
                logger.ErrorException("error while activating sap window", exception);
            }
            finally
            {
                isDuringActivateSap = false;
                if (logger.IsDebugEnabled)
                {
                    logger.Debug("After activating sap");
                }
            }
        }

        /// <summary>
        /// Checks the window state first, so a window that is not minimized is left alone; errors
        /// from either connector call are logged, not thrown.
        /// </summary>
        public static void ActivateSapWindowIfMinimized(ISapGuiComConnectorService sapConnectorService)
        {
            try
            {
                if (sapConnectorService.IsSapMinimized())
                {
                    ActivateSapWindow(sapConnectorService);
                }
            }
            catch (Exception exception)
            {
                logger.ErrorException("error while activating sap window if minimized", exception);
            }
        }

        /// <summary>
        /// Rebuilds the screen's recorded toggle buttons (tech name, GUI ID, open state) and hands
        /// them to the connector in one call. Null screen data or an empty toggle list makes no
        /// connector call; connector errors are logged, while errors while building the list are
        /// not caught.
        /// </summary>
        public static void ReconstructTogglesState(ISapGuiComConnectorService sapConnectorService, PlayableScriptScreenData screenData)
        {
            if (screenData != null)
            {
                List<ToggleButton> toggleButtons = new List<ToggleButton>();
                foreach (PlayableScriptSapToggleButtonInstruction toggleButton in screenData.ToggleButtons)
                {
                    toggleButtons.Add(createToggleButon(toggleButton));
                }

                if (toggleButtons.Count > 0)
                {
                    try
                    {
                        sapConnectorService.HandleToggleButtons(toggleButtons);
                    }
                    catch (Exception exception)
                    {
                        logger.ErrorException("error while handling toggle buttons", exception);
                    }
                }
            }
        }

        private static ToggleButton createToggleButon(PlayableScriptSapToggleButtonInstruction toggleButtonInstruction)
        {
            return new ToggleButton(toggleButtonInstruction.FieldDescriptor.TechName, toggleButtonInstruction.FieldDescriptor.GuiID, toggleButtonInstruction.IsOpen);
        }

        /// <summary>
        /// Date handling applies only to fields with the extended date check, and a date result
        /// returns at once, so such a value skips the decimal step. Differing formats convert the
        /// date, and a shared Japanese format strips the year symbol characters instead. Everything
        /// else falls through to the decimal check, and a value needing neither conversion comes
        /// back unchanged.
        /// </summary>
        private static string GetFormatSafeValue(string value, PlayableScriptSapInstruction field, UserFormatsData sourceFormat, UserFormatsData targetFormat)
        {
            if (field.IsDateExtendedCheck)
            {
                if (DateFormatConverstionNeeded(field, sourceFormat, targetFormat))
                {
                    return sourceFormat.DateFormat.ConvertDateStringToTargetFormat(targetFormat.DateFormat, value);
                }
                else if (SameJapaneseFormat(targetFormat, sourceFormat))
                {
                    return FixJapaneseDateValue(value);
                }
            }

            if (DecimalFormatConverstionNeeded(value, sourceFormat, targetFormat))
            {
                return ConvertDecimalValue(value, sourceFormat.DecimalFormat, targetFormat.DecimalFormat);
            }

            return value;
        }

        /// <summary>
        /// This compares the format values, not object references.
        /// </summary>
        private static bool SameJapaneseFormat(UserFormatsData targetFormat, UserFormatsData srcFormat)
        {
            // Only reached when DateFormatConverstionNeeded was false, for example for equal
            // formats or an expected or expression field; the target must also be a
            // SapJapaneseDateFormat instance.
            return ((targetFormat.DateFormat) != null) && srcFormat.DateFormat != null && object.Equals(srcFormat.DateFormat.Value, targetFormat.DateFormat.Value) && (targetFormat.DateFormat as SapJapaneseDateFormat) != null;
        }

        private static string FixJapaneseDateValue(string value)
        {
            return SapJapaneseDateFormat.RemoveJapanesesYearSimbolCharacters(value);
        }

        /// <summary>
        /// Expected values and expressions are never converted; both formats must exist and their
        /// Value properties must differ.
        /// </summary>
        private static bool DateFormatConverstionNeeded(PlayableScriptSapInstruction field, UserFormatsData sourceFormat, UserFormatsData targetFormat)
        {
            return !field.IsExpected &&
                   !field.IsExpression &&
                   targetFormat.DateFormat != null &&
                   sourceFormat.DateFormat != null &&
                   !targetFormat.DateFormat.Value.Equals(sourceFormat.DateFormat.Value);
        }

        /// <summary>
        /// String inequality compares text, so two equal format codes skip conversion. Both codes
        /// must be supported, and the value must look like a number written in the source format.
        /// </summary>
        private static bool DecimalFormatConverstionNeeded(string value, UserFormatsData sourceFormat, UserFormatsData targetFormat)
        {
            return sourceFormat.DecimalFormat != null &&
                   targetFormat.DecimalFormat != null &&
                   sourceFormat.DecimalFormat != targetFormat.DecimalFormat &&
                   isSupportedDecimalFormat(sourceFormat.DecimalFormat) &&
                   isSupportedDecimalFormat(targetFormat.DecimalFormat) &&
                   ShouldConvertNumber(value, sourceFormat.DecimalFormat);
        }

        /// <summary>
        /// Exact parse against the given pattern with the invariant culture and no styles, so
        /// surrounding spaces make it fail; null or empty input returns false without parsing.
        /// </summary>
        public static bool IsDateTimeField(string currentValue, string format)
        {
            if (string.IsNullOrEmpty(currentValue))
            {
                return false;
            }

            DateTime dateResult = DateTime.MinValue;

            return DateTime.TryParseExact(currentValue, format, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dateResult);
        }

        /// <summary>
        /// Only these three codes have separator pairs in SetConstantsByFormat, so any other code
        /// blocks conversion.
        /// </summary>
        private static bool isSupportedDecimalFormat(string format)
        {
            return format == "" || format == "X" || format == "Y";
        }

        private static bool ShouldConvertNumber(string value, string format)
        {
            // Prefilter requiring at least two characters, a comma, dot or space, and a digit; for
            // example "1234" has no separator and is never converted.
            if (value != null && value.Length > 1 && Regex.IsMatch(value, @"[\,\.\ ]") && Regex.IsMatch(value, @"[0-9]"))
            {
                // Each pattern accepts an optional leading or trailing minus, digit groups of
                // three optionally split by that format's thousands separator, and an optional
                // part after its decimal mark. With format "", "1.234,5" matches, but "1,234.5"
                // does not, because nothing may follow the comma part except digits.
                return ((format == "" && Regex.IsMatch(value, @"^(-?[0-9]+(\.?[0-9]{3})*)?(\,[0-9]*)?-?$")) ||
                        (format == "X" && Regex.IsMatch(value, @"^(-?[0-9]+(\,?[0-9]{3})*)?(\.[0-9]*)?-?$")) ||
                        (format == "Y" && Regex.IsMatch(value, @"^(-?[0-9]+(\ ?[0-9]{3})*)?(\,[0-9]*)?-?$")));
            }

            return false;
        }

        private static string ConvertDecimalValue(string value, string sourceDecimalFormat, string targetDecimalFormat)
        {
            string originalSeperator, originalDecimalPoint, currentSeperator, currentDecimalPoint;
            SetDecimalConstants(sourceDecimalFormat, targetDecimalFormat, out originalSeperator, out originalDecimalPoint, out currentSeperator, out currentDecimalPoint);

            // The source separator is parked as $ first so that swapped marks cannot collide: from
            // "" to "X", "1.234,5" becomes "1$234,5", then "1$234.5", then "1,234.5".
            value = value.Replace(originalSeperator, "$")
                         .Replace(originalDecimalPoint, currentDecimalPoint)
                         .Replace("$", currentSeperator);

            return value;
        }

        /// <summary>
        /// Both pairs start as null and are filled from their format code; an unsupported code
        /// would leave its pair null, but DecimalFormatConverstionNeeded keeps such codes from
        /// reaching ConvertDecimalValue.
        /// </summary>
        private static void SetDecimalConstants(string originalDecimalFormat, string currentDecimalFormat, out string originalSeperator, out string originalDecimalPoint, out string currentSeperator, out string currentDecimalPoint)
        {
            originalSeperator = null;
            originalDecimalPoint = null;

            currentSeperator = null;
            currentDecimalPoint = null;

            SetConstantsByFormat(originalDecimalFormat, ref originalSeperator, ref originalDecimalPoint);

            SetConstantsByFormat(currentDecimalFormat, ref currentSeperator, ref currentDecimalPoint);
        }

        private static void SetConstantsByFormat(string originalDecimalFormat, ref string originalSeperator, ref string originalDecimalPoint)
        {
            switch (originalDecimalFormat)
            {
                case "":
                    originalSeperator = ".";
                    originalDecimalPoint = ",";
                    break;
                case "X":
                    originalSeperator = ",";
                    originalDecimalPoint = ".";
                    break;
                case "Y":
                    originalSeperator = " ";
                    originalDecimalPoint = ",";
                    break;
            }
        }
        #region Find container
        /// <summary>
        /// Walks up the Parent chain, starting at the instruction's parent rather than the
        /// instruction itself. Returns the first object whose runtime type equals type exactly, so
        /// subclasses do not match; returns null when the chain ends.
        /// </summary>
        public static IPlayableScriptObject FindInstructionParentBytype(PlayableScriptSapInstruction instruction, Type type)
        {
            IPlayableScriptObject result = instruction.Parent;
            while (result != null && result.GetType() != type)
            {
                result = result.Parent;
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Maps the connector's boolean to Passed, or to Failed with a localized reason; connector
        /// exceptions are not caught here.
        /// </summary>
        public static InstructionExecutePluginResult ActivateTab(ISapGuiComConnectorService sapGuiComConnectorService, string tabName)
        {
            bool isActivateTab = sapGuiComConnectorService.ActivateTab(tabName);
            string failureReason = isActivateTab ? null : EvleVio.Localization.CyvovelStrings.CannotPressInTab;

            return new InstructionExecutePluginResult((isActivateTab ? WeltaRa.Data.Enums.InstructionRunStatus.Passed : WeltaRa.Data.Enums.InstructionRunStatus.Failed), failureReason);
        }
    }
}
