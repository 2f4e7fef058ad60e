/*
 * Builds the scenario page shown by the player: an HTML table with one row per test step, laid out
 * from a template file. buildSceanrioPageHtml loads the template, adds the stylesheet link and, if
 * asked, a Status header. It then splits the template at the steps marker and writes each step's
 * row between the two halves through appendStepHtmlRow. Each row and its activity, expected-result
 * and run-status parts are wrapped in comment markers that carry the step's zero-based index.
 * extractBody cuts each step field down to its body content, and getStyleForStep picks the colour
 * for the current step's active cell.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using WeltaRa.PlayerData;
using NLog;
using WeltaRa.Data.Enums;

namespace Cyvovel.Player.Html
{
    public class ScenarioPageHtmlUtils
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Resolved against the application's startup folder, so the template must sit under
        /// Resources beside the executable.
        /// </summary>
        private static String SCENARIO_TEMPLATE_PATH = Application.StartupPath + @"\Resources\ScenarioPageTemplate.html";
        private const String STEPS_PLACE_HOLDER = "<!--steps place holder-->";
        private const String STATUS_COLUMN_PLACE_HOLDER = "<!--Status-Column Place Holder!-->";
        internal const String STEP_FAILED_ICON = "failed.gif";
        internal const String STEP_PASSED_ICON = "passed.gif";
        internal const String STEP_PASSED_AUTOMATICALLY_ICON = "passed_automatically.png";
        internal const String STEP_STOPPED_ICON = "p_button_stop.png";

        /// <summary>
        /// Ready-made image tags for the status column; each joins FormattingUtils.IMAGES_URL with
        /// the matching icon file name.
        /// </summary>
        private static String STEP_FAILED_ICON_HTML = "<img src='" + FormattingUtils.IMAGES_URL + STEP_FAILED_ICON + "'/>";
        private static String STEP_PASSED_ICON_HTML = "<img src='" + FormattingUtils.IMAGES_URL + STEP_PASSED_ICON + "'/>";
        private static String STEP_PASSED_AUTOMATICALLY_ICON_HTML = "<img src='" + FormattingUtils.IMAGES_URL + STEP_PASSED_AUTOMATICALLY_ICON + "'/>";
        private static String STEP_STOPPED_ICON_HTML = "<img src='" + FormattingUtils.IMAGES_URL + STEP_STOPPED_ICON + "'/>";

        /// <summary>
        /// Format strings whose {0} is filled with step.Index, so step 2 yields "&lt;!--
        /// PLACEHOLDER START OF STEP 2 PLACEHOLDER--&gt;"; each start/end pair brackets one part of
        /// a step in the output.
        /// </summary>
        public const String PLACE_HOLDER_START_OF_STEP = "<!-- PLACEHOLDER START OF STEP {0} PLACEHOLDER-->";
        public const String PLACE_HOLDER_END_OF_STEP = "<!-- PLACEHOLDER END OF STEP {0} PLACEHOLDER-->";

        public const String PLACE_HOLDER_START_OF_ACTIVITY = "<!-- PLACEHOLDER START OF ACTIVITY {0} PLACEHOLDER-->";
        public const String PLACE_HOLDER_END_OF_ACTIVITY = "<!-- PLACEHOLDER END OF ACTIVITY {0} PLACEHOLDER-->";

        public const String PLACE_HOLDER_START_OF_EXPECTED = "<!-- PLACEHOLDER START OF EXPECTED {0} PLACEHOLDER-->";
        public const String PLACE_HOLDER_END_OF_EXPECTED = "<!-- PLACEHOLDER END OF EXPECTED {0} PLACEHOLDER-->";

        public const String PLACE_HOLDER_START_OF_RUN_STATUS = "<!-- PLACEHOLDER START OF RUN STATUS {0} PLACEHOLDER-->";
        public const String PLACE_HOLDER_END_OF_RUN_STATUS = "<!-- PLACEHOLDER END OF RUN STATUS {0} PLACEHOLDER-->";

        public const String STEP_COMMENT_STYLE_START = "<div class=\"playerStepComments-box\"><span class=\"playerStepComments\">";
        public const String STEP_COMMENT_STYLE_END = "</span></div><br><br>";
        public const String STEP_COMMENT_ICON = "commentSmallIcon.png";

        /// <summary>
        /// Returns the whole page text. On any failure the error is logged and whatever the builder
        /// holds so far is returned, which may be empty or cut off partway through the table.
        /// </summary>
        public static String buildSceanrioPageHtml(Test test, TestStep currentStep, bool isInActivity, bool useRemoteIcons, bool shouldPrintStatusColumn)
        {
            StringBuilder sb = new StringBuilder();
            String scenarioPageStr;
            try {
                String html = File.ReadAllText(SCENARIO_TEMPLATE_PATH);
                html = HtmlUtils.addCssLinkToHeader(html);
                // The header cell is inserted in front of the status marker, which stays in place;
                // if the marker were absent, IndexOf would give -1 and Insert would throw into the
                // catch.
                if (shouldPrintStatusColumn)
                {
                    //add the status column to the table header
                    html = html.Insert(html.IndexOf(STATUS_COLUMN_PLACE_HOLDER), "<th nowrap=\"nowrap\">Status</th>");
                }
                // Everything before the steps marker is written first, and the rest, marker
                // included, follows the rows, so the rows appear exactly where the marker sat; a
                // missing marker makes Substring throw before anything is appended.
                int status_place_holder_idx = html.IndexOf(STEPS_PLACE_HOLDER);
                string top = html.Substring(0, status_place_holder_idx);
                sb.AppendLine(top);
                foreach (TestStep step in test.Steps)
                {
                    // Compared by reference, so only the very object passed as currentStep is
                    // marked current.
                    bool isCurrent = currentStep == step;
                    appendStepHtmlRow(sb, step, isCurrent, isInActivity, shouldPrintStatusColumn);
                }
                string bottom = html.Substring(status_place_holder_idx);
                sb.Append(bottom);
            }
            catch (Exception e) {
                logger.ErrorException("error while building scenario page html", e);
            }
            scenarioPageStr = sb.ToString();
            // Runs after the try block, so it also applies to partial or empty output.
            if (useRemoteIcons)
            {
                scenarioPageStr = ResourceHandler.getInstance().castToRemoteIcons(scenarioPageStr);
            }

            return scenarioPageStr;
        }

        /// <summary>
        /// Writes one &lt;tr&gt; for the step: a number cell, an activity cell, an expected-result
        /// cell and, when shouldPrintStatus is true, a status cell. The caller uses the same flag
        /// for the Status header, which keeps cell and header counts matched.
        /// </summary>
        private static void appendStepHtmlRow(StringBuilder sb, TestStep step, bool isCurrentStep, bool isInActivity, bool shouldPrintStatus)
        {
            // The number cell's row style is never highlighted; only the activity or expected cell
            // of the current step can be.
            String bgStyle = getStyleForStep(step, false);
            sb.AppendFormat(PLACE_HOLDER_START_OF_STEP, step.Index);
            sb.AppendLine("<tr style='").Append(bgStyle).Append("'>");
            sb.Append("<td nowrap='nowrap' valign='top'>");
            if (isCurrentStep)
            {
                // Gives the current step an anchor named 'current' that the page can jump to.
                sb.AppendLine("<a id='current' name='current'/>");
            }
            // Index is zero-based, so Index 2 is shown as "3.".
            sb.Append(step.Index + 1).Append(". </td>");

            string activity = extractBody(step.Activity);
            string activityComments = extractBody(step.ActivityComments);
            // The activity cell is highlighted for the current step only while isInActivity is
            // true, and the expected cell below uses the opposite test, so exactly one of the
            // current step's two cells is highlighted.
            bgStyle = getStyleForStep(step, isCurrentStep && isInActivity);
            sb.Append("<td valign='top' style='").Append(bgStyle).Append("'>");
            // Blank or whitespace-only comments are skipped, so the styled comment box appears
            // only when there is text to show.
            if (activityComments != null && activityComments.Trim().Length > 0)
            {
                sb.Append(STEP_COMMENT_STYLE_START);
                sb.Append(activityComments);
                sb.Append(STEP_COMMENT_STYLE_END);
            }
            sb.AppendFormat(PLACE_HOLDER_START_OF_ACTIVITY, step.Index);
            sb.Append(activity);
            sb.AppendFormat(PLACE_HOLDER_END_OF_ACTIVITY, step.Index);
            sb.Append("</td>");

            string expected = extractBody(step.ExpectedResult);
            string expectedComments = extractBody(step.ExpectedResultComments);
            bgStyle = getStyleForStep(step, isCurrentStep && !isInActivity);
            sb.Append("<td valign='top' style='").Append(bgStyle).Append("'>");
            if (expectedComments != null && expectedComments.Trim().Length > 0)
            {
                sb.Append(STEP_COMMENT_STYLE_START);
                sb.Append(expectedComments);
                sb.Append(STEP_COMMENT_STYLE_END);
            }
            sb.AppendFormat(PLACE_HOLDER_START_OF_EXPECTED, step.Index);
            sb.Append(expected);
            sb.AppendFormat(PLACE_HOLDER_END_OF_EXPECTED, step.Index);
            sb.Append("</td>");

            if (shouldPrintStatus)
            {
                string stepIcon = null;
                // Statuses without a case here leave stepIcon null; appending a null string adds
                // nothing, so the cell then shows only the status text.
                switch (step.RunStatus)
                {
                    case OldRunStatus.Failed:
                        {
                            stepIcon = STEP_FAILED_ICON_HTML + " ";
                            break;
                        }
                    case OldRunStatus.Passed:
                        {
                            stepIcon = STEP_PASSED_ICON_HTML + " ";
                            break;
                        }
                    case OldRunStatus.Stopped:
                        {
                            stepIcon = STEP_STOPPED_ICON_HTML + " ";
                            break;
                        }
                    case OldRunStatus.PassedAutomatcally:
                        {
                            stepIcon = STEP_PASSED_AUTOMATICALLY_ICON_HTML + " ";
                            break;
                        }
                    default:
                        break;
                }

                // Only the status text, not the icon, lies between the run-status markers for this
                // index.
                sb.Append("<td nowrap='nowrap' valign='top'>")
                    .Append(stepIcon)
                    .Append(String.Format(PLACE_HOLDER_START_OF_RUN_STATUS, step.Index))
                    .Append(DataUtils.getRunStatusStr(step.RunStatus))
                    .Append(String.Format(PLACE_HOLDER_END_OF_RUN_STATUS, step.Index))
                    .Append("</td>");
            }
            sb.AppendLine("</tr>");
            if (isCurrentStep)
            {
                sb.AppendLine("</a>");
            }
            sb.AppendFormat(PLACE_HOLDER_END_OF_STEP, step.Index);
        }

        private static String getStyleForStep(TestStep step, bool isHighlighted)
        {
            if (isHighlighted)
            {
                return "background-color:#C4D7FF";
            }
            else
            {
                return "background-color:#FFFFFF";
            }
        }

        /// <summary>
        /// Unlike HtmlUtils.getBody, this returns an empty string rather than the whole input when
        /// either tag is missing or the end comes before the start, so a step field without
        /// &lt;body&gt; tags adds nothing to the row.
        /// </summary>
        private static String extractBody(String htmlText)
        {
            int bodyStart = HtmlUtils.getBodyStart(htmlText);
            int bodyEnd = HtmlUtils.getBodyEnd(htmlText);
            String body = "";
            if (bodyStart >= 0 && bodyEnd > bodyStart)
            {
                int len = bodyEnd - bodyStart;
                body = htmlText.Substring(bodyStart, len);
            }
            return body;
        }

    }
}
