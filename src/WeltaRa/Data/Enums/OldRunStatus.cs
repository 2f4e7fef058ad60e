/*
 * Run states with display text held in System.ComponentModel Description attributes. Values are
 * implicit, from NONE as 0 to PASSED_AUTOMATICALLY as 7, so member order sets each number.
 */
using System.ComponentModel;

namespace WeltaRa.Data.Enums
{
    /// <summary>
    /// NEVER CHANGE EXISTING VALUES ONLY APPEND NEW ONES!!!
    /// </summary>
    public enum OldRunStatus
    {
        [Description("")]
        NONE,
        [Description("Not Run")]
        NOT_RUN,
        [Description("Blocked")]
        BLOCKED,
        [Description("Failed")]
        FAILED,
        [Description("Passed")]
        PASSED,
        [Description("Stopped")]
        STOPPED,
        [Description("Paused")]
        PAUSED,
        [Description("Passed Automatically")]
        PASSED_AUTOMATICALLY
    }
}
