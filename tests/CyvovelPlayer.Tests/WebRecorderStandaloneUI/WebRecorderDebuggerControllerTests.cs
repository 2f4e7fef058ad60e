using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cyvovel.Model;
using TelraVan.WebRecorder;
using TelraVan.WebRecorder.Context;
using TelraVan.WebRecorder.Model;
using WebRecorderStandaloneUI;
using Xunit;

namespace CyvovelPlayer.Tests
{
    /// <summary>
    /// The debugger form's controller listens to the web recorder's action-in-step queue and turns each
    /// action into a grid row (its evidence with its message parameters filled in), keeping the row's
    /// screenshot and page HTML for the row's links. Starting the recorder reads the rules of the
    /// process-wide WebRecorderContext, hence the collection.
    /// </summary>
    [Collection("WebRecorderContext")]
    public class WebRecorderDebuggerControllerTests
    {
        [Fact]
        public void ActionFromTheRecordersQueue_BecomesARowWithItsScreenshotAndHtml()
        {
            WebRecorderContextFactory.CreateInstanceFromDisk(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WebRecorder", "Data"));
            var controller = new WebRecorderDebuggerController { WebRecorder = new WebRecorder.WebRecorder(new PlatformConnector.Chrome.ChromeEventHandlerHelper()) };
            var rows = new List<object[]>();
            controller.HandleNewRow += row => { lock (rows) rows.Add(row); };
            var action = new WebAction
            {
                Evidence = "Type {input} in {field}",
                MessageParameters = new Dictionary<string, WebActionMessageParameter>
                {
                    { "input", new WebActionMessageParameter("input", "alice", null) },
                    { "field", new WebActionMessageParameter("field", "User name", null) }
                },
                UsedRule = "GENERAL_17",
                WebEvent = new WebEvent
                {
                    RawEvent = new WebRawEvent
                    {
                        RawEventType = "mouse:lbuttondown",
                        HtmlDom = "<body><button id=\"save\">Save</button></body>",
                        Screenshot = new Screenshot { Path = "/tmp/Screenshot_1.png" }
                    }
                }
            };

            // The form has added its "Starting" row (grid row 0); the controller starts the recorder.
            controller.Start();
            Assert.True(controller.WebRecorder.IsRecording);
            controller.WebRecorder.ActionInStepQueue.Enqueue(new Triple<WebAction, int, string>(action, 3, "NewPage"));
            // Stops the recorder it started, once the queue has handled the action.
            controller.Stop();
            Assert.False(controller.WebRecorder.IsRecording);

            Assert.Equal(new object[] { 3, "NewPage", "Type alice in User name", "HTML", "GENERAL_17" }, rows.Single());
            Assert.Null(controller.GetScreenshot(0));
            Assert.Equal("/tmp/Screenshot_1.png", controller.GetScreenshot(1).Path);
            string htmlFile = Directory.GetFiles(controller.GetHtmlFolder(1)).Single();
            Assert.Contains("<button id=\"save\">Save</button>", File.ReadAllText(htmlFile));
            Directory.Delete(controller.GetHtmlFolder(1), true);
        }
    }
}
