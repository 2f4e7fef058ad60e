/*
 * Turns a BrowserType value into a newly built IBrowserHandler through one lazily created factory
 * object. Callers read Instance, then call createBrowserHandler, which builds a fresh handler on
 * each call; UNKNOWN and unlisted values get the IE handler.
 */
using NLog;
using WeltaRa.Browser.Impl;
using WeltaRa.Data.Enums;

namespace WeltaRa.Browser
{
    public sealed class BrowserHandlerFactory
    {
        private static BrowserHandlerFactory instance;

        private BrowserHandlerFactory()
        {
        }

        static public BrowserHandlerFactory Instance
        {
            get
            {
                // Built on first read of Instance; later reads return the same object.
                if (instance == null)
                {
                    instance = new BrowserHandlerFactory();
                }
                return instance;
            }
        }

        public IBrowserHandler createBrowserHandler( BrowserType browserType)
        {
            IBrowserHandler browserHandler;
            switch (browserType)
            {
                // UNKNOWN silently shares the IE handler, with no log entry.
                case BrowserType.UNKNOWN:
                case BrowserType.IE:
                    browserHandler = new IEBrowserHandler();
                    break;
                case BrowserType.CHROME:
                    browserHandler = new ChromeBrowserHandler();
                    break;
                case BrowserType.EDGE:
                // Both Edge variants get the same handler type.
                case BrowserType.CHROMIUMEDGE:
                    browserHandler = new EdgeBrowserHandler();
                    break;
                case BrowserType.FIREFOX:
                    browserHandler = new FirefoxBrowserHandler();
                    break;
                // Reached by any value not named above, such as an integer cast to BrowserType; it
                // logs an error but still returns an IE handler, so the result is never null.
                default:
                    LogManager.GetCurrentClassLogger().Error("Unrecognized browser type: " + browserType + ". Using IE." );
                    browserHandler = new IEBrowserHandler();
                    break;
            }
            return browserHandler;
        }
    }
}
