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
        TYPE_IN_INPUT
    }
}
