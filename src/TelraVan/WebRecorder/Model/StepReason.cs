/*
 * Holds two enums: the states of a mouse click on a select element and the reasons a recorded step
 * is closed. MouseClickOnSelectStatus runs from NOT_SELECT at 0 to IgnoreClick at 6, and its three
 * trailing members are aliases rather than new values. An alias and its target compare equal, and
 * a switch can't list both as separate cases.
 */
namespace TelraVan.WebRecorder.Model
{
    public enum MouseClickOnSelectStatus
    {
        NOT_SELECT,
        CLICK_ON_SELECT,
        CLICK_ON_OPTION,
        SELECTED,
        OPENED,
        CLOSED,
        IgnoreClick,
        /// <summary>
        /// The raw events processor holds the click that opens a select (CLOSED) for its URL and
        /// records the event with the chosen value (OPENED).
        /// </summary>
        SelectClick_ChangeState = CLOSED,
        /// <summary>
        /// This alias equals OPENED, which is 4. SelectClick_ChangeState above equals CLOSED, which
        /// is 5.
        /// </summary>
        SelectClick_ContinueTypingState = OPENED,
        /// <summary>
        /// This alias equals NOT_SELECT, which is 0 and also the enum's default value.
        /// </summary>
        NAN = NOT_SELECT
    }

    /// <summary>
    /// DoNotClose is 0, so an unset StepClosingReason means the step is not closed.
    /// </summary>
    public enum StepClosingReason
    {
        /// <summary>
        /// Every member below has its own value, counting up from this one.
        /// </summary>
        DoNotClose,
        LastWindowEvent,
        DifferentWebApplication,
        NavigationFlag,
        NewScreenshotMissesAPreviousElementByImage,
        NewScreenshotMissesAPreviousElementById,
        DummyExceptionDuringStepGeneration,
        DummyExceptionDuringWebEventGeneration,
        DummyExceptionDuringWebActionGeneration,
        DummyIFrameNotFound,
        DummyUnknown,
        StopRecording,
        Unknown,
        EnteredToTable,
        ExitedFromTable,
        MovedToAnotherTable,
        MovedToAnotherRowInSameTable,
        NewScreenshotNotSimilarToPrevOne,
        SystemMessageAction,
        SystemMessageActionMissesAPreviousElementById,
        SystemMessageActionMissesAPreviousElementByImage,
        DifferentTabTitle,
        WebFallback,
        WebFallbackNotSimilarScreen,
        None,
        ApplicationChange,
        NavigationAction,
        MissingSrcElement,
        MissingSrcElementById,
        TableNameChanged,
        ChangedFromInTableToNotInTable,
        ChangedFromNotInTableToInTable,
        ActionClose,
        ChangedTableRowNum,
        TabTitleChanged,
        SysMsgIsDifferentFromWebFallback,
        WebImageChanged,
        DummyStepDueToMousemove,
        DummyStepDueToSL2WindowOpen,
        DummyStepDueToChange,
        DummyStepDueToStop,
        DummyStepDueToException,
        NavigationEvent,
        MouseClickShmooOpened,
        ShmooAndActionStartsNewStep,
        SourceWindowDetailsMouseMove,
        SendYourMouseClickHandle
    }
}
