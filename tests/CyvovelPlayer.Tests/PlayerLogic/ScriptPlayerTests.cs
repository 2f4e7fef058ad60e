using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using PlayerLogic;
using PlayerLogic.DataTypes;
using PlayerLogic.Interfaces;
using PlayerLogic.PlayerPlugins;
using TelraVan;
using TelraVan.Player;
using TelraVan.Player.PlayableScript;
using WeltaRa.Data.Enums;
using WeltaRa.ExpressionResolver.Cyvovel;
using Xunit;

namespace CyvovelPlayer.Tests
{
    /// <summary>
    /// A script built from JSON, played by instruction, by step and to its end through
    /// ScriptPlayer, PlayRunner and the command, parameter and manual plugins.
    /// </summary>
    public class ScriptPlayerTests
    {
        private readonly ScriptProvider provider;
        private readonly ScriptAccessor accessor;
        private readonly ScriptNavigator navigator;
        private readonly PlayParameters parameters = new PlayParameters();
        private readonly PlayRunner runner;
        private readonly InstructionPlayer instructionPlayer;

        public ScriptPlayerTests()
        {
            var flatBuilder = new FlatSortedInstructionsListBuilder();
            var appContext = new PlayerAppContextProxy();
            provider = new ScriptProvider(null, new ScriptBuilder(new PluginTypeCalculator(), flatBuilder));
            provider.SetScript(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PlayerLogic", "Data", "script.json")));
            accessor = new ScriptAccessor(flatBuilder);
            navigator = new ScriptNavigator(accessor, appContext);
            runner = new PlayRunner(new RandomPlayerPlugin(null), null, new DummyPlugin(), new CommandPlugin(parameters), new ManualPlugin(), null, appContext, new ParameterPlugin(parameters));
            instructionPlayer = new InstructionPlayer(runner, navigator, new VariablesResolver(parameters, new CyvovelExpressionsResolver()), parameters);
        }

        [Fact]
        public void PlaysByInstructionThenByStepThenToTheEnd()
        {
            // Section/step/instruction with index 0 are dropped; plugin types come from the instruction types.
            PlayableScript script = provider.GetScript();
            accessor.InitScript(script);
            Assert.Single(script.Sections);
            Assert.True(script.PluginTypes.SetEquals(new[] { PlayableScriptPluginType.COMMAND, PlayableScriptPluginType.PARAMETER, PlayableScriptPluginType.MANUAL }));

            PlayLocation first = navigator.GetFirstExecutablePlayLocation();
            Assert.Equal(new PlayLocation(1, 1, 1), first);

            // By instruction: only the wait runs.
            List<InstructionRunCompletedResult> results = Play(player => player.PlayByInstruction(first), true);
            Assert.Equal(InstructionRunStatus.Passed, results.Single().RunStatus);
            Assert.True(results.Single().IsFinishedAutoPlaying);
            Assert.Equal(new PlayLocation(1, 1, 2), results.Single().NextPlayLocation);

            // By step: parameter, JavaScript block, validate, skip-next; the popup after the skip is
            // not run; the plain instruction is left to the user (manual), so auto play stops before it.
            results = Play(player => player.PlayByStep(new PlayLocation(1, 1, 2)));
            Assert.Equal(new[] { 2, 3, 4, 5 }, results.Select(r => r.CurrentPlayLocation.InstructionIndex));
            Assert.All(results, r => Assert.Equal(InstructionRunStatus.Passed, r.RunStatus));
            Assert.False(accessor.GetInstruction(new PlayLocation(1, 1, 6)).IsExecutable);
            Assert.True(accessor.GetInstruction(new PlayLocation(1, 1, 7)).IsManual);
            Assert.Equal(new PlayLocation(1, 1, 7), results.Last().NextPlayLocation);
            // The parameter plugin set 5, the script block doubled it, the validate expression read it.
            Assert.Equal("10", parameters.GetParameter("total").Value);
            Assert.Equal("True", accessor.GetInstruction(new PlayLocation(1, 1, 4)).Variables[0].FinalValue);

            // To the end: the popup stops the run and carries its message with the parameter in it.
            results = Play(player => player.PlayScript(new PlayLocation(1, 2, 1)));
            var popup = Assert.IsType<InstructionExecutePopupCommandPluginResult>(results.Single().ExecutePluginResult);
            Assert.Equal(InstructionRunStatus.PopUp, popup.Status);
            Assert.Equal(PopupType.NOTIFICATION, popup.Type);
            Assert.Equal("Total is 10", popup.UserMessage);
        }

        [Fact]
        public void FailingCommandsStopTheRun()
        {
            provider.GetScript();
            // An expression that does not resolve is an Error before the command runs, and leaves no value; play
            // stops there. The step's disabled instruction (no plugin type) does not keep the step from starting.
            List<InstructionRunCompletedResult> results = Play(player => player.PlayScript(new PlayLocation(1, 3, 1)));
            Assert.Equal(InstructionRunStatus.Error, results.Single().RunStatus);
            Assert.False(results.Single().IsExceptionOccurred);
            Assert.Null(accessor.GetInstruction(new PlayLocation(1, 3, 1)).Variables[0].FinalValue);

            // A failed validation and an unknown command stop the run as RunFailed.
            results = Play(player => player.PlayByInstruction(new PlayLocation(1, 3, 2)));
            Assert.Equal(InstructionRunStatus.RunFailed, results.Single().RunStatus);
            results = Play(player => player.PlayScript(new PlayLocation(1, 3, 3)));
            Assert.Equal(InstructionRunStatus.RunFailed, results.Single().RunStatus);
        }

        [Fact]
        public void NavigatesExecutableLocations()
        {
            accessor.InitScript(provider.GetScript());

            // A disabled instruction is skipped both ways; the end of the script is Empty.
            Assert.Equal(new PlayLocation(1, 3, 5), navigator.GetNextExecutableInstructionPlayLocation(new PlayLocation(1, 3, 3)));
            Assert.Equal(new PlayLocation(1, 3, 3), navigator.GetPreviousExecutableInstructionPlayLocation(new PlayLocation(1, 3, 5)));
            Assert.Equal(PlayLocation.Empty, navigator.GetNextExecutableInstructionPlayLocation(new PlayLocation(1, 3, 5)));
            // Steps are sorted by index; moving by step lands on the step's first executable instruction.
            Assert.Equal(new PlayLocation(1, 2, 1), navigator.GetNextExecutableStepPlayLocation(new PlayLocation(1, 1, 4)));
            Assert.Equal(new PlayLocation(1, 1, 1), navigator.GetPreviousExecutableStepPlayLocation(new PlayLocation(1, 2, 2)));
            Assert.Equal(new PlayLocation(1, 3, 1), navigator.GetFirstExecutablePlayLocation(1, 3));
            // A resume after the paused instruction skips the disabled one that follows it.
            accessor.GetInstruction(new PlayLocation(1, 3, 3)).Uid = "paused";
            ResumePlayData resumeData = PlayerAppContext.GetInstance().ResumeData;
            PlayerAppContext.GetInstance().ResumeData = new ResumePlayData { PrevPausedInstructionUid = "paused" };
            try
            {
                Assert.Equal(new PlayLocation(1, 3, 5), navigator.GetStartingLocationInResumeMode());
            }
            finally
            {
                PlayerAppContext.GetInstance().ResumeData = resumeData;
            }

            Assert.True(navigator.IsPlayLocationPassedItsStoppingPoint(PlayMode.STEP, new PlayLocation(1, 1, 7), new PlayLocation(1, 2, 1)));
            Assert.False(navigator.IsPlayLocationPassedItsStoppingPoint(PlayMode.SECTION, new PlayLocation(1, 1, 7), new PlayLocation(1, 2, 1)));
            Assert.False(navigator.IsPlayLocationPassedItsStoppingPoint(PlayMode.SCRIPT, new PlayLocation(1, 1, 7), new PlayLocation(1, 2, 1)));
            Assert.True(navigator.IsPlayLocationPassedItsStoppingPoint(PlayMode.SCRIPT, new PlayLocation(1, 3, 5), PlayLocation.Empty));
        }

        /// <summary>
        /// Plays on a new ScriptPlayer (one run per player) and returns the instruction results once
        /// the run has completed.
        /// </summary>
        private List<InstructionRunCompletedResult> Play(Action<ScriptPlayer> play, bool preScript = false)
        {
            var player = new ScriptPlayer(runner, navigator, accessor, provider, instructionPlayer, null, new PlayerAppContextProxy(), null, new VariablesStringFormatter());
            var results = new List<InstructionRunCompletedResult>();
            var completed = new ManualResetEventSlim();
            PlayCompletedEventArgs completedArgs = null;
            player.OnInstructionRunCompleted += (sender, result) => results.Add(result);
            player.OnPlayRunCompleted += (sender, args) => { completedArgs = args; completed.Set(); };
            player.InitScript();
            if (preScript)
            {
                player.PreScript();
            }

            play(player);

            Assert.True(completed.Wait(TimeSpan.FromSeconds(20)));
            Assert.Null(completedArgs.Error);
            return results;
        }
    }
}
