/*
 * Turns a recorded action into a playable script web instruction. Convert first copies the timing
 * and text fields every action has. For web-recorder actions it then copies DOM, tab, frame, table
 * and SAP data from the web action and its raw event. Along the way it picks the action type
 * through GetAction and the selected value through CalculateSelectedValue. It then sets the fields
 * shared by all instructions, builds the variables through ConvertParams, and settles the id and
 * timeout. ConvertParams is public and can also be called on its own, without an instruction or
 * rule.
 */
using System;
using System.Collections.Generic;
using WebSocketSharp;
using TelraVan.Recorder;
using TelraVan.WebRecorder;
using TelraVan.WebRecorder.Model;
using WeltaRa.System;
using TelraVan.Player.PlayableScript;
using TelraVan.Rules;
using System.Linq;

namespace Cyvovel.Player.WebSocket.Utils
{
    class ScriptModelConverter
    {

        /// <summary>
        /// Converts the from recording action to PlayableScript action  - Serializable object
        /// </summary>
        /// <param name="recordedAction">Action.</param>
        public static PlayableScriptWebInstruction Convert(RecordedAction recordedAction)
        {
            PlayableScriptWebInstruction action = new PlayableScriptWebInstruction();
            // Every instruction is tagged with this engine name, whatever the program type.
            action.RecordedWithEngine = "Selenium";
            action.DisplayText = recordedAction.Evidence;
            // A missing step number becomes index 0.
            action.InstructionIndex = (recordedAction.NumberInStep != null ? recordedAction.NumberInStep.Value : 0);
            action.WaitTime = recordedAction.WaitTime;
            action.WaitAfterTime = recordedAction.WaitAfterTime;
            // Only web-recorder actions are cast to WebAction and given the web fields; other
            // program types keep the instruction's defaults for all of them.
            if (recordedAction.ProgramType == ProgramType.WebRecorder)
            {
                WebAction webAction = (WebAction)recordedAction;
                action.NavigationUrl = webAction.RawEvent.Url;
                action.DomElementId = webAction.RawEvent.DomElementId;
                action.DomElementText = webAction.RawEvent.DomElementText;
                action.DomElementName = webAction.RawEvent.DomElementName;
                action.DomElementTagComparisonXpath = webAction.DomElementTagComparisonXpath;
                action.DomElementXpath = webAction.RawEvent.DomElementXPath;
                action.CapturedElementXpath = webAction.RawEvent.CapturedElementXPath;
                action.CapturedElementXpathCandidates = webAction.RawEvent.CapturedElementXPathCandidates;
                action.DomBrowserHwnd = webAction.RawEvent.DomBrowserHwnd;
                action.DomElementTagName = webAction.RawEvent.DomElementTagName;
                action.DomElementHtml = webAction.RawEvent.HtmlDomElement;
                action.DomElementType = webAction.RawEvent.DomElementType;
                action.IsHidden = webAction.IgnoreRule;
                action.SelectedValue = CalculateSelectedValue(recordedAction, webAction);
                action.RuleId = webAction.UsedRule;
                action.WebFallback = webAction.IsWebFallback;
                action.RuleFileName = webAction.RuleFileName;
                action.Application = webAction.Application;
                action.ActionType = GetAction(webAction);

                // Escape covers the Escape, ArrowDown and ArrowUp keys (see GetAction), so the key
                // name itself is what gets replayed; every other type, Enter and Tab included,
                // replays the recorded SendKeys text.
                if (action.ActionType == PlayableScriptWebActionType.Escape)
                {
                    action.SendKeys = webAction.RawEvent.KeyPressed;
                }
                else
                {
                    action.SendKeys = webAction.RawEvent.SendKeys;
                }

                // A rule flagged to play as send keys turns any of the three mouse-click types
                // into SendKeys. A null Rule gives null here, which fails the == true test and
                // leaves the type unchanged.
                if ((webAction.Rule?.IsPlayAsSendKeys == true) && IsMouseClickActionType(action.ActionType))
                {
                    action.ActionType = PlayableScriptWebActionType.SendKeys;
                }

                action.WebNavigation = webAction.IsNavigationAction;
                action.BrowserType = webAction.RawEvent.BrowserType.ToString();
                action.Screenshot = webAction.RawEvent.ScreenshotBlob;
                action.RecordingTabId = webAction.WebEvent.RawEvent.TabId;
                action.IsOpenInNewTab = webAction.IsOpenInNewTab;
                action.IsSwitchTab = webAction.IsSwitchTab;
                action.IsConfirmInstruction = webAction.IsConfirmInstruction;
                action.CaptureSelectors = webAction.WebEvent.RawEvent.CaptureSelectors;
                action.TableRowData = webAction.TableRowData;
                action.TableData = webAction.TableData;
                action.ListSelectorsConfig = webAction.ListSelectorsConfig;
                // The sub type is CaptureElement for captured elements and null otherwise.
                action.SubType = (webAction.RawEvent.IsCaptureElement ? PlayableScriptInstructionSubType.CaptureElement : (PlayableScriptInstructionSubType?)null);
                action.NonPersistedRowTableIndex = webAction.NonPersistedRowTableIndex;
                action.ConfirmPageLoadByJs = webAction.Rule.ConfirmPageLoadByJs;
                action.AddedByCyvovel = webAction.AddedByCyvovel;

                // A tab id is recorded as opened only when it is non-zero, differs from the
                // recording tab, and the action is not a tab switch.
                if (webAction.WebEvent.RawEvent.OpenedTabId != 0 &&
                    webAction.WebEvent.RawEvent.OpenedTabId != webAction.WebEvent.RawEvent.TabId &&
                    !action.IsSwitchTab)
                {
                    action.RecordingOpenedTabId = webAction.WebEvent.RawEvent.OpenedTabId;
                    action.TimeoutSeconds = 35;
                }

                action.EmbeddedDocumentsList = webAction.WebEvent.RawEvent.EmbeddedDocumentsList;

                // Each frame is appended followed by the ";#;" separator, so frames a and b add
                // "a;#;b;#;" to whatever FrameList already holds.
                if (webAction.RawEvent.FrameList != null && webAction.RawEvent.FrameList.Count > 0)
                {
                    foreach (var frame in webAction.RawEvent.FrameList)
                    {
                        action.FrameList = action.FrameList + frame + ";#;";
                    }
                }

                action.FilterList = webAction.FilterList;
                action.IsRightClickAndOpenInNewTab = webAction.RawEvent.IsRightClickAndOpenInNewTab;
                action.CheckPageLoad = webAction.WebEvent.RawEvent.CheckPageLoad;
                action.ElementLocationData = webAction.RawEvent.ElementLocationData;
                action.IsNewTransaction = webAction.IsNewTransaction;
                // A null SAP transaction is stored as an empty string rather than null.
                action.SapGuiTransaction = webAction.SapGuiTransaction ?? "";
                action.SapGuiTransactionDisplay = webAction.RawEvent?.SapTcodeDisplay;
                action.SapAppType = webAction.RawEvent?.SapAppType;
            }

            // These flags are set for every instruction, web or not.
            action.UseAiPlaybackSelfHealing = true;
            action.Enabled = true;
            WebRecorder.Common.Context.RuleObject rule = null;
            if (recordedAction.ProgramType == ProgramType.WebRecorder)
            {
                rule = ((WebAction)recordedAction).Rule;
            }
            // ConvertParams runs only after DomElementText and SubType are set, because the
            // editability check reads both from the instruction.
            action.Variables = ScriptModelConverter.ConvertParams
                (recordedAction.MessageParameters, recordedAction.Evidence, action, rule);
            action.IsExecutable = true;
            // A web action that carries an OriginalUid keeps it; all other actions get a fresh
            // GUID.
            action.Uid = (recordedAction.ProgramType == ProgramType.WebRecorder && !string.IsNullOrEmpty(((WebAction)recordedAction).RawEvent.OriginalUid) ? 
                ((WebAction)recordedAction).RawEvent.OriginalUid : Guid.NewGuid().ToString());
            action.Type = PlayableScriptInstructionType.Event;
            action.ScreenshotId = Guid.NewGuid().ToString();
            action.WaitTimeMode = recordedAction.WaitTimeMode;
            action.Settings = new SystemSettings
            {
                UseAiAsRecordingFallback = recordedAction.UseAiAsRecordingFallback
            };

            // Navigation actions, and actions with no timeout (0), get 30 seconds; all others keep
            // the recorded timeout. This overwrites any timeout assigned earlier in the method.
            if (action.WebNavigation || recordedAction.TimeoutSeconds == 0)
            {
                action.TimeoutSeconds = 30;
            }
            else
            {
                action.TimeoutSeconds = recordedAction.TimeoutSeconds;
            }

            return action;
        }

