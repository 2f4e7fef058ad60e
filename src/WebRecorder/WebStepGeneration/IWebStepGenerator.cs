using TelraVan.WebRecorder.Model;

namespace WebRecorder.WebStepGeneration
{
    /// <summary>
    /// Turns web actions into steps, and tracks the field id so that each group starts with Select
    /// Field.
    /// </summary>
    public interface IWebStepGenerator
    {
        /// <summary>
        /// Processes the specified web action.
        /// The field Id is used to enforce that a group of steps
        /// (until a break or a change of field Id) starts with Select Field
        /// </summary>
        /// <param name="webAction">The web action.</param>
        /// <param name="currentGroupFieldIdInUse">The current group field id.</param>
        void Process(WebAction webAction, string currentGroupFieldIdInUse);
    }
}
