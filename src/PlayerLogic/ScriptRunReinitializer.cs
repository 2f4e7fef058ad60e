/*
 * Clears the run state a playback leaves in the script: each step's three execution flags go back
 * to false, and every instruction variable loses its calculated value. The public entry points
 * pick a scope (the whole script, one section, one step or one instruction) by looking it up
 * through the script accessor. The accessor throws ScriptObjectNotFoundException for an unknown
 * index or location. The reset then descends through the steps to their Activity and Expected
 * instructions.
 */
using TelraVan.Player.PlayableScript;

namespace PlayerLogic
{
    public class ScriptRunReinitializer : Interfaces.IScriptRunReinitializer
    {
        private readonly Interfaces.IScriptAccessor scriptAccessor;

        public ScriptRunReinitializer(Interfaces.IScriptAccessor scriptAccessor)
        {
            this.scriptAccessor = scriptAccessor;
        }

        public void ResetScriptRunData()
        {
            foreach (PlayableScriptSection section in scriptAccessor.GetSections())
            {
                ResetRunData(section);
            }
        }

        public void ResetRunData(int sectionIndex)
        {
            PlayableScriptSection section = scriptAccessor.GetSection(sectionIndex);

            ResetRunData(section);
        }
        
        public void ResetInstructionRunData(TelraVan.Player.PlayLocation instructionLocation)
        {
            PlayableScriptBaseInstruction instruction = scriptAccessor.GetInstruction(instructionLocation);

            // Only this instruction's variables are cleared; the flags of its parent step are left
            // as they are.
            ResetRunData(instruction);
        }

        public void ResetStepRunData(TelraVan.Player.PlayLocation stepLocation)
        {
            PlayableScriptStep step = scriptAccessor.GetStep(stepLocation);

            ResetRunData(step);
        }

        private void ResetRunData(PlayableScriptSection section)
        {
            foreach (PlayableScriptStep step in section.Steps)
            {
                ResetRunData(step);
            }
        }

        private void ResetRunData(PlayableScriptStep step)
        {
            step.IsFinishedExecuting = false;
            step.IsStartedExecutingActivity = false;
            step.IsStartedExecutingExpected = false;

            // A step may lack either list; a null list is skipped, and both lists are reset when
            // present.
            if (step.Activity != null)
            {
                foreach (PlayableScriptBaseInstruction instruction in step.Activity)
                {
                    ResetRunData(instruction);
                }
            }
            if (step.Expected != null)
            {
                foreach (PlayableScriptBaseInstruction instruction in step.Expected)
                {
                    ResetRunData(instruction);
                }
            }
        }

        private void ResetRunData(PlayableScriptBaseInstruction instruction)
        {
            ResetInstructionVariables(instruction);
        }

        private void ResetInstructionVariables(PlayableScriptBaseInstruction instruction)
        {
            if (instruction.Variables != null)
            {
                foreach (PlayableScriptVariable variable in instruction.Variables)
                {
                    variable.IsVariableCalculated = false;
                    // Both the flag and the value are cleared, so no earlier result is left behind
                    // with its flag still set.
                    variable.CalculatedValue = null;
                }
            }
        }
    }
}
