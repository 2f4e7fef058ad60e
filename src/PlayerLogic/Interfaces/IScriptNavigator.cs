/*
 * Declares how the player moves through a playable script, with every position given as a
 * PlayLocation. The Next and Previous queries take the current location and return a neighbouring
 * one, at instruction, step or section level, in executable or display terms. Other members map an
 * instruction, step or section to its location, find first and last positions, and choose where
 * resume mode starts.
 */
using TelraVan.Player;
using TelraVan.Player.PlayableScript;
using System.Collections.Generic;

namespace PlayerLogic.Interfaces
{
    public interface IScriptNavigator
    {
        PlayLocation GetNextExecutableInstructionPlayLocation(PlayLocation currentPlayLocation);

        PlayLocation GetPreviousExecutableInstructionPlayLocation(PlayLocation currentPlayLocation);

        PlayableScriptBaseInstruction GetNextInstruction(PlayLocation currentPlayLocation);

        PlayLocation GetNextExecutableStepPlayLocation(PlayLocation currentPlayLocation);
        PlayLocation GetNextDisplaySectionPlayLocation(PlayLocation currentPlayLocation);

        PlayLocation GetPreviousExecutableStepPlayLocation(PlayLocation currentPlayLocation);

        PlayLocation GetPreviousDisplaySectionPlayLocation(PlayLocation currentPlayLocation);

        /// <summary>
        /// Both start indices default to 0, so a bare call starts the search at section 0, step 0.
        /// </summary>
        PlayLocation GetFirstExecutablePlayLocation(int sectionIndexToStartFrom = 0, int stepIndexToStartFrom = 0);

        PlayLocation GetFirstDisplayStepPlayLocation();

        PlayLocation GetLastDisplayStepPlayLocation();

        PlayLocation GetDisplayPlayLocationByStepIndex(int stepIndex);

        /// <summary>
        /// Returns a list rather than a single instruction, so one instruction may have several
        /// hidden predecessors.
        /// </summary>
        List<PlayableScriptBaseInstruction> GetPreviousHiddenInstructions(PlayableScriptBaseInstruction instruction);

        PlayLocation GetPlayLocation(PlayableScriptBaseInstruction instruction);

        PlayLocation GetExecutablePlayLocation(PlayableScriptStep step);

        PlayLocation GetExecutablePlayLocation(PlayableScriptSection section);

        PlayLocation GetDisplayPlayLocation(PlayableScriptStep step);

        PlayLocation GetDisplayPlayLocation(PlayableScriptSection section);

        PlayLocation GetStartingLocationInResumeMode();

        /// <summary>
        /// Takes the play mode as well as the current and next locations, so the answer can depend
        /// on the mode and not only on the move.
        /// </summary>
        bool IsPlayLocationPassedItsStoppingPoint(DataTypes.PlayMode playMode, PlayLocation currentPlayLocation, PlayLocation nextPlayLocation);
    }
}
