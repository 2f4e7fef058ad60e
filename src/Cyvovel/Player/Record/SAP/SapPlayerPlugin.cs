/*
 * Adapts the SAP player to the generic player-plugin hooks. Most hooks simply forward to
 * ISapPlayer. PreScript starts playback and stores the SAP environment details in the application
 * context; if connecting fails it stops the player and rethrows. Before the first activity
 * instruction of a step, when the previous executable instruction is in another section or there
 * is none, the plugin tracks segment boundaries. A segment starts at a section whose first step
 * has a SAP context with a user-parameters group id. When dynamic user parameters are enabled,
 * each new segment receives parameters carried over from the previous segment's first section.
 */
using WeltaRa;
using TelraVan;
using TelraVan.Player;
using TelraVan.Player.PlayableScript;
using PlayerLogic.Interfaces;
using PlayerLogic.Interfaces.PlayerPlugins;
using PlayerLogic.Interfaces.SapPlayer;
using Cyvovel.Player.SapGui;
using System.Collections.Generic;
using EvleVio.Localization;

namespace Cyvovel.Player.Record.SAP
{
    public class SapPlayerPlugin : ISapPlayerPlugin
    {
        private readonly ISapPlayer sapPlayer;
        private readonly SapUserParametersManager sapUserParametersManager;
        private readonly IScriptNavigator scriptNavigator;
        /// <summary>
        /// Holds the first section of the most recent segment. It stays null until the first
        /// segment is seen and persists across calls.
        /// </summary>
        private PlayableScriptSection latestSegmentFirstSection;

        public SapPlayerPlugin(ISapPlayer sapPlayer, SapUserParametersManager sapUserParametersManager, IScriptNavigator scriptNavigator)
        {
            this.sapPlayer = sapPlayer;
            this.sapUserParametersManager = sapUserParametersManager;
            this.scriptNavigator = scriptNavigator;
        }

        public void PreScript()
        {
            try
            {
                sapPlayer.StartPlay();
                PlayerAppContext.GetInstance().SapEnviorementDetails = sapPlayer.GetEnviorementDetails();
            }
            catch (ConnectToSystemException)
            {
                // Stop runs before the connection error is rethrown to the caller.
                sapPlayer.Stop();
                throw;
            }
        }

        public void PreResumeScript()
        {
        }

        public void PreExecuteForTheFirstTimeInStepActivity(PlayableScriptBaseInstruction instruction)
        {
            // This segment bookkeeping runs before the player's own pre-step work, which may then
            // restore the updated user parameters.
            if (ShouldRunPreSapSection(instruction))
            {
                PreSapSection(instruction);
            }
            sapPlayer.PreExecuteForTheFirstTimeInStepActivity(instruction);
        }

        public void PreExecuteForTheFirstTimeInStepExpected(PlayableScriptBaseInstruction instruction)
        {
            sapPlayer.PreExecuteForTheFirstTimeInStepExpected(instruction);
        }

        public InstructionExecutePluginResult Execute(PlayableScriptBaseInstruction instruction)
        {
            // The step context is cast with as. It is null when the step does not carry a SAP
            // context.
            return sapPlayer.ExecuteInstruction(instruction, instruction.ParentStep.StepContext as PlayableScriptSapStepContext);
        }

        #region Private Methods
        private void PreSapSection(PlayableScriptBaseInstruction currentInstruction)
        {
            bool isDynamicScriptSapUserParameters = PlayerAppContext.GetInstance().ModelSpecificRecording.IsDynamicScriptSapUserParameters;
            PlayableScriptSection currentInstructionParentSapSection = currentInstruction.ParentStep.ParentSection;
            // Example: sections A (with group id), B (without) and C (with) are entered in order.
            // A is only stored. B is ignored. C triggers an update from A's parameters to C's, and
            // then C is stored.
            if (isDynamicScriptSapUserParameters && IsFirstSapSectionInSegment(currentInstructionParentSapSection))
            {
                if (latestSegmentFirstSection != null)
                {
                    HandleUpdatingNextSegmentUserParameters(currentInstructionParentSapSection);
                }
                latestSegmentFirstSection = currentInstructionParentSapSection;
            }
        }

        private bool ShouldRunPreSapSection(PlayableScriptBaseInstruction instruction)
        {
            PlayLocation currentPlayLocation = scriptNavigator.GetPlayLocation(instruction);
            PlayLocation previousPlayLocation = scriptNavigator.GetPreviousExecutableInstructionPlayLocation(currentPlayLocation);

            // Returns true for the first executable instruction, when the previous location is
            // Empty, or when the section index changes. Example: moving from section 2 to section
            // 3 returns true, while staying inside section 3 returns false.
            return previousPlayLocation == PlayLocation.Empty || currentPlayLocation.SectionIndex != previousPlayLocation.SectionIndex;
        }

        private void HandleUpdatingNextSegmentUserParameters(PlayableScriptSection currentInstructionParentSapSection)
        {
            List<PlayableScriptUserParameter> latestSegmentUserParameters = ExtractSectionSapContext(latestSegmentFirstSection).ScriptUserParameters;
            List<PlayableScriptUserParameter> currentSegmentUserParameters = ExtractSectionSapContext(currentInstructionParentSapSection).ScriptUserParameters;

            sapUserParametersManager.UpdateNextSegmentUserParameters(latestSegmentUserParameters, currentSegmentUserParameters);
        }

        private bool IsFirstSapSectionInSegment(PlayableScriptSection sapSection)
        {
            PlayableScriptSapStepContext sectionSapContext = ExtractSectionSapContext(sapSection);
            return sectionSapContext != null && !string.IsNullOrEmpty(sectionSapContext.UserParametersGroupId);
        }

        private PlayableScriptSapStepContext ExtractSectionSapContext(PlayableScriptSection section)
        {
            // The first step's context stands for the whole section. The section must have at
            // least one step.
            return section.Steps[0].StepContext as PlayableScriptSapStepContext;
        }
        #endregion

        public void PostScript()
        {
            sapPlayer.Stop();
        }

        public void PreActivity(PlayableScriptStep step)
        {
            sapPlayer.PreActivity(step);
        }

        public void PreExpected(PlayableScriptStep step)
        {
            sapPlayer.PreExpected(step);
        }

        public void PostStep(PlayableScriptStep step)
        {
        }

        public void BringToFront()
        {
            sapPlayer.BringToFront();
        }
    }
}