        /// <summary>
        /// Returns the "selectedValue" message parameter only when it exists and either the element
        /// is a capture element or the rule asks for the parameter value. In every other case,
        /// including null parameters, it returns the DOM element text.
        /// </summary>
        private static string CalculateSelectedValue(RecordedAction recordedAction, TelraVan.WebRecorder.Model.WebAction webAction)
        {
            if (recordedAction.MessageParameters != null)
            {
                if (recordedAction.MessageParameters.Any(m => m.Key == "selectedValue"))
                {
                    if (webAction.RawEvent.IsCaptureElement || webAction.Rule.TakeSelectedValueFromMessageParameter)
                    {
                        return recordedAction.MessageParameters.First(m => m.Key == "selectedValue").Value.Value;
                    }
                }
            }
            return webAction.RawEvent.DomElementText;
        }

        /// <summary>
        /// Converts the request message params to list.
        /// </summary>
        /// <returns>The request message params to list.</returns>
        /// <param name="messageParameters">Message parameters.</param>
        /// <param name="displayText">Message parameters.</param>
        /// <param name="instruction">Optional instruction for editability check.</param>
        /// <param name="rule">Optional rule for editability check.</param>
        public static List<PlayableScriptVariable>
        ConvertParams(Dictionary<string, WebActionMessageParameter> messageParameters, string displayText, PlayableScriptWebInstruction instruction = null, WebRecorder.Common.Context.RuleObject rule = null)
        {
            // A null or empty dictionary yields an empty list; otherwise each entry makes one
            // variable, in dictionary order.
            List<PlayableScriptVariable> list = new List<PlayableScriptVariable>();
            if (messageParameters != null && messageParameters.Any())
            {
                foreach (KeyValuePair<string, WebActionMessageParameter> dictionary in messageParameters)
                {
                    WebActionMessageParameter list2 = dictionary.Value;
                    PlayableScriptVariable playableScriptVariable = new PlayableScriptVariable();
                    playableScriptVariable.Name = list2.Name;
                    playableScriptVariable.Value = list2.Value;
                    // The type comes from case-sensitive substrings of displayText, and the first
                    // match wins. "icon" gives ICON; "number", "correlation" or a parameter named
                    // Seconds gives INT; "date" gives DATE; anything else is STRING. For example,
                    // "date number" is INT, because the number test comes before the date test.
                    playableScriptVariable.Type = (displayText.Contains("icon") ? "ICON" : ((displayText.Contains("number") || displayText.Contains("correlation") || list2.Name == "Seconds") ? "INT" : (displayText.Contains("date") ? "DATE" : "STRING")));
                    // Editable is always true. IsEditable is worked out separately by
                    // InstructionEditabilityChecker; when no instruction is passed, the element
                    // text and sub type reach it as null.
                    playableScriptVariable.Editable = true;
                    playableScriptVariable.IsConfirmedExpression = false;
                    playableScriptVariable.IsEditable = InstructionEditabilityChecker.DetermineIsEditable(
                        list2.Name, list2, rule, 
                        instruction?.DomElementText, 
                        instruction?.SubType);
                    list.Add(playableScriptVariable);
                }
            }

            return list;
        }

