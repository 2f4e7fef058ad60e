using PlatformConnector.Chrome;
using PlatformConnector.IE;
using TelraVan.WebRecorder;
using System;


namespace PlatformConnector
{
    public class WebEventHandlerFactory
    {
        private readonly SelectElementHandler selectElementHandler;
        private readonly MshtmlUtils mshtmlUtils;
        private readonly EventHandlerHelper eventHandlerHelper;
        private readonly ChromeEventHandlerHelper chromeEventHandlerHelper;

        public WebEventHandlerFactory(SelectElementHandler selectElementHandler, MshtmlUtils mshtmlUtils,
            EventHandlerHelper eventHandlerHelper, ChromeEventHandlerHelper chromeEventHandlerHelper)
        {
            this.selectElementHandler = selectElementHandler;
            this.mshtmlUtils = mshtmlUtils;
            this.eventHandlerHelper = eventHandlerHelper;
            this.chromeEventHandlerHelper = chromeEventHandlerHelper;
        }

        public IWebMouseEventHandler CreateMouseEventHandler(WebRecorderBrowserType browserType, IntPtr hwind)
        {
            IWebMouseEventHandler result=null;
            switch (browserType)
            {
                case WebRecorderBrowserType.FireFox:
                case WebRecorderBrowserType.Chrome:
                    result=new ChromeWebMouseEventHandler(selectElementHandler, eventHandlerHelper, chromeEventHandlerHelper);
                    break;
                case WebRecorderBrowserType.IE:
                    result=new IEWebMouseEventHandler(selectElementHandler, hwind, mshtmlUtils, eventHandlerHelper);
                    break;
                case WebRecorderBrowserType.Unknown:
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(browserType), browserType, null);
            }
            return result;
        }

        public IWebKeyboardEventHandler CreateKeyboardEventHandler(WebRecorderBrowserType browserType)
        {
            IWebKeyboardEventHandler result=null;
            switch (browserType)
            {
                case WebRecorderBrowserType.FireFox:
                    result=new ChromeWebKeyboardEventHandler(selectElementHandler, eventHandlerHelper, chromeEventHandlerHelper);
                    break;
                case WebRecorderBrowserType.IE:
                    result=new IEWebKeyboardEventHandler(mshtmlUtils, selectElementHandler, eventHandlerHelper);
                    break;
                case WebRecorderBrowserType.Chrome:
                    result=new ChromeWebKeyboardEventHandler(selectElementHandler, eventHandlerHelper, chromeEventHandlerHelper);
                    break;
                case WebRecorderBrowserType.Unknown:
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(browserType), browserType, null);
            }
            return result;
        }
    }
}
