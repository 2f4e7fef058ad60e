/*
 * Adapts a Selenium IWebElement to the player's IElementWrapper, exposing it both typed and as an
 * untyped object. GetLocation logs the element's positions and returns the on-screen point after
 * the element is scrolled into view. It falls back to the plain page location when the driver
 * rejects that request, and to Point.Empty when the element is not a Selenium WebElement.
 */
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.Extensions;
using PlayerLogic.Interfaces.WebPlayer;
using System;
using System.Drawing;
using NLog;

namespace PlayerLogic.WebPlayer.Selenium 
{
    public class SeleniumElementWrapper : IElementWrapper
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();
        public SeleniumElementWrapper(IWebElement element)
        {
            SeleniumElement = element;
        }

        public IWebElement SeleniumElement
        {
            get;
            private set;
        }

        /// <summary>
        /// The setter casts, so assigning an object that is not an IWebElement throws
        /// InvalidCastException; null passes through unchanged.
        /// </summary>
        public object Element
        {
            get
            {
                return SeleniumElement;
            }
            set
            {
                SeleniumElement = (IWebElement) value;
            }
        }

        public System.Drawing.Point GetLocation()
        {
            // This read is outside both try blocks, so any exception it raises reaches the caller.
            logger.Info("GetLocation, SeleniumElement.Location: " + SeleniumElement.Location.ToString());
            // Becomes null when the element is some other IWebElement implementation; both return
            // paths then yield Point.Empty.
            var remoteWebElement = SeleniumElement as WebElement;

         
            try
            {
                // The inner try only guards logging: a null remoteWebElement throws
                // NullReferenceException here, which is logged and does not stop the return below.
                try
                {
                    logger.Info("GetLocation, remoteWebElement.Location: " + remoteWebElement.Location.ToString());
                    logger.Info("GetLocation, remoteWebElement.LocationOnScreenOnceScrolledIntoView: " + remoteWebElement.LocationOnScreenOnceScrolledIntoView.ToString());
                }
                catch (NullReferenceException ex)
                {
                    logger.Error(ex);
                }
                // Reading LocationOnScreenOnceScrolledIntoView scrolls the element into view as a
                // side effect before its coordinates are returned.
                return remoteWebElement?.LocationOnScreenOnceScrolledIntoView ?? System.Drawing.Point.Empty;
            }
            catch (InvalidOperationException)
            {
                return remoteWebElement?.Location ?? System.Drawing.Point.Empty; //Happen with IE driver 
            }
        }
    }
}
