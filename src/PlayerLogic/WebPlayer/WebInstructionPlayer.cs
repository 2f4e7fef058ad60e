/*
 * Plays one recorded web instruction through a browser automation integrator and returns a Passed
 * or Failed result. PlayInstruction first lines up the driver's frame with the instruction's frame
 * list, which currentFrame tracks across calls. TryPlayInstruction then either navigates, hands a
 * system message to its own player, or finds the target element and runs the recorded action on
 * it. Element lookup and execution each retry with 300 ms pauses, and a stale element during
 * execution sends control back to a fresh lookup. PlayInstruction turns exceptions from these
 * steps into a Failed result and logs them.
 */
using System.Threading;
using OpenQA.Selenium;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using WeltaRa.Data.Enums;
using WeltaRa.IoC;
using TelraVan.Player;
using TelraVan.Player.PlayableScript;
using TelraVan.WebRecorder;
using TelraVan.WebRecorder.Context;
using EvleVio.Localization;
using PlayerLogic.Interfaces.WebPlayer;
using PlayerLogic.WebPlayer.Selenium;
using WebRecorder.Common.Context;
using WebRecorder.Rules.Reader;

namespace PlayerLogic.WebPlayer
{
    /// <summary>
    /// Instances keep state: currentFrame carries over between PlayInstruction calls, so the frame
    /// switch done for one instruction depends on the frame list of the instruction played before
    /// it on the same instance.
    /// </summary>
    public class WebInstructionPlayer
    {
        #region Fields

        private readonly IWebAutomationIntegratorsRepository
            webAutomationIntegratorsRepository;

        /// <summary>
        /// Chosen once in the constructor from the player settings. setRules gives it the rules,
        /// and it is also passed into frame switching.
        /// </summary>
        private readonly IElementFinder elementFinder;
        private readonly IVariablesStringFormatter variablesStringFormatter;

        private readonly WebInstructionErrorHandler
            webInstructionErrorHandler;

        private readonly WebRecorderEventSimulator
            webRecorderEventSimulator;

        private readonly NLog.Logger logger =
                    NLog.LogManager.GetCurrentClassLogger();

        private readonly
            IWebSystemMessageInstructionPlayer
            webSystemMessageInstructionPlayer;

        private readonly
            ICaptureElementIntoParameterInstructionPlayer
            captureElementIntoParameterInstructionPlayer;

        private readonly IValidateFromCaptureElementIntoParameterInstructionPlayer
        validateFromCaptureElementIntoParameterInstructionPlayer;

        /// <summary>
        /// Frame list string of the frame the driver is currently inside. An empty string means the
        /// window's top document.
        /// </summary>
        private string currentFrame = "";

        private Dictionary<String, RuleObject> rules;
        #endregion

        #region NativeMethods

        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        public static extern int SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "ShowWindow")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        #endregion

        #region Constructor

        public WebInstructionPlayer(WebRecorderEventSimulator
            webRecorderEventSimulator,
            IWebAutomationIntegratorsRepository
                webAutomationIntegratorsRepository,
            TelraVan.Interfaces.Player.IPlayerSettingsProvider playerSettingsProvider,
            IVariablesStringFormatter variablesStringFormatter,
            WebInstructionErrorHandler webInstructionErrorHandler,
            IWebSystemMessageInstructionPlayer webSystemMessageInstructionPlayer,
            ICaptureElementIntoParameterInstructionPlayer
            captureElementIntoParameterInstructionPlayer,
            IValidateFromCaptureElementIntoParameterInstructionPlayer
            validateFromCaptureElementIntoParameterInstructionPlayer)
        {
            this.webRecorderEventSimulator = webRecorderEventSimulator;
            this.webAutomationIntegratorsRepository =
                webAutomationIntegratorsRepository;
            this.variablesStringFormatter = variablesStringFormatter;
            this.webInstructionErrorHandler = webInstructionErrorHandler;
            this.webSystemMessageInstructionPlayer =
                webSystemMessageInstructionPlayer;
            this.captureElementIntoParameterInstructionPlayer =
                captureElementIntoParameterInstructionPlayer;
            this.validateFromCaptureElementIntoParameterInstructionPlayer =
                validateFromCaptureElementIntoParameterInstructionPlayer;
			// The settings flag is read only here, so the finder choice is fixed for the life of
			// this player. Only the older finder receives the settings provider.
			if (playerSettingsProvider.GetSettings().UseSeleniumElementFinderNew)
            {
                this.elementFinder = new SeleniumElementFinderNew();
            }
            else
            {
                this.elementFinder = new SeleniumElementFinder(playerSettingsProvider);
            }
        }
        #endregion

