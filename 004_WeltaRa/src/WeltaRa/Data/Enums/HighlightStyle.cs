namespace WeltaRa.Data.Enums
{
    public enum HighlightStyle
    {
        YELLOW,
        GREEN,
        BLUE        
    }
}
