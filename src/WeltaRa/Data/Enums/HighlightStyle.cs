/*
 * Highlight styles numbered from 0; YELLOW is the default value.
 */
namespace WeltaRa.Data.Enums
{
    public enum HighlightStyle
    {
        YELLOW,
        GREEN,
        BLUE,
        FOCUSED,
        UPDATED,
        PARTIAL
    }
}
