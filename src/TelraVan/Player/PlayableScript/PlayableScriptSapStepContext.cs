/*
 * SAP step context holding the user's date and decimal formats, expected and actual screen data,
 * and user parameters. The JSON converter creates it when contextType reads SAP.
 */
using Newtonsoft.Json;
using WeltaRa.Text;
using System;
using System.Collections.Generic;

namespace TelraVan.Player.PlayableScript
{
    /// <summary>
    /// Step context for SAP test execution.
    /// </summary>
    [Serializable]
    public class PlayableScriptSapStepContext : PlayableScriptStepContext
    {
        public SapDateFormat SapDateFormat { get; set; }
        public string UserDecimalFormat { get; set; }

        public PlayableScriptScreenData ExpectedScreenData { get; set; }

        public PlayableScriptScreenData ActivityScreenData { get; set; }

        public string UserParametersGroupId { get; set; }

        public List<PlayableScriptUserParameter> ScriptUserParameters { get; set; }

        /// <summary>
        /// These text forms are stored apart from SapDateFormat and UserDecimalFormat; setting one
        /// does not update the other.
        /// </summary>
        public string SapDateFormatStr { get; set; }
        public string UserDecimalFormatStr { get; set; }
    }
}
