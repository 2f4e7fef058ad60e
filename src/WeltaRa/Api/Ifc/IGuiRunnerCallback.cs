/*
 * Notifications a runner sends back to its host. Each one carries the run's
 * IGuiInitializerContext. Thirteen return nothing. Two send a value back to the runner:
 * OnOpenDefect returns an int, and OnBeforeRecording returns one WebApplicationDetails chosen from
 * the list it receives.
 */
using System;
using System.Collections.Generic;
using WeltaRa.Data;
using WeltaRa.Data.Enums;
using WeltaRa.WebSite;

namespace WeltaRa.Api.Ifc
{
    public interface IGuiRunnerCallback
    {
        void OnInitStarted(IGuiInitializerContext context);
        void OnShowStartupForm(IGuiInitializerContext context);
        void OnInitFailed(IGuiInitializerContext context);
        void OnTerminateGui(IGuiInitializerContext context);
        void OnTerminateBackground(IGuiInitializerContext context);
        void OnSaveStarted(IGuiInitializerContext context,String testName);
        /// <summary>
        /// Save completion reports three integer ids: ticket, test scenario and task.
        /// </summary>
        void OnSaveFinished(IGuiInitializerContext context,int ticketId,int testScenarioId,int taskId);
        int OnOpenDefect(IGuiInitializerContext context, DefectData defect, LaunchMode launchMode);
        void OnUploadScreenshotFinished(IGuiInitializerContext context);
        void OnRecordingFailed(IGuiInitializerContext context, RecorderFailureReason failureReason, String message);
        void OnWaitingForUserInput(IGuiInitializerContext context);
        void OnUserInputReceived(IGuiInitializerContext context);
        void OnRecordingStarted(IGuiInitializerContext context);
        void OnRecordingStopped(IGuiInitializerContext context);
        WebApplicationDetails OnBeforeRecording(IGuiInitializerContext context, List<WebApplicationDetails> oracleAppplicationDetails);
    }
}
