/*
 * Chooses which player plugin handles each instruction. The constructor builds a table that maps
 * an exact runtime type to a plugin type. Calculate sends any SAP instruction, including
 * subclasses, to SAP first. It then looks up the exact type, lets CalculateWebPlugin demote web
 * instructions to MANUAL under runtime conditions, and finally forces universal documenter
 * instructions to MANUAL when the launch mode is Oracle. Player app context settings are only
 * read, never written.
 */
using TelraVan;
using PlayerLogic.Interfaces.PlayerPlugins;
using TelraVan.Player.PlayableScript;
using System;
using System.Collections.Generic;
using WeltaRa.Data.Enums;
using TelraVan.WebRecorder;

namespace PlayerLogic.PlayerPlugins
{
    public class PluginTypeCalculator : IPluginTypeCalculator
    {
        /// <summary>
        /// Keyed by exact runtime type, so a subclass missing from the table is not found even when
        /// its base class is listed.
        /// </summary>
        private readonly Dictionary<Type, PlayableScriptPluginType> instructionToPluginType;

        public PluginTypeCalculator()
        {
            // Expected-screen web instructions map straight to MANUAL, unlike the other web types,
            // so CalculateWebPlugin never sees them.
            instructionToPluginType = new Dictionary<Type, PlayableScriptPluginType>()
            {
                {typeof(PlayableScriptWebRow), PlayableScriptPluginType.WEB },
                {typeof(PlayableScriptWebCell), PlayableScriptPluginType.WEB },
                {typeof(PlayableScriptWebInstruction), PlayableScriptPluginType.WEB },
                {typeof(PlayableScriptWebSystemMessageInstruction), PlayableScriptPluginType.WEB },
                {typeof(PlayableScriptWebCaptureParameterFromElementInstruction), PlayableScriptPluginType.WEB },
                {typeof(PlayableScriptWebValidateAndCaptureParameterFromElementInstruction), PlayableScriptPluginType.WEB },
                {typeof(PlayableScriptWebExpectedScreenInstruction), PlayableScriptPluginType.MANUAL },
                {typeof(PlayableScriptManualInstruction), PlayableScriptPluginType.MANUAL},
                {typeof(PlayableScriptUniversalDocumenterInstruction), PlayableScriptPluginType.MANUAL },
                {typeof(PlayableScriptCommandInstruction), PlayableScriptPluginType.COMMAND },
                {typeof(PlayableScriptParameterInstruction), PlayableScriptPluginType.PARAMETER },
                {typeof(PlayableScriptRandomInstruction), PlayableScriptPluginType.RANDOM },
                {typeof(PlayableScriptBaseInstruction), PlayableScriptPluginType.MANUAL },
            };
        }

        public PlayableScriptPluginType Calculate(PlayableScriptBaseInstruction instruction)
        {
            if (instruction is PlayableScriptSapInstruction)
            {
                return PlayableScriptPluginType.SAP;
            }

            // The dictionary indexer throws KeyNotFoundException for any type that is not in the
            // table. The SAP check above runs first, so SAP instructions never need an entry.
            PlayableScriptPluginType pluginType = instructionToPluginType[instruction.GetType()];

            // Only a WEB result for a PlayableScriptWebInstruction is reconsidered. WebRow and
            // WebCell entries stay WEB unless they also derive from that class.
            if (pluginType == PlayableScriptPluginType.WEB && instruction is PlayableScriptWebInstruction)
            {
                pluginType = CalculateWebPlugin((PlayableScriptWebInstruction)instruction);
            }
            
            // This check runs after the lookup, and the table already maps documenter instructions
            // to MANUAL. It only changes the result if that table entry is changed.
            if ( LaunchModeHelper.IsOracle(TelraVan.PlayerAppContext.GetInstance().LaunchMode) && instruction is PlayableScriptUniversalDocumenterInstruction)
            {
                return PlayableScriptPluginType.MANUAL;
            }

            return pluginType;
        }

        private PlayableScriptPluginType CalculateWebPlugin(PlayableScriptWebInstruction webInstruction)
        {
            // Falls back to MANUAL when any one of these holds: a password input while password
            // playback is off, a disabled web player, an instruction flagged for web fallback, or
            // a system-message instruction with no application. Example: a password field with
            // passwordPlayback false goes to MANUAL even when the web player is enabled.
            if ((HtmlStringHelper.IsPasswordInput(webInstruction.DomElementTagName,webInstruction.DomElementType,webInstruction.ActionType) && !TelraVan.PlayerAppContext
                        .GetInstance().passwordPlayback)
                        || (!TelraVan.PlayerAppContext.GetInstance().IsWebPlayerEnabled)
                        || webInstruction.WebFallback
                        || (webInstruction is PlayableScriptWebSystemMessageInstruction && string.IsNullOrEmpty(webInstruction.Application)))
            {
                return PlayableScriptPluginType.MANUAL;
            }
            else
            {
                return PlayableScriptPluginType.WEB;
            }

        }
    }
}
