/*
 * Finds which configured application a web event belongs to. It tries each match criterion from
 * the current recorder context in turn. When none matches, it falls back to a name taken from the
 * tab title or the browser type.
 */
using System;
using TelraVan.WebRecorder;
using TelraVan.WebRecorder.Context;
using TelraVan.WebRecorder.Model;

namespace WebRecorder.Utils
{
	public class ApplicationMatcher : IApplicationMatcher
	{
		private const String DefaultAppDisplayName = "Unrecognized Browser";
		private const String IeAppDisplayName = "Internet Explorer";
		private const String ChromeAppDisplayName = "Google Chrome";
		private const String EdgeAppDisplayName = "Microsoft Edge";

		public ApplicationDetails MatchApplication(WebEvent webEvent)
		{
			ApplicationDetails appDetails = null;
			String appName = null;

			// A null or empty title gives an empty description; otherwise the portal suffix is
			// removed from the title.
			String appDescription = String.IsNullOrEmpty(webEvent.RawEvent.TabTitle) ? "" : webEvent.RawEvent.TabTitle.Replace("- SAP NetWeaver Portal", "");

			String rulesFileName = null;
			// The first criterion that matches wins, so the order of the context's list decides
			// between overlapping criteria.
			foreach(ApplicationMatchCriteria amc in WebRecorderContext.CurrentContext.ApplicationMatchCriteriaList) {
				if (amc.ApplicationMatched(webEvent, ref appName, ref rulesFileName)) {
					appDetails = new ApplicationDetails() { ApplicationDescription = appDescription, ApplicationName = appName, RulesFileName = rulesFileName };
					break;
				}
			}
			// The fallback carries no description and no rules file name; SystemMessagesUtils then
			// reads the rules from "FIORI_RULES".
			if (appDetails == null)	// No match was found
			{
				appName = String.IsNullOrEmpty(webEvent.RawEvent.TabTitle) ? GetDefaultTabTitle(webEvent.RawEvent) : webEvent.RawEvent.TabTitle;
				appDetails = new ApplicationDetails() { ApplicationName = appName };
			}
			return appDetails;
		}

		private string GetDefaultTabTitle(WebRawEvent rawEvent)
		{
			switch (rawEvent.BrowserType)
			{
				case WebRecorderBrowserType.Chrome:
					return ChromeAppDisplayName;
				case WebRecorderBrowserType.Edge:
					return EdgeAppDisplayName;
				case WebRecorderBrowserType.IE:
					return IeAppDisplayName;
				default:
					return DefaultAppDisplayName;
			}
		}
	}
}
