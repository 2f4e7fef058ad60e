using System;
using System.Runtime.CompilerServices;
using WeltaRa.PlayerData;
using TelraVan;
using System.Collections.Generic;
using WeltaRa.Utils.win;

namespace Cyvovel.Player.Record
{  
    /// <summary>
    /// Recorder engine interface that exposes recording methods. 
    /// </summary>
    public interface IRecorderEngine
    {
        /// <summary>
        /// Starts recording. 
        /// </summary>
        void StartRecording();

        /// <summary>
        /// Restarts recording. 
        /// </summary>
        void RestartRecording();


        /// <summary>  
        /// Suspends or stops SAP GUI recording session. 
        /// </summary>
        /// <param name="keepRecord"> True if should keep the session as is, otherwise - remove gathered data </param>
        void StopRecording(bool keepRecord);

        /// <summary>  
        /// Fills the upload log request with data recorded by recorder engine. 
        /// </summary>
        void FillUploadLogRequest(UploadLogRequest req);
        

        /// <summary>  
        /// Fills recording data entry list with recorded data 
        /// </summary> 
        void FillRecordingDataEntryList(List<RecordingDataEntry> recordingDataEntryList);
        

        /// <summary>  
        ///  Cancels recording.  
        /// </summary>
        void CancelRecording();

        /// <summary>  
        /// Focuses recorder engine window.  
        /// </summary>
        void FocusRecordedWindow();


        /// <summary>  
        /// Get the recording validity of recorder engine.  
        /// </summary>
        RecordingValidity GetRecordingValidity();


        /// <summary>
        /// Registers start processing metehod with callback
        /// </summary>
        void RegisterStartProcessing(EventHandler<EventArgs> eventHandler);


        /// <summary>
        /// Registers end processing metehod with callback
        /// </summary>
        void RegisterEndProcessing(EventHandler<EventArgs> eventHandler);
   
    
        /// <summary>
        /// Registers current recorded screen change callback
        /// </summary>
        void RegisterCurrentRecordedScreenChange(EventHandler<ScreenChangedEventArgs> eventHandler);

                
        /// <summary>
        /// Registers unexpected recording termination callback
        /// </summary>
        void RegisterUnexpectedRecordingTermination(EventHandler<TerminateEventArgs> eventHandler);
        

        /// <summary>
        /// Shuts down recorder engine. 
        /// </summary>
        void ShutDown();


        /// <summary>
        /// Returns a description of the current recorded screen. 
        /// </summary>
        string GetCurrentRecordedScreenDesc();

    }
    
}