        /// <summary>
        /// These three types are the ones that a play-as-send-keys rule converts to SendKeys in
        /// Convert.
        /// </summary>
        private static bool IsMouseClickActionType(PlayableScriptWebActionType actionType)
        {
            return actionType == PlayableScriptWebActionType.Click ||
                       actionType == PlayableScriptWebActionType.SelectRadioButtonByRightClick ||
                       actionType == PlayableScriptWebActionType.SelectCheckBoxByRightClick;
        }

        /// <summary>
        /// Conditions are tested in priority order, and SendKeys is the result when none match. Any
        /// pressed key wins over mouse data. After that come side-panel delegation, then left
        /// mouse, right mouse and mouse-with-lookup.
        /// </summary>
        private static PlayableScriptWebActionType GetAction(TelraVan.WebRecorder.Model.WebAction webAction)
        {
            PlayableScriptWebActionType actionType = PlayableScriptWebActionType.SendKeys;
            // Enter, Tab and Escape are matched by exact, case-sensitive key names; any other
            // non-empty key gives SendKeys.
            if (webAction.RawEvent.KeyPressed != null && !webAction.RawEvent.KeyPressed.IsNullOrEmpty())
            {
                if (webAction.RawEvent.KeyPressed.Equals("Return") || webAction.RawEvent.KeyPressed.Equals("Enter"))
                {
                    actionType = PlayableScriptWebActionType.Enter;
                }
                else if (webAction.RawEvent.KeyPressed.Equals("Tab"))
                {
                    actionType = PlayableScriptWebActionType.Tab;
                }
                else if (webAction.RawEvent.KeyPressed.Equals("Escape") || webAction.RawEvent.KeyPressed.Equals("ArrowDown") || webAction.RawEvent.KeyPressed.Equals("ArrowUp"))
                {
                    actionType = PlayableScriptWebActionType.Escape;
                }
                else
                {
                    actionType = PlayableScriptWebActionType.SendKeys;
                }
            }
            else if (webAction.RawEvent.SelectElementStatus == MouseClickOnSelectStatus.ExtensionSidePanelDelegation)
            {
                actionType = PlayableScriptWebActionType.ClickingOptionUsingDelegationInSidePanel;
            }
            else if (webAction.RawEvent.RawEventType.Contains("mouse:l") && !webAction.LookupSelectValue)
            {
                actionType = PlayableScriptWebActionType.Click;
            }
            else if (webAction.RawEvent.RawEventType.Contains("mouse:r") && !webAction.LookupSelectValue)
            {
                // A right click maps to SelectRadioButtonByRightClick here; GetAction never
                // produces the checkbox variant.
                actionType = PlayableScriptWebActionType.SelectRadioButtonByRightClick;
            }
            else if (webAction.RawEvent.RawEventType.Contains("mouse") && webAction.LookupSelectValue)
            {
                actionType = PlayableScriptWebActionType.ClickingOptionInSidePanel;
            }


            return actionType;
        }


    }
}
