namespace WeltaRa.Data.Enums
{
    /// <summary>
    /// NEVER CHANGE EXISTING VALUES ONLY APPEND NEW ONES!!!
    /// </summary>
    public enum MyTestPluginType
    {
        /// <summary>
        /// Value used by cyvovel MyTest plugin
        /// </summary>
        MY_TEST_CYVOVEL = 1,
        /// <summary>
        /// Value used by qc MyTest plugin
        /// </summary>
        MY_TEST_QC = 2,
    }
}
