/*
 * Collects timing figures and flags for one recording session and renders them as a text report.
 * One-shot durations use stopwatches that stay null until a start-type method creates them; the
 * matching end-type method stops them. If an end call arrives without a start, it logs an error
 * and changes nothing. Per-event handling times reuse fixed stopwatches and feed running averages.
 * The gaps between handled events are timed to keep the longest idle period. Each property returns
 * 0 for a measurement that never started and the elapsed time so far for one still running;
 * ToString reads all of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using NLog;
using WeltaRa.Utils;

namespace WeltaRa.Statistics
{
    public class RecorderPerformanceStatistics
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Created by updateInitStarted and stopped by updateInitDone; a second start call keeps
        /// the first stopwatch.
        /// </summary>
        private Stopwatch startupTime;
        /// <summary>
        /// These three hold the value DateUtils.CurrentTimeMillis returned when their update method
        /// ran, not stopwatch durations, and stay 0 until set.
        /// </summary>
        private long clickonceT3Start;
        private long clickonceT3End;
        private long clickonceT2;

        /// <summary>
        /// Started by updateRecordPressed and stopped by updateRecordingStart.
        /// </summary>
        private Stopwatch timeFromRecordPressToRecordingStart;

        /// <summary>
        /// Each of these ZP stopwatches is replaced by a fresh one on every matching Sent call, so
        /// it reflects only the latest command.
        /// </summary>
        private Stopwatch zpStartRecordCommandTime;
        private Stopwatch zpRecordRestoreCommandTime;
        private Stopwatch zpEndRecordCommandTime;
        private Stopwatch initSessionRecordingFlagsTime;

        /// <summary>
        /// One entry per request type, created on that type's first sample; later samples of the
        /// same type are added to its running averages.
        /// </summary>
        private Dictionary<Type, PlayerHttpRequestInfo> averageRoundTripToSiteTimesPerRequestType = new Dictionary<Type, PlayerHttpRequestInfo>();

        /// <summary>
        /// A single stopwatch is reused for every focus event: it is Reset at each start, so each
        /// sample covers only one event.
        /// </summary>
        private Stopwatch focusChangedEventHandlingTimer = new Stopwatch();
        private AverageHolder averageFocusChangedEventHandlingTime = new AverageHolder();

        private Stopwatch changeEventHandlingTimer = new Stopwatch();
        private AverageHolder averageChangeEventHandlingTime = new AverageHolder();

        private Stopwatch startRequestHandlingTimer = new Stopwatch();
        private AverageHolder averageStartRequestHandlingTime = new AverageHolder();

        private Stopwatch endRequestHandlingTimer = new Stopwatch();
        /// <summary>
        /// Keeps one entry per handled end request, with its own time, rather than an average.
        /// </summary>
        private List<EndRequestInfo> endRequestsInfos = new List<EndRequestInfo>();

        private AverageHolder averageChangeEventWritingTime = new AverageHolder();
        /// <summary>
        /// Whole milliseconds, since each TimeSpan is truncated to a long before it is stored here.
        /// </summary>
        private List<float> endRequestWritingTimes = new List<float>();

        private Stopwatch recordingStopTime;
        private Stopwatch timeFromRecordingSaveToUploadProgressPage;
        private Stopwatch uploadProgressPageTime;
        private Stopwatch timeFromProgressPageCloseToLogSend;

        private Stopwatch testConnectionTime;
        private Stopwatch testConnectionRequestTime;
        private Stopwatch obtainSapGuiTime;
        private Stopwatch timeFromSavePressedToScenarioUploaded;
        /// <summary>
        /// These form flags are only ever set to true by their update methods, so once a form is
        /// reported it stays reported.
        /// </summary>
        private bool chooseSessionFormDisplayed = false;
        private bool errorMessageFormDisplayed = false;
        private bool sapErrorMessageFormDisplayed = false;
        private bool sapErrorMessageWithGuideLinkFormDisplayed = false;
        private bool configureProxyFormDisplayed = false;
        private bool sapSessionDestroyed = false;

        /// <summary>
        /// Set and read only through FinishScreenshotTime; the report does not include it.
        /// </summary>
        private long finishScreenshotTime = 0;

        /// <summary>
        /// Runs from the end of one handled event to the start of the next, so each run measures
        /// one idle gap.
        /// </summary>
        private Stopwatch userIdleTimeStopwatch = new Stopwatch();
        /// <summary>
        /// The longest gap seen so far; userIdleTimeEnd only ever raises it.
        /// </summary>
        private long maxUserIdleMillis = 0;

        private bool isInF4State = false;

        public long StartupTime
        {
            get
            {
                // Returns 0 before updateInitStarted and the live elapsed time until
                // updateInitDone stops the stopwatch.
                return null!=startupTime ? startupTime.ElapsedMilliseconds : 0;
            }
        }

        public long ClickonceT3Start
        {
            get
            {
                return clickonceT3Start;
            }
        }

        public long ClickonceT3End
        {
            get
            {
                return clickonceT3End;
            }
        }

        public long ClickonceT2
        {
            get
            {
                return clickonceT2;
            }
        }   

        public long TimeFromRecordPressToRecordingStart
        {
            get
            {
                return null != timeFromRecordPressToRecordingStart ? timeFromRecordPressToRecordingStart.ElapsedMilliseconds : 0;
            }
        }

        public Dictionary<Type, PlayerHttpRequestInfo> AverageRoundTripToSiteTimesPerRequestType
        {
            get
            {
                return averageRoundTripToSiteTimesPerRequestType;
            }
        }

        public long ZpStartRecordCommandTime
        {
            get
            {
                return null != zpStartRecordCommandTime ? zpStartRecordCommandTime.ElapsedMilliseconds : 0;
            }
        }

        public long ZpRecordRestoreCommandTime
        {
            get
            {
                return null != zpRecordRestoreCommandTime ? zpRecordRestoreCommandTime.ElapsedMilliseconds : 0;
            }
        }

        public long ZpEndRecordCommandTime
        {
            get
            {
                return null != zpEndRecordCommandTime ? zpEndRecordCommandTime.ElapsedMilliseconds : 0;
            }
        }
        public long InitSessionRecordingFlagsTime
        {
            get
            {
                return null != initSessionRecordingFlagsTime ? initSessionRecordingFlagsTime.ElapsedMilliseconds : 0;
            }
        }

        public float AverageFocusChangedEventHandlingTime
        {
            get
            {
                return averageFocusChangedEventHandlingTime.Average();
            }
        }

        public float AverageChangeEventHandlingTime
        {
            get
            {
                return averageChangeEventHandlingTime.Average();
            }
        }

        public float AverageStartRequestHandlingTime
        {
            get
            {
                return averageStartRequestHandlingTime.Average();
            }
        }

        /// <summary>
        /// The read-only wrapper blocks callers from adding items, but it still shows entries added
        /// later by endRequestHandlingEnd.
        /// </summary>
        public IEnumerable<EndRequestInfo> EndRequestsInfos
        {
            get
            {
                return endRequestsInfos.AsReadOnly();
            }
        }

        public float AverageChangeEventWritingTime
        {
            get
            {
                return averageChangeEventWritingTime.Average();
            }
        }

        public IEnumerable<float> EndRequestWritingTimes
        {
            get
            {
                return endRequestWritingTimes.AsReadOnly();
            }
        }

        public long RecordingStopTime
        {
            get
            {
                return null != recordingStopTime ? recordingStopTime.ElapsedMilliseconds : 0;
            }
        }

        public long TimeFromRecordingSaveToUploadProgressPage
        {
            get
            {
                return null != timeFromRecordingSaveToUploadProgressPage ? timeFromRecordingSaveToUploadProgressPage.ElapsedMilliseconds : 0;
            }
        }

        public long TestConnectionTime
        {
            get
            {
                return null != testConnectionTime ? testConnectionTime.ElapsedMilliseconds : 0;
            }
        }

        public long TestConnectionRequestTime
        {
            get
            {
                return null != testConnectionRequestTime ? testConnectionRequestTime.ElapsedMilliseconds : 0;
            }
        }

        public long ObtainSapGuiTime
        {
            get
            {
                return null != obtainSapGuiTime ? obtainSapGuiTime.ElapsedMilliseconds : 0;
            }
        }

        public long TimeFromSavePressedToScenarioUploaded
        {
            get
            {
                return null != timeFromSavePressedToScenarioUploaded ? timeFromSavePressedToScenarioUploaded.ElapsedMilliseconds : 0;
            }
        }

        public bool ChooseSessionFormDisplayed
        {
            get
            {
                return chooseSessionFormDisplayed;
            }
        }

        public bool IsInF4State
        {
            get
            {
                return isInF4State;
            }
        }

        public bool ErrorMessageFormDisplayed
        {
            get
            {
                return errorMessageFormDisplayed;
            }
        }

        public bool SapErrorMessageFormDisplayed
        {
            get
            {
                return sapErrorMessageFormDisplayed;
            }
        }

        public bool SapErrorMessageWithGuideLinkFormDisplayed
        {
            get
            {
                return sapErrorMessageWithGuideLinkFormDisplayed;
            }
        }

        public bool ConfigureProxyFormDisplayed
        {
            get
            {
                return configureProxyFormDisplayed;
            }
        }

        /// <summary>
        /// This is the only flag with a public setter, so callers can clear it as well as set it.
        /// </summary>
        public bool SapSessionDestroyed
        {
            get
            {
                return sapSessionDestroyed;
            }

            set
            {
                sapSessionDestroyed = value;
            }
        }

        public long FinishScreenshotTime
        {
            get
            {
                return finishScreenshotTime;
            }

            set
            {
                finishScreenshotTime = value;
            }
        }

        public long MaxUserIdleMillis
        {
            get
            {
                return maxUserIdleMillis;
            }
        }

        /// <summary>
        /// Running average: it keeps a sum and a count and divides only when asked.
        /// </summary>
        private class AverageHolder
        {
            private long total;
            private int elementsNumber;

            public AverageHolder()
            {
            }

            /// <summary>
            /// Seeds the holder with its first sample, so the count starts at 1.
            /// </summary>
            public AverageHolder(long value)
            {
                total = value;
                elementsNumber = 1;
            }

            public void updateAverage(long value)
            {
                total += value;
                elementsNumber++;
            }

            /// <summary>
            /// With no samples the count is 0, so this returns 0 instead of dividing by zero.
            /// </summary>
            public float Average()
            {
                if (elementsNumber == 0)
                {
                    return 0;
                }

                return total / elementsNumber;
            }
        }

        /// <summary>
        /// Groups three running averages for one request type. They are always updated together, so
        /// their sample counts stay equal.
        /// </summary>
        public class PlayerHttpRequestInfo
        {
            private Type requestType;
            private AverageHolder totalTimeAvg;
            private AverageHolder requestTimeAvg;
            private AverageHolder serverTimeAvg;

            /// <summary>
            /// Built with the first sample of a request type, so each of the three averages starts
            /// with one value.
            /// </summary>
            public PlayerHttpRequestInfo(long totalTime, long requestTime, long serverTime)
            {
                totalTimeAvg = new AverageHolder(totalTime);
                requestTimeAvg = new AverageHolder(requestTime);
                serverTimeAvg = new AverageHolder(serverTime);
            }

            public void updateAverage(long totalTime, long requestTime, long serverTime)
            {
                totalTimeAvg.updateAverage(totalTime);
                requestTimeAvg.updateAverage(requestTime);
                serverTimeAvg.updateAverage(serverTime);
            }

            public Type RequestType
            {
                get
                {
                    return requestType;
                }
            }

            public float TotalTimeAvg
            {
                get
                {
                    return totalTimeAvg.Average();
                }
            }

            public float RequestTimeAvg
            {
                get
                {
                    return requestTimeAvg.Average();
                }
            }

            public float ServerTimeAvg
            {
                get
                {
                    return serverTimeAvg.Average();
                }
            }
        }

        /// <summary>
        /// Fixed record of one end request, its screen context and its handling time, set once in
        /// the constructor.
        /// </summary>
        public class EndRequestInfo
        {
            private string transaction;
            private string program;
            private int screenNumber;
            private long time;

            public EndRequestInfo(string transaction, string program, int screenNumber, long time)
            {
                this.transaction = transaction;
                this.program = program;
                this.screenNumber = screenNumber;
                this.time = time;
            }

            public string Transaction
            {
                get
                {
                    return transaction;
                }
            }

            public string Program
            {
                get
                {
                    return program;
                }
            }

            public int ScreenNumber
            {
                get
                {
                    return screenNumber;
                }
            }

            public long Time
            {
                get
                {
                    return time;
                }
            }

            public override string ToString()
            {
                return String.Format("transaction = {0}, program = {1}, screenNumber = {2}, time = {3}",
                    Transaction, Program, ScreenNumber, Time);
            }
        }

        /// <summary>
        /// Builds the report in a fixed order: startup and record timings, per-type round trips, ZP
        /// and session timings, event averages, end requests, writing times, stop and save timings,
        /// then the form flags.
        /// </summary>
        public override string ToString()
        {
            StringBuilder resStr = new StringBuilder(String.Format("Recorder statistics (times are in milliseconds):"));
            // The header has no line break of its own, so the leading newline here puts
            // startupTime on the next line.
            resStr.AppendLine(String.Format("\nstartupTime = {0}", StartupTime))
                  .AppendLine(String.Format("time from record pressed to recording start = {0} ", TimeFromRecordPressToRecordingStart))
                  .AppendLine("average round trip to site per request type:");
            foreach (KeyValuePair<Type, PlayerHttpRequestInfo> kvPair in averageRoundTripToSiteTimesPerRequestType)
            {          
                resStr.AppendLine(String.Format("Average round trip time for request type {0}  = {1}",
                       kvPair.Key, kvPair.Value.TotalTimeAvg));
            }

            resStr.AppendLine(String.Format("ZP start record command time = {0}", ZpStartRecordCommandTime));
            resStr.AppendLine(String.Format("ZP record restore command time = {0}", ZpRecordRestoreCommandTime));
            resStr.AppendLine(String.Format("ZP end record command time = {0}", ZpEndRecordCommandTime));
            resStr.AppendLine(String.Format("init session recording flags time = {0}", InitSessionRecordingFlagsTime));
            resStr.AppendLine(String.Format("obtain SAP gui time = {0}", ObtainSapGuiTime));
            resStr.AppendLine(String.Format("test connection time = {0}", TestConnectionTime));
            resStr.AppendLine(String.Format("max user idle time = {0}", MaxUserIdleMillis));
            resStr.AppendLine(String.Format("average focus changed event handling time = {0}", AverageFocusChangedEventHandlingTime))
                  .AppendLine(String.Format("average change event handling time = {0}", AverageChangeEventHandlingTime))
                  .AppendLine(String.Format("average start request handling time = {0}", AverageStartRequestHandlingTime))
                  .AppendLine("end requests infos = ");
            foreach (EndRequestInfo endRequestInfo in endRequestsInfos)
            {
                resStr.AppendLine(endRequestInfo.ToString());
            }
            // The loop above ends on a line break, so this newline leaves a blank line before the
            // writing-time figure.
            resStr.AppendLine(String.Format("\naverage change event writing time = {0}", AverageChangeEventWritingTime));                           
            resStr.Append("end requests writing times = ");
            // Writing times share one line, each followed by a comma and space: samples 5 and 7
            // give "5, 7, ".
            foreach(float endRequestWritingTime in endRequestWritingTimes)
            {
                resStr.Append(String.Format("{0}, ", endRequestWritingTime.ToString()));
            }
            // The leading newline ends the comma-separated line, which Append left open.
            resStr.AppendLine(String.Format("\ntime from stop button click to end recording form display = {0}", RecordingStopTime));
            resStr.AppendLine(String.Format("time from recording save click to upload progress page display = {0}", TimeFromRecordingSaveToUploadProgressPage));
            resStr.AppendLine(String.Format("time from recording save click to after scenario was uploaded = {0}", TimeFromSavePressedToScenarioUploaded));
            resStr.AppendLine(String.Format("Choose session form {0} displayed", ChooseSessionFormDisplayed ? "was" : "wasn't"));
            resStr.AppendLine(String.Format("Error message form {0} displayed", ErrorMessageFormDisplayed ? "was" : "wasn't"));
            resStr.AppendLine(String.Format("SAP error message form {0} displayed", SapErrorMessageFormDisplayed ? "was" : "wasn't"));
            resStr.AppendLine(String.Format("SAP error message with guide link form {0} displayed", SapErrorMessageWithGuideLinkFormDisplayed ? "was" : "wasn't"));
            resStr.AppendLine(String.Format("Configure proxy form {0} displayed", configureProxyFormDisplayed ? "was" : "wasn't"));

            return resStr.ToString();
        }

        /// <summary>
        /// Totals and request times are truncated to whole milliseconds before averaging.
        /// serverTime is passed through as given. Example: a first 120 ms sample creates the entry
        /// with average 120; a second 80 ms sample makes the total 200 over 2, so the average is
        /// 100.
        /// </summary>
        public void updateAverageRoundTripTime(Type requestType, TimeSpan totalTime, TimeSpan reqTime, long serverTime)
        {
            long totalTimeInMillis = (long)totalTime.TotalMilliseconds;
            long requestTime = (long)reqTime.TotalMilliseconds;

            PlayerHttpRequestInfo reqInfo;
            // On a type's first sample the entry is built already holding that sample, so the
            // return skips updateAverage to avoid counting it twice.
            if (!averageRoundTripToSiteTimesPerRequestType.TryGetValue(requestType, out reqInfo))
            {
                reqInfo = new PlayerHttpRequestInfo(totalTimeInMillis, requestTime, serverTime);
                averageRoundTripToSiteTimesPerRequestType[requestType] = reqInfo;
                return;
            }

            reqInfo.updateAverage(totalTimeInMillis, requestTime, serverTime);
        }

        /// <summary>
        /// Keeps the first start if called again, so StartupTime measures from the earliest call.
        /// </summary>
        public void updateInitStarted()
        {
            if (null != startupTime)
            {
                logger.Warn("init start time was already set. Keeping previous value.");
            }
            else
            {
                startupTime = Stopwatch.StartNew();
            }

            // This runs even when the stopwatch was kept, so ClickonceT2 always reflects the
            // latest call.
            updateClickonceT2();
        }

        /// <summary>
        /// Stopping freezes StartupTime; without this call the property keeps growing.
        /// </summary>
        public void updateInitDone()
        {
            if (null == startupTime)
            {
                logger.Error("Can't set init done time because init start time wasn't set.");
                return;
            }
            startupTime.Stop();
        }

        /// <summary>
        /// Unlike init, a repeated press replaces the stopwatch, so the figure runs from the latest
        /// press.
        /// </summary>
        public void updateRecordPressed()
        {
            if (null != timeFromRecordPressToRecordingStart)
            {
                logger.Warn("record pressed time was already set. override previous value.");
            }
            timeFromRecordPressToRecordingStart = Stopwatch.StartNew();
        }

        /// <summary>
        /// Stops only a running stopwatch, so a second call leaves the recorded duration unchanged.
        /// </summary>
        public void updateRecordingStart()
        {
            if (null == timeFromRecordPressToRecordingStart)
            {
                logger.Error("Can't set timeFromRecordPressToRecordingStarte because record pressed time wasn't set.");
                return;
            }

            if (timeFromRecordPressToRecordingStart.IsRunning)
            {
                timeFromRecordPressToRecordingStart.Stop();
            }
        }

        /// <summary>
        /// The old stopwatch is stopped before logging, so the warning shows its frozen duration; a
        /// new stopwatch then replaces it.
        /// </summary>
        public void updateZPStartRecordCommandSent()
        {
            if (null != zpStartRecordCommandTime)
            {
                zpStartRecordCommandTime.Stop();
                logger.Warn("ZP start record command sent time was already set. Override prev value. " + ZpStartRecordCommandTime);
            }
            zpStartRecordCommandTime = Stopwatch.StartNew();
        }

        /// <summary>
        /// Needs a prior updateZPStartRecordCommandSent; otherwise it only logs an error.
        /// </summary>
        public void updateZPStartRecordCommandDone()
        {
            if (null == zpStartRecordCommandTime)
            {
                logger.Error("Can't set zp start record command done time because zp record command sent time wasn't set.");
                return;
            }
            zpStartRecordCommandTime.Stop();
        }

        /// <summary>
        /// Same replace-and-log pattern as the start command: each Sent call times only the newest
        /// restore command.
        /// </summary>
        public void updateZPRecordRestoreCommandSent()
        {
            if (null != zpRecordRestoreCommandTime)
            {
                zpRecordRestoreCommandTime.Stop();
                logger.Warn("ZP record restore command sent time was already set. Override previous value." + ZpRecordRestoreCommandTime);
            }
            zpRecordRestoreCommandTime = Stopwatch.StartNew();
        }

        public void updateZPRecordRestoreCommandDone()
        {
            if (null == zpRecordRestoreCommandTime)
            {
                logger.Error("Can't set zp record restore command done time because zp record command sent time wasn't set.");
                return;
            }

            zpRecordRestoreCommandTime.Stop();
        }

        /// <summary>
        /// Same replace-and-log pattern as the start command, for the end command.
        /// </summary>
        public void updateZPEndRecordCommandSent()
        {
            if (null != zpEndRecordCommandTime)
            {
                zpEndRecordCommandTime.Stop();
                logger.Warn("ZP end record command sent time was already set. Override previous value." + ZpEndRecordCommandTime);
            }
            zpEndRecordCommandTime = Stopwatch.StartNew();
        }

        public void updateZPEndRecordCommandDone()
        {
            if (null == zpEndRecordCommandTime)
            {
                logger.Error("Can't set zp end record command done time because zp record command sent time wasn't set.");
                return;
            }

            zpEndRecordCommandTime.Stop();
        }

        /// <summary>
        /// Keeps the first start and returns early, so repeated calls do not restart the
        /// measurement.
        /// </summary>
        public void updateInitSessionRecordingFlagsStarted()
        {
            if (null != initSessionRecordingFlagsTime)
            {
                logger.Warn("Init session recording flags start time was already set. Keeping previous value.");
                return;
            }
            initSessionRecordingFlagsTime = Stopwatch.StartNew();
        }

        /// <summary>
        /// Stops the stopwatch from the first start call, so the figure spans from that call to
        /// this one.
        /// </summary>
        public void updateInitSessionRecordingFlagsDone()
        {
            if (null == initSessionRecordingFlagsTime) {
                logger.Error("Can't set init session recording flags done time because init session recording flags start time wasn't set.");
                return;
            }
            initSessionRecordingFlagsTime.Stop();
        }

        /// <summary>
        /// Closes the current idle gap before timing begins, so handling time is not counted as
        /// idle.
        /// </summary>
        public void focusChangedEventHandlingStart()
        {
            userIdleTimeEnd();

            focusChangedEventHandlingTimer.Reset();
            focusChangedEventHandlingTimer.Start();
        }

        /// <summary>
        /// Records this event's duration, then opens a new idle gap that the next handled event
        /// will close.
        /// </summary>
        public void focusChangedEventHandlingEnd()
        {
            focusChangedEventHandlingTimer.Stop();
            averageFocusChangedEventHandlingTime.updateAverage(focusChangedEventHandlingTimer.ElapsedMilliseconds);

            userIdleTimeStart();
        }

        /// <summary>
        /// Before the first userIdleTimeStart the stopwatch never ran and reads 0, so the maximum
        /// is unchanged. Example: gaps of 4000 ms and then 1500 ms leave the maximum at 4000.
        /// </summary>
        private void userIdleTimeEnd()
        {
            userIdleTimeStopwatch.Stop();
            if (maxUserIdleMillis < userIdleTimeStopwatch.ElapsedMilliseconds)
            {
                maxUserIdleMillis = userIdleTimeStopwatch.ElapsedMilliseconds;
            }
        }

        /// <summary>
        /// Reset is needed so each gap is measured on its own rather than added to earlier gaps.
        /// </summary>
        private void userIdleTimeStart()
        {
            userIdleTimeStopwatch.Reset();
            userIdleTimeStopwatch.Start();
        }

        /// <summary>
        /// Same pattern as focus handling: ends the idle gap, then times a single change event.
        /// </summary>
        public void changeEventHandlingStart()
        {
            userIdleTimeEnd();

            changeEventHandlingTimer.Reset();
            changeEventHandlingTimer.Start();
        }

        /// <summary>
        /// Adds this change event's time to its average and starts the next idle gap.
        /// </summary>
        public void changeEventHandlingEnd()
        {
            changeEventHandlingTimer.Stop();
            averageChangeEventHandlingTime.updateAverage(changeEventHandlingTimer.ElapsedMilliseconds);

            userIdleTimeStart();
        }

        /// <summary>
        /// Same pattern again for start requests: closes the idle gap and restarts the shared
        /// timer.
        /// </summary>
        public void startRequestHandlingStarted()
        {
            userIdleTimeEnd();

            startRequestHandlingTimer.Reset();
            startRequestHandlingTimer.Start();
        }

        /// <summary>
        /// Adds this start request's time to its average and starts the next idle gap.
        /// </summary>
        public void startRequestHandlingEnd()
        {
            startRequestHandlingTimer.Stop();
            averageStartRequestHandlingTime.updateAverage(startRequestHandlingTimer.ElapsedMilliseconds);

            userIdleTimeStart();
        }

        /// <summary>
        /// Closes the idle gap and restarts the end-request timer from zero.
        /// </summary>
        public void endRequestHandlingStart()
        {
            userIdleTimeEnd();

            endRequestHandlingTimer.Reset();
            endRequestHandlingTimer.Start();
        }

        /// <summary>
        /// Reads the elapsed time without stopping the timer, which keeps running until the next
        /// endRequestHandlingStart resets it. Each call adds its own entry.
        /// </summary>
        public void endRequestHandlingEnd(string transaction, string program, int screenNumber)
        {
            endRequestsInfos.Add(new EndRequestInfo(transaction, program, screenNumber, endRequestHandlingTimer.ElapsedMilliseconds));

            userIdleTimeStart();
        }

        /// <summary>
        /// TotalMilliseconds is truncated, so 12.7 ms counts as 12.
        /// </summary>
        public void updateAverageChangeEventWritingTime(TimeSpan time)
        {           
            averageChangeEventWritingTime.updateAverage((long)time.TotalMilliseconds);
        }

        /// <summary>
        /// The truncated long is stored in a float list, so only whole-millisecond values appear.
        /// </summary>
        public void updateEndRequestWritingTime(TimeSpan time)
        {
            endRequestWritingTimes.Add((long)time.TotalMilliseconds);
        }

        /// <summary>
        /// A repeated click stops and logs the old duration, then restarts timing from this click.
        /// </summary>
        public void updateStopButtonWasClicked()
        {
            if (null != recordingStopTime)
            {
                recordingStopTime.Stop();
                logger.Warn("Record stop button click time was already set. Override previous value." + RecordingStopTime);
            }
            recordingStopTime = Stopwatch.StartNew();
        }

        /// <summary>
        /// Stops the stop-button stopwatch, freezing RecordingStopTime at the time the form
        /// appeared.
        /// </summary>
        public void updateEndRecordingFormDisplayed()
        {
            if (null == recordingStopTime)
            {
                logger.Error("Can't set end recording form display time because recording stop time wasn't set.");
                return;
            }

            recordingStopTime.Stop();
        }

        /// <summary>
        /// Starts two stopwatches from the same click. Only the upload one is stopped before the
        /// warning, which logs that duration. Both are then replaced.
        /// </summary>
        public void updateRecordSaveWasClicked()
        {
            if (null != timeFromRecordingSaveToUploadProgressPage)
            {
                if (null != timeFromSavePressedToScenarioUploaded)
                {
                    timeFromSavePressedToScenarioUploaded.Stop();
                }
                logger.Warn("Record save button click time was already set. Override previous value." + TimeFromSavePressedToScenarioUploaded);
            }

            timeFromRecordingSaveToUploadProgressPage = Stopwatch.StartNew();
            timeFromSavePressedToScenarioUploaded = Stopwatch.StartNew();
        }

        /// <summary>
        /// Stops only the progress-page stopwatch; the upload stopwatch from the same click keeps
        /// running until updateScenarioUploaded.
        /// </summary>
        public void updateProgressPageDisplayed()
        {
            if (null == timeFromRecordingSaveToUploadProgressPage)
            {
                logger.Error("Can't set progress page display time because recording save time wasn't set.");
                return;
            }

            timeFromRecordingSaveToUploadProgressPage.Stop();
        }

        /// <summary>
        /// Stops the upload stopwatch started by updateRecordSaveWasClicked, which measures from
        /// the save click to the end of the upload.
        /// </summary>
        public void updateScenarioUploaded()
        {
            if (null == timeFromSavePressedToScenarioUploaded)
            {
                logger.Error("Can't set scenario uploaded time because recording save time wasn't set.");
                return;
            }

            timeFromSavePressedToScenarioUploaded.Stop();
        }

        /// <summary>
        /// Keeps the first start, so the figure covers the whole test from its first attempt.
        /// </summary>
        public void updateTestConnectionStart()
        {
            if (null != testConnectionTime)
            {
                logger.Warn("Test connection time was already set. Keeping previous value.");
                return;
            }
            testConnectionTime = Stopwatch.StartNew();
        }

        /// <summary>
        /// Stops the stopwatch from the first start call, so the figure spans from that call to
        /// this one.
        /// </summary>
        public void updateTestConnectionEnd()
        {
            if (null == testConnectionTime) {
                logger.Error("Can't set test connection end time because start time wasn't set.");
                return;
            }
            
            testConnectionTime.Stop();
        }

        /// <summary>
        /// Unlike updateTestConnectionStart, this replaces the stopwatch each time, so it reflects
        /// only the latest request.
        /// </summary>
        public void updateTestConnectionRequestStart()
        {
            if (null != testConnectionRequestTime)
            {
                logger.Warn("override testConnectionRequestTime." + TestConnectionRequestTime);
            }
            testConnectionRequestTime = Stopwatch.StartNew();
        }

        /// <summary>
        /// Stops the stopwatch of the latest request started by updateTestConnectionRequestStart.
        /// </summary>
        public void updateTestConnectionRequestEnd()
        {
            if (null == testConnectionRequestTime)
            {
                logger.Error("Can't set test connection end time because start time wasn't set.");
                return;
            }

            testConnectionRequestTime.Stop();
        }

        /// <summary>
        /// Same replace-and-log pattern as the ZP commands: only the latest attempt is timed.
        /// </summary>
        public void updateObtainSapGuiStart()
        {
            if (null != obtainSapGuiTime)
            {
                obtainSapGuiTime.Stop();
                logger.Warn("Obtain SAP gui time was already set. Override previous value." + ObtainSapGuiTime);
            }
            obtainSapGuiTime = Stopwatch.StartNew();
        }

        /// <summary>
        /// Stops the stopwatch of the latest attempt, freezing ObtainSapGuiTime.
        /// </summary>
        public void updateObtainSapGuiEnd()
        {
            if (null == obtainSapGuiTime)
            {
                logger.Error("Can't set SAP gui obtaining end time because start time wasn't set.");
                return;
            }

            obtainSapGuiTime.Stop();
        }

        /// <summary>
        /// Unlike the form flags, this one can be set back to false; the report does not include
        /// it.
        /// </summary>
        public void updateIsInF4State(bool value)
        {
            isInF4State = value;
        }

        /// <summary>
        /// One-way flag: no method here clears it once it is set.
        /// </summary>
        public void updateChooseSessionFormDisplayed()
        {
            chooseSessionFormDisplayed = true;
        }

        public void updateErrorMessageFormDisplayed()
        {
            errorMessageFormDisplayed = true;
        }

        public void updateSapErrorMessageFormDisplayed()
        {
            sapErrorMessageFormDisplayed = true;
        }

        public void updateSapErrorMessageWithGuideLinkFormDisplayed()
        {
            sapErrorMessageWithGuideLinkFormDisplayed = true;
        }
 
        public void updateConfigureProxyFormDisplayed()
        {
            configureProxyFormDisplayed = true;
        }

        /// <summary>
        /// These three stamp the current DateUtils.CurrentTimeMillis value and overwrite any
        /// earlier stamp on each call.
        /// </summary>
        public void updateClickonceT3Start()
        {
            clickonceT3Start = DateUtils.CurrentTimeMillis();
        }

        public void updateClickonceT3End()
        {
            clickonceT3End = DateUtils.CurrentTimeMillis();
        }

        public void updateClickonceT2()
        {
            clickonceT2 = DateUtils.CurrentTimeMillis();
        }
    }
}
