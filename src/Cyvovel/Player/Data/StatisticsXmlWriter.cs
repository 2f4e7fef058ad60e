/*
 * Turns a player run into one indented XML string: a player-stats root with attributes from
 * PlayerStatistics, one step-stats child per executed step of the optional test, and a
 * recorder_statistics child built from the recorder performance data. getRunStatisticsXml drives a
 * single XmlWriter and hands it to the private helpers, and each helper writes one complete
 * element. Each helper must be called after the caller's attributes are written and before the
 * caller closes its element. calcFailureReasons derives each step's failure reasons, which feed
 * both the executed_successfully flag and the failure_reason children.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml;
using NLog;
using WeltaRa.Data.Enums;
using WeltaRa.PlayerData;
using WeltaRa.Statistics;

namespace Cyvovel.Player.Data
{
    public class StatisticsXmlWriter
    {
        /// <summary>
        /// Shared NLog logger for the class, used only to report a failure while building the XML.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Builds the whole document in memory. On any exception the error is logged and the
        /// builder's current content is returned, which may be empty or end part way through an
        /// element, so callers cannot count on well-formed XML.
        /// </summary>
        public static string getRunStatisticsXml(PlayerStatistics playerStats, Test test)
        {
            StringBuilder builder = new StringBuilder();

            try
            {
                // Indented output with each element's attributes kept on its own line; the writer
                // targets the StringBuilder, so the text lands only in memory.
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                settings.NewLineOnAttributes = false;
                settings.Encoding = Encoding.UTF8;

                XmlWriter writer = XmlWriter.Create(builder, settings);
                writer.WriteStartDocument();

                // XmlWriter needs every attribute of an element before its first child, so all
                // player-stats attributes, including total_steps, must stay ahead of the step loop
                // and the recorder statistics.
                writer.WriteStartElement("player-stats");
                writer.WriteAttributeString("cancel_pressed", playerStats.CancelPressed.ToString() ?? "");
                writer.WriteAttributeString("stopped_abnormally", playerStats.StoppedAbnormally.ToString() ?? "");
                writer.WriteAttributeString("sap_gui_version", playerStats.SapGuiVersion.ToString() ?? "");
                writer.WriteAttributeString("sap_gui_minor_version",
                    playerStats.SapGuiMinorVersion.ToString() ?? "");
                writer.WriteAttributeString("sap_gui_patch_level",
                    playerStats.SapGuiPatchLevel.ToString() ?? "");
                writer.WriteAttributeString("system_name", playerStats.SapSystemName ?? "");
                writer.WriteAttributeString("server_response_time",
                    playerStats.SapResponseTimeMs.ToString() ?? "");
                writer.WriteAttributeString("recorder_version", playerStats.RecorderVersion ?? "");
                // player_version is the running application's product version, not a value taken
                // from playerStats.
                writer.WriteAttributeString("player_version",
                    System.Windows.Forms.Application.ProductVersion);
                writer.WriteAttributeString("dot_net_fw_version", playerStats.DotNetFwVersion ?? "");
                writer.WriteAttributeString("windows_version", playerStats.WindowsVersion ?? "");
                writer.WriteAttributeString("zoom_message_displayed",
                    playerStats.ZoomMessageDisplayed.ToString() ?? "");
                // With no test, total_steps and all step-stats children are left out, but the
                // recorder statistics are still written.
                if (test != null)
                {
                    // total_steps counts every step, but only executed steps get a step-stats
                    // child; for example, 10 steps with 7 executed give total_steps=10 and seven
                    // children.
                    writer.WriteAttributeString("total_steps", test.Steps.Count.ToString() ?? "");
                    foreach (TestStep step in test.Steps)
                    {
                        if (step.Stats.IsStepExecuted)
                        {
                            StepRunnerResult runResult = step.RunResult;
                            writer.WriteStartElement("step-stats");
                            writer.WriteAttributeString("stepOrder", step.Index.ToString() ?? "");
                            writer.WriteAttributeString("autorun_mode",
                                step.Stats.IsAutoRunMode.ToString() ?? "");
                            writer.WriteAttributeString("manually_changed",
                                step.Stats.IsManChanged.ToString() ?? "");
                            writer.WriteAttributeString("manually_run_operation",
                                step.Stats.IsManRunOperation.ToString() ?? "");
                            writer.WriteAttributeString("out_of_sync",
                                step.Stats.IsOutOfSync.ToString() ?? "");
                            writer.WriteAttributeString("num_of_fields",
                                step.Stats.NumOfFields.ToString() ?? "");
                            writer.WriteAttributeString("num_of_unfilled_fields",
                                step.Stats.NumOfUnfilledFields.ToString() ?? "");
                            // A step without a transaction gets the literal text No Transaction
                            // instead of an empty value.
                            if (step.Transaction == null)
                            {
                                writer.WriteAttributeString("txn_name", "No Transaction");
                            }
                            else
                            {
                                writer.WriteAttributeString("txn_name",
                                    step.Transaction.Transaction ?? "");
                            }
                            writer.WriteAttributeString("sap_duration",
                                step.Stats.SapDuration.ToString() ?? "");
                            writer.WriteAttributeString("cyvovel_duration",
                                step.Stats.CyvovelDuration.ToString() ?? "");
                            writer.WriteAttributeString("total_step_duration",
                                step.Stats.TotalStepDuration.ToString() ?? "");
                            // expected_message and actual_message are written only when their
                            // message objects exist, so readers must treat both attributes as
                            // optional.
                            if (step.Message != null)
                            {
                                writer.WriteAttributeString("expected_message",
                                    step.Message.Text ?? "");
                            }
                            if (runResult.ActualMessage != null)
                            {
                                writer.WriteAttributeString("actual_message",
                                    runResult.ActualMessage.Text ?? "");
                            }
                            // This is True only when the step's RunStatus equals
                            // OldRunStatus.PASSED; any other status gives False.
                            writer.WriteAttributeString("step_passed_by_user",
                                (OldRunStatus.PASSED.Equals(step.RunStatus)).ToString() ?? "");

                            // The reasons are computed once and used twice: for
                            // executed_successfully and for the failure_reason children below.
                            var failureReasons = calcFailureReasons(runResult, step);
                            var isExecutedSuccessful = true;
                            // && binds tighter than ||, so the step counts as failed when it has
                            // any reason other than a lone StepPassedManually. No reasons gives
                            // true, and StepPassedManually alone gives true. StepPassedManually
                            // plus UNEXPECTED_MESSAGE has a count of 2 and gives false.
                            // OPERATION_FAILED alone gives false.
                            if (!failureReasons.Contains(StepFailureReason.StepPassedManually) &&
                                failureReasons.Count > 0 ||
                                failureReasons.Count > 1)
                            {
                                isExecutedSuccessful = false;
                            }
                            // This is the last attribute of step-stats; the failure_reason and
                            // screen_element children follow, and no attribute can be added to
                            // step-stats after them.
                            writer.WriteAttributeString("executed_successfully",
                                isExecutedSuccessful.ToString() ?? "");
                            // Writes one empty failure_reason element per reason, named by the
                            // enum value, in the order calcFailureReasons added them.
                            foreach (StepFailureReason failureReason in failureReasons)
                            {
                                writer.WriteStartElement("failure_reason");
                                writer.WriteAttributeString("failure_reason_type", failureReason.ToString());
                                writer.WriteEndElement();
                            }

                            // Three screen_element children follow in a fixed order (activity,
                            // expected, actual), and readers tell them apart by screen_type.
                            writer.WriteStartElement("screen_element");
                            writer.WriteAttributeString("screen_type", "activity");
                            writer.WriteAttributeString("program_name", step.ActivityScreen.ProgramName);
                            writer.WriteAttributeString("screen_number",
                                step.ActivityScreen.ScreenNumber.ToString() ?? "");
                            writer.WriteAttributeString("screen_transaction",
                                step.ActivityScreen.Transaction);
                            writer.WriteEndElement();

                            writer.WriteStartElement("screen_element");
                            writer.WriteAttributeString("screen_type", "expected");
                            writer.WriteAttributeString("program_name", step.ExpectedScreen.ProgramName);
                            writer.WriteAttributeString("screen_number",
                                step.ExpectedScreen.ScreenNumber.ToString() ?? "");
                            writer.WriteAttributeString("screen_transaction",
                                step.ExpectedScreen.Transaction);
                            writer.WriteEndElement();

                            // The actual screen comes from the run result, while the activity and
                            // expected screens come from the recorded step.
                            writer.WriteStartElement("screen_element");
                            writer.WriteAttributeString("screen_type", "actual");
                            writer.WriteAttributeString("program_name",
                                runResult.ActualScreen.ProgramName);
                            writer.WriteAttributeString("screen_number",
                                runResult.ActualScreen.ScreenNumber.ToString() ?? "");
                            writer.WriteAttributeString("screen_transaction",
                                runResult.ActualScreen.Transaction);
                            writer.WriteEndElement();

                            // Writes one statistics_player_field per output of the step.
                            foreach (TestStepField output in step.Outputs)
                            {
                                writer.WriteStartElement("statistics_player_field");
                                writer.WriteAttributeString("field_name", output.Name ?? "");
                                writer.WriteAttributeString("field_expected_value", output.Value ?? "");
                                string value;
                                // TryGetValue leaves value null when the output is not among the
                                // failed outputs, and the expected value is then reported as the
                                // actual one; for example, an output expected as 100 that did not
                                // fail shows 100 in both attributes.
                                runResult.ExpectedFailedOutputs.TryGetValue(output, out value);
                                if (value == null)
                                {
                                    value = output.Value;
                                }
                                writer.WriteAttributeString("field_actual_value", value ?? "");
                                // field_not_found is True only for outputs listed in
                                // ExpectedErrorOutputs, and it does not depend on the actual value
                                // written above.
                                var notFound = runResult.ExpectedErrorOutputs.Contains(output);
                                writer.WriteAttributeString("field_not_found", notFound.ToString() ?? "");
                                writer.WriteEndElement();
                            }
                            writer.WriteEndElement();
                        }
                    }
                }
                // The recorder statistics go after all step-stats children and before the root is
                // closed; the helper writes its own complete element.
                addRecorderStatistics(writer, playerStats.RecorderPerformanceStatistics);
                writer.WriteEndElement();
                writer.WriteEndDocument();
                // Flush pushes the writer's buffered text into the builder; without it the
                // returned string could lack the end of the document.
                writer.Flush();
                writer.Close();
            }
            catch (System.Exception e)
            {
                // The exception is logged and not rethrown, so control falls through to return
                // whatever the builder already holds.
                logger.ErrorException("Failed to create run statistics", e);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Collects the reasons in a fixed order: operation failure, out-of-sync type, unfilled
        /// input statuses, missing outputs, differing outputs, manual change, then message
        /// mismatch. An empty list means no reason was found.
        /// </summary>
        private static List<StepFailureReason> calcFailureReasons(StepRunnerResult runResult, TestStep testStep)
        {
            var failureReasons = new List<StepFailureReason>();

            if (runResult.IsOperationWasFailed)
            {
                failureReasons.Add(StepFailureReason.OPERATION_FAILED);
            }
            // OutOfSynchType holds a single value, so at most one of these three out-of-sync
            // reasons is added.
            if (testStep.Stats.OutOfSynchType == OutOfSynchType.RecordedOutOfSynch)
            {
                failureReasons.Add(StepFailureReason.RecordedOutOfSynch);
            }
            if (testStep.Stats.OutOfSynchType == OutOfSynchType.RunOutOfSynch)
            {
                failureReasons.Add(StepFailureReason.RunOutOfSynch);
            }
            if (testStep.Stats.OutOfSynchType == OutOfSynchType.ScreenMatchOutOfSynch)
            {
                failureReasons.Add(StepFailureReason.ScreenMatchOutOfSynch);
            }
            // Every unfilled input is checked, but the Contains guards add each field reason only
            // once; for example, three NOT_FOUND inputs and one READ_ONLY input give one
            // AtLeastOnFieldNotSet and one AtLeastOnFieldReadOnly.
            foreach (FieldFillStatus status in runResult.UnfilledInputs.Values)
            {
                if (status.Equals(FieldFillStatus.NOT_FOUND) &&
                    !failureReasons.Contains(StepFailureReason.AtLeastOnFieldNotSet))
                {
                    failureReasons.Add(StepFailureReason.AtLeastOnFieldNotSet);
                }
                if (status.Equals(FieldFillStatus.READ_ONLY) || status.Equals(FieldFillStatus.READ_ONLY))
                {
                    if (!failureReasons.Contains(StepFailureReason.AtLeastOnFieldReadOnly))
                    {
                        failureReasons.Add(StepFailureReason.AtLeastOnFieldReadOnly);
                    }
                }
            }
            // Each of these two reasons is added once, however many outputs the collection holds.
            if (runResult.ExpectedErrorOutputs.Count > 0)
            {
                failureReasons.Add(StepFailureReason.EXPECTED_FIELD_NOT_FOUND);
            }
            if (runResult.ExpectedFailedOutputs.Count > 0)
            {
                failureReasons.Add(StepFailureReason.ACTUAL_FIELD_DIFF_EXPECTED);
            }
            // A manual change is also recorded as a reason; getRunStatisticsXml still treats the
            // step as successful when this is its only reason.
            if (testStep.Stats.IsManChanged)
            {
                failureReasons.Add(StepFailureReason.StepPassedManually);
            }
            // UNEXPECTED and MIS_MATCHED both count as a message mismatch here; any other
            // MessageValidationStatus adds no reason.
            if (runResult.MessageStatus.Equals(MessageValidationStatus.UNEXPECTED) ||
                runResult.MessageStatus.Equals(MessageValidationStatus.MIS_MATCHED))
            {
                failureReasons.Add(StepFailureReason.UNEXPECTED_MESSAGE);
            }
            return failureReasons;
        }


        /// <summary>
        /// Writes a recorder_statistics element with flat timing and flag attributes first, then
        /// the requests_times, end_requests_infos and end_request_writing_times children in that
        /// order, because attributes must come before children. A null recorderStatistics throws
        /// here, and getRunStatisticsXml's catch logs it.
        /// </summary>
        private static void addRecorderStatistics(XmlWriter writer,
                                                  RecorderPerformanceStatistics recorderStatistics)
        {
            writer.WriteStartElement("recorder_statistics");
            writer.WriteAttributeString("startup_time", recorderStatistics.StartupTime.ToString());
            writer.WriteAttributeString("timeFromRecordPressToRecordingStart",
                recorderStatistics.TimeFromRecordPressToRecordingStart.ToString());
            writer.WriteAttributeString("zpStartRecordCommandTime",
                recorderStatistics.ZpStartRecordCommandTime.ToString());
            writer.WriteAttributeString("zpRecordRestoreCommandTime",
                recorderStatistics.ZpRecordRestoreCommandTime.ToString());
            writer.WriteAttributeString("zpEndRecordCommandTime",
                recorderStatistics.ZpEndRecordCommandTime.ToString());
            writer.WriteAttributeString("initSessionRecordingFlagsTime",
                recorderStatistics.InitSessionRecordingFlagsTime.ToString());
            writer.WriteAttributeString("testConnectionTime",
                recorderStatistics.TestConnectionTime.ToString());
            writer.WriteAttributeString("testConnectionRequestTime",
                recorderStatistics.TestConnectionRequestTime.ToString());
            writer.WriteAttributeString("obtainSapGuiTime",
                recorderStatistics.ObtainSapGuiTime.ToString());
            writer.WriteAttributeString("maxUserIdleTime", recorderStatistics.MaxUserIdleMillis.ToString());
            writer.WriteAttributeString("averageFocusChangedEventHandlingTime",
                recorderStatistics.AverageFocusChangedEventHandlingTime.ToString());
            writer.WriteAttributeString("averageChangeEventHandlingTime",
                recorderStatistics.AverageChangeEventHandlingTime.ToString());
            writer.WriteAttributeString("averageStartRequestHandlingTime",
                recorderStatistics.AverageStartRequestHandlingTime.ToString());
            writer.WriteAttributeString("averageChangeEventWritingTime",
                recorderStatistics.AverageChangeEventWritingTime.ToString());
            writer.WriteAttributeString("recordingStopTime", recorderStatistics.RecordingStopTime.ToString());
            writer.WriteAttributeString("timeFromRecordingSaveToUploadProgressPage",
                recorderStatistics.TimeFromRecordingSaveToUploadProgressPage.ToString());
            writer.WriteAttributeString("timeFromSavePressedToScenarioUploaded",
                recorderStatistics.TimeFromSavePressedToScenarioUploaded.ToString());
            writer.WriteAttributeString("chooseSessionFormDisplayed",
                recorderStatistics.ChooseSessionFormDisplayed.ToString());
            writer.WriteAttributeString("errorMessageFormDisplayed",
                recorderStatistics.ErrorMessageFormDisplayed.ToString());
            writer.WriteAttributeString("sapErrorMessageFormDisplayed",
                recorderStatistics.SapErrorMessageFormDisplayed.ToString());
            writer.WriteAttributeString("sapErrorMessageWithGuideLinkFormDisplayed",
                recorderStatistics.SapErrorMessageWithGuideLinkFormDisplayed.ToString());
            writer.WriteAttributeString("configureProxyFormDisplayed",
                recorderStatistics.ConfigureProxyFormDisplayed.ToString());
            writer.WriteAttributeString("sap_session_destroyed",
                recorderStatistics.SapSessionDestroyed.ToString());
            writer.WriteAttributeString("finish_screenshots_time",
                recorderStatistics.FinishScreenshotTime.ToString());
            writer.WriteAttributeString("clickonceT3Start",
                recorderStatistics.ClickonceT3Start.ToString());
            writer.WriteAttributeString("clickonceT3End", recorderStatistics.ClickonceT3End.ToString());
            writer.WriteAttributeString("clickonceT2", recorderStatistics.ClickonceT2.ToString());

            // Writes one request element per entry of the per-request-type dictionary, carrying
            // the three averages from the entry's value; an empty dictionary leaves requests_times
            // with no children.
            writer.WriteStartElement("requests_times");
            foreach (var entry in recorderStatistics.AverageRoundTripToSiteTimesPerRequestType)
            {
                writer.WriteStartElement("request");
                writer.WriteAttributeString("type", entry.Key.ToString());
                writer.WriteAttributeString("total_time", entry.Value.TotalTimeAvg.ToString());
                writer.WriteAttributeString("request_time", entry.Value.RequestTimeAvg.ToString());
                writer.WriteAttributeString("server_time", entry.Value.ServerTimeAvg.ToString());
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            // Both helpers open and close their own container element, so they must run before
            // recorder_statistics is closed below.
            addEndRequestsInfos(writer, recorderStatistics.EndRequestsInfos);
            addAveragesEnumeration(writer, recorderStatistics.EndRequestWritingTimes,
                "end_request_writing_times", "writing_time");
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes end_requests_infos with one end_request_info per item, in enumeration order;
        /// handlingTime takes the item's Time value.
        /// </summary>
        private static void addEndRequestsInfos(XmlWriter writer,
                                                System.Collections.Generic.IEnumerable<
                                                    RecorderPerformanceStatistics.EndRequestInfo>
                                                    endRequestsInfos)
        {
            writer.WriteStartElement("end_requests_infos");
            foreach (RecorderPerformanceStatistics.EndRequestInfo endRequestInfo in endRequestsInfos)
            {
                writer.WriteStartElement("end_request_info");
                writer.WriteAttributeString("transaction", endRequestInfo.Transaction);
                writer.WriteAttributeString("program", endRequestInfo.Program);
                writer.WriteAttributeString("screenNumber", endRequestInfo.ScreenNumber.ToString());
                writer.WriteAttributeString("handlingTime", endRequestInfo.Time.ToString());
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes a list of floats as a container element named containingElementName, with one
        /// text-only child per value. float.ToString uses the current culture, so 1.5 may be
        /// written as 1,5 under some locales.
        /// </summary>
        private static void addAveragesEnumeration(XmlWriter writer,
                                                   System.Collections.Generic.IEnumerable<float> enumeration,
                                                   string containingElementName, string innerElementName)
        {
            writer.WriteStartElement(containingElementName);
            foreach (float item in enumeration)
            {
                writer.WriteStartElement(innerElementName);
                writer.WriteValue(item.ToString());
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }
}
