/*
 * Turns a recorded web action into drawing data for highlighting it on a screenshot. The raw event
 * type selects the drawing type. Keystrokes get a rectangle computed from the screenshot image,
 * and mouse events get the click point. A supplied alternate location replaces the computed
 * position, and unsupported events or missing screenshot data give null.
 */
using EventListener.Common;
using NLog;
using Cyvovel.Model;
using TelraVan.WebRecorder.Model;
using System.Drawing;

namespace WebRecorder.Utils
{
    public class WebDrawInformationConverter {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public DrawInformation ConvertToDrawInformation(WebAction webAction, int actionIndex,
            ActionLocation alteranteActionLocation)
        {
            DrawInformation drawInfo = new DrawInformation();
            drawInfo.ActionIndex = actionIndex;
            WebRawEvent rawInformation = webAction.RawEvent;
            if (rawInformation.RawEventType == EventListenerConsts.KEYUP_STR) {
                if (rawInformation.Screenshot == null) {
                    logger.Debug("screen shot had null value for web action " + webAction);
                    return null;
                }
                Rectangle? sectionRectangle;
                // The bitmap is opened from the screenshot path only to compute the section and is
                // disposed at once.
                using (Bitmap screenshotBitmap = new Bitmap(rawInformation.Screenshot.Path)) {
                    sectionRectangle = rawInformation.GetFixedElementSectionRelativeToScreenshot(screenshotBitmap);
                }
                if (sectionRectangle.HasValue) {
                    drawInfo.Type = DrawActionType.KeyboardHighLights;
                    if (alteranteActionLocation != null) {
                        drawInfo.Location = alteranteActionLocation;
                    } else {
                        drawInfo.Location = new ActionLocation { X = sectionRectangle.Value.X, Y = sectionRectangle.Value.Y };
                    }
                    // Only keyboard highlights set width and height; mouse types leave the
                    // defaults.
                    drawInfo.Width = sectionRectangle.Value.Width;
                    drawInfo.Height = sectionRectangle.Value.Height;
                }
                else { //if there is no section to highlight (and still a keyboard rule) return null
                    return null;
                }
            } else if (rawInformation.RawEventType == EventListenerConsts.LEFT_CLICK) {
                drawInfo.Type = DrawActionType.Left_Click;
                drawInfo.IsMouseAction = true;
                if (alteranteActionLocation != null) {
                    drawInfo.Location = alteranteActionLocation;
                } else {
                    drawInfo.Location = new ActionLocation { X = rawInformation.ClickX, Y = rawInformation.ClickY };
                    // Logged only on left clicks that use the raw coordinates.
                    logger.Info("WebDrawingInformationConvertor: X=" + rawInformation.ClickX + " Y=" + rawInformation.ClickY);
                }
            }
            else if (rawInformation.RawEventType == EventListenerConsts.MOUSE_SCROLL && rawInformation.IsMouseScrollEvent) {
                drawInfo.Type = DrawActionType.Left_Click;
                drawInfo.IsMouseAction = true;
                if (alteranteActionLocation != null) {
                    drawInfo.Location = alteranteActionLocation;
                } else {
                    drawInfo.Location = new ActionLocation { X = rawInformation.ClickX, Y = rawInformation.ClickY };
                }
            }
            else if (rawInformation.RawEventType == EventListenerConsts.DOUBLE_CLICK && rawInformation.IsMouseScrollEvent)
            {
                drawInfo.Type = DrawActionType.Left_Click;
                drawInfo.IsMouseAction = true;
                if (alteranteActionLocation != null)
                {
                    drawInfo.Location = alteranteActionLocation;
                }
                else
                {
                    drawInfo.Location = new ActionLocation { X = rawInformation.ClickX, Y = rawInformation.ClickY };
                }
            }
            else if (rawInformation.RawEventType == EventListenerConsts.DOUBLE_CLICK)
            {
                drawInfo.Type = DrawActionType.Double_Click;
                drawInfo.IsMouseAction = true;
                if (alteranteActionLocation != null) {
                    drawInfo.Location = alteranteActionLocation;
                } else {
                    drawInfo.Location = new ActionLocation { X = rawInformation.ClickX, Y = rawInformation.ClickY };
                }
            }
            else if (rawInformation.RawEventType == EventListenerConsts.RIGHT_CLICK) {
                drawInfo.Type = DrawActionType.Right_Click;
                drawInfo.IsMouseAction = true;
                if (alteranteActionLocation != null) {
                    drawInfo.Location = alteranteActionLocation;
                } else {
                    drawInfo.Location = new ActionLocation { X = rawInformation.ClickX, Y = rawInformation.ClickY };
                }
            }
            else {
                // Event types not listed above produce no drawing.
                return null;
            }
            return drawInfo;
        }
    }
}
