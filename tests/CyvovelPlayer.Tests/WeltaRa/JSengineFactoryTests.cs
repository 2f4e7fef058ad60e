using System.Collections.Generic;
using PlayerLogic;
using PlayerLogic.Commands;
using TelraVan.Player.PlayableScript;
using WeltaRa.Data.Enums;
using Xunit;

namespace CyvovelPlayer.Tests
{
    /// <summary>
    /// The JavaScript engine as a script-block command of a test runs it.
    /// </summary>
    public class JSengineFactoryTests
    {
        [Fact]
        public void ScriptBlockChangesPlayParameters_AndAFailingScriptFailsTheCommand()
        {
            var parameters = new PlayParameters();
            parameters.AddParameter("count", "5");
            parameters.AddParameter("name", "order");

            Assert.Equal(InstructionRunStatus.Passed, RunScriptBlock(parameters,
                "cyvovelVars.count = cyvovelVars.count * 2; cyvovelVars.name = cyvovelVars.name + '-1';").Status);
            Assert.Equal("10", parameters.GetParameter("count").Value);
            Assert.Equal("order-1", parameters.GetParameter("name").Value);

            // Script errors, at parse or at run time, fail the command instead of escaping it.
            Assert.Equal(InstructionRunStatus.RunFailed, RunScriptBlock(parameters, "cyvovelVars.count = ;").Status);
            Assert.Equal(InstructionRunStatus.RunFailed, RunScriptBlock(parameters, "undefinedFunction()").Status);
        }

        private static TelraVan.Player.InstructionExecutePluginResult RunScriptBlock(PlayParameters parameters, string script)
        {
            var instruction = new PlayableScriptCommandInstruction
            {
                CommandType = "SCRIPT_BLOCK",
                Variables = new List<PlayableScriptVariable> { new PlayableScriptVariable { Name = "JSScript", Type = "STRING", Value = script } }
            };
            return CommandsFactory.ExecuteCommand(parameters, instruction);
        }
    }
}
