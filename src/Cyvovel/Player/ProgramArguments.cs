/*
 * Holds the parsed command-line values for one launch. A new instance has launch mode and
 * launch-by set to NONE, and it counts as not valid until AreAllArgumentsValid is set.
 */
using WeltaRa.Data.Enums;

namespace Cyvovel.Player
{
    public class ProgramArguments
    {
        public string PlayerUid { get; set; }
        public string QcUserName { get; set; }
        public string QcFolderPath { get; set; }
        public string QcInstantTestFolderId { get; set; }
        public string ServerUrl { get; set; }
        public string ParamName { get; set; }
        public string ParamValue { get; set; }
        public bool IsSeamless { get; set; }

        private const int INVALID_QC_EXTERNAL_APPLICATION_RUN_ID = -1;
        /// <summary>
        /// A value of -1 marks an absent run id; the web-site parameters clamp it to 0.
        /// </summary>
        public int ExternalApplicationRunId = INVALID_QC_EXTERNAL_APPLICATION_RUN_ID;
        public LaunchMode LaunchMode { get; set; }
        public LaunchBy LaunchBy { get; set; }
        public bool AreAllArgumentsValid { get; set; }
        public bool tamperedJavaCheck { get; set; }

        public ProgramArguments()
        {
            LaunchMode = LaunchMode.NONE;
            LaunchBy = LaunchBy.NONE;
        }

        public int stepIdToBreak
        {
            get;
            set;
        }
    }
}
