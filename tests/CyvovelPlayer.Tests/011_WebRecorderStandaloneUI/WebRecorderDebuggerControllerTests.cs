using System.IO;
using System.Linq;
using Cyvovel.Model;
using TelraVan.WebRecorder;
using TelraVan.WebRecorder.Model;
using WebRecorderStandaloneUI;
using Xunit;

namespace CyvovelPlayer.Tests
{
    /// <summary>
    /// The debugger form's controller turns each action the web recorder put into a step into a grid
    /// row, and keeps the row's screenshot and page HTML for the row's links.
    /// </summary>
    public class WebRecorderDebuggerControllerTests
    {
        [Fact]
        public void HandleNewAction_RaisesRowAndKeepsItsScreenshotAndHtml()
        {
            var controller = new WebRecorderDebuggerController();
            object[] row = null;
            controller.HandleNewRow += r => row = r;
            var action = new WebAction
            {
                Evidence = "Click on \"Save\"",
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

            controller.HandleNewAction(new Triple<WebAction, int, string>(action, 3, "NewPage"));

            Assert.Equal(new object[] { 3, "NewPage", "Click on \"Save\"", "HTML", "GENERAL_17" }, row);
            Assert.Equal("/tmp/Screenshot_1.png", controller.GetScreenshot(0).Path);
            string htmlFile = Directory.GetFiles(controller.GetHtmlFolder(0)).Single();
            Assert.Contains("<button id=\"save\">Save</button>", File.ReadAllText(htmlFile));
            Directory.Delete(controller.GetHtmlFolder(0), true);

            // Rows the form adds itself ("Stop Listening") have no action behind them.
            controller.FinishStopping();
            Assert.Null(controller.GetScreenshot(1));
            Assert.Equal("", controller.GetHtmlFolder(1));
        }
    }
}
