/*
 * Moves through a playable script by PlayLocation, using the accessor to turn locations into
 * sections, steps and instructions and then following their Next and Previous links. There are two
 * kinds of target. Executable locations skip any instruction that is hidden or not executable.
 * Display locations take a step's first Activity (else Expected) instruction as it is, falling
 * back to index 0 and false when the step has none. The executable next and previous moves first
 * validate the current location, which throws ScriptObjectNotFoundException if it names nothing,
 * and the moves return PlayLocation.Empty when there is no target. Resume mode maps the pause data
 * held in the player app context back to a location and turns any failure into Empty.
 */
using TelraVan.Interfaces;
using TelraVan.Player;
using TelraVan.Player.PlayableScript;
using PlayerLogic.DataTypes;
using PlayerLogic.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using PlayerLogic.Interfaces;

namespace PlayerLogic
{
    public class ScriptNavigator : IScriptNavigator
    {
        /// <summary>
        /// Zero works as a "no index given" marker: GetFirstExecutablePlayLocation and
        /// GetFirstExecutablePlayLocationFromSection then take the first section or step in list
        /// order instead of searching for index 0. For example, (0, 3) takes the first section and
        /// the step in it whose StepIndex is 3.
        /// </summary>
        private const int DefaultIndexToStartFrom = 0;

        private readonly PlayerLogic.Interfaces.IScriptAccessor scriptAccessor;
        private readonly IPlayerAppContext playerAppContext;

        public ScriptNavigator(PlayerLogic.Interfaces.IScriptAccessor scriptAccessor, IPlayerAppContext playerAppContext)
        {
            this.scriptAccessor = scriptAccessor;
            this.playerAppContext = playerAppContext;
        }

        public PlayableScriptBaseInstruction GetNextInstruction(PlayLocation currentPlayLocation)
        {
            // Returns the raw NextInstruction link, which may be hidden, non-executable, or null
            // at the end of the chain; an unknown location throws from the lookup.
            return scriptAccessor.GetInstruction(currentPlayLocation).NextInstruction;
        }

        public PlayLocation GetNextExecutableInstructionPlayLocation(PlayLocation currentPlayLocation)
        {
            ValidatePlayLocation(currentPlayLocation);

            PlayableScriptBaseInstruction currentInstruction = scriptAccessor.GetInstruction(currentPlayLocation);

            // The search starts at the instruction after the current one, so the current
            // instruction is never returned, even when it is executable.
            return GetNextExecutableInstructionPlayLocation(currentInstruction);
        }

        public PlayLocation GetPreviousExecutableInstructionPlayLocation(PlayLocation currentPlayLocation)
        {
            ValidatePlayLocation(currentPlayLocation);

            PlayableScriptBaseInstruction currentInstruction = scriptAccessor.GetInstruction(currentPlayLocation);

            return GetPreviousExecutableInstructionPlayLocation(currentInstruction);
        }

        public PlayLocation GetNextExecutableStepPlayLocation(PlayLocation currentPlayLocation)
        {
            ValidatePlayLocation(currentPlayLocation);

            PlayableScriptStep nextStep = scriptAccessor.GetStep(currentPlayLocation).NextStep;
            if (nextStep == null)
            {
                return PlayLocation.Empty;
            }

            // The result can lie beyond nextStep. When nextStep has neither Activity nor Expected
            // instructions, GetFirstDisplayInstructionFromStep moves on to the following steps,
            // and the forward walk then follows NextInstruction links.
            return GetExecutablePlayLocation(nextStep);
        }

