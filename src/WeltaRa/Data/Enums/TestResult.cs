using System.ComponentModel;

namespace WeltaRa.Data.Enums
{
    /// <summary>
    /// NEVER CHANGE EXISTING VALUES ONLY APPEND NEW ONES!!!
    /// </summary>
    public enum TestResult
    {
        /// <summary>
        /// PAUSED displays as "In Process", not "Paused".
        /// </summary>
        [Description("")]
        NONE = 0,
        [Description("Passed")]
        PASSED,
        [Description("Failed")]
        FAILED,
        [Description("Blocked")]
        BLOCKED,
        [Description("In Process")]
        PAUSED
    }
}
