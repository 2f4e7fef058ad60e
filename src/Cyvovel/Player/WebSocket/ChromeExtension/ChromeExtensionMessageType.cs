namespace Cyvovel.Player.WebSocket.ChromeExtension
{
    /// <summary>
    /// What a message from the Chrome/Edge extension carries.
    /// </summary>
    public enum ChromeExtensionMessageType
    {
        AddGoToUrlInstruction,
        KeyboardPressed,
        EditableElementValueChanged,
        ElementClicked,
        OptionSelected,
        EnrichmentActionTriggered,
        DialogConfirm,
        CaptureElement,
        CreateRuleWithAI,
        SwitchTab,
        CloseTab,
        OpenLinkInNewTab,
        ReturnTabNameByIndex,
        ReturnElementsByVisibleText
    }
}