        public PlayLocation GetPreviousExecutableStepPlayLocation(PlayLocation currentPlayLocation)
        {
            ValidatePlayLocation(currentPlayLocation);

            PlayableScriptStep previousStep = scriptAccessor.GetStep(currentPlayLocation).PreviousStep;
            // A previous step is accepted only if the first executable instruction found from it
            // belongs to that same step. A step whose search ends in another step, or finds
            // nothing, is skipped and the walk goes one step further back. Example: if step 5
            // holds only hidden instructions, moving back from step 6 lands on step 4, provided
            // step 4 has an executable instruction of its own.
            while (previousStep != null && GetFirstExecutableInstructionFromStep(previousStep)?.ParentStep != previousStep)
            {
                previousStep = previousStep.PreviousStep;
            }
            if (previousStep == null)
            {
                return PlayLocation.Empty;
            }

            return GetExecutablePlayLocation(previousStep);
        }

        public PlayLocation GetStartingLocationInResumeMode()
        {
            ResumePlayData resumeData = playerAppContext.GetInstance().ResumeData;
            // A stored instruction Uid takes precedence; only when it is null or empty does the
            // paused step index decide the location.
            if (!string.IsNullOrEmpty(resumeData.PrevPausedInstructionUid))
            {
                return GetFirstExecutablePlayLocationByInstructionUid(resumeData.PrevPausedInstructionUid);
            }
            
            return GetFirstExecutablePlayLocationByStepIndex(resumeData.PrevExecutionPausedStepIndex);
        }

        public PlayLocation GetFirstExecutablePlayLocation(int sectionIndexToStartFrom = DefaultIndexToStartFrom, int stepIndexToStartFrom = DefaultIndexToStartFrom)
        {
            PlayableScriptSection section = sectionIndexToStartFrom == DefaultIndexToStartFrom
                ? scriptAccessor.GetSections().FirstOrDefault()
                : scriptAccessor.GetSections().FirstOrDefault(x => x.SectionIndex == sectionIndexToStartFrom);
            // A non-zero section index that matches no section gives Empty rather than an
            // exception; the step index is then resolved inside the chosen section only.
            if (section == null)
            {
                return PlayLocation.Empty;
            }

            return GetFirstExecutablePlayLocationFromSection(section, stepIndexToStartFrom);
        }

        public PlayLocation GetNextDisplaySectionPlayLocation(PlayLocation currentPlayLocation)
        {
            // Only the section part of the location has to exist; GetSection throws otherwise, and
            // the step and instruction parts are not checked.
            PlayableScriptSection nextSection = scriptAccessor.GetSection(currentPlayLocation).NextSection;
            if (nextSection == null)
            {
                return PlayLocation.Empty;
            }

            // Lands on the display location of the next section's first step, even if that
            // instruction is hidden or not executable; returns Empty when that section has no
            // steps.
            return GetDisplayPlayLocation(nextSection);
        }

        public PlayLocation GetPreviousDisplaySectionPlayLocation(PlayLocation currentPlayLocation)
        {
            PlayableScriptSection previousSection = scriptAccessor.GetSection(currentPlayLocation).PreviousSection;
            if (previousSection == null)
            {
                return PlayLocation.Empty;
            }

            return GetDisplayPlayLocation(previousSection);
        }

        public PlayLocation GetLastDisplayStepPlayLocation()
        {
            // Returns Empty when the script has no sections or when the last section has no steps;
            // earlier sections are not searched.
            PlayableScriptSection lastSection = scriptAccessor.GetLastSection();
            if (lastSection != null)
            {
                PlayableScriptStep lastStep = lastSection.Steps.LastOrDefault();
                if (lastStep != null)
                {
                    return GetDisplayPlayLocation(lastStep);
                }
            }
            return PlayLocation.Empty;
        }

        public PlayLocation GetDisplayPlayLocationByStepIndex(int stepIndex)
        {
            // An unknown index makes GetStepByIndex throw ScriptObjectNotFoundException, which
            // propagates out of this method.
            PlayableScriptStep step = scriptAccessor.GetStepByIndex(stepIndex);
            if (step != null)
            {
                return GetDisplayPlayLocation(step);
            }
            return PlayLocation.Empty;
        }

