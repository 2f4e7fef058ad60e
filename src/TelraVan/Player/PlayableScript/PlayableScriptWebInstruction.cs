using System;
using System.Linq;

namespace TelraVan.Player.PlayableScript
{
    [Serializable]
    public class PlayableScriptWebInstruction : PlayableScriptBaseInstruction
    {
        /// <summary>
        /// Unlike the base, this runs each time it is called and can overwrite the cached format.
        /// </summary>
        public override string DateFormat
        {
            get
            {
                string webDateFormat = base.DateFormat;
                if (Variables != null)
                {
                    PlayableScriptVariable editableVariable = Variables.FirstOrDefault(@var => @var.Editable);
                    if (editableVariable != null && !String.IsNullOrEmpty(editableVariable.Value))
                    {
                        DateTime tempDate;
                        // The recorded format is checked first; when the value does not parse with
                        // it, the current culture's short date pattern is tried next.
                        if (webDateFormat != null && DateTime.TryParseExact(editableVariable.Value, webDateFormat, null, System.Globalization.DateTimeStyles.None, out tempDate))
                        {
                            _dateFormat = webDateFormat;
                        }
                        else if (DateTime.TryParse(editableVariable.Value, out tempDate))
                        {
                            // Culture-dependent, so the same value can give different formats on
                            // different machines.
                            _dateFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
                        }
                    }
                }
                return _dateFormat;
            }
        }

        /// <summary>
        /// The hwnd of the dom browser window.
        /// </summary>
        public string DomBrowserHwnd { get; set; }

        /// <summary>
        /// The html content of the element.
        /// </summary>
        public string DomElementHtml { get; set; }

        /// <summary>
        /// The id attribute of the element.
        /// </summary>
        public string DomElementId { get; set; }

        /// <summary>
        /// The name attribute of the element.
        /// </summary>
        public string DomElementName { get; set; }

        /// <summary>
        /// The tag name of the element.
        /// </summary>
        public string DomElementTagName { get; set; }

        /// <summary>
        /// The text attribute of the element.
        /// </summary>
        public string DomElementText { get; set; }

        /// <summary>
        /// The title attribute of the element.
        /// </summary>
        public string DomElementTitle { get; set; }

        /// <summary>
        /// The type attribute of the element.
        /// </summary>
        public string DomElementType { get; set; }

        /// <summary>
        /// The xpath of the element.
        /// </summary>
        public string DomElementXpath { get; set; }

        /// <summary>
        /// The html content of the containing document of the element.
        /// </summary>
        public string DomHtmlStringZip { get; set; }

        /// <summary>
        /// The frame list used to play the instruction.
        /// </summary>
        public string FrameList { get; set; }

        /// <summary>
        /// The selected value of the dropdown box (select tag).
        /// </summary>
        public string SelectedValue { get; set; }

        /// <summary>
        /// The value of the expected web page navigation (if WebNavigation is true).
        /// </summary>
        public string NavigationUrl { get; set; }

        /// <summary>
        /// Is expected instruction and navigation changed.
        /// </summary>
        public bool WebNavigation { get; set; }

        /// <summary>
        /// Browser type.
        /// </summary>
        public string BrowserType { get; set; }


        public PlayableScriptWebActionType ActionType { get; set; }

        public string DomElementTagComparisonXpath { get; set; }

        public string RuleFileName { get; set; }

        public string Application { get; set; }

        public bool WebFallback { get; set; }

        public string SendKeys { get; set; }

        public bool isEdited { get; set; }

        public string ruleId { get; set; }

        public bool runByJs { get; set; }
    }
}
