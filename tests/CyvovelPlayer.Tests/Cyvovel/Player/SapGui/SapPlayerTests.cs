using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using PlayerLogic;
using PlayerLogic.DataTypes;
using PlayerLogic.Interfaces;
using TelraVan;
using TelraVan.Player;
using TelraVan.Player.ScriptRunResult;
using Cyvovel.Player.Record;
using TelraVan.WebRecorder.Context;
using WeltaRa.Data.Enums;
using Xunit;

namespace CyvovelPlayer.Tests
{
    /// <summary>
    /// SAP playback as the Player joins it: the program's LightCore registry builds the script player
    /// and the SAP player (SapPlayerPlugin and the instruction players behind it), PlayRunner calls
    /// the plugin for each instruction of a script read from JSON, against the in-memory session of
    /// SapSessionStandIn; the save service uploads the run's results. (The plugin's PreScript, which
    /// starts ZP_RECORD with the trace file's 8.3 path, needs Windows and is not run.)
    /// </summary>
    [Collection("SapSession")]
    public class SapPlayerTests
    {
        private readonly SapSessionStandIn sap = new SapSessionStandIn(LaunchMode.PLAYER);

        [Fact]
        public void PlaysInputTableCellOperationValidationAndSystemMessage()
        {
            using (var site = new PlayerSite("u1"))
            {
                RecorderMgr.ClearInstance();
                SapSessionStandIn.Resolve<IRecorderLogic>().StartRecordFromPlayer(new List<RecordingSystemType> { RecordingSystemType.SAP });
                List<InstructionRunCompletedResult> results = PlayScript();

                Assert.Equal(5, results.Count);
                Assert.All(results, r => Assert.Equal(InstructionRunStatus.Passed, r.RunStatus));
                Assert.Equal("OR", sap.OrderType.Text);
                Assert.Equal("M-02", ((SAPFEWSELib.GuiTextField)sap.Items.GetAbsoluteRow(0).Item(0)).Text);
                Assert.Equal(new[] { "SendCommand(/00)" }, sap.Session.Calls);

                // The results go to the site with the statuses the player window gathered.
                var preSaveData = new PreSaveData { TestRunStatus = RunStatus.PASSED, ScenarioName = "Create sales order", LastExecutionPlayLocation = PlayLocation.Empty };
                preSaveData.PreSaveStepDataList.Add(new PreSaveStepData(RunStatus.PASSED, RunStatusReason.AUTOMATICALLY));
                foreach (InstructionRunCompletedResult result in results)
                {
                    preSaveData.PreSaveInstructionDataDictionary[result.CurrentPlayLocation] = new PreSaveInstructionData(result.RunStatus, RunStatusReason.AUTOMATICALLY);
                    preSaveData.InstructionDepthInContainerDictionary[result.CurrentPlayLocation] = 0;
                }
                var saveService = SapSessionStandIn.Resolve<IScriptSaveService>();
                saveService.UploadScript(saveService.CreateFinishPlaybackRequest(preSaveData));

                string upload = site.RequestOf("FinishPlaybackRequest");
                Assert.Contains("<testResult>Passed</testResult>", upload);
                Assert.Equal(5, upload.Split(new[] { "\"status\":" + (int)InstructionRunStatus.Passed + "," }, StringSplitOptions.None).Length - 1);
            }
        }

        [Fact]
        public void AnErrorMessageInTheStatusBarFailsTheSystemMessageValidation()
        {
            sap.StatusBar.MessageType = "E";
            sap.StatusBar.MessageId = "M3";
            sap.StatusBar.MessageNumber = "305";
            sap.StatusBar.Text = "Material M-02 does not exist";

            InstructionRunCompletedResult last = PlayScript().Last();

            Assert.True(last.CurrentPlayLocation.IsExpectedInstruction);
            Assert.Equal(InstructionRunStatus.Failed, last.RunStatus);
            Assert.EndsWith("Material M-02 does not exist", last.ExecutePluginResult.UserMessage);
        }

        /// <summary>
        /// Plays the whole script from its first instruction on the registry's script player, as the
        /// player initializer resolves it, and returns the instruction results. The script has no web
        /// recording, so no rules files were loaded for the web player the runner holds.
        /// </summary>
        private static List<InstructionRunCompletedResult> PlayScript()
        {
            typeof(WebRecorderContext).GetProperty("RuleFiles").SetValue(WebRecorderContext.CurrentContext, null);
            SapSessionStandIn.Resolve<IScriptProvider>().SetScript(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Cyvovel", "Player", "Data", "sap_script.json")));
            var player = SapSessionStandIn.Resolve<IScriptPlayer>();

            var results = new List<InstructionRunCompletedResult>();
            var completed = new ManualResetEventSlim();
            PlayCompletedEventArgs completedArgs = null;
            player.OnInstructionRunCompleted += (sender, result) => results.Add(result);
            player.OnPlayRunCompleted += (sender, args) => { completedArgs = args; completed.Set(); };
            player.InitScript();
            player.PlayScript(SapSessionStandIn.Resolve<IScriptNavigator>().GetFirstExecutablePlayLocation());

            Assert.True(completed.Wait(TimeSpan.FromSeconds(20)));
            Assert.Null(completedArgs.Error);
            return results;
        }
    }
}