        public PlayLocation GetFirstDisplayStepPlayLocation()
        {
            PlayableScriptSection firstSection = scriptAccessor.GetFirstSection();

            if (firstSection != null)
            {
                PlayableScriptStep firstStep = firstSection.Steps.FirstOrDefault();
                if (firstStep != null)
                {
                    return GetDisplayPlayLocation(firstStep);
                }
            }
            return PlayLocation.Empty;
        }

        public List<PlayableScriptBaseInstruction> GetPreviousHiddenInstructions(PlayableScriptBaseInstruction instruction)
        {
            // Collects the unbroken run of hidden instructions just before the given one, nearest
            // first. Example: for C preceded by hidden B, then hidden A, then a visible
            // instruction, the result is [B, A]. If C's predecessor is not hidden, the list is
            // empty.
            return GetPreviousHiddenInstructions(instruction, new List<PlayableScriptBaseInstruction>());
        }

        public PlayLocation GetPlayLocation(PlayableScriptBaseInstruction instruction)
        {
            // Builds the location from the instruction's parent links, ParentStep.Index and
            // ParentStep.Parent.Index. A null instruction throws here, and the catch blocks in the
            // resume helpers turn that into Empty.
            return new PlayLocation(instruction.ParentStep.Parent.Index, instruction.ParentStep.Index, instruction.InstructionIndex, instruction.IsExpected);
        }

        public PlayLocation GetExecutablePlayLocation(PlayableScriptStep step)
        {
            PlayableScriptBaseInstruction firstInstuction = GetFirstExecutableInstructionFromStep(step);

            if (firstInstuction != null)
            {
                return new PlayLocation(firstInstuction.ParentStep.Parent.Index, firstInstuction.ParentStep.Index, firstInstuction.InstructionIndex, firstInstuction.IsExpected);
            }
            return PlayLocation.Empty;
        }

        public PlayLocation GetExecutablePlayLocation(PlayableScriptSection section)
        {
            // An empty section yields Empty; otherwise the search from its first step may end in a
            // later step.
            PlayableScriptStep step = section.Steps.FirstOrDefault();
            if (step != null)
            {
                return GetExecutablePlayLocation(step);
            }
            return PlayLocation.Empty;
        }

        public PlayLocation GetDisplayPlayLocation(PlayableScriptSection section)
        {
            PlayableScriptStep step = section.Steps.FirstOrDefault();
            if (step != null)
            {
                return GetDisplayPlayLocation(step);
            }
            return PlayLocation.Empty;
        }

        public PlayLocation GetDisplayPlayLocation(PlayableScriptStep step)
        {
            // These defaults are used when the step has no Activity or Expected instruction, so
            // the location then points at instruction 0 on the Activity side.
            int instructionIndex = 0;
            bool isExpected = false;

            PlayableScriptBaseInstruction firstInstruction = GetFirstDisplayInstruction(step);
            if (firstInstruction != null)
            {
                instructionIndex = firstInstruction.InstructionIndex;
                isExpected = firstInstruction.IsExpected;
            }

            // Section and step are taken from the step itself, so the location stays on this step
            // even when the step has no instructions.
            return new PlayLocation(step.ParentSection.SectionIndex, step.StepIndex, instructionIndex, isExpected);
        }

        public bool IsPlayLocationPassedItsStoppingPoint(PlayMode playMode, PlayLocation currentPlayLocation, PlayLocation nextPlayLocation)
        {
            // Empty ends play in every mode. Otherwise SECTION stops once the section index
            // changes, STEP once the step index changes, and INSTRUCTION on any change at all; any
            // other mode stops only on Empty. Example: in STEP mode, moving from step 4 to step 5
            // returns true, while a move that keeps StepIndex 4 returns false even across
            // sections, because only StepIndex is compared.
            return nextPlayLocation == PlayLocation.Empty ||
                (playMode == PlayMode.SECTION && currentPlayLocation.SectionIndex != nextPlayLocation.SectionIndex) ||
                (playMode == PlayMode.STEP && currentPlayLocation.StepIndex != nextPlayLocation.StepIndex) ||
                (playMode == PlayMode.INSTRUCTION && !IsSamePlayLocation(currentPlayLocation, nextPlayLocation));
        }

