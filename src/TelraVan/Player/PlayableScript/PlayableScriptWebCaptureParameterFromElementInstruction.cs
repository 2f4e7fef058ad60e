/*
 * Web instruction that captures an element's text into a parameter, with its capture settings.
 */
using TelraVan.Player.Commands;
using WeltaRa.Model;
using System;

namespace TelraVan.Player.PlayableScript
{
    [Serializable]
    public class PlayableScriptWebCaptureParameterFromElementInstruction : PlayableScriptWebInstruction
    {
        /// <summary>
        /// Aliases DomElementText; writing either changes both.
        /// </summary>
        public string Value { get { return DomElementText; } set { DomElementText = value; } }
        public CaptureElementIntoParameterInfo CaptureElementIntoParameterInfo { get; set; }
    }
}
