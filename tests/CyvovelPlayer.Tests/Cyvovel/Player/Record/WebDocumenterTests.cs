using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Cyvovel.Model;
using Cyvovel.Player.IoC;
using Cyvovel.Player.Record;
using Cyvovel.Player.Record.WebDocumenter;
using Cyvovel.Player.Runner;
using PlayerLogic.Interfaces;
using TelraVan;
using TelraVan.WebRecorder;
using TelraVan.WebRecorder.Context;
using TelraVan.WebRecorder.Model;
using WeltaRa.Api.Impl;
using WeltaRa.Data.Enums;
using WeltaRa.IoC;
using Xunit;

namespace CyvovelPlayer.Tests
{
    /// <summary>
    /// The web recording of a playback (RecorderLogic starts the web documenter through RecorderMgr)
    /// takes the web recorder's steps with their screenshots: each step its activity screenshot, and
    /// the step before it the screen before the step's first typing as its expected screenshot.
    /// Typing in the tab of another page starts a new step.
    /// </summary>
    [Collection("WebRecorderContext")]
    public class WebDocumenterTests
    {
        [Fact]
        public void TypingOnTheNextPageGivesTheFirstStepItsExpectedScreenshot()
        {
            using (new PlayerSite("u1"))
            {
                LightCoreIocRegistry.Register();
                PlayerAppContext.GetInstance().PlayerInstanceGuid = Guid.NewGuid();
                WebRecorderContextFactory.CreateInstanceFromDisk(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WebRecorder", "Data"));
                GuiRunner.ActiveRunner = new GuiRunner(new GuiInitializerContext { LaunchMode = LaunchMode.PLAYER, Uid = "u1" }, null);
                RecorderMgr.ClearInstance();
                IocContainer.Container.Resolve<IRecorderLogic>().StartRecordFromPlayer(new List<RecordingSystemType> { RecordingSystemType.WEB_RECORDER });
                WebDocumenterEngine engine = RecorderMgr.getInstance().WebDocumenterEngine;

                WebRawEvent[] rawEvents = { WebRecorderTests.Click("1"), WebRecorderTests.KeyUp("4", "2"), WebRecorderTests.KeyUp("42", "3") };
                // Typing on the next page; the first key's screenshot is not saved when the second
                // key is merged into it.
                rawEvents[1].TabTitle = rawEvents[2].TabTitle = "Orders";
                foreach (WebRawEvent rawEvent in rawEvents)
                {
                    rawEvent.Screenshot = new Screenshot { Bitmap = new Bitmap(8, 8) };
                    engine.WebRecorder.PassEventOrActionToQueue(rawEvent);
                }
                RecorderMgr.getInstance().StopRecording(true);

                var screenshots = engine.GetAllStepsScreenshots();
                Assert.Equal(5, screenshots.Count);
                Assert.All(screenshots, screenshot => Assert.True(File.Exists(screenshot.Path), screenshot.Path));
            }
        }
    }
}
