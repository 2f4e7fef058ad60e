/*
 * UserActionsGroup holds the ordered actions that ReportGenerator turns into one report step,
 * together with the reason the step started and the screenshot expected after it. Its image
 * properties read the first and last action and give null for an empty list. BaseEventDetails is a
 * plain bag of public per-event fields: the action, event name, virtual-key code, wParam, before
 * image, time and window process details.
 */
using System;
using System.Collections.Generic;
using Cyvovel.Model;

namespace Cyvovel.UniversalDocumenter.UALogger
{
  public class UserActionsGroup
  {
    /// <summary>
    /// The constructor starts this list empty; ReportGenerator.GenerateModel reads element 0
    /// without a check, so a group passed there must hold at least one action.
    /// </summary>
    public List<AbstractUserAction> UserActions { get; set; }
    public string ProcessName { get; set; }
    public string NextGroupImageBefore { get; set; } //expected image - image before next group
    public StartStepReasonEnum StartStepReason { get; set; }

    /// <summary>
    /// Before image of the whole group is that of its first action; the after image below is that
    /// of its last.
    /// </summary>
    public string ImageBefore
    {
      get
      {
        if (UserActions.Count > 0)
          return UserActions[0].ImageBefore;
        return null;
      }
    }

    public string ImageAfter
    {
      get
      {
        if (UserActions.Count > 0)
          return UserActions[UserActions.Count - 1].ImageAfter;
        return null;
      }
    }

    /// <summary>
    /// ReportGenerator runs Path.GetFileName on nextGroupImageBefore, which returns null for null,
    /// so a null here leaves the step with no expected image.
    /// </summary>
    public UserActionsGroup(StartStepReasonEnum startStepReason, String nextGroupImageBefore)
    {
      StartStepReason = startStepReason;
      UserActions = new List<AbstractUserAction>();
      NextGroupImageBefore = nextGroupImageBefore;

    }
  }

  public class BaseEventDetails
  {
    public AbstractUserAction userAction;
    public String eventName;
    public int vkCode;
    public IntPtr wParam;
    public String imageBefore;
    public DateTime timeStamp;
    public String windowName;
    public int windowProcessId;
    public String windowProcessName;
  }
}
