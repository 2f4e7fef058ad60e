/*
 * Holds the enums for web events: why an event was marked dummy, how a click relates to a select
 * element, the play outcome and the event kind.
 */
using System.Data.Common;
using Newtonsoft.Json;
using TelraVan.Extensions;
using TelraVan.WebRecorder.Context;

namespace TelraVan.WebRecorder.Model
{
    /// <summary>
    /// NotDummy is 0, so the default value means no dummy reason; Unknown sits apart at 999.
    /// </summary>
    public enum DummyReason
    {
        NotDummy = 0,
        WebRawEventIframeNotFound = 1,
        ExceptionDuringWebEventGeneration = 2,
        ExceptionDuringWebActionGeneration = 3,
        ExceptionDuringStepGeneration = 4,
        Unknown = 999
    }

    public enum MouseClickOnSelectStatus
    {
        NOT_SELECT,
        CLICK_ON_SELECT,
        CLICK_ON_OPTION,
        SELECTED
    }

    public enum PlayStatusType
    {
        SUCCESS,
        FAIL,
        NONE
    }

    public enum WebEventType
    {
        UserAction,
        Message,
        WebNavigation,
        ExpectedWindow,
        Stop,
        FieldGrouping
    }
}
