using System.Drawing;
using PlatformConnector;
using TelraVan.WebRecorder;
using TelraVan.WebRecorder.Model;
using Xunit;

namespace CyvovelPlayer.Tests
{
    /// <summary>
    /// Clicks on a select element: the click that opens it is recorded, the click on one of its
    /// options (outside the select's rectangle) is replaced by the select's chosen value, and the
    /// next click on the select opens it again.
    /// </summary>
    public class SelectElementStateTests
    {
        [Fact]
        public void ClickOnSelect_ThenOnOption_RecordsOpenThenChosenValue()
        {
            var selectHandler = new SelectElementHandler(null, null);
            var helper = new EventHandlerHelper();
            var selectRect = new Rectangle(100, 50, 80, 20);
            WebRawEvent chosen = new WebRawEvent { RawEventType = "mouse:lbuttondown", SelectElementStatus = MouseClickOnSelectStatus.SelectClick_ContinueTypingState };
            int chosenRequests = 0;

            var open = helper.HandleSelectElementState(selectHandler, Click(selectRect), "Red", new POINT(110, 55), new Point(110, 55), (System.IntPtr)7,
                () => { chosenRequests++; return chosen; });
            Assert.Equal(MouseClickOnSelectStatus.SelectClick_ChangeState, Assert.Single(open).SelectElementStatus);

            // The option list lies below the select, outside its rectangle.
            var option = helper.HandleSelectElementState(selectHandler, Click(selectRect), "Red", new POINT(110, 95), new Point(110, 95), (System.IntPtr)7,
                () => { chosenRequests++; selectHandler.PrevRawEvent = chosen; return chosen; });
            Assert.Same(chosen, Assert.Single(option));
            Assert.Equal(1, chosenRequests);

            var reopen = helper.HandleSelectElementState(selectHandler, Click(selectRect), "Green", new POINT(110, 55), new Point(110, 55), (System.IntPtr)7,
                () => { chosenRequests++; return chosen; });
            Assert.Equal(MouseClickOnSelectStatus.SelectClick_ChangeState, Assert.Single(reopen).SelectElementStatus);
            Assert.Equal(1, chosenRequests);
        }

        private static WebRawEvent Click(Rectangle elementSection)
        {
            return new WebRawEvent { RawEventType = "mouse:lbuttondown", DomElementTagName = "SELECT", ElementSectionRelativeToScreenshot = elementSection };
        }
    }
}
