/*
 * Builds site page URLs as strings. Task and scenario pages can be built with or without an
 * explicit project id. It also builds defect view and create pages, the user guide, the training
 * center, screenshot, TM test and attachment-download pages, and execution-evidence pages. Any
 * other page comes from a relative path.
 */
using System;
using WeltaRa.Data;

namespace WeltaRa.Browser
{
    public interface ISiteUrlBuilder
    {
        String BuildTaskPageUrl(int taskId);
        String BuildTaskPageUrl(int projectId, int taskId);
        String BuildScenarioPageUrl(Int32 scenarioId);
        String BuildScenarioPageUrl(int projectId, Int32 scenarioId);
        String BuildScenarioPageOnDatasetTabUrl(Int32 scenarioId);
        String BuildViewDefectPageUrl(Int32 defectId);
        String BuildCreateDefectPageUrl();
        String BuildCreateDefectPageUrl(DefectData defect);
        String BuildUserGuideUrl();
        String BuildTrainingCenterPage();
        String BuildScreenshotPageUrl(String fileName, String groupId);
        String BuildUrlFromRelativePath(String relativePath);
        String BuildTmTestPageUrl(Int32 tmTestId);
        String BuildTmAttachmentDownloadUrl(String guid, int projectId);
        String BuildTestExecutionEvidencePageUrl(Int32 testExecutionId);
    }
}
