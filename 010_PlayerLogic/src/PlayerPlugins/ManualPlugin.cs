using PlayerLogic.Interfaces.PlayerPlugins;
using TelraVan.Player;
using WeltaRa.Data.Enums;
using TelraVan.Interfaces.SapGuiPlayer;
using NLog;
using TelraVan.UD;
using WeltaRa.Core;
using WeltaRa.Data;
using WeltaRa.DataAccess;
using TelraVan.Interfaces.Voice;
using TelraVan.PlayerAppContext;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using TelraVan.Player.PlayableScript;
using PlayerLogic.PlayerPlugins.ApiPlugin;

namespace PlayerLogic.PlayerPlugins
{
    public class ManualPlugin : IManualPlugin
    {
        public void PreScript()
        {
            // Not needed
        }

        public void PreResumeScript()
        {

        }

        public void PreExecuteForTheFirstTimeInStepActivity(PlayableScriptBaseInstruction instruction)
        {
            // Not needed
        }

        public void PreExecuteForTheFirstTimeInStepExpected(PlayableScriptBaseInstruction instruction)
        {
            // Not needed
        }

        public InstructionExecutePluginResult Execute(PlayableScriptBaseInstruction instruction)
        {
            return new InstructionExecutePluginResult(InstructionRunStatus.Manual);
        }

        public void PostScript()
        {
            // Not needed
        }
        public void BringToFront()
        {
        }
        public void PreActivity(PlayableScriptStep step)
        {
        }

        public void PreExpected(PlayableScriptStep step)
        {
        }

        public void PostStep(PlayableScriptStep step)
        {
        }
    }
}
