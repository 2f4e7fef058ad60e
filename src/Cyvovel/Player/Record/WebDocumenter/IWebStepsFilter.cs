using TelraVan.WebRecorder.Model;
using System.Collections.Generic;

namespace Cyvovel.Player.Record.WebDocumenter
{
    /// <summary>
    /// Interface that exposes web steps recording and playing filtering methods.
    /// </summary>
    public interface IWebStepsFilter
    {

        /// <summary>
        /// Filters steps when recording  
        /// </summary>
        void filter(List<WebStep> webSteps);


        /// <summary>
        /// Removes empty steps when recording  
        /// </summary>
        void RemoveEmptySteps(List<WebStep> webSteps);


        /// <summary>
        /// Filters system messages when recording  
        /// </summary>
        void FilterSystemMessages(List<WebStep> webSteps);      
    }

}
