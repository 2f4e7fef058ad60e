using System.Collections.Generic;
using System.Linq;
using TelraVan.WebRecorder.Model;

namespace Cyvovel.Player.Record.WebDocumenter
{
    /// <summary>
    /// Cleans the recorded web steps before they are written: dummy steps go, a step keeps only
    /// its last system message, and steps left without actions go.
    /// </summary>
    public class WebStepsFilter : IWebStepsFilter
    {
        public void filter(List<WebStep> webSteps)
        {
            webSteps.RemoveAll(step => step.IsDummy);
        }

        public void RemoveEmptySteps(List<WebStep> webSteps)
        {
            webSteps.RemoveAll(step => step.WebActions.Count == 0);
        }

        /// <summary>
        /// A message shown again in the same step replaces the earlier one, so only the last system
        /// message of each step is kept.
        /// </summary>
        public void FilterSystemMessages(List<WebStep> webSteps)
        {
            foreach (WebStep step in webSteps)
            {
                WebAction lastMessage = step.WebActions.LastOrDefault(action => action.IsSystemMessageAction);
                step.WebActions.RemoveAll(action => action.IsSystemMessageAction && action != lastMessage);
            }
        }
    }
}
