/*
 * Fans recorder calls out to the engines added through AddRecorderEngine, in the order they were
 * added. Most calls just forward to each engine. Validity, screen description and web-recorder
 * state combine the engines' answers. Engines must be added before ValidateRecordingEngines and
 * the Register methods, because handlers attach only to engines already in the list. Screenshot
 * upload bypasses the engines and goes to the recorder manager's handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using WeltaRa.PlayerData;
using Cyvovel.Player.Interfaces;
using Cyvovel.Player.Record.WebDocumenter;
using TelraVan;

namespace Cyvovel.Player.Record
{
    public class MultiRecorderEngine : IRecorderEngine
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        public IRecordersDomains RecordersDomains { get; private set; }
        /// <summary>
        /// Starts empty and is filled only by AddRecorderEngine.
        /// </summary>
        private readonly List<IRecorderEngine> recorderEngineList;
        public MultiRecorderEngine(IRecordersDomains recorderDomains)
        {
            recorderEngineList = new List<IRecorderEngine>();
            RecordersDomains = recorderDomains;
        }

        public void AddRecorderEngine(IRecorderEngine engine)
        {
            recorderEngineList.Add(engine);
        }

        /// <summary>
        /// The first engine implementing ISAPRecorderEngine, or null when none was added.
        /// </summary>
        public ISAPRecorderEngine GetSapRecorderEngine()
        {
            return (ISAPRecorderEngine)recorderEngineList.FirstOrDefault(x => x is ISAPRecorderEngine);
        }

        /// <summary>
        /// An exception from one engine ends the loop, so later engines are not started. Only
        /// StopRecording and StopWebRecorder catch per engine.
        /// </summary>
        public void StartRecording()
        {
            logger.Info("Start  StartRecording(), recorders count - " + recorderEngineList.Count);
            foreach (var engine in recorderEngineList)
            {
                logger.Info("run StartRecording() for class - " + engine.GetType().Name);
                engine.StartRecording();
            }
            logger.Info("End  StartRecording()");
        }

        public void RestartRecording()
        {
            logger.Info("Start  RestartRecording()");
            foreach (var engine in recorderEngineList)
            {
                engine.RestartRecording();
            }
            logger.Info("End  RestartRecording()");
        }

        /// <summary>
        /// Each engine's failure is logged and the loop goes on, so one failing engine does not
        /// keep the others recording.
        /// </summary>
        public void StopRecording(bool keepRecord)
        {
            logger.Info("Start StopRecording(). keepRecord=" + keepRecord);
            foreach (var engine in recorderEngineList)
            {
                try
                {
                    engine.StopRecording(keepRecord);
                }
                catch (Exception ex)
                {
                    logger.ErrorException("Failed to stopRecording in engine " + engine.GetType(), ex);
                }
            }
            logger.Info("End StopRecording()");
        }

        public void FillUploadLogRequest(UploadLogRequest req)
        {
            logger.Info("Start FillUploadLogRequest()");
            foreach (var engine in recorderEngineList)
            {
                engine.FillUploadLogRequest(req);
            }
            logger.Info("End FillUploadLogRequest()");
        }

        public void FillRecordingDataEntryList(List<RecordingDataEntry> recordingDataEntryList)
        {
            logger.Info("Start FillRecordingDataEntryList()");
            foreach (var engine in recorderEngineList)
            {
                engine.FillRecordingDataEntryList(recordingDataEntryList);
            }
            logger.Info("End FillRecordingDataEntryList()");
        }

        public void CancelRecording()
        {
            logger.Info("Start CancelRecording()");
            foreach (var engine in recorderEngineList)
            {
                engine.CancelRecording();
            }
            logger.Info("End CancelRecording()");
        }

        public void FocusRecordedWindow()
        {
            foreach (var engine in recorderEngineList)
            {
                engine.FocusRecordedWindow();
            }
        }

        /// <summary>
        /// Stops only WebDocumenterEngine instances and leaves the other engines recording; each
        /// error is logged separately.
        /// </summary>
        internal void StopWebRecorder(bool keepRecord)
        {
            foreach (var engine in recorderEngineList)
            {
                try
                {
                    if (engine is WebDocumenterEngine)
                    {
                        engine.StopRecording(keepRecord);
                    }
                }
                catch (Exception ex)
                {
                    logger.ErrorException("Failed to stopRecording in engine " + engine.GetType(), ex);
                }
            }
        }

        /// <summary>
        /// The recording is valid when at least one engine reports valid. Messages from every
        /// engine, valid or not, are merged in list order. With no engines, the result is invalid
        /// with an empty message list.
        /// </summary>
        public RecordingValidity GetRecordingValidity()
        {
            logger.Debug("Start GetRecordingValidity()");
            bool isRecordedValid = false;
            List<string> messageList = new List<string>();

            foreach (var engine in recorderEngineList)
            {
                RecordingValidity recordingValidity = engine.GetRecordingValidity();
                if (recordingValidity.IsValid)
                {
                    isRecordedValid = true;
                }
                if (recordingValidity.MessageList != null)
                {
                    messageList.AddRange(recordingValidity.MessageList);
                }
            }

            RecordingValidity result;
            if (isRecordedValid)
            {
                logger.Info("at least one recorder engine is valid. So record is valid");
                result = RecordingValidity.createValid(messageList);
            }
            else
            {
                logger.Info("no recorder engine is valid. So record is not valid");
                result = RecordingValidity.createInvalid(messageList);
            }

            logger.Info("End GetRecordingValidity()");
            return result;
        }

        /// <summary>
        /// Attaches the handler to each engine already added; an engine added afterwards does not
        /// receive it. The other Register methods below work the same way.
        /// </summary>
        public void RegisterStartProcessing(EventHandler<EventArgs> eventHandler)
        {
            foreach (var engine in recorderEngineList)
            {
                engine.RegisterStartProcessing(eventHandler);
            }

        }

        public void RegisterEndProcessing(EventHandler<EventArgs> eventHandler)
        {
            foreach (var engine in recorderEngineList)
            {
                engine.RegisterEndProcessing(eventHandler);
            }
        }

        public void RegisterCurrentRecordedScreenChange(EventHandler<ScreenChangedEventArgs> eventHandler)
        {
            foreach (var engine in recorderEngineList)
            {
                engine.RegisterCurrentRecordedScreenChange(eventHandler);
            }
        }

        public void RegisterUnexpectedRecordingTermination(EventHandler<TerminateEventArgs> eventHandler)
        {
            foreach (var engine in recorderEngineList)
            {
                engine.RegisterUnexpectedRecordingTermination(eventHandler);
            }
        }

        /// <summary>
        /// As with StartRecording, an exception from one engine stops the later ones from shutting
        /// down.
        /// </summary>
        public void ShutDown()
        {
            logger.Info("Start ShutDown()");
            foreach (var engine in recorderEngineList)
            {
                engine.ShutDown();
            }
            logger.Info("End ShutDown()");
        }

        /// <summary>
        /// Goes straight to the recorder manager's screenshot handler; no engine is involved.
        /// </summary>
        public void UploadScreenshot(string fullFileName, string screenshotId)
        {
            RecorderMgr.getInstance().ScreenshotHandler.UploadScreenshot(fullFileName, screenshotId);
        }


        /// <summary>
        /// Joins the non-null descriptions with newlines: A, null and B give A and B on two lines.
        /// Returns null when no engine has a description.
        /// </summary>
        public string GetCurrentRecordedScreenDesc()
        {
            string conctatenatedMsg = null;
            foreach (var engine in recorderEngineList)
            {
                string screenDesc = engine.GetCurrentRecordedScreenDesc();
                if (screenDesc != null)
                {
                    if (conctatenatedMsg != null)
                    {
                        conctatenatedMsg += "\n";
                    }
                    conctatenatedMsg += screenDesc;
                }
            }

            return conctatenatedMsg;
        }

        /// <summary>
        /// Throws InitializationException when no engine was added, so call it after the
        /// AddRecorderEngine calls.
        /// </summary>
        public void ValidateRecordingEngines()
        {
            logger.Info("number of recived recorders - " + recorderEngineList.Count);

            if (recorderEngineList == null || recorderEngineList.Count == 0)
            {
                throw new InitializationException("Failed to initialize MultiRecorderEngine: recorderEngineList is emplty");
            }
        }

        /// <summary>
        /// Answers from the first WebDocumenterEngine in the list. With no such engine it returns
        /// true.
        /// </summary>
        public bool IsWebRecorderRecorded()
        {
            foreach (var engine in recorderEngineList)
            {
                if (engine is WebDocumenterEngine)
                {
                    WebDocumenterEngine webDocEngine = (WebDocumenterEngine)engine;
                    return webDocEngine.IsRecorderStarted;
                }
            }
            return true;
        }
    }
}
