namespace WeltaRa.Data.Enums
{
    /// <summary>
    /// by launch by widget use the different enums for qc and cyvovel
    /// </summary>
    public enum LaunchBy
    {
        /// <summary>
        /// No explicit values; append new members only, keeping existing positions.
        /// </summary>
        CYVOVEL,
        QC,
        WIDGETQC,
        WIDGETPANAYA,
        MYTEST_CYVOVEL,
        MYTEST_QC,
        Other,
        NONE,
        Unknown,
        USER
    }
}
