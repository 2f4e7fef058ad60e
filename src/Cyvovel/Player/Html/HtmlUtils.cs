/*
 * Finds and edits the <body> section of HTML strings by plain text search rather than by parsing.
 * getBodyStart and getBodyEnd locate the body bounds without regard to case, and return -1 when
 * the text is null, empty or lacks the tag. isEmptyHtml, getBody and the two append methods build
 * on those indices. The CSS helpers instead insert a head section at the fixed index 6, just after
 * a leading <html> tag. The append methods and addCssContentToHeader log failures and return the
 * input unchanged.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using WeltaRa.Text;
using NLog;

namespace Cyvovel.Player.Html
{
    public class HtmlUtils
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Built once when the class is first used, from the resource root plus the test player
        /// stylesheet; it serves both as a link href and as a file path to read.
        /// </summary>
        internal static string CSS_PATH = ResourceHandler.getInstance().RootResourceUrl + "test_player/TestStyle.css";

        private static String BODY_OPEN_TAG = "<body>";
        private static String BODY_CLOSE_TAG = "</body>";

        public static bool isEmptyHtml(String htmlText)
        {
            bool isEmpty = false;
            int bodyStart = getBodyStart(htmlText);
            int bodyEnd = getBodyEnd(htmlText);
            // Also covers missing tags: with neither tag both indices are -1, so the text counts
            // as empty; for "<body></body>" start and end are both 6.
            if (bodyEnd <= bodyStart)
            {
                isEmpty = true;
            }
            else
            {
                string bodyStr = StringUtils.getStr(htmlText, BODY_OPEN_TAG, BODY_CLOSE_TAG);

                // Only these marker comments are stripped, so a body holding nothing but them and
                // whitespace still counts as empty; anything else left after Trim makes it
                // non-empty.
                bodyStr = bodyStr.Replace("<!--MSG_TECH_PREFIX-->", "").Replace("<!--MSG_TECH_SUFFIX-->", "")
                    .Replace("<!--PLAYER_END_TEXT_TECH_PREFIX-->", "").Replace("<!--PLAYER_END_TEXT_TECH_SUFFIX-->", "")
                    .Replace("<!--SCREEN_DESC_TECH_PREFIX-->", "").Replace("<!--SCREEN_DESC_TECH_SUFFIX-->", "")
                    .Trim();

                if (bodyStr.Length == 0)
                {
                    isEmpty = true;
                }

            }
            return isEmpty;
        }

        /// <summary>
        /// Returns the text between the tags, or the whole input when either tag is missing. For
        /// "&lt;html&gt;&lt;body&gt;Hi&lt;/body&gt;&lt;/html&gt;" the start is 12 and the end is
        /// 14, so the result is "Hi".
        /// </summary>
        public static String getBody(String htmlText)
        {
            int bodyStart = getBodyStart(htmlText);
            int bodyEnd = getBodyEnd(htmlText);
            int len = bodyEnd - bodyStart;
            string bodyText = htmlText;
            if (bodyStart != -1 && bodyEnd != -1)
            {
                bodyText = htmlText.Substring(bodyStart, len);
            }
            return bodyText;
        }

        /// <summary>
        /// Returns the index just past the opening tag, so callers can take a substring or insert
        /// there directly; -1 means null, empty or no tag.
        /// </summary>
        public static int getBodyStart(String htmlText)
        {
            int bodyStart = -1;
            if (!string.IsNullOrEmpty(htmlText))
            {
                bodyStart = htmlText.IndexOf(BODY_OPEN_TAG, StringComparison.InvariantCultureIgnoreCase);
                if (bodyStart >= 0)
                {
                    bodyStart += BODY_OPEN_TAG.Length;
                }
            }
            return bodyStart;
        }

        /// <summary>
        /// Unlike getBodyStart, this returns the index of the closing tag itself, so an insert
        /// there lands just before &lt;/body&gt;.
        /// </summary>
        public static int getBodyEnd(String htmlText)
        {
            int bodyEnd = -1;
            if (!string.IsNullOrEmpty(htmlText))
            {
                bodyEnd = htmlText.IndexOf(BODY_CLOSE_TAG, StringComparison.InvariantCultureIgnoreCase);
            }
            return bodyEnd;
        }

        public static string addCssLinkToHeader(String htmlText)
        {
            String cssAppendix = "<head><link rel='stylesheet' type='text/css' href='" + CSS_PATH + "' /></head>";
            //make sure that there is '<html></html>' in the textBuilder
            if (htmlText.Length == 0)
            {
                htmlText = "<html><body></body></html>";
            }
            // Index 6 is just past a six-character <html> opening tag, so the input is expected to
            // start with one; an empty input is first replaced with a minimal document to meet
            // that. "<html><body></body></html>" becomes "<html><head><link
            // .../></head><body></body></html>".
            htmlText = htmlText.Insert(6, cssAppendix);

            return htmlText;
        }

        public static string addCssContentToHeader(String htmlText)
        {
            try
            {
                // Reads CSS_PATH as a local file; if that read or the substrings below fail, the
                // catch returns the input as it was.
                string cssContent = File.ReadAllText(CSS_PATH);
                StringBuilder sb = new StringBuilder();
                // Splits the text at index 6 as addCssLinkToHeader does, placing an inline style
                // head after the leading <html> tag.
                sb.AppendLine(htmlText.Substring(0, 6));
                sb.AppendLine("<head><style type='text/css'>");
                sb.AppendLine(cssContent);
                sb.AppendLine("</style></head>");
                sb.Append(htmlText.Substring(6));
                return sb.ToString();
            }
            catch (Exception e)
            {
                logger.ErrorException("error while adding css content to html", e);
                return htmlText;
            }
        }

        public static String appendToBodyEnd(String htmlText, String appendix)
        {
            String newHtmlText = htmlText;
            try
            {
                int bodyEnd = getBodyEnd(newHtmlText);
                // Without a closing tag, the appendix goes at the very end of the text.
                if (bodyEnd < 0)
                {
                    newHtmlText += appendix;
                }
                else
                {
                    newHtmlText = newHtmlText.Insert(bodyEnd, appendix);
                }
            }
            catch (Exception e)
            {
                logger.ErrorException("error appending to html", e);
            }
            return newHtmlText;
        }

        public static String appendToBodyStart(String htmlText, String appendix)
        {
            String newHtmlText = htmlText;
            try {
                int bodyStart = getBodyStart(newHtmlText);
                if (bodyStart < 0)
                {
                    newHtmlText += appendix;
                }
                else
                {
                    // Inserts right after <body>, ahead of any existing body content.
                    newHtmlText = newHtmlText.Insert(bodyStart, appendix);
                }
            }
            catch (Exception e)
            {
                logger.ErrorException("error appending " + appendix + "\nto " + htmlText, e);
            }
            return newHtmlText;
        }
    }
}
