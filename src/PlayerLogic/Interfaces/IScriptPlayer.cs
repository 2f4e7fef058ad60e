/*
 * Declares the player's control surface: initialise and close a script, play from a PlayLocation
 * by whole script, section, step or instruction, pause, and run pre- and post-script hooks.
 * Results arrive through two events rather than return values. The manual-recording members build
 * steps from section titles, locations and screenshot data.
 */
using TelraVan.Player;
using PlayerLogic.DataTypes;
using System;

namespace PlayerLogic.Interfaces
{
    public interface IScriptPlayer
    {
        void InitScript();

        void Close();

        void PlayScript(PlayLocation currentPlayLocation);

        void PlayBySection(PlayLocation currentPlayLocation);

        void PlayByStep(PlayLocation currentPlayLocation);

        void PlayByInstruction(PlayLocation currentPlayLocation);

        event EventHandler<InstructionRunCompletedResult> OnInstructionRunCompleted;

        event EventHandler<PlayCompletedEventArgs> OnPlayRunCompleted;

        bool ShouldFinishAutoPlaying(PlayMode playMode, PlayLocation currenPlayLocation, PlayLocation nextPlayLocation);

        void Pause();

        void PreScript();
        void PostScript();

        void AddManualStep(string sectionTitle);

        void AddInstructionToLastStep(PlayLocation playLocation, bool isExpected);

        string GetFormattedText(PlayLocation playLocation);

        void AddPicStep(ManualStepScreenshotData manualStepScreenshotData);

        bool IsManualRecordingListExist();
    }
}
