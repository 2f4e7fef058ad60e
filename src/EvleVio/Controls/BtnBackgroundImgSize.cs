/*
 * Defines named size options, including narrow variants and one alias.
 */
namespace EvleVio.Controls
{
    public enum BtnBackgroundImgSize
    {
        SMALL,
        NORMAL,
        BIG,
        SMALL_NARROW,
        NORMAL_NARROW,
        BIG_NARROW,
        NORMAL_RECORD,
        ICON_ONLY,
        /// <summary>
        /// Medium shares NORMAL's underlying value, so the two compare equal.
        /// </summary>
        Medium = NORMAL
    }
}