        #region PublicMethods

        /// <summary>
        /// A non-null preFoundElement is used as the target instead of searching the page.
        /// Exceptions raised inside TryPlayInstruction become a Failed result. The frame reset
        /// above the try is not covered by it.
        /// </summary>
        public WebInstructionPlayerResult PlayInstruction(PlayableScriptWebInstruction
        webInstruction,
        IElementWrapper preFoundElement)
        {

            IWebAutomationIntegrator webAutomationIntegrator =
                webAutomationIntegratorsRepository.GetIntegrator(
                webInstruction);
				
			// the player must switch to default frame when the frame list changes
            if (!String.IsNullOrEmpty(webInstruction.FrameList) && (!webInstruction.FrameList.Equals(currentFrame)))
            {                
                // This only returns to the top document. TryPlayInstruction then switches window
                // and enters the new frame list, because frame switches are relative to the
                // current frame. For example, with currentFrame "a" and FrameList "b", the driver
                // goes back to the top and then enters "b".
                SwitchToDefaultWebDom(webInstruction, webAutomationIntegrator);
            }
            else if (String.IsNullOrEmpty(webInstruction.FrameList) && !String.IsNullOrEmpty(currentFrame))
            {
                // The instruction belongs to the top document while the driver is still inside a
                // frame, so it returns to the default content and clears the tracked frame.
                webAutomationIntegrator.SwitchToDefaultContent();
                currentFrame = "";
            }

            try
            {
                return TryPlayInstruction(webInstruction,
                webAutomationIntegrator, preFoundElement);
            }
            catch (Exception e)
            {
                logger.Error(e);
                HighlightElement(preFoundElement,false,webAutomationIntegrator);
                var errorMessage =
                    webInstructionErrorHandler.GetUncaughtExceptionMessage(
                    webInstruction, e);
                return new WebInstructionPlayerResult(
                    InstructionRunStatus.Failed, errorMessage);
            }
        }

        public void Stop()
        {
            webAutomationIntegratorsRepository.Stop();
        }

        public void setRules(Dictionary<String, RuleObject> rules)
        {
            this.rules = rules;
            this.elementFinder.SetRules(rules);
        }

        #endregion
        #region PrivateMethods

