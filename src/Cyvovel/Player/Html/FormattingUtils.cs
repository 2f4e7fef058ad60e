/*
 * Builds and rewrites the HTML text of test steps shown in a player. It adds status icons to
 * filled inputs and validated outputs, annotates actual and data set values, writes correlation
 * values into inputs, outputs, grids, trees and messages, and renders the message status block.
 * Most public entry points read a step's Activity or ExpectedResult string and transform it
 * through StringUtils helpers, using each component's IdentifierPrefix/IdentifierSuffix plus HTML
 * comment markers. They write the result back and log exceptions instead of throwing. formatTest
 * copies the texts into OriginalActivity and OriginalExpectedResult, and clearMsgStatus and
 * restoreDynamicFieldValue later read those copies as the baseline to restore from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NLog;
using WeltaRa.PlayerData;
using WeltaRa.Data.Enums;
using WeltaRa.Text;
using System.Text.RegularExpressions;
using EvleVio.Localization;

namespace Cyvovel.Player.Html
{
    /// <summary>
    /// Stateless static helpers: every piece of state they touch lives on the Test, TestStep and
    /// component objects passed in, and the HTML strings below act both as inserted markup and as
    /// search keys for removing it again.
    /// </summary>
    public class FormattingUtils
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Each icon file name is appended to IMAGES_URL when the img tags below are built, so the
        /// src attribute is the resource root plus "test_player/" plus this name.
        /// </summary>
        internal const string FILL_ICON = "purple_v_14x14.gif"; // small v icon in purple color
        internal const string V_ICON = "green_v_14x14.gif"; // classic small green v icon
        internal const string YELLOW_QUESTION_MARK_ICON = "question_14x14.gif"; // small yellow question mark icon
        internal const string GREEN_QUESTION_MARK_ICON = "qustion_green_14x14.png"; // small green question mark icon
        internal const string EXCLAMATION_MARK_ICON = "exclamation_mark_orange_14x14.png"; // small exclamation_mark_orange_14x14 icon
        internal const string X_ICON = "red_x_14x14.png"; // classic small red x icon
        internal const string LINK_MAG_ICON = "link_mag_14x14.png"; // classic chain and mag icons
        internal const string TEST_EVIDENCE_ICON = "camera_icon.png"; // camera icon pointing to test evidence screenshot

        /// <summary>
        /// Static field initializers run in textual order, so IMAGES_URL has to stay declared above
        /// the HTML strings that concatenate it; moved below them, those strings would be built
        /// while it is still null and their src attributes would lose the URL part.
        /// </summary>
        internal static string IMAGES_URL = ResourceHandler.getInstance().RootResourceUrl + "test_player/";

        // HTML format string values //
        private static string FIELD_FILLED_ICON_HTML = "<!--FIELD_STATUS--><img src='" + IMAGES_URL + FILL_ICON + "' title='Automatically inserted value.'/>&nbsp;";
        /// <summary>
        /// Every field icon string starts with the FIELD_STATUS comment and ends with a
        /// non-breaking space. The clear methods look for the whole string, so inserted and removed
        /// text must stay byte-identical. The error, not-found, tree-not-found and read-only
        /// variants share one image but differ in title, which is what keeps them distinct as
        /// search keys.
        /// </summary>
        private static string FIELD_SUCCESS_ICON_HTML = "<!--FIELD_STATUS--><img src='" + IMAGES_URL + V_ICON + "' title='This field value is as expected.'/>&nbsp;";
        private static string FIELD_FAILURE_ICON_HTML = "<!--FIELD_STATUS--><img src='" + IMAGES_URL + YELLOW_QUESTION_MARK_ICON + "' title='This field value is not as expected.'/>&nbsp;";
        private static string FIELD_ERROR_ICON_HTML = "<!--FIELD_STATUS--><img src='" + IMAGES_URL + EXCLAMATION_MARK_ICON + "' title='This field cannot be inserted.'/>&nbsp;";
        private static string FIELD_NOT_FOUND_ICON_HTML = "<!--FIELD_STATUS--><img src='" + IMAGES_URL + EXCLAMATION_MARK_ICON + "' title='This field cannot be found.'/>&nbsp;";
        private static string TREE_NOT_FOUND_ICON_HTML = "<!--FIELD_STATUS--><img src='" + IMAGES_URL + EXCLAMATION_MARK_ICON + "' title='Some tree-nodes cannot be found.'/>&nbsp;";
        private static string FIELD_READ_ONLY_ICON_HTML = "<!--FIELD_STATUS--><img src='" + IMAGES_URL + EXCLAMATION_MARK_ICON + "' title='This field is read-only.'/>&nbsp;";
        private static string SCREENSHOT_LINK_ICON_HTML = "<!--FIELD_STATUS--><img src='" + IMAGES_URL + LINK_MAG_ICON + "' title='View Screenshot'/>&nbsp;";
        private static string TEST_EVIDENCE_ICON_HTML = "<!--FIELD_STATUS--><img src='" + IMAGES_URL + TEST_EVIDENCE_ICON + "' title='Test Evidence'/>&nbsp;";

        /// <summary>
        /// Each unexpected-message prefix opens a &lt;b&gt; and two spans, and
        /// MSG_UNEXEPECTED_SUFFIX closes the inner span and the bold;
        /// getHtmlTextForUnexpectedMessage places the encoded message text between them, and the
        /// three variants differ only in icon, title, label and background colour.
        /// </summary>
        private static string MSG_UNEXEPECTED_INFO_HTML_PREFIX = "<!--MSG_STATUS--><img src='" + IMAGES_URL + GREEN_QUESTION_MARK_ICON + "' title='An unexpected SAP info message has appeared.'/><b><span class='actual'>&nbsp;Unexpected info message:</span> <span style='color:black ; background-color:#74DF00'>";
        private static string MSG_UNEXEPECTED_WARNING_HTML_PREFIX = "<!--MSG_STATUS--><img src='" + IMAGES_URL + YELLOW_QUESTION_MARK_ICON + "' title='An unexpected SAP warning message has appeared.'/><b><span class='actual'>&nbsp;Unexpected warning message:</span> <span style='color:black ; background-color:yellow'>";
        private static string MSG_UNEXEPECTED_ERROR_HTML_PREFIX = "<!--MSG_STATUS--><img src='" + IMAGES_URL + X_ICON + "' title='An unexpected SAP error message has appeared.'/><b><span class='actual'>&nbsp;Unexpected error message:</span> <span style='color:black ; background-color:#FA5858'>";
        private static string MSG_UNEXEPECTED_SUFFIX = "</span></b>";
        private static string MSG_MATCHED_ICON_HTML = "<!--MSG_STATUS--><img src='" + IMAGES_URL + V_ICON + "' title='Message is as expected.'/>&nbsp;";
        private static string MSG_MISMATCHED_ICON_HTML = "<!--MSG_STATUS--><img src='" + IMAGES_URL + YELLOW_QUESTION_MARK_ICON + "' title='The SAP message is not as expected.'/>&nbsp;";
        /// <summary>
        /// These two comments fence the actual-value annotation built by getActualValueHtml, so the
        /// clear methods can blank exactly that segment inside a component's identifier region
        /// without touching the rest of it.
        /// </summary>
        private const string ACTUAL_VALUE_PREFIX = "<!--ACTUAL_VALUE_PREFIX-->";
        private const string ACTUAL_VALUE_SUFFIX = "<!--ACTUAL_VALUE_SUFFIX-->";
        /// <summary>
        /// Fallback description used by updateCorrelationValueInMsg when a message parameter has no
        /// CorrelationFieldDesc; the placeholder then searched for is "[number]" and the START/END
        /// markers are named after it.
        /// </summary>
        private const string FIELD_DESCRIPTION_IS_NULL = "number";
        /// <summary>
        /// The dynamic-field markers bracket a correlated value inside a component's region:
        /// updateDynamicFieldValue writes an encoded value between them, and
        /// restoreDynamicFieldValue copies back whatever sits between them in the original text.
        /// </summary>
        private const string DYNAMIC_FIELD_PREFIX = "<!--DYNAMIC_FIELD_PREFIX-->";
        private const string DYNAMIC_FIELD_SUFFIX = "<!--DYNAMIC_FIELD_SUFFIX-->";

        /// <summary>
        /// Bracket the message status block in ExpectedResult: updateMsgStatus writes its icons and
        /// unexpected messages here, and clearMsgStatus resets this block to its content in the
        /// original text.
        /// </summary>
        internal const string MSG_TECH_PREFIX = "<!--MSG_TECH_PREFIX-->";
        internal const string MSG_TECH_SUFFIX = "<!--MSG_TECH_SUFFIX-->";
        /// <summary>
        /// Appended after every unexpected message so that consecutive messages in the status block
        /// are separated by a blank line.
        /// </summary>
        private const string MSG_HTML_SPACING = "<br><br>";

        /// <summary>
        /// setNextScreenDescInActivity reads the text between the SCREEN_DESC markers in
        /// ExpectedResult and writes it into Activity between the PLAYER_END_TEXT markers.
        /// </summary>
        internal const string SCREEN_DESC_TECH_PREFIX = "<!--SCREEN_DESC_TECH_PREFIX-->";
        internal const string SCREEN_DESC_TECH_SUFFIX = "<!--SCREEN_DESC_TECH_SUFFIX-->";
        internal const string PLAYER_END_TEXT_TECH_PREFIX = "<!--PLAYER_END_TEXT_TECH_PREFIX-->";
        internal const string PLAYER_END_TEXT_TECH_SUFFIX = "<!--PLAYER_END_TEXT_TECH_SUFFIX-->";

        /// <summary>
        /// The opening marker includes the span tag and the closing one ends it, so passing both to
        /// removeElementFromText addresses the whole data set annotation, span included.
        /// </summary>
        private const string DATASET_VALUE_OPEN = "<!--DATASET_VALUE_PREFIX_--><span class='actual'>";
        private const string DATASET_VALUE_CLOSE = "</span><!--DATASET_VALUE_SUFFIX-->";

        /// <summary>
        /// Bold tags that removeFieldValue uses to find the recorded value inside a component's
        /// region; it acts only when the region holds exactly one pair.
        /// </summary>
        private const string OPEN_VALUE = "<b>";
        private const string CLOSE_VALUE = "</b>";

        /// <summary>
        /// Text shapes removeFieldValue recognises: a drop-down action reads like " : Choose
        /// &lt;b&gt;value&lt;/b&gt;" and a radio action begins with the radio prefix.
        /// </summary>
        private const string DROP_DOWN_PREFIX = " : Choose ";
        private const string RADIO_BUTTON_PREFIX = "Choose radio button option ";

        #region Methods which update the html text :

        /// <summary>
        /// Marks one input in its step's Activity. SUCCESS gets the filled icon and, when addActual
        /// is set and actualValue is non-null, an actual-value annotation; any other status gets
        /// one of the exclamation icons and no annotation. Everything is rebuilt from the current
        /// Activity and written back only at the end of the try block.
        /// </summary>
        public static void updateInputStatus(TestComponent input, FieldFillStatus status, string actualValue, bool addActual)
        {
            try
            {
                string text = input.TestStep.Activity;
                string updatedText = text;

                // insert the field status icon to the text
                if (status == FieldFillStatus.SUCCESS)
                {
                    string statusIcon = FIELD_FILLED_ICON_HTML;
                    // getActualValueHtml returns null for a null actualValue, so a null actual
                    // value means only the icon is inserted.
                    string actualValueHtml = addActual ? getActualValueHtml(actualValue) : null;

                    // The data set annotation is removed only when the input has an OriginalValue
                    // and an actual-value annotation is about to be added; in every other case an
                    // existing data set annotation stays in the text next to the new icon.
                    if (input.OriginalValue != null && actualValueHtml != null)
                    {
                        updatedText = StringUtils.removeElementFromText(text, input.IdentifierPrefix, input.IdentifierSuffix, 
                                DATASET_VALUE_OPEN, DATASET_VALUE_CLOSE);
                    }
                    updatedText = StringUtils.updateText(updatedText, input.IdentifierPrefix, input.IdentifierSuffix, 
                                                    statusIcon, actualValueHtml);
                }
                else
                {
                    string statusIcon = FIELD_ERROR_ICON_HTML;
                    // Status-to-icon mapping: ERROR_FIELD_NOT_FOUND picks the tree wording for
                    // TestTree inputs and the field wording otherwise, ERROR_FIELD_READ_ONLY gets
                    // its own title, and every other non-success status keeps the generic
                    // FIELD_ERROR_ICON_HTML set above.
                    if (FieldFillStatus.ERROR_FIELD_NOT_FOUND == status)
                    {
                        if (input is TestTree)
                        {
                            statusIcon = TREE_NOT_FOUND_ICON_HTML;
                        }
                        else
                        {
                            statusIcon = FIELD_NOT_FOUND_ICON_HTML;
                        }
                    }
                    else if (FieldFillStatus.ERROR_FIELD_READ_ONLY == status)
                    {
                        statusIcon = FIELD_READ_ONLY_ICON_HTML;
                    }

                    // Null is passed as the trailing HTML, so failure paths never carry an
                    // actual-value annotation.
                    updatedText = StringUtils.updateText(text, input.IdentifierPrefix, input.IdentifierSuffix, statusIcon, null);
                }

                // update in step
                input.TestStep.Activity = updatedText;
            }
            catch (Exception ex)
            {
                logger.ErrorException("error in updating html text. the displayed step may be not-updated with the correct status", ex);
            }
        }

        /// <summary>
        /// Replaces an input's data set annotation in Activity: the element delimited by
        /// DATASET_VALUE_OPEN and DATASET_VALUE_CLOSE inside the input's identifier region is
        /// handed to removeElementFromText first, then updateText adds the new annotation with a
        /// null icon. Running the removal first means a repeated call replaces the previous
        /// annotation instead of adding a second one.
        /// </summary>
        public static void addDataSetValueAnnotationInHTML(TestComponent input,string value)
        {
            try
            {              
                string updatedText = StringUtils.removeElementFromText(input.TestStep.Activity, input.IdentifierPrefix, input.IdentifierSuffix,
                                DATASET_VALUE_OPEN, DATASET_VALUE_CLOSE);

                // Add data set value html
                updatedText = StringUtils.updateText(updatedText, input.IdentifierPrefix, input.IdentifierSuffix,
                                        null, getDataSetValueHtml(value));

                // update in step
                input.TestStep.Activity = updatedText;

                logger.Info("replaced field in html.");
            }
            catch (Exception ex)
            {
                logger.ErrorException("error in updating html text. the displayed step may be not-updated with the correct status", ex);
            }
        }
               
        /// <summary>
        /// Swaps a web action's original value for its current value directly in the Activity HTML
        /// with a regular expression, since web actions are located by display order and quoted
        /// value rather than by identifier markers.
        /// </summary>
        public static void AddWebDataSetValueAnnotationInHTML(PlaybackWebAction webAction)
        {
            try
            {
                string updatedText = webAction.TestStep.Activity;

                // Group 1 is ">" plus the display order, a literal dot and everything up to a
                // quote; group 2 is the escaped original value; group 3 is the closing quote. The
                // leading ">" and the escaped dot pin the number, so order 3 matches ">3." but not
                // ">13." or ">31.". Because ".*" is greedy and does not cross line breaks, the
                // last quoted occurrence of the value on that line is the one that is replaced.
                var pattern = string.Format("(>{0}\\..*\")({1})(\")", webAction.DisplayOrder, Regex.Escape(webAction.OriginalValue ?? ""));  // use the order as part to avoid identical values in html action display
                // Only group 2 is replaced. "$" in the new value is doubled so Regex.Replace
                // treats it literally. Example: order 3, original "abc", value "x$y" turns `>3.
                // Type "abc"` into `>3. Type "x$y"`. A null original value becomes an empty group,
                // which matches an empty pair of quotes.
                var replacement = string.Format("$1{0}$3", (webAction.Value ?? "").Replace("$", "$$"));                

                string rgx = System.Text.RegularExpressions.Regex.Replace(updatedText, pattern, replacement, RegexOptions.Multiline);

                // update in step
                webAction.TestStep.Activity = rgx;

                logger.Info("replaced field in html.");
            }
            catch (Exception ex)
            {
                logger.ErrorException("error in updating html text. the displayed step may be not-updated with the correct status", ex);
            }
        }

        /// <summary>
        /// Strips the recorded value of one input from its step's Activity by delegating to
        /// removeFieldValue with input.Value as the value to compare against; the result is written
        /// back whether or not anything was removed.
        /// </summary>
        public static void removeInputValues(TestComponent input, FieldFillStatus status)
        {
            try
            {
                // Remove input values
                string text;
                string updatedText;
                text = input.TestStep.Activity;
                updatedText = removeFieldValue(text, input.IdentifierPrefix, input.IdentifierSuffix, input.Value);
                // update in step
                input.TestStep.Activity = updatedText;
                
            }
            catch (Exception ex)
            {
                logger.ErrorException("error in updating html text. the displayed step may be not-updated with the correct status", ex);
            }
        }

        /// <summary>
        /// This method updates an output status
        /// </summary>
        /// <param name="output">the gui output</param>
        /// <param name="status">the status to set</param>
        public static void updateOutputStatus(TestComponent output, FieldValidationStatus status, string actualValue)
        {
            // Marks one output in its step's ExpectedResult; the success, failure and not-found
            // icons used here are written only into ExpectedResult, which is why
            // clearAllExpectedFieldsStatus is the method that removes them.
            try
            {
                //replace the statistics in html
                string text = output.TestStep.ExpectedResult;
                string statusIcon = null;
                string actualValueHtml = null;

                // SUCCESS gets the green check with no annotation, FAILURE gets the yellow
                // question mark plus the actual value, ERROR_FIELD_NOT_FOUND gets the exclamation
                // icon; any other status leaves both icon and annotation null and still passes
                // them to updateText.
                if (status == FieldValidationStatus.SUCCESS)
                {
                    statusIcon = FIELD_SUCCESS_ICON_HTML;
                }
                else if (FieldValidationStatus.FAILURE == status)
                {
                    statusIcon = FIELD_FAILURE_ICON_HTML;
                    actualValueHtml = getActualValueHtml(actualValue);
                }
                else if (FieldValidationStatus.ERROR_FIELD_NOT_FOUND == status)
                {
                    statusIcon = FIELD_NOT_FOUND_ICON_HTML;
                }

                string updatedText = StringUtils.updateText(text, output.IdentifierPrefix, output.IdentifierSuffix, statusIcon, actualValueHtml);
                // update in step
                output.TestStep.ExpectedResult = updatedText;
            }
            catch (Exception ex)
            {
                logger.ErrorException("error in updating html text. the displayed step may be not-updated with the correct status", ex);
            }
        }

        /// <summary>
        /// Builds the actual-value annotation, or returns null when there is no actual value.
        /// Boolean strings are compared case-insensitively under the current culture and shown as
        /// checkbox wording, and the value is HTML-encoded. Example: "TRUE" yields the
        /// ACTUAL_VALUE_PREFIX comment, then `&lt;span class='actual'&gt; (Actual
        /// "checked")&lt;/span&gt;`, then the ACTUAL_VALUE_SUFFIX comment.
        /// </summary>
        private static string getActualValueHtml(string actualValue)
        {
            string actualValueHtml = null;
            if (actualValue != null)
            {
                if (String.Equals("false", actualValue, StringComparison.CurrentCultureIgnoreCase))
                {
                    actualValue = "not checked";
                }
                if (String.Equals("true", actualValue, StringComparison.CurrentCultureIgnoreCase))
                {
                    actualValue = "checked";
                }
                StringBuilder actualValueBuilder = new StringBuilder();
                actualValueBuilder.Append(ACTUAL_VALUE_PREFIX);
                actualValueBuilder.Append("<span class='actual'> (Actual \"");
                actualValueBuilder.Append(System.Net.WebUtility.HtmlEncode(actualValue));
                actualValueBuilder.Append("\")</span>");
                actualValueBuilder.Append(ACTUAL_VALUE_SUFFIX);
                actualValueHtml = actualValueBuilder.ToString();
            }
            return actualValueHtml;
        }

        /// <summary>
        /// Builds the data set annotation in the same shape as the actual-value one but inside the
        /// DATASET_VALUE markers; "a&lt;b" produces ` (Data Set Value "a&amp;lt;b")` inside the
        /// span, and a null value returns null.
        /// </summary>
        public static String getDataSetValueHtml(string value)
        {
            string dataSetValue = null;
            if (value != null)
            {
                StringBuilder actualValueBuilder = new StringBuilder();
                actualValueBuilder.Append(DATASET_VALUE_OPEN);
                actualValueBuilder.Append(" (Data Set Value \"");
                actualValueBuilder.Append(System.Net.WebUtility.HtmlEncode(value));
                actualValueBuilder.Append("\")");
                actualValueBuilder.Append(DATASET_VALUE_CLOSE);
                dataSetValue = actualValueBuilder.ToString();
            }
            return dataSetValue;
        }

        /// <summary>
        /// Remove All Status Marks from all without saving, fixing structure if necessary
        /// </summary>
        /// <param name="step">the step to update</param>
        public static void clearAllActivityFieldsStatus(TestStep step)
        {
            // Two passes over Activity. First, every input-side icon (error, filled, not-found,
            // read-only, tree-not-found) is cleared from the whole text. Then, for each input in
            // AllInputs, the ACTUAL_VALUE segment inside that input's identifier region is
            // replaced with an empty string. The success and failure icons are not listed because
            // only updateOutputStatus writes them, and it writes into ExpectedResult.
            try
            {
                string text = step.Activity;
                text = StringUtils.clearStrs(step.Activity,
                                    FIELD_ERROR_ICON_HTML, FIELD_FILLED_ICON_HTML,
                                    FIELD_NOT_FOUND_ICON_HTML, FIELD_READ_ONLY_ICON_HTML,
                                    TREE_NOT_FOUND_ICON_HTML);

                foreach (TestComponent input in step.AllInputs)
                {
                    text = StringUtils.replaceInternalStr(text,
                                input.IdentifierPrefix, input.IdentifierSuffix,
                                ACTUAL_VALUE_PREFIX, ACTUAL_VALUE_SUFFIX, "", false);
                }
                step.Activity = text;
            }
            catch (Exception ex)
            {
                logger.ErrorException("error in updating html text. the displayed step may be not-updated with the correct status", ex);
            }
        }

        /// <summary>
        /// Remove All Status Marks from all Expected Results without saving, fixing structure if necessary
        /// </summary>
        /// <param name="step">the step to update</param>
        public static void clearAllExpectedFieldsStatus(TestStep step)
        {
            // Counterpart for ExpectedResult: clears the output-side icons, then blanks the
            // actual-value segment of each field in step.Outputs. The filled and read-only icons
            // are absent from the list because they are only ever inserted into Activity.
            try
            {
                string text = step.ExpectedResult;
                text = StringUtils.clearStrs(text,
                                    FIELD_ERROR_ICON_HTML, FIELD_SUCCESS_ICON_HTML,
                                    FIELD_FAILURE_ICON_HTML, FIELD_NOT_FOUND_ICON_HTML,
                                    TREE_NOT_FOUND_ICON_HTML);
                foreach (TestStepField field in step.Outputs)
                {
                    text = StringUtils.replaceInternalStr(text,
                                field.IdentifierPrefix, field.IdentifierSuffix,
                                ACTUAL_VALUE_PREFIX, ACTUAL_VALUE_SUFFIX, "", false);
                }
                step.ExpectedResult = text;
            }
            catch (Exception ex)
            {
                logger.ErrorException("error in updating html text. the displayed step may be not-updated with the correct status", ex);
            }
        }

        /// <summary>
        /// Remove the GUI status icon from all actions / validations in the current field.
        /// </summary>
        /// <param name="field">the step field to update</param>
        public static void clearSingleFieldStatus(TestStepField field)
        {
            // Cuts the first status icon found inside one field's region of Activity. The region
            // runs from the prefix index to the suffix index. Example: prefix at 100 and suffix at
            // 180 give a length of 80, so each IndexOf searches only characters 100 to 179. A zero
            // or negative length skips the search, and Activity is then left untouched.
            try
            {
                StringBuilder builder = new StringBuilder();
                string text = field.TestStep.Activity;
                int webObjectStartIndex = StringUtils.getPrefixIndex(text, field.IdentifierPrefix);

                int webObjectLength = StringUtils.getSuffixIndex(text, field.IdentifierSuffix) -
                        webObjectStartIndex;

                if (webObjectLength > 0)
                {
                    //find the index of the first found icon
                    string statusIcon = FormattingUtils.FIELD_ERROR_ICON_HTML;
                    // Only one icon is removed per call, checked in this order: error, then
                    // filled, then not-found, then read-only.
                    int iconIndex = text.IndexOf(statusIcon, webObjectStartIndex, webObjectLength);
                    if (iconIndex < 0)
                    {
                        statusIcon = FormattingUtils.FIELD_FILLED_ICON_HTML;
                        iconIndex = text.IndexOf(statusIcon, webObjectStartIndex, webObjectLength);
                    }
                    if (iconIndex < 0)
                    {
                        statusIcon = FormattingUtils.FIELD_NOT_FOUND_ICON_HTML;
                        iconIndex = text.IndexOf(statusIcon, webObjectStartIndex, webObjectLength);
                    }
                    if (iconIndex < 0)
                    {
                        statusIcon = FormattingUtils.FIELD_READ_ONLY_ICON_HTML;
                        iconIndex = text.IndexOf(statusIcon, webObjectStartIndex, webObjectLength);
                    }

                    //cut the icon out of the text:
                    if (iconIndex >= 0)
                    {
                        // The text is reassembled as everything before the icon followed by
                        // everything after its last character, so the rest of the HTML keeps its
                        // exact content.
                        builder.Append(text, 0, iconIndex);
                        int rightStartIndex = iconIndex + statusIcon.Length;
                        builder.Append(text, rightStartIndex, text.Length - rightStartIndex);
                    }
                }
                // The builder is only filled when an icon was cut, so an empty builder means
                // nothing matched and Activity is not reassigned.
                if (builder.Length > 0)
                {
                    string updatedHTML = builder.ToString();
                    field.TestStep.Activity = updatedHTML;
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException("error in updating html text. the displayed step may be not-updated with the correct status", ex);
            }
        }

        #endregion Methods which update the html text

        #region Methods helping update the html text and saving the data:

        /// <summary>
        /// Re-applies all correlation values in two phases. First, each correlated input and output
        /// in every step is reset to its content in the original text, and correlation markers in
        /// correlation messages are turned back into their "[...]" placeholders. Then every entry
        /// of test.CorrelationsMap is written in again. Resetting first means values from an
        /// earlier pass are replaced rather than nested, so the method can be called repeatedly.
        /// </summary>
        public static void updateAllCorrelationValues(Test test)
        {
            try
            {
                foreach (TestStep step in test.Steps)
                {
                    foreach (TestStepField input in step.Inputs)
                    {
                        if (!string.IsNullOrEmpty(input.CorrelationKey))
                        {
                            restoreDynamicInputValue(input);
                        }
                    }
                    foreach (TestStepField output in step.Outputs)
                    {
                        if (!string.IsNullOrEmpty(output.CorrelationKey))
                        {
                            restoreDynamicOutputValue(output);
                        }
                    }
                    if(step.Message != null && step.Message.IsCorrelationMsg)
                    {
                        remvoeCorrelationValuesFromMsg(step);
                    }
                }
                updateCorrelationValues(test,test.CorrelationsMap);
            }
            catch (Exception ex)
            {
                logger.ErrorException("error in updating html text. the displayed step may be not-updated with the correct status", ex);
            }
        }

        /// <summary>
        /// Iterates the keys of the map passed in but reads each value from test.CorrelationsMap. A
        /// key missing from that dictionary throws, and the catch logs it, so the keys after it are
        /// skipped. Null values are skipped without touching the text.
        /// </summary>
        public static void updateCorrelationValues(Test test, Dictionary<String, String> correlationsMap)
        {
            try
            {
                foreach (string key in correlationsMap.Keys)
                {
                    string value = test.CorrelationsMap[key];
                    if (value != null)
                    {
                        updateCorrelationValue(test, key, value);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException("error in updating html text. the displayed step may be not-updated with the correct status", ex);
            }
        }

        /// <summary>
        /// Sweeps every place in every step where the key can appear. Plain inputs, list-processing
        /// fields, input tree nodes, input grid cells and tree-operation nodes are written into
        /// Activity. Outputs, output grid cells and the correlation message are written into
        /// ExpectedResult. Each match rewrites the step text immediately, so later matches in the
        /// same step see the earlier edits.
        /// </summary>
        private static void updateCorrelationValue(Test test, string correlationKey, string correlationValue)
        {
            foreach (TestStep step in test.Steps)
            {
                foreach (TestStepField input in step.Inputs)
                {
                    if (String.Equals(correlationKey , input.CorrelationKey))
                    {
                        updateDynamicInputValue(input, correlationValue);
                    }
                }
                foreach (TestStepField output in step.Outputs)
                {
                    if (String.Equals(correlationKey , output.CorrelationKey))
                    {
                        updateDynamicOutputValue(output, correlationValue);
                    }
                }
                updateCorrelationValueInListProcessingRows(correlationKey, correlationValue, step);
                updateCorrelationValueInInputTrees(correlationKey, correlationValue, step);
                updateCorrelationValueInGridViews(correlationKey, correlationValue, step, true);
                updateCorrelationValueInGridViews(correlationKey, correlationValue, step, false);
                updateCorrelationValueInTreeOperation(correlationKey, correlationValue, step);
                if (step.Message != null && step.Message.IsCorrelationMsg && 
                    step.Message.containsCorrelationKey(correlationKey))
                {
                    updateCorrelationValueInMsg(step,correlationKey, correlationValue);
                }
            }
        }

        /// <summary>
        /// The key is compared on the row, not on its fields: once a row matches, every field in
        /// that row with any non-empty CorrelationKey receives the value, even if the field's own
        /// key differs.
        /// </summary>
        private static void updateCorrelationValueInListProcessingRows(string correlationKey, string correlationValue, TestStep step)
        {
            foreach (TestListProcessingRow row in step.ListProcessingRows)
            {
                if (String.Equals(correlationKey, row.CorrelationKey))
                {
                    foreach (TestListProcessingField field in row.Fields)
                    {
                        if (!string.IsNullOrEmpty(field.CorrelationKey))
                        {
                            updateDynamicInputValue(field, correlationValue);
                        }
                    }
                }                
            }
        }

        /// <summary>
        /// Checks the tree's SelectedItemNode and each node in SelectedNodes separately. A node
        /// that is both the selected item and in SelectedNodes is written twice, with the same
        /// value each time. Nodes are written through the explicit step overload into that step's
        /// Activity.
        /// </summary>
        private static void updateCorrelationValueInInputTrees(string correlationKey, string correlationValue, TestStep step)
        {
            foreach (TestTree tree in step.InputTrees)
            {
                if (tree.SelectedItemNode != null && String.Equals(correlationKey, tree.SelectedItemNode.CorrelationKey))
                {
                    updateDynamicInputValue(step, tree.SelectedItemNode, correlationValue);
                }
                foreach (TestTreeNode node in tree.SelectedNodes)
                {
                    if (String.Equals(correlationKey, node.CorrelationKey))
                    {
                        updateDynamicInputValue(step, node, correlationValue);
                    }
                }
            }
        }

        /// <summary>
        /// Cells are gathered from three sources. Selected rows are used when SelectedRowsMap has
        /// entries, and the focus row's cells whenever FocusRow.FocusRow exists. All grid.Cells are
        /// used only when there are no focus-row cells and SelectedRowsMap is non-null but empty.
        /// Example: a grid with a null SelectedRowsMap and no focus row updates no cell at all.
        /// </summary>
        private static void updateCorrelationValueInGridViews(string correlationKey, string correlationValue, TestStep step, bool isInput)
        {
            IEnumerable<TestGridView> gridViews = 
                isInput ? 
                step.InputGridViews : 
                step.OutputGridViews;

            foreach (TestGridView grid in gridViews)
            {
                if (grid.SelectedRowsMap != null && grid.SelectedRowsMap.Count > 0)
                {
                    foreach (TestGridViewRow row in grid.SelectedRows)
                    {
                        foreach (TestGridViewCell cell in row.getAllCells())
                        {
                            updateCorrelaitonValueInGridCell(step, cell, correlationKey, correlationValue, isInput);
                        }
                    }
                }

                if(grid.FocusRow != null && grid.FocusRow.FocusRow != null)
                {
                    foreach(TestGridViewCell cell in grid.FocusRow.FocusRow.getAllCells())
                    {
                        updateCorrelaitonValueInGridCell(step, cell, correlationKey, correlationValue, isInput);
                    }
                }

                // This fallback tests FocusRow.FocusRowCells, while the block above tests
                // FocusRow.FocusRow, so the two conditions are independent of each other.
                if (grid.FocusRow == null || grid.FocusRow.FocusRowCells.Count == 0)
                {
                    if (grid.SelectedRowsMap != null && grid.SelectedRowsMap.Count == 0)
                    {
                        foreach (TestGridViewCell cell in grid.Cells)
                        {
                            updateCorrelaitonValueInGridCell(step, cell, correlationKey, correlationValue, isInput);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Input cells go into the given step's Activity; output cells go into ExpectedResult
        /// through cell.TestStep rather than the step argument.
        /// </summary>
        private static void updateCorrelaitonValueInGridCell(TestStep step, TestGridViewCell cell, string correlationKey, string correlationValue, bool isInput)
        {
            if (String.Equals(correlationKey, cell.CorrelationKey))
            {
                if (isInput)
                {
                    updateDynamicInputValue(step, cell, correlationValue);
                }
                else
                {
                    updateDynamicOutputValue(cell, correlationValue);
                }
            }
        }

        /// <summary>
        /// Only a step whose Operation is a TestStepGuiTreeOperation carries a node here; its node
        /// is written into that step's Activity when its key matches.
        /// </summary>
        private static void updateCorrelationValueInTreeOperation(string correlationKey, string correlationValue, TestStep step)
        {
            if (step.Operation is TestStepGuiTreeOperation)
            {
                TestTreeNode node = ((TestStepGuiTreeOperation)step.Operation).Node;
                if (node != null && String.Equals(correlationKey, node.CorrelationKey))
                {
                    updateDynamicInputValue(step, node, correlationValue);
                }
            }
        }

        /// <summary>
        /// Resets only the plain inputs that carry the key, using the original Activity as the
        /// source; outputs, grids, trees and message placeholders holding the same key are left as
        /// they are.
        /// </summary>
        public static void removeCorrelationValue(Test test, string correlationKey)
        {
            try
            {
                foreach (TestStep step in test.Steps)
                {
                    foreach (TestStepField input in step.Inputs)
                    {
                        if (String.Equals(correlationKey, input.CorrelationKey))
                        {
                            restoreDynamicInputValue(input);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException("error in updating html text. the displayed step may be not-updated with the correct status", ex);
            }
        }

        /// <summary>
        /// Convenience overload for components that know their own step; tree nodes and grid cells
        /// are passed with an explicit step instead.
        /// </summary>
        private static void updateDynamicInputValue(TestComponent input, string value)
        {
            updateDynamicInputValue(input.TestStep, input, value);
        }

        private static void updateDynamicInputValue(TestStep step, TestComponent component, string value)
        {
            string text = step.Activity;
            step.Activity = updateDynamicFieldValue(text, component, value);
        }

        private static void updateDynamicOutputValue(TestComponent output, string value)
        {
            string text = output.TestStep.ExpectedResult;
            output.TestStep.ExpectedResult = updateDynamicFieldValue(text, output, value);
        }

        /// <summary>
        /// The value is HTML-encoded before it goes between the DYNAMIC_FIELD markers of the
        /// field's region, so "A&amp;B" is stored as "A&amp;amp;B".
        /// </summary>
        private static string updateDynamicFieldValue(string stepText, TestComponent field, string value)
        {
            return StringUtils.replaceInternalStr(stepText,
                        field.IdentifierPrefix, field.IdentifierSuffix,
                        DYNAMIC_FIELD_PREFIX, DYNAMIC_FIELD_SUFFIX, System.Net.WebUtility.HtmlEncode(value));
        }

        /// <summary>
        /// Takes the baseline from OriginalActivity, which formatTest sets, and writes the restored
        /// text into Activity.
        /// </summary>
        private static void restoreDynamicInputValue(TestComponent input)
        {
            TestStep step = input.TestStep;
            string originalStepText = step.OriginalActivity;
            string stepText = step.Activity;
            string updatedStepText = restoreDynamicFieldValue(originalStepText, stepText, input);
            input.TestStep.Activity = updatedStepText;
        }

        /// <summary>
        /// Output-side counterpart, restoring from OriginalExpectedResult into ExpectedResult.
        /// </summary>
        private static void restoreDynamicOutputValue(TestStepField output)
        {
            TestStep step = output.TestStep;
            string originalStepText = step.OriginalExpectedResult;
            string stepText = step.ExpectedResult;
            string updatedStepText = restoreDynamicFieldValue(originalStepText, stepText, output);
            output.TestStep.ExpectedResult = updatedStepText;
        }

        /// <summary>
        /// Copies the dynamic-field content of this field from the original text into the current
        /// text. The copied content is already HTML, so it is inserted without encoding, unlike
        /// updateDynamicFieldValue. When the original text holds no such segment, the current text
        /// is returned unchanged and a warning names the field.
        /// </summary>
        private static string restoreDynamicFieldValue(string originalStepText, string stepText, TestComponent field)
        {
            string updatedStepText = stepText;
            string originalValue = StringUtils.getInternalStr(originalStepText,
                                 field.IdentifierPrefix, field.IdentifierSuffix,
                                 DYNAMIC_FIELD_PREFIX, DYNAMIC_FIELD_SUFFIX);
            if (originalValue != null)
            {
                updatedStepText = StringUtils.replaceInternalStr(stepText,
                            field.IdentifierPrefix, field.IdentifierSuffix,
                            DYNAMIC_FIELD_PREFIX, DYNAMIC_FIELD_SUFFIX, originalValue);
            }
            else
            {
                logger.Warn("cannot restore dynamic field value for field " + field.Name);
            }
            return updatedStepText;
        }

        /// <summary>
        /// Replaces a correlation placeholder of the form "[desc]" in ExpectedResult with the
        /// encoded value wrapped in START/END comments named after the description. Only the first
        /// occurrence found is replaced, and when nothing matches the text is reassigned unchanged.
        /// </summary>
        private static void updateCorrelationValueInMsg(TestStep step, string correlationKey, string correlationValue)
        {
            //the expected result - it's about the msg which appears in it
            string text = step.ExpectedResult;
            TestMessageParam msgParam = step.Test.getCorrelationMsgParam(correlationKey);

            string msgFieldDesc = msgParam.CorrelationFieldDesc;
            msgFieldDesc = string.IsNullOrEmpty(msgFieldDesc) ? FIELD_DESCRIPTION_IS_NULL : msgFieldDesc;
            string searchStr = "[" + msgFieldDesc + "]";
            string originalValue = msgParam.CorrelationOriginalValue;

            if (!String.IsNullOrEmpty(originalValue))
            {
                // Prefers the longer "[desc] (orig)" form when it is present, which singles out
                // the message row holding the original value. Example: desc "Order", original
                // "4500", value "4711" turns "[Order] (4500)" into "<!--START Order-->4711<!--END
                // Order-->".
                string searchStrWithVal = searchStr + " (" + originalValue + ")";

                //try to replace only the message row where the original value appears
                if (text.IndexOf(searchStrWithVal) >= 0)
                {
                    searchStr = searchStrWithVal;
                }

            }

            string correlationValueStr = "<!--START " + msgFieldDesc + "-->" + 
                    System.Net.WebUtility.HtmlEncode(correlationValue) + "<!--END " + msgFieldDesc + "-->";

            int index = text.IndexOf(searchStr);

            if (index >= 0)
            {
                StringBuilder builder = new StringBuilder();
                builder.Append(text.Substring(0, index));
                builder.Append(correlationValueStr);
                int rightStartIndex = index + searchStr.Length;
                builder.Append(text.Substring(rightStartIndex, text.Length - rightStartIndex));
                text = builder.ToString();
            }
            step.ExpectedResult = text;
        }

        /// <summary>
        /// Reverses updateCorrelationValueInMsg for every correlation parameter of the step's
        /// message. The marked span from START to END is turned back into the bracketed
        /// placeholder, and the result is written to ExpectedResult once at the end.
        /// </summary>
        private static void remvoeCorrelationValuesFromMsg(TestStep step)
        {
            //the expected result - it's about the msg which appears in it
            string resultTxt = step.ExpectedResult;

            foreach (TestMessageParam param in step.Message.CorrelationParams)
            {
                // search <!--START ...-->.*<!--END ...-->
                string fieldDesc = param.CorrelationFieldDesc;
                string searchStr = "[" + fieldDesc + "]";
                if (!String.IsNullOrEmpty(param.CorrelationOriginalValue))
                {
                    // The marker name must match the one updateCorrelationValueInMsg wrote, which
                    // is the bare description. The restored text adds " (orig)" whenever an
                    // original value exists.
                    searchStr = searchStr + " (" + param.CorrelationOriginalValue + ")";
                }
                string correlationValueStrPrefix = "<!--START " + fieldDesc + "-->";
                string correlationValueStrSuffix = "<!--END " + fieldDesc + "-->";                

                // The code treats this index as the position just after the START comment, which
                // is why the cut below backs up by the marker's length to remove the marker
                // itself.
                int index = StringUtils.getPrefixIndex(resultTxt, correlationValueStrPrefix);
                if (index >= 0)
                {
                    // The END marker is searched only from the START position onward, so an END
                    // comment earlier in the text cannot pair with it; without an END after START
                    // the parameter is left as is.
                    int suffIndex = resultTxt.IndexOf(correlationValueStrSuffix, index);
                    if (suffIndex >= 0)
                    {
                        StringBuilder builder = new StringBuilder();
                        builder.Append(resultTxt.Substring(0, index - correlationValueStrPrefix.Length));
                        builder.Append(searchStr);
                        int rightStartIndex = suffIndex + correlationValueStrSuffix.Length;
                        builder.Append(resultTxt.Substring(rightStartIndex, resultTxt.Length - rightStartIndex));
                        resultTxt = builder.ToString();
                    }
                }
            }

            step.ExpectedResult = resultTxt;
        }

        /// <summary>
        /// Rebuilds the message status block of ExpectedResult from the step's run result. The
        /// block is first reset to its original content. Then the activity message is added unless
        /// it is a warning, followed by the warning history and a status icon or the unexpected
        /// actual message. The block is replaced only when something was added.
        /// </summary>
        public static void updateMsgStatus(TestStep step, bool showCurrentUnexpected)
        {
            try
            {
                clearMsgStatus(step, false);

                // get the run result
                StepRunnerResult runResult = step.RunResult;
                StringBuilder builder = new StringBuilder();

                if(runResult.ActivityMessage != null && runResult.ActivityMessage.Type != MessageType.Warning)
                {
                    builder.Append(getHtmlTextForUnexpectedMessage(runResult.ActivityMessage));
                }

                // now add all error / info msgs which did not match the expected
                MessageResult prevResult = null;
                foreach (MessageResult warnResult in runResult.WarningMessagesHistory)
                {
                    // History entries equal to ActualMessage are dropped unless
                    // showCurrentUnexpected is set. Only the last appended entry is remembered, so
                    // only adjacent repeats collapse: with showCurrentUnexpected set, a history of
                    // A, A, B, A shows A, B, A.
                    if (showCurrentUnexpected || !warnResult.Equals(runResult.ActualMessage))
                    {
                        if(!warnResult.Equals(prevResult))
                        {
                            builder.Append(getHtmlTextForUnexpectedMessage(warnResult));
                            prevResult = warnResult;
                        }
                    }
                }

                MessageValidationStatus status = runResult.MessageStatus;

                // if there is a msg - update according to its state, remove old formatting
                if (MessageValidationStatus.SUCCESS == status)
                {
                    builder.Append(MSG_MATCHED_ICON_HTML);
                    // The correlation values are written into ExpectedResult before the status
                    // block is stored, and the updateText call below reads step.ExpectedResult
                    // afresh, so both edits survive.
                    if (step.Message.IsCorrelationMsg && runResult.ActualMessage.Correlations.Values.Count > 0)
                    {
                        foreach (string key in runResult.ActualMessage.Correlations.Keys)
                        {
                            string value = runResult.ActualMessage.Correlations[key];
                            updateCorrelationValueInMsg(step, key, value);
                        }
                    }
                }
                else if(MessageValidationStatus.FAILURE == status)
                {
                    builder.Append(MSG_MISMATCHED_ICON_HTML);
                }
                else if (showCurrentUnexpected && MessageValidationStatus.UNEXPECTED == status && runResult.ActualMessage.Type != MessageType.Warning)
                {
                    builder.Append(getHtmlTextForUnexpectedMessage(runResult.ActualMessage));
                }

                if (builder.Length > 0)
                {
                    string text = builder.ToString();
                    step.ExpectedResult = StringUtils.updateText(
                        step.ExpectedResult, MSG_TECH_PREFIX, MSG_TECH_SUFFIX, text, null);
                }

            }
            catch (Exception ex)
            {
                logger.ErrorException("error in updating html text. the displayed step may be not-updated with the correct status", ex);
            }
        }

        /// <summary>
        /// Error messages get the red x, warnings the yellow question mark, and every other type
        /// the green info styling. The text is HTML-encoded and followed by two line breaks, and a
        /// null result yields an empty string, so appending it adds nothing.
        /// </summary>
        private static string getHtmlTextForUnexpectedMessage(MessageResult msgResult)
        {
            string unexpectedMessage = "";
            if (msgResult != null)
            {
                if (MessageType.Error == msgResult.Type)
                {
                    unexpectedMessage = MSG_UNEXEPECTED_ERROR_HTML_PREFIX + System.Net.WebUtility.HtmlEncode(msgResult.Text) + MSG_UNEXEPECTED_SUFFIX + MSG_HTML_SPACING;
                }
                else if (MessageType.Warning == msgResult.Type)
                {
                    unexpectedMessage = MSG_UNEXEPECTED_WARNING_HTML_PREFIX + System.Net.WebUtility.HtmlEncode(msgResult.Text) + MSG_UNEXEPECTED_SUFFIX + MSG_HTML_SPACING;
                }
                else
                {
                    unexpectedMessage = MSG_UNEXEPECTED_INFO_HTML_PREFIX + System.Net.WebUtility.HtmlEncode(msgResult.Text) + MSG_UNEXEPECTED_SUFFIX + MSG_HTML_SPACING;
                }
            }
            return unexpectedMessage;
        }

        /// <summary>
        /// Reads the MSG_TECH block from the original text and puts it in place of the current
        /// block, undoing earlier status output; isActivity selects whether Activity or
        /// ExpectedResult is processed, and it is called with false here.
        /// </summary>
        private static void clearMsgStatus(TestStep step, bool isActivity)
        {
            string originalText = isActivity ? step.OriginalActivity : step.OriginalExpectedResult;
            string text = isActivity ? step.Activity : step.ExpectedResult;
            string origMsg = StringUtils.getStr(originalText, MSG_TECH_PREFIX, MSG_TECH_SUFFIX);
            string updatedMsg = StringUtils.replaceStr(text, MSG_TECH_PREFIX, MSG_TECH_SUFFIX, origMsg);

            if (isActivity)
            {
                step.Activity = updatedMsg;
            }
            else
            {
                step.ExpectedResult = updatedMsg;
            }
        }

        #endregion Methods helping update the html text and saving the data
        
        #region Methods helping format the test text :

        /// <summary>
        /// Order matters here. setCss rewrites both texts and copies them into the Original*
        /// properties. setNextScreenDescInActivity then updates Activity and its original copy.
        /// removeValues runs last and changes only Activity, so OriginalActivity still holds the
        /// recorded values that later restores copy from.
        /// </summary>
        public static void formatTest(Test test, bool removeOrigValues)
        {
            try
            {
                setCss(test);
                setNextScreenDescInActivity(test);
                if (removeOrigValues)
                {
                    removeValues(test);
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException("error in updating html text. the displayed step may be not-updated with the correct status", ex);
            }
        }

        
        /// <summary>
        /// Every step's Activity and ExpectedResult pass through addCssLinkToHeader, and the
        /// results become the new original texts that later restores use as their baseline.
        /// </summary>
        private static void setCss(Test test)
        {
            foreach (TestStep step in test.Steps)
            {
                // Change the activity html
                step.Activity = HtmlUtils.addCssLinkToHeader(step.Activity);
                step.OriginalActivity = step.Activity;
                // Change the expected result html
                step.ExpectedResult = HtmlUtils.addCssLinkToHeader(step.ExpectedResult);
                step.OriginalExpectedResult = step.ExpectedResult;
            }
        }

        /// <summary>
        /// For steps without an Operation, the screen description found in ExpectedResult is shown
        /// in Activity as "&lt;br&gt;Next " plus that description, placed between the
        /// PLAYER_END_TEXT markers, and the original Activity is updated to match; a null or empty
        /// description leaves the step untouched.
        /// </summary>
        private static void setNextScreenDescInActivity(Test test)
        {
            foreach (TestStep step in test.Steps)
            {
                if (step.Operation == null)
                {
                    string tempActivityHtml = StringUtils.getStr(step.ExpectedResult,
                                        SCREEN_DESC_TECH_PREFIX, SCREEN_DESC_TECH_SUFFIX);
                    if (!string.IsNullOrEmpty(tempActivityHtml))
                    {
                        string htmlText = "<br>Next " + tempActivityHtml;
                        step.Activity = StringUtils.updateText(step.Activity, 
                                PLAYER_END_TEXT_TECH_PREFIX, PLAYER_END_TEXT_TECH_SUFFIX, htmlText, null);
                        step.OriginalActivity = step.Activity;
                    }
                }
            }
        }

        /// <summary>
        /// Strips recorded values from every input of every step in Activity only; SUCCESS is
        /// passed as the status for each call.
        /// </summary>
        private static void removeValues(Test test)
        {
            foreach (TestStep eachStep in test.Steps)
            {
                foreach (TestComponent input in eachStep.AllInputs)
                {
                    removeInputValues(input, FieldFillStatus.SUCCESS);
                }
            }
        }

        /// <summary>
        /// Restores steps before the pause point from the HTML of a previous execution. For each
        /// index i below PrevExecutionPausedStepIndex, that step's section is located by the STEP i
        /// markers. The activity, expected result and run status sections inside it are then
        /// extracted. Example: a paused index of 3 processes steps 0, 1 and 2, and step 2's section
        /// starts at "&lt;!-- PLACEHOLDER START OF STEP 2 PLACEHOLDER--&gt;".
        /// </summary>
        public static void initResumedTestExecution(Test test)
        {
            try
            {
                if (!string.IsNullOrEmpty(test.PrevExecutionHtml))
                {
                    for (int i = 0; i < test.PrevExecutionPausedStepIndex; i++)
                    {
                        string PRev_Start = string.Format("<!-- PLACEHOLDER START OF STEP {0} PLACEHOLDER-->", i);
                        string PRev_End = string.Format("<!-- PLACEHOLDER END OF STEP {0} PLACEHOLDER-->", i);
                        string START_ACT = string.Format("<!-- PLACEHOLDER START OF ACTIVITY {0} PLACEHOLDER-->", i);
                        string END_ACT = string.Format("<!-- PLACEHOLDER END OF ACTIVITY {0} PLACEHOLDER-->", i);

                        string tempActivityHtml = StringUtils.getInternalStr(test.PrevExecutionHtml, PRev_Start, PRev_End, START_ACT, END_ACT);
                        if (!string.IsNullOrEmpty(tempActivityHtml))
                        {
                            // The restored HTML replaces what lies between the body tags of the
                            // current Activity; OriginalActivity is not changed, so later restores
                            // still use the text from before the resume.
                            string htmlText = StringUtils.replaceStr(test.Steps[i].Activity,
                                            "<body>", "</body>", tempActivityHtml);
                            test.Steps[i].Activity = htmlText;
                        }

                        string START_EXP = string.Format("<!-- PLACEHOLDER START OF EXPECTED {0} PLACEHOLDER-->", i);
                        string END_EXP = string.Format("<!-- PLACEHOLDER END OF EXPECTED {0} PLACEHOLDER-->", i);
                        string tempExpectedHtml = StringUtils.getInternalStr(test.PrevExecutionHtml, PRev_Start, PRev_End, START_EXP, END_EXP);
                        if (!string.IsNullOrEmpty(tempExpectedHtml))
                        {
                            string htmlText = StringUtils.replaceStr(test.Steps[i].ExpectedResult,
                                            "<body>", "</body>", tempExpectedHtml);
                            test.Steps[i].ExpectedResult = htmlText;
                        }

                        string RUN_STAT_START = string.Format("<!-- PLACEHOLDER START OF RUN STATUS {0} PLACEHOLDER-->", i);
                        string RUN_STAT_END = string.Format("<!-- PLACEHOLDER END OF RUN STATUS {0} PLACEHOLDER-->", i);
                        string tempRunStatusName = 
                                StringUtils.getInternalStr(test.PrevExecutionHtml, PRev_Start, PRev_End,RUN_STAT_START, RUN_STAT_END);
                        if (!string.IsNullOrEmpty(tempRunStatusName))
                        {
                            // The extracted name is turned into an OldRunStatus by DataUtils and
                            // assigned to the step; an empty or missing section leaves the step's
                            // RunStatus as it was.
                            OldRunStatus runStatus = DataUtils.getRunStatusFromStr(tempRunStatusName);
                            test.Steps[i].RunStatus = runStatus;
                        }
                    }
                }
                // Runs whether or not previous HTML exists, so correlation values are reapplied on
                // top of any restored step text.
                updateAllCorrelationValues(test);
            }
            catch (Exception ex)
            {
                logger.ErrorException("Error while formatting HTML for resumed test execution", ex);
            }
        }
        #endregion Methods helping format the test

        #region Utilities
        
        /// <summary>
        /// This method removes the replay value from the screen and the custom value if it has been set
        /// </summary>
        /// <param name="text">the activity text</param>
        /// <param name="identifierPrefix">unique prefix for each gui component</param>
        /// <param name="identifierSuffix">unique suffix for each gui component</param>
        /// <returns>the updated text</returns>
        public static string removeFieldValue(string text, string identifierPrefix, string identifierSuffix,string origValue)
        {
            // Works on the last occurrence of the identifier prefix and suffix, and only when the
            // region between them holds exactly one <b> before exactly one </b>. The builder
            // starts as a copy of the whole text, so each removal offsets its region-relative
            // index by prefixIndex.
            StringBuilder builder = new StringBuilder(text);

            int suffixIndex = StringUtils.getLastSuffixIndex(text, identifierSuffix);
            int prefixIndex = StringUtils.getLastPrefixIndex(text, identifierPrefix);

            if (prefixIndex > -1 && suffixIndex > prefixIndex)
            {
                string substr = text.Substring(prefixIndex, suffixIndex - prefixIndex);
                int firstOpenValueIndex = substr.IndexOf(OPEN_VALUE);
                // Adding 2 keeps the " :" before "Choose" in the text. When the pattern is absent,
                // IndexOf gives -1 and this becomes 1, which the "> 1" test below rejects.
                int dropDownIndex = substr.IndexOf(DROP_DOWN_PREFIX + OPEN_VALUE) + 2;
                int lastOpenValueIndex = substr.LastIndexOf(OPEN_VALUE);
                int firstCloseValueIndex = substr.IndexOf(CLOSE_VALUE);
                int lastCloseValueIndex = substr.LastIndexOf(CLOSE_VALUE);
                int radioButtonIndex = substr.LastIndexOf(RADIO_BUTTON_PREFIX);

                if (firstOpenValueIndex == lastOpenValueIndex && firstOpenValueIndex > -1 &&
                    firstCloseValueIndex == lastCloseValueIndex && firstCloseValueIndex > -1 &&
                    firstOpenValueIndex <          firstCloseValueIndex)
                {
                    string origValueStr = substr.Substring(firstOpenValueIndex + OPEN_VALUE.Length,
                                                           firstCloseValueIndex - firstOpenValueIndex - OPEN_VALUE.Length);

                    // This matches when " : Choose " sits directly before the single <b>. Example:
                    // "Colour : Choose <b>Red</b>" becomes "Colour :", because the removal runs
                    // from the space before "Choose" through the closing tag.
                    if (dropDownIndex == (firstOpenValueIndex-DROP_DOWN_PREFIX.Length+2) && dropDownIndex > 1)
                    {
                        builder.Remove(prefixIndex + dropDownIndex, firstCloseValueIndex + CLOSE_VALUE.Length - dropDownIndex);
                    }
                    else if (radioButtonIndex == 0)
                    {
                        builder.Remove(prefixIndex + firstOpenValueIndex, firstCloseValueIndex + CLOSE_VALUE.Length - firstOpenValueIndex);
                    }
                    else if (origValueStr.Equals("Uncheck ") || origValueStr.Equals("Check "))
                    {
                        builder.Remove(prefixIndex + firstOpenValueIndex, firstCloseValueIndex + CLOSE_VALUE.Length - firstOpenValueIndex);
                    }
                    else if (origValue.Trim().Equals(origValueStr.Trim()))
                    {
                        builder.Remove(prefixIndex + firstOpenValueIndex, firstCloseValueIndex + CLOSE_VALUE.Length - firstOpenValueIndex);
                    }
                }
            }
            return builder.ToString();
        }

        public static string getViewScreenshotHtml()
        {
            // The link has an empty href and an onclick that returns false, so clicking it does
            // not navigate; the label text comes from CyvovelStrings.ViewScreenshot.
            return SCREENSHOT_LINK_ICON_HTML + "<a href='' onclick='return false;'>"+ CyvovelStrings.ViewScreenshot +"</a><br><br>";
        }

        public static string getTestEvidenceHtml()
        {
            // The camera icon markup is passed as the first format argument, so the localized
            // UseTestEvidence text decides where the icon appears.
            return String.Format(CyvovelStrings.UseTestEvidence, TEST_EVIDENCE_ICON_HTML);
        }
        #endregion Utilities
    }
}
