using System.Windows;

namespace WeltaRa.Data.Enums {
    /// <summary>
    /// NEVER CHANGE EXISTING VALUES ONLY APPEND NEW ONES!!!
    /// </summary>
    public enum TestEventType {
        OPEN_DEFECT_IN_QC = 0,
        OPEN_DEFECT_IN_CYVOVEL = 1,
        ADD_DEFECT = 2
    }
}