        /// <summary>
        /// Chooses a path in a fixed order: navigation, then frame switch, then system message,
        /// then find-and-execute. It makes at most 3 find-and-execute rounds. Only a
        /// StaleElementReferenceException from execution starts another round; after the third, the
        /// result is Failed with the unhandled-exception text.
        /// </summary>
        private WebInstructionPlayerResult TryPlayInstruction(
            PlayableScriptWebInstruction webInstruction,
            IWebAutomationIntegrator webAutomationIntegrator,
            IElementWrapper preFoundElement)
        {
            // Navigation returns before any frame switch or element lookup, and currentFrame is
            // reset so the next framed instruction switches again.
            if (webInstruction.WebNavigation)
            {
                currentFrame = "";
                // The URL is expanded with the instruction's variables in place, so the
                // instruction object keeps the formatted URL afterwards.
                FormatNavigationParam(webInstruction);
                webAutomationIntegrator.Navigate(webInstruction.NavigationUrl);
                return new WebInstructionPlayerResult(
                    InstructionRunStatus.Passed);
            }
            // This is the same test as in PlayInstruction, which has already reset to the top
            // document. The frame list is recorded only after the switch succeeds. If the switch
            // throws, currentFrame keeps its old value and the next instruction tries the switch
            // again.
            if (!String.IsNullOrEmpty(webInstruction.FrameList) && (!webInstruction.FrameList.Equals(currentFrame)))
            {
                SwitchWebDom(webInstruction, webAutomationIntegrator);
                currentFrame = webInstruction.FrameList;
            }
            if (webInstruction.IsSystemMessage)
            {
                // System messages are played without looking up an element. If the object is not
                // that subclass, the cast throws, and PlayInstruction turns that into a Failed
                // result.
                return ExecuteWebSystemMessageInstruction(
                    (PlayableScriptWebSystemMessageInstruction) webInstruction,
                    webAutomationIntegrator);
            }
            WebInstructionPlayerResult findElementResult;
            int count = 0;
            while (count < 3)
            {
                findElementResult = FindElement(webInstruction,
                webAutomationIntegrator, preFoundElement);
                // A failed lookup is returned at once, since FindElement already retries
                // internally.
                if (findElementResult.Status != InstructionRunStatus.Passed)
                {
                    return findElementResult;
                }
                try
                {
                    return ExecuteWebInstruction(webInstruction,
                    webAutomationIntegrator,
                    findElementResult.ElementFound);
                }
                catch (StaleElementReferenceException e)
                {
                    // A stale reference means the found element is no longer attached to the page,
                    // so the loop looks it up again after 300 ms. For example, stale errors in
                    // rounds 0, 1 and 2 leave count at 3 and end the loop.
                    logger.ErrorException(
                        "Failed to execute Web Instruction with " +
                        "StaleElementReferenceException at attempt " + count +
                        ", try find element again : ", e);
                    count++;
                    Thread.Sleep(300);
                }
            }
            return new WebInstructionPlayerResult(
                InstructionRunStatus.Failed,
                CyvovelStrings.PlayerInstructionRunUnhandledException);
        }

        private void FormatNavigationParam(PlayableScriptWebInstruction
            webInstruction)
        {
            webInstruction.NavigationUrl =
                variablesStringFormatter.FormatWithFinalValue(
                    webInstruction.NavigationUrl, webInstruction.Variables);
        }

        /// <summary>
        /// These wrappers hand the instruction to the dedicated players injected in the constructor
        /// and return their results unchanged.
        /// </summary>
        private WebInstructionPlayerResult ExecuteWebSystemMessageInstruction
            (PlayableScriptWebSystemMessageInstruction webInstruction,
            IWebAutomationIntegrator webAutomationIntegrator)
        {
            return webSystemMessageInstructionPlayer.Play(
            webInstruction, webAutomationIntegrator);
        }

        private WebInstructionPlayerResult
            ExecuteCaptureElementIntoParameterInstruction(
            PlayableScriptWebCaptureParameterFromElementInstruction
            webInstruction,
            IElementWrapper elementWrapper)
        {
            return captureElementIntoParameterInstructionPlayer.Play(
            webInstruction, elementWrapper);
        }

        private WebInstructionPlayerResult
            ExecuteValidateFromCaptureElementIntoParameterInstruction(
            PlayableScriptWebValidateAndCaptureParameterFromElementInstruction
            webInstruction,
            IElementWrapper elementWrapper)
        {
            return validateFromCaptureElementIntoParameterInstructionPlayer.
                Play(webInstruction, elementWrapper);
        }


        /// <summary>
        /// Builds one (label name, XPath) pair for each label of every system message in the rules
        /// file of the instruction's application. Each XPath is the message's match expression, a
        /// slash, then the label's extract path: "//div" and "span" give "//div/span". If the rules
        /// file has no system messages, the list is empty.
        /// </summary>
        private List<Pair<string, string>> BuildSystemMessageXpathList(PlayableScriptWebInstruction webInstruction)
        {
            List<Pair<string, string>> sysMsgLabelXpathList = new List<Pair<string, string>>();
            RulesFile appRulesFile =
                WebRecorderContext.CurrentContext.RuleFiles[
                webInstruction.Application];
            if (appRulesFile.SystemMessages == null)
            {
                return sysMsgLabelXpathList;
            }
            foreach (SystemMessages sysMsg in appRulesFile.SystemMessages)
            {
                foreach (LabelPath labelPath in sysMsg.Labels)
                {
                    sysMsgLabelXpathList.Add(new Pair<string, string>(
                        labelPath.LabelName,
                        sysMsg.XpathMatchExpression + @"/" +
                        labelPath.ExtractLabelPath));
                }
            }
            return sysMsgLabelXpathList;

        }

