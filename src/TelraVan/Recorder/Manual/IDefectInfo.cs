/*
 * Base for defect sources. Subclasses supply a description and a capture, while the base keeps a
 * per-instance counter, starting at 1, for naming defect screenshot files.
 */
namespace TelraVan.Recorder.Manual
{
    public abstract class IDefectInfo
    {
        private const string DEFECT_FILE_PREFIX = "Defect";
        private int defectScreenshotCounter = 1;


        public abstract string GetDefectDescription();

        public abstract string CaptureFromDefect();

        public string GetDefectFilePrefix()
        {
            return DEFECT_FILE_PREFIX;
        }

        public string GetDefectFilename()
        {
            // With the counter at 3 this returns Defect3. The counter does not move here, so the
            // next name differs only after IncreaseDefectScreenshotCounter or
            // SetDefectScreenshotCounter.
            return DEFECT_FILE_PREFIX + defectScreenshotCounter.ToString();
        }

        public void IncreaseDefectScreenshotCounter()
        {
            defectScreenshotCounter++;
        }

        public int GetDefectScreenshotCounter()
        {
            return defectScreenshotCounter;
        }

        public void SetDefectScreenshotCounter(int value)
        {
            defectScreenshotCounter = value;
        }

    }
}
