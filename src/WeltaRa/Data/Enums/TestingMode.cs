namespace WeltaRa.Data.Enums
{
    /// <summary>
    /// NEVER CHANGE EXISTING VALUES ONLY APPEND NEW ONES!!!
    /// </summary>
    public enum TestingMode
    {
        NONE              = 0,
        EXPLORATORY       = 1,
        COLLABORATIVE     = 2
    }
}