        /// <summary>
        /// Formats the instruction's text and selected value with its variables first, even when a
        /// pre-found element skips the search. Otherwise it asks the element finder up to 10 times,
        /// 300 ms apart. A null result and an exception both count as a failed attempt, and the
        /// tenth failure returns the not-found message.
        /// </summary>
        private WebInstructionPlayerResult FindElement(
            PlayableScriptWebInstruction webInstruction,
            IWebAutomationIntegrator webAutomationIntegrator,
            IElementWrapper preFoundElement)
        {
            IElementWrapper findElementResultElement;
            int count = 0;

            FormatVariables(webInstruction);

            // The pre-found element is returned without any lookup on the page.
            if (preFoundElement != null)
            {
                logger.Info("Find element return the preFoundElement");
                return new WebInstructionPlayerResult(InstructionRunStatus.Passed,
                    preFoundElement);
            }

            // In the worst case there are 10 finder calls plus 10 × 300 ms = 3 s of sleeping
            // before the failure is returned.
            while (count < 10)
            {
                logger.Info(
                        "Starting find element by element finder, " +
                        "at attempt: " + count);
                try
                {
                    findElementResultElement = this.elementFinder.Find(
                        webInstruction,
                        webAutomationIntegrator);

                    if (findElementResultElement != null)
                    {
                        logger.Info(
                            "Finishing find element successfully, " +
                            "at attempt:" + count);
                        return new WebInstructionPlayerResult(
                            InstructionRunStatus.Passed,
                            findElementResultElement);
                    }

                    logger.Info(
                        "Failed to find element, at attempt: " + count);
                    count++;
                    Thread.Sleep(300);
                }
                catch (Exception e)
                {
                    logger.ErrorException(
                        "Exception in find element, at attempt: " +
                        count, e);
                    count++;
                    Thread.Sleep(300);
                }

            }
            // Failed finding element
            var errorMessage =
                    webInstructionErrorHandler.GetElementNotFoundMessage(
                    webInstruction);
            return new WebInstructionPlayerResult(InstructionRunStatus.Failed,
                errorMessage);
        }

        /// <summary>
        /// Capture and validate-and-capture instructions go to their own players with no
        /// highlighting or retries. The validate-and-capture check comes first, so it wins when an
        /// instruction matches both type checks.
        /// </summary>
        private WebInstructionPlayerResult ExecuteWebInstruction(
            PlayableScriptWebInstruction webInstruction,
            IWebAutomationIntegrator webAutomationIntegrator,
            IElementWrapper elementWrapper)
        {
            int count = 0;

            if (webInstruction is
                PlayableScriptWebValidateAndCaptureParameterFromElementInstruction)
            {
                return ExecuteValidateFromCaptureElementIntoParameterInstruction(
                    (PlayableScriptWebValidateAndCaptureParameterFromElementInstruction)
                    webInstruction, elementWrapper);
            }

            if (webInstruction is
                PlayableScriptWebCaptureParameterFromElementInstruction)
            {
                return ExecuteCaptureElementIntoParameterInstruction(
                    (PlayableScriptWebCaptureParameterFromElementInstruction)
                    webInstruction, elementWrapper);
            }

            // The element is highlighted as successful before the action runs, so the highlight
            // appears even if every attempt then fails.
            HighlightElement(elementWrapper, true, webAutomationIntegrator);

            // Up to 4 attempts, 300 ms apart. Any exception other than a stale element is logged
            // and the action is tried again on the same wrapper.
            while (count < 4)
            {
                try
                {
                    Execute(webInstruction, webAutomationIntegrator,
                    elementWrapper);
                    return new WebInstructionPlayerResult(
                        InstructionRunStatus.Passed,
                        elementWrapper);
                }
                catch (StaleElementReferenceException e)
                {
                    // A stale element is not retried here; it goes up to TryPlayInstruction, which
                    // looks the element up again before the next execution.
                    throw e;
                }
                catch (Exception e)
                {
                    logger.ErrorException(
                        "Failed to execute Web Instruction at attempt " +
                        count + " : ", e);
                    count++;
                    Thread.Sleep(300);
				}
            }
            // Failed executing instruction
            return new WebInstructionPlayerResult(InstructionRunStatus.Failed,
                    CyvovelStrings.PlayerInstructionRunUnhandledException);
        }

