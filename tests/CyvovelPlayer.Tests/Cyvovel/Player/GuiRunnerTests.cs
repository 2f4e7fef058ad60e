using System;
using Cyvovel.Player.IoC;
using Cyvovel.Player.Runner;
using LightCore;
using PlayerLogic.Interfaces;
using TelraVan;
using WeltaRa.Api.Impl;
using WeltaRa.Data.Enums;
using WeltaRa.IoC;
using Xunit;

namespace CyvovelPlayer.Tests
{
    /// <summary>
    /// A player launch handed by GuiRunner to GuiPlayerInitializer: the playback data comes from the
    /// site and the script is built from it; the run then stops at the WPF UI: the player window
    /// (IPlayerInitializer) is not registered, and Mono has no PresentationFramework for the WPF
    /// message-box events the initializer sends on the way.
    /// </summary>
    [Collection("PlayerSite")]
    public class GuiRunnerTests
    {
        private const string Script =
            "{\"Uid\":\"script-u1\",\"TestName\":\"Order entry\",\"Sections\":[{\"SectionIndex\":1,\"SectionTitle\":\"Main\",\"Steps\":["
            + "{\"StepIndex\":1,\"Activity\":[{\"type\":\"COMMAND\",\"CommandType\":\"SLEEP\",\"InstructionIndex\":1,\"Enabled\":true,"
            + "\"IsExecutable\":true,\"DisplayText\":\"Wait\",\"Variables\":[{\"Name\":\"Seconds\",\"Type\":\"INT\",\"Value\":\"0\"}]}]}]}]}";

        [Fact]
        public void PlayerLaunchDownloadsThePlaybackDataAndBuildsTheScript()
        {
            using (var site = new PlayerSite("u1"))
            {
                site.Reply("DownloadPlaybackDataRequest", "<DownloadScriptDataResponse><serverTime>1</serverTime>"
                    + "<multiplePlayerEnabled>true</multiplePlayerEnabled><RecordingTypes><RecordingSystemType>SAP</RecordingSystemType></RecordingTypes>"
                    + "<playableScript>" + Script + "</playableScript></DownloadScriptDataResponse>");
                site.Reply("DownloadUpdatedRulesRequest", "<DownloadUpdatedRulesResponse><serverTime>1</serverTime><ruleFileObjectList /></DownloadUpdatedRulesResponse>");
                LightCoreIocRegistry.Register();
                PlayerAppContext.GetInstance().PlayerInstanceGuid = Guid.NewGuid();

                var boundary = Record.Exception(() =>
                    GuiRunner.Run(new GuiInitializerContext { LaunchMode = LaunchMode.PLAYER, LaunchBy = LaunchBy.CYVOVEL, Uid = "u1" }, null));

                Assert.True(boundary is RegistrationNotFoundException && boundary.Message.Contains("CyvovelPlayer.Wpf.Interfaces.IPlayerInitializer")
                    || boundary is System.IO.FileNotFoundException && boundary.Message.Contains("PresentationFramework"), boundary?.ToString());
                Assert.Contains("<uid>u1</uid>", site.RequestOf("DownloadPlaybackDataRequest"));
                Assert.Equal("u1", GuiRunner.ActiveRunner.Context.Uid);
                var script = IocContainer.Container.Resolve<IScriptProvider>().GetScript();
                Assert.Equal("Order entry", script.TestName);
                Assert.Single(script.Sections);
            }
        }
    }
}