        private bool IsSamePlayLocation(PlayLocation currentPlayLocation, PlayLocation nextPlayLocation)
        {
            // All four parts must match, including the Activity/Expected flag, so the same index
            // on the other list counts as a different location.
            return currentPlayLocation.InstructionIndex == nextPlayLocation.InstructionIndex &&
                currentPlayLocation.StepIndex == nextPlayLocation.StepIndex &&
                currentPlayLocation.SectionIndex == nextPlayLocation.SectionIndex &&
                currentPlayLocation.IsExpectedInstruction == nextPlayLocation.IsExpectedInstruction;
        }

        private PlayLocation GetNextExecutableInstructionPlayLocation(PlayableScriptBaseInstruction currentInstruction)
        {
            PlayableScriptBaseInstruction nextExecutableInstruction = GetFirstExecutableInstructionForward(
                    currentInstruction.NextInstruction
                );

            if (nextExecutableInstruction == null)
            {
                return PlayLocation.Empty;
            }

            return GetPlayLocation(nextExecutableInstruction);
        }

        private PlayLocation GetPreviousExecutableInstructionPlayLocation(PlayableScriptBaseInstruction currentInstruction)
        {
            PlayableScriptBaseInstruction previousExecutableInstruction = GetFirstExecutableInstructionBackward(
                   currentInstruction.PreviousInstruction
               );

            if (previousExecutableInstruction == null)
            {
                return PlayLocation.Empty;
            }

            return GetPlayLocation(previousExecutableInstruction);
        }

        private List<PlayableScriptBaseInstruction> GetPreviousHiddenInstructions(PlayableScriptBaseInstruction instruction, List<PlayableScriptBaseInstruction> hiddenInstructions)
        {
            PlayableScriptBaseInstruction previousInstruction = instruction.PreviousInstruction;
            // Recursion depth equals the length of the hidden run; the first predecessor that is
            // not hidden, or a missing one, ends it.
            if (previousInstruction != null && previousInstruction.IsHidden)
            {
                hiddenInstructions.Add(previousInstruction);
                return GetPreviousHiddenInstructions(previousInstruction, hiddenInstructions);
            }

            return hiddenInstructions;
        }

        private PlayLocation GetFirstExecutablePlayLocationByStepIndex(int stepIndex)
        {
            try
            {
                PlayableScriptStep step = GetFirstDisplayStep();
                // Counts NextStep links from the first step of the first section, not StepIndex
                // values, so stepIndex 2 reaches the third step in the chain. Running off the
                // chain leaves a null step, and the exception that follows is caught below.
                for (int i = 0; i < stepIndex; i++)
                {
                    step = step.NextStep;
                }

                PlayableScriptBaseInstruction instruction = GetFirstExecutableInstructionFromStep(step);

                return GetPlayLocation(instruction);
            }
            catch (Exception)
            {
                // Any failure, including a script with no sections or steps, returns Empty instead
                // of propagating.
                return PlayLocation.Empty;
            }
        }

        private PlayLocation GetFirstExecutablePlayLocationByInstructionUid(string prevPausedInstructionUid)
        {
            try
            {
                // The Uid search starts at the first executable location of the script. A paused
                // instruction that lies before it, or cannot be reached from it through
                // NextInstruction links, is therefore not found.
                PlayableScriptBaseInstruction instruction = scriptAccessor.GetInstruction(GetFirstExecutablePlayLocation());
                while (instruction != null && instruction.Uid != prevPausedInstructionUid)
                {
                    instruction = instruction.NextInstruction;
                }

                if (instruction == null)
                {
                    return PlayLocation.Empty;
                }
                // Resumes on the first executable instruction after the paused one, not on it. If
                // none follows, GetPlayLocation gets null and the catch returns Empty.
                return GetPlayLocation(GetFirstExecutableInstructionForward(instruction.NextInstruction));
            }
            catch (Exception)
            {
                return PlayLocation.Empty;
            }
        }

