/*
 * Holds one recorded web action and the DOM checks used to compare actions. Its raw browser data
 * is reached through WebEvent.RawEvent, so ZoomRatio, ScreenshotPath and the element checks depend
 * on that chain. ElementExistsIn finds this action's element, via the cyvovel-event marked node in
 * its own DOM snapshot, inside another action's snapshot. ElementByIDExistsAndVisibleIn looks up a
 * previous action's element by id in this action's snapshot and rejects it when an ancestor hides
 * it. Both parse with HtmlAgilityPack, and both return true at once when the other action's key
 * was F4.
 */
using System.Collections.Generic;
using System.Linq;

using TelraVan.Player.Commands;
using System.Drawing;
using NLog;
using TelraVan.WebRecorder.Model;
using PlayerLogic.WebPlayer.WebSelectors;

namespace TelraVan.WebRecorder.Model
{
    public class WebAction : RecordedAction
    {
        #region Fields

        public bool NavigationFlag { get; set; }
        public string UsedRule { get; set; }
        public bool IgnoreRule { get; set; }
        public bool LookupSelectValue { get; set; }
        public bool MouseScrollEvent { get; set; }
        public bool DevKey { get; set; }
        public bool StepBreak { get; set; }
        public bool ActionClose { get; set; }
        public string Evidence { get; set; }
        public string MessageId { get; set; }
        public Dictionary<string, WebActionMessageParameter> MessageParameters { get; set; }
        public string ApplicationName { get; set; }
        public bool IsApplicationChanged { get; set; }
        public WebEvent WebEvent { get; set; }
        public string RuleFileName { get; set; }
        public string Application { get; set; }
        public int? NumberInStep { get; set; }
        public bool SkipMeInStepBreakingLogics { get; set; }
        public string DomElementTagComparisonXpath { get; set; }
        public bool isOpenControlType { get; set; }
        public string sendKeys { get; set; }
        /// <summary>
        /// Unlike RawEvent and ScreenshotPath this getter has no null guard, so WebEvent and its
        /// RawEvent must be set before it is read.
        /// </summary>
        public float ZoomRatio
        {
            get { return this.RawEvent.ZoomRatio; }
        }
        public string webActionType { get; set; }
        #endregion

        #region Props

        /// <summary>
        /// Null when no WebEvent is attached.
        /// </summary>
        public WebRawEvent RawEvent
        {
            get
            {
                if (this.WebEvent == null)
                {
                    return null;
                }
                return this.WebEvent.RawEvent;
            }
        }

        public string ScreenshotPath
        {
            get
            {
                // Null when there is no raw event or no screenshot, so reading it never throws.
                return RawEvent == null || RawEvent.Screenshot == null ? null : RawEvent.Screenshot.Path;
            }
        }

        public bool IsTextAddressBarAction { get; set; }

        public bool IsReturnAddresBarAction { get; set; }

        public Bitmap ActionImage { get; set; }

        public DummyReason DummyReason { get; set; }

        public bool IsSystemMessageAction { get; set; }

        public SystemMessageType SystemMessageType { get; set; }

        public WebActionTableDetails TableDetails { get; set; }

        public bool IsWebFallback { get; set; }

        public bool IsSilverLight { get; set; }

        /// <summary>
        /// An action counts as being in a table exactly when TableDetails has been assigned.
        /// </summary>
        public bool IsActionInTable
        {
            get
            {
                return this.TableDetails != null;
            }
        }

        public bool IsNavigationAction { get; set; }

        public string InputLabel { get; set; }

        public CaptureElementIntoParameterInfo CaptureElementIntoParameterInfo { get; set; }

        public CommandTypes? Command { get; set;}

        #endregion Props

        #region Methods

        /// <summary>
        /// Null parts print as empty text, so logging a partly filled action does not throw.
        /// </summary>
        public override string ToString()
        {
            return string.Format("WebAction with UsedRule: {0}, Evidence: {1}, In Application: {2}, from WebEvent: {3}", UsedRule ?? "", Evidence ?? "", ApplicationName ?? "", WebEvent != null ? WebEvent.ToString() : "");
        }

        #endregion Methods

