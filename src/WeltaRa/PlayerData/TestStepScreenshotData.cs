namespace WeltaRa.PlayerData
{
    /// <summary>
    /// The screenshot files of a step: one for the activity and one for the expected result, in
    /// a group.
    /// </summary>
    public class TestStepScreenshotData
    {
        public string ActivityScreenshotFileName { get; set; }

        public string ExpectedScreenshotFileName { get; set; }

        public string GroupId { get; set; }
    }
}
