/*
 * Eight positions around a rectangle, in clockwise order from TopMiddle (0) to TopLeft (7).
 */
namespace Cyvovel.Model
{
    public enum ClockwisePosition
    {
        TopMiddle,
        TopRight,
        CenterRight,
        BottomRight,
        BottomMiddle,
        BottomLeft,
        CenterLeft,
        TopLeft
    }
}
