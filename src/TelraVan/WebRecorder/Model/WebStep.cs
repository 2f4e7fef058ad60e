using System.Collections.Generic;
using System.Linq;
using Cyvovel.Model;

namespace TelraVan.WebRecorder.Model
{
    /// <summary>
    /// One recorded web step: the actions gathered until a closing reason ended it, with the table
    /// data of the action that created it and the screenshots attached by the documenter.
    /// </summary>
    public class WebStep
    {
        public WebStep(StepClosingReason stepClosingReason)
        {
            StepClosingReason = stepClosingReason;
            WebActions = new List<WebAction>();
        }

        /// <summary>
        /// Why the step was closed.
        /// </summary>
        public StepClosingReason StepClosingReason { get; private set; }

        /// <summary>
        /// The actions of the step, in recording order.
        /// </summary>
        public List<WebAction> WebActions { get; private set; }

        /// <summary>
        /// Null when the step has no actions.
        /// </summary>
        public WebAction FirstWebAction
        {
            get { return WebActions.FirstOrDefault(); }
        }

        /// <summary>
        /// Null when the step has no actions.
        /// </summary>
        public WebAction LastWebAction
        {
            get { return WebActions.LastOrDefault(); }
        }

        public bool IsDummy { get; set; }
        public string BrowserTypeAndVersion { get; set; }

        public bool IsStepInTable { get; set; }
        public string TableEvidence { get; set; }
        public string TableId { get; set; }
        public int TableCurrentRowNum { get; set; }

        public Screenshot ActivityScreenshot { get; set; }
        public Screenshot ExpectedScreenshot { get; set; }

        public override string ToString()
        {
            return string.Format("WebStep with {0} actions, closing reason: {1}", WebActions.Count, StepClosingReason);
        }
    }
}
