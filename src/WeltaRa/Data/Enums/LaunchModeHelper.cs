/*
 * Extension predicates that sort LaunchMode values into families (SAP, Oracle and generic, each
 * split into player and recorder modes) plus unit-test, ad hoc and synchronizer modes. The
 * composite checks are built from the per-family ones, so adding a mode to a base list such as
 * IsSapRecorder also changes IsRecorder, IsSapProject and any other check that calls it. Equals
 * and == give the same result on these enum values. Example: APPENDER makes IsSapRecorder,
 * IsRecorder, IsSapProject and IsAppendMode true and IsPlayer false.
 */
namespace WeltaRa.Data.Enums
{
    public static class LaunchModeHelper
    {
        /// <summary>
        /// True for PLAYER, PLAYER_OUTLINE, ORACLE_PLAYER and GENERIC_PLAYER; no recorder mode is
        /// included.
        /// </summary>
        public static bool IsPlayer(this LaunchMode launchMode)
        {
            return IsSapPlayer(launchMode) || IsOraclePlayer(launchMode) || IsGenericPlayer(launchMode);
        }

        public static bool IsSapPlayer(this LaunchMode launchMode)
        {
            return launchMode.Equals(LaunchMode.PLAYER) || launchMode.Equals(LaunchMode.PLAYER_OUTLINE);
        }

        public static bool IsOraclePlayer(this LaunchMode launchMode)
        {
            return launchMode.Equals(LaunchMode.ORACLE_PLAYER);
        }

        public static bool IsGenericPlayer(this LaunchMode launchMode)
        {
            return launchMode.Equals(LaunchMode.GENERIC_PLAYER);
        }

        /// <summary>
        /// Covers the generic player and all three generic recorder modes, so it spans both the
        /// player and recorder families.
        /// </summary>
        public static bool IsGeneric(this LaunchMode launchMode)
        {
            return IsGenericPlayer(launchMode) || IsGenericRecorder(launchMode);
        }

        /// <summary>
        /// Compares ORACLE_PLAYER directly rather than through IsOraclePlayer; the result is the
        /// same, and IsOracleProject gives identical answers.
        /// </summary>
        public static bool IsOracle(this LaunchMode launchMode)
        {
            return IsOracleRecorder(launchMode) || launchMode.Equals(LaunchMode.ORACLE_PLAYER);
        }

        /// <summary>
        /// Delegates entirely to IsOracle, so generic and SAP modes are never web modes.
        /// </summary>
        public static bool IsWeb(this LaunchMode launchMode)
        {
            return IsOracle(launchMode);
        }

        public static bool IsRecorder(this LaunchMode launchMode)
        {
            return IsSapRecorder(launchMode) || IsOracleRecorder(launchMode) || IsGenericRecorder(launchMode);
        }

        /// <summary>
        /// Appender, template, requirement and both instant-test variants count as SAP recorders,
        /// so IsRecorder and IsSapProject are true for them too.
        /// </summary>
        public static bool IsSapRecorder(this LaunchMode launchMode)
        {
            return launchMode.Equals(LaunchMode.RECORDER)  || 
                   launchMode.Equals(LaunchMode.RECORDER_FROM_REQUIREMENT) || 
                   launchMode.Equals(LaunchMode.APPENDER) || 
                   launchMode.Equals(LaunchMode.RECORDER_FROM_TEMPLATE) || 
                   launchMode.Equals(LaunchMode.RECORDER_INSTANT_TEST) || 
                   launchMode.Equals(LaunchMode.RECORDER_INSTANT_TEST_SEAMLESS);
        }

        public static bool IsGenericRecorder(this LaunchMode launchMode)
        {
            return launchMode.Equals(LaunchMode.GENERIC_RECORDER) || 
                   launchMode.Equals(LaunchMode.GENERIC_APPENDER) || 
                   launchMode.Equals(LaunchMode.GENERIC_RECORDER_INSTANT_TEST);
        }

        public static bool IsOracleRecorder(this LaunchMode launchMode)
        {
            return launchMode.Equals(LaunchMode.ORACLE_RECORDER) || 
                   launchMode.Equals(LaunchMode.ORACLE_RECORDER_FROM_REQUIREMENT) || 
                   launchMode.Equals(LaunchMode.ORACLE_APPENDER) || 
                   launchMode.Equals(LaunchMode.ORACLE_RECORDER_FROM_TEMPLATE) || 
                   launchMode.Equals(LaunchMode.ORACLE_RECORDER_INSTANT_TEST) || 
                   launchMode.Equals(LaunchMode.ORACLE_RECORDER_INSTANT_TEST_SEAMLESS);
        }

        /// <summary>
        /// These modes belong to no recorder or player family; their only other use here is making
        /// IsSapProject true.
        /// </summary>
        public static bool IsSynchronizerMode(this LaunchMode launchMode)
        {
            return launchMode == LaunchMode.IMPORT_TRANSPORTS ||
                launchMode == LaunchMode.IMPORT_BLUEPRINTS ||
                launchMode == LaunchMode.EXPORT_BLUEPRINTS ||
                launchMode == LaunchMode.IMPORT_CHANGE_REQUESTS ||
                launchMode == LaunchMode.SYNC_ACC;
        }

        /// <summary>
        /// Broader than IsSapRecorder or IsSapPlayer: UNIT_TEST, AD_HOC_TEST and the synchronizer
        /// modes also count, so a SAP project check does not imply a recorder or player.
        /// </summary>
        public static bool IsSapProject(this LaunchMode launchMode)
        {
            return IsSapRecorder(launchMode) || IsSapPlayer(launchMode) ||
                   IsUnitTestMode(launchMode) || IsAdHocTestMode(launchMode) || IsSynchronizerMode(launchMode);
        }

        public static bool IsOracleProject(this LaunchMode launchMode)
        {
            return IsOracleRecorder(launchMode) || launchMode.Equals(LaunchMode.ORACLE_PLAYER);
        }

        public static bool IsAdHocTestMode(this LaunchMode launchMode)
        {
            return launchMode == LaunchMode.AD_HOC_TEST;
        }

        public static bool IsUnitTestMode(this LaunchMode launchMode)
        {
            return launchMode == LaunchMode.UNIT_TEST;
        }

        /// <summary>
        /// PLAYER_OUTLINE is also a SAP player, so this narrows IsSapPlayer to the outline variant.
        /// </summary>
        public static bool IsOutLinePlayer(this LaunchMode launchMode)
        {
            return launchMode == LaunchMode.PLAYER_OUTLINE;
        }

        /// <summary>
        /// Each mode listed here also passes IsRecorder through its family's recorder check.
        /// </summary>
        public static bool IsInstantTestMode(this LaunchMode launchMode)
        {
            return launchMode == LaunchMode.RECORDER_INSTANT_TEST || 
                launchMode == LaunchMode.RECORDER_INSTANT_TEST_SEAMLESS ||
                launchMode == LaunchMode.ORACLE_RECORDER_INSTANT_TEST ||
                launchMode == LaunchMode.ORACLE_RECORDER_INSTANT_TEST_SEAMLESS ||
                launchMode == LaunchMode.GENERIC_RECORDER_INSTANT_TEST;
        }

        public static bool IsAppendMode(this LaunchMode launchMode)
        {
            return launchMode == LaunchMode.APPENDER 
                || launchMode == LaunchMode.ORACLE_APPENDER
                || launchMode == LaunchMode.GENERIC_APPENDER;
        }
    }
}
