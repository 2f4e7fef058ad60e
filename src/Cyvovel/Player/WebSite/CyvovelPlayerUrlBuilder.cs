/*
 * Builds page, screenshot and download URLs for the player by joining fixed paths and query
 * strings to the site base URL given at construction. Several methods also read live state from
 * the PlayerAppContext singleton, such as the current project id or recording, so their results
 * depend on the context at call time.
 */
using WeltaRa.Browser;
using WeltaRa.Config;
using WeltaRa.Data;
using WeltaRa.PlayerData;
using TelraVan;
using System;
using System.Text;

namespace Cyvovel.Player.WebSite
{
    class CyvovelPlayerUrlBuilder : ISiteUrlBuilder
    {
        /// <summary>
        /// Base address placed in front of every site-relative path with no separator added, so it
        /// must end with a slash for the joined URLs to be well formed.
        /// </summary>
        private string siteUrl;

        public CyvovelPlayerUrlBuilder(String siteUrl)
        {
            this.siteUrl = siteUrl;
        }

        /// <summary>
        /// With task id 42 this yields siteUrl + "site/pages/taskDetails.jsf?&amp;taskId=42".
        /// </summary>
        public string BuildTaskPageUrl(int applicativeTaskId)
        {
            return siteUrl + "site/pages/taskDetails.jsf?&taskId=" + applicativeTaskId;
        }

        /// <summary>
        /// Overloads taking a project id are refused when running from the site, so callers must
        /// use the single-argument forms.
        /// </summary>
        public string BuildTaskPageUrl(int projectId, int applicativeTaskId)
        {
            throw new NotSupportedException(
                        "This method is not supported when the player is executed from the " + CorporateFinals.CORPORATE_NAME + " site");
        }

        public string BuildScenarioPageUrl(int applicativeScenarioId)
        {
            return siteUrl + "site/pages/scenarioDetails.jsf?&scenarioId=" + applicativeScenarioId;
        }

        public string BuildScenarioPageUrl(int projectId, int scenarioId)
        {
            throw new NotSupportedException(
                        "This method is not supported when the player is executed from the " + CorporateFinals.CORPORATE_NAME + " site");
        }

        /// <summary>
        /// The scenario URL already has a query string, so the tab parameter is joined with
        /// "&amp;".
        /// </summary>
        public string BuildScenarioPageOnDatasetTabUrl(int applicativeScenarioId)
        {
            return BuildScenarioPageUrl(applicativeScenarioId) + "&selectedTab=datasetTab";
        }

        public string BuildViewDefectPageUrl(int defectId)
        {
            // Defects are shown on the task details page, so the defect id is passed as the task
            // id.
            return BuildTaskPageUrl(defectId);
        }

        public string BuildCreateDefectPageUrl()
        {
            throw new NotImplementedException();
        }

        public string BuildCreateDefectPageUrl(DefectData defectData)
        {
            StringBuilder stringBuilder = new StringBuilder(siteUrl);

            stringBuilder.Append("site/pages/taskDetails.jsf?");

            return stringBuilder.ToString();
        }

        public string BuildUserGuideUrl()
        {
            throw new NotImplementedException();
        }

        public string BuildTrainingCenterPage()
        {
            throw new NotImplementedException();
        }

        public string BuildScreenshotPageUrl(String fileName, String groupId)
        {
            // Both values are inserted as given, so callers must pass URL-safe text; the uid is
            // fetched from the facade singleton on each call.
            return siteUrl + "playerScreenshot/?action=downloadScreenshot&filename=" + fileName + "&groupId=" + groupId + "&uid=" + PlayerWebSiteFacade.GetInstance().GetUid();
        }

        public string BuildUrlFromRelativePath(String relativePath)
        {
            return siteUrl + relativePath;
        }

        public string BuildTmTestPageUrl(Int32 tmTestId)
        {
            // Project id comes from the context at call time, not from construction.
            return siteUrl + "site/rdx/tm/" + PlayerAppContext.GetInstance().ProjectId + "/execution/directTestDetails/" + tmTestId;
        }

        /// <summary>
        /// Download Url of Attached file.
        /// </summary>
        public string BuildTmAttachmentDownloadUrl(string guid, int projectId)
        {            
            // The cast throws InvalidCastException unless the current recording is a
            // CyvovelTMRecording, so call this only during a TM recording.
            CyvovelTMRecording cyvovelTMRecording = (CyvovelTMRecording)PlayerAppContext.GetInstance().ModelSpecificRecording;
            int stepId = cyvovelTMRecording.TmStepId;
            int stepNum = cyvovelTMRecording.TmStepOrderIndex;  

            // Uses the projectId argument rather than the context's project id.
            return string.Format("/downloadTmFiles?type=asAttachment&guid={0}&stepId={1}&stepNum={2}&projectId={3}" , guid, stepId, stepNum, projectId);
        }

        public string BuildTestExecutionEvidencePageUrl(Int32 testExecutionId)
        {
            // Project id is joined into the format string itself, while siteUrl and the execution
            // id fill {0} and {1}.
            return string.Format("{0}" + "site/rdx/tm/" + PlayerAppContext.GetInstance().ProjectId + "/stepShowEvidence/{1}",
                                    siteUrl, testExecutionId);

        }
    }
}
