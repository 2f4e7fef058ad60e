/*
 * Resolves sections, steps and instructions of the PlayableScript passed to InitScript. It matches
 * on their SectionIndex, StepIndex and InstructionIndex values rather than on list positions.
 * GetInstruction calls GetStep, which calls GetSection, so a PlayLocation is checked level by
 * level, and the first level with no match throws ScriptObjectNotFoundException naming that
 * location. The private IfExists helpers return null, and the public methods turn that null into
 * the exception. Every lookup reads the script field, so InitScript must run first; with a null
 * script the lookups throw NullReferenceException.
 */
using System.Collections.Generic;
using System.Linq;
using PlayerLogic.Exceptions;
using TelraVan.Player;
using TelraVan.Player.PlayableScript;
using TelraVan.Interfaces.Player;

namespace PlayerLogic
{
    public class ScriptAccessor : Interfaces.IScriptAccessor
    {
        private readonly IFlatSortedInstructionsListBuilder flatSortedInstructionsListBuilder;
        /// <summary>
        /// Set only by InitScript; a later call replaces the script that every lookup uses.
        /// </summary>
        private PlayableScript script;

        public ScriptAccessor(IFlatSortedInstructionsListBuilder flatSortedInstructionsListBuilder)
        {
            this.flatSortedInstructionsListBuilder = flatSortedInstructionsListBuilder;
        }

        public void InitScript(PlayableScript playableScript)
        {
            script = playableScript;
        }

        public PlayableScriptBaseInstruction GetInstruction(PlayLocation playLocation)
        {
            PlayableScriptStep step = GetStep(playLocation);

            // IsExpectedInstruction chooses the Expected list over the Activity list, so the same
            // InstructionIndex is looked up in a different list depending on that flag.
            PlayableScriptBaseInstruction instruction = GetInstructionIfExists(step, playLocation.InstructionIndex, playLocation.IsExpectedInstruction);
            if (instruction != null)
            {
                return instruction;
            }
            throw new ScriptObjectNotFoundException("Could not find the given instruction. Given play location: " + playLocation.ToString());
        }

        public PlayableScriptStep GetStep(PlayLocation playLocation)
        {
            PlayableScriptSection section = GetSection(playLocation);

            PlayableScriptStep step = GetStepIfExists(section, playLocation.StepIndex);
            if (step != null)
            {
                return step;
            }
            throw new ScriptObjectNotFoundException("Could not find the given step. Given play location: " + playLocation.ToString());
        }

        /// <summary>
        /// Ignores section boundaries: sections are searched in list order and the first step with
        /// a matching StepIndex wins. If two sections both hold StepIndex 3, the step in the
        /// earlier section is returned.
        /// </summary>
        public PlayableScriptStep GetStepByIndex(int stepIndex)
        {
            foreach (PlayableScriptSection section in script.Sections)
            {
                PlayableScriptStep step = GetStepIfExists(section, stepIndex);
                if (step != null)
                {
                    return step;
                }
            }
            throw new ScriptObjectNotFoundException("Could not find the given step. Given step index: " + stepIndex.ToString());
        }

        public PlayableScriptSection GetSection(PlayLocation playLocation)
        {
            PlayableScriptSection section = GetSectionIfExists(playLocation.SectionIndex);
            if (section != null)
            {
                return section;
            }
            throw new ScriptObjectNotFoundException("Could not find the given section. Given play location: " + playLocation.ToString());
        }

        public PlayableScriptSection GetSection(int sectionIndex)
        {
            PlayableScriptSection section = GetSectionIfExists(sectionIndex);
            if (section != null)
            {
                return section;
            }
            throw new ScriptObjectNotFoundException("Could not find the given section. Given section index: " + sectionIndex.ToString());
        }

        public List<PlayableScriptSection> GetSections()
        {
            return script.Sections;
        }

        /// <summary>
        /// Returns the default (null) rather than throwing when the script has no sections, and
        /// GetFirstSection does the same.
        /// </summary>
        public PlayableScriptSection GetLastSection()
        {
            return script.Sections.LastOrDefault();
        }

        public PlayableScriptSection GetFirstSection()
        {
            return script.Sections.FirstOrDefault();
        }

        public HashSet<PlayableScriptPluginType> GetPluginTypes()
        {
            return script.PluginTypes;
        }

        private PlayableScriptSection GetSectionIfExists(int sectionIndex)
        {
            // When several sections share a SectionIndex the first one wins; a null Sections list
            // also yields null, which GetSection reports as not found.
            return script.Sections?.FirstOrDefault(x => x.SectionIndex == sectionIndex);
        }

        private PlayableScriptStep GetStepIfExists(PlayableScriptSection section, int stepIndex)
        {
            return section.Steps.FirstOrDefault(x => x.StepIndex == stepIndex);
        }

        private PlayableScriptBaseInstruction GetInstructionIfExists(PlayableScriptStep step, int instructionIndex, bool isExpected)
        {
            // A step may lack the list of the requested kind; that case returns null and
            // GetInstruction then throws.
            List<PlayableScriptBaseInstruction> instructions = ((isExpected) ? step.Expected : step.Activity);
            if (instructions != null)
            {
                // The match is made in the list the builder returns, not in the step's own list,
                // so which instructions can be found depends on what Build puts in it.
                return flatSortedInstructionsListBuilder.Build(instructions).FirstOrDefault(x => x.InstructionIndex == instructionIndex);
            }
            return null;
        }
    }
}
