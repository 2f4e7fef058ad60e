/*
 * Plain parameter bag with public fields and no behavior, holding identifiers, flags and names
 * that describe how a test run is started.
 */
namespace WeltaRa.WebSite.RequestXml
{
    public class MyTestInitParams
    {
          public string myTestUid;
        public string launchedBy;
        public string playerLaunchMode;
        public bool markAsRunning;
        public int projectId;
        public int userId;
        public int taskId;
        public int scenarioId;
        public bool resumeRun;
        public int qcTestInstanceId;
        public int qcTestSetId;

        public string syncedScenarioUid;

        public string qcUserName;
        public string qcFolderPath;
        public string qcInstantTestFolderId;
      
        /// <summary>
        /// A single name and value pair, not a collection of parameters.
        /// </summary>
        public string paramName;
        public string paramValue;

        public int externalApplicationRunId;
        public bool seamless;

        
        public int dataSetId;

    }
}
