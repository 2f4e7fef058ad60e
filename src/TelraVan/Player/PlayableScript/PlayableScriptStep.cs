/*
 * Models one step of a playable script: its Activity and Expected instruction lists, screenshot
 * data and context, plus progress flags set while it runs. Steps form a doubly linked chain inside
 * a parent section, reachable both through typed properties and through the IPlayableScriptObject
 * ones. The query methods find the first or last executable instruction and compare it with an
 * instruction index and list flag supplied by the caller.
 */
using System.Collections.Generic;
using System.Linq;
using TelraVan.Interfaces.Player;

namespace TelraVan.Player.PlayableScript
{
    [System.Serializable]
    public class PlayableScriptStep : IPlayableScriptObject, IPlayableScriptCommonData
    {
        public PlayableScriptStep PreviousStep { get; set; }
        public PlayableScriptStep NextStep { get; set; }
        public PlayableScriptSection ParentSection { get; set; }
        /// <summary>
        /// Index is an alias for StepIndex, so setting either one changes both.
        /// </summary>
        public int Index
        {
            get { return StepIndex; }
            set { StepIndex = value; }
        }
        /// <summary>
        /// These interface setters cast with 'as', so assigning an object of another type stores
        /// null instead of throwing.
        /// </summary>
        public IPlayableScriptObject Previous
        {
            get { return PreviousStep; }
            set { PreviousStep = value as PlayableScriptStep; }
        }
        public IPlayableScriptObject Next
        {
            get { return NextStep; }
            set { NextStep = value as PlayableScriptStep; }
        }
        public IPlayableScriptObject Parent
        {
            get { return ParentSection; }
            set { ParentSection = value as PlayableScriptSection; }
        }

        /// <summary>
        /// These execution flags and per-plugin dictionaries are plain settable state; nothing in
        /// this class updates them.
        /// </summary>
        public bool IsFinishedExecuting { get; set; }
        public bool IsStartedExecutingActivity { get; set; }
        public bool IsStartedExecutingExpected { get; set; }
        public Dictionary<PlayableScriptPluginType, bool> IsPluginInstructionExecutedInStepActivity { get; set; }
        public Dictionary<PlayableScriptPluginType, bool> IsPluginInstructionExecutedInStepExpected { get; set; }


        /// <summary>
        /// The Expected list is checked first, so its last executable instruction wins whenever one
        /// exists. If Expected has none but Activity has executable instructions 0 and 1,
        /// instruction 1 is returned; with no executable instruction in either list, the result is
        /// null. Both lists must be non-null.
        /// </summary>
        public PlayableScriptBaseInstruction GetLastInstructionInStep()
        {
            if (Expected.Any(x => x.IsExecutable))
            {
                return Expected.Last(x => x.IsExecutable);
            }
            if (Activity.Any(x => x.IsExecutable))
            {
                return Activity.Last(x => x.IsExecutable);
            }
            return null;
        }

        /// <summary>
        /// The result is false when the step has no executable instruction, because the comparison
        /// treats null as no match.
        /// </summary>
        public bool IsLastInstructionInStep(int instructionIndex, bool isExpected)
        {
            PlayableScriptBaseInstruction lastInstruction = GetLastInstructionInStep();
            return IsSameInstruction(instructionIndex, isExpected, lastInstruction);
        }

        /// <summary>
        /// Looks only at the Activity list and ignores any executable Expected instructions that
        /// come after it.
        /// </summary>
        public bool IsLastInstructionInActivity(int instructionIndex)
        {
            PlayableScriptBaseInstruction lastInstruction = Activity.LastOrDefault(x => x.IsExecutable);
            if (lastInstruction == null) return false;
            return IsSameInstruction(instructionIndex, false, lastInstruction);
        }

        /// <summary>
        /// A step with no NextStep counts as the last step, so a step that was never linked counts
        /// as last too.
        /// </summary>
        public bool IsLastStep()
        {
            return NextStep == null;
        }

        public PlayableScriptBaseInstruction GetFirstActivity()
        {
            return GetFirst(Activity);
        }

        public PlayableScriptBaseInstruction GetFirstExpected()
        {
            return GetFirst(Expected);
        }

        /// <summary>
        /// isExpected is compared with the first Activity instruction's own IsExpected, so the
        /// result is true only when both the index and the flag match it.
        /// </summary>
        public bool IsFirstActivity(int instructionIndex, bool isExpected)
        {
            PlayableScriptBaseInstruction firstInstruction = GetFirstActivity();
            return IsSameInstruction(instructionIndex, isExpected, firstInstruction);
        }

        public bool IsFirstExpected(int instructionIndex, bool isExpected)
        {
            PlayableScriptBaseInstruction firstInstruction = GetFirstExpected();
            return IsSameInstruction(instructionIndex, isExpected, firstInstruction);
        }


        /// <summary>
        /// Returns null for an empty list or for one with no executable instruction.
        /// </summary>
        private PlayableScriptBaseInstruction GetFirst(List<PlayableScriptBaseInstruction> instructions)
        {
            if (instructions.Any(x => x.IsExecutable))
            {
                return instructions.First(x => x.IsExecutable);
            }
            return null;
        }

        /// <summary>
        /// Instructions are matched by InstructionIndex together with IsExpected, not by reference.
        /// </summary>
        private bool IsSameInstruction(int instructionIndex, bool isExpected, PlayableScriptBaseInstruction otherInstruction)
        {
            return otherInstruction != null && otherInstruction.InstructionIndex == instructionIndex && otherInstruction.IsExpected == isExpected;
        }


        public string Uid { get; set; }
        public int StepIndex { get; set; }
        public bool ShouldHighlightStep { get; set; }

        public PlayableScriptStepContext StepContext { get; set; }
        public PlayableScriptScreenshotData ScreenshotData { get; set; }
        public List<PlayableScriptBaseInstruction> Activity { get; set; }
        public List<PlayableScriptBaseInstruction> Expected { get; set; }
    }
}
