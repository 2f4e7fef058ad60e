using System.Collections.Generic;

namespace TelraVan.WebRecorder.Context
{
    /// <summary>
    /// Both factory methods load a dictionary of rules files keyed by file name into the current
    /// WebRecorderContext and return it.
    /// </summary>
    public class WebRecorderContextFactory
    {
        public static WebRecorderContext CreateInstance()
        {
            RulesFilesReader filesReader = new RulesFilesReader();

            // The false argument is passed to RulesFilesReader.Read; its meaning is defined by
            // that reader.
            Dictionary<string, RulesFile> rulesFilesByFileName = filesReader.Read(false);

            new WebRecorderContextOneTimeInitializer().Initialize(rulesFilesByFileName);
            return WebRecorderContext.CurrentContext;
        }

        /// <summary>
        /// Loads rules from the given folder rather than through the reader's default source.
        /// </summary>
        public static WebRecorderContext CreateInstanceFromDisk(string testRulesFolder)
        {
            RulesFilesReader filesReader = new RulesFilesReader();

            Dictionary<string, RulesFile> rulesFilesByFileName = filesReader.ReadFromDisk(testRulesFolder);

            new WebRecorderContextOneTimeInitializer().Initialize(rulesFilesByFileName);
            return WebRecorderContext.CurrentContext;
        }
    }
}
