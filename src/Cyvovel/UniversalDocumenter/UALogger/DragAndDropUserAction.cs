/*
 * Joins a drag and a drop mouse action into one action. Its position, time stamp, window and
 * before image come from the drag half, and its after image from the drop half. The X, Y and
 * TimeStamp setters throw and the WindowInfo setter discards its value, so these values can only
 * change through the wrapped actions. ReportGenerator turns it into a DragAndDropAction with both
 * halves converted.
 */
using System;
using System.Security.Cryptography;
using System.Windows.Forms;
using WeltaRa.Utils.win;

namespace Cyvovel.UniversalDocumenter.UALogger
{
  class DragAndDropUserAction : AbstractUserAction
  {
    public MouseUserAction dragUserAction { get; set; }
    public MouseUserAction dropUserAction { get; set; }

    /// <summary>
    /// Neither argument is checked; the overridden getters dereference both halves, so each must be
    /// non-null before those members are read.
    /// </summary>
    public DragAndDropUserAction(MouseUserAction dragUserAction, MouseUserAction dropUserAction)
    {
      this.dragUserAction = dragUserAction;
      this.dropUserAction = dropUserAction;
    }

    public override string ImageBefore
    {
      get { return dragUserAction.ImageBefore; }
    }

    public override string ImageAfter
    {
      get { return dropUserAction.ImageAfter; }
    }

    override public WindowInfo WindowInfo { get { return dragUserAction.WindowInfo; } set { } }

    public override DateTime TimeStamp
    {
      get { return dragUserAction.TimeStamp; }
      set { throw new NotImplementedException("DragAndDrop timestamp is always the drag action timestamp."); }
    }

    public override int X
    {
      get { return dragUserAction.X; }
      set { throw new NotImplementedException("DragAndDrop X location is always the drag action X location."); }
    }

    public override int Y
    {
      get { return dragUserAction.Y; }
      set { throw new NotImplementedException("DragAndDrop Y location is always the drag action Y location."); }
    }

    protected override String SpecificToString()
    {
      return $"{nameof(dragUserAction)}={dragUserAction?.ToString()}, {nameof(dropUserAction)}={dropUserAction?.ToString()}";
    }
  }
}
