using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Cyvovel.Model;
using Cyvovel.UniversalDocumenter.UALogger;
using NLog;
using WeltaRa.Utils.Image;
using WeltaRa.Utils.win;

namespace Cyvovel.UniversalDocumenter.Common
{
    /// <summary>
    /// Keeps the raw user actions of a recording (single mouse and key actions) with the
    /// screenshot taken before each, and groups them into the report's steps.
    /// </summary>
    public class UserActionsLogger
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Folder of the raw screenshots; the report reads the base images from here.
        /// </summary>
        public static string LoadFolder { get; set; }

        /// <summary>
        /// A mouse up this close (pixels) to its mouse down is a click, farther away a drag.
        /// </summary>
        private const int DragMinDistance = 5;

        /// <summary>
        /// Windows' default double click time.
        /// </summary>
        private const int DoubleClickMilliseconds = 500;

        private readonly List<AbstractUserAction> rawActions = new List<AbstractUserAction>();
        private int imageIndex;

        public List<AbstractUserAction> RawActions
        {
            get { lock (rawActions) { return new List<AbstractUserAction>(rawActions); } }
        }

        public void Clear()
        {
            lock (rawActions)
            {
                rawActions.Clear();
            }
        }

        /// <summary>
        /// Saves the screenshot taken before the action into LoadFolder and keeps the action.
        /// </summary>
        public void LogAction(AbstractUserAction userAction, Bitmap beforeScreenshot)
        {
            string imagePath = null;
            if (beforeScreenshot != null)
            {
                imagePath = Path.Combine(LoadFolder, "Raw_" + (++imageIndex) + "." + Configuration.IMAGE_FILE_EXTENSION);
                ImageHelper.SaveImageToFile(beforeScreenshot, imagePath);
            }
            ((IRawUserAction)userAction).ImageBeforeRaw = imagePath;
            lock (rawActions)
            {
                rawActions.Add(userAction);
            }
        }

        /// <summary>
        /// Actions in windows of the black list (same process and title) or of the given processes
        /// are left out.
        /// </summary>
        public bool IsFiltered(AbstractUserAction userAction, IList<WindowInfo> windowsBlackList, IList<int> excludedProcessIds)
        {
            WindowInfo windowInfo = userAction.WindowInfo;
            if (windowInfo != null && windowsBlackList != null &&
                windowsBlackList.Any(w => w != null && w.WindowProcessName == windowInfo.WindowProcessName && w.WindowTitle == windowInfo.WindowTitle))
            {
                return true;
            }
            RawEventDetails details = (userAction as MouseUserAction)?.RawEventDetails ?? (userAction as SingleKeyUserAction)?.RawEventDetails;
            return details != null && excludedProcessIds != null && excludedProcessIds.Contains(details.ProcessId);
        }

        /// <summary>
        /// Builds the steps: a left button down and up far apart become a drag and drop, two quick
        /// clicks on one point a double click, runs of
        /// typed characters in one window become one text action, and a new step starts when the
        /// process or the window title changes, or after left-out actions. Each step's expected
        /// image is the first image of the next step.
        /// </summary>
        public List<UserActionsGroup> GetActionsGroups(IList<WindowInfo> windowsBlackList, IList<int> excludedProcessIds)
        {
            var groups = new List<UserActionsGroup>();
            UserActionsGroup currentGroup = null;
            bool prevActionFiltered = false;
            foreach (AbstractUserAction userAction in Combine(RawActions))
            {
                if (IsFiltered(userAction, windowsBlackList, excludedProcessIds))
                {
                    prevActionFiltered = true;
                    continue;
                }
                WindowInfo prevWindow = currentGroup != null ? currentGroup.UserActions[currentGroup.UserActions.Count - 1].WindowInfo : null;
                StartStepReasonEnum? reason = null;
                if (currentGroup == null || prevWindow?.WindowProcessName != userAction.WindowInfo?.WindowProcessName)
                {
                    reason = StartStepReasonEnum.NEW_PROCESS_NAME;
                }
                else if (prevActionFiltered)
                {
                    reason = StartStepReasonEnum.PREV_ACTION_WAS_FILTERED;
                }
                else if (prevWindow?.WindowTitle != userAction.WindowInfo?.WindowTitle)
                {
                    reason = StartStepReasonEnum.SCREEN_HAS_CHANGED;
                }
                if (reason != null)
                {
                    if (currentGroup != null)
                    {
                        currentGroup.NextGroupImageBefore = userAction.ImageBefore;
                    }
                    currentGroup = new UserActionsGroup(reason.Value, null);
                    currentGroup.ProcessName = userAction.WindowInfo?.WindowProcessName;
                    groups.Add(currentGroup);
                }
                currentGroup.UserActions.Add(userAction);
                prevActionFiltered = false;
            }
            logger.Info(groups.Count + " steps were built from the recorded actions");
            return groups;
        }

