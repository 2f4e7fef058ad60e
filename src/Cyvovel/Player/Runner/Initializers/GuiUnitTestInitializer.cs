/*
 * Starts the application in ad-hoc test or unit-test mode. When the task is ready, it downloads
 * the playback data and parses it into a Test. It registers the task and, for the insert-steps
 * mode, the requirement, then stores the test in the app context and initializes recording. On
 * success it closes the task page and starts the recorder. If no test was obtained, it hides the
 * loading view and shows an error box instead.
 */
using Cyvovel.Player.Gui;
using System;
using WeltaRa.Browser;
using EvleVio.Localization;
using EvleVio;
using WeltaRa.PlayerData;
using NLog;
using WeltaRa.Data.Enums;
using WeltaRa.IoC;
using WeltaRa.Config;
using CyvovelPlayer.Wpf.Interfaces;
using CyvovelPlayer.Wpf.Events;
using TelraVan;
using System.Windows;
using Cyvovel.Player.WebSite;
using GalaSoft.MvvmLight.Messaging;

namespace Cyvovel.Player.Runner.Initializers
{
    public class GuiUnitTestInitializer : BaseSapGuiInitializer
    {
        public static NLog.Logger logger = LogManager.GetCurrentClassLogger();

        #region GuiUnitTestInitializer

        protected override void InitBySite()
        {
            logger.Info("--- starting application in Ad-Hoc test \\ Unit-Test mode ---");

            // When the task is not ready, nothing happens: no progress update and no recorder
            // start.
            if (CheckIfTaskReady())
            {
                SetInfoText(CyvovelStrings.RetrieveTestData);
                Test test = initPlaybackTest();
                
                // Both branches finish progress and hide the loading view, but only a retrieved
                // test starts the recorder.
                if (test != null)
                {
                    BrowserConnector.getInstance().closeTaskPage(test.TaskId);
                    UpdateProgress(100);
                    Messenger.Default.Send(new HideRecorderLoadingViewEvent());

                    IocContainer.Container.Resolve<IRecorderInitializer>().Start();
                }
                else
                {
                    UpdateProgress(100);
                    Messenger.Default.Send(new HideRecorderLoadingViewEvent());
                    handleMissingTestError();
                }
            }
        }

        /// <summary>
        /// The message box gets a title, a localized text with the corporate name, a Close button
        /// and a help link.
        /// </summary>
        private void handleMissingTestError()
        {           
           Messenger.Default.Send(new OpenCyvovelMessageBoxEvent(MessageBoxResult.None
                , CyvovelStrings.CyvovelRecorderTitle
                , string.Format(CyvovelStrings.TheTestCannotBeDownloadedFromTheX0SitePlea, CorporateFinals.CORPORATE_NAME),
                 CyvovelStrings.Close, null, "https://support.example/Troubleshooting/Access-denied-403-Current-session-has-been-terminated-Error-Message.htm?Type=SAP"));           
        
        }

        private Test initPlaybackTest()
        {
            Test test = null;
            DownloadPlaybackDataResponse downloadTestResponse = WebSite.PlayerWebSiteFacade.GetInstance().RetrievePlaybackData();

            // Progress is set to 60 once data arrives and to 90 after parsing. A null response
            // returns a null test.
            if (downloadTestResponse != null)
            {
                UpdateProgress(60);
                test = TestXmlParser.parseTestXml(downloadTestResponse);
                UpdateProgress(90);
                WebSite.PlayerWebSiteFacade.GetInstance().InitTaskId(test.TaskId);

                // In this mode one placeholder step with empty HTML activity and expected result
                // is appended to the parsed test.
                if (Context.LaunchMode == LaunchMode.RecordToInsertTestSteps)
                {
                    WebSite.PlayerWebSiteFacade.GetInstance().InitRequirementTaskId(downloadTestResponse.requirementId);
                    BrowserConnector.getInstance().initRequirementTaskId(downloadTestResponse.requirementId);
                    TestStep testStep = new TestStep
                    {
                        Test = test,
                        Activity = "<html></html>",
                        ExpectedResult = "<html></html>"
                    };
                    test.Steps.Add(testStep);
                }

                // The test is stored in the context before InitRecording runs, and the raw
                // response is kept on PlayerNavigator.
                PlayerAppContext.GetInstance().Test = test;

                InitRecording(downloadTestResponse);
                PlayerNavigator.GetInstance().DownloadPlaybackData = downloadTestResponse;
            }

            return test;
        }

        #endregion

    }
}
