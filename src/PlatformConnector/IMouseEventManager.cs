using System;
using TelraVan.WebRecorder;

namespace PlatformConnector
{
    /// <summary>
    /// Receives the low level mouse events of the recorder's Windows hook and turns the ones that
    /// happen inside a web page into web raw events.
    /// </summary>
    public interface IMouseEventManager
    {
        void HandleLeftMouseDownEvent(IntPtr wParam, POINT clickPoint, DateTime eventElapsedTimeBeginTime, string winEventIdentifier, bool isPlayerSimulatedEvent = false, bool isPlayerSimulatedSelectEvent = false);
        void HandleLeftMouseUpEvent(IntPtr wParam, POINT clickPoint, DateTime eventElapsedTimeBeginTime, string winEventIdentifier);
        void HandleRightMouseDownEvent(IntPtr wParam, POINT clickPoint, DateTime eventElapsedTimeBeginTime, string winEventIdentifier, bool isPlayerSimulatedEvent = false);
        void HandleRightMouseUpEvent(IntPtr wParam, POINT clickPoint, DateTime eventElapsedTimeBeginTime, string winEventIdentifier);
        void HandleMouseScrollEvent(IntPtr wParam, POINT clickPoint, DateTime eventElapsedTimeBeginTime, string winEventIdentifier, bool isPlayerSimulatedEvent = false);
    }
}
