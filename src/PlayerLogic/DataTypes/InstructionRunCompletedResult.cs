/*
 * Event data describing one finished instruction run: the plugin result, where it ran, where
 * auto-play should jump next and optional actual values. Status, user message and error subject
 * are not stored separately. They are read from and written through to the wrapped
 * ExecutePluginResult, so changing them here changes that shared object.
 */
using System;
using WeltaRa.Data.Enums;
using TelraVan.Player;

namespace PlayerLogic.DataTypes
{
    /// <summary>
    /// Contains the information when the end of running an instruction 
    /// </summary>
    public class InstructionRunCompletedResult : EventArgs
    {
        /// <summary>
        /// Chains to the two-argument constructor for the defaults, then attaches the map; the
        /// other constructor leaves the map null.
        /// </summary>
        public InstructionRunCompletedResult(InstructionExecutePluginResult executePluginResult, PlayLocation currentPlayLocation, InstructionLocationToActualValueMap locationToActualValueMap)
            : this(executePluginResult, currentPlayLocation)
        {
            LocationToActualValueMap = locationToActualValueMap;
        }

        public InstructionRunCompletedResult(InstructionExecutePluginResult executePluginResult,
          PlayLocation currentPlayLocation)
        {
            ExecutePluginResult = executePluginResult;
            CurrentPlayLocation = currentPlayLocation;
            IsFinishedAutoPlaying = false;
            // Starts at PlayLocation.Empty until a caller sets a jump target.
            NextPlayLocation = PlayLocation.Empty;
        }

        public InstructionExecutePluginResult ExecutePluginResult { get; set; }
        /// <summary>
        /// These accessors dereference ExecutePluginResult, so they throw NullReferenceException if
        /// it is null.
        /// </summary>
        public InstructionRunStatus RunStatus { get { return ExecutePluginResult.Status; } set { ExecutePluginResult.Status = value; } }
        public string UserMessage { get { return ExecutePluginResult.UserMessage; } set { ExecutePluginResult.UserMessage = value; } }
        public string ErrorSubject { get { return ExecutePluginResult.ErrorSubject; } }

        public PlayLocation CurrentPlayLocation { get; set; }
        /// <summary>
        /// In case of auto playing this property indicates where the player want to jump to
        /// </summary>
        public PlayLocation NextPlayLocation { get; set; }
        public bool IsFinishedAutoPlaying { get; set; }
        public InstructionLocationToActualValueMap LocationToActualValueMap { get; set; }

        public bool IsExceptionOccurred { get; set; }

        public override string ToString()
        {
            // The map prints via its own ToString, and a null map renders as empty text.
            return string.Format("CurrentPlayLocation: {0}, NextPlayLocation: {1}, IsFinishedAutoPlaying: {2}, LocationToActualValueMap: {3}, IsExceptionOccurred: {4}, ExecutePluginResult: [[ {5} ]]",
                CurrentPlayLocation, NextPlayLocation, IsFinishedAutoPlaying, LocationToActualValueMap, IsExceptionOccurred, ExecutePluginResult);
        }
    }
}
