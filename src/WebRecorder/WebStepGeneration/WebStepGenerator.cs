/*
 * Groups a stream of recorded web actions into steps. Process is called once per action and asks
 * GetStepClosingReason whether the action breaks the step being built. It maps that reason to a
 * handling type, then closes the pending step, appends the action, or does both. Pending actions
 * live in IncomingWebActions, finished steps go to stepQueue, and non-dummy actions are also
 * reported to actionInStepQueue with the step number they fall in and a reason string. Dummy
 * actions and exceptions take a separate path that closes the pending step and emits a one-action
 * dummy step. Calls must come in recording order, because each decision compares the new action
 * against the actions already pending.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using NLog;
using TelraVan.WebRecorder;
using TelraVan.WebRecorder.Context;
using TelraVan.WebRecorder.Model;
using WebRecorderUtils;
using System.IO;

namespace WebRecorder.WebStepGeneration
{
    public class WebStepGenerator : IWebStepGenerator
    {
        /// <summary>
        /// Compares images, both whole screenshots and element sections, for the closing rules
        /// based on images.
        /// </summary>
        private ScreenshotsManager screenshotsManager;
        private Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Actions of the step still being built, oldest first. They are the prevActions that the
        /// closing rules compare against, and they are cleared, with their images disposed, each
        /// time a regular step is emitted.
        /// </summary>
        List<WebAction> IncomingWebActions { get; set; }
        /// <summary>
        /// Each entry holds an action, the step number current when it was handled, and the closing
        /// reason as a string ("None" when the action simply joins the step).
        /// </summary>
        private WebEntityQueue<Triple<WebAction, int, string>> actionInStepQueue;
        private WebEntityQueue<WebStep> stepQueue;
        /// <summary>
        /// Starts at 1 and goes up only when a regular step is enqueued. Dummy steps and skipped or
        /// deleted steps leave it unchanged, so actions enqueued right after a close get the new
        /// number.
        /// </summary>
        private int currentStepNumber;
        private string lastGroupFieldIdInUse = string.Empty;
        private bool useNavigationFlag;
        /// <summary>
        /// Format string with two placeholders: the element's text or tag name, and the current
        /// step number.
        /// </summary>
        private const string ElementIsNotMissingMessage = "Previous HTML element, \"{0}\", in step {1} is not missing by image.";
        /// <summary>
        /// Says how the incoming action relates to the pending step: it opens a new step, it ends
        /// the pending one, it joins it, or it forms a step of its own.
        /// </summary>
        private enum ActionHandleTypeEnum
        {
            ActionStartsNewStep,
            ActionIsLastInStep,
            ActionIsPartOfStep,
            ActionIsFullStep
        }

        /// <summary>
        /// Last regular step emitted. Its trailing ignored action may be moved into the next step.
        /// </summary>
        private WebStep prevStep = null;

        /// <summary>
        /// The step counter starts at 1 and the pending list starts empty. The queues and
        /// screenshotsManager are shared with the caller.
        /// </summary>
        public WebStepGenerator(WebEntityQueue<Triple<WebAction, int, string>> actionInStepQueue
            , WebEntityQueue<WebStep> stepQueue, ScreenshotsManager screenshotsManager, bool useNavigationFlag)
        {
            IncomingWebActions = new List<WebAction>();
            this.actionInStepQueue = actionInStepQueue;
            this.stepQueue = stepQueue;
            this.screenshotsManager = screenshotsManager;
            currentStepNumber = 1;
            this.useNavigationFlag = useNavigationFlag;
        }

        /// <summary>
        /// Entry point for one recorded action. A null action is dropped. A dummy action bypasses
        /// the rules. Any exception turns the action into a mouse-move dummy step rather than
        /// propagating.
        /// </summary>
        public void Process(WebAction webAction, string currentGroupFieldIdInUse)
        {
            // Tracks whether the action reached IncomingWebActions, so the error path knows
            // whether to take it back out before closing the pending step.
            var wasWebActionSuccessfullyAdded = false;
            try
            {
                if (webAction == null)
                {
                    return;
                }

                // Dummy actions never join the pending step. The pending step is closed as it is,
                // and the action becomes its own dummy step.
                if (webAction.DummyReason != DummyReason.NONE)
                {
                    HandleDummyStepCreation(webAction, wasWebActionSuccessfullyAdded, webAction.DummyReason);
                    return;
                }

                var actionHandleType = ActionHandleTypeEnum.ActionIsPartOfStep;
                string winEventIdentifier = webAction.WebEvent.RawEvent.WinEventIdentifier;
                // Must run before the action is added, because the rules compare it against the
                // actions already pending.
                var stepClosingReason = GetStepClosingReason(webAction, IncomingWebActions, currentGroupFieldIdInUse);

                lastGroupFieldIdInUse = currentGroupFieldIdInUse;
                // Any reason not listed keeps the initial ActionIsPartOfStep.
                switch (stepClosingReason)
                {
                    case StepClosingReason.LastWindowEvent:
                    case StepClosingReason.ApplicationChange:
                    case StepClosingReason.NavigationAction:
                    case StepClosingReason.MissingSrcElement:
                    case StepClosingReason.MissingSrcElementById:
                    case StepClosingReason.TableNameChanged:
                    case StepClosingReason.ChangedFromInTableToNotInTable:
                    case StepClosingReason.ChangedFromNotInTableToInTable:
                    case StepClosingReason.ActionClose:
                    case StepClosingReason.ChangedTableRowNum:
                    case StepClosingReason.TabTitleChanged:
                    case StepClosingReason.SysMsgIsDifferentFromWebFallback:
                    case StepClosingReason.WebImageChanged:
                        actionHandleType = ActionHandleTypeEnum.ActionStartsNewStep;
                        break;
                 
                    case StepClosingReason.None:
                        actionHandleType = ActionHandleTypeEnum.ActionIsPartOfStep;
                        break;
                    case StepClosingReason.DummyStepDueToMousemove:
                    case StepClosingReason.DummyStepDueToSL2WindowOpen:
                    case StepClosingReason.DummyStepDueToChange:
                    case StepClosingReason.DummyStepDueToStop:
                    case StepClosingReason.DummyStepDueToException:
                    case StepClosingReason.NavigationEvent:
                    case StepClosingReason.MouseClickShmooOpened:
                    case StepClosingReason.ShmooAndActionStartsNewStep:
                    case StepClosingReason.SourceWindowDetailsMouseMove:
                        actionHandleType = ActionHandleTypeEnum.ActionIsFullStep;
                        break;
                    case StepClosingReason.SendYourMouseClickHandle:
                        actionHandleType = ActionHandleTypeEnum.ActionIsLastInStep;
                        break;
                }

                switch (actionHandleType)
                {
                    case ActionHandleTypeEnum.ActionStartsNewStep:
                        logger.Info(string.Format("{0} {1}: Closing Step #{2} Reason: {3} [ActionStartsNewStep]", WebRecorderConsts.WIN_EVENT_GUID, winEventIdentifier, currentStepNumber, stepClosingReason));
                        // Closes the pending step before the action is counted, so the action's
                        // triple carries the number of the step it opens.
                        GenerateStepWithFinalSetOfActions(stepClosingReason);
                        actionInStepQueue.Enqueue(new Triple<WebAction, int, string>(webAction, currentStepNumber, stepClosingReason.ToString()));
                        IncomingWebActions.Add(webAction);
                        wasWebActionSuccessfullyAdded = true;
                        break;

                    case ActionHandleTypeEnum.ActionIsPartOfStep:
                        actionInStepQueue.Enqueue(new Triple<WebAction, int, string>(webAction, currentStepNumber, StepClosingReason.None.ToString()));
                        IncomingWebActions.Add(webAction);
                        wasWebActionSuccessfullyAdded = true;
                        break;

                    // Closes the pending step, then, unless the action is an ancillary stop event,
                    // adds it alone and closes again. The result is a step made of just this
                    // action. An ignored stop event is reported to actionInStepQueue but belongs
                    // to no step.
                    case ActionHandleTypeEnum.ActionIsFullStep:
                        logger.Info(string.Format("{0} {1}: Closing Step #{2} Reason: {3} [ActionIsFullStep1]", WebRecorderConsts.WIN_EVENT_GUID, winEventIdentifier, currentStepNumber, stepClosingReason));
                        GenerateStepWithFinalSetOfActions(stepClosingReason);
                        actionInStepQueue.Enqueue(new Triple<WebAction, int, string>(webAction, currentStepNumber, stepClosingReason.ToString()));
                        // certain WinEvents like; MouseClick, SendKeys, ReturnValue, etc. do contain an ancillary MouseDown/KeyDown event 
                        // they are marked to be ignored in the step generation process (not added to the step) as they only provide us with timestamp
                        if (!webAction.WebEvent.IsStopEventNeedToBeIgnored)
                        {
                            IncomingWebActions.Add(webAction);
                            logger.Info(string.Format("{0} {1}: Closing Step #{2} Reason: {3} [ActionIsFullStep2]", WebRecorderConsts.WIN_EVENT_GUID, winEventIdentifier, currentStepNumber, stepClosingReason));
                            GenerateStepWithFinalSetOfActions(stepClosingReason);
                        }
                        wasWebActionSuccessfullyAdded = true;
                        break;
                    case ActionHandleTypeEnum.ActionIsLastInStep:
                        logger.Info(string.Format("{0} {1}: Closing Step #{2} Reason: {3} [ActionIsLastInStep]", WebRecorderConsts.WIN_EVENT_GUID, winEventIdentifier, currentStepNumber, stepClosingReason));
                        // Here the action joins the pending step first and the close follows, so
                        // the action ends the step it shares with the earlier actions.
                        actionInStepQueue.Enqueue(new Triple<WebAction, int, string>(webAction, currentStepNumber, stepClosingReason.ToString()));
                        IncomingWebActions.Add(webAction);
                        wasWebActionSuccessfullyAdded = true;
                        GenerateStepWithFinalSetOfActions(stepClosingReason);
                        break;
                    default:
                        // Only reachable if a new handling type is added without a case here.
                        throw new ArgumentOutOfRangeException(string.Format("{0} {1}: No handle for actionHandleType: {2}", WebRecorderConsts.WIN_EVENT_GUID, winEventIdentifier, actionHandleType));
                }
            }
            catch (Exception ex)
            {
                string errorMsg = "Error during step generation";
                if (webAction != null)
                {
                    errorMsg += " from action: " + webAction;
                }

                logger.ErrorException(errorMsg, ex);
                // An exception at any point is treated as a mouse-move dummy, which maps to
                // DummyStepDueToMousemove.
                HandleDummyStepCreation(webAction, wasWebActionSuccessfullyAdded, DummyReason.MOUSE_MOVE);
            }
        }

        /// <summary>
        /// First closes the pending step, then emits a one-action dummy step. The two try blocks
        /// are separate, so a failure closing the pending step still lets the dummy step be
        /// emitted. If the action was already added and is the only pending one, no close is
        /// attempted, and the action stays pending while also going into the dummy step.
        /// </summary>
        private void HandleDummyStepCreation(WebAction webAction, bool isWebActionAddedSuccessfully, DummyReason dummyReason)
        {
            var stepClosingReason = DummyReasonToStepClosingReason(dummyReason);
            try
            {
                if (!isWebActionAddedSuccessfully)
                {
                    // Nothing of this action is pending, so the pending actions are closed as they
                    // are. If none are pending, the close emits nothing.
                    GenerateStepWithFinalSetOfActions(stepClosingReason);
                }
                else if (IncomingWebActions.Count > 1)
                {
                    //Undo the adding of the dummy step to the steps in progress in order to 
                    //close the previous step (the way he was before the dummy step).
                    IncomingWebActions.Remove(IncomingWebActions.Last());
                    GenerateStepWithFinalSetOfActions(stepClosingReason);
                }
            }
            catch (Exception ex)
            {
                // On failure the pending list is cleared without disposing images. The actions
                // gathered before the dummy are dropped, and the next step starts empty.
                logger.ErrorException(string.Format("{0} {1}: Error while finishing step due to a dummy step. actions privious to the dummy step were lost.",
                    WebRecorderConsts.WIN_EVENT_GUID, webAction.WebEvent.RawEvent.WinEventIdentifier), ex);

                //Make sure the steps in progress reserved list is cleared.
                try { IncomingWebActions.Clear(); }
                catch { }
            }

            try
            {
                var dummyStep = CreateDummyStep(webAction, stepClosingReason);
                FinishCreatingDummyStep(dummyStep);
            }

            catch (Exception ex)
            {
                logger.ErrorException(string.Format("{0} {1}: Error while finishing the dummy step. dummy step will be lost.",
                    WebRecorderConsts.WIN_EVENT_GUID, webAction.WebEvent.RawEvent.WinEventIdentifier), ex);
            }
        }

        /// <summary>
        /// A dummy step holds only the triggering action and the reason mapped from its
        /// DummyReason.
        /// </summary>
        private WebStep CreateDummyStep(WebAction webAction, StepClosingReason stepClosingReason)
        {
            return new WebStep(stepClosingReason)
            {
                IsDummy = true,
                WebActions = { webAction }
            };
        }

        /// <summary>
        /// Dummy steps are enqueued directly, so they don't advance currentStepNumber and don't
        /// replace prevStep.
        /// </summary>
        private void FinishCreatingDummyStep(WebStep step)
        {
            stepQueue.Enqueue(step);
        }

        /// <summary>
        /// Called only through ClearIncomingWebActions. The disposed actions are the same objects
        /// already placed in the just-enqueued step, so their ActionImage is no longer usable after
        /// a close.
        /// </summary>
        private void DisposeStepActionImages()
        {
            foreach (var webAction in IncomingWebActions)
            {
                if (webAction.ActionImage != null)
                {
                    webAction.ActionImage.Dispose();
                }
            }
        }

        /// <summary>
        /// A navigation (NavigationEnd) event always yields NavigationEvent, which Process treats as a full step of
        /// its own. No other rule is evaluated for it.
        /// </summary>
        StepClosingReason GetStepClosingReason(WebAction currentAction, List<WebAction> prevActions, string currentGroupFieldIdInUse)
        {
            if (currentAction.WebEvent.EventType == WebEventType.NavigationEnd)
            {
                return StepClosingReason.NavigationEvent;
            }
            else
            {
                return ShouldActionCloseStep(currentAction, prevActions, currentGroupFieldIdInUse);
            }
        }

        /// <summary>
        /// Turns the pending actions into a WebStep, enqueues it, and resets state for the next
        /// step. If every pending action is ignored, if nothing is pending, or if the only pending
        /// action is a GroupField, it returns without clearing. The actions then stay pending and
        /// are carried into the following step.
        /// </summary>
        void GenerateStepWithFinalSetOfActions(StepClosingReason stepClosingReason)
        {
            //skip creation is any of the prev actions are valid (important e.g. to skip empty steps due to last window event)
            if (IsIncomingContainedNonIgnoredRule() && IsIncomingNotOnlyFieldGroup())
            {
                // If yes - remove it and do not create this specific empty step
                //    first condition   -  we are going to get a Navigation event : ONLY in a case when it is the
                //    one and only (first)event in the step.
                //    should be carefull with FIELD groups because they are also a Navigation steps
                if (ShouldDeleteStep(IncomingWebActions, stepClosingReason))
                {
                    // Taken before clearing, so the warning can name the dropped event.
                    var deletedWinEventIdentifier = IncomingWebActions.First().RawEvent.WinEventIdentifier;
                    ClearIncomingWebActions();
                    logger.Warn("Found a Navigation (Go to) event that is also a last window event, ignoring the step. WinEvent Identifier: " + deletedWinEventIdentifier);
                    return;
                }

                // Table details come from the first action when that one is ignored, otherwise
                // from the last one. Either way, only that single action decides IsStepInTable.
                var newStep = new WebStep(stepClosingReason);
                //If the creator of the step is an action in table we should init the step with specific fields
                var lastAction = IncomingWebActions.First().IgnoreRule ? IncomingWebActions.First() : IncomingWebActions.Last();

                if (lastAction.IsActionInTable)
                {
                    InitializeStepUsingActionInTable(lastAction, newStep);
                }

                //Move the last ignored node if the previos step is ignored
                //We are doing that in order for the table rules to work "onClick"
                if (prevStep != null && prevStep.LastWebAction != null && prevStep.LastWebAction.IgnoreRule)
                {
                    // The moved action goes in ahead of the pending actions. It is removed from
                    // prevStep, which has already been enqueued, so the same object is altered
                    // after the fact.
                    newStep.WebActions.Add(prevStep.LastWebAction);
                    prevStep.WebActions.RemoveAt(prevStep.WebActions.Count - 1);
                }

                newStep.WebActions.AddRange(IncomingWebActions);

                if (newStep.FirstWebAction != null)
                {
                    // Taken from the first action after the move, which may be the action carried
                    // over from the previous step.
                    newStep.BrowserTypeAndVersion = newStep.FirstWebAction.WebEvent.RawEvent.BrowserTypeAndVersion;
                }

                stepQueue.Enqueue(newStep);
                ClearIncomingWebActions();
                // Incremented after enqueueing, so the next action reported to actionInStepQueue
                // is tagged with the new step's number.
                currentStepNumber++;
                prevStep = newStep;
            }
        }

        private void ClearIncomingWebActions()
        {
            DisposeStepActionImages();
            IncomingWebActions.Clear();
        }

        /// <summary>
        /// True only for a single pending navigation action being closed by LastWindowEvent. Such a
        /// step is dropped rather than emitted.
        /// </summary>
        private bool ShouldDeleteStep(IReadOnlyCollection<WebAction> incomingWebActions, StepClosingReason stepClosingReason)
        {
            return incomingWebActions.Count == 1 && incomingWebActions.First().IsNavigationAction
                && stepClosingReason == StepClosingReason.LastWindowEvent;
        }

        /// <summary>
        /// Builds the table evidence text in one of four forms, depending on whether the table has
        /// a real name and whether row values exist. For example, an unnamed table at row 3 with
        /// values a and b gives "In table in row number 3 (with values: a, b)".
        /// </summary>
        private void InitializeStepUsingActionInTable(WebAction webActionInTable, WebStep newStep)
        {
            var currentRowValuesLine = String.Join(", ", webActionInTable.TableDetails.CurrentRowValues.ToArray());
            newStep.IsStepInTable = true;
            
            // The default name marks an unnamed table, so the evidence leaves out the quoted name.
            if (webActionInTable.TableDetails.TableNameForEvidence == WebActionTableDetailsConsts.DEFAULT_TABLE_NAME)
            {
              if (webActionInTable.TableDetails.CurrentRowValues.Count > 0)
              {
                newStep.TableEvidence = String.Format("In table in row number {0} (with values: {1})", webActionInTable.TableDetails.CurrentRowNum
                    , currentRowValuesLine);   
              } else
              {
                  newStep.TableEvidence = String.Format("In table in row number {0}", webActionInTable.TableDetails.CurrentRowNum);
              }
            }
            else
            {
              if (webActionInTable.TableDetails.CurrentRowValues.Count > 0)
              {
                  newStep.TableEvidence = String.Format("In table \"{0}\" in row number {1} (with values: {2})", webActionInTable.TableDetails.TableNameForEvidence, webActionInTable.TableDetails.CurrentRowNum
                   , currentRowValuesLine);   
              } else
              {
                  newStep.TableEvidence = String.Format("In table \"{0}\" in row number {1}", webActionInTable.TableDetails.TableNameForEvidence, webActionInTable.TableDetails.CurrentRowNum
                  );   
              }
            }
            newStep.TableId = webActionInTable.TableDetails.TableId;
            newStep.TableCurrentRowNum = webActionInTable.TableDetails.CurrentRowNum;
        }

        private bool IsIncomingContainedNonIgnoredRule()
        {
            // False on an empty list, which is how closing with nothing pending emits no step.
            return IncomingWebActions.Any(currWebAction => !currWebAction.IgnoreRule);
        }


        //This function is used in order to remove steps that contain only one action of the type "GroupField"

        private bool IsIncomingNotOnlyFieldGroup()
        {
            // Only a single-action list can be a lone field group. Any other count, including
            // zero, passes.
            if (IncomingWebActions.Count != 1)
                return true;

            // With exactly one action, the loop body runs once and decides for that action.
            foreach (var webAction in IncomingWebActions)
            {
                if (webAction.webActionType == "GroupField")
                    return false;

                return true;
            }

            return true;
        }

        /// <summary>
        /// Ordered rules in which the first match wins. Table changes are judged against the last
        /// non-ignored pending action. Navigation, tab and fallback rules use the last pending
        /// action even if it is ignored. The remaining rules depend on the new action itself or on
        /// comparing element positions and images.
        /// </summary>
        private StepClosingReason ShouldActionCloseStep(WebAction currentAction, List<WebAction> prevActions, string currentGroupFieldIdInUse)
        {
            WebAction prevAction = IncomingWebActions.LastOrDefault();
            WebAction prevExctingAction = IncomingWebActions.LastOrDefault(a => !a.IgnoreRule);

            if (prevExctingAction != null)
            {
                // Example: the pending step was outside any table and the new click is in one,
                // giving ChangedFromNotInTableToInTable. The same table in rows 2 and then 3 gives
                // ChangedTableRowNum instead.
                if (!prevExctingAction.IsActionInTable && currentAction.IsActionInTable)
                {
                    return StepClosingReason.ChangedFromNotInTableToInTable;
                }

                if (prevExctingAction.IsActionInTable && !currentAction.IsActionInTable)
                {
                    return StepClosingReason.ChangedFromInTableToNotInTable;
                }

                if (prevExctingAction.IsActionInTable && currentAction.IsActionInTable && prevExctingAction.TableDetails.TableId != currentAction.TableDetails.TableId)
                {
                    return StepClosingReason.TableNameChanged;
                }

                if (prevExctingAction.IsActionInTable && currentAction.IsActionInTable
                    && prevExctingAction.TableDetails.TableId == currentAction.TableDetails.TableId
                    && prevExctingAction.TableDetails.CurrentRowNum != currentAction.TableDetails.CurrentRowNum)
                {
                    return StepClosingReason.ChangedTableRowNum;
                }
            }

            // A pending action carrying NavigationFlag closes the step before any rule about the
            // new action is checked.
            if (prevAction != null && prevAction.NavigationFlag)
            {
                //We moved the condition to be here as we want to have 
                //a closing step reason due to navigation execuation even before setting the step number
                return StepClosingReason.NavigationAction;
            }

            if (currentAction.RawEvent.RawEventType.Equals(EventListener.Common.EventListenerConsts.LAST_WINDOW_EVENT))
            {
                return StepClosingReason.LastWindowEvent;
            }

            // System message actions get their own mapping. This decides whether they open a full
            // step or end the pending one.
            if (currentAction.IsSystemMessageAction)
            {
                return SystemMessageActionClosingReason(currentAction, prevActions);
            }

            if (currentAction.IsApplicationChanged)
            {
                return StepClosingReason.ApplicationChange;
            }
            // Along scenario we have tabs opened and moving between tabs that are on the same application
            // due to the application closing reason the tabs operation covered as one app
            // here we are adding the new closing reason for the below scenario:
            // same application, web page with click operation --> change tabs --> web page with click operation
            if (prevAction != null && currentAction.RawEvent.TabTitle != prevAction.RawEvent.TabTitle)
            {
                return StepClosingReason.TabTitleChanged;
            }
            // A switch between a web fallback action and a regular action, in either direction,
            // always breaks the step.
            if (prevAction != null && prevAction.IsWebFallback == false && currentAction.IsWebFallback == true)
            {
                return StepClosingReason.SysMsgIsDifferentFromWebFallback;
            }
            if (prevAction != null && prevAction.IsWebFallback == true && currentAction.IsWebFallback == false)
            {
                return StepClosingReason.SysMsgIsDifferentFromWebFallback;
            }

            // Two consecutive fallback actions, or two consecutive Silverlight actions, are
            // compared by picture. Fallback compares the full screenshots loaded from their files.
            // Silverlight compares the in-memory action images, and is skipped if either image is
            // missing.
            if (prevAction != null && ((prevAction.IsWebFallback == true && currentAction.IsWebFallback == true) || (prevAction.IsSilverLight == true && currentAction.IsSilverLight == true)))
            {
                if (prevAction.IsWebFallback == true)
                {
                    using (var prevStream = File.Open(prevAction.RawEvent.Screenshot.Path, FileMode.Open))
                    {
                        using (var currStream = File.Open(currentAction.RawEvent.Screenshot.Path, FileMode.Open))
                        {
                            using (Bitmap prevImage = new Bitmap(prevStream))
                            using (Bitmap currImage = new Bitmap(currStream))
                            {
                                if (!screenshotsManager.IsSimilar(prevImage, currImage, true))
                                {

                                    return StepClosingReason.WebImageChanged;
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (prevAction.ActionImage != null && currentAction.ActionImage != null)
                    {
                        if (!screenshotsManager.IsSimilar(prevAction.ActionImage, currentAction.ActionImage, true))
                        {
                            return StepClosingReason.WebImageChanged;
                        }
                    }
                }

            }

            // && binds tighter than ||, so the element check runs for a regular, non-ignored
            // action, or for any action marked ActionClose.
            if (!currentAction.IsWebFallback && !currentAction.IsSilverLight && !currentAction.IgnoreRule
              || currentAction.ActionClose)
            {
                return MissingPreviousElement(currentAction, prevActions);
            }
            return StepClosingReason.None;
        }

        /// <summary>
        /// Maps the outcome of the element check to a system-message reason. A missing element by
        /// id, or by image, turns the action into a full step. Otherwise the action ends the
        /// pending step, and that includes ActionClose or no match.
        /// </summary>
        StepClosingReason SystemMessageActionClosingReason(WebAction currentAction, List<WebAction> prevActions)
        {
            var missingPreviousElementReason = MissingPreviousElement(currentAction, prevActions);

            if (missingPreviousElementReason == StepClosingReason.MissingSrcElementById)
            {
                return StepClosingReason.ShmooAndActionStartsNewStep;
            }

            if (missingPreviousElementReason == StepClosingReason.MissingSrcElement)
            {
                return StepClosingReason.SourceWindowDetailsMouseMove;
            }

            return StepClosingReason.SendYourMouseClickHandle;
        }




        /// <summary>
        /// Reports a change in the tab title or the application display name against the previous
        /// action. A missing previous action counts as no change.
        /// </summary>
        private bool TitleChanged(WebAction currentAction, WebAction prevAction)
        {
            var currWebEvent = currentAction.WebEvent;

            if (prevAction == null)
            {
                return false;
            }

            bool tabTitleChanged = (currWebEvent.RawEvent.TabTitle != prevAction.RawEvent.TabTitle);
            bool appTitleChanged = (currWebEvent.AppDetails.AppDisplayName != prevAction.WebEvent.AppDetails.AppDisplayName);
            return tabTitleChanged || appTitleChanged;
        }

        /// <summary>
        /// Walks the pending actions from oldest to newest and skips ignored ones and those flagged
        /// SkipMeInStepBreakingLogics. The first action whose element is gone from the new action
        /// decides the reason. With no eligible pending action, the result is None, even for
        /// ActionClose.
        /// </summary>
        private StepClosingReason MissingPreviousElement(WebAction currentAction, List<WebAction> prevActions)
        {
            if (prevActions.Count > 0)
            {
                foreach (var prevAction in prevActions)
                {
                    if (prevAction.IgnoreRule || prevAction.SkipMeInStepBreakingLogics == true)
                        continue;

                    // The id check comes first and wins over ActionClose and the image check for
                    // the same previous action.
                    if (MissingAPreviousElementById(currentAction, prevAction))
                    {
                        return StepClosingReason.MissingSrcElementById;
                    }

                    var lastActionIndex = prevActions.Count - 1;
                    var lastAction = prevActions[lastActionIndex];

                    // An action marked ActionClose stops the scan at the first eligible previous
                    // action whose element is still found by id.
                    if (currentAction.ActionClose)
                    {
                        return StepClosingReason.ActionClose;
                    }

                    if (MissingAPreviousElementByImage(currentAction, prevAction))
                    {
                        if (currentAction.ActionClose)
                        {
                            return StepClosingReason.ActionClose;
                        }
                        // An image mismatch is ignored, and the scan stops with None, when the
                        // newest pending action is marked StepBreak.
                        if (prevActions.LastOrDefault().StepBreak)
                        {
                            return StepClosingReason.None;
                        }

                        return StepClosingReason.MissingSrcElement;
                    }
                }
            }
            return StepClosingReason.None;
        }

        /// <summary>
        /// Applies only when the previous element had a DOM id. An element without an id can never
        /// be missing by this test.
        /// </summary>
        private bool MissingAPreviousElementById(WebAction currentAction, WebAction prevAction)
        {

            if (!string.IsNullOrEmpty(prevAction.WebEvent.RawEvent.DomElementId) &&
                !currentAction.ElementByIDExistsAndVisibleIn(prevAction))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Cuts out the region of the current screenshot where the previous element sat, then
        /// compares it with the previous action's image. For text inputs it can also compare the
        /// control's edges. With no screenshot path, the element counts as present.
        /// </summary>
        private bool MissingAPreviousElementByImage(WebAction currentAction, WebAction previousAction)
        {
            var missingByImage = false;

            if (currentAction.ScreenshotPath != null)
            {
                using (var currentImage = new Bitmap(currentAction.ScreenshotPath))
                {
                    var prevElementSectionRelativeToScreenshot = previousAction.RawEvent.GetFixedElementSectionRelativeToScreenshot(currentImage);
                    using (var elementInCurrentScreenshot = screenshotsManager.GetScreenshotSection(currentImage, prevElementSectionRelativeToScreenshot))
                    {
                        //Compare by screenshot
                        if (previousAction.ActionImage != null && elementInCurrentScreenshot != null
                            && !screenshotsManager.IsSimilar(previousAction.ActionImage, elementInCurrentScreenshot, false))
                        {
                            missingByImage = true;
                        }

                        //Compare by text input control edges screenshot (because of a modern web app issue - instead of highlighting the web element a cursor is shown, therefore ignores by the action image comparison)
                        if (elementInCurrentScreenshot != null && IsTextInputControl(previousAction) && !missingByImage
                            && screenshotsManager.AreTextInputControlEdgesAvailable(elementInCurrentScreenshot))
                        {
                            missingByImage = !screenshotsManager.SimilarTextInputControlsEdges(previousAction.ActionImage, elementInCurrentScreenshot);
                        }
                    }
                }
            }

            //Good practice for debugging
            if (!missingByImage)
            {
                // Names the element by its text if it has one, otherwise by its tag name.
                logger.Debug(ElementIsNotMissingMessage,
                    !string.IsNullOrEmpty(previousAction.RawEvent.DomElementText) ? previousAction.RawEvent.DomElementText : previousAction.RawEvent.DomElementTagName,
                    currentStepNumber);
            }

            return missingByImage;
        }

        private bool IsTextInputControl(WebAction webAction)
        {
            try
            {
                // Lowercasing makes the tag match case-insensitive. Both "INPUT" and "textarea"
                // count.
                return webAction.WebEvent.RawEvent.DomElementTagName.ToLower().Equals("input")
                       || webAction.WebEvent.RawEvent.DomElementTagName.ToLower().Equals("textarea");
            }
            catch (NullReferenceException)
            {
                // A missing event or tag name is treated as not a text input rather than failing
                // the image check.
                return false;
            }
        }

        /// <summary>
        /// Every DummyReason has its own closing reason. Any value not listed falls back to
        /// DummyStepDueToException.
        /// </summary>
        private StepClosingReason DummyReasonToStepClosingReason(DummyReason dummyReason)
        {
            switch (dummyReason)
            {
                case DummyReason.MOUSE_MOVE:
                    return StepClosingReason.DummyStepDueToMousemove;
                case DummyReason.CHANGE:
                    return StepClosingReason.DummyStepDueToChange;
                case DummyReason.SILVER_LIGHT:
                    return StepClosingReason.DummyStepDueToSL2WindowOpen;
                case DummyReason.EXCEPTION_OCCURRED:
                    return StepClosingReason.DummyStepDueToException;
                case DummyReason.STOP:
                    return StepClosingReason.DummyStepDueToStop;
                default:
                    return StepClosingReason.DummyStepDueToException;
            }
        }
    }
}