        /// <summary>
        /// Switches the driver to the recorded browser window, then into the frames named in
        /// FrameList as split by GetFrames. The element finder is passed along for the frame
        /// switch.
        /// </summary>
        private void SwitchWebDom(PlayableScriptWebInstruction webInstruction,
            IWebAutomationIntegrator webAutomationIntegrator)
        {
            webAutomationIntegrator.SwitchToWindow(
                webInstruction.DomBrowserHwnd);

            if (!string.IsNullOrEmpty(webInstruction.FrameList))
            {
                logger.Info("before SwitchToFrame");
                webAutomationIntegrator.SwitchToFrame(
                    GetFrames(webInstruction.FrameList), webInstruction, webAutomationIntegrator, this.elementFinder);
                logger.Info("after SwitchToFrame");
            }
			
        }
		
		/// <summary>
		/// Returns the driver to the window's top document. With an empty frame list it does
		/// nothing and leaves the driver where it is.
		/// </summary>
		private void SwitchToDefaultWebDom(PlayableScriptWebInstruction webInstruction,
            IWebAutomationIntegrator webAutomationIntegrator)
        {
            if (!string.IsNullOrEmpty(webInstruction.FrameList))
            {
				webAutomationIntegrator.SwitchToDefaultContent();
			}
        }

        /// <summary>
        /// Empty entries are kept, so "a;#;;#;b" splits into "a", "" and "b".
        /// </summary>
        private string[] GetFrames(string framesList)
        {
            return framesList.Split(new [] { WebPlayerConsts.FrameListDelimiter }, StringSplitOptions.None);
        }

        private void HighlightElement(
            IElementWrapper elementWrapper,
            bool success,
            IWebAutomationIntegrator webAutomationIntegrator)
        {
            // Does nothing when either argument is null. Highlighting errors are only logged, so
            // they never change the instruction's result.
            if (webAutomationIntegrator != null &&
                elementWrapper != null)
            {
                try
                {
                    webAutomationIntegrator.HighlightElement(elementWrapper,
                    success);
                }
                catch (Exception ex)
                {
                    logger.ErrorException(
                        "Could not highlight web instruction", ex);
                }
            }
        }