        #region ElementExistIn coditon
         /// <summary>
         /// Returns true when the element this action acted on is found in webAction's DOM
         /// snapshot. It returns false when webAction has no snapshot, when this action's own
         /// snapshot has no marked node, or when nothing matches. webAction and its
         /// WebEvent.RawEvent must be non-null.
         /// </summary>
         public bool ElementExistsIn(WebAction webAction)
        {
            // An F4 key press on the other action skips every DOM check and counts as found.
            if (webAction.WebEvent.RawEvent.KeyPressed == "F4")
            {
                return true;
            }

            if (webAction.RawEvent.HtmlDom != null)
            {
                var xpath = this.GetElementXPath();

                if (!string.IsNullOrEmpty(xpath))
                {
                    var html = new HtmlAgilityPack.HtmlDocument();
                    // ElementsFlags is a static HtmlAgilityPack table, so removing the form entry
                    // changes parsing for every later document in the process; after removal, form
                    // elements contain their children, so XPaths through a form can match.
                    HtmlAgilityPack.HtmlNode.ElementsFlags.Remove("form");
                    // Newlines are stripped before parsing, the same way GetElementXPath loads
                    // this action's own snapshot.
                    html.LoadHtml(WeltaRa.Text.StringUtils.RemoveNewLines(webAction.RawEvent.HtmlDom));
                    var actionRelatedNode = html.DocumentNode.SelectSingleNode(xpath);

                    if (actionRelatedNode != null)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Looks for the previous action's element by id in this action's DOM snapshot and also
        /// requires that no ancestor hides it. Returns true for an F4 key on the previous action or
        /// when the previous element has no tag name. Returns false when this snapshot is missing,
        /// the id is empty, the id is not found, or a hiding ancestor exists.
        /// </summary>
        public bool ElementByIDExistsAndVisibleIn(WebAction previousWebAction)
        {
            WebRawEvent currentWebRawEvent = RawEvent;
            if (previousWebAction.WebEvent.RawEvent.KeyPressed == "F4")
            {
                return true;
            }
            if (currentWebRawEvent.HtmlDom != null)
            {
                if(previousWebAction.WebEvent.RawEvent.DomElementTagName == null)
                {
                    return true;
                }
                var elementId = previousWebAction.WebEvent.RawEvent.DomElementId;
                var elementTagName = previousWebAction.WebEvent.RawEvent.DomElementTagName;
                
                if (!string.IsNullOrEmpty(elementId))
                {
                    #region ElementExists
                    var html = new HtmlAgilityPack.HtmlDocument();
                    HtmlAgilityPack.HtmlNode.ElementsFlags.Remove("form");
                    html.LoadHtml(WeltaRa.Text.StringUtils.RemoveNewLines(currentWebRawEvent.HtmlDom));
                   
                    // A miss here means the element is absent from this snapshot, and the
                    // visibility checks are skipped.
                    var actionRelatedNode = html.GetElementbyId(elementId);
                    if (actionRelatedNode == null)
                    {
                        return false;
                    }
                    #endregion

                    #region ElementVisible

                    // The id is placed into the XPath as a literal quoted to suit the quotes it holds.
                    var displayNoneAncestorXpath = $"//{elementTagName}[@id={XPathLiteral.Of(elementId)}]/ancestor::*[contains(@style,'display:none')]";
                    var visibilityHiddenAncestorXpath = $"//{elementTagName}[@id={XPathLiteral.Of(elementId)}]/ancestor::*[contains(@style,'visibility:hidden')]";
                    var visibleFalseAncestorXpath = $"//{elementTagName}[@id={XPathLiteral.Of(elementId)}]/ancestor::*[contains(@visible,'false')]";
                    var hiddenAttributeAncestorXpath = $"//{elementTagName}[@id={XPathLiteral.Of(elementId)}]/ancestor::*[@hidden]";

                    // Each XPath follows the ancestor axis only, so a hiding style or attribute on
                    // the element itself is not checked. The style tests are plain substring
                    // matches: style="display:none;color:red" on a parent matches, and so does
                    // visible="false".
                    HtmlAgilityPack.HtmlNode displayNoneAncestor = html.DocumentNode.SelectSingleNode(displayNoneAncestorXpath);
                    HtmlAgilityPack.HtmlNode visibilityHiddenAncestor = html.DocumentNode.SelectSingleNode(visibilityHiddenAncestorXpath);
                    HtmlAgilityPack.HtmlNode visibleFalseAncestor = html.DocumentNode.SelectSingleNode(visibleFalseAncestorXpath);
                    HtmlAgilityPack.HtmlNode hiddenAttributeAncestor = html.DocumentNode.SelectSingleNode(hiddenAttributeAncestorXpath);
                    // A single hiding ancestor is enough to report the element as not visible.
                    if (displayNoneAncestor != null || visibilityHiddenAncestor != null || visibleFalseAncestor != null || hiddenAttributeAncestor != null)
                    {
                        return false;
                    }

                    return true;
                    #endregion
                }
            }

            return false;
        }


        #endregion ElementExistIn coditon


        #region Private Methods

        private string GetElementXPath()
        {
            string xpath = null;

            if (this.RawEvent.HtmlDom != null)
            {
                var html = new HtmlAgilityPack.HtmlDocument();
                html.LoadHtml(WeltaRa.Text.StringUtils.RemoveNewLines(this.RawEvent.HtmlDom));
                HtmlAgilityPack.HtmlNode.ElementsFlags.Remove("form");
                string xpathToFindTheNodeWhichIsRelatedToCurrentAction = "//*[@" + CommonConsts.CYVOVEL_EVENT_INDICATION + "]";
                var actionRelatedNode = html.DocumentNode.SelectSingleNode(xpathToFindTheNodeWhichIsRelatedToCurrentAction);

                if (actionRelatedNode != null)
                {
                    if (!string.IsNullOrEmpty(actionRelatedNode.Id))
                    {
                        xpath = "//" + actionRelatedNode.Name + "[@id=" + XPathLiteral.Of(actionRelatedNode.Id) + "]";
                    }
                    else
                    {
                        xpath = actionRelatedNode.XPath;
                    }
                }
            }

            return xpath;
        }

        #endregion Private Methods

    }
}
