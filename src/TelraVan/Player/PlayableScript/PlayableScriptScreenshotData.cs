/*
 * Holds a step's activity and expected screenshot file names, their original names, and its
 * screenshot group id.
 */
using System;

namespace TelraVan.Player.PlayableScript
{
    [System.Serializable]
    public class PlayableScriptScreenshotData
    {
        public string ActivityFileName { get; set; }
        public string ExpectedFileName { get; set; }
        public string ScreenshotGroupId { get; set; }
        public string OriginalActivityFileName { get; set; }
        public string OriginalExpectedFileName { get; set; }
    }
}
