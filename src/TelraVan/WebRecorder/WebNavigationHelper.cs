/*
 * Decides whether moving from one recorded event to the next counts as navigating to another
 * application. Each URL is cut down to scheme, host and port before comparing. When these differ,
 * the newer event's rules file can still declare the two the same application through
 * SameApplicationUrls suffixes.
 */
using TelraVan.WebRecorder.Context;
using TelraVan.WebRecorder.Model;
using System;
using System.Linq;

namespace TelraVan.WebRecorder
{
    public static class WebNavigationHelper
    {
        public static bool ShouldNavigate(WebEvent webEvent, WebEvent prevEvent)
        {
            string pageUrl = webEvent.RawEvent.Url;
            string prevEventPageUrl = prevEvent.RawEvent.Url;
            if (pageUrl == null || prevEventPageUrl == null)
            {
                return false;
            }

            RulesFile ruleFile = null;

            if (webEvent.AppDetails != null && webEvent.AppDetails.RulesFileName != null)
            {
                ruleFile = WebRecorderContext.CurrentContext.RuleFiles[webEvent.AppDetails.RulesFileName];
            }

            var actionPathUrl = new Uri(pageUrl).GetLeftPart(UriPartial.Authority);
            var currentPathUrl = new Uri(prevEventPageUrl).GetLeftPart(UriPartial.Authority);
            return (!IsSameApplication(ruleFile, actionPathUrl, currentPathUrl));
        }

        public static bool IsSameApplication(RulesFile confFile, string actionPathUrl, string currentPathUrl)
        {
            if (actionPathUrl == currentPathUrl)
            {
                return true;
            }

            ApplicationInformation appInfo = null;
            if (confFile != null)
            {
                appInfo = confFile.ApplicationInformation;
            }

            if (appInfo != null && appInfo.SameApplicationUrls != null)
            {
                foreach (var sameUrl in appInfo.SameApplicationUrls)
                {
                    if (actionPathUrl.EndsWith(sameUrl))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// True when neither the node nor any of its ancestors is an a element.
        /// </summary>
        public static bool IsNavigationTriggeredManuallyByUser(HtmlAgilityPack.HtmlNode prevActionNode)
        {
            return !prevActionNode.AncestorsAndSelf(HtmlStringHelper.ATag).Any();
        }

    }
}
