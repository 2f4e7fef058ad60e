using System;
using System.ComponentModel;

namespace WeltaRa.Data.Enums
{
    /// <summary>
    /// NEVER CHANGE EXISTING VALUES ONLY APPEND NEW ONES!!!
    /// </summary>
    public enum RunStatus
    {
        /// <summary>
        /// Descriptions give the display text; values start at 0 and follow in order.
        /// </summary>
        [Description("Not Run")]
        NOT_RUN = 0,
        [Description("In Progress")]
        IN_PROGRESS,
        [Description("Passed")]
        PASSED,
        [Description("Failed")]
        FAILED
    }
}
