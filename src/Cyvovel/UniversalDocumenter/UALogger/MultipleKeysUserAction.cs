/*
 * Stands for one run of typed text built from several single-key actions. Its before image, time
 * stamp and window come from the first original action and its caret position from the last; the
 * setters for these discard their value. Every one of these getters indexes OriginalActions, so
 * the list must be non-null and non-empty before any of them is read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Cyvovel.UniversalDocumenter.UALogger
{
  [Serializable]
  public class MultipleKeysUserAction : AbstractKeyboardUserAction
  {
    public List<SingleKeyUserAction> OriginalActions { get; set; }

    public override string ImageBefore
    {
      get
      {
        return OriginalActions[0].ImageBefore;
      }
    }
    
    public override string ImageAfter
    {
      get
      {
        return OriginalActions[OriginalActions.Count-1].ImageBefore;
      }
    }

    public override Point? CurretPosition
    {
      get { return OriginalActions[OriginalActions.Count - 1].CurretPosition; }
      set { }
    }
    public override DateTime TimeStamp
    {
      get { return OriginalActions[0].TimeStamp; }
      set { }
    }

    public override WeltaRa.Utils.win.WindowInfo WindowInfo
    {
      get { return OriginalActions[0].WindowInfo; }
      set { }
    }

    protected override String SpecificToString()
    {
      // List.ToString gives the list's type name, not its elements.
      return $"{nameof(OriginalActions)}={OriginalActions?.ToString()}";
    }
  }
}
