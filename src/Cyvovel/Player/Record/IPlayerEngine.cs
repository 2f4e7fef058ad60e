using WeltaRa.PlayerData;
using Cyvovel.Player.Data;
using System.Linq;

namespace Cyvovel.Player.Record
{
    /// <summary>
    /// Interface that exposes playing methods.
    /// </summary>
    public interface IPlayerEngine
    {

        /// <summary>
        /// Starts SAP GUI play. 
        /// </summary>
        void StartPlay();


       /// <summary>
        /// Restarts SAP GUI play. 
        /// </summary>
        void RestartPlayer();
       
        
       /// <summary>  
       /// Handles on dectivate event that ocurred in player form. 
       /// </summary>
        void OnPlayerFormDeactivate();


       /// <summary>  
       /// Is during focus recorded window.  
       /// </summary>
        bool IsDuringFocusRecordedWindow { get; }
        
      
       /// <summary>  
       /// Gets environment details.  
       /// </summary>
       string GetEnvironmentDetails();

       /// <summary>  
       /// Checks if SAP GUI is unsync message screen.  
       /// </summary>
       bool IsUnsyncMessageScreen(TestStep step, bool isInActivity);


        /// <summary>  
        /// Checks if is step synchronized.  
        /// </summary>
        StepSyncronizationResult CheckIfStepSynchronized(TestStep step, bool isInActivity, bool checkForRecovery);

      
        /// <summary>  
        /// Fills step data.  
        /// </summary>
        StepRunnerResult FillStepData(TestStep step, bool activateTabs);
     

        /// <summary>  
        /// Highlights fields.  
        /// </summary>
        void HighlightFields(TestStep step, bool isInActivity);


        /// <summary>  
        /// Capture screenshot and xml snapshot from activity load.  
        /// </summary>
        void CaptureFromActivityLoad();


        /// <summary>  
        /// Reads actual input values.  
        /// </summary>
        StepRunnerResult ReadActualInputValues(TestStep step);

     
        /// <summary>  
        /// Run step operation.  
        /// </summary>
        StepRunnerResult RunStepOperation(TestStep step);

       
        /// <summary>  
        /// Updates actual screen.  
        /// </summary>
        void UpdateActualScreen(TestStep step);


        /// <summary>  
        /// Checks for unexpected message in activity.  
        /// </summary>
        StepRunnerResult CheckForUnexpectedMsgInActivity(TestStep step, bool addToMsgHistory);


        /// <summary>  
        /// Validates expected.  
        /// </summary>
        StepRunnerResult ValidateExpected(TestStep step, bool activateTabs); 


        /// <summary>  
        /// Capture screenshot and xml snapshot from expected load.  
        /// </summary>
        void CaptureFromExpectedLoad();


        /// <summary>  
        /// Is restart enabled.  
        /// </summary>
        bool IsRestartEnabled();


        /// <summary>  
        /// Confirm message.  
        /// </summary>
        void ConfirmMessage();

       
        /// <summary>  
        /// Stop playing.
        /// </summary>
        void Stop();

      
        /// <summary>  
        /// Validates outputs.  
        /// </summary>
        void ValidateOutputs(TestStep step, StepRunnerResult result);

    }
}
