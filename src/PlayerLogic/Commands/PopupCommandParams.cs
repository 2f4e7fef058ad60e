using TelraVan.Interfaces.Player;
using TelraVan.Player.PlayableScript;
using WeltaRa.Data.Enums;

namespace PlayerLogic.Commands
{
    /// <summary>
    /// popup command parameters
    /// </summary>
    public class PopupCommandParams : CommandParams
    {
        /// <summary>
        /// Type is required at construction, while Message and ParameterName are optional setters
        /// and may stay null.
        /// </summary>
        public PopupCommandParams(IPlayParameters playParameters, System.Collections.Generic.List<PlayableScriptVariable> variables, PopupType type)
            : base(playParameters, variables)
        {
            Type = type;
        }

        /// <summary>
        /// the popup message
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// the popup type: simple notification or modal model alert
        /// </summary>
        public PopupType Type { get; set; }

        /// <summary>
        /// the name of the parameter which its value will show in popup
        /// </summary>
        public string ParameterName { get; set; }
    }
}
