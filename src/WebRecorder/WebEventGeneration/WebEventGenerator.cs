/*
 * Feeds each raw event through RawEventsProcessor and then EventsCorrectionManager, and hands
 * every resulting web event to WebActionGenerator. Events already marked as dummy or web fallback
 * skip that pipeline and go straight to the action generator as dummy web events. So does any
 * event whose processing throws. Failures while building a dummy are only logged.
 */
using System.Collections.ObjectModel;
using NLog;
using WeltaRa.Log;
using TelraVan.WebRecorder.Model;
using WebRecorderUtils;
using static WeltaRa.Log.LoggerExtensions;

namespace WebRecorder.WebEventGeneration;

public class WebEventGenerator : IWebEventGenerator
{
    private readonly RawEventsProcessor rawEventsProcessor;
    private readonly ScreenshotsManager screenshotsManager;
    private readonly WebActionGeneration.WebActionGenerator webActionGenerator;
    private readonly EventsCorrectionManager eventsCorrectionManager;

    private readonly Logger logger = LogManager.GetCurrentClassLogger();

    public WebEventGenerator(RawEventsProcessor rawEventsProcessor,
        ScreenshotsManager screenshotsManager,
        WebActionGeneration.WebActionGenerator webActionGenerator,
        EventsCorrectionManager eventsCorrectionManager)
    {
        this.rawEventsProcessor = rawEventsProcessor;
        this.screenshotsManager = screenshotsManager;
        this.webActionGenerator = webActionGenerator;
        this.eventsCorrectionManager = eventsCorrectionManager;
    }

    /// <summary>
    /// Example: a raw event with DummyReason NONE that makes the corrections throw is logged and
    /// becomes a dummy with PROCESS_EC_FAILURE. Events already passed to the action generator
    /// before the throw stay sent.
    /// </summary>
    public void Process(WebRawEvent rawEvent, string dateFormat, bool useAiAsRecordingFallback)
    {
        // The incoming DummyReason is kept on the dummy, including for web-fallback events whose
        // reason may still be NONE.
        if (rawEvent.DummyReason != DummyReason.NONE || rawEvent.IsWebFallback)
        {
            CreateDummyWebEvent(rawEvent, rawEvent.DummyReason);
            return;
        }

        try
        {
            Debug(logger, LogCyvovelContext.RecorderCoreDebug,
                "ScriptBuilder-TRACE: Web Event Generator: process raw event to web event ");
            var webGeneratedEvents = rawEventsProcessor.ProcessNewRawEvent(rawEvent);
            Debug(logger, LogCyvovelContext.RecorderCoreDebug,
                "ScriptBuilder-TRACE: Web Event Generator: web events count:" + webGeneratedEvents.Count);

            var correctedEvents = eventsCorrectionManager.CorrectRawEvents(webGeneratedEvents);
            Debug(logger, LogCyvovelContext.RecorderCoreDebug,
                "ScriptBuilder-TRACE: Web Event Generator: corrected web events count:" + correctedEvents.Count);

            HandleProcessedRawEvent(correctedEvents, dateFormat, useAiAsRecordingFallback);
        }
        catch (Exception e)
        {
            string logTxt = "Failure during WebEvent Geneartion";
            if (rawEvent != null)
            {
                logTxt += " from rawEvent: " + rawEvent.ToString();
            }
            Error(logger, e, LogCyvovelContext.RecorderCoreDebug, logTxt);

            CreateDummyWebEvent(rawEvent, DummyReason.PROCESS_EC_FAILURE);
        }
    }

    /// <summary>
    /// A dummy is forwarded only if the raw event has a screenshot that has or gets a ScreenshotId;
    /// otherwise it is dropped silently. It is sent with an empty date format and with AI fallback
    /// off.
    /// </summary>
    private void CreateDummyWebEvent(WebRawEvent rawEvent, DummyReason dummyReason)
    {
        var dummyWebEvent = new WebEvent { RawEvent = rawEvent, DummyReason = dummyReason };

        try
        {
            if (rawEvent.Screenshot == null)
            {
                return;
            }

            // A set ScreenshotId marks an earlier save. Only when it is missing is the bitmap
            // saved, with the id taken from ScreenshotName right after.
            if (rawEvent.Screenshot.ScreenshotId == null)
            {
                dummyWebEvent.RawEvent.Screenshot.Path = screenshotsManager.SaveScreenshotAndDisposeBitmap(rawEvent.Screenshot);
                dummyWebEvent.RawEvent.Screenshot.ScreenshotId = screenshotsManager.ScreenshotName;
            }

            // If the id is still null after that, nothing is sent.
            if (dummyWebEvent.RawEvent.Screenshot.ScreenshotId == null)
            {
                return;
            }

            webActionGenerator.Process(dummyWebEvent, "", false);
        }
        catch (Exception e)
        {
            string logTxt = "Failure during dummy WebEvent Geneartion";
            if (rawEvent != null)
            {
                logTxt += " from rawEvent: " + rawEvent.ToString();
            }
            Error(logger, e, LogCyvovelContext.RecorderCoreDebug, logTxt);
        }
    }

    /// <summary>
    /// Events are sent one at a time in the order of the corrected collection.
    /// </summary>
    public void HandleProcessedRawEvent(Collection<WebEvent> generatedEvents, string dateFormat, bool useAiAsRecordingFallback)
    {
        foreach (var webEvent in generatedEvents)
        {
            Debug(logger, LogCyvovelContext.RecorderCoreDebug,
                "ScriptBuilder-TRACE: Sending to webAction Generator");
            webActionGenerator.Process(webEvent, dateFormat, useAiAsRecordingFallback);
        }
    }

    /// <summary>
    /// Passes an already built action straight to the action generator, with no event processing.
    /// </summary>
    public void PassReadyWebAction(WebAction webAction)
    {
        webActionGenerator.PassReadyWebAction(webAction);
    }
}
