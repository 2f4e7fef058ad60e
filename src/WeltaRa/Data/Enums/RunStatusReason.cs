/*
 * Whether a run status was set automatically (0) or manually (1).
 */
using System.ComponentModel;

namespace WeltaRa.Data.Enums
{
    public enum RunStatusReason
    {
        [Description("Automatically")]
        AUTOMATICALLY = 0,
        [Description("Manually")]
        MANUALLY
    }
}
