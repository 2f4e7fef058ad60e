/*
 * Contract for a SAP event source: callers call InitListeners, then subscribe to screen-change,
 * before-change, session created or destroyed, processing start and end, and message events, and
 * call UnRegisterAllEvents to detach. Recorder options can be updated through
 * UpdateSapRecorderOptions, and IsDuringRun can be read or set.
 */
using WeltaRa.PlayerData;
using System;
using System.Collections.Generic;

namespace TelraVan.Interfaces
{
    public interface ISapListener
    {
        void InitListeners();
        void UnRegisterAllEvents();
        void UpdateSapRecorderOptions(List<SapRecorderOption> options);
        event EventHandler<ScreenChangedEventArgs> OnSapChange;
        event EventHandler<EventArgs> BeforeSapChange;
        event EventHandler<TerminateEventArgs> CurrentSessionDestroyed;

        event EventHandler<EventArgs> NotCurrentSessionDestroyed;
        event EventHandler<EventArgs> SessionCreated;
        event EventHandler<EventArgs> StartProcessing;
        event EventHandler<EventArgs> EndProcessing;
        event EventHandler<SapMessageEventArgs> OnSapMessageReceived;
        bool IsDuringRun { get; set; }
    }
}
