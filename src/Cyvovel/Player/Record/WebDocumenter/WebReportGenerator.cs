using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using NLog;
using Cyvovel.Model;
using TelraVan.WebRecorder.Model;
using WebRecorder.Rules;

namespace Cyvovel.Player.Record.WebDocumenter
{
    /// <summary>
    /// Writes the web documenter's steps as the documenter model (RecordingSession, as the
    /// universal documenter's ud.xml): one application recording per web application, one step
    /// per web step with its screenshots and table data, one text action per web action (its
    /// evidence with the action's message parameters filled in).
    /// </summary>
    public static class WebReportGenerator
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The file is outputFolder + xmlFilename; resultsFolder is not used by the web model.
        /// </summary>
        public static void GenerateModelXml(string resultsFolder, string outputFolder, List<WebStep> webSteps, string xmlFilename)
        {
            var session = new RecordingSession();
            var messageParametersBuilder = new MessageParametersBuilder();
            ApplicationRecording appRecording = null;
            int stepIndex = 1;
            foreach (WebStep webStep in webSteps)
            {
                string appName = webStep.FirstWebAction != null ? webStep.FirstWebAction.ApplicationName : null;
                if (appRecording == null || appRecording.AppName != appName)
                {
                    appRecording = new ApplicationRecording { AppName = appName, AppDescription = webStep.BrowserTypeAndVersion };
                    session.ApplicationsRecordings.Add(appRecording);
                }
                var step = new Step
                {
                    StepIndex = stepIndex++,
                    ActivityImageName = ImageName(webStep.ActivityScreenshot),
                    ExpectedImageName = ImageName(webStep.ExpectedScreenshot),
                    IsDummy = webStep.IsDummy,
                    Browser = webStep.BrowserTypeAndVersion,
                    IsStepInTable = webStep.IsStepInTable,
                    TableEvidence = webStep.TableEvidence,
                    TableId = webStep.TableId,
                    TableCurrentRowNum = webStep.TableCurrentRowNum
                };
                int actionIndex = 0;
                step.Actions = webStep.WebActions
                    .Select(action => (AbstractAction)new TypeTextAction { Text = messageParametersBuilder.FormatEvidenceMessage(action.Evidence, action.MessageParameters), ActionIndex = actionIndex++ })
                    .ToList();
                appRecording.Steps.Add(step);
            }

            Directory.CreateDirectory(outputFolder);
            using (TextWriter writer = new StreamWriter(outputFolder + xmlFilename, false))
            {
                new XmlSerializer(typeof(RecordingSession)).Serialize(writer, session);
            }
            logger.Info("web documenter model written with " + (stepIndex - 1) + " steps to " + outputFolder + xmlFilename);
        }

        private static string ImageName(Cyvovel.Model.Screenshot screenshot)
        {
            return screenshot == null || screenshot.Path == null ? null : Path.GetFileName(screenshot.Path);
        }
    }
}
