/*
 * Mutable set of values describing what to draw for one action: its kind, positions, size, text
 * and whether a marked image exists. It has no XML attributes, and only Text gets a default, an
 * empty string; the three locations start null.
 */
namespace Cyvovel.Model
{
    public class DrawInformation
    {
        public DrawInformation()
        {
            Text = string.Empty;
        }

        public DrawActionType Type { get; set; }

        public ActionLocation Location { get; set; }

        public ActionLocation DragLocation { get; set; }

        public ActionLocation DropLocation { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public bool MarkedImageAvailable { get; set; }

        public string NoMarkedImageReason { get; set; }

        public bool SpecialKey { get; set; }

        public string Text { get; set; }

        public int ActionIndex { get; set; }

        public bool IsMouseAction { get; set; }        
    }
}
