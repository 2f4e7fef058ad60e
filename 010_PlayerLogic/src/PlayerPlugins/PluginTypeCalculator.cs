using TelraVan.PlayerAppContext;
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
        private readonly Dictionary<Type, PlayableScriptPluginType> instructionToPluginType;

        public PluginTypeCalculator()
        {
            instructionToPluginType = new Dictionary<Type, PlayableScriptPluginType>()
            {
                {typeof(PlayableScriptWebRow), PlayableScriptPluginType.WebPlayer },
                {typeof(PlayableScriptWebCell), PlayableScriptPluginType.WebPlayer },
                {typeof(PlayableScriptWebInstruction), PlayableScriptPluginType.WebPlayer },
                {typeof(PlayableScriptWebSystemMessageInstruction), PlayableScriptPluginType.WebPlayer },
                {typeof(PlayableScriptWebCaptureParameterFromElementInstruction), PlayableScriptPluginType.WebPlayer },
                {typeof(PlayableScriptWebValidateAndCaptureParameterFromElementInstruction), PlayableScriptPluginType.WebPlayer },
                {typeof(PlayableScriptWebExpectedScreenInstruction), PlayableScriptPluginType.UniversalDocumenterPlugin },
                {typeof(PlayableScriptManualInstruction), PlayableScriptPluginType.UniversalDocumenterPlugin},
                {typeof(PlayableScriptUniversalDocumenterInstruction), PlayableScriptPluginType.UniversalDocumenterPlugin },
                {typeof(PlayableScriptCommandInstruction), PlayableScriptPluginType.CommandPlugin },
                {typeof(PlayableScriptParameterInstruction), PlayableScriptPluginType.ParameterPlugin },
                {typeof(PlayableScriptRandomInstruction), PlayableScriptPluginType.RandomPlugin },
                {typeof(PlayableScriptBaseInstruction), PlayableScriptPluginType.UniversalDocumenterPlugin },
            };
        }

        public PlayableScriptPluginType Calculate(PlayableScriptBaseInstruction instruction)
        {
            if (instruction is PlayableScriptSapInstruction)
            {
                return PlayableScriptPluginType.SapGuiPlayer;
            }

            PlayableScriptPluginType pluginType = instructionToPluginType[instruction.GetType()];

            if (pluginType == PlayableScriptPluginType.WebPlayer && instruction is PlayableScriptWebInstruction)
            {
                pluginType = CalculateWebPlugin((PlayableScriptWebInstruction)instruction);
            }
            
            if ( LaunchModeHelper.IsOracle(PlayerAppContext.PlayerAppContext.GetInstance().LaunchMode) && instruction is PlayableScriptUniversalDocumenterInstruction)
            {
                return PlayableScriptPluginType.UniversalDocumenterPlugin;
            }

            return pluginType;
        }

        private PlayableScriptPluginType CalculateWebPlugin(PlayableScriptWebInstruction webInstruction)
        {
            if ((HtmlStringHelper.IsPasswordInput(webInstruction.DomElementTagName,webInstruction.DomElementType,webInstruction.ActionType) && !PlayerAppContext.PlayerAppContext
                        .GetInstance().passwordPlayback)
                        || (!PlayerAppContext.PlayerAppContext.GetInstance().IsWebPlayerEnabled)
                        || webInstruction.WebFallback
                        || (webInstruction is PlayableScriptWebSystemMessageInstruction && string.IsNullOrEmpty(webInstruction.Application)))
            {
                return PlayableScriptPluginType.UniversalDocumenterPlugin;
            }
            else
            {
                return PlayableScriptPluginType.WebPlayer;
            }

        }
    }
}
