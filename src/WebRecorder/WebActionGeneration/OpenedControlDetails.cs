using System.Collections.Generic;
using TelraVan.WebRecorder;
using TelraVan.WebRecorder.Model;
using WebRecorder.Common.Context;

namespace WebRecorder.WebActionGeneration
{
    /// <summary>
    /// The control opened by a rule with OpenControlOfType, held until a rule outside the control
    /// closes it. Actions inside the control leave their parameters here, so one combined action
    /// can be emitted with the control's own rule.
    /// </summary>
    public class OpenedControlDetails
    {
        public OpenedControlDetails(RuleObject rule, string rootId, string ruleFileName, WebEvent webEvent)
        {
            Rule = rule;
            RootId = rootId;
            RuleFileName = ruleFileName;
            WebEvent = webEvent;
            xpath = string.Empty;
        }

        /// <summary>
        /// The rule that opened the control. It is the rule object itself, not a copy.
        /// </summary>
        public RuleObject Rule { get; private set; }

        /// <summary>
        /// The id of the control's root element.
        /// </summary>
        public string RootId { get; private set; }

        public string RuleFileName { get; private set; }

        /// <summary>
        /// The event that opened the control.
        /// </summary>
        public WebEvent WebEvent { get; private set; }

        /// <summary>
        /// The XPath of the node the opening rule matched.
        /// </summary>
        public string xpath { get; set; }

        /// <summary>
        /// Set once an action inside the control was seen.
        /// </summary>
        public bool IsLastActionExecuted { get; set; }

        /// <summary>
        /// The parameters of the last action inside the control.
        /// </summary>
        public Dictionary<string, WebActionMessageParameter> LastActionMessageParameters { get; set; }
    }
}
