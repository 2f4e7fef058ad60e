/*
 * Stores one script parameter per instruction. Execute reads the parameter's name from the
 * instruction's variables, then reads its value from the variable that carries that name. It adds
 * the pair to the play parameters given at construction and always reports Passed. All other hooks
 * are empty.
 */
using PlayerLogic.Interfaces.PlayerPlugins;
using TelraVan.Player;
using WeltaRa.Data.Enums;
using TelraVan.Player.PlayableScript;
using TelraVan.Interfaces.Player;


namespace PlayerLogic.PlayerPlugins
{
    public class ParameterPlugin : IParameterPlugin
    {
        private readonly IPlayParameters playParameters;

        public ParameterPlugin(IPlayParameters playParameters)
        {
            this.playParameters = playParameters;
        }

        public void PreScript()
        {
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
            // Accepts either ParamName or ParameterName, taking whichever comes first in the list.
            // The lookup expects one of the two to be present.
            string name = instruction.Variables.Find(v => v.Name == "ParamName" || v.Name == "ParameterName").Value;
            // The value is found by the name read above. Example: with variables ParamName=Total
            // and Total=42, name is Total and value is 42, so a variable named Total must exist
            // too.
            string value = instruction.Variables.Find(v => v.Name == name).Value;

            playParameters.AddParameter(name, value);

            return new InstructionExecutePluginResult(InstructionRunStatus.Passed);
        }

        public void PostScript()
        {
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
