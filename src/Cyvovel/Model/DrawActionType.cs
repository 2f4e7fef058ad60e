/*
 * Names the kinds of input actions; the last eight members add no new values and only alias
 * earlier ones.
 */
namespace Cyvovel.Model
{
    /// <summary>
    /// Implicit values; LEFT_CLICK is 0 and the default.
    /// </summary>
    public enum DrawActionType
    {
        LEFT_CLICK,
        DOUBLE_CLICK,
        RIGHT_CLICK,
        DRAG,
        DROP,
        DRAG_AND_DROP,
        KEY_PRESSED_ACTION,
        TYPE_TEXT_ACTION,
        TYPE_IN_INPUT,
        /// <summary>
        /// Aliases share numbers: MOUSE and Left_Click both equal 0, TEXT equals 6 and TYPE_TEXT
        /// equals 7.
        /// </summary>
        Left_Click = LEFT_CLICK,
        Double_Click = DOUBLE_CLICK,
        Right_Click = RIGHT_CLICK,
        KeyboardHighLights = TYPE_IN_INPUT,
        MOUSE = LEFT_CLICK,
        TEXT = KEY_PRESSED_ACTION,
        TYPE_TEXT = TYPE_TEXT_ACTION,
        MARK_ON_POSSIBLE_WIDE_RECT = DRAG_AND_DROP
    }
}