        private List<AbstractUserAction> Combine(List<AbstractUserAction> actions)
        {
            var result = new List<AbstractUserAction>();
            for (int i = 0; i < actions.Count; i++)
            {
                var mouseAction = actions[i] as MouseUserAction;
                var next = i + 1 < actions.Count ? actions[i + 1] as MouseUserAction : null;
                if (mouseAction != null && next != null &&
                    mouseAction.EMouseUserActionType == MouseActionTypeEnum.LeftButtonDown && next.EMouseUserActionType == MouseActionTypeEnum.LeftButtonUp)
                {
                    // Copies, so the raw actions keep their button down and up types.
                    mouseAction = (MouseUserAction)mouseAction.ShallowClone();
                    next = (MouseUserAction)next.ShallowClone();
                    if (Math.Abs(next.X - mouseAction.X) <= DragMinDistance && Math.Abs(next.Y - mouseAction.Y) <= DragMinDistance)
                    {
                        // A second click on the same point within the double click time turns the
                        // first click into a double click.
                        var prevClick = result.Count > 0 ? result[result.Count - 1] as MouseUserAction : null;
                        if (prevClick != null && prevClick.EMouseUserActionType == MouseActionTypeEnum.LeftClick &&
                            Math.Abs(prevClick.X - mouseAction.X) <= DragMinDistance && Math.Abs(prevClick.Y - mouseAction.Y) <= DragMinDistance &&
                            (mouseAction.TimeStamp - prevClick.TimeStamp).TotalMilliseconds <= DoubleClickMilliseconds)
                        {
                            prevClick.EMouseUserActionType = MouseActionTypeEnum.DoubleClick;
                        }
                        else
                        {
                            mouseAction.EMouseUserActionType = MouseActionTypeEnum.LeftClick;
                            result.Add(mouseAction);
                        }
                    }
                    else
                    {
                        mouseAction.EMouseUserActionType = MouseActionTypeEnum.Drag;
                        next.EMouseUserActionType = MouseActionTypeEnum.Drop;
                        result.Add(new DragAndDropUserAction(mouseAction, next));
                    }
                    i++;
                    continue;
                }

                var keyAction = actions[i] as SingleKeyUserAction;
                if (keyAction != null && !KeyboardUtils.IsImageMarkersSpecialKeys(keyAction.KeyCode))
                {
                    var typedKeys = new List<SingleKeyUserAction> { keyAction };
                    while (i + 1 < actions.Count && actions[i + 1] is SingleKeyUserAction &&
                           !KeyboardUtils.IsImageMarkersSpecialKeys(((SingleKeyUserAction)actions[i + 1]).KeyCode) &&
                           actions[i + 1].WindowInfo?.WindowTitle == keyAction.WindowInfo?.WindowTitle)
                    {
                        typedKeys.Add((SingleKeyUserAction)actions[++i]);
                    }
                    if (typedKeys.Count > 1)
                    {
                        result.Add(new MultipleKeysUserAction
                        {
                            OriginalActions = typedKeys,
                            Value = string.Concat(typedKeys.Select(k => k.Value)),
                            X = keyAction.X,
                            Y = keyAction.Y,
                            IsEnabled = true
                        });
                        continue;
                    }
                }
                result.Add(actions[i]);
            }
            return result;
        }
    }
}
