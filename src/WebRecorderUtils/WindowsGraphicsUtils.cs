/*
 * Converts window and element rectangles from desktop-wide coordinates into coordinates relative
 * to one monitor or to a window's screenshot. GetElementSectionRelativeToScreenshot reads the
 * window bounds through GetWindowRect and the monitor through Screen.FromHandle. It makes the
 * element position relative to the window, then shifts it by however far the window hangs past the
 * monitor's top or left edge. BuildRectangleRelativeToActiveScreen clips a window rectangle to its
 * monitor and scales its size by a zoom ratio. The methods keep no state apart from the logger.
 */
using NLog;
using TelraVan.WebRecorder;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace WebRecorderUtils
{
    public static class WindowsGraphicsUtils
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Subtracts the monitor's left edge; for example, x 2000 on a monitor starting at 1920
        /// gives 80. With no monitor, x is returned unchanged.
        /// </summary>
        public static int RelativeToScreenX(Screen activeScreen, int x)
        {
            if(activeScreen == null)
            {
                logger.Warn("Active screen is null");
                return x;
            }
            return x - activeScreen.Bounds.X;
        }

        public static int RelativeToScreenY(Screen activeScreen, int y)
        {
            if (activeScreen == null)
            {
                logger.Warn("Active screen is null");
                return y;
            }

            return y - activeScreen.Bounds.Y;
        }


        /// <summary>
        /// Clips a copy of the window rectangle to the monitor in monitor-relative coordinates,
        /// then divides only its size by the zoom ratio and truncates the result.
        /// </summary>
        public static Rectangle BuildRectangleRelativeToActiveScreen(Screen activeScreen, Rectangle windowRect, float windowsZoomRatio)
        {

            // Example: monitor (1920,0,1920,1080), window (1900,100,400,300), ratio 1.25. The left
            // edge is -20, so X becomes 0 and Width 380; Y stays 100; the final size is 304 by
            // 240.
            Rectangle r = new Rectangle() { Height = windowRect.Height, Width = windowRect.Width, X = windowRect.X, Y = windowRect.Y };
            int tmpLeft = WindowsGraphicsUtils.RelativeToScreenX(activeScreen, r.X); 
            int tmpTop = WindowsGraphicsUtils.RelativeToScreenY(activeScreen, r.Y); 
            int tmpRight = tmpLeft + r.Width;
            int tmpBottom = tmpTop + r.Height;
            // cutting the window if it is beyond the boundries
            if (tmpLeft < 0)
            {
                LogOutOfBounds(r.Left, "left");
                r.X = 0;
                // The part left of the monitor is dropped, so the width becomes the relative right
                // edge.
                r.Width = tmpRight;
            }
            else
            {
                r.X = tmpLeft;
            }

            if (tmpRight > activeScreen.Bounds.Width)
            {
                LogOutOfBounds(tmpRight, "right");
                // Subtracts only the overflow, so a window spilling over both sides ends up
                // exactly as wide as the monitor.
                r.Width -= (tmpRight - activeScreen.Bounds.Width);
            }
            if (tmpTop < 0)
            {
                LogOutOfBounds(r.Top, "top");
                r.Y = 0;
                r.Height = tmpBottom;
            }
            else
            {
                r.Y = tmpTop;
            }

            if (tmpBottom > activeScreen.Bounds.Height)
            {
                LogOutOfBounds(tmpBottom, "bottom");
                r.Height -= (tmpBottom - activeScreen.Bounds.Height);
            }

            // X and Y are not scaled, only width and height.
            r.Width = (int)(r.Width / windowsZoomRatio);
            r.Height = (int)(r.Height / windowsZoomRatio);


            return r;
        }

        /// <summary>
        /// Logs that the window rectangle is beyond the boundries of its active screen
        /// relative to the given direction
        /// </summary>
        /// <param name="direction"></param>
        /// <param name="directionText"></param>
        private static void LogOutOfBounds(int direction, string directionText)
        {
            logger.Info(string.Format("Window rectangle is out of the {0} side of the active screen. Window {0} relative to the screen is: {1}. Cuting the window rectangle.", directionText, direction));
        }

        public static Rectangle GetElementSectionRelativeToScreenshot(Rectangle elementBorderRelativeToAllScreens, IntPtr hwnd, bool shouldCutAppScreenshot)
        {
            Rectangle winRectangle = GetWindowRectangle(hwnd);

            // The monitor that holds the largest part of the window.
            Screen activeScreen = Screen.FromHandle(hwnd);

            return GetElementSectionRelativeToWindowRectangle(elementBorderRelativeToAllScreens, winRectangle, activeScreen, shouldCutAppScreenshot);
        }

        /// <summary>
        /// Returns the section of the given element relative to its window rectangle,
        /// with its position set to elementBorderRelativeToAllScreens.X - winRectangle.X and
        /// elementBorderRelativeToAllScreens.Y - winRectangle.Y, keeping the element's width and height
        /// </summary>
        private static Rectangle GetElementSectionRelativeToWindowRectangle(Rectangle elementBorderRelativeToAllScreens, Rectangle? winRectangle, Screen activeScreen, bool shouldCutAppScreenshot)
        {
            if (winRectangle != null)
            {
                int pointXRelativeToWindow
                    = elementBorderRelativeToAllScreens.X - ((Rectangle)winRectangle).X;
                int pointYRelativeToWindow
                    = elementBorderRelativeToAllScreens.Y - ((Rectangle)winRectangle).Y;

                // Shifts the window-relative point by any negative monitor offset of the window,
                // matching a screenshot cut at the monitor edge.
                POINT fixedPointIfOutOfBounds = GetFixedPointIfOutOfBounds(winRectangle: ((Rectangle)winRectangle), activeScreen: activeScreen,
                    originalPoint: new POINT(pointXRelativeToWindow, pointYRelativeToWindow),
                    shouldCutAppScreenshot: shouldCutAppScreenshot);

                elementBorderRelativeToAllScreens =
                new Rectangle(fixedPointIfOutOfBounds.x,
                fixedPointIfOutOfBounds.y, //fixing position relative to app screenshot
                elementBorderRelativeToAllScreens.Width,
                elementBorderRelativeToAllScreens.Height);
            }
            else //insane case: window that does not exists, return an empty rectangle
            {
                return new Rectangle();
            }
            return elementBorderRelativeToAllScreens;
        }

        /// <summary>
        /// Returns a POINT that adjusts the given point if its window is out of bounds, comparing it to its active screen 
        /// </summary>
        public static POINT GetFixedPointIfOutOfBounds(Rectangle winRectangle, Screen activeScreen, POINT originalPoint, bool shouldCutAppScreenshot)
        {
            // Returned as given when shouldCutAppScreenshot is false or the window starts inside
            // the monitor.
            POINT toReturn = originalPoint;
            if(shouldCutAppScreenshot)
            {
                // These are the window's own top-left corner relative to the monitor, not the
                // point's position.
                int pointXRelativeToScreen = WindowsGraphicsUtils.RelativeToScreenX(activeScreen, winRectangle.X);
                int pointYRelativeToScreen = WindowsGraphicsUtils.RelativeToScreenY(activeScreen, winRectangle.Y);

                if (pointXRelativeToScreen < 0)
                {
                    // Adding a negative offset moves the point left; for example, a window at 1900
                    // on a monitor at 1920 turns point x 50 into 30, which lines up with X 0 of
                    // the clipped rectangle.
                    toReturn.x += pointXRelativeToScreen;
                }

                if (pointYRelativeToScreen < 0)
                {
                    toReturn.y += pointYRelativeToScreen;
                }
            }

            return toReturn;

        }



        /// <summary>
        /// Returns the rectangle corresponding to the window and given handle param.
        /// </summary>
        public static Rectangle GetWindowRectangle(IntPtr hwnd)
        {
            ExternalImports.RECT winRectangle;
            // Win32 GetWindowRect reports the window bounds in screen coordinates.
            ExternalImports.GetWindowRect(hwnd, out winRectangle);
            return new Rectangle(winRectangle.left,
                winRectangle.top,
                winRectangle.width,
                winRectangle.height);
        }
    }
}