        /// <summary>
        /// A password value recorded as "******" is replaced with the value stored in the element's
        /// "cyvovel-value" attribute from the recorded HTML.
        /// </summary>
        private void fixPasswordField(
            PlayableScriptWebInstruction webInstruction)
        {
            // Only password elements are handled, and only variables named "input" whose value is
            // the six-asterisk mask get replaced. Any exception, such as a failed extraction from
            // HTML without the expected attribute layout, is logged and stops the loop, leaving
            // the remaining variables as they were.
            if (webInstruction.DomElementType != null)
            {
                if (webInstruction.DomElementType == "password")
                {
                    try
                    {
                        foreach (PlayableScriptVariable
                        variable in webInstruction.Variables)
                        {
                            if (variable.Name != null && variable.Name == "input" &&
                                variable.Value == "******")
                            {
                                variable.Value =
                                    extractCyvovelValue(
                                        webInstruction.DomElementHtml);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        logger.Error("Failed getting the password from the"+
                            " instruction domElementHtml", e);
                    }
                }
            }
        }

        /// <summary>
        /// Finds the value purely by position: the text starting after the opening quote and ending
        /// before the closing quote, which is taken to be the character just before the next space,
        /// or before the next '&gt;' when no space follows.
        /// </summary>
        private String extractCyvovelValue(String htmlElementString)
        {
            // 15 skips "cyvovel-value=" and the opening quote; when the attribute is missing, IndexOf
            // returns -1 and the start becomes 14.
            int startIndex = htmlElementString.IndexOf("cyvovel-value") + 15;
            int endIndex = (htmlElementString.IndexOf(" ", startIndex) - 1);
            // IndexOf returned -1 for the space, so -1 - 1 = -2 means no space follows the value.
            // The value then ends one character before '>'. For example, 'cyvovel-value="abc">'
            // has '>' at 19, so endIndex is 18 and the result is "abc".
            if (endIndex == -2)
            {
                endIndex = htmlElementString.IndexOf(">", startIndex) - 1;
            }
            // With these offsets, e.g. 'cyvovel-value="abc" x' gives 'abc'; the caller's catch
            // handles an ArgumentOutOfRangeException.
            return htmlElementString.Substring(startIndex,
                endIndex - startIndex);
        }

        /// <summary>
        /// Resolves a new action executor from the IoC container for this element and instruction.
        /// It then brings the driver window to the front at 100% zoom, runs the action matching
        /// ActionType and gives focus back to the window that had it. Action types with no case do
        /// nothing, and the caller still reports Passed.
        /// </summary>
        private void Execute(PlayableScriptWebInstruction webInstruction,
            IWebAutomationIntegrator webAutomationIntegrator,
            IElementWrapper elementWrapper)
        {
            var webActionExecutor =
                IocContainer.Container.Resolve<WebActionExecutor>(
                    webAutomationIntegrator, elementWrapper, webInstruction,
                    this.webRecorderEventSimulator);
            IntPtr prevHandle = webAutomationIntegrator.FocusOnWebDriverWindowAndSetZoomTo100();

            switch (webInstruction.ActionType)
            {
                case PlayableScriptWebActionType.KEY:
                    webActionExecutor.EnterValue();
                    break;
                case PlayableScriptWebActionType.SPECIAL_KEY:
                    // The key comes from DomElementText, which FindElement has already expanded
                    // with variables.
                    webActionExecutor.PressKey(webInstruction.DomElementText);
                    break;
                case PlayableScriptWebActionType.CLICK:
                    webActionExecutor.ClickElement(webInstruction);
                    break;
                case PlayableScriptWebActionType.SELECT:
                    webActionExecutor.SelectElement(
                        webInstruction.SelectedValue);
                    break;
                // Clicks only when there are no nested instructions and the executor reports that
                // the previous instruction sent no keys. Otherwise the instruction passes without
                // any action.
                case PlayableScriptWebActionType.AutoValidation:
                    // hidden instructions won't contain nested instructions
                    if (webInstruction.InstructionsSet.Count == 0 && !webActionExecutor.didLastInstructionHaveSendKeys())
                        webActionExecutor.ClickElement(webInstruction);
                    break;
            }
            if (prevHandle != IntPtr.Zero) //safety check, that we founded a instance of the original web driver
            {
                webAutomationIntegrator.SetFocusToHwnd(prevHandle);
            }
        }

        /// <summary>
        /// The password fix runs first, so a masked value is replaced before DomElementText is
        /// formatted. Only the element text uses the instruction's date format.
        /// </summary>
        private void FormatVariables(
            PlayableScriptWebInstruction webInstruction)
        {
            fixPasswordField(webInstruction);
            webInstruction.DomElementText =
                variablesStringFormatter.FormatWithFinalValue(
                    webInstruction.DomElementText, webInstruction.Variables,
                    webInstruction.DateFormat);
            webInstruction.SelectedValue =
                variablesStringFormatter.FormatWithFinalValue(
                    webInstruction.SelectedValue, webInstruction.Variables);
        }
        #endregion
    }
}