        private PlayableScriptBaseInstruction GetFirstExecutableInstructionFromStep(PlayableScriptStep step)
        {
            // Works in two phases: first find the first display instruction of this step or,
            // failing that, of a following step; then walk NextInstruction links to the first
            // instruction that is executable and visible.
            return GetFirstExecutableInstructionForward(GetFirstDisplayInstructionFromStep(step));
        }

        private PlayableScriptBaseInstruction GetFirstDisplayInstructionFromStep(PlayableScriptStep step)
        {
            if (step == null)
            {
                return null;
            }

            // Recurses through NextStep until some step has an Activity or Expected instruction;
            // returns null after the last step.
            return GetFirstDisplayInstruction(step) ?? GetFirstDisplayInstructionFromStep(step.NextStep);
        }

        private PlayableScriptBaseInstruction GetFirstExecutableInstructionForward(PlayableScriptBaseInstruction instruction)
        {
            if (instruction != null)
            {
                // An instruction qualifies only when IsExecutable is true and IsHidden is false.
                // The recursion goes one link per instruction, so a long run of skipped
                // instructions means deep recursion.
                return instruction.IsExecutable && !instruction.IsHidden ? instruction : GetFirstExecutableInstructionForward(instruction.NextInstruction);
            }
            return null;
        }

        private PlayableScriptBaseInstruction GetFirstExecutableInstructionBackward(PlayableScriptBaseInstruction instruction)
        {
            if (instruction != null)
            {
                return instruction.IsExecutable && !instruction.IsHidden ? instruction : GetFirstExecutableInstructionBackward(instruction.PreviousInstruction);
            }
            return null;
        }

        private void ValidatePlayLocation(PlayLocation playLocation)
        {
            // This is done in order to cause an exception to be thrown, if there's an illegal PlayLocation
            scriptAccessor.GetInstruction(playLocation);
        }

        private PlayLocation GetFirstExecutablePlayLocationFromSection(PlayableScriptSection section, int stepIndexToStartFrom)
        {
            // Zero takes the first step of the section in list order; any other value must match a
            // StepIndex in this section, or the result is Empty.
            PlayableScriptStep step = stepIndexToStartFrom == DefaultIndexToStartFrom
                ? section.Steps.FirstOrDefault()
                : section.Steps.FirstOrDefault(x => x.StepIndex == stepIndexToStartFrom);
            if (step != null)
            {
                PlayableScriptBaseInstruction instruction = GetFirstExecutableInstructionFromStep(step);
                if (instruction != null)
                {
                    return GetPlayLocation(instruction);
                }
            }
            return PlayLocation.Empty;
        }

        private PlayableScriptBaseInstruction GetFirstDisplayInstruction(PlayableScriptStep step)
        {
            PlayableScriptBaseInstruction instruction = null;

            if (step.Activity != null)
            {
                // Only the first element of each list is examined, and Activity wins whenever it
                // has one. The chosen instruction may be hidden or non-executable.
                instruction = step.Activity.FirstOrDefault();
            }

            if (instruction == null && step.Expected != null)
            {
                instruction = step.Expected.FirstOrDefault();
            }

            return instruction;
        }

        private PlayableScriptStep GetFirstDisplayStep()
        {
            PlayableScriptSection section = scriptAccessor.GetFirstSection();
            if (section == null)
            {
                return null;
            }
            return GetFirstDisplayStep(section);
        }

        private PlayableScriptStep GetFirstDisplayStep(PlayableScriptSection section)
        {
            return section.Steps.FirstOrDefault();
        }
    }
}
