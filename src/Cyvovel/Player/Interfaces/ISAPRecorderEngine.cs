using System;
using System.Collections.Generic;
using System.Linq;
using WeltaRa.PlayerData;
using System.Windows.Forms;
using Cyvovel.Player.Data;

namespace Cyvovel.Player.Interfaces
{
    /// <summary>
    /// Interface that exposes recording methods.
    /// </summary>
    public interface ISAPRecorderEngine : Cyvovel.Player.Record.IRecorderEngine
    {       
        /// <summary>
        /// Initializes SAP GUI engine. 
        /// </summary>
        void Init(Cyvovel.Player.Record.IRecordersDomains recordersDomains);

        /// <summary>
        /// Registers SAP GUI recording start callback. 
        /// </summary>
        void RegisterStartProcessing(EventHandler<EventArgs> eventHandler);

        /// <summary>
        /// Registers SAP GUI recording end callback. 
        /// </summary>
        void RegisterEndProcessing(EventHandler<EventArgs> eventHandler);
    
        /// <summary>
        /// Registers SAP GUI recording screen changed callback. 
        /// </summary>
        void RegisterCurrentRecordedScreenChange(EventHandler<TelraVan.ScreenChangedEventArgs> eventHandler);

        /// <summary>
        /// Registers SAP GUI recording unexpected failure callback. 
        /// </summary>
        void RegisterUnexpectedRecordingTermination(EventHandler<TelraVan.TerminateEventArgs> eventHandler);

        /// <summary>
        /// Starts SAP GUI recording session. 
        /// </summary>
        void StartRecording();

        /// <summary>
        /// Restarts recording session. 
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
        void FillUploadLogRequest(UploadLogRequest uploadLogRequest);
         
        /// <summary>  
        /// Fills recording data entry list with recorded data 
        /// </summary> 
        void FillRecordingDataEntryList(List<RecordingDataEntry> recordingDataEntryList);

        /// <summary>  
        /// Cancel SAP GUI recording session. 
        /// </summary>
        void CancelRecording();

        /// <summary>  
        /// Focuses SAP GUI recorder window.  
        /// </summary>
        void FocusRecordedWindow();

        /// <summary>  
        /// Get the recording validity of SAP GUI recorder engine.  
        /// </summary>
        Cyvovel.Player.Record.RecordingValidity GetRecordingValidity();

        /// <summary>  
        /// Get the description of the last registered SAP screen.  
        /// </summary>
        string GetCurrentRecordedScreenDesc();

        /// <summary>  
        /// Shuts down SAP GUI engine.  
        /// </summary>
        void ShutDown();

        /// <summary>  
        /// Gets information from SAP GUI engine and captures screenshot in defect mode.  
        /// </summary>
        string CaptureFromDefect();

        /// <summary>
        /// Get detailed description of the error defect
        /// </summary>
        /// <returns>Detailed defect description</returns>
        string GetDefectDescription();

        /// <summary>
        /// Does SAP GUI recorder engine during focus recorded window
        /// (true if is, otherwise false).
        /// </summary>
        bool IsDuringFocusRecordedWindow { get; }


        
        
        /// <summary>
        /// The engine supplies both the defect file prefix and the defect file name. This contract
        /// does not tie one to the other or to the screenshot counter, so callers should take each
        /// value from here rather than build it themselves.
        /// </summary>
        string GetDefectFilePrefix();
        string GetDefectFilename();
        /// <summary>
        /// The counter is read and changed through separate members. An increase followed by a read
        /// is therefore two calls, and the contract does not make the pair atomic. Callers that
        /// share one engine across threads must order these calls themselves.
        /// </summary>
        void IncreaseDefectScreenshotCounter();
        /// <summary>
        /// The interface states no starting value for the counter. A caller that needs a known base
        /// should set the counter first with SetDefectScreenshotCounter before relying on what this
        /// returns.
        /// </summary>
        int GetDefectScreenshotCounter();
        /// <summary>
        /// Any int is accepted here, and no range is stated, so zero or a negative value is not
        /// ruled out by the contract. This is the only member that assigns the counter directly.
        /// The other two members read it or step it.
        /// </summary>
        void SetDefectScreenshotCounter(int value);
    }
}
